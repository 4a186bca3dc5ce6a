// CoreStandIn: the media calls of the stand-in core - the audio and video file libraries kept in
// memory, playback and recording start/stop of the items the configuration holds, and the lists of
// video files, video recordings and webcams read from the running configuration (the files video
// recordings leave are in MediaCalls.cs). Nothing is played, recorded or captured. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>Uploaded files by name, and what is playing or recording, in memory.</summary>
public sealed partial class MediaState
{
    public Dictionary<string, long> AudioLibrary { get; } = new();
    public Dictionary<string, long> VideoLibrary { get; } = new();
    public HashSet<uint> PlayingAudioFiles { get; } = new();
    public HashSet<long> RunningAudioRecordings { get; } = new();
    public HashSet<uint> PlayingVideoFiles { get; } = new();
    public HashSet<uint> RunningVideoRecordings { get; } = new();

    /// <summary>Reads an upload stream to its end; the name and size come with the first message.</summary>
    public static async Task<(string Name, long Size, bool Overwrite)> ReadUpload<T>(IAsyncStreamReader<T> stream,
        Func<T, (string Name, bool Overwrite, int Bytes)> part)
    {
        string name = "";
        long size = 0;
        bool overwrite = false, first = true;
        await foreach (var message in stream.ReadAllAsync())
        {
            var (n, o, bytes) = part(message);
            if (first) (name, overwrite, first) = (n, o, false);
            size += bytes;
        }
        return (name, size, overwrite);
    }

    /// <summary>Success for each id that <paramref name="held"/> knows, after <paramref name="apply"/>.</summary>
    public static IEnumerable<AudioActionStatus> Each<TKey>(IEnumerable<TKey> ids, Func<TKey, bool> held, Action<TKey> apply) =>
        ids.Select(id =>
        {
            if (!held(id)) return AudioActionStatus.Fail;
            apply(id);
            return AudioActionStatus.Success;
        }).ToList();
}

public sealed partial class AudioFileServiceImpl
{

    private bool IsHeld(uint sessionId) => state.Configuration.AudioFiles.Any(f => f.SessionId == sessionId);

    public override async Task<UploadAudioFileResponse> UploadAudioFile(IAsyncStreamReader<UploadAudioFileRequest> requestStream, ServerCallContext context)
    {
        var (name, size, overwrite) = await MediaState.ReadUpload(requestStream, r => (r.FileName, r.Overwrite, r.Data.Length));
        lock (state.Gate)
        {
            if (string.IsNullOrWhiteSpace(name) || (media.AudioLibrary.ContainsKey(name) && !overwrite))
                return new UploadAudioFileResponse { Status = AudioActionStatus.Fail, Error = string.IsNullOrWhiteSpace(name) ? "No file name." : "The file exists." };
            media.AudioLibrary[name] = size;
            return new UploadAudioFileResponse { Status = AudioActionStatus.Success, File = new AudioLibraryFile { FileName = name, SizeBytes = size } };
        }
    }

    public override Task<GetAudioLibraryResponse> GetAudioLibrary(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetAudioLibraryResponse
            {
                Files = { media.AudioLibrary.Select(f => new AudioLibraryFile { FileName = f.Key, SizeBytes = f.Value,
                    InUse = state.Configuration.AudioFiles.Any(a => Path.GetFileName(a.FileLocation) == f.Key) }) },
            });
    }

    public override Task<DeleteAudioLibraryFileResponse> DeleteAudioLibraryFile(DeleteAudioLibraryFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new DeleteAudioLibraryFileResponse { UserData = request.UserData,
                Status = media.AudioLibrary.Remove(request.FileName) ? AudioActionStatus.Success : AudioActionStatus.Fail });
    }

    public override Task<PlayAudioFileResponse> PlayAudioFile(PlayAudioFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new PlayAudioFileResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.SessionId, IsHeld, id => media.PlayingAudioFiles.Add(id)) } });
    }

    public override Task<PauseAudioFileResponse> PauseAudioFile(PauseAudioFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new PauseAudioFileResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.SessionId, IsHeld, id => media.PlayingAudioFiles.Remove(id)) } });
    }

    public override Task<ResumeAudioFileResponse> ResumeAudioFile(ResumeAudioFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new ResumeAudioFileResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.SessionId, IsHeld, id => media.PlayingAudioFiles.Add(id)) } });
    }

    public override Task<StopAudioFileResponse> StopAudioFile(StopAudioFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new StopAudioFileResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.SessionId, IsHeld, id => media.PlayingAudioFiles.Remove(id)) } });
    }
}

public sealed partial class AudioRecordingServiceImpl
{
    private bool IsHeld(long recordingId) => state.Configuration.AudioRecordings.Any(r => r.RecordingId == recordingId);

    public override Task<StartAudioRecordingResponse> StartAudioRecording(StartAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new StartAudioRecordingResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.RecordingId, IsHeld, id => { media.RunningAudioRecordings.Add(id); media.PausedAudioRecordings.Remove(id); }) } });
    }

    public override Task<StopAudioRecordingResponse> StopAudioRecording(StopAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new StopAudioRecordingResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.RecordingId, IsHeld, id => media.RunningAudioRecordings.Remove(id)) } });
    }
}

public sealed class VideoDeviceServiceImpl(CoreState state) : VideoDeviceService.VideoDeviceServiceBase
{
    // The stand-in has no cameras.
    public override Task<GetVideoDevicesResponse> GetVideoDevices(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetVideoDevicesResponse { Supported = true });

    public override Task<GetWebcamsResponse> GetWebcams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetWebcamsResponse { Webcams = { state.Configuration.Webcams.Select(w => w.Clone()) } });
    }
}

public sealed partial class VideoFileServiceImpl(CoreState state, MediaState media) : VideoFileService.VideoFileServiceBase
{
    private bool IsHeld(uint sessionId) => state.Configuration.VideoFiles.Any(f => f.SessionId == sessionId);

    public override Task<GetVideoFilesResponse> GetVideoFiles(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetVideoFilesResponse { Files = { state.Configuration.VideoFiles.Select(f => f.Clone()) } });
    }

    public override Task<VideoFileActionResponse> PlayVideoFiles(VideoFileIdsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoFileActionResponse { Status = { MediaState.Each(request.SessionIds, IsHeld, id => media.PlayingVideoFiles.Add(id)) } });
    }

    public override Task<VideoFileActionResponse> PauseVideoFiles(VideoFileIdsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoFileActionResponse { Status = { MediaState.Each(request.SessionIds, IsHeld, id => media.PlayingVideoFiles.Remove(id)) } });
    }

    public override Task<VideoFileActionResponse> StopVideoFiles(VideoFileIdsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoFileActionResponse { Status = { MediaState.Each(request.SessionIds, IsHeld, id => media.PlayingVideoFiles.Remove(id)) } });
    }

    public override async Task<UploadVideoFileResponse> UploadVideoFile(IAsyncStreamReader<UploadVideoFileRequest> requestStream, ServerCallContext context)
    {
        var (name, size, overwrite) = await MediaState.ReadUpload(requestStream, r => (r.FileName, r.Overwrite, r.Data.Length));
        lock (state.Gate)
        {
            if (string.IsNullOrWhiteSpace(name) || (media.VideoLibrary.ContainsKey(name) && !overwrite))
                return new UploadVideoFileResponse { Status = AudioActionStatus.Fail, Error = string.IsNullOrWhiteSpace(name) ? "No file name." : "The file exists." };
            media.VideoLibrary[name] = size;
            return new UploadVideoFileResponse { Status = AudioActionStatus.Success, File = new VideoLibraryFile { FileName = name, SizeBytes = size } };
        }
    }

    public override Task<GetVideoLibraryResponse> GetVideoLibrary(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetVideoLibraryResponse
            {
                Files = { media.VideoLibrary.Select(f => new VideoLibraryFile { FileName = f.Key, SizeBytes = f.Value,
                    InUse = state.Configuration.VideoFiles.Any(v => v.FileName == f.Key) }) },
            });
    }

    public override Task<DeleteVideoLibraryFileResponse> DeleteVideoLibraryFile(DeleteVideoLibraryFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new DeleteVideoLibraryFileResponse { UserData = request.UserData,
                Status = media.VideoLibrary.Remove(request.FileName) ? AudioActionStatus.Success : AudioActionStatus.Fail });
    }
}

public sealed partial class VideoRecordingServiceImpl(CoreState state, MediaState media) : VideoRecordingService.VideoRecordingServiceBase
{
    private bool IsHeld(uint sessionId) => state.Configuration.VideoRecordings.Any(r => r.SessionId == sessionId);

    public override Task<GetVideoRecordingsResponse> GetVideoRecordings(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetVideoRecordingsResponse { Recordings = { state.Configuration.VideoRecordings.Select(r => r.Clone()) } });
    }

    public override Task<VideoRecordingActionResponse> StartVideoRecordings(VideoRecordingIdsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoRecordingActionResponse { Status = { MediaState.Each(request.SessionIds, IsHeld, Begin) } });
    }

    public override Task<VideoRecordingActionResponse> StopVideoRecordings(VideoRecordingIdsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoRecordingActionResponse { Status = { MediaState.Each(request.SessionIds, IsHeld, End) } });
    }
}
