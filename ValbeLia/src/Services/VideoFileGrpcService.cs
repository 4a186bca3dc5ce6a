/*
 * Client for the video file gRPC service. It uploads a file as a client stream of chunks, lists
 * and deletes library files, and sends play, pause, stop, seek and repeat commands to sessions. An
 * upload writes chunks, completes the stream, then awaits the single response. The other calls are
 * unary, each with the base Deadline or a fixed 15- or 60-second deadline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class VideoFileGrpcService : BaseGrpcService
{
    private readonly VideoFileService.VideoFileServiceClient _client;

    public VideoFileGrpcService(GrpcChannel channel) : base(channel)
    {
        _client = new VideoFileService.VideoFileServiceClient(channel);
    }

    /// <summary>
    /// Streams one video file to the service's library.
    /// </summary>
    public async Task<UploadVideoFileResponse> UploadVideoFile(Stream content, string fileName, long totalSize,
        bool overwrite, CancellationToken cancellationToken)
    {
        using var call = _client.UploadVideoFile(cancellationToken: cancellationToken);
        // Each message carries at most 1 MiB of file data.
        var buffer = new byte[1024 * 1024];
        bool first = true;
        int read;
        // The "|| first" term makes at least one message go out even for an empty stream, so the
        // file name, size and overwrite flag always reach the service.
        while ((read = await content.ReadAsync(buffer, cancellationToken)) > 0 || first)
        {
            var request = new UploadVideoFileRequest { Data = ByteString.CopyFrom(buffer, 0, read) };
            // Only the first message carries the metadata. Later ones carry data only.
            if (first)
            {
                request.FileName = fileName;
                request.TotalSize = totalSize;
                request.Overwrite = overwrite;
            }
            // A failed write ends the loop instead of throwing. The call's outcome is then read
            // from ResponseAsync below.
            try
            {
                await call.RequestStream.WriteAsync(request, cancellationToken);
            }
            catch (System.InvalidOperationException) { break; }
            catch (RpcException) { break; }
            first = false;
            // This ends the loop after the empty first message of an empty stream. For any other
            // stream, the loop condition stops at end of stream.
            if (read == 0) break;
        }
        // Completing can fail too once the call has ended, and those failures are ignored for the
        // same reason.
        try
        {
            await call.RequestStream.CompleteAsync();
        }
        catch (System.InvalidOperationException) { }
        catch (RpcException) { }
        // Yields the service's response. If the call failed, it throws an RpcException carrying
        // the call's status.
        return await call.ResponseAsync;
    }

    /// <summary>The video library listing.</summary>
    public async Task<GetVideoLibraryResponse> GetVideoLibrary(CancellationToken cancellationToken)
    {
        // A 60-second deadline is used here instead of the base Deadline.
        return await _client.GetVideoLibraryAsync(new Empty(),
            deadline: DateTime.UtcNow.AddSeconds(60), cancellationToken: cancellationToken);
    }

    /// <summary>Deletes one library file.</summary>
    public async Task<DeleteVideoLibraryFileResponse> DeleteVideoLibraryFile(string fileName, CancellationToken cancellationToken)
    {
        return await _client.DeleteVideoLibraryFileAsync(new DeleteVideoLibraryFileRequest { FileName = fileName },
            deadline: Deadline, cancellationToken: cancellationToken);
    }

    public async Task<List<VideoFile>> GetVideoFiles(CancellationToken cancellationToken)
    {
        GetVideoFilesResponse response = await _client.GetVideoFilesAsync(new Empty(), deadline: Deadline, cancellationToken: cancellationToken);
        return [.. response.Files];
    }

    public async Task<VideoFileActionResponse> Seek(uint sessionId, long positionMs, CancellationToken cancellationToken)
    {
        // The batch request is sent with a single entry for the given session.
        return await _client.SeekVideoFilesAsync(new SeekVideoFilesRequest
        {
            Positions = { new VideoFileSeek { SessionId = sessionId, PositionMs = positionMs } }
        }, deadline: DateTime.UtcNow.AddSeconds(15), cancellationToken: cancellationToken);
    }

    /// <summary>Sets whether the file of one session repeats.</summary>
    public async Task<VideoFileActionResponse> SetRepeat(uint sessionId, bool repeat, CancellationToken cancellationToken)
    {
        return await _client.SetVideoFileRepeatAsync(new SetVideoFileRepeatRequest
        {
            Files = { new VideoFileRepeat { SessionId = sessionId, Repeat = repeat } }
        }, deadline: DateTime.UtcNow.AddSeconds(15), cancellationToken: cancellationToken);
    }

    /// <summary>Applies one of play, pause or stop to every listed session.</summary>
    public async Task<VideoFileActionResponse> Control(string action, IEnumerable<uint> sessionIds, CancellationToken cancellationToken)
    {
        var request = new VideoFileIdsRequest { SessionIds = { sessionIds } };
        var deadline = DateTime.UtcNow.AddSeconds(15);
        // The action string is matched case-sensitively. Anything else, such as "Play" or
        // "resume", throws before any call is made.
        return action switch
        {
            "play" => await _client.PlayVideoFilesAsync(request, deadline: deadline, cancellationToken: cancellationToken),
            "pause" => await _client.PauseVideoFilesAsync(request, deadline: deadline, cancellationToken: cancellationToken),
            "stop" => await _client.StopVideoFilesAsync(request, deadline: deadline, cancellationToken: cancellationToken),
            _ => throw new ArgumentOutOfRangeException(nameof(action), action, "Use play, pause or stop."),
        };
    }
}
