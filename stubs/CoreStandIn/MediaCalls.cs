// CoreStandIn: the rest of the stand-in core's media calls - audio recordings paused, resumed and
// stopped, with their status and the channels routed into them; audio file levels; video file seek
// and loop; and the files its video recordings leave. It records nothing: a recording writes no
// file (no size, no time recorded), and each run of a video recording leaves an empty file, listed
// with an error saying so, that can be downloaded (no bytes) and deleted. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class MediaState
{
    public HashSet<long> PausedAudioRecordings { get; } = new();

    /// <summary>The files the video recordings left, one for each time one ran.</summary>
    public List<RecordedVideoFile> RecordedVideoFiles { get; } = new();
}

public sealed partial class AudioRecordingServiceImpl
{
    private static (uint, (EntityType, uint, int)) Key(AudioRecordingChannelAssociation a) => ((uint)a.RecordingChannelIndex, Channels.Key(a.SourceChannel));

    private bool IsRunning(long recordingId) => media.RunningAudioRecordings.Contains(recordingId);

    public override Task<PauseAudioRecordingResponse> PauseAudioRecording(PauseAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new PauseAudioRecordingResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.RecordingId, id => IsRunning(id) && !media.PausedAudioRecordings.Contains(id), id => media.PausedAudioRecordings.Add(id)) } });
    }

    public override Task<ResumeAudioRecordingResponse> ResumeAudioRecording(ResumeAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new ResumeAudioRecordingResponse { UserData = request.UserData,
                Status = { MediaState.Each(request.RecordingId, id => IsRunning(id) && media.PausedAudioRecordings.Contains(id), id => media.PausedAudioRecordings.Remove(id)) } });
    }

    /// <summary>Stops every recording that runs, paused or not, with a status for each.</summary>
    public override Task<StopAllAudioRecordingsResponse> StopAllAudioRecordings(StopAllAudioRecordingsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new StopAllAudioRecordingsResponse { UserData = request.UserData,
                Status = { MediaState.Each(media.RunningAudioRecordings.ToList(), IsRunning, id => media.RunningAudioRecordings.Remove(id)) } });
    }

    /// <summary>The recordings asked for (all when none are named) as they run; no file is written, so none has a size or a time.</summary>
    public override Task<GetAudioRecordingStatusResponse> GetAudioRecordingStatus(GetAudioRecordingStatusRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetAudioRecordingStatusResponse
            {
                UserData = request.UserData,
                RecordingStatus =
                {
                    state.Configuration.AudioRecordings.Where(r => request.RecordingId.Count == 0 || request.RecordingId.Contains(r.RecordingId)).Select(r => new AudioRecordingStatus
                    {
                        RecordingId = r.RecordingId, ChannelsCount = r.NumberOfChannels, IsPaused = IsRunning(r.RecordingId) && media.PausedAudioRecordings.Contains(r.RecordingId),
                        Status = !IsRunning(r.RecordingId) ? AudioRecordingActivityStatus.Stopped
                            : media.PausedAudioRecordings.Contains(r.RecordingId) ? AudioRecordingActivityStatus.Paused : AudioRecordingActivityStatus.Recording,
                    }),
                },
            });
    }

    /// <summary>The channels routed into a held recording, kept with the configuration's; routing one again sets its gain.</summary>
    public override Task<AddInboundChannelsToAudioRecordingResponse> AddInboundChannelsToAudioRecording(AddInboundChannelsToAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var response = new AddInboundChannelsToAudioRecordingResponse { UserData = request.UserData };
            if (!state.Configuration.AudioRecordings.Any(r => r.RecordingId == request.RecordingId))
            {
                response.Status.AddRange(request.ChannelAssociations.Select(_ => AudioActionStatus.Fail));
                return Task.FromResult(response);
            }
            var routed = state.Configuration.AddInboundChannelsToAudioRecordings.FirstOrDefault(r => r.RecordingId == request.RecordingId);
            if (routed == null)
                state.Configuration.AddInboundChannelsToAudioRecordings.Add(routed = new AddInboundChannelsToAudioRecordingRequest { RecordingId = request.RecordingId });
            response.Status.AddRange(Held.Put(routed.ChannelAssociations, request.ChannelAssociations.Select(a => a.Clone()), Key).Select(Held.Audio));
            return Task.FromResult(response);
        }
    }

    public override Task<RemoveInboundChannelsFromAudioRecordingResponse> RemoveInboundChannelsFromAudioRecording(RemoveInboundChannelsFromAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveInboundChannelsFromAudioRecordingResponse { UserData = request.UserData,
                Status = { request.ChannelAssociations.Select(a => Held.Audio(state.Configuration.AddInboundChannelsToAudioRecordings.Where(r => r.RecordingId == request.RecordingId)
                    .Select(r => Held.Remove(r.ChannelAssociations, [Key(a)], Key).Single()).ToList().Any(done => done))) } });
    }

    public override Task<GetAudioRecordingChannelAssociationsResponse> GetAudioRecordingChannelAssociations(GetAudioRecordingChannelAssociationsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetAudioRecordingChannelAssociationsResponse { UserData = request.UserData,
                ChannelAssociations = { state.Configuration.AddInboundChannelsToAudioRecordings.Where(r => r.RecordingId == request.RecordingId).SelectMany(r => r.ChannelAssociations).Select(a => a.Clone()) } });
    }
}

public sealed partial class AudioFileServiceImpl
{
    public override Task<AdjustLevelOfAudioChannelsResponse> AdjustLevelOfAudioChannels(AdjustLevelOfAudioChannelsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AdjustLevelOfAudioChannelsResponse { UserData = request.UserData,
                Status = { request.Levels.Select(level => MediaState.Each([level.SessionId], IsHeld, id => state.Configuration.AudioFiles.First(f => f.SessionId == id).Gain = level.Gain).Single()) } });
    }
}

public sealed partial class VideoFileServiceImpl
{
    /// <summary>Seeking is answered for the files the configuration holds; nothing plays, so no position moves.</summary>
    public override Task<VideoFileActionResponse> SeekVideoFiles(SeekVideoFilesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoFileActionResponse { Status = { MediaState.Each(request.Positions.Select(p => p.SessionId), IsHeld, _ => { }) } });
    }

    /// <summary>The loop setting is kept on the held file.</summary>
    public override Task<VideoFileActionResponse> SetVideoFileRepeat(SetVideoFileRepeatRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new VideoFileActionResponse { Status = { request.Files.Select(r => MediaState.Each([r.SessionId], IsHeld,
                id => state.Configuration.VideoFiles.First(f => f.SessionId == id).Repeat = r.Repeat).Single()) } });
    }
}

public sealed partial class VideoRecordingServiceImpl
{
    /// <summary>A recording that starts leaves a new file, in progress until it stops.</summary>
    private void Begin(uint sessionId)
    {
        var recording = state.Configuration.VideoRecordings.First(r => r.SessionId == sessionId);
        if (!media.RunningVideoRecordings.Add(sessionId)) return;
        var now = DateTimeOffset.UtcNow;
        var container = recording.Container switch { VideoRecordingContainer.Mp4 => "mp4", VideoRecordingContainer.Webm => "webm", _ => "mkv" };
        media.RecordedVideoFiles.Add(new RecordedVideoFile
        {
            FileName = $"{string.Join("_", recording.RecordingName.Split('/', '\\', '"'))}-{now:yyyyMMdd-HHmmss}.{container}", ModifiedUnixMs = now.ToUnixTimeMilliseconds(),
            Container = container, CodecName = recording.Codec.ToString(), Format = recording.Format, InProgress = true, SessionId = sessionId,
            Error = "Nothing was captured: this core is a stand-in that records nothing.",
        });
    }

    private void End(uint sessionId)
    {
        if (!media.RunningVideoRecordings.Remove(sessionId)) return;
        foreach (var file in media.RecordedVideoFiles.Where(f => f.SessionId == sessionId && f.InProgress))
            (file.InProgress, file.ModifiedUnixMs) = (false, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
    }

    public override Task<GetRecordedVideoFilesResponse> GetRecordedVideoFiles(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetRecordedVideoFilesResponse { Files = { media.RecordedVideoFiles.Select(f => f.Clone()) } });
    }

    private RecordedVideoFile Listed(string fileName) =>
        media.RecordedVideoFiles.FirstOrDefault(f => f.FileName == fileName) ?? throw new RpcException(new Status(StatusCode.NotFound, $"There is no recording named '{fileName}'."));

    /// <summary>A finished file is sent whole: it holds no bytes.</summary>
    public override async Task DownloadRecordedVideoFile(RecordedVideoFileRequest request, IServerStreamWriter<RecordedVideoFileChunk> responseStream, ServerCallContext context)
    {
        lock (state.Gate)
            if (Listed(request.FileName).InProgress)
                throw new RpcException(new Status(StatusCode.FailedPrecondition, $"'{request.FileName}' is still recording."));
        await responseStream.WriteAsync(new RecordedVideoFileChunk());
    }

    public override Task<DeleteRecordedVideoFileResponse> DeleteRecordedVideoFile(RecordedVideoFileRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var file = media.RecordedVideoFiles.FirstOrDefault(f => f.FileName == request.FileName);
            var error = file == null ? $"There is no recording named '{request.FileName}'." : file.InProgress ? $"'{request.FileName}' is still recording." : "";
            if (error == "") media.RecordedVideoFiles.Remove(file!);
            return Task.FromResult(new DeleteRecordedVideoFileResponse { Status = Held.Audio(error == ""), Error = error });
        }
    }
}
