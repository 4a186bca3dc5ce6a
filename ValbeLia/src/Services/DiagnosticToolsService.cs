/*
 * Wraps the generated DiagnosticService client to reset stream statistics, read media clocks,
 * audio channel buffers and channel parameters, and open two server streams for dB levels and
 * logs. Each unary call sends UserData 0. On an RpcException it hands the exception to
 * HandleRpcException and then rethrows, so callers still see the original exception. Only
 * ResetStreamStatistics awaits a real asynchronous call with a deadline. The other unary calls use
 * the blocking client methods.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class DiagnosticToolsService : BaseGrpcService
{
    private readonly DiagnosticService.DiagnosticServiceClient _client;

    public DiagnosticToolsService(GrpcChannel channel) : base(channel)
    {
        _client = new DiagnosticService.DiagnosticServiceClient(_channel);
    }

    /// <summary>
    /// The request takes a list of targets, but only one kind and session pair is added.
    /// </summary>
    public async Task<ResetStreamStatisticsResponse> ResetStreamStatistics(StreamKind kind, uint sessionId)
    {
        ResetStreamStatisticsRequest request = new()
        {
            UserData = 0
        };

        request.Targets.Add(new StreamStatisticsTarget()
        {
            Kind = kind,
            SessionId = sessionId
        });

        try
        {
            ResetStreamStatisticsResponse response = await _client.ResetStreamStatisticsAsync(
                request,
                deadline: DateTime.UtcNow.AddSeconds(10));

            return response;
        }
        catch (RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw;
        }
    }


    public async Task<List<MediaClock>> GetCurrentMediaClocks()
    {
        GetCurrentMediaClocksRequest request = new()
        {
            UserData = 0
        };

        try
        {
            // The synchronous call blocks until the core replies, with no deadline.
            // Task.FromResult only wraps the finished response.
            GetCurrentMediaClocksResponse response = await Task.FromResult(_client.GetCurrentMediaClocks(request));
            return response.MediaClocks.ToList();
        }
        catch (RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw;
        }
    }

    public async Task<byte[]> GetAudioChannelBuffer(AudioChannel audioChannel)
    {
        GetAudioChannelBufferRequest request = new()
        {
            UserData = 0,
            AudioChannel = audioChannel
        };

        try
        {
            GetAudioChannelBufferResponse response = await Task.FromResult(_client.GetAudioChannelBuffer(request));
            // ToByteArray copies the buffer into a new array owned by the caller.
            return response.AudioBuffer.ToByteArray();
        }
        catch (RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw;
        }
    }

    public async Task<List<AudioChannelParameters>> GetAudioChannels()
    {
        GetAudioChannelsRequest request = new()
        {
            UserData = 0
        };

        try
        {
            GetAudioChannelsResponse response = await Task.FromResult(_client.GetAudioChannels(request));
            return response.AudioChannelParams.ToList();
        }
        catch (RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw;
        }
    }

    /// <summary>
    /// Returns the open call without reading it, so the caller consumes the stream and disposes the
    /// call. Errors raised while reading reach the caller directly.
    /// </summary>
    public AsyncServerStreamingCall<StreamAudioDbLevelsResponse> StreamAudioDbLevels()
    {
        try
        {
            return _client.StreamAudioDbLevels(new Google.Protobuf.WellKnownTypes.Empty());
        }
        catch (RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw;
        }
    }

    public AsyncServerStreamingCall<StreamLogsResponse> StreamLogs(StreamLogsRequest request)
    {
        try
        {
            return _client.StreamLogs(request);
        }
        catch (RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw;
        }
    }
}
