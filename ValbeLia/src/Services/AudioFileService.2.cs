/*
 * Wraps the generated gRPC audio-file client so callers pass plain lists and get back plain lists
 * or whole reply messages. Each method builds its request, calls the client created once over the
 * channel, and on RpcException hands the error to HandleRpcException before rethrowing it
 * unchanged. Most methods call the blocking client stub and wrap the finished reply in
 * Task.FromResult, so they complete on the caller's thread. Only the library listing and file
 * deletion use the async stubs, with a 30-second deadline and a cancellation token. Upload streams
 * a file to the server in fixed-size chunks over a client-streaming call.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public class AudioFileService : BaseGrpcService
{
    private readonly Protos.AudioFileService.AudioFileServiceClient _client;

    public AudioFileService(GrpcChannel channel) : base(channel)
    {
        // _channel comes from the base class. The client is built in the constructor body because
        // it reads that field.
        _client = new Protos.AudioFileService.AudioFileServiceClient(_channel);
    }

    /// <summary>
    /// Returns the reply's Status entries copied into a new list. userData travels unchanged in the
    /// request.
    /// </summary>
    public async Task<List<AudioActionStatus>> AddAudioFiles(List<AudioFile> files, int userData)
    {
        // The collection initializer on Files adds every element of the list to the repeated
        // field, so an empty list sends a request with no files.
        var request = new AddAudioFilesRequest
        {
            UserData = userData,
            Files = { files }
        };

        try
        {
            // Task.FromResult receives an already finished reply. The blocking stub call holds the
            // calling thread until the server answers, and the await never yields.
            var response = await Task.FromResult(_client.AddAudioFiles(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            // The bare throw keeps the original exception and stack trace, so callers still see
            // the RpcException after HandleRpcException has run, unless that method throws first.
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AudioActionStatus>> RemoveAudioFiles(List<uint> sessionIds, int userData)
    {
        var request = new RemoveAudioFilesRequest
        {
            UserData = userData,
            SessionIds = { sessionIds }
        };

        try
        {
            var response = await Task.FromResult(_client.RemoveAudioFiles(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// The list is passed straight into the Levels field of AdjustLevelOfAudioChannelsRequest and
    /// sent to the AdjustLevelOfAudioChannels call.
    /// </summary>
    public async Task<List<AudioActionStatus>> AdjustLevelOfAudioFiles(List<AdjustLevelOfAudioFiles> levels, int userData)
    {
        var request = new AdjustLevelOfAudioChannelsRequest
        {
            UserData = userData,
            Levels = { levels }
        };

        try
        {
            var response = await Task.FromResult(_client.AdjustLevelOfAudioChannels(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Sends the file as a client stream. The first message carries the file name, total size and
    /// overwrite flag along with the first chunk, and later messages carry data only. The server's
    /// single reply is returned once the request side is closed.
    /// </summary>
    public async Task<UploadAudioFileResponse> UploadAudioFile(Stream content, string fileName, long totalSize, bool overwrite, CancellationToken cancellationToken)
    {
        try
        {
            // The using declaration disposes the call when the method exits, including after an
            // exception. The token cancels the call and also each read and write.
            using var call = _client.UploadAudioFile(cancellationToken: cancellationToken);
            // Each message holds at most 256 KiB. For example, a 600 KiB stream goes out as chunks
            // of 256, 256 and 88 KiB.
            const int chunkSize = 256 * 1024;
            var buffer = new byte[chunkSize];
            var first = true;
            int read;
            // ReadAsync runs before first is checked, so every pass reads. The || first term lets
            // an empty stream still send one message, so the server gets the name and size. In the
            // 600 KiB example, the fourth read returns 0 with first already false, and the loop
            // ends there.
            while ((read = await content.ReadAsync(buffer, cancellationToken)) > 0 || first)
            {
                // CopyFrom copies the bytes. The copy is needed because the next read overwrites
                // the same buffer.
                var request = new UploadAudioFileRequest
                {
                    Data = ByteString.CopyFrom(buffer, 0, read)
                };
                // Metadata goes only on the first message. Later messages leave these fields at
                // their defaults.
                if (first)
                {
                    request.FileName = fileName;
                    request.TotalSize = totalSize;
                    request.Overwrite = overwrite;
                }

                // A write that fails because the call has already ended stops the sending without
                // throwing here. Control falls through to CompleteAsync and ResponseAsync, which
                // report how the call ended.
                try
                {
                    await call.RequestStream.WriteAsync(request, cancellationToken);
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                catch (RpcException)
                {
                    break;
                }
                first = false;

                // Read is zero here only for an empty stream, after its single metadata message.
                // This ends the loop without another read.
                if (read == 0) break;
            }

            try
            {
                // Closing the request side tells the server that no more chunks follow. It comes
                // before the reply is awaited.
                await call.RequestStream.CompleteAsync();
            }
            catch (InvalidOperationException)
            {
                // stream already completed/aborted
            }
            catch (RpcException)
            {
                // RPC already terminated
            }

            // A failed call surfaces here as an RpcException, which the outer catch passes to
            // HandleRpcException.
            return await call.ResponseAsync;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<GetAudioLibraryResponse> GetAudioLibrary(CancellationToken cancellationToken)
    {
        try
        {
            // Uses the async stub with a deadline 30 seconds from now in UTC. The call ends in an
            // RpcException if the server does not answer in time or the token is cancelled.
            var response = await _client.GetAudioLibraryAsync(new Empty(), deadline: DateTime.UtcNow.AddSeconds(30),
                cancellationToken: cancellationToken);
            return response;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<DeleteAudioLibraryFileResponse> DeleteAudioLibraryFile(string fileName, CancellationToken cancellationToken)
    {
        try
        {
            // Uses the same 30-second deadline and cancellation as the library listing. The whole
            // reply message is returned rather than a list.
            var response = await _client.DeleteAudioLibraryFileAsync(new DeleteAudioLibraryFileRequest { FileName = fileName }, deadline: DateTime.UtcNow.AddSeconds(30), cancellationToken: cancellationToken);
            return response;
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Takes no input and returns the reply's Files copied into a new list.
    /// </summary>
    public async Task<List<AudioFile>> GetAudioFiles()
    {
        try
        {
            var response = await Task.FromResult(_client.GetAudioFiles(new Empty()));
            return response.Files.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    public async Task<List<AudioActionStatus>> PlayAudioFile(List<int> sessionIds, int userData)
    {
        // Session ids arrive as int, but the field holds uint. In an unchecked context the cast
        // turns -1 into 4294967295.
        var request = new PlayAudioFileRequest
        {
            UserData = userData,
            SessionId = { sessionIds.Select(id => (uint)id) }
        };

        try
        {
            var response = await Task.FromResult(_client.PlayAudioFile(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Uses the same int-to-uint conversion and blocking call as PlayAudioFile, against the pause
    /// RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> PauseAudioFile(List<int> sessionIds, int userData)
    {
        var request = new PauseAudioFileRequest
        {
            UserData = userData,
            SessionId = { sessionIds.Select(id => (uint)id) }
        };

        try
        {
            var response = await Task.FromResult(_client.PauseAudioFile(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Uses the same conversion and blocking call as PlayAudioFile, against the resume RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> ResumeAudioFile(List<int> sessionIds, int userData)
    {
        var request = new ResumeAudioFileRequest()
        {
            UserData = userData,
            SessionId = { sessionIds.Select(id => (uint)id) }
        };

        try
        {
            var response = await Task.FromResult(_client.ResumeAudioFile(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Uses the same conversion and blocking call as PlayAudioFile, against the stop RPC.
    /// </summary>
    public async Task<List<AudioActionStatus>> StopAudioFile(List<int> sessionIds, int userData)
    {
        var request = new StopAudioFileRequest()
        {
            UserData = userData,
            SessionId = { sessionIds.Select(id => (uint)id) }
        };

        try
        {
            var response = await Task.FromResult(_client.StopAudioFile(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Each SeekPosition is passed through as is. The reply yields action statuses, not positions.
    /// </summary>
    public async Task<List<AudioActionStatus>> SeekAudioFile(List<SeekPosition> positions, int userData)
    {
        var request = new SeekAudioFileRequest()
        {
            UserData = userData,
            Positions = { positions }
        };

        try
        {
            var response = await Task.FromResult(_client.SeekAudioFile(request));
            return response.Status.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }

    /// <summary>
    /// Unlike the playback methods, this takes uint ids directly. It returns the reply's Positions
    /// entries instead of statuses.
    /// </summary>
    public async Task<List<AudioFilePosition>> GetAudioFilePosition(List<uint> sessionIds, int userData)
    {
        var request = new GetAudioFilePositionRequest()
        {
            UserData = userData,
            SessionIds = { sessionIds }
        };

        try
        {
            var response = await Task.FromResult(_client.GetAudioFilePosition(request));
            return response.Positions.ToList();
        }
        catch (RpcException ex)
        {
            HandleRpcException(ex);
            throw;
        }
    }
}
