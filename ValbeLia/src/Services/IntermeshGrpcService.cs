using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    /// <summary>
    /// Client for the audio worker's intermesh configuration service, built on a channel supplied
    /// by the caller and kept in the base class. Every request sends UserData 0.
    /// </summary>
    public class IntermeshGrpcService : BaseGrpcService
    {
        /// <summary>
        /// Built on the channel the base class keeps.
        /// </summary>
        private readonly IntermeshConfigurationService.IntermeshConfigurationServiceClient _client;

        public IntermeshGrpcService(GrpcChannel channel) : base(channel)
        {
            _client = new IntermeshConfigurationService.IntermeshConfigurationServiceClient(_channel);
        }

        /// <summary>
        /// The collection initializer enumerates devices when the request is built, which happens
        /// immediately inside Call; a lazy sequence is read once at that point.
        /// </summary>
        public Task<AddIntermeshDeviceResponse> AddDevices(IEnumerable<IntermeshDevice> devices, CancellationToken cancellationToken) =>
            Call(() => _client.AddIntermeshDeviceAsync(new AddIntermeshDeviceRequest { UserData = 0, Devices = { devices } }, cancellationToken: cancellationToken));

        /// <summary>
        /// Devices are removed by name.
        /// </summary>
        public Task<RemoveIntermeshDeviceResponse> RemoveDevices(IEnumerable<string> deviceNames, CancellationToken cancellationToken) =>
            Call(() => _client.RemoveIntermeshDeviceAsync(new RemoveIntermeshDeviceRequest { UserData = 0, DeviceNames = { deviceNames } }, cancellationToken: cancellationToken));

        public Task<GetIntermeshDevicesResponse> GetDevices(CancellationToken cancellationToken) =>
            Call(() => _client.GetIntermeshDevicesAsync(new GetIntermeshDevicesRequest { UserData = 0 }, cancellationToken: cancellationToken));

        public Task<GetRaftIdentityResponse> GetRaftIdentity(CancellationToken cancellationToken) =>
            Call(() => _client.GetRaftIdentityAsync(new GetRaftIdentityRequest { UserData = 0 }, cancellationToken: cancellationToken));

        /// <summary>
        /// Makes the core leave its mesh and stand alone.
        /// </summary>
        public Task<ResetIntermeshMembershipResponse> ResetMembership(CancellationToken cancellationToken) =>
            Call(() => _client.ResetIntermeshMembershipAsync(new ResetIntermeshMembershipRequest { UserData = 0 }, cancellationToken: cancellationToken));

        public Task<GetIntermeshSettingsResponse> GetSettings(CancellationToken cancellationToken) =>
            Call(() => _client.GetIntermeshSettingsAsync(new GetIntermeshSettingsRequest { UserData = 0 }, cancellationToken: cancellationToken));

        /// <summary>
        /// The whole settings message is sent in the request.
        /// </summary>
        public Task<IntermeshActionResponse> SetSettings(IntermeshSettings settings, CancellationToken cancellationToken) =>
            Call(() => _client.SetIntermeshSettingsAsync(new SetIntermeshSettingsRequest { UserData = 0, Settings = settings }, cancellationToken: cancellationToken));

        public Task<IntermeshNodeStatus> GetNodeStatus(CancellationToken cancellationToken) =>
            Call(() => _client.GetIntermeshNodeStatusAsync(new GetIntermeshNodeStatusRequest { UserData = 0 }, cancellationToken: cancellationToken));

        public Task<GetMeshStateResponse> GetMeshState(CancellationToken cancellationToken) =>
            Call(() => _client.GetMeshStateAsync(new GetMeshStateRequest { UserData = 0 }, cancellationToken: cancellationToken));

        public Task<IntermeshActionResponse> SetFailoverGroup(FailoverGroup group, CancellationToken cancellationToken) =>
            Call(() => _client.SetFailoverGroupAsync(new SetFailoverGroupRequest { UserData = 0, Group = group }, cancellationToken: cancellationToken));

        /// <summary>
        /// Removes the failover group of mesh core coreId.
        /// </summary>
        public Task<IntermeshActionResponse> RemoveFailoverGroup(int coreId, CancellationToken cancellationToken) =>
            Call(() => _client.RemoveFailoverGroupAsync(new RemoveFailoverGroupRequest { UserData = 0, CoreId = coreId }, cancellationToken: cancellationToken));

        public Task<GetFailoverStatusResponse> GetFailoverStatus(CancellationToken cancellationToken) =>
            Call(() => _client.GetFailoverStatusAsync(new GetFailoverStatusRequest { UserData = 0 }, cancellationToken: cancellationToken));

        /// <summary>
        /// Hands the active role of mesh core <paramref name="coreId"/> to the node with Raft id
        /// <paramref name="raftServerId"/>.
        /// </summary>
        public Task<IntermeshActionResponse> SwitchActive(int coreId, int raftServerId, CancellationToken cancellationToken) =>
            Call(() => _client.SwitchActiveAsync(new SwitchActiveRequest { UserData = 0, CoreId = coreId, InstanceId = raftServerId }, cancellationToken: cancellationToken));

        /// <summary>
        /// On RpcException the base handler runs, then the original exception is rethrown so
        /// callers still see the RPC failure.
        /// </summary>
        private async Task<T> Call<T>(Func<AsyncUnaryCall<T>> call)
        {
            // The lambda runs inside the try, so an RpcException from starting the call is handled
            // the same way as one from awaiting the response.
            try
            {
                return await call();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
