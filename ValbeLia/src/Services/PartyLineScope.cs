using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services;

/// <summary>
/// Resolves the junctions a party line spans: a single member junction
/// (AtherInstanceAudioNetworkConfiguration) or, cluster-bound, every member
/// of the intra-mesh cluster that owns that junction's configuration.
/// </summary>
public static class PartyLineScope
{
    /// <summary>
    /// Lines whose id lies below this value fit the cores' session space.
    /// </summary>
    public const long FirstReservedLineId = 0x70000000;

    /// <summary>
    /// Both bounds are exclusive, so zero and negative ids are rejected; 0x6FFFFFFF fits, while
    /// 0x70000000 and above do not.
    /// </summary>
    public static bool IdFitsCores(long id) => id > 0 && id < FirstReservedLineId;

    /// <summary>
    /// IQueryable&lt;PartyLineModel&gt; in LINQ-to-Entities-safe form.
    /// </summary>
    public static IQueryable<PartyLineModel> ForJunction(AppDbContext context, long junctionId)
        => context.PartyLine.Where(pl =>
            pl.AtherInstanceAudioNetworkConfigurationModelId == junctionId ||
            (pl.IntrameshClusterModelId != null &&
             context.AtherInstanceAudioNetworkConfiguration.Any(j => j.Id == junctionId &&
                 context.IntrameshClusterMember.Any(m => m.IntrameshClusterModelId == pl.IntrameshClusterModelId &&
                                                         m.AtherInstanceModelId == j.AtherInstanceModelId &&
                                                         m.Cluster!.AudioNetworkConfigurationModelId == j.AudioNetworkConfigurationModelId))));

    /// <summary>
    /// IQueryable&lt;long&gt; in LINQ-to-Entities-safe form.
    /// </summary>
    public static IQueryable<long> JunctionsOfCluster(AppDbContext context, long clusterId)
        => context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.Id != null &&
                        context.IntrameshClusterMember.Any(m => m.IntrameshClusterModelId == clusterId &&
                                                                m.AtherInstanceModelId == j.AtherInstanceModelId &&
                                                                m.Cluster!.AudioNetworkConfigurationModelId == j.AudioNetworkConfigurationModelId))
            .Select(j => j.Id!.Value);

    /// <summary>
    /// A cluster id takes precedence over a direct junction id when both are set.
    /// </summary>
    public static async Task<List<long>> JunctionsOfAsync(AppDbContext context, PartyLineModel line,
                                                          CancellationToken ct = default)
    {
        if (line.IntrameshClusterModelId is long clusterId)
        {
            // Sorted so callers get a stable order.
            return await JunctionsOfCluster(context, clusterId).OrderBy(id => id).ToListAsync(ct);
        }

        // A line with neither a cluster nor a junction spans no junctions and gets an empty list.
        return line.AtherInstanceAudioNetworkConfigurationModelId is long junctionId
            ? new List<long> { junctionId }
            : new List<long>();
    }

    public static async Task<bool> IsMemberJunctionAsync(AppDbContext context, PartyLineModel line,
                                                         long junctionId, CancellationToken ct = default)
    {
        if (line.IntrameshClusterModelId is long clusterId)
        {
            // The membership test runs in the database without loading the member list.
            return await JunctionsOfCluster(context, clusterId).AnyAsync(id => id == junctionId, ct);
        }

        return line.AtherInstanceAudioNetworkConfigurationModelId == junctionId;
    }

    /// <summary>
    /// The cluster a junction belongs to, or null for a standalone instance.
    /// </summary>
    public static async Task<long?> ClusterOfJunctionAsync(AppDbContext context, long junctionId,
                                                           CancellationToken ct = default)
    {
        // If the junction is in several clusters, the lowest cluster id wins. The cast to long?
        // makes "no cluster" come back as null rather than 0.
        return await context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.Id == junctionId)
            .SelectMany(j => context.IntrameshClusterMember
                .Where(m => m.AtherInstanceModelId == j.AtherInstanceModelId &&
                            m.Cluster!.AudioNetworkConfigurationModelId == j.AudioNetworkConfigurationModelId)
                .Select(m => (long?)m.IntrameshClusterModelId))
            .OrderBy(id => id)
            .FirstOrDefaultAsync(ct);
    }

    /// <summary>
    /// The audio network configuration the party line belongs to: the
    /// cluster's configuration for a cluster line, otherwise that of its
    /// standalone junction. Null when none is found.
    /// </summary>
    public static async Task<long?> ConfigurationOfAsync(AppDbContext context, PartyLineModel line,
                                                         CancellationToken ct = default)
    {
        if (line.IntrameshClusterModelId is long clusterId)
        {
            return await context.IntrameshCluster
                .Where(c => c.Id == clusterId)
                .Select(c => c.AudioNetworkConfigurationModelId)
                .FirstOrDefaultAsync(ct);
        }

        return await context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.Id == line.AtherInstanceAudioNetworkConfigurationModelId)
            .Select(j => j.AudioNetworkConfigurationModelId)
            .FirstOrDefaultAsync(ct);
    }

    /// <summary>
    /// Ensures the line is stamped on every given junction's cores, adding
    /// party line entities for junctions that do not have one yet. Entities
    /// already present are left as they are.
    /// </summary>
    public static async Task EnsureEntitiesAsync(AppDbContext context, PartyLineModel line,
                                                 IEnumerable<long> junctionIds, CancellationToken ct = default)
    {
        // Id!.Value throws if the line has no id yet, so the line must already be saved. The cast
        // keeps the id unchanged only within uint range, which every id passing IdFitsCores is.
        uint sessionId = (uint)line.Id!.Value;
        // Distinct stops a junction listed twice from getting two entities in one call.
        var wanted = junctionIds.Distinct().ToList();

        // Only party-line entities with this session id count as present. An entity of another
        // type sharing the session id does not stop a new one being added.
        var existing = await context.AudioEntity
            .Where(e => e.EntityType == EntityType.PartyLine && e.SessionId == sessionId &&
                        wanted.Contains(e.AtherInstanceAudioNetworkConfigurationModelId))
            .Select(e => e.AtherInstanceAudioNetworkConfigurationModelId)
            .ToListAsync(ct);

        foreach (long junctionId in wanted.Where(j => !existing.Contains(j)))
        {
            // This only tracks the entity; nothing is written until the caller saves the context.
            context.AudioEntity.Add(Entity(line, junctionId));
        }
    }

    /// <summary>
    /// Returns a new entity that is not added to any context.
    /// </summary>
    public static AudioEntityModel Entity(PartyLineModel line, long junctionId)
        => new()
        {
            Label = line.Label,
            AtherInstanceAudioNetworkConfigurationModelId = junctionId,
            AudioDirection = AudioDirection.Duplex,
            EntityType = EntityType.PartyLine,
            SessionId = (uint)line.Id!.Value
        };
}
