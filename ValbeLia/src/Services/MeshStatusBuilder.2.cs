/*
 * Merges per-node readings into one mesh status by choosing a single committed state and a single
 * failover view from all readings, then building one entry per reading and one per failover group.
 * The raft-id-to-instance map built first is read by RaftToInstance, which the group entries use
 * to name devices reported by other cores. The mesh-wide member count is the largest value any
 * node reports.
 */
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Builds the mesh status DTO from per-node readings.
/// </summary>
public static class MeshStatusBuilder
{
    /// <summary>
    /// With no readings, state and failover are null, so the result has no cores, no groups and
    /// Members of 0. When several readings share a raft id, the map keeps the first reading's
    /// instance id, so it never throws on duplicates.
    /// </summary>
    public static MeshStatusDto Build(IReadOnlyList<MeshCoreReading> readings)
    {
        // raftServerId -> instance id lets a node's failover view name devices from other cores.
        var instanceByRaftId = readings
            .Where(r => r.Node is { RaftServerId: > 0 })
            .GroupBy(r => r.Node!.RaftServerId)
            .ToDictionary(g => g.Key, g => g.First().InstanceId);
        // Prefer the state with the highest applied index.
        var state = readings.Select(r => r.MeshState?.State)
            .Where(s => s != null)
            .MaxBy(s => s!.AppliedIndex);
        // A standby's own topology often isn't mirrored locally, so fall back through the readings for one that is.
        var failover = readings.Select(r => r.Failover)
                           .FirstOrDefault(f => f is { Groups.Count: > 0 })
                       ?? readings.Select(r => r.Failover).FirstOrDefault(f => f is not null);

        // Produces one entry per reading, in input order.
        var cores = readings.Select(r =>
        {
            var node = r.Node;
            // Zero means the node reported no raft id; if every fallback below is also zero, no
            // core lookup happens.
            var raftId = node?.RaftServerId ?? 0;

            // Which mesh core this node serves: its failover view is authoritative about its own site; else where
            // the committed state last saw it; else its raft server id.
            var coreId = r.Failover?.CoreId > 0 ? r.Failover.CoreId
                : r.MeshState?.CoreId > 0 ? r.MeshState.CoreId
                : raftId;
            // Export and import counts come from the chosen shared state, not this node's own, so
            // a node whose core id is 3 gets the counts from state.Cores[3] even if its own
            // reading is older. A zero id or a missing key gives null, and both counts become 0.
            MeshCoreState? core = state is not null && coreId > 0 && state.Cores.TryGetValue(coreId, out var found)
                ? found
                : null;

            // ServedCoreId keeps the failover view's core id even when it is 0; it uses the
            // derived coreId only when the node has no failover view.
            return new MeshCoreStatusDto
            {
                InstanceId = r.InstanceId,
                Name = r.Name,
                Online = r.Online,
                Supported = r.Supported,
                Error = r.Error,
                NodeState = node?.State ?? IntermeshNodeState.Unknown,
                NodeError = string.IsNullOrWhiteSpace(node?.Error) ? null : node!.Error,
                RaftServerId = raftId,
                IsLeader = node?.Leader ?? false,
                LeaderDeviceName = string.IsNullOrWhiteSpace(node?.LeaderDeviceName) ? null : node!.LeaderDeviceName,
                Term = node?.Term ?? 0,
                Members = node?.Members ?? 0,
                ConnectedMembers = node?.ConnectedMembers ?? 0,
                PendingDevices = node?.PendingDevices ?? 0,
                Role = string.IsNullOrWhiteSpace(r.Failover?.Role) ? null : r.Failover!.Role,
                ServedCoreId = r.Failover?.CoreId ?? coreId,
                Exports = core?.Exports.Count ?? 0,
                Imports = core?.Imports.Count ?? 0,
                ItemsInConfiguration = r.ItemsInConfiguration,
            };
        }).ToList();

        // Groups come only from the one chosen failover view and are sorted by core id; each id is
        // kept both as a raft id and as an instance id.
        var groups = (failover?.Groups.AsEnumerable() ?? Enumerable.Empty<FailoverGroupStatus>())
            .Select(g => new FailoverGroupDto
            {
                CoreId = g.Group.CoreId,
                PrimaryRaftId = g.Group.PrimaryInstanceId,
                StandbyRaftId = g.Group.StandbyInstanceId,
                ActiveRaftId = g.ActiveInstanceId,
                PrimaryInstanceId = RaftToInstance(g.Group.PrimaryInstanceId),
                StandbyInstanceId = RaftToInstance(g.Group.StandbyInstanceId),
                ActiveInstanceId = RaftToInstance(g.ActiveInstanceId),
                HoldMs = g.Group.HoldMs,
                VirtualIp = string.IsNullOrWhiteSpace(g.Group.VirtualIp) ? null : g.Group.VirtualIp,
                Epoch = g.Epoch,
                ConfigurationRevision = g.ConfigurationRevision,
                StandbyReady = g.Standby?.Ready,
                StandbyReason = string.IsNullOrWhiteSpace(g.Standby?.Reason) ? null : g.Standby!.Reason,
            })
            .OrderBy(g => g.CoreId)
            .ToList();

        // Returns null for raft id 0 or for an id that no reading reported, for example a standby
        // whose node was not among the readings.
        long? RaftToInstance(int raftId) =>
            raftId > 0 && instanceByRaftId.TryGetValue(raftId, out var instanceId) ? instanceId : null;

        return new MeshStatusDto
        {
            Cores = cores,
            Groups = groups,
            Members = cores.Select(c => c.Members).DefaultIfEmpty().Max(),
        };
    }
}
