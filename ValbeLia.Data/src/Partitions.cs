using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia;

/// <summary>Shared helpers for partition membership and target resolution.</summary>
public static class Partitions
{
    /// <summary>Ensures the Default partition exists: adopts a partition flagged as
    /// default, else the one with the well-known id 1, else creates one ("Default").</summary>
    public static async Task<PartitionModel> EnsureDefaultAsync(AppDbContext context, CancellationToken ct = default)
    {
        // A partition flagged IsDefault wins over id 1. When both exist and differ, partition 1 is
        // left untouched.
        PartitionModel? def =
            await context.Partition.FirstOrDefaultAsync(p => p.IsDefault, ct)
            ?? await context.Partition.FirstOrDefaultAsync(p => p.Id == 1L, ct);
        if (def is not null)
        {
            if (!def.IsDefault)
            {
                // This promotes partition 1 to default and saves it at once, so later lookups by
                // IsDefault find it without reaching the id fallback.
                def.IsDefault = true;
                await context.SaveChangesAsync(ct);
            }
            return def;
        }

        // The id is set to 1 explicitly so that the id-1 fallback above and the id-1 check in
        // EffectiveInstancesOfAsync point at this row.
        PartitionModel created = new()
        {
            Id = 1,
            Name = "Default",
            IsDefault = true,
            IsEnabled = true
        };
        context.Partition.Add(created);
        await context.SaveChangesAsync(ct);
        return created;
    }

    /// <summary>The partition a newly created instance joins. When the caller sees
    /// the Partitions feature (<paramref name="partitionsShown"/>) it resolves
    /// CoreInstanceDefaults.DefaultPartitionId (checking it still references an
    /// existing partition); otherwise — and whenever that does not resolve — it
    /// falls through to the Default partition.</summary>
    public static async Task<long> PartitionForNewInstanceAsync(
        AppDbContext context, bool partitionsShown, CancellationToken ct = default)
    {
        if (partitionsShown)
        {
            long? p = await context.CoreInstanceDefaults.AsNoTracking()
                .Select(d => d.DefaultPartitionId)
                .FirstOrDefaultAsync(ct);
            // A null DefaultPartitionId, or no CoreInstanceDefaults row at all, falls through to
            // Default.
            if (p.HasValue)
            {
                long id = p.Value;
                // A configured id whose partition no longer exists is ignored rather than
                // returned.
                if (await context.Partition.AnyAsync(q => q.Id == id, ct))
                {
                    return id;
                }
            }
        }
        // This can create or promote the Default partition and save, so choosing a partition may
        // write.
        return (await EnsureDefaultAsync(context, ct)).Id!.Value;
    }

    /// <summary>Adds instance to partition if not already a member (add-if-absent,
    /// no duplicates) and saves.</summary>
    public static async Task AddInstanceAsync(
        AppDbContext context, long partitionId, long instanceId, CancellationToken ct = default)
    {
        if (await context.PartitionInstance.AnyAsync(
                x => x.PartitionId == partitionId && x.AtherInstanceModelId == instanceId, ct))
        {
            return;
        }
        context.PartitionInstance.Add(new PartitionInstanceModel
        {
            Id = null,
            PartitionId = partitionId,
            AtherInstanceModelId = instanceId
        });
        await context.SaveChangesAsync(ct);
    }

    /// <summary>All partition ids the instance belongs to (may be empty).</summary>
    public static Task<List<long>> OfInstanceAsync(AppDbContext context, long instanceId, CancellationToken ct = default)
        => context.PartitionInstance.AsNoTracking()
            .Where(x => x.AtherInstanceModelId == instanceId)
            .Select(x => x.PartitionId)
            .ToListAsync(ct);

    /// <summary>All instance ids belonging to the partition (may be empty).</summary>
    public static Task<List<long>> InstancesOfAsync(AppDbContext context, long partitionId, CancellationToken ct = default)
        => context.PartitionInstance.AsNoTracking()
            .Where(x => x.PartitionId == partitionId)
            .Select(x => x.AtherInstanceModelId)
            .ToListAsync(ct);

    /// <summary>Effective member instances of the partition — the partition's
    /// recorded instances, plus every instance that belongs to no partition when
    /// the partition has id 1 and the Partitions feature is hidden.</summary>
    public static async Task<List<long>> EffectiveInstancesOfAsync(
        AppDbContext context, long partitionId, CancellationToken ct = default)
    {
        List<long> recorded = await InstancesOfAsync(context, partitionId, ct);
        // Only partition 1 with the feature hidden gains unassigned instances. The recorded query
        // runs in every case.
        if (partitionId != 1L || await FeatureVisibility.IsShownAsync(context, "partitions", ct))
        {
            return recorded;
        }
        // Instances with a null Id are excluded, so Id!.Value below cannot throw.
        List<long> all = await context.AtherInstance.AsNoTracking()
            .Where(i => i.Id != null && !context.PartitionInstance.Any(x => x.AtherInstanceModelId == i.Id))
            .Select(i => i.Id!.Value)
            .ToListAsync(ct);
        // Recorded ids come first, then unassigned ones. For example, recorded [5] and unassigned
        // [8, 9] give [5, 8, 9].
        return recorded.Concat(all).Distinct().ToList();
    }

    /// <summary>An instance's effective memberships — the partitions recorded for
    /// it, or, when it has none and the Partitions feature is hidden, the Default
    /// partition — as (partitionId, isEnabled) pairs.</summary>
    public static async Task<List<(long Id, bool IsEnabled)>> EffectiveMembershipsAsync(
        AppDbContext context, long instanceId, CancellationToken ct = default)
    {
        var memberships = await context.PartitionInstance.AsNoTracking()
            .Where(x => x.AtherInstanceModelId == instanceId)
            .Select(x => new { x.PartitionId, x.Partition.IsEnabled })
            .ToListAsync(ct);
        // The feature flag is read only when there are no memberships. With the feature shown,
        // this returns an empty list.
        if (memberships.Count == 0 && !await FeatureVisibility.IsShownAsync(context, "partitions", ct))
        {
            // This may create Default and save, so this read path can write.
            PartitionModel d = await EnsureDefaultAsync(context, ct);
            return [(d.Id!.Value, d.IsEnabled)];
        }
        return memberships.Select(r => (r.PartitionId, r.IsEnabled)).ToList();
    }
}
