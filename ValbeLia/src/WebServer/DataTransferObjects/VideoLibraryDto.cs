using ValbeLia.Protos;
using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// One file from the on-disk video library as reported by the instance. Mirrors <see cref="VideoLibraryFile"/>.
/// </summary>
public class VideoLibraryFileDto
{
    public string FileName { get; set; } = "";
    public string FileLocation { get; set; } = "";
    public long SizeBytes { get; set; }
    public string Container { get; set; } = "";

    /// <summary>
    /// The codec, mapped from the protocol codec value.
    /// </summary>
    public string? Codec { get; set; }
    public string CodecName { get; set; } = "";
    /// <summary>
    /// Width and height are 0 when the instance sent no format for the file.
    /// </summary>
    public int Width { get; set; }
    public int Height { get; set; }
    /// <summary>
    /// Frame rate as a fraction. For example, 30000/1001 is about 29.97 fps. FpsDen is 1 when no
    /// format was sent, so the division is still defined.
    /// </summary>
    public int FpsNum { get; set; }
    public int FpsDen { get; set; }
    public long DurationMs { get; set; }
    public long Frames { get; set; }
    public long ModifiedUnixMs { get; set; }

    /// <summary>
    /// Set when the file could not be read; the file still appears in the listing so it can be deleted.
    /// </summary>
    public string? Error { get; set; }

    /// <summary>
    /// True when this file is the source of the session's current playback.
    /// </summary>
    public bool InUse { get; set; }

    /// <summary>
    /// True when the file can be decoded for playback. Set by the instance.
    /// </summary>
    public bool CanDecode { get; set; }

    /// <summary>
    /// True when the file holds a playable audio track. Set by the instance.
    /// </summary>
    public bool HasAudio { get; set; }

    /// <summary>
    /// Format may be absent. Missing dimensions and rate then read as 0, but FpsDen falls back to
    /// 1, so 0/1 reads as 0 fps rather than a division by zero. A blank or whitespace Error becomes
    /// null, so callers only need to test for null.
    /// </summary>
    public static VideoLibraryFileDto From(VideoLibraryFile file)
        => new()
        {
            FileName = file.FileName,
            FileLocation = file.FileLocation,
            SizeBytes = file.SizeBytes,
            Container = file.Container,
            Codec = VideoMapping.CodecFromProto(file.Codec),
            CodecName = file.CodecName,
            Width = (int?)file.Format?.Width ?? 0,
            Height = (int?)file.Format?.Height ?? 0,
            FpsNum = (int?)file.Format?.FpsNum ?? 0,
            FpsDen = (int?)file.Format?.FpsDen ?? 1,
            DurationMs = file.DurationMs,
            Frames = (long)file.Frames,
            ModifiedUnixMs = file.ModifiedUnixMs,
            Error = string.IsNullOrWhiteSpace(file.Error) ? null : file.Error,
            InUse = file.InUse,
            CanDecode = file.CanDecode,
            HasAudio = file.HasAudio
        };
}

/// <summary>
/// The whole video library of one instance.
/// </summary>
public class VideoLibraryDto
{
    /// <summary>
    /// The folder (on the instance) where video files are stored, echoed back for display.
    /// </summary>
    public string Folder { get; set; } = "";

    /// <summary>
    /// The library files.
    /// </summary>
    public List<VideoLibraryFileDto> Files { get; set; } = [];

    /// <summary>
    /// Free space on the instance's library folder.
    /// </summary>
    public long FreeBytes { get; set; }

    /// <summary>
    /// The instance's upload cap (bytes).
    /// </summary>
    public long MaxUploadBytes { get; set; }
}

/// <summary>
/// Result of a single library write. <see cref="File"/> carries the refreshed metadata where available.
/// </summary>
public class VideoLibraryResultDto
{
    public bool Success { get; set; }

    public string? Error { get; set; }

    /// <summary>
    /// May be null even on success, when no refreshed metadata was available.
    /// </summary>
    public VideoLibraryFileDto? File { get; set; }
}
