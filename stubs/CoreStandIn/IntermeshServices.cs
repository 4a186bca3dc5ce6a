// CoreStandIn: the intramesh calls of the stand-in core - its mesh identity, the member devices,
// the mesh settings and the failover (redundancy) groups, kept in memory. There is no Raft: a
// change made on one member is handed on to the other members over their own
// IntermeshConfigurationService (the request marked with Replica as user_data, so it goes no
// further), which is how every member of a real mesh comes to read the same membership and groups.
// No audio crosses the mesh. See Program.cs.
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>This core's place in its mesh.</summary>
public sealed class IntermeshState(int port)
{
    /// <summary>Marks a request handed on by another member: applied here, not handed on again.</summary>
    public const int Replica = int.MinValue;

    public object Gate { get; } = new();

    /// <summary>Stable for the life of the process, like a core's Raft server id.</summary>
    public int RaftServerId { get; } = Random.Shared.Next(1, 1_000_000);

    public string GrpcEndpoint { get; } = $"http://127.0.0.1:{port}";

    public string RaftEndpoint { get; } = $"127.0.0.1:{port}";

    public IntermeshSettings Settings { get; } = new() { Enabled = true };

    public string DeviceName => Settings.HasDeviceName ? Settings.DeviceName : $"standin-{RaftServerId}";

    /// <summary>The other members, by device name.</summary>
    public Dictionary<string, IntermeshDevice> Peers { get; } = new();

    /// <summary>Failover groups by core id.</summary>
    public Dictionary<int, FailoverGroupStatus> Groups { get; } = new();

    public IntermeshDevice Self() => new()
    {
        Name = DeviceName, GrpcEndpoint = GrpcEndpoint, RaftEndpoint = RaftEndpoint, RaftServerId = RaftServerId, Member = true
    };

    public List<int> MemberIds() => [RaftServerId, .. Peers.Values.Select(p => p.RaftServerId)];
}

public sealed class IntermeshServiceImpl(IntermeshState state) : IntermeshConfigurationService.IntermeshConfigurationServiceBase
{
    private static IntermeshConfigurationService.IntermeshConfigurationServiceClient Peer(string endpoint) =>
        new(GrpcChannel.ForAddress(endpoint));

    /// <summary>Hands a change on to the given members; one that can't be reached misses it.</summary>
    private static async Task HandOn(IEnumerable<IntermeshDevice> to, Func<IntermeshConfigurationService.IntermeshConfigurationServiceClient, Task> call)
    {
        foreach (var peer in to)
        {
            try { await call(Peer(peer.GrpcEndpoint)); }
            catch (RpcException) { }
        }
    }

    private List<IntermeshDevice> PeersNow()
    {
        lock (state.Gate) return state.Peers.Values.Select(p => p.Clone()).ToList();
    }

    public override Task<GetRaftIdentityResponse> GetRaftIdentity(GetRaftIdentityRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            // The leader here is always the lowest member id, with no election. In Raft the
            // members elect their leader, so it need not be the lowest id.
            var members = state.MemberIds();
            return Task.FromResult(new GetRaftIdentityResponse
            {
                UserData = request.UserData, RaftServerId = state.RaftServerId, RaftEndpoint = state.RaftEndpoint,
                GrpcEndpoint = state.GrpcEndpoint, DeviceName = state.DeviceName, LeaderId = members.Min(),
                MemberIds = { members }, ReachableMemberIds = { members }, ReachabilityKnown = true
            });
        }
    }

    /// <summary>
    /// Asked directly, each new device is read for its identity and every member (the new ones too)
    /// is handed the whole membership. Handed on, the membership is taken as it comes.
    /// </summary>
    public override async Task<AddIntermeshDeviceResponse> AddIntermeshDevice(AddIntermeshDeviceRequest request, ServerCallContext context)
    {
        var response = new AddIntermeshDeviceResponse { UserData = request.UserData };
        if (request.UserData == IntermeshState.Replica)
        {
            lock (state.Gate)
                foreach (var device in request.Devices.Where(d => d.RaftServerId != state.RaftServerId))
                    state.Peers[device.Name] = device.Clone();
            response.Status.AddRange(request.Devices.Select(_ => AudioActionStatus.Success));
            return response;
        }

        foreach (var device in request.Devices)
        {
            try
            {
                var identity = await Peer(device.GrpcEndpoint).GetRaftIdentityAsync(new GetRaftIdentityRequest());
                lock (state.Gate)
                    state.Peers[identity.DeviceName] = new IntermeshDevice
                    {
                        Name = identity.DeviceName, GrpcEndpoint = identity.GrpcEndpoint, RaftEndpoint = identity.RaftEndpoint,
                        RaftServerId = identity.RaftServerId, Member = true
                    };
                response.Status.Add(AudioActionStatus.Success);
            }
            catch (Exception e) when (e is RpcException or UriFormatException or InvalidOperationException)
            {
                response.Status.Add(AudioActionStatus.Fail);
            }
        }

        var peers = PeersNow();
        var all = new AddIntermeshDeviceRequest { UserData = IntermeshState.Replica, Devices = { peers }, LocalDeviceName = state.DeviceName };
        all.Devices.Add(state.Self());
        await HandOn(peers, peer => peer.AddIntermeshDeviceAsync(all).ResponseAsync);
        return response;
    }

    public override async Task<RemoveIntermeshDeviceResponse> RemoveIntermeshDevice(RemoveIntermeshDeviceRequest request, ServerCallContext context)
    {
        var response = new RemoveIntermeshDeviceResponse { UserData = request.UserData };
        List<IntermeshDevice> removed = [];
        lock (state.Gate)
        {
            foreach (var name in request.DeviceNames)
            {
                var found = state.Peers.Remove(name, out var device);
                if (found) removed.Add(device!);
                response.Status.Add(found || request.UserData == IntermeshState.Replica ? AudioActionStatus.Success : AudioActionStatus.Fail);
            }
        }
        if (request.UserData != IntermeshState.Replica)
        {
            var onward = new RemoveIntermeshDeviceRequest { UserData = IntermeshState.Replica, DeviceNames = { request.DeviceNames } };
            await HandOn(PeersNow(), peer => peer.RemoveIntermeshDeviceAsync(onward).ResponseAsync);
            await HandOn(removed, peer => peer.ResetIntermeshMembershipAsync(new ResetIntermeshMembershipRequest { UserData = IntermeshState.Replica }).ResponseAsync);
        }
        return response;
    }

    public override Task<GetIntermeshDevicesResponse> GetIntermeshDevices(GetIntermeshDevicesRequest request, ServerCallContext context)
    {
        var response = new GetIntermeshDevicesResponse { UserData = request.UserData, Devices = { state.Self() } };
        response.Devices.AddRange(PeersNow());
        return Task.FromResult(response);
    }

    /// <summary>Leaves the mesh: alone again, with no failover groups. The others forget this core.</summary>
    public override async Task<ResetIntermeshMembershipResponse> ResetIntermeshMembership(ResetIntermeshMembershipRequest request, ServerCallContext context)
    {
        var peers = PeersNow();
        lock (state.Gate)
        {
            state.Peers.Clear();
            state.Groups.Clear();
        }
        if (request.UserData != IntermeshState.Replica)
        {
            var onward = new RemoveIntermeshDeviceRequest { UserData = IntermeshState.Replica, DeviceNames = { state.DeviceName } };
            await HandOn(peers, peer => peer.RemoveIntermeshDeviceAsync(onward).ResponseAsync);
        }
        return new ResetIntermeshMembershipResponse { UserData = request.UserData, Status = AudioActionStatus.Success };
    }

    public override Task<GetIntermeshSettingsResponse> GetIntermeshSettings(GetIntermeshSettingsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetIntermeshSettingsResponse { UserData = request.UserData, Settings = state.Settings.Clone() });
    }

    /// <summary>Only the fields the request sets change.</summary>
    public override Task<IntermeshActionResponse> SetIntermeshSettings(SetIntermeshSettingsRequest request, ServerCallContext context)
    {
        lock (state.Gate) state.Settings.MergeFrom(request.Settings);
        return Task.FromResult(Done(request.UserData));
    }

    public override Task<IntermeshActionResponse> SetIntermeshEnabled(SetIntermeshEnabledRequest request, ServerCallContext context)
    {
        lock (state.Gate) state.Settings.Enabled = request.Enabled;
        return Task.FromResult(Done(request.UserData));
    }

    public override Task<IntermeshNodeStatus> GetIntermeshNodeStatus(GetIntermeshNodeStatusRequest request, ServerCallContext context) =>
        Task.FromResult(NodeStatus(request.UserData));

    /// <summary>The failover group core id this core serves, when it is in one.</summary>
    public override Task<GetMeshStateResponse> GetMeshState(GetMeshStateRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetMeshStateResponse { UserData = request.UserData, State = new MeshState(), CoreId = GroupOfSelf()?.Group.CoreId ?? 0 });
    }

    public override async Task<IntermeshActionResponse> SetFailoverGroup(SetFailoverGroupRequest request, ServerCallContext context)
    {
        var group = request.Group;
        if (group is null || group.CoreId == 0 || group.PrimaryInstanceId == group.StandbyInstanceId)
            return Refused(request.UserData, "A failover group needs a core id and two different instances.");
        lock (state.Gate)
        {
            var members = state.MemberIds();
            if (!members.Contains(group.PrimaryInstanceId) || !members.Contains(group.StandbyInstanceId))
                return Refused(request.UserData, "The primary and the standby must both be members of the mesh.");
            var existing = state.Groups.GetValueOrDefault(group.CoreId);
            state.Groups[group.CoreId] = new FailoverGroupStatus
            {
                Group = group.Clone(),
                ActiveInstanceId = existing?.ActiveInstanceId is { } active && (active == group.PrimaryInstanceId || active == group.StandbyInstanceId)
                    ? active : group.PrimaryInstanceId,
                Epoch = (existing?.Epoch ?? 0) + 1,
                Standby = new StandbyReadiness { InstanceId = group.StandbyInstanceId, Ready = true }
            };
        }
        if (request.UserData != IntermeshState.Replica)
            await HandOn(PeersNow(), peer => peer.SetFailoverGroupAsync(new SetFailoverGroupRequest { UserData = IntermeshState.Replica, Group = group }).ResponseAsync);
        return Done(request.UserData);
    }

    public override async Task<IntermeshActionResponse> RemoveFailoverGroup(RemoveFailoverGroupRequest request, ServerCallContext context)
    {
        bool found;
        lock (state.Gate) found = state.Groups.Remove(request.CoreId);
        if (request.UserData == IntermeshState.Replica) return Done(request.UserData);
        if (!found) return Refused(request.UserData, $"There is no failover group for mesh core {request.CoreId}.");
        await HandOn(PeersNow(), peer => peer.RemoveFailoverGroupAsync(new RemoveFailoverGroupRequest { UserData = IntermeshState.Replica, CoreId = request.CoreId }).ResponseAsync);
        return Done(request.UserData);
    }

    public override Task<GetFailoverStatusResponse> GetFailoverStatus(GetFailoverStatusRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var mine = GroupOfSelf();
            var role = mine is null ? "ALONE"
                : mine.ActiveInstanceId == state.RaftServerId ? "ACTIVE"
                : mine.Group.WitnessInstanceId == state.RaftServerId ? "WITNESS" : "STANDBY";
            return Task.FromResult(new GetFailoverStatusResponse
            {
                UserData = request.UserData, InstanceId = state.RaftServerId, CoreId = mine?.Group.CoreId ?? 0, Role = role,
                Groups = { state.Groups.Values.Select(g => g.Clone()) },
                VirtualIpHere = mine?.ActiveInstanceId == state.RaftServerId ? mine.Group.VirtualIp : ""
            });
        }
    }

    /// <summary>Hands a group's active role to its primary or its standby.</summary>
    public override async Task<IntermeshActionResponse> SwitchActive(SwitchActiveRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            if (!state.Groups.TryGetValue(request.CoreId, out var group))
                return Refused(request.UserData, $"There is no failover group for mesh core {request.CoreId}.");
            if (request.InstanceId != group.Group.PrimaryInstanceId && request.InstanceId != group.Group.StandbyInstanceId)
                return Refused(request.UserData, "Only the primary or the standby can be active.");
            if (group.ActiveInstanceId != request.InstanceId)
            {
                group.ActiveInstanceId = request.InstanceId;
                group.Epoch++;
            }
        }
        if (request.UserData != IntermeshState.Replica)
            await HandOn(PeersNow(), peer => peer.SwitchActiveAsync(new SwitchActiveRequest
                { UserData = IntermeshState.Replica, CoreId = request.CoreId, InstanceId = request.InstanceId }).ResponseAsync);
        return Done(request.UserData);
    }

    /// <summary>The group this core is the primary, standby or witness of; null when none.</summary>
    private FailoverGroupStatus? GroupOfSelf() => state.Groups.Values.FirstOrDefault(g =>
        g.Group.PrimaryInstanceId == state.RaftServerId || g.Group.StandbyInstanceId == state.RaftServerId
        || g.Group.WitnessInstanceId == state.RaftServerId);

    private IntermeshNodeStatus NodeStatus(int userData)
    {
        lock (state.Gate)
        {
            var members = state.MemberIds();
            // Term is fixed at 1 in this stub, while in Raft the term goes up with every election.
            return new IntermeshNodeStatus
            {
                UserData = userData, State = state.Settings.Enabled ? IntermeshNodeState.Running : IntermeshNodeState.Disabled,
                Enabled = state.Settings.Enabled, RaftServerId = state.RaftServerId, RaftEndpoint = state.RaftEndpoint,
                GrpcEndpoint = state.GrpcEndpoint, DeviceName = state.DeviceName, LeaderId = members.Min(),
                LeaderDeviceName = members.Min() == state.RaftServerId ? state.DeviceName
                    : state.Peers.Values.First(p => p.RaftServerId == members.Min()).Name,
                Leader = members.Min() == state.RaftServerId, Term = 1,
                Members = (uint)members.Count, ConnectedMembers = (uint)members.Count
            };
        }
    }

    private IntermeshActionResponse Done(int userData) =>
        new() { UserData = userData, Status = AudioActionStatus.Success, NodeStatus = NodeStatus(userData) };

    private static IntermeshActionResponse Refused(int userData, string error) =>
        new() { UserData = userData, Status = AudioActionStatus.Fail, Error = error };
}
