/*
 * Thin asynchronous wrappers over the recording service's gRPC client, built once on the channel
 * that is also passed to the base class. The unary calls each set a deadline from the current UTC
 * time: 30 seconds for most calls and 60 seconds for the file listing. The file download streams
 * chunks with no deadline, bounded only by the caller's token. Control sends one batch of session
 * ids to either the start call or the stop call.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf.WellKnownTypes;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Browsing, downloading and deleting the recordings a service has written,
/// and starting and stopping the sessions that write them.
/// </summary>
public class VideoRecordingGrpcService : BaseGrpcService
{
    private readonly VideoRecordingService.VideoRecordingServiceClient _client;

    public VideoRecordingGrpcService(GrpcChannel channel) : base(channel)
    {
        // The client shares the channel with the base class and is never replaced.
        _client = new VideoRecordingService.VideoRecordingServiceClient(channel);
    }

    public async Task<List<VideoRecording>> GetVideoRecordings(CancellationToken cancellationToken)
    {
        var response = await _client.GetVideoRecordingsAsync(
            new Empty(),
            cancellationToken: cancellationToken,
            deadline: DateTime.UtcNow.AddSeconds(30));

        // The repeated field is copied into a new List, so the caller gets a plain list it can
        // change.
        return [.. response.Recordings];
    }

    public async Task<VideoRecordingActionResponse> Control(
        string action, IEnumerable<uint> sessionIds, CancellationToken cancellationToken)
    {
        // The ids are added in enumeration order. An empty sequence still sends a request.
        var request = new VideoRecordingIdsRequest { SessionIds = { sessionIds } };
        var deadline = DateTime.UtcNow.AddSeconds(30);

        // Only the exact lowercase strings "start" and "stop" are accepted. Anything else throws
        // before any request is sent.
        return action switch
        {
            "start" => await _client.StartVideoRecordingsAsync(request, cancellationToken: cancellationToken, deadline: deadline),
            "stop" => await _client.StopVideoRecordingsAsync(request, cancellationToken: cancellationToken, deadline: deadline),
            _ => throw new ArgumentOutOfRangeException(nameof(action), action, "Use start or stop."),
        };
    }

    public async Task<GetRecordedVideoFilesResponse> GetRecordedVideoFiles(CancellationToken cancellationToken)
    {
        return await _client.GetRecordedVideoFilesAsync(
            new Empty(),
            cancellationToken: cancellationToken,
            deadline: DateTime.UtcNow.AddSeconds(60));
    }

    public AsyncServerStreamingCall<RecordedVideoFileChunk> DownloadRecordedVideoFile(
        string fileName, CancellationToken cancellationToken)
    {
        // Returns the live call and does not await it. The caller reads the response stream and
        // must dispose the call, and cancelling the token is the only way to stop it early.
        return _client.DownloadRecordedVideoFile(
            new RecordedVideoFileRequest { FileName = fileName },
            cancellationToken: cancellationToken);
    }

    public async Task<DeleteRecordedVideoFileResponse> DeleteRecordedVideoFile(
        string fileName, CancellationToken cancellationToken)
    {
        return await _client.DeleteRecordedVideoFileAsync(
            new RecordedVideoFileRequest { FileName = fileName },
            cancellationToken: cancellationToken,
            deadline: DateTime.UtcNow.AddSeconds(30));
    }
}
