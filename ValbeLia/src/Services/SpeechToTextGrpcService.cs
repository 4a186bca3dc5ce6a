/*
 * Wraps the generated speech-to-text gRPC client for the rest of the program. Each unary call goes
 * through Call, which gives it a deadline of 15 or 30 seconds from the moment it starts, passes
 * any RpcException to the base class's HandleRpcException and then rethrows it. The two
 * server-streaming methods hand back the raw call with no deadline and no such handling, so the
 * caller owns its disposal and error handling. UploadSpeechModel is a client-streaming call: one
 * metadata message first, then each file's bytes in chunks, and finally the service's single
 * response.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services {
    /// <summary>
    /// gRPC client wrapper for the speech-to-text module (SpeechToTextService).
    /// </summary>
    public class SpeechToTextGrpcService : BaseGrpcService {
        /// <summary>
        /// 262,144 bytes is the size of the one read buffer, so each data message carries at most
        /// this many bytes of a file.
        /// </summary>
        private const int ChunkSize = 256 * 1024;
        private readonly SpeechToTextService.SpeechToTextServiceClient _client;

        /// <summary>
        /// The channel is handed to the base class, and the client is built on the base class's
        /// _channel field.
        /// </summary>
        public SpeechToTextGrpcService ( GrpcChannel channel ) : base ( channel ) {
            _client = new SpeechToTextService.SpeechToTextServiceClient ( _channel );
        }

        /// <summary>
        /// Deadline(15) is evaluated inside the lambda, so the 15 seconds are counted from when
        /// Call runs it, not from when the method was entered.
        /// </summary>
        public Task<GetTranscribersResponse> GetTranscribers ( CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.GetTranscribersAsync (
                new Google.Protobuf.WellKnownTypes.Empty ( ),
                deadline: Deadline ( 15 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        /// <summary>
        /// The collection initializer adds every id to the repeated SessionIds field, so an empty
        /// sequence sends a request with no ids.
        /// </summary>
        public Task<StartTranscribersResponse> StartTranscribers ( IEnumerable<uint> sessionIds, CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.StartTranscribersAsync (
                new StartTranscribersRequest { SessionIds = { sessionIds } },
                deadline: Deadline ( 30 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        public Task<StopTranscribersResponse> StopTranscribers ( IEnumerable<uint> sessionIds, CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.StopTranscribersAsync (
                new StopTranscribersRequest { SessionIds = { sessionIds } },
                deadline: Deadline ( 30 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        public Task<GetModelCatalogResponse> GetModelCatalog ( CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.GetModelCatalogAsync (
                new Google.Protobuf.WellKnownTypes.Empty ( ),
                deadline: Deadline ( 15 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        public Task<GetSpeechModelsResponse> GetSpeechModels ( CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.GetSpeechModelsAsync (
                new Google.Protobuf.WellKnownTypes.Empty ( ),
                deadline: Deadline ( 15 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        /// <summary>Gets a download progress stream.</summary>
        public AsyncServerStreamingCall<SpeechModelTransferProgress> DownloadSpeechModel ( DownloadSpeechModelRequest request, CancellationToken cancellationToken ) =>
            _client.DownloadSpeechModel ( request, cancellationToken: cancellationToken );

        /// <summary>
        /// The transferId to pass is presumably the one identifying a transfer started by
        /// DownloadSpeechModel.
        /// </summary>
        public Task<CancelSpeechModelTransferResponse> CancelSpeechModelTransfer ( string transferId, CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.CancelSpeechModelTransferAsync (
                new CancelSpeechModelTransferRequest { TransferId = transferId },
                deadline: Deadline ( 15 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        /// <summary>
        /// The method name is plural while the RPC name is singular; all ids go into the repeated
        /// ModelId field of one request.
        /// </summary>
        public Task<DeleteSpeechModelResponse> DeleteSpeechModels ( IEnumerable<string> modelIds, CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.DeleteSpeechModelAsync (
                new DeleteSpeechModelRequest { ModelId = { modelIds } },
                deadline: Deadline ( 30 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        // ----- Settings -----------------------------------------------------

        public Task<SpeechToTextSettings> GetSettings ( CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.GetSpeechToTextSettingsAsync (
                new Google.Protobuf.WellKnownTypes.Empty ( ),
                deadline: Deadline ( 15 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        /// <summary>
        /// The settings object is sent unchanged as the request message.
        /// </summary>
        public Task<SetSpeechToTextSettingsResponse> SetSettings ( SpeechToTextSettings settings, CancellationToken cancellationToken = default ) => Call (
            ( ) => _client.SetSpeechToTextSettingsAsync (
                settings,
                deadline: Deadline ( 15 ),
                cancellationToken: cancellationToken ).ResponseAsync );

        // ----- Streams -------------------------------------------------------

        /// <summary>Gets a transcript event stream.</summary>
        public AsyncServerStreamingCall<TranscriptEvent> StreamTranscripts ( StreamTranscriptsRequest request, CancellationToken cancellationToken ) =>
            _client.StreamTranscripts ( request, cancellationToken: cancellationToken );

        /// <summary>
        /// Uploads a speech model. The first message carries the metadata, the following ones the contents of
        /// <paramref name="files"/> in chunks.
        /// </summary>
        public async Task<UploadSpeechModelResponse> UploadSpeechModel ( CustomSpeechModel model, IReadOnlyList<SpeechModelUploadFile> files, bool overwrite, CancellationToken cancellationToken ) {
            // This outer try covers the whole upload, so an RpcException from opening the call or
            // from awaiting its response goes to HandleRpcException and is rethrown.
            try {
                // Disposing the call on exit releases it, including when an exception leaves the
                // method early.
                using var call = _client.UploadSpeechModel ( cancellationToken: cancellationToken );

                // Metadata chunk
                try {
                    // The first message carries only the model metadata and the overwrite flag,
                    // with no file name or data.
                    await call.RequestStream.WriteAsync (
                        new UploadSpeechModelRequest { Model = model, Overwrite = overwrite },
                        cancellationToken );

                    // One buffer is reused for all files; ByteString.CopyFrom copies the bytes, so
                    // overwriting the buffer does not change chunks already built.
                    var buffer = new byte [ ChunkSize ];
                    foreach ( var file in files ) {
                        await using var stream = file.Open ( );
                        // first guarantees at least one message per file, even one with no bytes.
                        bool first = true;
                        while ( true ) {
                            // For a 614,400-byte file, the reads return 262,144, 262,144 and
                            // 90,112 bytes, giving three chunks; the next read returns 0 with
                            // first false, so the loop stops without sending a fourth.
                            int read = await stream.ReadAsync ( buffer, cancellationToken );
                            if ( read == 0 && !first )
                                break;
                            // Every data chunk repeats the file's name, so chunks are tied to
                            // their file by name.
                            var chunk = new UploadSpeechModelRequest { FileName = file.Name, Data = ByteString.CopyFrom ( buffer, 0, read ) };
                            await call.RequestStream.WriteAsync ( chunk, cancellationToken );
                            first = false;
                            // Only an empty file gets here with read equal to 0: its single empty
                            // chunk has just been sent.
                            if ( read == 0 )
                                break; // an empty file is still sent as one empty chunk
                        }
                    }

                    // Completing the request stream signals that no more messages follow, which
                    // the service needs before it can send its response.
                    await call.RequestStream.CompleteAsync ( );
                }
                catch ( Exception ex ) when ( ex is RpcException or InvalidOperationException && !cancellationToken.IsCancellationRequested ) {
                    // The service may have ended the call early; its response or status is read below.
                }

                // If a write failed without cancellation, the exception was swallowed and this
                // await yields the service's response or throws an RpcException carrying its
                // status.
                var response = await call.ResponseAsync;
                return response;
            }
            catch ( RpcException ex ) {
                HandleRpcException ( ex );
                throw;
            }
        }

        /// <summary>
        /// Deadlines are built from UtcNow, since gRPC takes them as UTC; Deadline(30) is the
        /// current UTC time plus 30 seconds.
        /// </summary>
        static DateTime Deadline ( int seconds ) => DateTime.UtcNow.AddSeconds ( seconds );

        /// <summary>
        /// The call is passed as a delegate so that it starts inside the try block and its failures
        /// are caught here.
        /// </summary>
        async Task<T> Call<T> ( Func<Task<T>> call ) {
            try {
                return await call ( );
            }
            catch ( RpcException ex ) {
                HandleRpcException ( ex );
                throw;
            }
        }
    }
}
