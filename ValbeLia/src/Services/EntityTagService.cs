/*
 * Reads and writes tags for records, storing links as EntityTag join rows keyed by a type string
 * and a key string. Panel users, role keys and scheduler events also hold tag names as text in the
 * record. TagsForAsync merges the join rows with that text through LegacyAsync, hiding
 * security-tag names unless showSecurity is set. SetAsync replaces one record's tags, sending the
 * names of these three types into the text through WriteLegacyAsync and keeping other links as
 * join rows, then re-reads the result through TagsForAsync. PromoteAsync and DemoteAsync add or
 * remove one tag's join rows across the three types, and SuggestAsync draws autocomplete from both
 * sources.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.Security;
using ValbeLia.Seeding;
using ValbeLia.Services.Scheduler;

namespace ValbeLia.Services;

/// <summary>
///     Tags on panel users, role keys and scheduler events. Records of these types kept
///     their tags as text in the record itself before the tag system existed; reads merge
///     that text with the join rows in <see cref="EntityTagModel" />, and the regular tags
///     of these types are written to the text.
/// </summary>
public static class EntityTagService
{
    /// <summary>
    /// Checked in SetAsync against the trimmed name, so a 100-character name with surrounding
    /// spaces still passes.
    /// </summary>
    public const int MaxTagLength = 100;
    /// <summary>
    /// These strings are stored as EntityTag.EntityType and compared ordinally in IsLegacy, the
    /// switches and DemoteAsync; a type whose TagEntityTypes.Normalize result differs from them
    /// falls through the switches and is handled as non-legacy.
    /// </summary>
    public const string PanelUser = "PanelUser";
    public const string RoleKey = "WebPanelRoleKey";
    public const string SchedulerEvent = "SchedulerEvent";

    /// <summary>
    ///     A type whose record text carries its tags.
    /// </summary>
    public static bool IsLegacy(string type)
    {
        return type == PanelUser || type == RoleKey || type == SchedulerEvent;
    }

    public static string Normalize(string name)
    {
        // Trim plus invariant lowercase is the key for every duplicate check and for matching
        // TagModel.NormalizedName, so " Ops" and "OPS" count as one tag; a null name throws.
        return name.Trim().ToLowerInvariant();
    }

    /// <summary>
    ///     The tags of a set of records of one type. Security tags only when showSecurity is set.
    /// </summary>
    public static async Task<Dictionary<string, List<string>>> TagsForAsync(AppDbContext context, string type,
        IEnumerable<string> keys, bool showSecurity, CancellationToken ct = default)
    {
        type = TagEntityTypes.Normalize(type);
        var result = new Dictionary<string, List<string>>();
        // Duplicate keys are dropped so each key gets one dictionary entry; an empty key set still
        // runs the queries and returns an empty dictionary.
        var list = keys.Distinct().ToList();
        var rows = await context.EntityTag.AsNoTracking()
            .Join(context.Tag.AsNoTracking(), e => e.TagId, t => t.Id, (e, t) => new { e, t })
            .Where(x => x.e.EntityType == type && list.Contains(x.e.EntityKey) && (showSecurity || !x.t.IsSecurity))
            .Select(x => new { x.e.EntityKey, x.t.Name })
            .ToListAsync(ct);
        // Every requested key gets an entry, even an empty list, so callers such as SetAsync can
        // index by key directly; the join query only returns keys from list, so the adds below
        // cannot miss.
        foreach (var k in list) result[k] = new List<string>();
        foreach (var r in rows) result[r.EntityKey].Add(r.Name);

        // With security hidden, the normalized names of all security tags are gathered so legacy
        // text naming a security tag is filtered the same way the join query filters rows.
        var hidden = showSecurity
            ? new HashSet<string>()
            : (await context.Tag.AsNoTracking()
                .Where(t => t.IsSecurity)
                .Select(t => t.NormalizedName)
                .ToListAsync(ct))
            .ToHashSet();
        var legacy = await LegacyAsync(context, type, list, ct);
        // LegacyAsync only returns keys present in list, so the indexer finds an entry.
        foreach (var (key, names) in legacy)
            result[key].AddRange(names.Where(n => !hidden.Contains(Normalize(n))));

        // Join-row names are added before legacy names, so DistinctBy keeps the join-row spelling;
        // rows ["Ops"] plus text ["ops", "Beta"] give ["Beta", "Ops"].
        foreach (var key in result.Keys.ToList())
            result[key] = result[key].DistinctBy(Normalize).OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToList();
        return result;
    }

    /// <summary>
    ///     The tags records of this type kept as text before the tag system existed.
    ///     Every type with legacy text reads it through this one method.
    /// </summary>
    private static async Task<Dictionary<string, List<string>>> LegacyAsync(AppDbContext context, string type,
        List<string> keys, CancellationToken ct)
    {
        // For a type outside the three cases the switch matches nothing and an empty dictionary
        // comes back.
        var result = new Dictionary<string, List<string>>();
        switch (type)
        {
            case PanelUser:
                // Keys that are not GUIDs are dropped instead of throwing, so they just get no
                // legacy tags.
                var ids = keys.Select(k => Guid.TryParse(k, out var g) ? g : (Guid?)null).Where(g => g != null)
                    .Select(g => g!.Value).ToList();
                var users = await context.PanelUser.AsNoTracking().Where(u => ids.Contains(u.Id))
                    .Select(u => new { u.Id, u.Tags }).ToListAsync(ct);
                foreach (var u in users) result[u.Id.ToString()] = WebPanelKeyTags.Parse(u.Tags);
                break;
            case RoleKey:
                // An unparsable key becomes -1 rather than being dropped; any record found for it
                // survives the final filter only if "-1" itself was requested.
                var rids = keys.Select(k => long.TryParse(k, out var l) ? l : -1).ToList();
                var ks = await context.WebPanelRoleKey.AsNoTracking().Where(k => rids.Contains(k.Id))
                    .Select(k => new { k.Id, k.Tags }).ToListAsync(ct);
                foreach (var k in ks) result[k.Id.ToString()] = WebPanelKeyTags.Parse(k.Tags);
                break;
            case SchedulerEvent:
                var eids = keys.Select(k => long.TryParse(k, out var l) ? l : -1).ToList();
                var events = await context.SchedulerEvent.AsNoTracking()
                    .Where(e => eids.Contains(e.Id!.Value))
                    .Select(e => new { e.Id, e.Tags }).ToListAsync(ct);
                foreach (var e in events)
                    result[e.Id!.Value.ToString()] = SchedulerEventService.SplitTags(e.Tags);
                break;
        }

        // Entries are keyed by the id's ToString, so only those equal to a requested key string
        // are kept; an uppercase GUID key or "007" finds its record but is dropped here.
        return result.Where(r => keys.Contains(r.Key)).ToDictionary(r => r.Key, r => r.Value);
    }

    public static async Task<List<string>> SetAsync(AppDbContext context, string type, string key,
        IEnumerable<string> names, bool canSecurity, CancellationToken ct = default)
    {
        var type2 = TagEntityTypes.Normalize(type);
        if (!TagEntityTypes.IsValid(type2)) throw new TagException("Unknown record type.");
        // Blank keys and keys over 128 characters are rejected before any query runs.
        if (string.IsNullOrWhiteSpace(key) || key.Length > 128) throw new TagException("Unknown record.");

        // Names are trimmed, empties dropped and case-duplicates removed keeping the first: ["
        // Urgent ", "urgent", "", "Ops"] becomes ["Urgent", "Ops"].
        var normalized = names.Select(n => n?.Trim() ?? string.Empty).Where(n => n.Length > 0)
            .DistinctBy(Normalize).ToList();
        if (normalized.Any(n => n.Length > MaxTagLength))
            throw new TagException($"Tags are at most {MaxTagLength} characters.");

        var normalized2 = normalized.Select(Normalize).ToList();
        // Only names that already exist as tags are found here; the remaining names are regular
        // names to create or write as text.
        var tags = await context.Tag.Where(t => normalized2.Contains(t.NormalizedName)).ToListAsync(ct);
        var existing = await context.EntityTag
            .Join(context.Tag, e => e.TagId, t => t.Id, (e, t) => new { Row = e, Tag = t })
            .Where(x => x.Row.EntityType == type2 && x.Row.EntityKey == key)
            .ToListAsync(ct);
        var existingSecurity = existing.Where(x => x.Tag.IsSecurity).Select(x => x.Tag.Id!.Value).ToHashSet();

        // A caller without security rights may resubmit security tags the record already has, but
        // naming any other security tag throws.
        if (!canSecurity && tags.Any(t => t.IsSecurity && !existingSecurity.Contains(t.Id!.Value)))
            throw new TagException("Only administrators can add security tags.");
        // Without rights, existing security links are kept even when omitted from names, so such a
        // caller can neither add nor remove them; with rights, the submitted names alone decide.
        var keepSecurity = canSecurity ? new List<long>() : existingSecurity.ToList();

        var security = tags.Where(t => t.IsSecurity).ToList();
        // A name is regular when no security tag shares its normalized form, whether or not a
        // regular tag of that name exists yet.
        var regular = normalized.Where(n => security.All(s => s.NormalizedName != Normalize(n))).ToList();

        var tagIds = new HashSet<long>(security.Select(s => s.Id!.Value).Concat(keepSecurity));

        // A legacy type keeps its regular tags in the record text, not in the join rows.
        if (IsLegacy(type2))
        {
            // The text receives the regular names plus the names of every kept security tag, while
            // tagIds holds only security ids, so the diff below removes any regular join rows the
            // record had; a bad key throws before any join row changes.
            var all = await context.Tag.AsNoTracking().Where(t => tagIds.Contains(t.Id!.Value))
                .Select(t => t.Name).ToListAsync(ct);
            await WriteLegacyAsync(context, type2, key, regular.Concat(all).DistinctBy(Normalize).ToList(), ct);
        }
        else
        {
            // Each missing tag is saved at once so the database assigns the Id read below; these
            // new tags stay saved even if a later step throws.
            foreach (var name in regular)
            {
                var tag = tags.FirstOrDefault(t => t.NormalizedName == Normalize(name));
                if (tag == null)
                {
                    tag = new TagModel { Id = null, Name = name, NormalizedName = Normalize(name) };
                    context.Tag.Add(tag);
                    await context.SaveChangesAsync(ct);
                    tags.Add(tag);
                }

                tagIds.Add(tag.Id!.Value);
            }
        }

        // Links are diffed by tag id: rows not in tagIds are removed, ids with no row are added,
        // and unchanged links are left in place.
        foreach (var removed in existing.Where(x => !tagIds.Contains(x.Tag.Id!.Value)))
            context.EntityTag.Remove(removed.Row);
        foreach (var id in tagIds.Where(id => existing.All(x => x.Tag.Id != id)))
            context.EntityTag.Add(new EntityTagModel
            {
                Id = null,
                TagId = id, EntityType = type2, EntityKey = key
            });

        await context.SaveChangesAsync(ct);
        // The admin policy cache is cleared whenever a security tag was submitted or the record
        // had one, even if nothing changed.
        if (security.Count > 0 || existing.Any(x => x.Tag.IsSecurity)) AdminPolicyCache.Invalidate();
        // Re-reading gives the merged tags as the caller may see them, including text for legacy
        // types.
        var result = await TagsForAsync(context, type2, new[] { key }, canSecurity, ct);
        return result[key];
    }

    /// <summary>
    ///     Writes a record's tags into the text its type keeps them in.
    /// </summary>
    private static async Task WriteLegacyAsync(AppDbContext context, string type, string key, List<string> regular,
        CancellationToken ct)
    {
        switch (type)
        {
            case PanelUser:
                // Each branch throws TagException when the key does not parse or names no record,
                // before any text is set.
                if (!Guid.TryParse(key, out var id)) throw new TagException("Unknown record.");
                var user = await context.PanelUser.FirstOrDefaultAsync(u => u.Id == id, ct) ??
                           throw new TagException("Unknown record.");
                user.Tags = WebPanelKeyTags.Format(regular);
                break;
            case RoleKey:
                if (!long.TryParse(key, out var kid)) throw new TagException("Unknown record.");
                var record = await context.WebPanelRoleKey.FirstOrDefaultAsync(k => k.Id == kid, ct) ??
                             throw new TagException("Unknown record.");
                record.Tags = WebPanelKeyTags.Format(regular);
                break;
            case SchedulerEvent:
                if (!long.TryParse(key, out var eid)) throw new TagException("Unknown record.");
                var entry = await context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eid, ct) ??
                            throw new TagException("Unknown record.");
                entry.Tags = SchedulerEventService.JoinTags(regular);
                break;
        }

        // This save commits the text alone; SetAsync applies its join-row changes in a later,
        // separate save.
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    ///     Links every record that already carries a tag of this name as text to the tag.
    ///     Re-running this adds nothing after the first run (the link exists), so it is
    ///     safe to run whenever is convenient.
    /// </summary>
    public static async Task<int> PromoteAsync(AppDbContext context, TagModel tag, CancellationToken ct = default)
    {
        var name = Normalize(tag.Name);
        var moved = 0;

        // Each record with tag text is loaded tracked and parsed in memory; matching is on the
        // normalized name, so "OPS" in text links to a tag named "ops".
        var users = await context.PanelUser.Where(u => u.Tags != null).ToListAsync(ct);
        foreach (var u in users)
        {
            var parsed = WebPanelKeyTags.Parse(u.Tags);
            if (!parsed.Any(t => Normalize(t) == name)) continue;
            Link(context, tag, PanelUser, u.Id.ToString());
            // The count covers every record whose text holds the name, including those Link
            // skipped as already linked, so a second run returns the same number.
            moved++;
        }

        var keysTags = await context.WebPanelRoleKey.Where(k => k.Tags != null).ToListAsync(ct);
        foreach (var k in keysTags)
        {
            var parsed = WebPanelKeyTags.Parse(k.Tags);
            if (!parsed.Any(t => Normalize(t) == name)) continue;
            Link(context, tag, RoleKey, k.Id.ToString());
            moved++;
        }

        // IgnoreQueryFilters also scans scheduler events a global query filter would hide; the
        // user and role key scans do not.
        var events = await context.SchedulerEvent.IgnoreQueryFilters()
            .Where(e => e.Tags != null).ToListAsync(ct);
        foreach (var e in events)
        {
            var parsed = SchedulerEventService.SplitTags(e.Tags);
            if (!parsed.Any(t => Normalize(t) == name)) continue;
            Link(context, tag, SchedulerEvent, e.Id!.Value.ToString());
            moved++;
        }

        // Link only queues rows, so nothing is written until this one save.
        await context.SaveChangesAsync(ct);
        return moved;
    }

    /// <summary>Removes this tag's links to records of the legacy types.</summary>
    public static async Task<int> DemoteAsync(AppDbContext context, TagModel tag, CancellationToken ct = default)
    {
        // Only join rows of the three legacy types are removed; the names in the records' text
        // stay, so TagsForAsync still returns them as plain names.
        var rows = await context.EntityTag
            .Where(e => e.TagId == tag.Id &&
                        (e.EntityType == PanelUser || e.EntityType == RoleKey || e.EntityType == SchedulerEvent))
            .ToListAsync(ct);
        context.EntityTag.RemoveRange(rows);
        await context.SaveChangesAsync(ct);
        return rows.Count;
    }

    private static void Link(AppDbContext context, TagModel tag, string type, string key)
    {
        // Local finds a link queued earlier in the same unsaved PromoteAsync run, and the database
        // query finds saved ones; tag.Id must be set because the new row reads its Value.
        if (context.EntityTag.Local.Any(e =>
                e.TagId == tag.Id && e.EntityType == type && e.EntityKey == key)) return;
        if (context.EntityTag.Any(e => e.TagId == tag.Id && e.EntityType == type && e.EntityKey == key)) return;

        context.EntityTag.Add(new EntityTagModel
        {
            Id = null,
            TagId = tag.Id!.Value, EntityType = type, EntityKey = key
        });
    }

    /// <summary>
    ///     Autocomplete: existing tags matching the query that are in use on a visible
    ///     record, plus names found in legacy tag text. Security tags are only listed
    ///     when showSecurity is set.
    /// </summary>
    public static async Task<List<(string Name, bool IsSecurity, string? Color)>> SuggestAsync(
        AppDbContext context, string query, bool showSecurity, Func<string, string, bool> visible,
        CancellationToken ct = default)
    {
        // A null or blank query becomes empty, which matches every tag.
        var q = (query ?? string.Empty).Trim().ToLowerInvariant();
        var tags = await context.Tag.AsNoTracking()
            .Where(t => showSecurity || !t.IsSecurity)
            .Where(t => q.Length == 0 || t.NormalizedName.Contains(q))
            .ToListAsync(ct);
        var used = await context.EntityTag.AsNoTracking()
            .Where(e => tags.Select(t => t.Id).Contains(e.TagId))
            .Select(e => new { e.TagId, e.EntityType, e.EntityKey })
            .ToListAsync(ct);

        // A tag is listed when the caller may see security tags and it is one, even if unused, or
        // when one of its rows passes the visible callback for its type and key; unused regular
        // tags are left out.
        var result = tags
            .Where(t => showSecurity && t.IsSecurity ||
                        used.Any(u => u.TagId == t.Id && visible(u.EntityType, u.EntityKey)))
            .Select(t => (t.Name, t.IsSecurity, t.Color)).ToList();

        // The legacy tag text of every visible record; names already listed are skipped. This is what
        // finds a name that has no tag of its own yet. It is a scan rather than an index
        // lookup.
        var hidden = showSecurity
            ? new HashSet<string>()
            : (await context.Tag.AsNoTracking()
                .Where(t => t.IsSecurity)
                .Select(t => t.NormalizedName)
                .ToListAsync(ct))
            .ToHashSet();
        var names = new List<string>();
        names.AddRange((await context.PanelUser.AsNoTracking().Where(u => u.Tags != null)
                .Select(u => new { u.Id, u.Tags }).ToListAsync(ct))
            .Where(u => visible(PanelUser, u.Id.ToString()))
            .SelectMany(u => WebPanelKeyTags.Parse(u.Tags)));
        names.AddRange((await context.WebPanelRoleKey.AsNoTracking().Where(k => k.Tags != null)
                .Select(k => new { k.Id, k.Tags }).ToListAsync(ct))
            .Where(k => visible(RoleKey, k.Id.ToString()))
            .SelectMany(k => WebPanelKeyTags.Parse(k.Tags)));
        names.AddRange((await context.SchedulerEvent.AsNoTracking().Where(e => e.Tags != null)
                .Select(e => new { e.Id, e.Tags }).ToListAsync(ct))
            .Where(e => visible(SchedulerEvent, e.Id!.Value.ToString()))
            .SelectMany(e => SchedulerEventService.SplitTags(e.Tags)));

        // Legacy names are matched by lowercase substring before trimming; each added name joins
        // result, so a later repeat in other case is skipped by the first check, and security
        // names are skipped when hidden.
        foreach (var name in names.Where(n => q.Length == 0 || n.ToLowerInvariant().Contains(q)))
        {
            if (result.Any(r => Normalize(r.Name) == Normalize(name))) continue;
            if (hidden.Contains(Normalize(name))) continue;

            // Names from text are always listed as non-security with no color.
            result.Add((name.Trim(), false, null));
        }

        // The cap of 200 applies after the case-insensitive sort, so which entries survive depends
        // only on alphabetical order.
        return result.OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase).Take(200).ToList();
    }
}
