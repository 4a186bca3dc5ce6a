/*
 * Defines the shapes the web interface uses for playback files, playback positions and playback
 * control requests, and converts them to and from the engine's protocol messages and the stored
 * model. A file DTO can go three ways: ToProto builds the engine message, ToModel builds a new
 * stored row under a configuration id the caller gives, and the two single-item ToDto overloads
 * read back from either side. The request classes each pair a UserData value with a list of files,
 * session ids, levels or seek positions. The list helpers at the end map each item through the
 * matching single-item overload.
 */
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Playback file as exchanged with the web interface. StreamName exists only on the stored side;
/// the protocol message does not carry it.
/// </summary>
public class AudioFileDto
{
    public uint SessionId { get; set; }
    public bool Repeat { get; set; }
    public bool AutoPlay { get; set; }
    [GainDb]
    public int Gain { get; set; }
    public int Duration { get; set; }
    public ulong StartTime { get; set; }
    public uint ChannelCount { get; set; }
    /// <summary>
    /// Both strings start empty rather than null, so a DTO built without them carries empty text
    /// into ToProto and ToModel.
    /// </summary>
    public string StreamName { get; set; } = string.Empty;
    public string FileLocation { get; set; } = string.Empty;
}

/// <summary>
/// Filled only from the engine's position message by ToDto; nothing in this file converts it back.
/// </summary>
public class AudioFilePositionDto
{
    public uint SessionId { get; set; }
    public uint CurrentTimeMs { get; set; }
    public uint TotalDurationMs { get; set; }
    public uint CurrentSample { get; set; }
    public uint TotalSamples { get; set; }
    public float PercentageComplete { get; set; }
    public bool IsPlaying { get; set; }
    public bool IsPaused { get; set; }
    public float CurrentGainDb { get; set; }
}

/// <summary>
/// All three targets are nullable so that a caller can set just one. If more than one is set, only
/// the first in ToProto's order is sent: TimeMs 5000 with Percentage 50 seeks by time alone.
/// </summary>
public class SeekPositionDto
{
    public uint SessionId { get; set; }
    public uint? TimeMs { get; set; }
    public uint? SamplePosition { get; set; }
    public float? Percentage { get; set; }
}

public class AdjustLevelOfAudioFilesDto
{
    /// <summary>
    /// SessionId is an int here, unlike the uint on AudioFileDto; ToProto converts it for the wire.
    /// </summary>
    public int SessionId { get; set; }
    [GainDb]
    public int Gain { get; set; }
}

public class AddAudioFilesRequestDto
{
    public int UserData { get; set; }
    /// <summary>
    /// Each request list starts empty, so a request built without one carries zero items rather
    /// than null.
    /// </summary>
    public List<AudioFileDto> Files { get; set; } = new();
}

public class RemoveAudioFilesRequestDto
{
    public int UserData { get; set; }
    public List<uint> SessionIds { get; set; } = new();
}

public class AdjustLevelOfAudioChannelsRequestDto
{
    public int UserData { get; set; }
    public List<AdjustLevelOfAudioFilesDto> Levels { get; set; } = new();
}

public class PlayAudioFileRequestDto
{
    public int UserData { get; set; }
    /// <summary>
    /// Play, pause, resume and stop take int session ids, while remove and position requests take
    /// uint ones.
    /// </summary>
    public List<int> SessionIds { get; set; } = new();
}

public class PauseAudioFileRequestDto
{
    public int UserData { get; set; }
    public List<int> SessionIds { get; set; } = new();
}

public class ResumeAudioFileRequestDto
{
    public int UserData { get; set; }
    public List<int> SessionIds { get; set; } = new();
}

public class StopAudioFileRequestDto
{
    public int UserData { get; set; }
    public List<int> SessionIds { get; set; } = new();
}

public class SeekAudioFileRequestDto
{
    public int UserData { get; set; }
    public List<SeekPositionDto> Positions { get; set; } = new();
}

public class GetAudioFilePositionRequestDto
{
    public int UserData { get; set; }
    public List<uint> SessionIds { get; set; } = new();
}

public static class AudioFileDtoExtensions
{
    /// <summary>
    /// StreamName is not part of the protocol message, so it is lost on this conversion.
    /// </summary>
    public static AudioFile ToProto(this AudioFileDto dto)
    {
        return new AudioFile
        {
            SessionId = dto.SessionId,
            FileLocation = dto.FileLocation,
            Repeat = dto.Repeat,
            AutoPlay = dto.AutoPlay,
            Gain = dto.Gain,
            Duration = dto.Duration,
            StartTime = dto.StartTime,
            ChannelCount = dto.ChannelCount
        };
    }

    /// <summary>
    /// StreamName comes back empty, because the protocol message has no such field.
    /// </summary>
    public static AudioFileDto ToDto(this AudioFile proto)
    {
        return new AudioFileDto
        {
            SessionId = proto.SessionId,
            FileLocation = proto.FileLocation,
            Repeat = proto.Repeat,
            AutoPlay = proto.AutoPlay,
            Gain = proto.Gain,
            Duration = proto.Duration,
            StartTime = proto.StartTime,
            ChannelCount = proto.ChannelCount
        };
    }

    /// <summary>
    /// Id is left null so that storage treats the row as new; the caller supplies the owning
    /// configuration id.
    /// </summary>
    public static AudioFileModel ToModel(this AudioFileDto dto, long quameniaInstanceAudioNetworkConfigurationModelId)
    {
        return new AudioFileModel
        {
            Id = null,
            StreamName = dto.StreamName,
            SessionId = dto.SessionId,
            FileLocation = dto.FileLocation,
            Repeat = dto.Repeat,
            AutoPlay = dto.AutoPlay,
            Gain = dto.Gain,
            Duration = dto.Duration,
            StartTime = dto.StartTime,
            ChannelCount = dto.ChannelCount,
            AtherInstanceAudioNetworkConfigurationModelId = quameniaInstanceAudioNetworkConfigurationModelId
        };
    }

    /// <summary>
    /// This is the reverse of ToModel, except that the row's Id and configuration id have no place
    /// on the DTO and are dropped.
    /// </summary>
    public static AudioFileDto ToDto(this AudioFileModel model)
    {
        return new AudioFileDto
        {
            SessionId = model.SessionId,
            StreamName = model.StreamName,
            FileLocation = model.FileLocation,
            Repeat = model.Repeat,
            AutoPlay = model.AutoPlay,
            Gain = model.Gain,
            Duration = model.Duration,
            StartTime = model.StartTime,
            ChannelCount = model.ChannelCount
        };
    }

    public static AudioFilePositionDto ToDto(this AudioFilePosition proto)
    {
        return new AudioFilePositionDto
        {
            SessionId = proto.SessionId,
            CurrentTimeMs = proto.CurrentTimeMs,
            TotalDurationMs = proto.TotalDurationMs,
            CurrentSample = proto.CurrentSample,
            TotalSamples = proto.TotalSamples,
            PercentageComplete = proto.PercentageComplete,
            IsPlaying = proto.IsPlaying,
            IsPaused = proto.IsPaused,
            CurrentGainDb = proto.CurrentGainDb
        };
    }

    /// <summary>
    /// Seek targets are mutually exclusive. Precedence is time, then sample, then percentage; with
    /// none set, only the session id is sent.
    /// </summary>
    public static SeekPosition ToProto(this SeekPositionDto dto)
    {
        // The target is assigned after construction because at most one branch below sets it.
        var seek = new SeekPosition
        {
            SessionId = dto.SessionId
        };

        // For example, TimeMs null, SamplePosition 48000 and Percentage 25 take the sample branch,
        // and the 25 is not sent.
        if (dto.TimeMs.HasValue)
            seek.TimeMs = dto.TimeMs.Value;
        else if (dto.SamplePosition.HasValue)
            seek.SamplePosition = dto.SamplePosition.Value;
        else if (dto.Percentage.HasValue)
            seek.Percentage = dto.Percentage.Value;

        return seek;
    }

    /// <summary>
    /// SessionId is int on the DTO but uint on the wire. The unchecked cast turns a negative id
    /// into a large value, for example -1 becomes 4294967295.
    /// </summary>
    public static AdjustLevelOfAudioFiles ToProto(this AdjustLevelOfAudioFilesDto dto)
    {
        return new AdjustLevelOfAudioFiles
        {
            SessionId = (uint)dto.SessionId,
            Gain = dto.Gain
        };
    }

    /// <summary>
    /// Each list helper enumerates its source once into a new list; an empty source gives an empty
    /// list.
    /// </summary>
    public static List<AudioFileDto> ToDto(this IEnumerable<AudioFile> protos)
    {
        return protos.Select(p => p.ToDto()).ToList();
    }

    public static List<AudioFileDto> ToDto(this IEnumerable<AudioFileModel> models)
    {
        return models.Select(m => m.ToDto()).ToList();
    }

    public static List<AudioFilePositionDto> ToDto(this IEnumerable<AudioFilePosition> protos)
    {
        return protos.Select(p => p.ToDto()).ToList();
    }
}
