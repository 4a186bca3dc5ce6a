/*
 * Holds web DTOs describing an audio file library: the folder, free space and upload limit, a list
 * of files with their format and status, and a result type for single-file operations. Only the
 * file entry has a factory from its protobuf counterpart.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioLibraryFileDto
{
    public string FileName { get; set; } = "";
    public string FileLocation { get; set; } = "";
    public long SizeBytes { get; set; }
    public uint ChannelCount { get; set; }
    public uint SampleRate { get; set; }
    public uint BitsPerSample { get; set; }
    public long DurationMs { get; set; }
    public long ModifiedUnixMs { get; set; }
    public string? Error { get; set; }
    public bool InUse { get; set; }

    /// <summary>
    /// A blank proto error string is turned into null, so Error is non-null only when there is real
    /// error text.
    /// </summary>
    public static AudioLibraryFileDto From(AudioLibraryFile file) =>
        new()
        {
            FileName = file.FileName,
            FileLocation = file.FileLocation,
            SizeBytes = file.SizeBytes,
            ChannelCount = file.ChannelCount,
            SampleRate = file.SampleRate,
            BitsPerSample = file.BitsPerSample,
            DurationMs = file.DurationMs,
            ModifiedUnixMs = file.ModifiedUnixMs,
            Error = string.IsNullOrWhiteSpace(file.Error) ? null : file.Error,
            InUse = file.InUse
        };
}

public class AudioLibraryDto
{
    public string Folder { get; set; } = "";
    public long FreeBytes { get; set; }
    public long MaxUploadBytes { get; set; }
    /// <summary>
    /// Files starts as an empty list, not null, so an empty library serializes as an empty array.
    /// </summary>
    public List<AudioLibraryFileDto> Files { get; set; } = new();
}

public class AudioLibraryResultDto
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    /// <summary>
    /// File is nullable, so a result can report an error without any file entry.
    /// </summary>
    public AudioLibraryFileDto? File { get; set; }
}
