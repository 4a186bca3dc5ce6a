using Microsoft.EntityFrameworkCore;

using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services;

/// <summary>
/// The redundancy clusters of a configuration - an active core, a standby and a witness - and the
/// failover groups Apply sets up for them on the cores.
/// </summary>
public sealed class RedundancyClusterService(AppDbContext context, AtherInstanceManager instances,
    ILogger<RedundancyClusterService> logger)
{
    private readonly AppDbContext _context = context;
    private readonly AtherInstanceManager _instances = instances;
    private readonly ILogger<RedundancyClusterService> _logger = logger;

    /// <summary>
    /// How long the cores of a cluster get to join the active core's Intramesh cluster. Missing it
    /// doesn't fail Apply.
    /// </summary>
    private static readonly TimeSpan MemberJoinTimeout = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan MemberJoinPoll = TimeSpan.FromMilliseconds(250);

    /// <summary>The active core, the standby and the witness, in that order.</summary>
    public static IEnumerable<long> MembersOf(RedundancyClusterModel cluster)
    {
        yield return cluster.ActiveInstanceId;
        yield return cluster.StandbyInstanceId;
        yield return cluster.WitnessInstanceId;
    }

    /// <summary>How many redundancy clusters the stored license allows; none once it has expired.</summary>
    public static int LicensedClusters(MasterLicenseModel? master)
    {
        // The license counts as expired from its expiry instant on, so an expiry equal to now
        // already yields no clusters.
        if (master is null || master.DATE_TIME_OF_EXPIRY <= DateTimeOffset.UtcNow)
            return 0;
        return LicenseItems.Get(LicenseItems.Of(master), "redundancy_clusters");
    }

    /// <summary>
    /// The clusters that may be in use: the license's count, oldest first. After a relicense any
    /// extra clusters exist but stay dormant.
    /// </summary>
    public static async Task<HashSet<long>> LicensedClusterIdsAsync(AppDbContext context,
        long configurationId, CancellationToken ct = default)
    {
        int licensed = LicensedClusters(await LicenseProfileService.GlobalMasterAsync(context, ct));
        if (licensed <= 0)
            return [];

        List<long> ids = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId)
            .OrderBy(c => c.Id).Select(c => c.Id!.Value).ToListAsync(ct);
        // Oldest first means lowest id first. With a license for 2 and clusters 5, 9 and 12,
        // clusters 5 and 9 are licensed and 12 stays dormant. If the license covers more than
        // exist, all of them count.
        return [.. ids.Take(licensed)];
    }

    /// <summary>The cores of every active configuration's licensed redundancy clusters.</summary>
    public static async Task<HashSet<long>> MembersOfActiveConfigurationAsync(
        AppDbContext context, CancellationToken ct = default)
    {
        HashSet<long> result = [];
        foreach (long configurationId in await ActiveConfigurations.IdsAsync(context, ct))
        {
            HashSet<long> licensed = await LicensedClusterIdsAsync(context, configurationId, ct);
            List<RedundancyClusterModel> clusters = await context.RedundancyCluster.AsNoTracking()
                .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
            // Only licensed clusters contribute their cores, so a dormant cluster's cores count as
            // ordinary instances.
            result.UnionWith(clusters.Where(c => licensed.Contains(c.Id!.Value)).SelectMany(MembersOf));
        }
        return result;
    }

    /// <summary>The redundancy clusters the configurations of the active licensing profile use.</summary>
    public static async Task<int> ClustersInUseAsync(AppDbContext context, CancellationToken ct = default)
    {
        LicenseProfileModel? profile = await context.LicenseProfile.AsNoTracking()
            .FirstOrDefaultAsync(p => p.IsActive, ct);
        // Without an active licensing profile nothing counts as in use.
        if (profile?.Id is not long profileId)
            return 0;
        // Every cluster of the profile's configurations is counted, dormant ones included.
        return await context.RedundancyCluster
            .CountAsync(c => context.AudioNetworkConfiguration.Any(a => a.Id == c.AudioNetworkConfigurationModelId
                && a.LicenseProfileModelId == profileId), ct);
    }

    /// <summary>Every standby and witness of a configuration: the cores that mirror instead of running an entity themselves.</summary>
    public static async Task<HashSet<long>> PassiveMembersAsync(AppDbContext context,
        long configurationId, CancellationToken ct = default)
    {
        List<RedundancyClusterModel> clusters = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // This takes every cluster of the configuration, without the license filter the other
        // lookups apply.
        return [.. clusters.SelectMany(c => new[] { c.StandbyInstanceId, c.WitnessInstanceId })];
    }

    /// <summary>
    /// Whether the instance trusts a CA it generated itself: gRPC over TLS is active and no CA from
    /// Settings is assigned, and the instance carries its own certificate.
    /// </summary>
    public static bool IsOwnCa(bool grpcTlsActive, long? certificateAuthorityId, string? caCertificatePem)
        => grpcTlsActive && certificateAuthorityId is null && !string.IsNullOrWhiteSpace(caCertificatePem);

    /// <summary>The names of the given cores that trust a CA they generated themselves.</summary>
    public static async Task<List<string>> OwnCaNamesAsync(AppDbContext context,
        IEnumerable<long> instanceIds, CancellationToken ct = default)
    {
        // Non-positive ids and repeats are dropped. Distinct keeps each id at its first position,
        // which fixes the order of the result.
        List<long> ids = [.. instanceIds.Where(id => id > 0).Distinct()];
        var cores = await context.AtherInstance.AsNoTracking()
            .Where(i => ids.Contains(i.Id!.Value))
            .Select(i => new
            {
                Id = i.Id!.Value, i.Name, i.GrpcTlsActive,
                i.CertificateAuthorityId, i.TlsCaCertificatePem
            })
            .ToListAsync(ct);
        // In the order the ids were given, not the query's
        return [.. ids.Select(id => cores.FirstOrDefault(c => c.Id == id))
            .Where(c => c is not null && IsOwnCa(c.GrpcTlsActive, c.CertificateAuthorityId, c.TlsCaCertificatePem))
            .Select(c => c!.Name ?? c.Id.ToString())];
    }

    /// <summary>The role this instance plays in its own configuration's redundancy clusters - the one the group sets and reports for it.</summary>
    public static async Task<InstanceRedundancyRole?> RoleOfAsync(AppDbContext context,
        long instanceId, CancellationToken ct = default)
    {
        List<long> activeIds = await ActiveConfigurations.IdsAsync(context, ct);
        if (activeIds.Count == 0)
            return null;

        // Ordering by id means that when the instance sits in clusters of several active
        // configurations, the lowest-id licensed one decides its role.
        List<RedundancyClusterModel> candidates = await context.RedundancyCluster.AsNoTracking()
            .Where(c => activeIds.Contains(c.AudioNetworkConfigurationModelId)
                && (c.ActiveInstanceId == instanceId || c.StandbyInstanceId == instanceId || c.WitnessInstanceId == instanceId))
            .OrderBy(c => c.Id).ToListAsync(ct);
        if (candidates.Count == 0)
            return null;

        RedundancyClusterModel? cluster = null;
        foreach (RedundancyClusterModel candidate in candidates)
        {
            // Licensing is judged per configuration, since each candidate may come from a
            // different active configuration.
            HashSet<long> licensed = await LicensedClusterIdsAsync(context,
                candidate.AudioNetworkConfigurationModelId, ct);
            if (licensed.Contains(candidate.Id!.Value))
            {
                cluster = candidate;
                break;
            }
        }
        if (cluster is null)
            return null;

        // The checks run active first, then standby, so anything that is neither counts as
        // witness. MembersOf guarantees the three ids differ for a saved cluster.
        RedundancyRole role = cluster.ActiveInstanceId == instanceId ? RedundancyRole.Active
            : cluster.StandbyInstanceId == instanceId ? RedundancyRole.Standby : RedundancyRole.Witness;
        string? primaryName = await context.AtherInstance.AsNoTracking()
            .Where(i => i.Id == cluster.ActiveInstanceId)
            .Select(i => i.Name).FirstOrDefaultAsync(ct);
        // A primary without a usable name is shown as "#" plus its id, for example "#42".
        return new InstanceRedundancyRole(role, cluster.Id!.Value, cluster.Name, cluster.ActiveInstanceId,
            string.IsNullOrWhiteSpace(primaryName) ? $"#{cluster.ActiveInstanceId}" : primaryName);
    }

    /// <summary>
    /// The primary's API key and CA certificate - a standby or witness authenticates to and trusts
    /// them, so a change there has to reach their own copies. Null for a core that leads its group.
    /// </summary>
    public static async Task<(string? ApiKey, string? CaCertificatePem)?> InheritedAccessAsync(
        AppDbContext context, long instanceId, CancellationToken ct = default)
    {
        InstanceRedundancyRole? role = await RoleOfAsync(context, instanceId, ct);
        // An instance outside any licensed cluster, or one that leads its own, inherits nothing.
        if (role is null || role.Role == RedundancyRole.Active)
            return null;
        var access = await context.AtherInstance.AsNoTracking()
            .Where(i => i.Id == role.PrimaryInstanceId)
            .Select(i => new { i.GrpcApiKey, i.TlsCaCertificatePem })
            .FirstOrDefaultAsync(ct);
        // Null also when the primary's instance row no longer exists.
        return access is null ? null : (access.GrpcApiKey, access.TlsCaCertificatePem);
    }

    /// <summary>
    /// Arms the instance's inherited access (<see cref="InheritedAccessAsync"/>) in the trust table,
    /// or clears it where the instance inherits none.
    /// </summary>
    public static async Task RestoreInheritedAccessAsync(AppDbContext context, long instanceId, CancellationToken ct = default)
    {
        var inherited = await InheritedAccessAsync(context, instanceId, ct);
        Security.CoreTrust.SetInherited(instanceId, inherited?.ApiKey, inherited?.CaCertificatePem);
    }

    /// <summary>The message a standby or witness gives for changing something only its active core can be changed on.</summary>
    public static string ControlledByPrimaryMessage(InstanceRedundancyRole role)
        => $"{role.PrimaryName} controls this setting for the redundancy group {role.ClusterName}. Change it on {role.PrimaryName}.";

    /// <summary>
    /// Why a standby or witness can't change a setting its active core controls; null where the
    /// instance may change it itself.
    /// </summary>
    public static async Task<string?> ReplicatedSettingLockAsync(AppDbContext context,
        long instanceId, CancellationToken ct = default)
    {
        InstanceRedundancyRole? role = await RoleOfAsync(context, instanceId, ct);
        return role is null || role.Role == RedundancyRole.Active
            ? null
            : ControlledByPrimaryMessage(role);
    }

    /// <summary>
    /// Copies the profile's redundancy clusters into another configuration and returns old id to new
    /// id, so the copied entities and item groups can follow their cluster. No Intramesh membership
    /// is copied.
    /// </summary>
    public static async Task<Dictionary<long, long>> CopyAsync(AppDbContext context,
        long fromConfigurationId, long toConfigurationId, CancellationToken ct = default)
    {
        List<(long OldId, RedundancyClusterModel Copy)> copies = [];
        // Untracked rows can be re-added as new entities: clearing the id and changing the
        // configuration turns each one into an insert.
        List<RedundancyClusterModel> clusters = await context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == fromConfigurationId).ToListAsync(ct);
        foreach (RedundancyClusterModel cluster in clusters)
        {
            long oldId = cluster.Id!.Value;
            cluster.Id = null;
            cluster.AudioNetworkConfigurationModelId = toConfigurationId;
            context.RedundancyCluster.Add(cluster);
            copies.Add((oldId, cluster));
        }
        // One save assigns all the new ids, and they are read afterwards for the old-to-new map.
        await context.SaveChangesAsync(ct);
        return copies.ToDictionary(c => c.OldId, c => c.Copy.Id!.Value);
    }

    /// <summary>
    /// Unlinks the Intramesh members from the given redundancy clusters: removing a group from a
    /// configuration must not leave its cores linked to a cluster that isn't there.
    /// </summary>
    public static async Task ReleaseMeshMembershipAsync(AppDbContext context,
        IEnumerable<long> clusterIds, CancellationToken ct = default)
    {
        // The ids are materialised once, so the caller's sequence is enumerated a single time and
        // the query gets a plain list for Contains.
        List<long> ids = [.. clusterIds];
        // Tracked on purpose, so clearing the link below is what the save writes.
        List<IntrameshClusterMemberModel> members = await context.IntrameshClusterMember
            .Where(m => m.RedundancyClusterModelId != null && ids.Contains(m.RedundancyClusterModelId.Value))
            .ToListAsync(ct);
        foreach (IntrameshClusterMemberModel m in members)
            m.RedundancyClusterModelId = null;
        await context.SaveChangesAsync(ct);
    }

    /// <summary>Removes the redundancy clusters a core belongs to in one configuration, releasing their Intramesh membership first.</summary>
    public static async Task RemoveCoreAsync(AppDbContext context, long configurationId,
        long instanceId, CancellationToken ct = default)
    {
        List<RedundancyClusterModel> rows = await context.RedundancyCluster
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId
                && (c.ActiveInstanceId == instanceId || c.StandbyInstanceId == instanceId
                    || c.WitnessInstanceId == instanceId)).ToListAsync(ct);
        // Members are unlinked first, so no Intramesh member is left pointing at a cluster row
        // that is about to be deleted.
        await ReleaseMeshMembershipAsync(context, rows.Select(r => r.Id!.Value), ct);
        context.RedundancyCluster.RemoveRange(rows);
        await context.SaveChangesAsync(ct);
    }

    /// <summary>The redundancy clusters a configuration has linked to its Intramesh members.</summary>
    public static async Task<HashSet<long>> MeshedClusterIdsAsync(AppDbContext context,
        long configurationId, CancellationToken ct = default)
    {
        List<long> ids = await context.IntrameshClusterMember
            .Where(m => m.RedundancyClusterModelId != null
                && m.Cluster.AudioNetworkConfigurationModelId == configurationId)
            .Select(m => m.RedundancyClusterModelId!.Value).ToListAsync(ct);
        return [.. ids];
    }

    public static bool IsAddressWithPrefix(string value)
    {
        int slash = value.IndexOf('/');
        // With no slash, or a slash in front, the whole value is parsed as the address, so "/24"
        // fails there.
        string address = slash <= 0 ? value : value[..slash];
        if (!System.Net.IPAddress.TryParse(address, out System.Net.IPAddress? ip))
            return false;
        bool ipv6 = ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
        // A v6 address is accepted only where the network supports v6 at all
        if (ipv6 && !Networking.NetworkPolicy.Current.Ipv6Enabled)
            return false;
        // Only IPv4 and IPv6 addresses are accepted.
        if (!ipv6 && ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            return false;
        if (slash <= 0)
            return true;
        return int.TryParse(value[(slash + 1)..], out int prefix)
            && prefix >= 1 && prefix <= (ipv6 ? 128 : 32);
    }

    /// <summary>How many more redundancy clusters the license allows in the configuration's licensing profile, the excluded one not counted.</summary>
    public async Task<int> PoolRemainingAsync(long configurationId, long? excludingClusterId,
        CancellationToken ct = default)
    {
        MasterLicenseModel? master = await LicenseProfileService.GlobalMasterAsync(_context, ct);
        int licensed = master is null ? 0 : LicenseItems.Get(LicenseItems.Of(master), "redundancy_clusters");

        long? profileId = await _context.AudioNetworkConfiguration
            .Where(c => c.Id == configurationId)
            .Select(c => c.LicenseProfileModelId).FirstOrDefaultAsync(ct);

        // When a cluster is being edited it isn't counted against the pool. With a null id nothing
        // is excluded.
        int used = await _context.RedundancyCluster
            .CountAsync(c => c.Id != excludingClusterId
                && _context.AudioNetworkConfiguration.Any(a => a.Id == c.AudioNetworkConfigurationModelId
                    && a.LicenseProfileModelId == profileId), ct);
        // This can be negative. With 3 licensed and 3 used, editing one gives 3 - 2 = 1 and is
        // allowed, while a new one gives 0 and is refused.
        return licensed - used;
    }

    /// <summary>Saves a cluster. New rows hook into this configuration's own sub-tree; existing rows are re-pointed only if they already belong to it.</summary>
    public async Task<RedundancyClusterModel> SaveAsync(long configurationId, long? clusterId,
        string name, long active, long standby, long witness, string? virtualIp, int holdMs,
        CancellationToken ct = default)
    {
        name = name.Trim();
        string? normalizedIp = string.IsNullOrWhiteSpace(virtualIp) ? null : virtualIp.Trim();
        // Blank input means no virtual IP, stored as null rather than as whitespace.
        virtualIp = normalizedIp;
        if (name.Length == 0)
            throw new RedundancyClusterException("A redundancy cluster needs a name.");
        // Distinct over the three ids rejects any repeat, such as a core acting as both standby
        // and witness.
        if (new[] { active, standby, witness }.Distinct().Count() != 3)
            throw new RedundancyClusterException("The active core, the standby and the witness must be three different cores.");
        // The bounds are inclusive, so 500 and 60000 are accepted. The range also keeps the later
        // uint cast for HoldMs exact.
        if (holdMs < 500 || holdMs > 60_000)
            throw new RedundancyClusterException("The takeover time must be between 500 and 60000 ms.");
        if (virtualIp is not null && !IsAddressWithPrefix(virtualIp))
            throw new RedundancyClusterException("Enter the virtual IP as address/prefix, like 10.0.0.50/24.");

        var junctions = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null)
            .Select(j => new { j.AtherInstanceModelId, Id = j.Id!.Value, j.AtherInstance.Name })
            .ToListAsync(ct);
        // Every core must have a junction in this configuration. The First lookup further down
        // relies on this.
        if (new[] { active, standby, witness }.Any(i => junctions.All(j => j.AtherInstanceModelId != i)))
            throw new RedundancyClusterException("All three cores must be in this configuration.");

        List<(long Instance, long Partition)> memberships = (await _context.PartitionInstance.AsNoTracking()
                .Where(x => x.AtherInstanceModelId == active || x.AtherInstanceModelId == standby || x.AtherInstanceModelId == witness)
                .Select(x => new { x.AtherInstanceModelId, x.PartitionId })
                .ToListAsync(ct))
            .Select(x => (x.AtherInstanceModelId, x.PartitionId)).ToList();
        // The partition ids are sorted into one string for comparison. A core in partitions 3 and
        // 1 gives "1,3", and a core in none gives an empty string, which the other two must then
        // match.
        string PartitionSet(long instance) => string.Join(",",
            memberships.Where(m => m.Instance == instance).Select(m => m.Partition).OrderBy(p => p));
        if (PartitionSet(standby) != PartitionSet(active) || PartitionSet(witness) != PartitionSet(active))
            throw new RedundancyClusterException(
                "The active core, the standby and the witness must be in the same partitions. Fix their partitions on the Instances page first.");

        // The cluster being edited is left out, so keeping its own members isn't seen as a clash.
        List<RedundancyClusterModel> existing = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId && c.Id != clusterId)
            .ToListAsync(ct);
        HashSet<long> clash = [.. existing.SelectMany(MembersOf)];
        List<long> clashing = new[] { active, standby, witness }.Where(clash.Contains).ToList();
        if (clashing.Count > 0)
            throw new RedundancyClusterException(
                $"{string.Join(", ", junctions.Where(j => clashing.Contains(j.AtherInstanceModelId)).Select(j => j.Name))} already in another redundancy cluster.");

        // The active core brings the whole redundancy cluster into the Intramesh cluster; the
        // standby and the witness aren't members on their own.
        var meshedMembers = await _context.IntrameshClusterMember
            .Where(m => m.Cluster.AudioNetworkConfigurationModelId == configurationId
                && (m.AtherInstanceModelId == standby || m.AtherInstanceModelId == witness))
            .AnyAsync(ct);
        if (meshedMembers)
            throw new RedundancyClusterException("The standby and the witness can't be Intramesh members on their own. " +
                "Take them out of the Intramesh cluster; the active core brings the whole redundancy cluster in.");

        // The standby and the witness only mirror the active core, so neither may hold entities of its own.
        foreach (long passive in new[] { standby, witness })
        {
            // Always finds a junction, because the membership check above guarantees one for each
            // of the three cores.
            var junction = junctions.First(j => j.AtherInstanceModelId == passive);
            var hasEntities = await _context.AudioEntity.AnyAsync(e =>
                e.AtherInstanceAudioNetworkConfigurationModelId == junction.Id, ct);
            if (hasEntities)
                throw new RedundancyClusterException($"{junction.Name} has items in this configuration. The standby and the witness only mirror the active core, so remove them first.");
        }

        // The license is checked last, after every input check, so a bad input reports its own
        // problem first.
        int remaining = await PoolRemainingAsync(configurationId, clusterId, ct);
        if (remaining < 1)
            throw new RedundancyClusterException("The license has no redundancy cluster left in this licensing profile.");

        // An existing cluster is found only within this configuration, so an id from another
        // configuration reads as not found.
        RedundancyClusterModel cluster = clusterId is long id
            ? await _context.RedundancyCluster.FirstOrDefaultAsync(
                c => c.Id == id && c.AudioNetworkConfigurationModelId == configurationId, ct)
              ?? throw new RedundancyClusterException("Redundancy cluster not found.")
            : new RedundancyClusterModel
            {
                Id = null,
                AudioNetworkConfigurationModelId = configurationId,
                Name = name,
                ActiveInstanceId = active,
                StandbyInstanceId = standby,
                WitnessInstanceId = witness
            };
        // A new row already has these values from its initializer; only an existing row needs them
        // overwritten.
        if (clusterId is not null)
        {
            cluster.Name = name;
            cluster.ActiveInstanceId = active;
            cluster.StandbyInstanceId = standby;
            cluster.WitnessInstanceId = witness;
        }
        else
            _context.RedundancyCluster.Add(cluster);

        cluster.VirtualIp = virtualIp;
        cluster.HoldMs = holdMs;
        // The save comes before the sync, because a new cluster needs its generated id before
        // membership can link to it.
        await _context.SaveChangesAsync(ct);
        await SyncMeshMembershipAsync(_context, configurationId, cluster, ct);
        return cluster;
    }

    /// <summary>
    /// Points the configuration's Intramesh membership at the cluster's active core: a member linked
    /// to the cluster moves to the active core where that core isn't in the same Intramesh cluster
    /// yet, and only the active core's membership stays linked to the cluster.
    /// </summary>
    public static async Task SyncMeshMembershipAsync(AppDbContext context, long configurationId,
        RedundancyClusterModel cluster, CancellationToken ct = default)
    {
        // This picks up members linked to the cluster as well as every membership of the current
        // active core. That covers the case where the active core was swapped.
        List<IntrameshClusterMemberModel> leftover = await context.IntrameshClusterMember
            .Where(m => m.Cluster.AudioNetworkConfigurationModelId == configurationId
                && (m.RedundancyClusterModelId == cluster.Id || m.AtherInstanceModelId == cluster.ActiveInstanceId))
            .ToListAsync(ct);
        foreach (IntrameshClusterMemberModel member in leftover)
        {
            // A linked member moves to the active core unless that core is already in the same
            // Intramesh cluster. The list holds the tracked entities and reflects moves already
            // made, so only the first such member per Intramesh cluster moves; later ones find the
            // active core there and stay.
            if (member.AtherInstanceModelId != cluster.ActiveInstanceId
                && !leftover.Any(other => other.IntrameshClusterModelId == member.IntrameshClusterModelId
                    && other.AtherInstanceModelId == cluster.ActiveInstanceId))
            {
                member.AtherInstanceModelId = cluster.ActiveInstanceId;
            }
            // Only the active core's membership keeps the link. Any member that couldn't move is
            // unlinked instead.
            member.RedundancyClusterModelId = member.AtherInstanceModelId == cluster.ActiveInstanceId
                ? cluster.Id : null;
        }
        await context.SaveChangesAsync(ct);
    }

    public async Task DeleteAsync(long configurationId, long clusterId, CancellationToken ct = default)
    {
        RedundancyClusterModel cluster = await _context.RedundancyCluster.FirstOrDefaultAsync(
                c => c.Id == clusterId && c.AudioNetworkConfigurationModelId == configurationId, ct)
            ?? throw new RedundancyClusterException("Redundancy cluster not found.");
        // Membership is released before the row is removed, so no member keeps a link to the
        // deleted cluster.
        await ReleaseMeshMembershipAsync(_context, [clusterId], ct);
        _context.RedundancyCluster.Remove(cluster);
        await _context.SaveChangesAsync(ct);
    }

    /// <summary>The raft identity one core reports about itself. Unreachable, or without Intramesh running, reads as null with the reason.</summary>
    private async Task<(GetRaftIdentityResponse? Identity, string? Problem)> IdentityAsync(long instanceId,
        string name, CancellationToken ct)
    {
        AudioEngineGrpcClient? client = _instances.GetClient(instanceId);
        // A missing client, a dead connection or a non-operable instance all count as offline, and
        // no call is made.
        if (client is null || !client.IsAlive || !_instances.IsOperable(instanceId))
            return (null, $"{name} is offline");
        try
        {
            GetRaftIdentityResponse identity = await client.Intermesh.GetRaftIdentity(ct);
            // A raft server id of 0 is taken to mean Intramesh isn't running, so such a core never
            // yields an identity.
            return identity.RaftServerId == 0
                ? (null, $"{name} doesn't have Intramesh running")
                : (identity, null);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Could not read the Intramesh identity of instance {Id}.", instanceId);
            return (null, $"{name} didn't report its Intramesh identity");
        }
    }

    /// <summary>
    /// The clusters whose standby is active right now, active core to standby. Read from the first
    /// member that reports the failover status.
    /// </summary>
    public async Task<IReadOnlyDictionary<long, long>> CurrentActivesAsync(long configurationId,
        CancellationToken ct = default)
    {
        Dictionary<long, long> actives = [];
        List<RedundancyClusterModel> clusters = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        foreach (RedundancyClusterModel cluster in clusters)
        {
            // The standby's raft id is what identifies the cluster's group in the failover status.
            // Without it the cluster is skipped.
            var standby = await IdentityAsync(cluster.StandbyInstanceId,
                $"#{cluster.StandbyInstanceId}", ct);
            if (standby.Identity is null)
                continue;
            // A failover status isn't something the settings page can afford to fail on: an old
            // core doesn't answer it, and an unreachable one mustn't cost the other clusters theirs
            GetFailoverStatusResponse? status = null;
            // Members are tried in MembersOf order, and the first one that answers supplies the
            // status.
            foreach (long member in MembersOf(cluster))
            {
                AudioEngineGrpcClient? client = _instances.GetClient(member);
                if (client is null || !client.IsAlive || !_instances.IsOperable(member))
                    continue;
                try
                {
                    status = await client.Intermesh.GetFailoverStatus(ct);
                    break;
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogDebug(ex, "No failover status from {Id}.", member);
                }
            }
            FailoverGroupStatus? group = status?.Groups
                .FirstOrDefault(g => g.Group?.StandbyInstanceId == standby.Identity.RaftServerId);
            // The standby is counted as active only when the group names the standby's own raft id
            // as its active instance. The result maps the active core's instance id to the
            // standby's.
            if (group is not null && group.ActiveInstanceId == standby.Identity.RaftServerId)
                actives[cluster.ActiveInstanceId] = cluster.StandbyInstanceId;
        }
        return actives;
    }

    private async Task WaitForMembersAsync(long activeInstanceId, IEnumerable<int> raftIds, CancellationToken ct)
    {
        HashSet<int> wanted = [.. raftIds];
        DateTime deadline = DateTime.UtcNow + MemberJoinTimeout;
        // The core is polled every 250 ms for up to 10 s, about 40 reads. A cancelled token ends
        // the wait through Task.Delay.
        while (DateTime.UtcNow < deadline)
        {
            (GetRaftIdentityResponse? identity, _) = await IdentityAsync(activeInstanceId,
                $"#{activeInstanceId}", ct);
            // Each wanted id must be in the member list; extra members don't matter.
            if (identity is not null && wanted.IsSubsetOf(identity.MemberIds))
                return;
            await Task.Delay(MemberJoinPoll, ct);
        }
        // Running out of time only logs, and Apply carries on with the failover group.
        _logger.LogWarning("Not every core joined the mesh of instance {Id} within {Seconds}s.",
            activeInstanceId, MemberJoinTimeout.TotalSeconds);
    }

    /// <summary>
    /// Hands the configuration's redundancy clusters to their core groups: joins every core to its
    /// active core's Intramesh cluster, so the group has one to add the standby and the witness to,
    /// then sets up each failover group. A group that can't be set up says why instead of failing
    /// the apply.
    /// </summary>
    public async Task<IReadOnlyList<string>> ApplyAsync(long configurationId, CancellationToken ct = default)
    {
        List<string> applied = [];
        var names = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .Select(j => new { j.AtherInstanceModelId, j.AtherInstance.Name })
            .ToDictionaryAsync(j => j.AtherInstanceModelId, j => j.Name, ct);
        List<RedundancyClusterModel> clusters = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);
        // Raft ids of the active cores whose groups were set up or kept. The removal pass at the
        // end spares these.
        HashSet<int> covered = []; // the raft ids of the cores the groups are set up on, for the leftovers below
        HashSet<long> licensed = await LicensedClusterIdsAsync(_context, configurationId, ct);
        HashSet<long> meshed = await MeshedClusterIdsAsync(_context, configurationId, ct);

        foreach (RedundancyClusterModel cluster in clusters)
        {
            if (!licensed.Contains(cluster.Id!.Value))
            {
                // For example, with 2 licensed and 3 clusters: "covers 2 redundancy clusters and
                // this configuration has 3".
                applied.Add($"{cluster.Name}: not set up, because the license covers " +
                    $"{licensed.Count} redundancy cluster{(licensed.Count == 1 ? "" : "s")} and this configuration has {clusters.Count}");
                continue;
            }
            // A cluster already linked to Intramesh members gets no new group here. Its active
            // core is still marked covered, so its existing group survives the removal pass.
            if (meshed.Contains(cluster.Id!.Value))
            {
                var (own, _) = await IdentityAsync(cluster.ActiveInstanceId,
                    names.GetValueOrDefault(cluster.ActiveInstanceId) ?? $"#{cluster.ActiveInstanceId}", ct);
                if (own is not null)
                    covered.Add(own.RaftServerId);
                continue;
            }

            // The cluster's members, resolved to the raft ids the mesh uses. A member that can't say
            // who it is is left out: the cluster is formed from the ids that could be read.
            Dictionary<long, GetRaftIdentityResponse> ids = [];
            foreach (long member in MembersOf(cluster))
            {
                (GetRaftIdentityResponse? identity, string? problem) =
                    await IdentityAsync(member, names.GetValueOrDefault(member) ?? $"#{member}", ct);
                if (identity is not null)
                    ids[member] = identity;
                else if (problem is not null)
                    applied.Add($"{cluster.Name}: {problem}");
            }
            // Without the active core's identity there is nothing to join to or set a group on.
            // Any problem it had is already noted.
            if (!ids.TryGetValue(cluster.ActiveInstanceId, out GetRaftIdentityResponse? active))
                continue;
            covered.Add(active.RaftServerId);
            AudioEngineGrpcClient? activeClient = _instances.GetClient(cluster.ActiveInstanceId);

            // The cluster's other cores that the active core doesn't have as members yet.
            var rest = ids.Where(kv => kv.Key != cluster.ActiveInstanceId
                && !active.MemberIds.Contains(kv.Value.RaftServerId)).Select(kv => kv.Value).ToList();
            if (rest.Count > 0)
            {
                var joined = await activeClient!.Intermesh.AddDevices(
                    rest.Select(m => new IntermeshDevice
                    {
                        Name = m.DeviceName,
                        GrpcEndpoint = m.GrpcEndpoint,
                        RaftEndpoint = m.RaftEndpoint
                    }), ct);
                applied.Add(joined.Status.All(s => s == AudioActionStatus.Success)
                    ? $"{cluster.Name}: {string.Join(", ", rest.Select(m => m.DeviceName))} joining the mesh"
                    : $"{cluster.Name}: not every core could join the mesh");
                // The wait runs before the failover group is set, giving the standby and witness
                // time to be members the group can name.
                await WaitForMembersAsync(cluster.ActiveInstanceId, rest.Select(m => m.RaftServerId), ct);
            }

            // The standby is required for the group. A missing witness isn't, and is sent as 0.
            if (!ids.TryGetValue(cluster.StandbyInstanceId, out GetRaftIdentityResponse? standbyIdentity))
            {
                applied.Add($"{cluster.Name}: its failover group waits until the standby is reachable");
                continue;
            }
            var response = await activeClient!.Intermesh.SetFailoverGroup(new FailoverGroup
            {
                CoreId = active.RaftServerId, PrimaryInstanceId = active.RaftServerId,
                StandbyInstanceId = standbyIdentity.RaftServerId,
                WitnessInstanceId = ids.TryGetValue(cluster.WitnessInstanceId, out var witness)
                    ? witness.RaftServerId : 0,
                HoldMs = (uint)cluster.HoldMs, VirtualIp = cluster.VirtualIp ?? string.Empty
            }, ct);
            applied.Add(response.Status == AudioActionStatus.Success
                ? $"{cluster.Name}: {names.GetValueOrDefault(cluster.StandbyInstanceId)} stands by for {names.GetValueOrDefault(cluster.ActiveInstanceId)}"
                : $"{cluster.Name}: the failover group was refused ({response.Error})");
        }

        // A failover group on a core of this configuration that no cluster above set up is removed.
        HashSet<int> expected = [];
        GetFailoverStatusResponse? status = null;
        AudioEngineGrpcClient? senator = null;
        foreach (long member in names.Keys)
        {
            (GetRaftIdentityResponse? identity, string? problem) =
                await IdentityAsync(member, names[member], ct);
            if (identity is null)
                continue;
            expected.Add(identity.RaftServerId);
            // Failover status is read from the first reachable core that answers. The client kept
            // in senator is that core's, and removals go through it.
            if (status is not null)
                continue;
            senator = _instances.GetClient(member);
            try
            {
                status = await senator!.Intermesh.GetFailoverStatus(ct);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogDebug(ex, "No failover status from {Id}.", member);
            }
        }
        foreach (FailoverGroupStatus group in status?.Groups ?? Enumerable.Empty<FailoverGroupStatus>())
        {
            int coreId = group.Group?.CoreId ?? 0;
            // Groups with no core id, groups on covered cores, and groups on cores outside this
            // configuration are left alone.
            if (coreId == 0 || covered.Contains(coreId) || !expected.Contains(coreId))
                continue;
            var removed = await senator!.Intermesh.RemoveFailoverGroup(coreId, ct);
            applied.Add(removed.Status == AudioActionStatus.Success
                ? $"Removed the failover group of mesh core {coreId}, which this configuration no longer has"
                : $"The failover group of mesh core {coreId} could not be removed ({removed.Error})");
        }

        // Every note is logged as well as returned.
        foreach (string note in applied)
            _logger.LogInformation("Redundancy clusters of configuration {Configuration}: {Note}",
                configurationId, note);
        return applied;
    }
}
