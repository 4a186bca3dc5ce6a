/*
 * Wraps the generated PTP gRPC client to read status once or as a server stream, each with or
 * without a cancellation token.
 */
using Google.Protobuf.WellKnownTypes;
using ValbeLia.Protos;
using Grpc.Net.Client;

namespace ValbeLia.Services
{
    public class PtpService : BaseGrpcService
    {
        private readonly Protos.PtpService.PtpServiceClient _client;

        public PtpService(GrpcChannel channel) : base(channel)
        {
            _client = new Protos.PtpService.PtpServiceClient(_channel);
        }

        public async Task<PtpStatusResponse> GetPtpStatus()
        {
            var request = new Empty();

            try
            {
                // The synchronous stub blocks the calling thread, and Task.FromResult only wraps
                // its finished response, so this overload cannot be cancelled.
                var response = await Task.FromResult(_client.GetPtpStatus(request));
                return response;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<PtpStatusResponse> GetPtpStatus(CancellationToken cancellationToken)
        {
            var request = new Empty();

            try
            {
                // This overload uses the async stub, so the token can cancel the call while it
                // waits.
                var response = await _client.GetPtpStatusAsync(request, cancellationToken: cancellationToken);
                return response;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        // Server-streaming: the server pushes PtpStatusResponse updates.
        // Caller disposes when done.
        public Grpc.Core.AsyncServerStreamingCall<PtpStatusResponse> GetPtpStatusStream()
        {
            var request = new Empty();
            return _client.StreamPtpStatus(request);
        }

        public Grpc.Core.AsyncServerStreamingCall<PtpStatusResponse> GetPtpStatusStream(CancellationToken cancellationToken)
        {
            var request = new Empty();
            // Cancelling the token ends the stream. Neither stream overload routes RpcException
            // through HandleRpcException.
            return _client.StreamPtpStatus(request, cancellationToken: cancellationToken);
        }
    }
}
