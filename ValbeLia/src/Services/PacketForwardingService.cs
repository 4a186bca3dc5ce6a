/*
 * Wraps the packet forwarding gRPC client to add, remove and list packet forwarding streams.
 * Unlike OutboundStreamService and OutputDeviceAudioService, it awaits the generated Async client
 * methods, so the calling thread is not held while the server replies. The add and remove calls
 * also take UserData from the caller instead of fixing it at 0. Errors follow the same path: an
 * RpcException goes to HandleRpcException and is rethrown unchanged.
 */
using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using Grpc.Net.Client;
using Serilog;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    public class PacketForwardingService : BaseGrpcService
    {
        private readonly ValbeLia.Protos.PacketForwardingService.PacketForwardingServiceClient _client;

        public PacketForwardingService(GrpcChannel channel) : base(channel)
        {
            _client = new ValbeLia.Protos.PacketForwardingService.PacketForwardingServiceClient(_channel);
        }

        /// <summary>
        /// userData is copied into the request unchanged, so whatever value the caller passes goes
        /// to the server with the streams.
        /// </summary>
        public async Task<List<AudioActionStatus>> AddPacketForwardingStreams(List<PacketForwardingStream> streams,
            int userData)
        {
            var request = new AddPacketForwardingStreamsRequest
            {
                UserData = userData
            };
            // AddRange copies each stream into the repeated field after the object initializer has
            // run. An empty list sends none, and a null list throws before any call is made.
            request.PacketForwardingStreams.AddRange(streams);
            try
            {
                // The awaited Async call yields while the reply is pending, unlike the
                // Task.FromResult pattern used elsewhere.
                var response = await _client.AddPacketForwardingStreamsAsync(request);
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> RemovePacketForwardingStreams(List<uint> sessionIds,
            int userData)
        {
            var request = new RemovePacketForwardingStreamsRequest
            {
                UserData = userData
            };
            // Every session id is appended to the request; an empty list still sends a request and
            // returns the reply's statuses.
            request.SessionIds.AddRange(sessionIds);
            try
            {
                var response = await _client.RemovePacketForwardingStreamAsync(request);
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns a copy of the reply's stream list, which is empty rather than null when the
        /// server reports no streams.
        /// </summary>
        public async Task<List<PacketForwardingStream>> GetPacketForwardingStreams()
        {
            var request = new Google.Protobuf.WellKnownTypes.Empty();
            try
            {
                var response = await _client.GetPacketForwardingStreamsAsync(request);
                return response.PacketForwardingStreams.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
