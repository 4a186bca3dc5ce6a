/*
 * Defines the web-side shapes for recordings, their live status, channel associations and
 * recording control requests, and converts them between the engine's protocol messages and the
 * stored model. A recording DTO goes to the engine through ToProto and to storage through ToModel.
 * A stored row comes back either as a DTO or, when a channel count is supplied, directly as an
 * engine message. Storage keeps two fields only in part: the channel count is saved as 0, and the
 * format is saved as an int that reads back only as Wav or Unknown, so a recording can differ
 * after it is saved and loaded. Channel associations reuse the audio channel conversions for their
 * source channel.
 */
using ValbeLia.Protos;
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioRecordingDto
{
    public long RecordingId { get; set; }
    public string FilePath { get; set; } = string.Empty;
    public int NumberOfChannels { get; set; }
    public int SampleRate { get; set; }
    /// <summary>
    /// Format uses the protocol enum itself, so ToProto and the ToDto that reads the engine message
    /// copy it without any mapping.
    /// </summary>
    public AudioRecordingFormat Format { get; set; }
    public string RecordingName { get; set; } = string.Empty;
    public bool AutoStart { get; set; }
    public long MaxDurationSeconds { get; set; }
    public long MaxFileSizeBytes { get; set; }
    public bool SplitFiles { get; set; }
    public long SplitDurationSeconds { get; set; }
    /// <summary>
    /// This StartImmediately is separate from the one on AddAudioRecordingRequestDto, and nothing
    /// in this file copies one into the other.
    /// </summary>
    public bool StartImmediately { get; set; }
    public bool WriteTimeReference { get; set; }
    /// <summary>
    /// Packet loss concealment status of the recording; null when
    /// concealment is not enabled.
    /// </summary>
    public ConcealmentStatusDto? ConcealmentStatus { get; set; }
}

/// <summary>
/// Built only from the engine's status message by ToDto.
/// </summary>
public class AudioRecordingStatusDto
{
    public long RecordingId { get; set; }
    public AudioRecordingActivityStatus ActivityStatus { get; set; }
    public long CurrentRecordingTimeSeconds { get; set; }
    public long CurrentFileSizeBytes { get; set; }
    public string CurrentFilePath { get; set; } = string.Empty;
    public long RecordingStartTimestamp { get; set; }
    /// <summary>
    /// ErrorMessage defaults to empty text, not null.
    /// </summary>
    public string ErrorMessage { get; set; } = string.Empty;
}

public class AudioRecordingChannelAssociationDto
{
    /// <summary>
    /// SourceChannel starts as a default channel. An association that never sets it names session 0
    /// and index 0 with the default entity type when it is sent through ToProto.
    /// </summary>
    public AudioChannelDto SourceChannel { get; set; } = new();
    public int RecordingChannelIndex { get; set; }
    /// <summary>
    /// Association gain is a float, unlike the int gains of playback files.
    /// </summary>
    [GainDb]
    public float Gain { get; set; }
}

public class AddAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public bool StartImmediately { get; set; }
    /// <summary>
    /// Recording starts as an empty DTO, so a request without one still converts, with zero and
    /// empty values.
    /// </summary>
    public AudioRecordingDto Recording { get; set; } = new();
}

public class RemoveAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
}

public class StartAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
}

public class StopAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
}

public class PauseAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
}

public class ResumeAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
}

public class AddInboundChannelsToAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
    public List<AudioRecordingChannelAssociationDto> ChannelAssociations { get; set; } = new();
}

public class RemoveInboundChannelsFromAudioRecordingRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
    /// <summary>
    /// Removal carries whole associations, including index and gain, in the same shape as the add
    /// request, not just channel ids.
    /// </summary>
    public List<AudioRecordingChannelAssociationDto> ChannelAssociations { get; set; } = new();
}

public class GetAudioRecordingStatusRequestDto
{
    public int UserData { get; set; }
    public long RecordingId { get; set; }
}

public class StopAllAudioRecordingsRequestDto
{
    /// <summary>
    /// Stop-all targets no recording, so UserData is its only field.
    /// </summary>
    public int UserData { get; set; }
}

public static class AudioRecordingDtoExtensions
{
    /// <summary>
    /// The stored column is an int. Any non-zero value reads back as Wav and zero as Unknown, so
    /// other format values do not survive the round trip through storage.
    /// </summary>
    private static AudioRecordingFormat ToRecordingFormat(int stored) =>
        stored != 0 ? AudioRecordingFormat.Wav : AudioRecordingFormat.Unknown;

    public static AudioRecording ToProto(this AudioRecordingDto dto)
    {
        // ConcealmentStatus is not written to the message, so it reaches the web side only from
        // what the engine reports.
        return new AudioRecording
        {
            RecordingId = dto.RecordingId,
            FilePath = dto.FilePath,
            NumberOfChannels = dto.NumberOfChannels,
            SampleRate = dto.SampleRate,
            Format = dto.Format,
            RecordingName = dto.RecordingName,
            AutoStart = dto.AutoStart,
            MaxDurationSeconds = dto.MaxDurationSeconds,
            MaxFileSizeBytes = dto.MaxFileSizeBytes,
            SplitFiles = dto.SplitFiles,
            SplitDurationSeconds = dto.SplitDurationSeconds,
            StartImmediately = dto.StartImmediately,
            WriteTimeReference = dto.WriteTimeReference
        };
    }

    /// <summary>
    /// Concealment status is copied only when concealment is reported as enabled; when the settings
    /// message is absent it counts as disabled and the result is null.
    /// </summary>
    public static AudioRecordingDto ToDto(this AudioRecording proto)
    {
        return new AudioRecordingDto
        {
            RecordingId = proto.RecordingId,
            FilePath = proto.FilePath,
            NumberOfChannels = proto.NumberOfChannels,
            SampleRate = proto.SampleRate,
            Format = proto.Format,
            RecordingName = proto.RecordingName,
            AutoStart = proto.AutoStart,
            MaxDurationSeconds = proto.MaxDurationSeconds,
            MaxFileSizeBytes = proto.MaxFileSizeBytes,
            SplitFiles = proto.SplitFiles,
            SplitDurationSeconds = proto.SplitDurationSeconds,
            StartImmediately = proto.StartImmediately,
            WriteTimeReference = proto.WriteTimeReference,
            ConcealmentStatus = (proto.PacketLossConcealment?.Enabled ?? false) ? proto.ConcealmentStatus.ToDto() : null
        };
    }

    /// <summary>
    /// NumberOfChannels is always stored as 0. The real count is supplied when the stored row is
    /// sent to the engine, through the ToProto overload that takes numberOfChannels.
    /// </summary>
    public static AudioRecordingModel ToModel(this AudioRecordingDto dto, long quameniaInstanceAudioNetworkConfigurationModelId)
    {
        // The format enum is stored as its numeric value. ToRecordingFormat later maps 0 to
        // Unknown and any other value to Wav.
        return new AudioRecordingModel
        {
            Id = null,
            RecordingId = dto.RecordingId,
            FilePath = dto.FilePath,
            NumberOfChannels = 0,
            SampleRate = dto.SampleRate,
            Format = (int)dto.Format,
            RecordingName = dto.RecordingName,
            AutoStart = dto.AutoStart,
            MaxDurationSeconds = dto.MaxDurationSeconds,
            MaxFileSizeBytes = dto.MaxFileSizeBytes,
            SplitFiles = dto.SplitFiles,
            SplitDurationSeconds = dto.SplitDurationSeconds,
            StartImmediately = dto.StartImmediately,
            WriteTimeReference = dto.WriteTimeReference,
            AtherInstanceAudioNetworkConfigurationModelId = quameniaInstanceAudioNetworkConfigurationModelId
        };
    }

    /// <summary>
    /// Format goes through ToRecordingFormat, so see there for the lossy mapping. ConcealmentStatus
    /// is never set from storage.
    /// </summary>
    public static AudioRecordingDto ToDto(this AudioRecordingModel model)
    {
        // NumberOfChannels is copied from the row, so a recording saved through ToModel reads back
        // with 0 channels. Any non-zero stored format, such as 2, reads back as Wav.
        return new AudioRecordingDto
        {
            RecordingId = model.RecordingId,
            FilePath = model.FilePath,
            NumberOfChannels = model.NumberOfChannels,
            SampleRate = model.SampleRate,
            Format = ToRecordingFormat(model.Format),
            RecordingName = model.RecordingName,
            AutoStart = model.AutoStart,
            MaxDurationSeconds = model.MaxDurationSeconds,
            MaxFileSizeBytes = model.MaxFileSizeBytes,
            SplitFiles = model.SplitFiles,
            SplitDurationSeconds = model.SplitDurationSeconds,
            StartImmediately = model.StartImmediately,
            WriteTimeReference = model.WriteTimeReference
        };
    }

    /// <summary>
    /// The start timestamp is always 0 here, because the status message supplies elapsed seconds
    /// instead.
    /// </summary>
    public static AudioRecordingStatusDto ToDto(this AudioRecordingStatus proto)
    {
        // ActivityStatus takes the message's enum as it is, and ErrorMessage passes through
        // unchanged, so it is empty when the engine reports none.
        return new AudioRecordingStatusDto
        {
            RecordingId = proto.RecordingId,
            ActivityStatus = proto.Status,
            CurrentRecordingTimeSeconds = proto.ElapsedSeconds,
            CurrentFileSizeBytes = proto.CurrentFileSizeBytes,
            CurrentFilePath = proto.CurrentFilePath,
            RecordingStartTimestamp = 0,
            ErrorMessage = proto.ErrorMessage
        };
    }

    /// <summary>
    /// SourceChannel goes through AudioChannelDto.ToProto, so only its session id, index and entity
    /// type reach the engine; its level, activity and label are dropped.
    /// </summary>
    public static AudioRecordingChannelAssociation ToProto(this AudioRecordingChannelAssociationDto dto)
    {
        return new AudioRecordingChannelAssociation
        {
            SourceChannel = dto.SourceChannel.ToProto(),
            RecordingChannelIndex = dto.RecordingChannelIndex,
            Gain = dto.Gain
        };
    }

    /// <summary>
    /// The channel count is passed in because the stored row always holds 0 for it.
    /// </summary>
    public static AudioRecording ToProto(this AudioRecordingModel model, int numberOfChannels)
    {
        // The engine message is built straight from the row, without a DTO in between. It still
        // uses the same format mapping, and the channel count must come from the caller.
        return new AudioRecording
        {
            RecordingId = model.RecordingId,
            FilePath = model.FilePath,
            NumberOfChannels = numberOfChannels,
            SampleRate = model.SampleRate,
            Format = ToRecordingFormat(model.Format),
            RecordingName = model.RecordingName,
            AutoStart = model.AutoStart,
            MaxDurationSeconds = model.MaxDurationSeconds,
            MaxFileSizeBytes = model.MaxFileSizeBytes,
            SplitFiles = model.SplitFiles,
            SplitDurationSeconds = model.SplitDurationSeconds,
            StartImmediately = model.StartImmediately,
            WriteTimeReference = model.WriteTimeReference
        };
    }

    /// <summary>
    /// Every source channel passes through AudioChannel.ToDto, so a blank label becomes null on
    /// each association.
    /// </summary>
    public static AddInboundChannelsToAudioRecordingRequestDto ToDto(this AddInboundChannelsToAudioRecordingRequest proto)
    {
        // UserData and RecordingId pass straight through, and the associations are rebuilt one by
        // one in the message's order.
        return new AddInboundChannelsToAudioRecordingRequestDto
        {
            UserData = proto.UserData,
            RecordingId = proto.RecordingId,
            ChannelAssociations = proto.ChannelAssociations.Select(c => new AudioRecordingChannelAssociationDto
            {
                SourceChannel = c.SourceChannel.ToDto(),
                RecordingChannelIndex = c.RecordingChannelIndex,
                Gain = c.Gain
            }).ToList()
        };
    }

    public static List<AudioRecordingDto> ToDto(this IEnumerable<AudioRecording> protos)
    {
        return protos.Select(p => p.ToDto()).ToList();
    }

    /// <summary>
    /// Every item goes through the stored-row ToDto, so each loaded recording has 0 channels and no
    /// concealment status.
    /// </summary>
    public static List<AudioRecordingDto> ToDto(this IEnumerable<AudioRecordingModel> models)
    {
        return models.Select(m => m.ToDto()).ToList();
    }

    public static List<AudioRecordingStatusDto> ToDto(this IEnumerable<AudioRecordingStatus> protos)
    {
        return protos.Select(p => p.ToDto()).ToList();
    }
}
