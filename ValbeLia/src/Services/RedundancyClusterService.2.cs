/*
 * Keeps redundancy clusters (an active core, a standby and a witness) per configuration in the
 * database and pushes them to the running cores. Static helpers read, copy and remove clusters by
 * configuration. SaveAsync checks a cluster against the configuration's cores, other clusters,
 * Intramesh cluster membership, items on the passive cores and the license pool before writing it.
 * ApplyAsync reads each member's Raft identity, has the active core add missing members to its
 * mesh and set the failover group, then removes stale failover groups of this configuration's
 * cores. Problems with unreachable cores come back as text notes rather than exceptions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;
using System.Net;
using System.Net.Sockets;

namespace ValbeLia.Services;

/// <summary>
/// Saving a redundancy cluster, and the mesh-side work of a running configuration: the cores
/// of a cluster join the mesh of its active core, which is then told about the failover group.
/// </summary>
public sealed class RedundancyClusterService
{
    private readonly AppDbContext _context;
    private readonly AtherInstanceManager _instances;
    private readonly ILogger<RedundancyClusterService> _logger;

    public RedundancyClusterService(AppDbContext context, AtherInstanceManager instances,
        ILogger<RedundancyClusterService> logger)
    {
        _context = context;
        _instances = instances;
        _logger = logger;
    }

    /// <summary>The three cores of a cluster.</summary>
    public static IEnumerable<long> MembersOf(RedundancyClusterModel cluster)
    {
        // The three ids are yielded in role order with no deduplication; SaveAsync is what keeps
        // them distinct.
        yield return cluster.ActiveInstanceId;
        yield return cluster.StandbyInstanceId;
        yield return cluster.WitnessInstanceId;
    }

    /// <summary>Every core that carries a redundancy cluster in the active configuration.</summary>
    public static async Task<HashSet<long>> MembersOfActiveConfigurationAsync(AppDbContext context,
        CancellationToken ct = default)
    {
        // With no active profile, or a profile without an active configuration, the result is an
        // empty set.
        var profile = await context.LicenseProfile.AsNoTracking().FirstOrDefaultAsync(p => p.IsActive, ct);
        if (profile?.ActiveConfigurationId is not { } configurationId) return [];

        var clusters = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // The set collapses repeats, so a core named in two clusters appears once.
        return clusters.SelectMany(MembersOf).ToHashSet();
    }

    /// <summary>The standbys and witnesses of a configuration - they carry no audio of their own.</summary>
    public static async Task<HashSet<long>> PassiveMembersAsync(AppDbContext context, long configurationId,
        CancellationToken ct = default)
    {
        var clusters = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // The active core is left out on purpose; only these two roles are passive.
        return clusters.SelectMany(c => new[] { c.StandbyInstanceId, c.WitnessInstanceId }).ToHashSet();
    }

    /// <summary>Copies the clusters of one configuration to another.</summary>
    public static async Task CopyAsync(AppDbContext context, long fromConfigurationId, long toConfigurationId,
        CancellationToken ct = default)
    {
        var clusters = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == fromConfigurationId).ToListAsync(ct);
        foreach (var cluster in clusters)
        {
            // The rows were read without tracking, so clearing the key and re-adding them inserts
            // new clusters and leaves the source configuration's rows untouched.
            cluster.Id = null;
            cluster.AudioNetworkConfigurationModelId = toConfigurationId;
            context.RedundancyCluster.Add(cluster);
        }

        await context.SaveChangesAsync(ct);
    }

    /// <summary>Removes every cluster of the configuration the core was in.</summary>
    public static async Task RemoveCoreAsync(AppDbContext context, long configurationId, long instanceId,
        CancellationToken ct = default)
    {
        // A cluster matches if the core fills any of its three roles, and the whole cluster is
        // removed, not just that core.
        var clusters = await context.RedundancyCluster.Where(
            c => c.AudioNetworkConfigurationModelId == configurationId
                 && (c.ActiveInstanceId == instanceId || c.StandbyInstanceId == instanceId
                                                       || c.WitnessInstanceId == instanceId)).ToListAsync(ct);
        context.RedundancyCluster.RemoveRange(clusters);
        await context.SaveChangesAsync(ct);
    }

    /// <summary>IPv4 prefix notation, <c>10.0.0.50/24</c>; prefix optional.</summary>
    public static bool IsAddressWithPrefix(string value)
    {
        int slash = value.IndexOf('/');
        if (slash <= 0)
            return IPAddress.TryParse(value, out IPAddress? v) && v.AddressFamily == AddressFamily.InterNetwork;
        return IPAddress.TryParse(value[..slash], out IPAddress? address)
               && address.AddressFamily == AddressFamily.InterNetwork
               && int.TryParse(value[(slash + 1)..], out int prefix) && prefix is >= 1 and <= 32;
    }

    /// <summary>Clusters this licensing profile may still add.</summary>
    public async Task<int> PoolRemainingAsync(long configurationId, long? excludingClusterId,
        CancellationToken ct = default)
    {
        var master = await LicenseProfileService.GlobalMasterAsync(_context, ct);
        // Without a global master the limit is 0, so the remaining count is zero or negative and
        // SaveAsync refuses.
        int limit = master is null ? 0 : LicenseItems.Get(LicenseItems.Of(master), "redundancy_clusters");
        long? profileId = await _context.AudioNetworkConfiguration
            .Where(c => c.Id == configurationId).Select(c => c.LicenseProfileModelId).FirstOrDefaultAsync(ct);
        // Counts clusters in every configuration of the same licensing profile, leaving out the
        // cluster being edited. With a limit of 3 and 3 saved clusters, editing one of them counts
        // 2 and returns 1, so the edit passes while a new cluster is refused.
        int used = await _context.RedundancyCluster.CountAsync(
            c => c.Id != excludingClusterId
                 && _context.AudioNetworkConfiguration.Any(
                     a => a.Id == c.AudioNetworkConfigurationModelId
                          && a.LicenseProfileModelId == profileId), ct);
        // Can be negative when more clusters exist than the license allows.
        return limit - used;
    }

    /// <summary>
    /// Creates or edits a redundancy cluster of a configuration.
    /// </summary>
    public async Task<RedundancyClusterModel> SaveAsync(long configurationId, long? clusterId,
        string name, long active, long standby, long witness, string? virtualIp, int holdMs,
        CancellationToken ct = default)
    {
        // Trimming before the length check makes a whitespace-only name count as empty.
        name = name.Trim();
        string? vip = string.IsNullOrWhiteSpace(virtualIp) ? null : virtualIp.Trim();
        if (name.Length == 0) throw new RedundancyClusterException("A redundancy cluster needs a name.");
        // Distinct must leave three ids; active 4, standby 4, witness 7 leaves two and is
        // rejected.
        if (new[] { active, standby, witness }.Distinct().Count() != 3)
            throw new RedundancyClusterException("The active core, the standby and the witness "
                                                 + "must be three different cores.");
        // Both ends are allowed: 500 and 60000 pass, 499 does not.
        if (holdMs is < 500 or > 60000)
            throw new RedundancyClusterException("The takeover time must be between 500 and 60000 ms.");
        if (vip is not null && !IsAddressWithPrefix(vip))
            throw new RedundancyClusterException("Enter the virtual IP as address/prefix, like 10.0.0.50/24.");

        // Rows without an Id are filtered out, which is what lets Id!.Value hold; the names are
        // kept for the error messages below.
        var junctions = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null)
            .Select(j => new { j.AtherInstanceModelId, Id = j.Id!.Value, j.AtherInstance.Name })
            .ToListAsync(ct);
        // Each of the three cores must have a junction row in this configuration.
        if (new[] { active, standby, witness }.Any(i => junctions.All(j => j.AtherInstanceModelId != i)))
            throw new RedundancyClusterException("All three cores must be in this configuration.");

        // every other cluster of the configuration - the core the user picked might
        // already be the standby or the witness of another one
        var other = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId
                        && c.Id != clusterId).ToListAsync(ct);
        // The cluster being edited is excluded by the query above, so saving it again with its own
        // cores does not clash with itself.
        var inClusters = other.SelectMany(MembersOf).ToHashSet();
        var clash = new[] { active, standby, witness }.Where(inClusters.Contains).ToList();
        // The message names every clashing core, looked up through the junction rows.
        if (clash.Count > 0)
            throw new RedundancyClusterException(
                string.Join(", ", junctions.Where(j => clash.Contains(j.AtherInstanceModelId))
                    .Select(j => j.Name)) + " already in another redundancy cluster.");

        // Only Intramesh clusters of this same configuration are checked.
        bool inMesh = await _context.IntrameshClusterMember.AnyAsync(
            m => m.Cluster.AudioNetworkConfigurationModelId == configurationId
                 && (m.AtherInstanceModelId == active
                     || m.AtherInstanceModelId == standby || m.AtherInstanceModelId == witness), ct);
        if (inMesh)
            throw new RedundancyClusterException(
                "A core in an Intramesh cluster can't also be in a redundancy cluster. "
                + "Take it out of the Intramesh cluster first.");

        // as a standby and a witness a core may hold no items of its own
        foreach (long passive in new[] { standby, witness })
        {
            // First cannot fail here, because the membership check above already found every core
            // among the junctions.
            var junction = junctions.First(j => j.AtherInstanceModelId == passive);
            // Items hang off the junction row, so only items of this configuration count; the
            // core's items elsewhere are allowed.
            bool hasItems = await _context.AudioEntity.AnyAsync(
                e => e.AtherInstanceAudioNetworkConfigurationModelId == junction.Id, ct);
            if (hasItems)
                throw new RedundancyClusterException(
                    junction.Name + " has items in this configuration. The standby and the witness only "
                    + "mirror the active core, so remove them first.");
        }

        // Runs after all cheaper checks; passing clusterId keeps an edited cluster from counting
        // against itself.
        int remaining = await PoolRemainingAsync(configurationId, clusterId, ct);
        if (remaining < 1)
            throw new RedundancyClusterException(
                "The license has no redundancy cluster left in this licensing profile.");

        RedundancyClusterModel model;
        // An edit loads the tracked entity and is scoped to the configuration, so an id from
        // another configuration reports not found.
        if (clusterId is { } id)
        {
            model = await _context.RedundancyCluster.FirstOrDefaultAsync(
                        c => c.Id == id && c.AudioNetworkConfigurationModelId == configurationId, ct)
                    ?? throw new RedundancyClusterException("Redundancy cluster not found.");
        }
        else
        {
            model = new RedundancyClusterModel
            {
                Id = null,
                AudioNetworkConfigurationModelId = configurationId,
                Name = name,
                ActiveInstanceId = active,
                StandbyInstanceId = standby,
                WitnessInstanceId = witness
            };
            _context.RedundancyCluster.Add(model);
        }

        // These assignments run for both new and edited clusters, so both paths end with the same
        // values.
        model.Name = name;
        model.ActiveInstanceId = active;
        model.StandbyInstanceId = standby;
        model.WitnessInstanceId = witness;
        model.VirtualIp = vip;
        model.HoldMs = holdMs;
        // One save writes the insert or update; a new model gets its key here before being
        // returned.
        await _context.SaveChangesAsync(ct);
        return model;
    }

    public async Task DeleteAsync(long configurationId, long clusterId, CancellationToken ct = default)
    {
        // Scoped to the configuration, like the edit path, so a matching id alone is not enough.
        var cluster = await _context.RedundancyCluster.FirstOrDefaultAsync(
                          c => c.Id == clusterId && c.AudioNetworkConfigurationModelId == configurationId, ct)
                      ?? throw new RedundancyClusterException("Redundancy cluster not found.");
        _context.RedundancyCluster.Remove(cluster);
        await _context.SaveChangesAsync(ct);
    }

    /// <summary>The Intramesh identity a core reports, or why there is none.</summary>
    private async Task<(GetRaftIdentityResponse? Identity, string? Unreachable)> IdentityAsync(
        long instanceId, string name, CancellationToken ct)
    {
        // Offline, dead or inoperable cores become a note without any remote call.
        var client = _instances.GetClient(instanceId);
        if (client is null || !client.IsAlive || !_instances.IsOperable(instanceId))
            return (null, name + " is offline");
        try
        {
            var identity = await client.Intermesh.GetRaftIdentity(ct);
            // A Raft server id of 0 is treated as Intramesh not running on the core.
            return identity.RaftServerId == 0
                ? (null, name + " doesn't have Intramesh running")
                : (identity, null);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Could not read the Intramesh identity of instance {Id}.", instanceId);
            return (null, name + " didn't report its Intramesh identity");
        }
    }

    /// <summary>
    /// Brings every core of a configuration into line with its redundancy clusters.
    /// Returns notes on what can't be done yet - a core that is offline waits.
    /// </summary>
    public async Task<IReadOnlyList<string>> ApplyAsync(long configurationId, CancellationToken ct = default)
    {
        var notes = new List<string>();

        // Maps each core of the configuration to its name; a core listed twice would make
        // ToDictionaryAsync throw.
        var names = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .ToDictionaryAsync(j => j.AtherInstanceModelId, j => j.AtherInstance.Name, ct);

        var clusters = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // Collects the Raft ids of active cores whose cluster was handled, so the cleanup below
        // leaves their failover groups alone.
        var configuredCoreIds = new HashSet<int>();

        foreach (var cluster in clusters)
        {
            var identities = new Dictionary<long, GetRaftIdentityResponse>();
            foreach (long instance in MembersOf(cluster))
            {
                // A core missing from the configuration is named "#id" in notes.
                var (identity, issue) = await IdentityAsync(instance,
                    names.GetValueOrDefault(instance) ?? $"#{instance}", ct);
                if (identity is not null) identities[instance] = identity;
                else if (issue is not null) notes.Add(cluster.Name + ": " + issue);
            }

            // Without the active core's identity the cluster is skipped; its core is then also
            // unreachable in the cleanup, so an existing group of it is not removed.
            if (!identities.TryGetValue(cluster.ActiveInstanceId, out var active)) continue;
            configuredCoreIds.Add(active.RaftServerId);
            // IdentityAsync returns an identity only after finding a client for this core, which
            // is why the null-forgiving operator is used.
            var client = _instances.GetClient(cluster.ActiveInstanceId)!;

            // Members that answered but that the active core does not list yet, the witness
            // included, are asked to join.
            var missing = identities
                .Where(kv => kv.Key != cluster.ActiveInstanceId && !active.MemberIds.Contains(kv.Value.RaftServerId))
                .Select(kv => kv.Value).ToList();
            if (missing.Count > 0)
            {
                var added = await client.Intermesh.AddDevices(missing.Select(m => new IntermeshDevice
                {
                    Name = m.DeviceName, GrpcEndpoint = m.GrpcEndpoint, RaftEndpoint = m.RaftEndpoint
                }), ct);
                // One note per cluster: the joining names, or a general failure if any status is
                // not Success.
                notes.Add(added.Status.All(s => s == AudioActionStatus.Success)
                    ? cluster.Name + ": " + string.Join(", ", missing.Select(m => m.DeviceName)) + " joining the mesh"
                    : cluster.Name + ": not every core could join the mesh");
            }

            // The witness is not needed for the failover group, but the standby is.
            if (!identities.TryGetValue(cluster.StandbyInstanceId, out var standby))
            {
                notes.Add(cluster.Name + ": its failover group waits until the standby is reachable");
                continue;
            }

            // The active core's Raft id serves as both CoreId and PrimaryInstanceId; a missing
            // virtual IP is sent as an empty string, and HoldMs fits uint in the range SaveAsync
            // enforces.
            var set = await client.Intermesh.SetFailoverGroup(new FailoverGroup
            {
                CoreId = active.RaftServerId,
                PrimaryInstanceId = active.RaftServerId,
                StandbyInstanceId = standby.RaftServerId,
                HoldMs = (uint)cluster.HoldMs,
                VirtualIp = cluster.VirtualIp ?? string.Empty
            }, ct);
            notes.Add(set.Status == AudioActionStatus.Success
                ? $"{cluster.Name}: {names.GetValueOrDefault(cluster.StandbyInstanceId)} stands by for "
                  + $"{names.GetValueOrDefault(cluster.ActiveInstanceId)}"
                : cluster.Name + ": the failover group was refused (" + set.Error + ")");
        }

        // groups of cores of this configuration that no configured cluster accounts for
        // are taken out again
        var configurationRaftIds = new HashSet<int>();
        // The failover status is read from the first core that answers, and via remembers that
        // core so removals go to the same one.
        GetFailoverStatusResponse? status = null;
        AudioEngineGrpcClient? via = null;
        foreach (long instance in names.Keys)
        {
            // Every reachable core is still visited to gather the Raft ids of this configuration.
            var (identity, _) = await IdentityAsync(instance, names[instance], ct);
            if (identity is null) continue;
            configurationRaftIds.Add(identity.RaftServerId);
            try
            {
                // A failed status call leaves status null, so the next reachable core is tried.
                if (status is null)
                {
                    via = _instances.GetClient(instance);
                    status = await via.Intermesh.GetFailoverStatus(ct);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogDebug(ex, "No failover status from {Id}.", instance);
            }
        }
        foreach (var group in status?.Groups ?? Enumerable.Empty<FailoverGroupStatus>())
        {
            int coreId = group.Group?.CoreId ?? 0;
            // Skips groups without a core, groups just set for a cluster and groups of cores not
            // reachable in this configuration. With configured {5} and reachable {5, 9}, group 9
            // is removed while 5 and 12 are kept.
            if (coreId == 0 || configuredCoreIds.Contains(coreId) || !configurationRaftIds.Contains(coreId)) continue;
            var removed = await via!.Intermesh.RemoveFailoverGroup(coreId, ct);
            notes.Add(removed.Status == AudioActionStatus.Success
                ? $"Removed the failover group of mesh core {coreId}, which this configuration no longer has"
                : $"The failover group of mesh core {coreId} could not be removed ({removed.Error})");
        }

        // Every note is also logged before being returned.
        foreach (string note in notes)
            _logger.LogInformation("Redundancy clusters of configuration {Configuration}: {Note}",
                configurationId, note);
        return notes;
    }
}
