/*
 * Wraps the gRPC diagnostic service client on the channel held by the base class. Each unary
 * method builds a request with UserData 0, calls the service and converts the reply to plain
 * collections or bytes. An RpcException is passed to HandleRpcException and then rethrown. Only
 * ResetStreamStatistics uses the asynchronous call with a deadline; the other unary methods make
 * blocking calls. The streaming methods hand the live call object to the caller, who reads it and
 * disposes of it.
 */
using Grpc.Net.Client;
using ValbeLia.Protos;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StreamKind = ValbeLia.Protos.StreamKind;

namespace ValbeLia.Services
{
    public class DiagnosticToolsService : BaseGrpcService
    {
        private readonly DiagnosticService.DiagnosticServiceClient _client;

        public DiagnosticToolsService(GrpcChannel channel) : base(channel)
        {
            _client = new DiagnosticService.DiagnosticServiceClient(_channel);
        }

        public async Task<ResetStreamStatisticsResponse> ResetStreamStatistics(StreamKind kind, uint sessionId)
        {
            var request = new ResetStreamStatisticsRequest { UserData = 0 };

            // The request carries exactly one target, so only the statistics for this stream kind
            // and session are reset.
            var targets = new StreamStatisticsTarget { Kind = kind, SessionId = sessionId };
            request.Targets.Add(targets);

            try
            {
                // gRPC takes the deadline as an absolute UTC time. If the server has not replied
                // within 10 seconds, the call fails with an RpcException and goes through the
                // catch below.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                var response = await _client.ResetStreamStatisticsAsync(request, null, deadline);
                return response;
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                // A bare throw rethrows the exception with its original stack trace after the base
                // handler has seen it.
                throw;
            }
        }

        public async Task<List<MediaClock>> GetCurrentMediaClocks()
        {
            var request = new GetCurrentMediaClocksRequest { UserData = 0 };

            try
            {
                // The synchronous call finishes before Task.FromResult wraps it, so the await
                // completes at once and the thread is held for the whole call.
                var response = await Task.FromResult(_client.GetCurrentMediaClocks(request));

                return response.MediaClocks.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<byte[]> GetAudioChannelBuffer(AudioChannel audioChannel)
        {
            var request = new GetAudioChannelBufferRequest { UserData = 0, AudioChannel = audioChannel };

            try
            {
                var response = await Task.FromResult(_client.GetAudioChannelBuffer(request));

                // Copies the protobuf ByteString into a new array that the caller owns.
                return response.AudioBuffer.ToByteArray();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public async Task<List<AudioChannelParameters>> GetAudioChannels()
        {
            var request = new GetAudioChannelsRequest { UserData = 0 };

            try
            {
                var response = await Task.FromResult(_client.GetAudioChannels(request));

                return response.AudioChannelParams.ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public Grpc.Core.AsyncServerStreamingCall<StreamAudioDbLevelsResponse> StreamAudioDbLevels()
        {
            try
            {
                // Only failures while starting the call reach this catch. Errors that come while
                // reading the response stream reach the caller directly.
                return _client.StreamAudioDbLevels(new Empty());
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }

        public Grpc.Core.AsyncServerStreamingCall<StreamLogsResponse> StreamLogs(StreamLogsRequest request)
        {
            try
            {
                return _client.StreamLogs(request);
            }
            catch (Grpc.Core.RpcException ex)
            {
                HandleRpcException(ex);
                throw;
            }
        }
    }
}
