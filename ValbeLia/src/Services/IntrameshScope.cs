using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services;

// One decision about what "the Intramesh" is and who shares what.
//
// The Intramesh is the mesh of cores that share a cluster inside one audio
// network configuration. It is not "this configuration" - a configuration
// holds every core, a cluster some of them. So the mesh this core is part of
// is defined by its cluster membership, and this class is the only place that
// says so:
//   - no cluster we're a member of -> not in the Intramesh: no members,
//     nothing shared, every remote source rejected.
//   - a cluster -> we are in the Intramesh; only cores in the same cluster are
//     members of it, and a remote source must be shared by its own core with
//     the Intramesh.
//
// TryRemoteSource decides whether one source is reachable; CanSaveRemoteSource
// is the looser answer the config UI gets, which still returns true while a
// core's Intramesh id isn't known yet ("not yet reported" vs a verdict).
public sealed class IntrameshScope
{
    // The entity kinds that can be Intramesh-global at all.
    public static readonly IReadOnlySet<EntityType> ShareableKinds = new HashSet<EntityType>
    {
        EntityType.ToneChannel,
        EntityType.InboundChannel,
        EntityType.InputDevice,
        EntityType.AudioFileChannel
    };

    /// <summary>
    /// False when the junction isn't found or our active instance is in no cluster.
    /// </summary>
    public bool Enabled { get; private init; }
    public long JunctionId { get; private init; }
    public long ConfigurationId { get; private init; }

    // Junctions of the cores that are in our cluster. Empty when we are not in
    // the Intramesh, so membership is "contains" and nothing else needs to
    // know that.
    private IReadOnlySet<long> _junctions = new HashSet<long>();

    // MeshCoreId per junction: the address a core is reached at from another
    // core.
    public IReadOnlyDictionary<long, int> MeshCoreIdByJunction { get; private init; }
        = new Dictionary<long, int>();

    // (junction, entity type, session id) for every Intramesh-global entity in
    // the members' cores.
    public IReadOnlySet<(long junctionId, EntityType type, uint sessionId)> Shared { get; private init; }
        = new HashSet<(long, EntityType, uint)>();

    public static async Task<IntrameshScope> LoadAsync(AppDbContext context, long junctionId)
    {
        var junction = await context.AtherInstanceAudioNetworkConfiguration
            .Include(j => j.AudioNetworkConfiguration)
            .FirstOrDefaultAsync(j => j.Id == junctionId);
        // Unknown junction: the scope has Enabled false and empty sets, so every remote source is
        // rejected.
        if (junction is null)
            return new IntrameshScope { JunctionId = junctionId };

        var configurationId = junction.AudioNetworkConfigurationModelId;

        // The cluster this core is a member of. No cluster means we are not in
        // the Intramesh at all.
        var membership = await context.IntrameshClusterMember
            .Where(m => m.Cluster.AudioNetworkConfigurationModelId == configurationId)
            .Select(m => new { m.IntrameshClusterModelId, m.AtherInstanceModelId })
            .ToListAsync();

        // Cluster membership is looked up by this returned instance, not by the junction's own
        // AtherInstanceModelId.
        var activeInstance = await LogicalCore.ActiveInstanceAsync(context, configurationId, junction.AtherInstanceModelId);
        var myCluster = membership.FirstOrDefault(m => m.AtherInstanceModelId == activeInstance)
            ?.IntrameshClusterModelId;

        // Members are that cluster's cores; cores with no cluster share
        // nothing and are in nothing.
        var clusterInstances = membership
            .Where(m => myCluster is not null && m.IntrameshClusterModelId == myCluster)
            .Select(m => m.AtherInstanceModelId)
            .ToHashSet();

        // Filtered by configuration in the database, then by cluster in memory. With no cluster,
        // clusterInstances is empty, so this list, _junctions and Shared all end up empty.
        var junctions = (await context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId
                        && j.Id != null)
            .Select(j => new { Id = j.Id!.Value, j.AtherInstanceModelId, MeshCoreId = j.AtherInstance!.MeshCoreId })
            .ToListAsync())
            .Where(j => clusterInstances.Contains(j.AtherInstanceModelId))
            .ToList();
        var myJunctions = junctions.Select(j => j.Id).ToHashSet();

        var shared = await SharedAsync(context, myJunctions);

        // A null or non-positive MeshCoreId fails "> 0" and is left out, so such cores resolve to
        // the "hasn't reported" reason.
        return new IntrameshScope
        {
            Enabled = myCluster is not null,
            JunctionId = junctionId,
            ConfigurationId = configurationId,
            MeshCoreIdByJunction = junctions
                .Where(j => j.MeshCoreId > 0)
                .ToDictionary(j => j.Id, j => j.MeshCoreId!.Value),
            Shared = shared,
            _junctions = myJunctions
        };
    }

    /// <summary>
    /// An empty junctionIds gives an empty set. Each kind is queried separately and tagged with its
    /// own EntityType, so equal session ids of different kinds don't collide.
    /// </summary>
    public static async Task<HashSet<(long junctionId, EntityType type, uint sessionId)>> SharedAsync(
        AppDbContext context, IReadOnlyCollection<long> junctionIds)
    {
        var shared = new HashSet<(long, EntityType, uint)>();

        var tone = await context.ToneChannel
            .Where(x => x.IntrameshGlobal && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync();
        // SessionId is cast so the key matches the uint in the Shared tuple that TryRemoteSource
        // looks up.
        foreach (var g in tone)
            shared.Add((g.AtherInstanceAudioNetworkConfigurationModelId, EntityType.ToneChannel, (uint)g.SessionId));

        // Only the stream root, not its redundant duplicates.
        var streams = await context.InboundStream
            .Where(x => x.IntrameshGlobal && x.RedundantOfInboundStreamId == null
                        && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync();
        // Redundant duplicates are never added, so a source that is one of them fails the Shared
        // check.
        foreach (var s in streams)
            shared.Add((s.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InboundChannel, (uint)s.SessionId));

        var devices = await context.InputDeviceAudioStream
            .Where(x => x.IntrameshGlobal && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync();
        foreach (var d in devices)
            shared.Add((d.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InputDevice, (uint)d.SessionId));

        var files = await context.AudioFile
            .Where(x => x.IntrameshGlobal && junctionIds.Contains(x.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync();
        foreach (var f in files)
            shared.Add((f.AtherInstanceAudioNetworkConfigurationModelId, EntityType.AudioFileChannel, f.SessionId));

        return shared;
    }

    // ---- Remote source resolution ----

    // Decide whether a remote source can be referenced from the given core,
    // and how: returns the source's own core id for local resolution. The
    // config UI uses CanSaveRemoteSource (below) with the same reasons.
    public bool TryRemoteSource(AudioEntityModel source, out int coreId, out string reason)
    {
        // Out parameters must be set on every path; callers see 0 whenever the result is false.
        coreId = 0;
        var junctionId = source.AtherInstanceAudioNetworkConfigurationModelId;

        // Check order matters: the "not reported" reason is reached only after membership and
        // sharing pass, so CanSaveRemoteSource never lets through a source from a non-member core
        // or an unshared one.
        if (!Enabled)
        {
            reason = "it is on another core and this configuration doesn't have Intramesh on";
            return false;
        }

        // _junctions holds only our cluster's junctions, so a core in this configuration but
        // outside our cluster is also rejected here.
        if (!_junctions.Contains(junctionId))
        {
            reason = "it is on a core that isn't in this configuration";
            return false;
        }

        // Another core's stream is only addressable if that core is a member
        // of our cluster (checked above) and shares it with the Intramesh.
        if (!Shared.Contains((junctionId, source.EntityType, source.SessionId)))
        {
            reason = "its core doesn't share it with the Intramesh";
            return false;
        }

        // On a miss TryGetValue leaves coreId at 0.
        if (!MeshCoreIdByJunction.TryGetValue(junctionId, out coreId))
        {
            reason = "its core hasn't reported its Intramesh id yet (it needs to connect once)";
            return false;
        }

        reason = "";
        return true;
    }

    // For the config UI: "not yet reported" counts as saveable, since the id
    // arrives once the core connects.
    public bool CanSaveRemoteSource(AudioEntityModel source, out string reason)
    {
        // The core id is discarded; the UI only needs the verdict and the reason.
        if (TryRemoteSource(source, out _, out reason))
            return true;

        // This prefix must match the reason text set for a missing Intramesh id in
        // TryRemoteSource; if either changes alone, cores that haven't reported become unsaveable.
        if (reason.StartsWith("its core hasn't reported", StringComparison.Ordinal))
        {
            reason = "";
            return true;
        }

        return false;
    }

    // Is this junction on one of our cores? Cluster cores only, since that is
    // all the scope knows about.
    public bool InConfiguration(long junctionId) => _junctions.Contains(junctionId);
}
