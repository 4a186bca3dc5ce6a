using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia
{
    /// <summary>
    /// Categories (tags) on a party line, stored in EntityTag with EntityType "PartyLine" and EntityKey
    /// set to the line's Id. Batched, so listing 200 lines is one tag query and not 200.
    /// </summary>
    public static class PartyLineTags
    {
        public const string EntityType = "PartyLine";

        /// <summary>Lines' category names, keyed by line Id. Lines with no categories map to an empty list.</summary>
        public static Dictionary<long, List<string>> For(AppDbContext context, IEnumerable<long> ids)
        {
            var idList = ids.Distinct().ToList();
            // EntityKey is a string column, so the ids are turned into strings before the Contains
            // filter.
            var keys = idList.Select(id => id.ToString()).ToList();

            var rows = context.EntityTag.AsNoTracking()
                .Join(context.Tag.AsNoTracking(), e => e.TagId, t => t.Id,
                    (e, t) => new { e, t })
                .Where(x => x.e.EntityType == EntityType && keys.Contains(x.e.EntityKey))
                .Select(x => new { x.e.EntityKey, x.t.Name })
                .ToList();

            // Sorting by Name before grouping keeps each line's categories in alphabetical order,
            // since Group appends in the order it receives rows.
            return Group(idList, rows.OrderBy(r => r.Name).Select(r => (r.EntityKey, r.Name)));
        }

        public static async Task<Dictionary<long, List<string>>> ForAsync(AppDbContext context, IEnumerable<long> ids,
            CancellationToken ct = default)
        {
            var idList = ids.Distinct().ToList();
            var keys = idList.Select(id => id.ToString()).ToList();

            var rows = await context.EntityTag.AsNoTracking()
                .Join(context.Tag.AsNoTracking(), e => e.TagId, t => t.Id,
                    (e, t) => new { e, t })
                .Where(x => x.e.EntityType == EntityType && keys.Contains(x.e.EntityKey))
                .Select(x => new { x.e.EntityKey, x.t.Name })
                .ToListAsync(ct);

            return Group(idList, rows.OrderBy(r => r.Name).Select(r => (r.EntityKey, r.Name)));
        }

        private static Dictionary<long, List<string>> Group(IEnumerable<long> ids, IEnumerable<(string EntityKey, string Name)> rows)
        {
            // Every requested id gets an entry, so lines with no tag rows still map to an empty
            // list rather than being missing.
            var map = ids.Distinct().ToDictionary(id => id, _ => new List<string>());
            foreach (var (key, name) in rows)
            {
                // Keys that don't parse as a number, or that weren't requested, are skipped.
                if (long.TryParse(key, out var id) && map.TryGetValue(id, out var list))
                    list.Add(name);
            }
            return map;
        }

        /// <summary>Fill each line's Categories in place.</summary>
        public static async Task FillAsync(AppDbContext context, IEnumerable<PartyLineModel> lines,
            CancellationToken ct = default)
        {
            // Lines without an Id are left as they are; their Categories are not touched.
            var all = lines.Where(l => l.Id.HasValue).ToList();
            var cats = await ForAsync(context, all.Select(l => l.Id!.Value), ct);
            foreach (var line in all)
                line.Categories = cats.GetValueOrDefault(line.Id!.Value) ?? new List<string>();
        }

        /// <summary>
        /// Remove the line's category links. Tags are reusable, so they stay; a line that's about to be
        /// deleted shouldn't leave its links pointing at thin air.
        /// </summary>
        public static async Task RemoveAsync(AppDbContext context, long id, CancellationToken ct = default)
        {
            var key = id.ToString();

            // These rows are tracked, unlike the reads above, because RemoveRange needs tracked
            // entities.
            var rows = await context.EntityTag.Where(e => e.EntityType == EntityType && e.EntityKey == key)
                .ToListAsync(ct);

            // This only marks the links for deletion; nothing is removed until the caller saves
            // the context.
            context.EntityTag.RemoveRange(rows);
        }
    }
}
