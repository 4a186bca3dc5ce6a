/*
 * Stores Intramesh clusters in the database and pushes them onto running cores over gRPC. Static
 * helpers take an AppDbContext so they can migrate, copy, flag and clean up clusters, global party
 * lines and panel scopes; instance methods use the injected context and instance manager.
 * SaveAsync validates a member set, changes membership rows and line or panel participation, then
 * calls SyncFlagAsync. ApplyAsync reads each core's raft identity, sets encryption, picks a seed
 * core and adds, groups or removes cores through it, collecting readable notes. A licensed
 * redundancy pair enters a cluster as one member row keyed by its active core.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Services;

/// <summary>
/// Intramesh clusters: named sets of cores of one configuration that share a mesh, their global
/// party lines, panel users and login roles. A core is in at most one cluster of a configuration.
/// </summary>
public sealed class IntrameshClusterService
{
    /// <summary>
    /// Name given to the cluster that EnsureFromLegacyAsync creates for each configuration it
    /// carries over.
    /// </summary>
    public const string DefaultClusterName = "Mesh";

    private readonly AppDbContext _context;
    /// <summary>
    /// Supplies a gRPC client per instance id, plus the liveness and operability checks used by
    /// IdentityAsync; GetClient's result is treated as possibly null wherever it is not already
    /// known to exist.
    /// </summary>
    private readonly AtherInstanceManager _instances;
    private readonly ILogger<IntrameshClusterService> _logger;

    public IntrameshClusterService(
        AppDbContext context,
        AtherInstanceManager instances,
        ILogger<IntrameshClusterService> logger)
    {
        _context = context;
        _instances = instances;
        _logger = logger;
    }

    /// <summary>
    /// One-time carry-over of the old setting: every configuration that has Intramesh switched on
    /// but no cluster yet gets the Mesh cluster holding all of its cores.
    /// </summary>
    public static async Task EnsureFromLegacyAsync(AppDbContext context, CancellationToken ct = default)
    {
        // Configuration ids that already own at least one cluster are skipped, so a second run
        // creates nothing for a configuration the first run carried over.
        List<long> withClusters = await context.IntrameshCluster
            .Select(c => c.AudioNetworkConfigurationModelId)
            .Distinct()
            .ToListAsync(ct);

        // Candidates have the flag on, a saved id and no cluster yet.
        List<long> legacy = await context.AudioNetworkConfiguration
            .Where(c => c.IntrameshEnabled && c.Id != null && !withClusters.Contains(c.Id.Value))
            .Select(c => c.Id!.Value)
            .ToListAsync(ct);

        foreach (long configurationId in legacy)
        {
            // Distinct keeps one member row per instance even if several junction rows link it to
            // the same configuration.
            List<long> instanceIds = await context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
                .Select(j => j.AtherInstanceModelId)
                .Distinct()
                .ToListAsync(ct);

            IntrameshClusterModel cluster = new()
            {
                Id = null,
                AudioNetworkConfigurationModelId = configurationId,
                Name = DefaultClusterName,
                AudioEncryption = IntrameshAudioEncryption.None,
            };
            context.IntrameshCluster.Add(cluster);
            // Saved at once so the database assigns the cluster id that the member rows below
            // need; a configuration with no cores still gets an empty Mesh cluster.
            await context.SaveChangesAsync(ct);

            foreach (long instanceId in instanceIds)
                context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    Id = null,
                    IntrameshClusterModelId = cluster.Id!.Value,
                    AtherInstanceModelId = instanceId,
                });
        }

        // Commits the member rows of the last configuration; those of earlier ones were written by
        // the next iteration's save. With no legacy configurations this writes nothing.
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Sets the configuration's Intramesh flag from whether it has any cluster.
    /// </summary>
    public static async Task SyncFlagAsync(AppDbContext context, long configurationId, CancellationToken ct = default)
    {
        // FindAsync returns a tracked entity, so setting the flag below is what SaveChangesAsync
        // writes; an unknown id returns without saving anything.
        AudioNetworkConfigurationModel? configuration = await context.AudioNetworkConfiguration.FindAsync([configurationId], ct);
        if (configuration is null) return;

        // Deleting the last cluster is what clears it again.
        configuration.IntrameshEnabled = await context.IntrameshCluster
            .AnyAsync(c => c.AudioNetworkConfigurationModelId == configurationId, ct);

        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Carries every cluster and its members of one configuration onto another, the redundancy
    /// members re-pointed at the copied pairs. Returns the old cluster id → copied id.
    /// </summary>
    public static async Task<Dictionary<long, long>> CopyAsync(
        AppDbContext context,
        long fromConfigurationId,
        long toConfigurationId,
        IReadOnlyDictionary<long, long>? redundancyCopies = null,
        CancellationToken ct = default)
    {
        Dictionary<long, long> copies = [];

        // Read untracked with members, so adding the copies never touches the source rows and the
        // Id values below still name the source clusters.
        List<IntrameshClusterModel> clusters = await context.IntrameshCluster
            .AsNoTracking()
            .Include(c => c.Members)
            .Where(c => c.AudioNetworkConfigurationModelId == fromConfigurationId)
            .ToListAsync(ct);

        foreach (IntrameshClusterModel cluster in clusters)
        {
            IntrameshClusterModel copy = new()
            {
                Id = null,
                AudioNetworkConfigurationModelId = toConfigurationId,
                Name = cluster.Name,
                AudioEncryption = cluster.AudioEncryption,
            };
            context.IntrameshCluster.Add(copy);
            // Saving per cluster lets the database assign copy.Id before it goes into copies and
            // into the member rows.
            await context.SaveChangesAsync(ct);
            copies[cluster.Id!.Value] = copy.Id!.Value;

            // A null Members collection copies no members.
            foreach (IntrameshClusterMemberModel member in cluster.Members ?? [])
            {
                // Each copied member keeps its core; its redundancy id becomes the copied pair's
                // id from redundancyCopies. It is null when there is no map, no pair, or the pair
                // wasn't copied, which leaves an ungrouped member. Example: pair 4 copied as 12
                // gives 12; pair 4 absent from the map gives null.
                context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    Id = null,
                    IntrameshClusterModelId = copy.Id!.Value,
                    AtherInstanceModelId = member.AtherInstanceModelId,
                    RedundancyClusterModelId = member.RedundancyClusterModelId is { } redundancyId
                        && redundancyCopies?.TryGetValue(redundancyId, out long copiedPair) is true
                        ? copiedPair
                        : null,
                });
            }
        }

        // Commits the member rows staged after the last per-cluster save.
        await context.SaveChangesAsync(ct);

        return copies;
    }

    /// <summary>
    /// Pushes the configuration's clusters to its cores: cores in no cluster and no redundancy
    /// pair leave their mesh, each cluster's cores get its audio encryption, join the seed's mesh
    /// and form their failover groups, and cores or groups that no longer belong are removed.
    /// Returns the notes on what happened.
    /// </summary>
    public async Task<IReadOnlyList<string>> ApplyAsync(long configurationId, CancellationToken ct = default)
    {
        // Notes are collected from every step, each logged at the end and returned to the caller.
        List<string> notes = [];

        // Every core joined to the configuration, with its instance loaded for display names; only
        // these cores are read or reset directly below.
        List<AtherInstanceAudioNetworkConfigurationModel> junctions = await _context.AtherInstanceAudioNetworkConfiguration
            .AsNoTracking()
            .Include(j => j.AtherInstance)
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);

        List<IntrameshClusterModel> clusters = await _context.IntrameshCluster
            .AsNoTracking()
            .Include(c => c.Members)
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);
        // All redundancy pairs of the configuration; only the licensed ones are treated as grouped
        // members below.
        List<RedundancyClusterModel> pairs = await _context.RedundancyCluster
            .AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);

        // redundant holds just the licensed pairs, keyed by id, so a member pointing at an
        // unlicensed pair counts as its single core. Example: a member for core 7 with unlicensed
        // pair 3 makes InstancesOfMember yield only 7.
        HashSet<long> licensedRedundancy = await RedundancyClusterService.LicensedClusterIdsAsync(_context, configurationId, ct);
        Dictionary<long, RedundancyClusterModel> redundant = pairs
            .Where(c => licensedRedundancy.Contains(c.Id!.Value))
            .ToDictionary(c => c.Id!.Value);

        // Every core placed by some cluster, with licensed pairs expanded to all their cores.
        HashSet<long> inCluster = clusters
            .SelectMany(c => (c.Members ?? []).SelectMany(m => InstancesOfMember(m, redundant)))
            .ToHashSet();
        // The cores of every pair, licensed or not, as given by
        // RedundancyClusterService.MembersOf, are also kept out of the reset loop below.
        foreach (RedundancyClusterModel pair in pairs) inCluster.UnionWith(RedundancyClusterService.MembersOf(pair));

        // A core in no cluster and no redundancy pair leaves whatever mesh it is still in.
        foreach (AtherInstanceAudioNetworkConfigurationModel junction in junctions.Where(j => !inCluster.Contains(j.AtherInstanceModelId)))
        {
            // Falls back to "#" plus the instance id when the instance row wasn't loaded.
            string name = junction.AtherInstance?.Name ?? $"#{junction.AtherInstanceModelId}";
            (IntrameshCoreIdentity? reset, _) = await IdentityAsync(junction.AtherInstanceModelId, name, ct);
            // Skipped when the core is offline, unreadable or in a failover role, or when its
            // MemberIds hold only itself, meaning it is already alone. Example: MemberIds [5]
            // skips; [5, 8] resets.
            if (reset is null || reset.MemberIds.Count <= 1) continue;

            // IdentityAsync returned an identity, so a client existed when it was read; the
            // response status only picks the wording of the note.
            ResetIntermeshMembershipResponse resetResponse = await _instances.GetClient(junction.AtherInstanceModelId)!.Intermesh.ResetMembership(ct);
            notes.Add(resetResponse.Status == AudioActionStatus.Success
                ? $"{name} left its mesh"
                : $"{name} could not leave its mesh");
        }

        // Each cluster is handled on its own; a cluster that skips or stops early does not stop
        // the next one.
        foreach (IntrameshClusterModel cluster in clusters)
        {
            // Per cluster: the identities of readable cores, whether every named core was read,
            // and for each licensed pair the identities read for its cores.
            List<IntrameshCoreIdentity> identities = [];
            bool allRead = true;
            List<(RedundancyClusterModel Pair, Dictionary<long, IntrameshCoreIdentity> ByInstance)> decided = [];

            foreach (IntrameshClusterMemberModel member in cluster.Members ?? [])
            {
                // A member stands for a pair only when its pair is licensed; its cores are then
                // read with redundant set, so cores already in a failover role are still accepted.
                bool isPair = member.RedundancyClusterModelId is { } p && redundant.ContainsKey(p);
                Dictionary<long, IntrameshCoreIdentity> read = [];
                foreach (long instance in InstancesOfMember(member, redundant))
                {
                    // A core with no junction row in this configuration has no name and is skipped
                    // without clearing allRead.
                    string? name = junctions.FirstOrDefault(j => j.AtherInstanceModelId == instance)?.AtherInstance?.Name;
                    if (name is null) continue;
                    (IntrameshCoreIdentity? identity, string? reason) = await IdentityAsync(instance, name, ct, isPair);
                    // A readable identity goes into the cluster list and into this member's read
                    // map by instance id. An unreadable core clears allRead, which later keeps the
                    // seed's whole mesh from removal.
                    if (identity is not null) { identities.Add(identity); read[instance] = identity; }
                    else
                    {
                        allRead = false;
                        if (reason is not null) notes.Add($"{cluster.Name}: {reason}");
                    }
                }
                // Pairs are recorded even when none of their cores were read; the failover loop
                // then skips them.
                if (isPair) decided.Add((redundant[member.RedundancyClusterModelId!.Value], read));
            }

            // With fewer than two readable cores there is no mesh to form, so encryption, joins,
            // groups and removals are all skipped for this cluster.
            if (identities.Count < 2) continue;

            // One encryption per cluster, set on every core.
            await ApplyEncryptionAsync(cluster, identities, notes, ct);

            // A core in a mesh with cores outside the cluster, and with none of the cluster's
            // cores in it, leaves that mesh.
            HashSet<int> raftIds = identities.Select(i => i.RaftId).ToHashSet();
            // A stray is a core whose mesh includes a raft id outside the cluster; it is reset
            // only when no other cluster core sits in that mesh. Example: raftIds {1,2,3}; core 3
            // with MemberIds {3,9} and neither 1 nor 2 listed is reset; core 2 with {1,2,9} is
            // kept, since core 1 shares its mesh. ToList snapshots the strays because identities
            // changes inside the loop.
            foreach (IntrameshCoreIdentity stray in identities.Where(i => i.MemberIds.Any(id => !raftIds.Contains(id))).ToList())
            {
                List<IntrameshCoreIdentity> remaining = identities.Where(i => i.InstanceId != stray.InstanceId && stray.MemberIds.Contains(i.RaftId)).ToList();
                if (remaining.Count > 0) continue;
                // A failed reset leaves the identity unchanged, so the core still counts as being
                // in its old mesh when the seed is chosen.
                ResetIntermeshMembershipResponse response = await _instances.GetClient(stray.InstanceId)!.Intermesh.ResetMembership(ct);
                if (response.Status == AudioActionStatus.Success)
                {
                    // The identity is copied by a with-expression with only MemberIds changed and
                    // stored at the same index, so seed choice and NeedAdding see the core as
                    // alone.
                    notes.Add($"{cluster.Name}: {stray.Name} left a mesh outside this cluster");
                    // The core is alone again.
                    identities[identities.IndexOf(stray)] = stray with { MemberIds = [stray.RaftId] };
                }
            }

            // The core already in a mesh with the most of the members seeds the join.
            IntrameshCoreIdentity seed = identities
                .OrderByDescending(i => i.MemberIds.Count(raftIds.Contains))
                .First();
            // OrderByDescending is stable, so ties go to the earliest identity. Example: raftIds
            // {1,2,3}; core 1 lists {1,2}, core 2 lists {1,2}, core 3 lists {3}; the counts are 2,
            // 2 and 1, so core 1 seeds. Every later mesh call for this cluster goes through the
            // seed's client.
            AudioEngineGrpcClient seedClient = _instances.GetClient(seed.InstanceId)!;

            // NeedAdding leaves out the seed and any core whose raft id the seed already lists; in
            // the example above only core 3 is added.
            IReadOnlyList<IntrameshCoreIdentity> needAdding = NeedAdding(seed, identities);
            if (needAdding.Count > 0)
            {
                // One AddDevices call carries the device name and both endpoints of every missing
                // core, taken from its identity.
                AddIntermeshDeviceResponse added = await seedClient.Intermesh.AddDevices(
                    needAdding.Select(m => new IntermeshDevice { Name = m.DeviceName, GrpcEndpoint = m.GrpcEndpoint, RaftEndpoint = m.RaftEndpoint }),
                    ct);
                // Statuses are matched to needAdding by position, and a missing entry counts as
                // failure. Example: three cores and two statuses report the third as unable to
                // join.
                for (int i = 0; i < needAdding.Count; i++)
                {
                    bool ok = i < added.Status.Count && added.Status[i] == AudioActionStatus.Success;
                    notes.Add(ok ? $"{cluster.Name}: {needAdding[i].Name} is joining" : $"{cluster.Name}: {needAdding[i].Name} could not join");
                }
            }

            // Each redundancy pair of the cluster becomes a failover group once its active and
            // standby cores are both reachable.
            HashSet<int> ourGroups = [];
            // ourGroups gathers the active raft id of each pair whose active core was read. A
            // group's CoreId is that id, so these groups are kept out of the stale list below.
            foreach ((RedundancyClusterModel pair, Dictionary<long, IntrameshCoreIdentity> read) in decided)
            {
                // Without the active core's identity, this pair produces neither a group nor a
                // note.
                if (!read.TryGetValue(pair.ActiveInstanceId, out IntrameshCoreIdentity? active)) continue;
                ourGroups.Add(active.RaftId);
                // The active core's id is already counted as ours, so an existing group survives
                // while the standby is unreachable.
                if (!read.TryGetValue(pair.StandbyInstanceId, out IntrameshCoreIdentity? standby))
                {
                    notes.Add($"{cluster.Name}: the failover group of {pair.Name} waits until the standby is reachable");
                    continue;
                }
                // A witness that couldn't be read is passed as raft id 0.
                int witness = read.TryGetValue(pair.WitnessInstanceId, out IntrameshCoreIdentity? third) ? third.RaftId : 0;
                // The group is set through the seed, built by GroupFor from the raft ids; the
                // response's Error text appears only when it is refused.
                IntermeshActionResponse response = await seedClient.Intermesh.SetFailoverGroup(GroupFor(pair, active.RaftId, standby.RaftId, witness), ct);
                notes.Add(response.Status == AudioActionStatus.Success
                    ? $"{cluster.Name}: {pair.Name} is one core with {standby.Name} standing by for {active.Name}"
                    : $"{cluster.Name}: the failover group of {pair.Name} was refused ({response.Error})");
            }

            // Failover groups that aren't the cluster's are removed when their core leaves the
            // mesh; while any of them stays, the cores outside the cluster stay in the mesh too.
            GetFailoverStatusResponse status = await seedClient.Intermesh.GetFailoverStatus(ct);
            // Stale groups are those with a group body whose CoreId isn't an active raft id
            // registered for this cluster.
            List<FailoverGroupStatus> stale = status.Groups.Where(g => g.Group is not null && !ourGroups.Contains(g.Group.CoreId)).ToList();
            // Raft ids in the seed's mesh that belong to no core read for this cluster. The seed
            // itself is never included. While any core of the cluster couldn't be read, its raft
            // id is unknown, so the seed's whole mesh is kept.
            IReadOnlyList<int> removing = NeedRemoving(seed, identities, allRead ? new HashSet<int>() : seed.MemberIds.ToHashSet());
            // When stale groups exist, only those whose core is due for removal are taken down,
            // and any that remain stop device removal for this cluster. Example: stale {9, 11} and
            // removing {9} remove group 9; 11 is left, so no devices are removed and, because
            // removing isn't empty, a note explains why.
            if (stale.Count > 0)
            {
                HashSet<int> left = stale.Select(g => g.Group.CoreId).ToHashSet();
                List<FailoverGroupStatus> removed = stale.Where(g => removing.Contains(g.Group.CoreId)).ToList();
                foreach (FailoverGroupStatus group in removed)
                {
                    IntermeshActionResponse response = await seedClient.Intermesh.RemoveFailoverGroup(group.Group.CoreId, ct);
                    // Only a successful removal takes a group out of left.
                    if (response.Status == AudioActionStatus.Success) left.Remove(group.Group.CoreId);
                }
                if (left.Count > 0)
                {
                    // With nothing due for removal, the skip adds no note.
                    if (removing.Count > 0)
                        notes.Add($"{cluster.Name}: its mesh has a redundancy group that isn't one of its members, so cores outside the cluster were left in it");
                    continue;
                }
            }

            // Cores in the seed's mesh that aren't in the cluster are removed from it.
            GetIntermeshDevicesResponse devices = await seedClient.Intermesh.GetDevices(ct);
            // Devices are matched against removing by raft id and passed to RemoveDevices by name;
            // the note lists those names.
            IEnumerable<IntermeshDevice> away = devices.Devices.Where(d => removing.Contains(d.RaftServerId));
            List<string> removedNames = away.Select(d => d.Name).ToList();
            if (removedNames.Count > 0)
            {
                await seedClient.Intermesh.RemoveDevices(removedNames, ct);
                notes.Add($"{cluster.Name}: removed {string.Join(", ", removedNames)} from the mesh");
            }
        }

        // Each note is logged at information level together with the configuration id.
        foreach (string note in notes)
            _logger.LogInformation("Intramesh clusters of configuration {Configuration}: {Note}", configurationId, note);
        return notes;
    }

    /// <summary>
    /// The cores of a member: every core of its redundancy pair, or the one core of an ungrouped
    /// member.
    /// </summary>
    public static IReadOnlyList<long> InstancesOfMember(
        IntrameshClusterMemberModel member,
        IReadOnlyDictionary<long, RedundancyClusterModel> redundant)
        => member.RedundancyClusterModelId is { } pairId && redundant.TryGetValue(pairId, out RedundancyClusterModel? pair)
            ? [pair.ActiveInstanceId, pair.StandbyInstanceId, pair.WitnessInstanceId]
            : [member.AtherInstanceModelId];

    /// <summary>Takes a core that leaves the configuration out of its clusters.</summary>
    public static async Task RemoveCoreAsync(
        AppDbContext context,
        long configurationId,
        long instanceId,
        CancellationToken ct = default)
    {
        // Every membership row of the core in this configuration's clusters, tracked so
        // RemoveRange can delete them below.
        List<IntrameshClusterMemberModel> rows = await context.IntrameshClusterMember
            .Where(m => m.AtherInstanceModelId == instanceId
                        && m.Cluster!.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);

        // Junction rows linking the core to this configuration; line and panel cleanup works per
        // junction, not per instance.
        List<long> junctionIds = await JunctionsOfInstanceAsync(context, configurationId, instanceId, ct);

        // The core leaves the global lines and panel scopes of each of its clusters.
        foreach (IntrameshClusterMemberModel row in rows)
            foreach (long junctionId in junctionIds)
            {
                // LeaveGlobalLinesAsync only stages removals; they are written by the
                // SaveChangesAsync at the end, together with the deleted member rows.
                await LeaveGlobalLinesAsync(context, row.IntrameshClusterModelId, junctionId, ct);
                await PanelUserScope.LeaveClusterAsync(context, row.IntrameshClusterModelId, junctionId, ct);
            }

        // Runs for every junction of the core, even when the core is in no cluster.
        foreach (long junctionId in junctionIds)
            await PanelUserScope.RemoveJunctionAsync(context, junctionId, ct);

        context.IntrameshClusterMember.RemoveRange(rows);
        await context.SaveChangesAsync(ct);
    }

    /// <summary>The labels of the global party lines of the given clusters.</summary>
    public static async Task<List<string>> GlobalLineLabelsAsync(
        AppDbContext context,
        IEnumerable<long> clusterIds,
        CancellationToken ct = default)
    {
        // Materialized once, so the caller's sequence is enumerated a single time and the query
        // gets a concrete list for Contains.
        List<long> ids = [.. clusterIds];

        // Only lines bound to a cluster are global; the labels come back sorted, as DeleteAsync
        // lists them in its message.
        return await context.PartyLine
            .Where(pl => pl.IntrameshClusterModelId != null && ids.Contains(pl.IntrameshClusterModelId.Value))
            .OrderBy(pl => pl.Label)
            .Select(pl => pl.Label)
            .ToListAsync(ct);
    }

    /// <summary>
    /// Deletes the global party lines of a configuration's clusters, with their talk entities
    /// and tags.
    /// </summary>
    public static async Task DeleteGlobalLinesAsync(
        AppDbContext context,
        long configurationId,
        CancellationToken ct = default)
    {
        // Lines whose cluster belongs to this configuration, matched by a subquery on
        // IntrameshCluster instead of loading the clusters first.
        List<PartyLineModel> lines = await context.PartyLine
            .Where(pl => pl.IntrameshClusterModelId != null
                         && context.IntrameshCluster.Any(c => c.Id == pl.IntrameshClusterModelId && c.AudioNetworkConfigurationModelId == configurationId))
            .ToListAsync(ct);
        foreach (PartyLineModel line in lines)
        {
            // A party line's audio entities carry the line id cast to uint as their session id,
            // which is how they are selected here.
            uint sessionId = (uint)line.Id!.Value;
            context.RemoveAudioEntities(context.AudioEntity.Where(e =>
                e.EntityType == Models.Enums.EntityType.PartyLine && e.SessionId == sessionId));
            // Tags are removed per line before the lines themselves are removed.
            await PartyLineTags.RemoveAsync(context, line.Id!.Value);
        }
        context.PartyLine.RemoveRange(lines);
        await context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Junction ids for a set of instances in one configuration, leaving out rows without an id; an
    /// empty instance set yields an empty list.
    /// </summary>
    private static async Task<List<long>> JunctionsOfInstanceAsync(
        AppDbContext context,
        long configurationId,
        IEnumerable<long> instanceIds,
        CancellationToken ct)
    {
        List<long> ids = [.. instanceIds];
        return await context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null && ids.Contains(j.AtherInstanceModelId))
            .Select(j => j.Id!.Value)
            .ToListAsync(ct);
    }

    /// <summary>
    /// Single-instance form, used by RemoveCoreAsync.
    /// </summary>
    private static Task<List<long>> JunctionsOfInstanceAsync(
        AppDbContext context, long configurationId, long instanceId, CancellationToken ct)
        => JunctionsOfInstanceAsync(context, configurationId, [instanceId], ct);

    /// <summary>
    /// A joining core takes part in the cluster's existing global lines —
    /// PartyLineScope.EnsureEntitiesAsync builds everything a line still lacks.
    /// </summary>
    private static async Task JoinGlobalLinesAsync(
        AppDbContext context,
        long clusterId,
        long junctionId,
        CancellationToken ct)
    {
        // Called from SaveAsync for each junction of a joining core, before that core's member row
        // is staged.
        List<PartyLineModel> lines = await context.PartyLine
            .Where(pl => pl.IntrameshClusterModelId == clusterId)
            .ToListAsync(ct);
        foreach (PartyLineModel line in lines)
            await PartyLineScope.EnsureEntitiesAsync(context, line, [junctionId], ct);
    }

    /// <summary>
    /// A leaving core drops its channel associations and talk entities of the cluster's global lines.
    /// </summary>
    private static async Task LeaveGlobalLinesAsync(
        AppDbContext context,
        long clusterId,
        long junctionId,
        CancellationToken ct)
    {
        // Only line ids are needed; a cluster with no global lines returns before any association
        // or entity is queried.
        List<long> lineIds = await context.PartyLine
            .Where(pl => pl.IntrameshClusterModelId == clusterId)
            .Select(pl => pl.Id!.Value)
            .ToListAsync(ct);
        if (lineIds.Count == 0) return;
        // The session ids of the lines' audio entities are the line ids cast to uint, as in
        // DeleteGlobalLinesAsync.
        List<uint> sessionIds = lineIds.Select(id => (uint)id).ToList();

        // An association is dropped when either its talk or its listen entity belongs to this
        // junction; the null checks let a side that is missing simply not match.
        context.PartyLineChannelAssociation.RemoveRange(
            await context.PartyLineChannelAssociation
                .Where(a => lineIds.Contains(a.PartyLineModelId)
                            && ((a.TalkAudioEntity != null && a.TalkAudioEntity.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                                || (a.ListenAudioEntity != null && a.ListenAudioEntity.AtherInstanceAudioNetworkConfigurationModelId == junctionId)))
                .ToListAsync(ct));
        // Only this junction's party-line entities for these sessions are handed to
        // RemoveAudioEntities; other junctions' entities of the same lines stay.
        context.RemoveAudioEntities(context.AudioEntity.Where(e =>
            e.AtherInstanceAudioNetworkConfigurationModelId == junctionId
            && e.EntityType == Models.Enums.EntityType.PartyLine
            && sessionIds.Contains(e.SessionId)));
    }

    /// <summary>
    /// Whether a core is allocated encryption in the licensing profile; without a profile it is.
    /// </summary>
    public static bool EncryptionLicensed(
        long? licenseProfileId,
        IReadOnlyDictionary<long, string> allocations,
        long instanceId)
        => licenseProfileId is null
            || LicenseItems.Get(LicenseItems.Parse(allocations.GetValueOrDefault(instanceId)), "encryption_cores") > 0;

    /// <summary>
    /// Creates or updates a cluster with its instances.
    /// </summary>
    public Task<IntrameshClusterModel> SaveAsync(
        long configurationId,
        long? clusterId,
        string name,
        IReadOnlyCollection<long> instanceIds,
        CancellationToken ct = default)
        => SaveAsync(configurationId, clusterId, name, instanceIds, null, ct);

    /// <summary>
    /// Chains to the full overload with no redundancy clusters. The shorter overload above passes a
    /// null encryption, which keeps an existing cluster's setting or picks a default for a new one.
    /// </summary>
    public Task<IntrameshClusterModel> SaveAsync(
        long configurationId,
        long? clusterId,
        string name,
        IReadOnlyCollection<long> instanceIds,
        IntrameshAudioEncryption? audioEncryption,
        CancellationToken ct = default)
        => SaveAsync(configurationId, clusterId, name, instanceIds, [], audioEncryption, ct);

    /// <summary>
    /// The logical members of the listed cores and redundancy clusters: a redundancy cluster is
    /// represented by its active core, keyed to its id. A standby or witness listed on its own is
    /// returned in <paramref name="passive"/>.
    /// </summary>
    public static Dictionary<long, long?> LogicalMembers(
        IEnumerable<long> instanceIds,
        IEnumerable<long> redundancyClusterIds,
        IReadOnlyList<RedundancyClusterModel> redundant,
        out List<(long Instance, RedundancyClusterModel Cluster)> passive)
    {
        // Keys are member core ids; each value is the redundancy cluster that core stands for, or
        // null for a plain core.
        Dictionary<long, long?> members = [];
        passive = [];
        // Listed redundancy clusters come first, each keyed by its active core; an id not found
        // among redundant throws.
        foreach (long clusterId in redundancyClusterIds.Distinct())
        {
            RedundancyClusterModel cluster = redundant.FirstOrDefault(c => c.Id == clusterId)
                ?? throw new IntrameshClusterException("One of the redundancy clusters isn't in this configuration.");
            members[cluster.ActiveInstanceId] = cluster.Id;
        }
        // Listed cores come next. A core in no pair is added unless already present, an active
        // core is tied to its pair, and a standby or witness goes to passive. Example: pair 9 with
        // active 1, standby 2 and witness 3, and instances [1, 4, 2], give members {1: 9, 4: null}
        // and passive [(2, pair 9)].
        foreach (long instance in instanceIds.Distinct())
        {
            // The first pair whose cores include the instance decides its role.
            RedundancyClusterModel? cluster = redundant.FirstOrDefault(c => MembersOf(c).Contains(instance));
            if (cluster is null) members.TryAdd(instance, null);
            else if (cluster.ActiveInstanceId == instance) members[instance] = cluster.Id;
            else passive.Add((instance, cluster));
        }
        return members;
    }

    /// <summary>
    /// Forwards to RedundancyClusterService.MembersOf, so the checks here use the same core set as
    /// ApplyAsync.
    /// </summary>
    private static IEnumerable<long> MembersOf(RedundancyClusterModel cluster)
        => RedundancyClusterService.MembersOf(cluster);

    /// <summary>
    /// Full form of SaveAsync, reached by both shorter overloads: it updates the cluster given by
    /// clusterId, or creates one when clusterId is null, then recomputes the configuration's
    /// Intramesh flag.
    /// </summary>
    public async Task<IntrameshClusterModel> SaveAsync(
        long configurationId,
        long? clusterId,
        string name,
        IReadOnlyCollection<long> instanceIds,
        IReadOnlyCollection<long> redundancyClusterIds,
        IntrameshAudioEncryption? audioEncryption,
        CancellationToken ct = default)
    {
        // Checks run in order: name, configuration, passive cores, configuration membership, one
        // cluster per core, Intramesh licence, ML-KEM licence. Each failure throws
        // IntrameshClusterException before anything is written.
        name = name.Trim();
        if (name.Length == 0)
            throw new IntrameshClusterException("A cluster needs a name.");

        AudioNetworkConfigurationModel configuration = await _context.AudioNetworkConfiguration.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configurationId, ct)
            ?? throw new IntrameshClusterException("Configuration not found.");

        // All pairs of the configuration, licensed or not, decide how the listed cores and pairs
        // collapse into members.
        List<RedundancyClusterModel> redundant = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configurationId)
            .ToListAsync(ct);
        Dictionary<long, long?> members = LogicalMembers(instanceIds, redundancyClusterIds, redundant,
            out List<(long Instance, RedundancyClusterModel Cluster)> max);
        // Standby or witness cores listed on their own are refused; the message names every such
        // core but only the first one's pair.
        if (max.Count > 0)
        {
            (long Instance, RedundancyClusterModel Cluster) first = max[0];
            string names = await NamesAsync(max.Select(p => p.Instance), ct);
            throw new IntrameshClusterException($"{names} the standby or witness of the redundancy cluster {first.Cluster.Name}. Add the whole redundancy cluster instead.");
        }

        // Member ids are active cores and plain cores; a pair's standby and witness never get rows
        // of their own.
        List<long> memberIds = [.. members.Keys];

        // Members of this configuration only.
        List<long> inConfiguration = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .Select(j => j.AtherInstanceModelId)
            .ToListAsync(ct);
        // A pair's active core is checked too, so a pair whose active core isn't in the
        // configuration is refused.
        List<long> wrong = memberIds.Where(i => !inConfiguration.Contains(i)).ToList();
        if (wrong.Count > 0)
            throw new IntrameshClusterException("Only cores in this configuration can join its clusters.");

        // One cluster per core of this configuration.
        List<long> taken = await _context.IntrameshClusterMember
            .Where(m => m.Cluster!.AudioNetworkConfigurationModelId == configurationId
                && m.IntrameshClusterModelId != clusterId && memberIds.Contains(m.AtherInstanceModelId))
            .Select(m => m.AtherInstanceModelId)
            .ToListAsync(ct);
        // The query leaves out this cluster's own rows. For a new cluster clusterId is null, the
        // comparison holds for every row, and any existing membership counts as taken.
        if (taken.Count > 0)
        {
            string names = await NamesAsync(taken, ct);
            throw new IntrameshClusterException($"{names} already in another cluster. A core is in one Intramesh cluster at a time.");
        }

        // With a licensing profile, every member needs Intramesh allocated in it.
        Dictionary<long, string> allocations = [];
        // Without a profile, allocations stays empty and neither licence check refuses anyone.
        if (configuration.LicenseProfileModelId is { } profileId)
        {
            allocations = await _context.LicenseProfileAllocation
                .Where(a => a.LicenseProfileModelId == profileId)
                .ToDictionaryAsync(a => a.AtherInstanceModelId, a => a.QUANTITIES, ct);

            // A core with no allocation row passes null to Parse; a core whose parsed quantities
            // give zero intramesh_cores is refused.
            List<long> refused = memberIds.Where(i => LicenseItems.Get(LicenseItems.Parse(allocations.GetValueOrDefault(i)), "intramesh_cores") == 0).ToList();
            if (refused.Count > 0)
            {
                string names = await NamesAsync(refused, ct);
                throw new IntrameshClusterException($"{names} not allocated Intramesh in this configuration's licensing profile.");
            }
        }

        // ML-KEM needs Encryption allocated on every core of the cluster.
        List<long> noEncryption = memberIds.Where(i => !EncryptionLicensed(configuration.LicenseProfileModelId, allocations, i)).Distinct().ToList();
        // The effective encryption is the requested one, else the stored one, else None. Example:
        // editing an ML-KEM cluster with audioEncryption null and adding a core without
        // encryption_cores is refused. Without a profile, noEncryption is empty and this check
        // never refuses.
        IntrameshAudioEncryption? current = clusterId is { } existingId
            ? await _context.IntrameshCluster.Where(c => c.Id == existingId)
                .Select(c => (IntrameshAudioEncryption?)c.AudioEncryption).FirstOrDefaultAsync(ct)
            : null;
        if ((audioEncryption ?? current ?? IntrameshAudioEncryption.None) == IntrameshAudioEncryption.Mlkem && noEncryption.Count > 0)
        {
            string names = await NamesAsync(noEncryption, ct);
            throw new IntrameshClusterException($"ML-KEM needs Encryption on every core in the cluster, and {names} not allocated it in this configuration's licensing profile.");
        }

        IntrameshClusterModel cluster;
        // Update path: the cluster must belong to this configuration, and its members are loaded
        // tracked so the edits below are saved.
        if (clusterId is { } id)
        {
            cluster = await _context.IntrameshCluster
                .Include(c => c.Members)
                .FirstOrDefaultAsync(c => c.Id == id && c.AudioNetworkConfigurationModelId == configurationId, ct)
                ?? throw new IntrameshClusterException("Cluster not found.");

            cluster.Name = name;
            // A null audioEncryption keeps the stored setting.
            if (audioEncryption is { } encryption) cluster.AudioEncryption = encryption;

            // Cores leaving drop the cluster's global lines and panel scopes.
            List<IntrameshClusterMemberModel> leaving = (cluster.Members ?? []).Where(m => !members.ContainsKey(m.AtherInstanceModelId)).ToList();
            // Leaving cores lose their line and panel participation through their junctions before
            // their rows are removed.
            List<long> leftJunctions = await JunctionsOfInstanceAsync(_context, configurationId, leaving.Select(m => m.AtherInstanceModelId), ct);
            foreach (long junctionId in leftJunctions)
            {
                await LeaveGlobalLinesAsync(_context, id, junctionId, ct);
                await PanelUserScope.LeaveClusterAsync(_context, id, junctionId, ct);
            }

            // Cores joining take part in the cluster's global lines.
            List<long> joining = memberIds.Where(i => !(cluster.Members ?? []).Any(m => m.AtherInstanceModelId == i)).ToList();
            // Joining cores are new member ids that have no row yet; their global-line entities
            // are built before the rows are staged.
            List<long> joinedJunctions = await JunctionsOfInstanceAsync(_context, configurationId, joining, ct);
            foreach (long junctionId in joinedJunctions)
                await JoinGlobalLinesAsync(_context, id, junctionId, ct);

            _context.IntrameshClusterMember.RemoveRange(leaving);
            // Staying rows take their pair id from the new member map, so a core can start or stop
            // standing for a pair; rows being removed find no entry and are left untouched.
            foreach (IntrameshClusterMemberModel member in cluster.Members ?? [])
                if (members.TryGetValue(member.AtherInstanceModelId, out long? pair)) member.RedundancyClusterModelId = pair;
            foreach (long added in joining)
                _context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    Id = null,
                    IntrameshClusterModelId = id,
                    AtherInstanceModelId = added,
                    RedundancyClusterModelId = members[added],
                });
        }
        else
        {
            // A new cluster with no requested encryption gets ML-KEM when every member has
            // encryption licensed, otherwise None; without a profile that means ML-KEM.
            cluster = new IntrameshClusterModel
            {
                Id = null,
                AudioNetworkConfigurationModelId = configurationId,
                Name = name,
                AudioEncryption = audioEncryption ?? (noEncryption.Count == 0 ? IntrameshAudioEncryption.Mlkem : IntrameshAudioEncryption.None),
            };
            _context.IntrameshCluster.Add(cluster);
            // Saved first so the generated id is available for the member rows.
            await _context.SaveChangesAsync(ct);

            // New members join no global lines, since a cluster created just now has none.
            foreach ((long instance, long? pair) in members)
                _context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
                {
                    Id = null,
                    IntrameshClusterModelId = cluster.Id!.Value,
                    AtherInstanceModelId = instance,
                    RedundancyClusterModelId = pair,
                });
        }

        // Commits the membership changes together with the staged line and panel removals and
        // additions.
        await _context.SaveChangesAsync(ct);

        // Adding the first cluster switches the configuration's Intramesh flag on.
        await SyncFlagAsync(_context, configurationId, ct);

        return cluster;
    }

    /// <summary>
    /// Deletes a cluster that holds no global party lines, panel users or panel roles.
    /// </summary>
    public async Task DeleteAsync(long configurationId, long clusterId, CancellationToken ct = default)
    {
        // Not found also covers a cluster that belongs to another configuration.
        IntrameshClusterModel cluster = await _context.IntrameshCluster
            .FirstOrDefaultAsync(c => c.Id == clusterId && c.AudioNetworkConfigurationModelId == configurationId, ct)
            ?? throw new IntrameshClusterException("Cluster not found.");

        // Each dependency check throws IntrameshClusterConflictException naming its blockers.
        // Lines are checked first, then panel users, then roles, so the message lists only the
        // first kind found.
        List<string> holding = await GlobalLineLabelsAsync(_context, [clusterId], ct);
        if (holding.Count > 0)
            throw new IntrameshClusterConflictException($"{cluster.Name} has global party lines ({string.Join(", ", holding)}). Delete them, or make them local to one core, before deleting the cluster.");

        List<string> panelUsers = await PanelUserScope.GlobalUserNamesAsync(_context, [clusterId], ct);
        if (panelUsers.Count > 0)
            throw new IntrameshClusterConflictException($"{cluster.Name} has global panel users ({string.Join(", ", panelUsers)}). Remove them, or make them local to one core, before deleting the cluster.");
        List<string> panelRoles = await PanelUserScope.GlobalRoleNamesAsync(_context, [clusterId], ct);
        if (panelRoles.Count > 0)
            throw new IntrameshClusterConflictException($"{cluster.Name} has global panel roles ({string.Join(", ", panelRoles)}). Delete them before deleting the cluster.");

        // Removed and saved before the flag is recomputed, so SyncFlagAsync no longer counts this
        // cluster.
        _context.IntrameshCluster.Remove(cluster);
        await _context.SaveChangesAsync(ct);

        // No cluster left → the Intramesh flag goes off.
        await SyncFlagAsync(_context, configurationId, ct);
    }

    /// <summary>
    /// Builds the subject of an error message with a matching verb: one name gives "Name is",
    /// several give "A, B are", in the order the database returns them.
    /// </summary>
    private async Task<string> NamesAsync(IEnumerable<long> instanceIds, CancellationToken ct)
    {
        List<long> ids = [.. instanceIds];
        List<string> names = await _context.AtherInstance
            .Where(i => i.Id != null && ids.Contains(i.Id.Value))
            .Select(i => i.Name)
            .ToListAsync(ct);

        return names.Count == 1 ? $"{names[0]} is" : $"{string.Join(", ", names)} are";
    }

    /// <summary>
    /// Reads a core's Intramesh identity, or the reason it can't be used. Unless the core is read
    /// as part of a redundancy pair of the cluster, a core in a redundancy group is left alone.
    /// </summary>
    private async Task<(IntrameshCoreIdentity?, string?)> IdentityAsync(long instanceId, string name, CancellationToken ct, bool redundant = false)
    {
        // A core counts as offline when it has no client, its client isn't alive, or the manager
        // reports it as not operable.
        AudioEngineGrpcClient? client = _instances.GetClient(instanceId);
        if (client is null || !client.IsAlive || !_instances.IsOperable(instanceId))
            return (null, $"{name} is offline");

        // The failover check is skipped for cores read as part of a licensed pair of the cluster,
        // so ApplyAsync can still build their group.
        if (!redundant)
            try
            {
                GetFailoverStatusResponse failover = await client.Intermesh.GetFailoverStatus(ct);
                // An empty role or ALONE, in any letter case, means no redundancy group; any other
                // role leaves the core's mesh as it is.
                if (!string.IsNullOrEmpty(failover.Role) && !string.Equals(failover.Role, "ALONE", StringComparison.OrdinalIgnoreCase))
                    return (null, $"{name} is in a redundancy group, so its mesh is left as it is");
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // A failed role query is only logged at debug level, and the identity is read
                // anyway; cancellation is rethrown.
                _logger.LogDebug(ex, "Instance {Id} did not report a failover role.", instanceId);
            }

        try
        {
            GetRaftIdentityResponse identity = await client.Intermesh.GetRaftIdentity(ct);
            // Raft server id 0 is taken to mean Intramesh is not running.
            if (identity.RaftServerId == 0)
                return (null, $"{name} doesn't have Intramesh running");

            // MemberIds is copied from the response's repeated field into a new collection of the
            // raft ids the core reports as its mesh.
            return (new IntrameshCoreIdentity(
                instanceId,
                name,
                identity.RaftServerId,
                identity.DeviceName,
                identity.GrpcEndpoint,
                identity.RaftEndpoint,
                [.. identity.MemberIds]), null);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // A read failure becomes a reason for the notes, and the exception goes to the log as
            // a warning.
            _logger.LogWarning(ex, "Could not read the Intramesh identity of instance {Id}.", instanceId);
            return (null, $"{name} didn't report its Intramesh identity");
        }
    }

    /// <summary>Cores that aren't in this core's mesh yet.</summary>
    public static IReadOnlyList<IntrameshCoreIdentity> NeedAdding(
        IntrameshCoreIdentity seed,
        IEnumerable<IntrameshCoreIdentity> members)
        => [.. members.Where(m => m.InstanceId != seed.InstanceId && !seed.MemberIds.Contains(m.RaftId))];

    /// <summary>Cores in this core's mesh that aren't members and aren't kept.</summary>
    public static IReadOnlyList<int> NeedRemoving(
        IntrameshCoreIdentity seed,
        IEnumerable<IntrameshCoreIdentity> members,
        IReadOnlySet<int> keep)
    {
        // Example: a seed with raft 1 and MemberIds {1, 2, 7}, and members with raft ids {1, 2,
        // 3}, return [7] when keep is empty and [] when keep is {1, 2, 7}; the seed's own id is
        // never returned.
        HashSet<int> wanted = members.Select(m => m.RaftId).ToHashSet();
        return [.. seed.MemberIds.Where(id => id != seed.RaftId && !wanted.Contains(id) && !keep.Contains(id))];
    }

    /// <summary>
    /// Sets the cluster's audio encryption on every core, noting the cores that refuse it or are
    /// too old to apply ML-KEM.
    /// </summary>
    private async Task ApplyEncryptionAsync(
        IntrameshClusterModel cluster,
        IReadOnlyList<IntrameshCoreIdentity> identities,
        List<string> notes,
        CancellationToken ct)
    {
        // Any setting other than ML-KEM maps to no mesh audio encryption.
        MeshAudioEncryption wanted = cluster.AudioEncryption == IntrameshAudioEncryption.Mlkem
            ? MeshAudioEncryption.Mlkem
            : MeshAudioEncryption.None;

        foreach (IntrameshCoreIdentity core in identities)
        {
            // Cores without a client are skipped without a note.
            AudioEngineGrpcClient? client = _instances.GetClient(core.InstanceId);
            if (client is null) continue;

            try
            {
                // Sent to every read core, even one that already has the value.
                IntermeshActionResponse response = await client.Intermesh.SetSettings(new IntermeshSettings { AudioEncryption = wanted }, ct);
                // A refused setting is noted with the core's error text, and the read-back check
                // is skipped.
                if (response.Status != AudioActionStatus.Success)
                {
                    notes.Add($"{cluster.Name}: {core.Name} kept its audio encryption: {response.Error}");
                    continue;
                }

                // A core that doesn't report the setting back doesn't know it.
                if (wanted == MeshAudioEncryption.Mlkem
                    && !(await client.Intermesh.GetSettings(ct)).Settings.HasAudioEncryption)
                    notes.Add($"{cluster.Name}: {core.Name} is too old to encrypt intramesh audio, so it sends unencrypted. Update the core to use ML-KEM.");
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Any other failure is noted with the exception message; cancellation propagates.
                notes.Add($"{cluster.Name}: {core.Name}'s audio encryption could not be set: {ex.Message}");
            }
        }
    }

    /// <summary>The failover group of a redundancy cluster, by the raft ids of its cores.</summary>
    public static FailoverGroup GroupFor(RedundancyClusterModel cluster, int activeRaftId, int standbyRaftId, int witnessRaftId)
        => new()
        {
            CoreId = activeRaftId,
            PrimaryInstanceId = activeRaftId,
            StandbyInstanceId = standbyRaftId,
            WitnessInstanceId = witnessRaftId,
            HoldMs = (uint)cluster.HoldMs,
            VirtualIp = cluster.VirtualIp ?? string.Empty,
        };
}
