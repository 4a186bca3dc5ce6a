// The video members of the core's client that the video controllers call (VideoLibrary,
// VideoRecordingLive, WebcamLive), written from those callers over the video service wrappers.
using Grpc.Core;
using ValbeLia.Protos;

namespace ValbeLia
{
    using ValbeLia.Services;

    public partial class AudioEngineGrpcClient
    {
        /// <summary>
        /// These stay null until a call first needs them.
        /// </summary>
        private VideoFileGrpcService? _videoFileService;
        private VideoRecordingGrpcService? _videoRecordingService;
        private VideoDeviceGrpcService? _videoDeviceService;

        // Built on first use over the client's one channel, like the wrappers the constructor makes.
        private VideoFileGrpcService VideoFiles => _videoFileService ??= new VideoFileGrpcService(_channel);
        /// <summary>
        /// Every wrapper shares the client's channel, so disposing the client ends calls made
        /// through any of them.
        /// </summary>
        private VideoRecordingGrpcService VideoRecordings => _videoRecordingService ??= new VideoRecordingGrpcService(_channel);
        private VideoDeviceGrpcService VideoDevices => _videoDeviceService ??= new VideoDeviceGrpcService(_channel);

        /// <summary>
        /// Each member below passes its arguments straight to the wrapper. A cancellation token
        /// left at default never cancels.
        /// </summary>
        public Task<GetVideoLibraryResponse> GetVideoLibrary(CancellationToken cancellationToken = default)
            => VideoFiles.GetVideoLibrary(cancellationToken);
        public Task<UploadVideoFileResponse> UploadVideoFile(Stream content, string fileName, long totalSize, bool overwrite,
            CancellationToken cancellationToken = default)
            => VideoFiles.UploadVideoFile(content, fileName, totalSize, overwrite, cancellationToken);
        public Task<DeleteVideoLibraryFileResponse> DeleteVideoLibraryFile(string fileName, CancellationToken cancellationToken = default)
            => VideoFiles.DeleteVideoLibraryFile(fileName, cancellationToken);
        /// <summary>
        /// The name differs from the wrapper's GetVideoFiles because callers use this one.
        /// </summary>
        public Task<List<VideoFile>> GetVideoFilesStatus(CancellationToken cancellationToken = default)
            => VideoFiles.GetVideoFiles(cancellationToken);
        /// <summary>
        /// The action string and session ids go through unchecked. Checking them is left to the
        /// wrapper and the core.
        /// </summary>
        public Task<VideoFileActionResponse> ControlVideoFiles(string action, IEnumerable<uint> sessionIds,
            CancellationToken cancellationToken = default)
            => VideoFiles.Control(action, sessionIds, cancellationToken);
        public Task<VideoFileActionResponse> SeekVideoFile(uint sessionId, long positionMs, CancellationToken cancellationToken = default)
            => VideoFiles.Seek(sessionId, positionMs, cancellationToken);
        public Task<VideoFileActionResponse> SetVideoFileRepeat(uint sessionId, bool repeat, CancellationToken cancellationToken = default)
            => VideoFiles.SetRepeat(sessionId, repeat, cancellationToken);

        public Task<VideoRecordingActionResponse> ControlVideoRecordings(string action, IEnumerable<uint> sessionIds,
            CancellationToken cancellationToken = default)
            => VideoRecordings.Control(action, sessionIds, cancellationToken);
        public Task<GetRecordedVideoFilesResponse> GetRecordedVideoFiles(CancellationToken cancellationToken = default)
            => VideoRecordings.GetRecordedVideoFiles(cancellationToken);
        /// <summary>
        /// This returns the live streaming call rather than a task. The caller reads the chunks and
        /// must dispose the call to release it.
        /// </summary>
        public AsyncServerStreamingCall<RecordedVideoFileChunk> DownloadRecordedVideoFile(string fileName,
            CancellationToken cancellationToken = default)
            => VideoRecordings.DownloadRecordedVideoFile(fileName, cancellationToken);
        public Task<DeleteRecordedVideoFileResponse> DeleteRecordedVideoFile(string fileName, CancellationToken cancellationToken = default)
            => VideoRecordings.DeleteRecordedVideoFile(fileName, cancellationToken);

        public Task<GetVideoDevicesResponse> GetVideoDevices(CancellationToken cancellationToken = default)
            => VideoDevices.GetVideoDevices(cancellationToken);
    }
}
