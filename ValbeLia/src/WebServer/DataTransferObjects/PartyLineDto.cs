/*
 * Maps party lines between protobuf messages, domain models and the web DTO through extension
 * methods, with list overloads that convert each element in order. Transcription fields are
 * normalized on the way in: a model id is kept only when transcription is enabled.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class PartyLineDto
{
    public uint PartyLineId { get; set; }
    public string PartyLineName { get; set; } = string.Empty;
    public string Page { get; set; } = string.Empty;
    public List<string> Categories { get; set; } = [];

    /// <summary>
    /// When true, the server transcribes everything said on this line.
    /// </summary>
    public bool TranscriptionEnabled { get; set; }

    /// <summary>
    /// The Whisper CTranslate2 model for transcription, or <see langword="null"/> when following
    /// the server default.
    /// </summary>
    public string? TranscriptionModelId { get; set; }

    /// <summary>
    /// The schedule that activates this line, or <see langword="null"/> when it is switched
    /// manually.
    /// </summary>
    public ScheduledEventOriginDto? ScheduledEvent { get; set; }
}

public static class PartyLineDtoExtensions
{
    public static List<PartyLineDto> ToDto(this List<ValbeLia.Protos.PartyLine> partyLines)
        => partyLines.Select(p => p.ToDto()).ToList();

    /// <summary>
    /// A missing Transcription message reads as disabled. The model id is copied only when Enabled
    /// is true, so a disabled line always reports null here, even if the proto holds an id.
    /// </summary>
    public static PartyLineDto ToDto(this ValbeLia.Protos.PartyLine partyLine) => new()
    {
        PartyLineName = partyLine.PartyLineName,
        PartyLineId = partyLine.PartyLineId,
        Page = partyLine.Page,
        Categories = [.. partyLine.Categories],
        TranscriptionEnabled = partyLine.Transcription?.Enabled ?? false,
        TranscriptionModelId = partyLine.Transcription?.Enabled == true ? partyLine.Transcription.ModelId : null,
        ScheduledEvent = ScheduledEventOriginDto.Of(partyLine.Activators)
    };

    /// <summary>
    /// A null model Id becomes 0 and a null Page becomes an empty string. ScheduledEvent is never
    /// set here, so it stays null.
    /// </summary>
    public static PartyLineDto ToDto(this ValbeLia.Models.PartyLineModel model) => new()
    {
        PartyLineName = model.Label,
        PartyLineId = (uint)(model.Id ?? 0),
        Page = model.Page ?? string.Empty,
        Categories = [.. model.Categories],
        TranscriptionEnabled = model.TranscriptionEnabled,
        TranscriptionModelId = model.TranscriptionEnabled ? model.TranscriptionModelId : null
    };

    public static List<PartyLineDto> ToDto(this List<ValbeLia.Models.PartyLineModel> models)
        => models.Select(m => m.ToDto()).ToList();

    public static List<ValbeLia.Protos.PartyLine> ToProto(this List<PartyLineDto> partyLines)
        => partyLines.Select(p => p.ToProto()).ToList();

    /// <summary>
    /// Writes only name, id, page and categories; transcription settings and the schedule are not
    /// part of the resulting proto.
    /// </summary>
    public static ValbeLia.Protos.PartyLine ToProto(this PartyLineDto partyLine)
    {
        var proto = new ValbeLia.Protos.PartyLine
        {
            PartyLineName = partyLine.PartyLineName,
            PartyLineId = partyLine.PartyLineId,
            Page = partyLine.Page
        };
        // Protobuf repeated fields have no setter, so categories are appended to the collection
        // the message already owns.
        proto.Categories.AddRange(partyLine.Categories);

        return proto;
    }
}
