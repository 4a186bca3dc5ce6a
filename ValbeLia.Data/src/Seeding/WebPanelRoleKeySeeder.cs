using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Seeding;

/// <summary>
/// Keeps the role-key data model consistent as a deployment moves to it.
/// Two concerns, both guarded so they're no-ops once there is nothing
/// unmigrated left:
///
/// <list type="bullet">
///   <item>A role's keys live on its first page. Any role without a page
///   (a fresh install's administrator, or one created before pages
///   existed) gets one — with no keys.</item>
///   <item>Multi-line party-line assignments still in
///   WebPanelRolePartyLine become keys, one page per service page so the
///   bank shape is recognisable. Power-escalation roles are left out:
///   carrying their leftovers forward would quietly grant authority
///   nobody chose to hand out.</item>
/// </list>
/// </summary>
public static class WebPanelRoleKeySeeder
{
    /// <summary>
    /// Used both as the name of a role's first page and as the page for party lines whose Page is
    /// blank.
    /// </summary>
    public const string DefaultPageName = "Main";

    /// <summary>
    /// Gives a role a page to put keys on, creating the default one the
    /// first time it is asked. Only the first page is ever created here.
    /// </summary>
    public static async Task<WebPanelRolePageModel> EnsureFirstPageAsync(AppDbContext context, long roleId)
    {
        // The first page is the one with the lowest Position, not the lowest Id.
        var first = await context.WebPanelRolePage
            .Where(p => p.WebPanelRoleId == roleId)
            .OrderBy(p => p.Position)
            .FirstOrDefaultAsync();
        if (first != null)
            return first;

        var page = new WebPanelRolePageModel
        {
            WebPanelRoleId = roleId,
            Name = DefaultPageName,
            Position = 0,
        };
        context.WebPanelRolePage.Add(page);
        // Saving here gives the page its Id so callers can put keys on it. It also commits
        // anything else already pending on the context.
        await context.SaveChangesAsync();
        return page;
    }

    public static void MigratePartyLineAssignments(AppDbContext context)
    {
        // Power-escalation roles don't keep their assignments — see the
        // class comment. Gating on "has no pages" makes this one-shot: once
        // a migrated role has its keys the select below is empty.
        var rolesWithPages = context.WebPanelRolePage
            .Select(p => p.WebPanelRoleId)
            .Distinct()
            .ToHashSet();
        // Non-admin roles are loaded first and then filtered in memory against the set of roles
        // that already have pages.
        var roles = context.WebPanelRole
            .Where(r => !r.IsAdmin)
            .ToList()
            .Where(r => !rolesWithPages.Contains(r.Id))
            .ToList();
        if (roles.Count == 0)
            return;

        var roleIds = roles.Select(r => r.Id).ToHashSet();
        var assignments = context.WebPanelRolePartyLine
            .Where(x => roleIds.Contains(x.WebPanelRoleId))
            .ToList();
        var partyLineIds = assignments.Select(a => a.PartyLineModelId).Distinct().ToList();
        var partyLines = context.PartyLine
            .Where(p => partyLineIds.Contains(p.Id!.Value))
            .ToList()
            .ToDictionary(p => p.Id!.Value);
        var tags = PartyLineTags.For(context, partyLineIds);

        foreach (var role in roles)
        {
            // Assignments whose party line no longer exists are dropped. Sorting by label sets the
            // key order within each page and, through first appearance, the order of the
            // non-default pages.
            var lines = assignments
                .Where(a => a.WebPanelRoleId == role.Id)
                .Select(a => partyLines.GetValueOrDefault(a.PartyLineModelId))
                .Where(p => p != null)
                .Select(p => p!)
                .OrderBy(p => p.Label, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // One page per service page, in the order pages appear within
            // the role's assignments.
            var pageNames = lines.Select(l => PageName(l.Page))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            // Every role gets a page to add keys to, party lines or not —
            // and that page is the bank's "Main".
            if (!pageNames.Contains(DefaultPageName, StringComparer.OrdinalIgnoreCase))
                pageNames.Insert(0, DefaultPageName);
            else
                pageNames = pageNames.OrderBy(n => !string.Equals(n, DefaultPageName, StringComparison.OrdinalIgnoreCase)).ToList();

            // Positions run 0..n-1 with Main always at 0. Example: "Alpha" on page "Stage",
            // "Bravo" with no page and "Charlie" on "stage" give Main at 0 and Stage at 1. "Stage"
            // and "stage" collapse into one page, keeping the first spelling.
            var pagesByName = pageNames.Select((name, i) => new WebPanelRolePageModel
            {
                WebPanelRoleId = role.Id,
                Name = name,
                Position = i,
            }).ToList();
            context.WebPanelRolePage.AddRange(pagesByName);
            // Pages must be saved before their keys are built so that page.Id is real. Unsaved
            // pages would all have Id 0 and share one position counter.
            context.SaveChanges();

            var nextKeyPositionByPage = new Dictionary<long, int>();
            foreach (var line in lines)
            {
                // This always finds a page, because the names came from the same PageName with the
                // same case-insensitive comparison.
                var page = pagesByName.First(p =>
                    string.Equals(p.Name, PageName(line.Page), StringComparison.OrdinalIgnoreCase));
                var position = nextKeyPositionByPage.GetValueOrDefault(page.Id);
                nextKeyPositionByPage[page.Id] = position + 1;

                // Labels longer than 100 characters keep only their first 100.
                var key = new WebPanelRoleKeyModel
                {
                    WebPanelRoleId = role.Id,
                    WebPanelRolePageId = page.Id,
                    Position = position,
                    Label = line.Label.Length > 100 ? line.Label[..100] : line.Label,
                    Tags = WebPanelKeyTags.Format(tags.GetValueOrDefault(line.Id!.Value) ?? new List<string>()),
                };
                // Each migrated line becomes one key that both talks and listens on that line.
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
            // The save happens once per role, so roles finished before a failure stay migrated and
            // a rerun passes over them.
            context.SaveChanges();
        }
    }

    /// <summary>
    /// A blank or whitespace-only Page means the default page. Other values are trimmed, so " Stage
    /// " and "Stage" land on the same page.
    /// </summary>
    private static string PageName(string? page)
        => string.IsNullOrWhiteSpace(page) ? DefaultPageName : page.Trim();
}
