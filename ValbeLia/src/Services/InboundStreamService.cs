using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf.WellKnownTypes;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    /// <summary>
    /// Wraps the inbound stream gRPC client; the fully qualified client name is needed because
    /// this class shares its name with the generated service.
    /// </summary>
    public class InboundStreamService : BaseGrpcService
    {
        private readonly ValbeLia.Protos.InboundStreamService.InboundStreamServiceClient _client;

        public InboundStreamService(GrpcChannel channel) : base(channel)
        {
            _client = new ValbeLia.Protos.InboundStreamService.InboundStreamServiceClient(_channel);
        }

        public async Task<List<AudioActionStatus>> AddInboundAudioStreams(List<InboundAudioStream> inboundStreams)
        {
            // Every request here sends UserData 0.
            var request = new AddInboundAudioStreamsRequest
            {
                UserData = 0,
                InboundStreams = { inboundStreams }
            };

            try
            {
                var response = await Task.FromResult(_client.AddInboundAudioStreams(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                // The base handler runs first, then the bare throw rethrows the same RpcException
                // with its stack trace.
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inbound streams are named by the remote address they receive from.
        /// </summary>
        public async Task<List<AudioActionStatus>> RemoveInboundAudioStream(List<RemoteAddress> remoteAddresses)
        {
            var request = new RemoveInboundAudioStreamsRequest
            {
                UserData = 0,
                RemoteAddresses = { remoteAddresses }
            };

            try
            {
                var response = await Task.FromResult(_client.RemoveInboundAudioStream(request));
                return response.Status.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<InboundAudioStream>> GetInboundAudioStreams()
        {
            try
            {
                var response = await Task.FromResult(_client.GetInboundAudioStreams(new Empty()));
                // ToList copies the repeated field into a new list the caller may change.
                return response.InboundStreams.ToList();
            }
            catch (RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        /// <summary>
        /// The caller owns the returned call and must dispose it.
        /// </summary>
        public AsyncServerStreamingCall<GetInboundAudioStreamsActivityResponse> GetInboundAudioStreamsActivity()
        {
            var request = new GetInboundAudioStreamActivityRequest
            {
                UserData = 0
            };

            // The call starts here, outside any try, so RPC errors reach the caller while it reads
            // the response stream and never pass through HandleRpcException.
            return _client.GetInboundAudioStreamsActivity(request);
        }
    }
}
