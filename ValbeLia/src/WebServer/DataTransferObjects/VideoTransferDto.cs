using ValbeLia.Protos;
using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Status of this connection's video playback from a stored file. Mirrors <see cref="VideoFile"/>; all
/// stats come from <c>liveStatus</c> (zero/idle when absent).
/// </summary>
public class VideoFileStatusDto
{
    /// <summary>
    /// Taken from the file itself, so it is set even when no live status was sent.
    /// </summary>
    public long SessionId { get; set; }

    /// <summary>
    /// Playing and Paused are copied separately from the live status, and both are false when it is
    /// absent.
    /// </summary>
    public bool Playing { get; set; }

    public bool Paused { get; set; }

    /// <summary>
    /// Current play position in milliseconds.
    /// </summary>
    public long PositionMs { get; set; }

    /// <summary>
    /// Number of loops completed.
    /// </summary>
    public long Loops { get; set; }

    /// <summary>
    /// Pictures accepted into the outbound pipeline.
    /// </summary>
    public long Pictures { get; set; }

    /// <summary>
    /// Most recent playback error, if any.
    /// </summary>
    public string? LastError { get; set; }

    /// <summary>
    /// Duration of the current playback source in ms. 0 if unknown.
    /// </summary>
    public long DurationMs { get; set; }

    /// <summary>
    /// True when the source loops instead of ending.
    /// </summary>
    public bool Repeat { get; set; }

    /// <summary>
    /// Every stat reads through LiveStatus with null propagation, so a missing live status gives an
    /// idle result with zero counters. LastError prefers the playback error and falls back to the
    /// outbound error. A whitespace-only playback error counts as none, while a non-empty outbound
    /// error is kept as is. Repeat takes the live value when LiveStatus is present, otherwise the
    /// file's own Repeat.
    /// </summary>
    public static VideoFileStatusDto From(VideoFile file)
    {
        return new VideoFileStatusDto
               {
                   SessionId = file.SessionId,
                   Playing = file.LiveStatus?.Playing ?? false,
                   Paused = file.LiveStatus?.Paused ?? false,
                   PositionMs = file.LiveStatus?.PositionMs ?? 0,
                   Loops = (long?)file.LiveStatus?.Loops ?? 0,
                   Pictures = (long?)file.LiveStatus?.Pictures ?? 0,
                   LastError = !string.IsNullOrWhiteSpace(file.LiveStatus?.LastError) ? file.LiveStatus.LastError : !string.IsNullOrEmpty(file.LiveStatus?.Outbound?.LastError) ? file.LiveStatus.Outbound.LastError : null,
                   PacketsSent = (long?)file.LiveStatus?.Outbound?.Packets ?? 0,
                   Passthrough = file.LiveStatus?.Outbound?.Passthrough ?? false,
                   Encoder = string.IsNullOrWhiteSpace(file.LiveStatus?.Outbound?.Encoder) ? null : file.LiveStatus.Outbound.Encoder,
                   DurationMs = file.LiveStatus?.DurationMs ?? 0,
                   Repeat = file.LiveStatus?.Repeat ?? file.Repeat
               };
    }

    /// <summary>
    /// Outbound counters: 0 and false when LiveStatus or its Outbound part is absent.
    /// </summary>
    public long PacketsSent { get; set; }
    public bool Passthrough { get; set; }

    /// <summary>
    /// Encoder currently in use for this playback, if encoding.
    /// </summary>
    public string? Encoder { get; set; }
}

/// <summary>
/// Status of the host screen recording. Mirrors <see cref="VideoRecording"/>.
/// </summary>
public class VideoRecordingStatusDto
{
    /// <summary>
    /// Taken from the recording itself, so it is set even when no live status was sent.
    /// </summary>
    public long SessionId { get; set; }
    public bool Recording { get; set; }

    /// <summary>
    /// True while a keyframe is being waited for.
    /// </summary>
    public bool WaitingForKeyframe { get; set; }

    /// <summary>File currently being written.</summary>
    public string? CurrentFile { get; set; }

    /// <summary>Milliseconds since this clip started.</summary>
    public long FileElapsedMs { get; set; }

    /// <summary>Milliseconds since Start, across rollovers.</summary>
    public long ElapsedMs { get; set; }

    /// <summary>
    /// Size of the file being written.
    /// </summary>
    public long FileBytes { get; set; }

    /// <summary>
    /// Pictures written, across all files.
    /// </summary>
    public long Pictures { get; set; }

    /// <summary>
    /// Pictures dropped.
    /// </summary>
    public long PicturesDropped { get; set; }

    /// <summary>
    /// Files written (including the current one).
    /// </summary>
    public long Files { get; set; }

    /// <summary>
    /// True while recording in passthrough: the host's encoded stream is stored without transcoding.
    /// </summary>
    public bool Passthrough { get; set; }

    /// <summary>
    /// Encoder for the current file, if recording encodes.
    /// </summary>
    public string? Encoder { get; set; }

    /// <summary>
    /// Codec being stored in the current file, if any.
    /// </summary>
    public string? RecordedCodec { get; set; }

    /// <summary>
    /// Most recent recording error, if any.
    /// </summary>
    public string? LastError { get; set; }

    /// <summary>
    /// Blank strings become null, and the unsigned-looking counters are cast to long. RecordedCodec
    /// goes through the same codec mapping as the library's Codec.
    /// </summary>
    public static VideoRecordingStatusDto From(VideoRecording recording)
    {
        // A missing LiveStatus is replaced by an empty message, so the initializer below reads the
        // protobuf defaults (false, zero or empty) without null checks.
        VideoRecordingLiveStatus live = recording.LiveStatus ?? new VideoRecordingLiveStatus();
        return new VideoRecordingStatusDto
               {
                   SessionId = recording.SessionId,
                   Recording = live.Recording,
                   WaitingForKeyframe = live.WaitingForKeyframe,
                   CurrentFile = string.IsNullOrWhiteSpace(live.CurrentFile) ? null : live.CurrentFile,
                   FileElapsedMs = live.FileElapsedMs,
                   ElapsedMs = live.ElapsedMs,
                   FileBytes = live.FileBytes,
                   Pictures = (long) live.Pictures,
                   PicturesDropped = (long) live.PicturesDropped,
                   Files = (long) live.Files,
                   Passthrough = live.Passthrough,
                   Encoder = string.IsNullOrWhiteSpace(live.Encoder) ? null : live.Encoder,
                   RecordedCodec = VideoMapping.CodecFromProto(live.RecordedCodec),
                   LastError = string.IsNullOrWhiteSpace(live.LastError) ? null : live.LastError
               };
    }
}

/// <summary>
/// One file from the host recording folder as reported by the instance. Mirrors <see cref="RecordedVideoFile"/>.
/// </summary>
public class RecordedVideoFileDto
{
    public string FileName { get; set; } = "";
    public long SizeBytes { get; set; }
    public long ModifiedUnixMs { get; set; }
    public string Container { get; set; } = "";
    public string CodecName { get; set; } = "";
    public int Width { get; set; }
    public int Height { get; set; }
    /// <summary>
    /// Frame rate as FpsNum/FpsDen. FpsDen is 1 when the instance sent no format.
    /// </summary>
    public int FpsNum { get; set; }
    public int FpsDen { get; set; }

    /// <summary>
    /// Container duration in ms.
    /// </summary>
    public long DurationMs { get; set; }

    /// <summary>
    /// True for the file currently being written.
    /// </summary>
    public bool InProgress { get; set; }

    /// <summary>
    /// Set when the file could not be read; the file still appears so it can be deleted.
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// Recording session that owns the file being written.
    /// </summary>
    public long SessionId { get; set; }

    /// <summary>
    /// Uses the same rules as the library mapping: an absent Format gives 0 dimensions and a
    /// denominator of 1, and a blank Error becomes null. Only the codec name is carried, with no
    /// codec mapping.
    /// </summary>
    public static RecordedVideoFileDto From(RecordedVideoFile file)
        => new()
        {
            FileName = file.FileName,
            SizeBytes = file.SizeBytes,
            ModifiedUnixMs = file.ModifiedUnixMs,
            Container = file.Container,
            CodecName = file.CodecName,
            Width = (int?)file.Format?.Width ?? 0,
            Height = (int?)file.Format?.Height ?? 0,
            FpsNum = (int?)file.Format?.FpsNum ?? 0,
            FpsDen = (int?)file.Format?.FpsDen ?? 1,
            DurationMs = file.DurationMs,
            InProgress = file.InProgress,
            SessionId = file.SessionId,
            Error = string.IsNullOrWhiteSpace(file.Error) ? null : file.Error
        };
}

/// <summary>
/// The recording folder listing of one instance.
/// </summary>
public class RecordedVideoFilesDto
{
    /// <summary>
    /// The folder (on the instance) where recordings are written, echoed back for display.
    /// </summary>
    public string Folder { get; set; } = "";

    /// <summary>
    /// Free space on the instance's recording folder.
    /// </summary>
    public long FreeBytes { get; set; }

    /// <summary>
    /// The recordings.
    /// </summary>
    public List<RecordedVideoFileDto> Files { get; set; } = [];
}

/// <summary>
/// Result of a recordings delete/rename.
/// </summary>
public class VideoRecordingResultDto
{
    public bool Success { get; set; }

    public string? Error { get; set; }
}

/// <summary>
/// A host video device and its modes. Mirrors <see cref="VideoDevice"/>.
/// </summary>
public class VideoDeviceDto
{
    /// <summary>
    /// Device identifier.
    /// </summary>
    public string DeviceId { get; set; } = "";

    public string Name { get; set; } = "";

    /// <summary>
    /// Capture backend in use.
    /// </summary>
    public string Backend { get; set; } = "";

    /// <summary>
    /// Supported capture modes.
    /// </summary>
    public List<VideoDeviceModeDto> Modes { get; set; } = [];

    /// <summary>
    /// Session currently streaming this device, or 0 if free.
    /// </summary>
    public long InUseBy { get; set; }

    /// <summary>
    /// Each mode goes through VideoDeviceModeDto.From, so every listed mode has a non-zero FpsDen.
    /// An InUseBy of 0 means no session holds the device.
    /// </summary>
    public static VideoDeviceDto From(VideoDevice device)
        => new()
        {
            DeviceId = device.DeviceId,
            Name = device.Name,
            Backend = device.Backend,
            Modes = device.Modes.Select(VideoDeviceModeDto.From).ToList(),
            InUseBy = device.InUseBy
        };
}

/// <summary>
/// One capture mode. Mirrors <see cref="VideoDeviceMode"/>.
/// </summary>
public class VideoDeviceModeDto
{
    /// <summary>
    /// A width of 0 marks a mode that WebcamStatusDto.From treats as unset.
    /// </summary>
    public int Width { get; set; }

    public int Height { get; set; }

    public int FpsNum { get; set; }

    /// <summary>
    /// Defaults to 1 so that FpsNum / FpsDen is defined on a mode built without a rate.
    /// </summary>
    public int FpsDen { get; set; } = 1;

    /// <summary>
    /// Pixel format as named by the backend, for display.
    /// </summary>
    public string PixelFormat { get; set; } = "";

    /// <summary>
    /// A zero FpsDen from the instance becomes 1, so 30/0 is read as 30/1, i.e. 30 fps.
    /// </summary>
    public static VideoDeviceModeDto From(VideoDeviceMode mode)
        => new()
        {
            Width = (int)mode.Width,
            Height = (int)mode.Height,
            FpsNum = (int)mode.FpsNum,
            FpsDen = (int)(mode.FpsDen == 0 ? 1 : mode.FpsDen),
            PixelFormat = mode.PixelFormat
        };
}

/// <summary>
/// The video devices of one instance.
/// </summary>
public class VideoDevicesDto
{
    /// <summary>
    /// False when the instance has no video device support.
    /// </summary>
    public bool Supported { get; set; }

    public List<VideoDeviceDto> Devices { get; set; } = [];

    /// <summary>
    /// Why enumeration failed, if it did.
    /// </summary>
    public string? Error { get; set; }
}

/// <summary>
/// Live status of this connection's webcam stream. Mirrors <see cref="Webcam"/>; counters come from
/// <c>liveStatus</c> (zero/idle when absent).
/// </summary>
public class WebcamStatusDto
{
    /// <summary>
    /// Taken from the webcam itself, so it is set even when no live status was sent.
    /// </summary>
    public long SessionId { get; set; }

    /// <summary>
    /// Whether the stream is currently running.
    /// </summary>
    public bool Running { get; set; }

    /// <summary>
    /// Whether the selected device is still present.
    /// </summary>
    public bool DevicePresent { get; set; }

    /// <summary>
    /// Actual device in use.
    /// </summary>
    public string? ActiveDevice { get; set; }

    /// <summary>
    /// Resolved capture mode, if any.
    /// </summary>
    public VideoDeviceModeDto? Mode { get; set; }

    /// <summary>
    /// Frames accepted into the pipeline.
    /// </summary>
    public long Frames { get; set; }

    /// <summary>
    /// Frames dropped.
    /// </summary>
    public long Dropped { get; set; }

    /// <summary>
    /// Most recent stream error, if any.
    /// </summary>
    public string? LastError { get; set; }

    /// <summary>
    /// Unix ms of the last frame seen.
    /// </summary>
    public long LastFrameUnixMs { get; set; }

    /// <summary>
    /// Unix ms the stream started.
    /// </summary>
    public long StartedUnixMs { get; set; }

    /// <summary>
    /// Mode is kept only when the live status carries a mode with a positive width. Otherwise it is
    /// null rather than a 0x0 entry. The other fields read from an empty WebcamLiveStatus when none
    /// was sent, so counters are 0, flags are false and blank strings become null.
    /// </summary>
    public static WebcamStatusDto From(Webcam webcam)
    {
        // The property pattern also fails when LiveStatus or its Mode is null, and both cases give
        // a null Mode.
        VideoDeviceModeDto? mode = webcam.LiveStatus?.Mode is { Width: > 0 } live ? VideoDeviceModeDto.From(live) : null;

        WebcamLiveStatus status = webcam.LiveStatus ?? new WebcamLiveStatus();
        return new WebcamStatusDto
               {
                   SessionId = webcam.SessionId,
                   Running = status.Running,
                   DevicePresent = status.DevicePresent,
                   ActiveDevice = string.IsNullOrWhiteSpace(status.ActiveDevice) ? null : status.ActiveDevice,
                   Mode = mode,
                   Frames = (long) status.Frames,
                   Dropped = (long) status.Dropped,
                   LastError = string.IsNullOrWhiteSpace(status.LastError) ? null : status.LastError,
                   LastFrameUnixMs = (long) status.LastFrameUnixMs,
                   StartedUnixMs = (long) status.StartedUnixMs
               };
    }
}
