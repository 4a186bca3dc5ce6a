using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Seeding;

/// <summary>
/// Keeps webpanel keys consistent — every key sits on exactly one page. For each role that
/// has party-line assignments but no pages yet, creates the pages and places a key for each
/// assigned line on them.
///
/// Idempotent: only roles with zero pages are touched.
/// </summary>
public static class WebPanelRoleKeySeeder
{
    /// <summary>The page every migrated role gets.</summary>
    public const string DefaultPageName = "Main";

    /// <summary>
    /// Ensures a role has at least one page, creating the default page when it has none.
    /// </summary>
    public static async Task<WebPanelRolePageModel> EnsureFirstPageAsync(AppDbContext context, long roleId)
    {
        // Lowest position wins, so an existing first page is returned even if its name is not the
        // default.
        var first = await context.WebPanelRolePage
            .Where(p => p.WebPanelRoleId == roleId)
            .OrderBy(p => p.Position)
            .FirstOrDefaultAsync();
        if (first != null) return first;

        first = new WebPanelRolePageModel
        {
            WebPanelRoleId = roleId,
            Name = DefaultPageName,
            Position = 0,
        };
        context.WebPanelRolePage.Add(first);
        // Saved immediately so the returned page carries its database id for keys that link to it.
        await context.SaveChangesAsync();
        return first;
    }

    /// <summary>
    /// Builds pages and talk/listen keys for non-admin roles that have party-line assignments but
    /// no pages. Each role is saved separately, so a failure part-way leaves earlier roles migrated
    /// and they are skipped on the next run.
    /// </summary>
    public static void MigratePartyLineAssignments(AppDbContext context)
    {
        // Only handle non-admin roles that have no pages yet. Roles that already have at
        // least one page are assumed to be configured deliberately — we never touch them,
        // even if they currently hold no keys.
        var rolesWithPages = context.WebPanelRolePage
            .Select(p => p.WebPanelRoleId)
            .Distinct()
            .ToHashSet();

        // The page filter runs in memory against the set loaded above, after the admin filter runs
        // in the database.
        var roles = context.WebPanelRole
            .Where(r => !r.IsAdmin)
            .ToList()
            .Where(r => !rolesWithPages.Contains(r.Id))
            .ToList();
        // Nothing to migrate; avoids loading assignments and lines.
        if (roles.Count == 0) return;

        var roleIds = roles.Select(r => r.Id).ToHashSet();
        var scoped = context.WebPanelRolePartyLine
            .Where(x => roleIds.Contains(x.WebPanelRoleId))
            .ToList();
        var partyLineIds = scoped.Select(a => a.PartyLineModelId).Distinct().ToList();

        var partyLines = context.PartyLine
            .Where(p => partyLineIds.Contains(p.Id!.Value))
            .ToList()
            .ToDictionary(p => p.Id!.Value);
        var categoriesByLine = context.PartyLineCategory
            .Where(c => partyLineIds.Contains(c.PartyLineModelId))
            .ToList()
            .GroupBy(c => c.PartyLineModelId)
            .ToDictionary(g => g.Key, g => g.Select(c => c.Category).ToList());

        foreach (var role in roles)
        {
            // Assignments pointing at a party line that no longer exists are dropped. Lines are
            // sorted by label so key positions follow alphabetical order, e.g. "Audio", "bravo",
            // "Comms" at positions 0, 1, 2.
            var lines = scoped
                .Where(a => a.WebPanelRoleId == role.Id)
                .Select(a => partyLines.GetValueOrDefault(a.PartyLineModelId))
                .Where(p => p != null)
                .OrderBy(p => p!.Label, StringComparer.OrdinalIgnoreCase)
                .ToList()!;

            // Page names are compared case-insensitively, so "Stage" and "stage" share one page
            // using the first spelling met in label order.
            var pageNames = lines
                .Select(l => PageName(l!.Page))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            // The default page always exists and always sits at position 0, even for a role with
            // no usable lines; the stable sort keeps the other pages in first-seen order.
            if (!pageNames.Contains(DefaultPageName, StringComparer.OrdinalIgnoreCase))
                pageNames.Insert(0, DefaultPageName);
            else
                pageNames = pageNames
                    .OrderBy(n => string.Equals(n, DefaultPageName, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                    .ToList();

            var pages = pageNames
                .Select((name, i) => new WebPanelRolePageModel
                {
                    WebPanelRoleId = role.Id,
                    Name = name,
                    Position = i,
                })
                .ToList();
            context.WebPanelRolePage.AddRange(pages);
            // Pages must be saved first so their generated ids can be used as foreign keys and as
            // position counters below.
            context.SaveChanges(); // ids, for the key → page link

            var nextPosition = new Dictionary<long, int>();

            foreach (var line in lines)
            {
                // Uses the same PageName normalisation as above, so a match is always found.
                var page = pages.First(p => string.Equals(p.Name, PageName(line!.Page), StringComparison.OrdinalIgnoreCase));
                // Positions count from 0 per page, independent of other pages.
                var position = nextPosition.GetValueOrDefault(page.Id);
                nextPosition[page.Id] = position + 1;

                var key = new WebPanelRoleKeyModel
                {
                    WebPanelRoleId = role.Id,
                    WebPanelRolePageId = page.Id,
                    Position = position,
                    Label = line!.Label.Length > 100 ? line.Label[..100] : line.Label,
                    Tags = WebPanelKeyTags.Format(categoriesByLine.GetValueOrDefault(line.Id!.Value) ?? new List<string>()),
                };
                // Each migrated line becomes one key that both talks and listens to that line.
                key.Targets.Add(new WebPanelRoleKeyTargetModel
                {
                    Direction = WebPanelKeyDirection.Talk,
                    Kind = WebPanelKeyTargetKind.PartyLine,
                    PartyLineModelId = line.Id,
                });
                key.Targets.Add(new WebPanelRoleKeyTargetModel
                {
                    Direction = WebPanelKeyDirection.Listen,
                    Kind = WebPanelKeyTargetKind.PartyLine,
                    PartyLineModelId = line.Id,
                });
                context.WebPanelRoleKey.Add(key);
            }

            context.SaveChanges();
        }
    }

    /// <summary>Blank or missing pages collapse into the default page.</summary>
    private static string PageName(string? page) =>
        string.IsNullOrWhiteSpace(page) ? DefaultPageName : page.Trim();
}

/// <summary>
/// Serialisation helpers for the key tag column. Tags are stored as a JSON string array in
/// a single column.
/// </summary>
public static class WebPanelKeyTags
{
    /// <summary>Decodes a stored tag value. Empty / malformed values read as no tags.</summary>
    public static List<string> Parse(string? stored)
    {
        // Null, empty or whitespace input reads as no tags without attempting to parse.
        if (string.IsNullOrWhiteSpace(stored)) return new List<string>();
        try
        {
            // A JSON null literal deserialises to null and is mapped to an empty list here.
            return JsonSerializer.Deserialize<List<string>>(stored) ?? new List<string>();
        }
        catch (JsonException)
        {
            return new List<string>();
        }
    }

    /// <summary>
    /// Normalises a tag list for storage — trimmed, deduplicated (case-insensitively,
    /// keeping the first spelling) — and encodes it. Returns null for none, so the column
    /// stays NULL rather than holding an empty array.
    /// </summary>
    public static string? Format(IEnumerable<string> tags)
    {
        // Whitespace-only tags are dropped; Distinct keeps the first spelling, e.g. ["A", " a",
        // ""] becomes ["A"].
        var cleaned = tags
            .Select(t => t.Trim())
            .Where(t => t.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        return cleaned.Count == 0 ? null : JsonSerializer.Serialize(cleaned);
    }
}
