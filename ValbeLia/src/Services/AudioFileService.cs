/*
 * Wraps a generated gRPC client so the rest of the program can manage server-side audio files with
 * ordinary awaitable methods. The methods cover registering, removing and level-adjusting files,
 * uploading and deleting library files, and play, pause, resume, stop, seek, repeat and position
 * queries. Each method builds a protobuf request from its arguments, sends it over the channel
 * supplied by BaseGrpcService, and unwraps the repeated reply field into a List. Every
 * RpcException first goes to the inherited HandleRpcException and is then rethrown unchanged. Some
 * methods do this inline; the playback methods do it through the shared Call helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Net.Client;
using Google.Protobuf;
using ValbeLia.Protos;
using ValbeLia.Data;
using Google.Protobuf.WellKnownTypes;


namespace ValbeLia.Services
{
    /// <summary>
    /// Holds no state besides the client, so separate calls do not depend on each other or on the
    /// order they are made in.
    /// </summary>
    public class AudioFileService : BaseGrpcService
    {
        /// <summary>
        /// Built once from the inherited channel and reused by every method.
        /// </summary>
        private readonly Protos.AudioFileService.AudioFileServiceClient _client;

        public AudioFileService(GrpcChannel channel) : base(channel)
        {
            // Uses the base class's _channel field, so the base constructor must have stored the
            // channel before this line runs.
            _client = new Protos.AudioFileService.AudioFileServiceClient(_channel);
        }

        public async Task<List<AudioActionStatus>> AddAudioFiles(
            List<AudioFile> files, int userData)
        {
            try
            {
                var request = new AddAudioFilesRequest
                {
                    UserData = userData,
                    Files = { files }
                };

                // The blocking stub runs synchronously on the caller's thread, and Task.FromResult
                // only wraps the finished reply. The method has therefore already completed by the
                // time it returns its task.
                var response = await Task.FromResult(_client.AddAudioFiles(request));

                return response.Status.ToList();
            }
            catch (RpcException RpcError)
            {
                // Passes the error to the base class first. The bare throw then rethrows the
                // original exception with its stack trace, so callers still see the RpcException.
                HandleRpcException(RpcError);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> RemoveAudioFiles(
            List<uint> sessionIds, int userData)
        {
            try
            {
                var request = new RemoveAudioFilesRequest
                {
                    UserData = userData,
                    SessionIds = { sessionIds }
                };

                var response = await Task.FromResult(_client.RemoveAudioFiles(request));

                return response.Status.ToList();
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }

        public async Task<List<AudioActionStatus>> AdjustLevelOfAudioFiles(
            List<AdjustLevelOfAudioFiles> levels, int userData)
        {
            try
            {
                // The caller's AdjustLevelOfAudioFiles items go into an
                // AdjustLevelOfAudioChannelsRequest, and the reply is sent through the
                // AdjustLevelOfAudioChannels RPC.
                var request = new AdjustLevelOfAudioChannelsRequest
                {
                    UserData = userData,
                    Levels = { levels }
                };

                var response = await Task.FromResult(_client.AdjustLevelOfAudioChannels(request));

                return response.Status.ToList();
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }

        /// <summary>
        /// Streams content to the server as a client-streaming call and returns the server's single
        /// reply. Only the first message carries fileName, totalSize and overwrite; later messages
        /// carry data only. The stream is read from its current position until ReadAsync returns 0.
        /// </summary>
        public async Task<UploadAudioFileResponse> UploadAudioFile(
            Stream content, string fileName, long totalSize, bool overwrite, CancellationToken cancellationToken)
        {
            try
            {
                // The using declaration disposes the call when the method exits, including on
                // exceptions.
                using var call = _client.UploadAudioFile(cancellationToken: cancellationToken);

                // Each chunk holds at most 256 KiB. For example, a 600 KiB stream yields reads of
                // 256, 256 and 88 KiB, then 0, so three messages are sent.
                var buffer = new byte[256 * 1024];
                bool first = true;

                while (true)
                {
                    // ReadAsync may return fewer bytes than the buffer holds. The chunk is sized
                    // by read, not by buffer.Length.
                    var read = await content.ReadAsync(buffer, cancellationToken);
                    // The first pass never breaks here, even for an empty stream, so the metadata
                    // message is always sent. An empty stream yields one message with empty Data
                    // that still carries the file name and size.
                    if (read <= 0 && !first)
                        break;

                    // CopyFrom copies the bytes, so reusing buffer on the next read does not
                    // change messages already written.
                    var msg = new UploadAudioFileRequest
                    {
                        Data = ByteString.CopyFrom(buffer, 0, read)
                    };

                    if (first)
                    {
                        msg.FileName = fileName;
                        msg.TotalSize = totalSize;
                        msg.Overwrite = overwrite;
                    }

                    // A failed write ends the loop without an error. The server's actual failure
                    // status is then surfaced by awaiting ResponseAsync below.
                    try
                    {
                        await call.RequestStream.WriteAsync(msg, cancellationToken);
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                    catch (RpcException)
                    {
                        break;
                    }

                    // Cleared only after a successful write, so the metadata goes with the first
                    // message that actually reaches the stream.
                    first = false;

                    // Stops after the empty first message of a zero-length stream; on later passes
                    // the check at the top of the loop handles a read of 0.
                    if (read == 0)
                        break;
                }

                // Half-closes the request stream so the server knows the upload is complete.
                // Errors are ignored here because ResponseAsync reports the call's outcome.
                try
                {
                    await call.RequestStream.CompleteAsync();
                }
                catch (InvalidOperationException)
                {
                }
                catch (RpcException)
                {
                }

                // Throws RpcException if the server ended the call with a non-OK status; the outer
                // catch handles that case.
                return await call.ResponseAsync;
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }



        public async Task<GetAudioLibraryResponse> GetAudioLibrary(CancellationToken cancellationToken)
        {
            try
            {
                // The deadline is computed when the call is made, so each request gets its own
                // 30-second limit. Passing the deadline in the past would make the call fail.
                var response = await _client.GetAudioLibraryAsync(
                    new Google.Protobuf.WellKnownTypes.Empty(),
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken);

                return response;
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }

        public async Task<DeleteAudioLibraryFileResponse> DeleteAudioLibraryFile(
            string fileName,
            CancellationToken cancellationToken)
        {
            try
            {
                var request = new DeleteAudioLibraryFileRequest
                {
                    FileName = fileName
                };

                // Uses the same fresh 30-second deadline and the caller's token as
                // GetAudioLibrary.
                var response = await _client.DeleteAudioLibraryFileAsync(
                    request,
                    deadline: DateTime.UtcNow.AddSeconds(30),
                    cancellationToken: cancellationToken);

                return response;
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }

        public async Task<List<AudioFile>> GetAudioFiles()
        {
            try
            {
                // Like AddAudioFiles, this is a blocking call wrapped in a completed task; it has
                // no deadline or cancellation token.
                var response = await Task.FromResult(_client.GetAudioFiles(new Google.Protobuf.WellKnownTypes.Empty()));

                return response.Files.ToList();
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }

        /// <summary>
        /// A property rather than a field, so each access gives a deadline 15 seconds from that
        /// moment instead of a fixed time.
        /// </summary>
        private static DateTime PlaybackDeadline => DateTime.UtcNow.AddSeconds(15);

        public async Task<List<AudioActionStatus>> PlayAudioFile(
            List<int> sessionIds,
            int userData,
            CancellationToken cancellationToken = default)
        {
            // Each int is cast to uint. In the default unchecked context a negative id wraps
            // around, so -1 becomes 4294967295.
            var payload = new PlayAudioFileRequest
            {
                UserData = userData,
                SessionId = { sessionIds.Select(id => (uint)id) }
            };

            // The request is built before Call, so only errors raised by the RPC itself go through
            // HandleRpcException.
            var result = await Call(async () =>
            {
                var response = await _client.PlayAudioFileAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Status.ToList();
            });

            return result;
        }

        public async Task<List<AudioActionStatus>> PauseAudioFile(
            List<int> sessionIds,
            int userData,
            CancellationToken cancellationToken = default)
        {
            var payload = new PauseAudioFileRequest
            {
                UserData = userData,
                SessionId = { sessionIds.Select(id => (uint)id) }
            };

            var result = await Call(async () =>
            {
                var response = await _client.PauseAudioFileAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Status.ToList();
            });

            return result;
        }

        public async Task<List<AudioActionStatus>> ResumeAudioFile(
            List<int> sessionIds,
            int userData,
            CancellationToken cancellationToken = default)
        {
            var payload = new ResumeAudioFileRequest
            {
                UserData = userData,
                SessionId = { sessionIds.Select(id => (uint)id) }
            };

            var result = await Call(async () =>
            {
                var response = await _client.ResumeAudioFileAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Status.ToList();
            });

            return result;
        }

        public async Task<List<AudioActionStatus>> StopAudioFile(
            List<int> sessionIds,
            int userData,
            CancellationToken cancellationToken = default)
        {
            var payload = new StopAudioFileRequest
            {
                UserData = userData,
                SessionId = { sessionIds.Select(id => (uint)id) }
            };

            var result = await Call(async () =>
            {
                var response = await _client.StopAudioFileAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Status.ToList();
            });

            return result;
        }

        public async Task<List<AudioActionStatus>> SeekAudioFile(
            List<SeekPosition> positions,
            int userData,
            CancellationToken cancellationToken = default)
        {
            // Takes SeekPosition messages as they are, so no conversion is done here, unlike the
            // int-to-uint mapping in play, pause, resume and stop.
            var payload = new SeekAudioFileRequest
            {
                UserData = userData,
                Positions = { positions }
            };

            var result = await Call(async () =>
            {
                var response = await _client.SeekAudioFileAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Status.ToList();
            });

            return result;
        }

        public async Task<List<AudioActionStatus>> SetAudioFileRepeat(
            List<AudioFileRepeat> files,
            int userData,
            CancellationToken cancellationToken = default)
        {
            var payload = new SetAudioFileRepeatRequest
            {
                UserData = userData,
                Files = { files }
            };

            var result = await Call(async () =>
            {
                var response = await _client.SetAudioFileRepeatAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Status.ToList();
            });

            return result;
        }

        /// <summary>
        /// Takes uint ids directly, unlike the playback commands that take int. It returns the
        /// reply's Positions rather than a status list.
        /// </summary>
        public async Task<List<AudioFilePosition>> GetAudioFilePosition(
            List<uint> sessionIds,
            int userData,
            CancellationToken cancellationToken = default)
        {
            var payload = new GetAudioFilePositionRequest
            {
                UserData = userData,
                SessionIds = { sessionIds }
            };

            var result = await Call(async () =>
            {
                var response = await _client.GetAudioFilePositionAsync(
                    payload,
                    deadline: PlaybackDeadline,
                    cancellationToken: cancellationToken);

                return response.Positions.ToList();
            });

            return result;
        }

        /// <summary>
        /// Runs the given RPC lambda and gives the playback methods the same log-then-rethrow
        /// handling as the inline try blocks above.
        /// </summary>
        private async Task<T> Call<T>(Func<Task<T>> call)
        {
            try
            {
                // Awaiting inside the try block means faults raised after the first await in the
                // lambda are caught too, not only synchronous throws.
                return await call();
            }
            catch (RpcException RpcError)
            {
                HandleRpcException(RpcError);
                throw;
            }
        }

    }
}
