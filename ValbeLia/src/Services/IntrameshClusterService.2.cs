using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Gathers cores into co-equal Intramesh clusters.
///
/// "Cluster" here is this feature's word for what the redundancy feature calls a group. Redundancy is an
/// active/standby pair; this is several co-equal devices that each know they are in a cluster. A core is never
/// in both: a core in a redundancy cluster is refused here, and a core that reports a redundancy role is left
/// as it is.
///
/// EnsureFromLegacyAsync keeps pre-cluster configurations working: a configuration with the flag on but no
/// cluster is given one holding all of its cores.
/// </summary>
public sealed class IntrameshClusterService
{
    public const string DefaultClusterName = "Mesh";

    private readonly AppDbContext _context;
    private readonly QuameniaInstanceManager _instances;
    private readonly ILogger<IntrameshClusterService> _logger;

    public IntrameshClusterService(AppDbContext context, QuameniaInstanceManager instances, ILogger<IntrameshClusterService> logger)
    {
        _context = context;
        _instances = instances;
        _logger = logger;
    }

    /// <summary>
    /// Idempotent backfill: gives any configuration that has Intramesh on and no cluster a "Mesh" cluster
    /// holding all of its cores.
    /// </summary>
    public static async Task EnsureFromLegacyAsync(AppDbContext context, CancellationToken ct = default)
    {
        // Configurations that already have any cluster are excluded, so running this again adds
        // nothing.
        var withClusters = await context.IntrameshCluster
            .Select(c => c.AudioNetworkConfigurationModelId)
            .Distinct()
            .ToListAsync(ct);
        var configurations = await context.AudioNetworkConfiguration
            .Where(c => c.IntrameshEnabled && c.Id != null && !withClusters.Contains(c.Id.Value))
            .Select(c => c.Id!.Value)
            .ToListAsync(ct);
        foreach (var configurationId in configurations)
        {
            var instanceIds = await context.QuameniaInstanceAudioNetworkConfiguration
                .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
                .Select(j => j.QuameniaInstanceModelId)
                .Distinct()
                .ToListAsync(ct);
            var cluster = new IntrameshClusterModel
            {
                AudioNetworkConfigurationModelId = configurationId,
                Name = DefaultClusterName,
            };
            context.IntrameshCluster.Add(cluster);
            // Saved per cluster so the generated Id exists before member rows reference it.
            await context.SaveChangesAsync(ct);
            foreach (var instanceId in instanceIds)
            {
                context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    IntrameshClusterModelId = cluster.Id!.Value,
                    QuameniaInstanceModelId = instanceId
                });
            }
        }
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Recomputes a configuration's Intramesh flag from its clusters. Called after anything that could change
    /// it: creating or deleting a cluster, changing its membership, or a core changing its configuration.
    /// </summary>
    public static async Task SyncFlagAsync(AppDbContext context, long configurationId, CancellationToken ct = default)
    {
        var configuration = await context.AudioNetworkConfiguration.FindAsync([configurationId], ct);
        if (configuration is null) return;
        // The flag is true exactly when the configuration has at least one cluster; an empty
        // cluster still counts.
        configuration.IntrameshEnabled = await context.IntrameshCluster.AnyAsync(c => c.AudioNetworkConfigurationModelId == configurationId, ct);
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Copies a configuration's clusters to a clone target.
    /// </summary>
    public static async Task CopyAsync(AppDbContext context, long fromConfigurationId, long toConfigurationId, CancellationToken ct = default)
    {
        var clusters = await context.IntrameshCluster
            .AsNoTracking()
            .Include(c => c.Members)
            .Where(c => c.AudioNetworkConfigurationModelId == fromConfigurationId)
            .ToListAsync(ct);
        foreach (var cluster in clusters)
        {
            var copy = new IntrameshClusterModel
            {
                AudioNetworkConfigurationModelId = toConfigurationId,
                Name = cluster.Name
            };
            context.IntrameshCluster.Add(copy);
            // Saved before the members are added so copy.Id is assigned; the source is read
            // without tracking so its rows are not re-attached to the target.
            await context.SaveChangesAsync(ct);
            foreach (var member in cluster.Members ?? [])
            {
                context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    IntrameshClusterModelId = copy.Id!.Value,
                    QuameniaInstanceModelId = member.QuameniaInstanceModelId
                });
            }
        }
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Drops a core from whatever cluster of this configuration it is in, for when it leaves the configuration.
    /// Does not touch the flag; the caller syncs it.
    /// </summary>
    public static async Task RemoveCoreAsync(AppDbContext context, long configurationId, long instanceId, CancellationToken ct = default)
    {
        var members = await context.IntrameshClusterMember
            .Where(m => m.QuameniaInstanceModelId == instanceId && m.Cluster.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);
        // Leaves the flag unchanged; the caller runs SyncFlagAsync.
        context.IntrameshClusterMember.RemoveRange(members);
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Creates (clusterId null) or renames a cluster, and sets its members. A core is in one cluster at a time:
    /// one that is in another cluster of this configuration is refused. Also refuses a member that is not in the
    /// configuration, is in a redundancy cluster, or is not allocated Intramesh by the configuration's licensing
    /// profile.
    /// </summary>
    public async Task<IntrameshClusterModel> SaveAsync(long configurationId, long? clusterId, string name, IReadOnlyCollection<long> instanceIds, CancellationToken ct = default)
    {
        // A name of only whitespace trims to empty and is refused.
        name = name.Trim();
        if (name.Length == 0)
        {
            throw new IntrameshClusterException("A cluster needs a name.");
        }
        var configuration = await _context.AudioNetworkConfiguration
            .AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configurationId, ct)
            ?? throw new IntrameshClusterException("Configuration not found.");

        var inConfiguration = await _context.QuameniaInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .Select(j => j.QuameniaInstanceModelId)
            .ToListAsync(ct);
        var notHere = instanceIds.Where(i => !inConfiguration.Contains(i)).ToList();
        if (notHere.Count > 0)
        {
            throw new IntrameshClusterException("Only cores in this configuration can join its clusters.");
        }

        // A core in another cluster of this configuration is refused.
        var fromOtherCluster = await _context.IntrameshClusterMember
            .Where(m => m.Cluster.AudioNetworkConfigurationModelId == configurationId && m.IntrameshClusterModelId != clusterId && instanceIds.Contains(m.QuameniaInstanceModelId))
            .Select(m => m.QuameniaInstanceModelId)
            .ToListAsync(ct);
        if (fromOtherCluster.Count > 0)
        {
            throw new IntrameshClusterException(await NamesAsync(fromOtherCluster, ct) + " already in another cluster. A core is in one Intramesh cluster at a time.");
        }
        var redundant = await _context.RedundancyCluster
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);
        var inRedundancy = instanceIds.Where(i => redundant.Any(c => RedundancyClusterService.MembersOf(c).Contains(i))).ToList();
        if (inRedundancy.Count > 0)
        {
            throw new IntrameshClusterException(await NamesAsync(inRedundancy, ct) + " in a redundancy cluster, which keeps its own mesh.");
        }
        // Without a licensing profile, the allocation check is skipped.
        if (configuration.LicenseProfileModelId is { } profileId)
        {
            var allocations = await _context.LicenseProfileAllocation
                .Where(a => a.LicenseProfileModelId == profileId)
                .ToDictionaryAsync(a => a.QuameniaInstanceModelId, a => a.QUANTITIES, ct);
            // A core with no allocation row parses a null quantity string; Get returning 0 for
            // that case refuses the core.
            var unallocated = instanceIds.Where(i => Licensing.LicenseItems.Get(Licensing.LicenseItems.Parse(allocations.GetValueOrDefault(i)), "intramesh_cores") == 0).ToList();
            if (unallocated.Count > 0)
            {
                throw new IntrameshClusterException(await NamesAsync(unallocated, ct) + " not allocated Intramesh in this configuration's licensing profile.");
            }
        }

        IntrameshClusterModel cluster;
        if (clusterId is { } id)
        {
            cluster = await _context.IntrameshCluster
                .Include(c => c.Members)
                .FirstOrDefaultAsync(c => c.Id == id && c.AudioNetworkConfigurationModelId == configurationId, ct)
                ?? throw new IntrameshClusterException("Cluster not found.");
            cluster.Name = name;
            // Membership is diffed rather than rebuilt, so rows for cores that stay are kept
            // unchanged.
            _context.IntrameshClusterMember.RemoveRange((cluster.Members ?? []).Where(m => !instanceIds.Contains(m.QuameniaInstanceModelId)));
            foreach (var instanceId in instanceIds.Where(i => (cluster.Members ?? []).All(m => m.QuameniaInstanceModelId != i)))
            {
                _context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    IntrameshClusterModelId = id,
                    QuameniaInstanceModelId = instanceId
                });
            }
        }
        else
        {
            cluster = new IntrameshClusterModel
            {
                AudioNetworkConfigurationModelId = configurationId,
                Name = name,
            };
            _context.IntrameshCluster.Add(cluster);
            // Saved early so cluster.Id is available for the member rows.
            await _context.SaveChangesAsync(ct);
            // Distinct keeps a repeated id from adding two member rows; the update path gets the
            // same effect from its diff.
            foreach (var instanceId in instanceIds.Distinct())
            {
                _context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    IntrameshClusterModelId = cluster.Id!.Value,
                    QuameniaInstanceModelId = instanceId
                });
            }
        }
        await _context.SaveChangesAsync(ct);
        // Run after the membership save, so the flag reflects the cluster just stored.
        await SyncFlagAsync(_context, configurationId, ct);
        return cluster;
    }

    /// <summary>
    /// Removes a cluster. The cores keep running; their mesh dissolves the next time the members are meshed.
    /// </summary>
    public async Task DeleteAsync(long configurationId, long clusterId, CancellationToken ct = default)
    {
        var cluster = await _context.IntrameshCluster.FirstOrDefaultAsync(c => c.Id == clusterId && c.AudioNetworkConfigurationModelId == configurationId, ct)
            ?? throw new IntrameshClusterException("Cluster not found.");
        _context.IntrameshCluster.Remove(cluster);
        await _context.SaveChangesAsync(ct);
        await SyncFlagAsync(_context, configurationId, ct);
    }

    private async Task<string> NamesAsync(IEnumerable<long> instanceIds, CancellationToken ct)
    {
        var ids = instanceIds.ToList();
        var names = await _context.QuameniaInstance.Where(i => i.Id != null && ids.Contains(i.Id.Value)).Select(i => i.Name).ToListAsync(ct);
        // Picks "is" or "are" for the messages that follow; the names come back in database order,
        // not input order.
        return names.Count == 1 ? names[0] + " is" : string.Join(", ", names) + " are";
    }

    private async Task<(IntrameshCoreIdentity? Identity, string? Why)> IdentityAsync(long instanceId, string name, CancellationToken ct)
    {
        var client = _instances.GetClient(instanceId);
        if (client is null || !client.IsAlive || !_instances.IsOperable(instanceId))
        {
            return (null, name + " is offline");
        }
        try
        {
            var failover = await client.Intermesh.GetFailoverStatus(ct);
            // An empty role or "ALONE" means the core is in no redundancy pair; any other role
            // keeps its mesh untouched. If the role cannot be read, the check is passed and the
            // identity read still goes ahead.
            if (!string.IsNullOrEmpty(failover.Role) && !string.Equals(failover.Role, "ALONE", StringComparison.OrdinalIgnoreCase))
            {
                return (null, name + " is in a redundancy group, so its mesh is left as it is");
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogDebug(exception, "Instance {Id} did not report a failover role.", instanceId);
        }
        try
        {
            var identity = await client.Intermesh.GetRaftIdentity(ct);
            // A raft server id of 0 is treated as Intramesh not running on the core.
            if (identity.RaftServerId == 0)
            {
                return (null, name + " doesn't have Intramesh running");
            }
            return (new IntrameshCoreIdentity(instanceId, name, identity.RaftServerId, identity.DeviceName, identity.GrpcEndpoint, identity.RaftEndpoint, [.. identity.MemberIds]), null);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogWarning(exception, "Could not read the Intramesh identity of instance {Id}.", instanceId);
            return (null, name + " didn't report its Intramesh identity");
        }
    }

    /// <summary>
    /// The identities to add to a core's mesh so it matches its cluster: those of its cluster members that it is
    /// not already in. A pure function so the membership rules are unit-testable.
    /// </summary>
    public static IReadOnlyList<IntrameshCoreIdentity> NeedAdding(IntrameshCoreIdentity seed, IEnumerable<IntrameshCoreIdentity> members)
        => members.Where(m => m.InstanceId != seed.InstanceId && !seed.MemberIds.Contains(m.RaftId)).ToList();

    /// <summary>
    /// The raft ids to remove from a core's mesh: not the cluster's cores, not its own, and not kept.
    /// </summary>
    public static IReadOnlyList<int> NeedRemoving(IntrameshCoreIdentity seed, IEnumerable<IntrameshCoreIdentity> members, IReadOnlySet<int> keep)
    {
        var wanted = members.Select(m => m.RaftId).ToHashSet();
        return seed.MemberIds.Where(id => id != seed.RaftId && !wanted.Contains(id) && !keep.Contains(id)).ToList();
    }

    /// <summary>
    /// Makes the meshes of one configuration's cores match its clusters: cores in no cluster leave their mesh,
    /// and each cluster's mesh gets its members and loses the cores outside it. Returns what it did, as notes
    /// that are also logged.
    /// </summary>
    public async Task<IReadOnlyList<string>> ApplyAsync(long configurationId, CancellationToken ct = default)
    {
        var notes = new List<string>();
        var configuration = await _context.QuameniaInstanceAudioNetworkConfiguration
            .AsNoTracking()
            .Include(j => j.QuameniaInstance)
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);
        var clusters = await _context.IntrameshCluster.AsNoTracking().Include(c => c.Members).Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct);

        // The cores in a cluster or a redundancy cluster of this configuration; the others leave any mesh they hold.
        var inCluster = clusters
            .SelectMany(c => (c.Members ?? []).Select(m => m.QuameniaInstanceModelId))
            .ToHashSet();
        // Redundancy members count as placed so the loop below never resets a core that belongs to
        // an active/standby pair.
        foreach (var redundancyCluster in await _context.RedundancyCluster.AsNoTracking().Where(c => c.AudioNetworkConfigurationModelId == configurationId).ToListAsync(ct))
        {
            inCluster.UnionWith(RedundancyClusterService.MembersOf(redundancyCluster));
        }
        foreach (var configuration2 in configuration.Where(j => !inCluster.Contains(j.QuameniaInstanceModelId)))
        {
            var name = configuration2.QuameniaInstance?.Name ?? $"#{configuration2.QuameniaInstanceModelId}";
            var (identity, _) = await IdentityAsync(configuration2.QuameniaInstanceModelId, name, ct);
            // A core whose mesh holds only itself (one member id or fewer) has nothing to leave,
            // and an unreadable core is skipped without a note.
            if (identity is null || identity.MemberIds.Count <= 1)
            {
                continue;
            }
            var client = _instances.GetClient(configuration2.QuameniaInstanceModelId);
            // The client is non-null here because IdentityAsync returns no identity when the
            // client is null.
            var left = await client!.Intermesh.ResetMembership(ct);
            notes.Add(left.Status == AudioActionStatus.Success ? name + " left its mesh" : name + " could not leave its mesh");
        }

        foreach (var cluster in clusters)
        {
            var members = new List<IntrameshCoreIdentity>();
            var unread = false;
            foreach (var member in cluster.Members ?? [])
            {
                var memberName = configuration.FirstOrDefault(j => j.QuameniaInstanceModelId == member.QuameniaInstanceModelId)?.QuameniaInstance?.Name;
                // A member that is no longer joined to this configuration is skipped rather than
                // contacted.
                if (memberName is null) continue;
                var (identity, why) = await IdentityAsync(member.QuameniaInstanceModelId, memberName, ct);
                unread |= identity is null;
                if (identity is not null) members.Add(identity);
                else if (why is not null) notes.Add($"{cluster.Name}: {why}");
            }
            // A mesh needs at least two reachable members; with fewer there is nothing to join,
            // and the cluster's existing meshes are left untouched.
            if (members.Count < 2) continue;

            // First: a member meshed with cores outside the cluster, and with none of the other members, leaves
            // that mesh so it can be added to this one.
            var raftIds = members.Select(i => i.RaftId).ToHashSet();
            // A member whose mesh holds a raft id outside the cluster is only reset when it shares
            // no mesh with another member; resetting one that does would also pull it away from
            // members it is already joined to. Example: raft ids {1,2,3} in the cluster, member 1
            // holding {1,2,9} stays, member 3 holding {3,9} is reset.
            foreach (var stray in members.Where(i => i.MemberIds.Any(id => !raftIds.Contains(id))).ToList())
            {
                var elsewhere = members.Where(i => i.InstanceId != stray.InstanceId && stray.MemberIds.Contains(i.RaftId)).ToList();
                if (elsewhere.Count > 0) continue;
                var left = await _instances.GetClient(stray.InstanceId).Intermesh.ResetMembership(ct);
                if (left.Status == AudioActionStatus.Success)
                {
                    notes.Add($"{cluster.Name}: {stray.Name} left a mesh outside this cluster");
                    // It now holds only itself for the rest of this sweep.
                    members[members.IndexOf(stray)] = stray with { MemberIds = [stray.RaftId] };
                }
            }

            // Then add the missing members through the core whose mesh already holds most of the cluster.
            var seed = members.OrderByDescending(m => m.MemberIds.Count(raftIds.Contains)).First();
            var client = _instances.GetClient(seed.InstanceId);
            var needingAdd = NeedAdding(seed, members);
            if (needingAdd.Count > 0)
            {
                var added = await client.Intermesh.AddDevices(needingAdd.Select(m => new IntermeshDevice { Name = m.DeviceName, GrpcEndpoint = m.GrpcEndpoint, RaftEndpoint = m.RaftEndpoint }), ct);
                // Add results are matched to devices by position; a missing status counts as a
                // failure rather than an index error.
                for (var i = 0; i < needingAdd.Count; i++)
                {
                    var joined = i < added.Status.Count && added.Status[i] == AudioActionStatus.Success;
                    notes.Add(joined ? $"{cluster.Name}: {needingAdd[i].Name} is joining" : $"{cluster.Name}: {needingAdd[i].Name} could not join");
                }
            }

            // Then remove the cores outside the cluster, unless the seed's mesh has a redundancy group; redundancy
            // is left as it is.
            var failover = await client.Intermesh.GetFailoverStatus(ct);
            if (failover.Groups.Count > 0)
            {
                // Removal is only computed here to decide whether the note applies; nothing is
                // removed.
                if (NeedRemoving(seed, members, new HashSet<int>()).Count > 0)
                {
                    notes.Add($"{cluster.Name}: its mesh has a redundancy group, so cores outside the cluster were left in it");
                }
                continue;
            }
            var devices = await client.Intermesh.GetDevices(ct);
            // NeedRemoving is computed from the identities read before the adds, so cores joined
            // in this sweep are not in the seed's MemberIds and cannot be picked for removal.
            var removing = NeedRemoving(seed, members, new HashSet<int>());
            // RemoveDevices takes device names, so raft ids are mapped to names through the seed's
            // device list; an id with no listed device is dropped silently.
            var toRemove = devices.Devices.Where(d => removing.Contains(d.RaftServerId)).Select(d => d.Name).ToList();
            // While any member could not be read its raft id is unknown, so nothing is removed.
            if (toRemove.Count > 0 && !unread)
            {
                await client.Intermesh.RemoveDevices(toRemove, ct);
                notes.Add($"{cluster.Name}: removed {string.Join(", ", toRemove)} from the mesh");
            }
        }

        foreach (var note in notes)
        {
            _logger.LogInformation("Intramesh clusters of configuration {Configuration}: {Note}", configurationId, note);
        }
        return notes;
    }
}
