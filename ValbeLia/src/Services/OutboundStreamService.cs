/*
 * Wraps the outbound audio gRPC client in a service that creates and removes outbound streams,
 * connects source channels to them, adjusts those channels' levels and reads stream, association
 * and activator state. Every unary method follows one pattern: it builds a request with UserData
 * fixed at 0, makes the blocking client call, and copies the reply's repeated field into a new
 * List. On an RpcException it passes the error to the base class's HandleRpcException and then
 * rethrows it. Because the blocking call finishes before Task.FromResult wraps its reply, each
 * awaited method completes on the caller's thread. The two streaming methods hand back the live
 * call without any error handling.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using Serilog;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    public class OutboundStreamService : BaseGrpcService
    {
        /// <summary>
        /// Built once from the channel held by the base class and shared by every method; it keeps
        /// no per-call state.
        /// </summary>
        private readonly OutboundAudioService.OutboundAudioServiceClient _client;

        public OutboundStreamService(GrpcChannel channel) : base(channel)
        {
            _client = new OutboundAudioService.OutboundAudioServiceClient(_channel);
        }

        /// <summary>
        /// Returns one status entry for each item in the server's reply. The collection initializer
        /// copies every element of streams into the request's repeated field, so an empty list
        /// sends an empty request and a null list throws before the server is contacted.
        /// </summary>
        public async Task<List<AudioActionStatus>> AddOutboundAudioStreams(List<OutboundAudioStream> streams)
        {
            var request = new AddOutboundAudioStreamsRequest
            {
                UserData = 0,
                Streams = {streams}
            };

            try
            {
                // The synchronous client call blocks here until the server answers.
                // Task.FromResult only wraps the finished reply, so the await continues at once
                // without yielding.
                var response = await Task.FromResult(_client.AddOutboundAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                // A bare throw keeps the original RpcException and its stack trace after
                // HandleRpcException has seen it, so callers still receive the gRPC error.
                throw;
            }
        }

        /// <summary>
        /// Each session id is copied into the request's repeated field; the returned statuses come
        /// from the reply, not from the input list.
        /// </summary>
        public async Task<List<AudioActionStatus>> RemoveOutboundAudioStreams(List<uint> sessionIds)
        {
            var request = new RemoveOutboundAudioStreamsRequest
            {
                UserData = 0,
                SessionIds = {sessionIds}
            };

            try
            {
                var response = await Task.FromResult(_client.RemoveOutboundAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> AddSourceChannelsToOutboundAudioStream(
            List<AudioStreamChannelAssociation> associations)
        {
            var request = new AddSourceChannelsToOutboundAudioStreamRequest()
            {
                UserData = 0,
                Associations = { associations }
            };

            try
            {
                var response = await Task.FromResult(_client.AddSourceChannelsToOutboundAudioStream(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> RemoveSourceChannelsFromOutboundAudioStream(
            List<AudioStreamChannelAssociation> associations)
        {
            var request = new RemoveSourceChannelsFromOutboundAudioStreamRequest()
            {
                UserData = 0,
                Associations = { associations }
            };

            try
            {
                var response = await Task.FromResult(_client.RemoveSourceChannelsFromOutboundAudioStream(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends the same association element type as the add and remove methods, placed in a
        /// request of its own type; the reply is read the same way.
        /// </summary>
        public async Task<List<AudioActionStatus>> AdjustLevelOfSourceChannelsToOutboundAudioStream(
            List<AudioStreamChannelAssociation> associations)
        {
            var request = new AdjustLevelOfSourceChannelsToOutboundAudioStreamRequest()
            {
                UserData = 0,
                Associations = { associations }
            };

            try
            {
                var response =
                    await Task.FromResult(_client.AdjustLevelOfSourceChannelsToOutboundAudioStream(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Empty is the protobuf well-known type for a request with no fields. The reply's stream
        /// list is copied, so callers can change the returned List without touching the response.
        /// </summary>
        public async Task<List<OutboundAudioStream>> GetOutboundAudioStreams()
        {
            var request = new Empty();

            try
            {
                var response = await Task.FromResult(_client.GetOutboundAudioStreams(request));
                return response.Streams.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the open server-streaming call. The caller reads ResponseStream and must dispose
        /// it, and RpcExceptions raised while reading never reach HandleRpcException because no try
        /// block wraps this call.
        /// </summary>
        public AsyncServerStreamingCall<GetOutboundAudioStreamsActivityResponse> GetOutboundAudioStreamsActivity(
            GetOutboundAudioStreamActivityRequest request)
        {
            return _client.GetOutboundAudioStreamsActivity(request);
        }

        /// <summary>
        /// The int is cast to uint in an unchecked context, so a negative id wraps: -1 becomes
        /// 4294967295.
        /// </summary>
        public async Task<List<AudioStreamChannelAssociation>> GetOutboundStreamChannelAssociations(int sessionId)
        {
            var request = new GetOutboundStreamChannelAssociationsRequest
            {
                UserData = 0,
                SessionId = (uint)sessionId
            };

            try
            {
                var response = await Task.FromResult(_client.GetOutboundStreamChannelAssociations(request));
                return response.OutboundChannelAssociations.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<OutboundStreamActivator>> GetOutboundStreamAudioActivators()
        {
            var request = new GetOutboundStreamAudioActivatorsRequest
            {
                UserData = 0
            };

            try
            {
                var response = await Task.FromResult(_client.GetOutboundStreamAudioActivators(request));
                return response.Activators.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reuses the request type of GetOutboundStreamAudioActivators, so the one-shot and
        /// streaming forms send the same request with UserData 0.
        /// </summary>
        public AsyncServerStreamingCall<StreamOutboundStreamAudioActivatorsResponse>
            StreamOutboundStreamAudioActivators()
        {
            var request = new GetOutboundStreamAudioActivatorsRequest
            {
                UserData = 0
            };

            return _client.StreamOutboundStreamAudioActivators(request);
        }
    }
}
