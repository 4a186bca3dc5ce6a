using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Services;

/// <summary>
/// The <c>logical_core</c> — the shared heart of the device model. Resolves a device's redundancy
/// cluster, the instance that holds the active role, and the junction that realizes a
/// configuration, so that controllers and pages share one answer to these questions.
/// </summary>
public static class LogicalCore
{
    /// <summary>The redundancy cluster a device belongs to, or <c>null</c> if it stands alone.</summary>
    public static async Task<RedundancyClusterModel?> RedundancyOfAsync(
        AppDbContext context, long configurationId, long instanceId, CancellationToken ct = default) =>
        await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId
                     && (c.ActiveInstanceId == instanceId
                      || c.StandbyInstanceId == instanceId
                      || c.WitnessInstanceId == instanceId))
            .OrderBy(c => c.Id)
            .FirstOrDefaultAsync(ct);

    /// <summary>The instance that currently runs this configuration: active if redundant, otherwise itself.</summary>
    public static async Task<long> ActiveInstanceAsync(
        AppDbContext context, long configurationId, long instanceId, CancellationToken ct = default)
    {
        var cluster = await RedundancyOfAsync(context, configurationId, instanceId, ct);
        // A standalone instance, meaning one with no cluster for this configuration, runs the
        // configuration itself.
        return cluster?.ActiveInstanceId ?? instanceId;
    }

    /// <summary>
    /// The junction of <paramref name="instanceId"/> that was applied most recently, or <c>null</c>
    /// if the instance holds no junction. A junction that was never applied itself takes the
    /// application time of the active instance's junction when this instance is a standby or
    /// witness for that configuration; if none has a time, the junction with the lowest id is used.
    /// </summary>
    public static async Task<AtherInstanceAudioNetworkConfigurationModel?> RunningJunctionAsync(
        AppDbContext context, long instanceId, CancellationToken ct = default)
    {
        // Rows without an id are excluded, so the ordering by Id below always compares real
        // values.
        var junctions = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.AtherInstanceModelId == instanceId && j.Id != null)
            .ToListAsync(ct);
        // Returning early here keeps the fallback below from running on an empty list.
        if (junctions.Count == 0) return null;

        var configurationIds = junctions
            .Select(j => j.AudioNetworkConfigurationModelId)
            .Distinct()
            .ToList();
        // Both lookups are batched over all configurations at once, so AppliedAt reads from memory
        // instead of querying once per junction.
        var mirrored = await context.RedundancyCluster.AsNoTracking()
            .Where(c => configurationIds.Contains(c.AudioNetworkConfigurationModelId)
                     && (c.StandbyInstanceId == instanceId || c.WitnessInstanceId == instanceId))
            .Select(c => new { c.AudioNetworkConfigurationModelId, c.ActiveInstanceId })
            .ToListAsync(ct);
        var activeIds = mirrored.Select(m => m.ActiveInstanceId).Distinct().ToList();
        var activeJunctions = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => activeIds.Contains(j.AtherInstanceModelId)
                     && configurationIds.Contains(j.AudioNetworkConfigurationModelId))
            .Select(j => new { j.AtherInstanceModelId, j.AudioNetworkConfigurationModelId, j.LastAppliedAt })
            .ToListAsync(ct);

        // A junction's own application time always wins. Only a never-applied junction borrows the
        // time of the active instance's junction for the same configuration, and only when this
        // instance is its standby or witness.
        DateTimeOffset? AppliedAt(AtherInstanceAudioNetworkConfigurationModel junction)
        {
            if (junction.LastAppliedAt is { } applied) return applied;

            // If several clusters match one configuration, the first one in query order is used.
            var mirror = mirrored.FirstOrDefault(
                m => m.AudioNetworkConfigurationModelId == junction.AudioNetworkConfigurationModelId);
            if (mirror is null) return null;

            var activeJunction = activeJunctions.FirstOrDefault(
                a => a.AtherInstanceModelId == mirror.ActiveInstanceId
                  && a.AudioNetworkConfigurationModelId == junction.AudioNetworkConfigurationModelId);
            return activeJunction?.LastAppliedAt;
        }

        // The junction with the latest time wins, and equal times go to the lower id. For example,
        // junction 5 applied at 10:00 loses to junction 3, which was never applied but whose
        // active counterpart was applied at 11:00. When no junction has a time, the lowest id is
        // returned; First cannot throw because an empty list already returned null.
        return junctions
                   .Select(j => (Junction: j, LastAppliedAt: AppliedAt(j)))
                   .Where(x => x.LastAppliedAt.HasValue)
                   .OrderByDescending(x => x.LastAppliedAt)
                   .ThenBy(x => x.Junction.Id)
                   .Select(x => x.Junction)
                   .FirstOrDefault()
               ?? junctions.OrderBy(j => j.Id).First();
    }

    /// <summary>
    /// All instances that participate in <paramref name="configurationId"/>: the whole redundancy
    /// cluster when one exists, otherwise just the single instance.
    /// </summary>
    public static async Task<IReadOnlyList<long>> InstancesAsync(
        AppDbContext context, long configurationId, long instanceId, CancellationToken ct = default)
    {
        var cluster = await RedundancyOfAsync(context, configurationId, instanceId, ct);
        return cluster is null
            ? [instanceId]
            : [.. RedundancyClusterService.MembersOf(cluster)];
    }

    /// <summary>
    /// The id of the junction that the instance currently holding the active role keeps for this
    /// configuration, or <c>null</c> if it holds none.
    /// </summary>
    public static async Task<long?> JunctionOfInstanceAsync(
        AppDbContext context, long configurationId, long instanceId, CancellationToken ct = default)
    {
        var active = await ActiveInstanceAsync(context, configurationId, instanceId, ct);
        return await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId
                     && j.AtherInstanceModelId == active)
            .Select(j => (long?)j.Id)
            .FirstOrDefaultAsync(ct);
    }

    /// <summary>
    /// Resolves <paramref name="junctionId"/> to the junction that the active instance keeps for the
    /// same configuration. Returns <paramref name="junctionId"/> itself if the active instance holds
    /// none, and <c>null</c> if the junction does not exist.
    /// </summary>
    public static async Task<long?> JunctionAsync(
        AppDbContext context, long junctionId, CancellationToken ct = default)
    {
        var junction = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.Id == junctionId)
            .Select(j => new { j.AtherInstanceModelId, j.AudioNetworkConfigurationModelId })
            .FirstOrDefaultAsync(ct);
        // A missing junction gives null, while an active instance without a junction falls back to
        // junctionId. Callers can therefore tell the two cases apart.
        if (junction is null) return null;

        return await JunctionOfInstanceAsync(
                   context, junction.AudioNetworkConfigurationModelId, junction.AtherInstanceModelId, ct)
               ?? junctionId;
    }

    /// <summary>
    /// The complete LogicalCore catalogue of one junction. The returned
    /// <see cref="LogicalCoreInfo.Instances"/> enumerates every device coordinating this
    /// distributed configuration, and <see cref="LogicalCoreInfo.ResolvedJunctionId"/> is the
    /// active instance's junction for that configuration, or <paramref name="junctionId"/> if it has none.
    /// </summary>
    public static async Task<LogicalCoreInfo?> OfJunctionAsync(
        AppDbContext context, long junctionId, CancellationToken ct = default)
    {
        // This repeats JunctionAsync inline so that the cluster is fetched once and reused for the
        // active instance, the cluster id and the member list.
        var junction = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.Id == junctionId)
            .Select(j => new { j.AtherInstanceModelId, j.AudioNetworkConfigurationModelId })
            .FirstOrDefaultAsync(ct);
        if (junction is null) return null;

        var cluster = await RedundancyOfAsync(
            context, junction.AudioNetworkConfigurationModelId, junction.AtherInstanceModelId, ct);
        // This follows the same rule as ActiveInstanceAsync: a standalone instance is its own
        // active instance.
        var active = cluster?.ActiveInstanceId ?? junction.AtherInstanceModelId;
        var resolved = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.AudioNetworkConfigurationModelId == junction.AudioNetworkConfigurationModelId
                     && j.AtherInstanceModelId == active)
            .Select(j => j.Id)
            .FirstOrDefaultAsync(ct);

        // A standalone instance reports no cluster id and a member list holding only itself.
        return new(
            junction.AudioNetworkConfigurationModelId,
            resolved ?? junctionId,
            active,
            cluster?.Id,
            cluster is null
                ? [junction.AtherInstanceModelId]
                : [.. RedundancyClusterService.MembersOf(cluster)]);
    }

    /// <summary>
    /// Instances in <paramref name="configurationId"/>'s redundancy cluster that take the passive role.
    /// </summary>
    public static async Task<HashSet<long>> PassiveInstancesAsync(
        AppDbContext context, long configurationId, CancellationToken ct = default) =>
        await Services.RedundancyClusterService.PassiveMembersAsync(context, configurationId, ct);
}
