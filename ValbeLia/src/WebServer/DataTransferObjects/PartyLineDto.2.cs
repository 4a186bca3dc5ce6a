/*
 * Party line DTO with mappings from the proto message and from the stored model, plus a mapping
 * back to the proto. Transcription settings and the scheduled-event origin are only read in; the
 * outgoing proto carries name, id, page and categories.
 */
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class PartyLineDto
    {
        public uint PartyLineId { get; set; }
        public string PartyLineName { get; set; } = string.Empty;
        public string Page { get; set; } = string.Empty;
        public List<string> Categories { get; set; } = new();
        public bool TranscriptionEnabled { get; set; }
        public string? TranscriptionModelId { get; set; }
        public ScheduledEventOriginDto? ScheduledEvent { get; set; }
    }

    public static class PartyLineDtoExtensions
    {
        public static List<PartyLineDto> ToDto(this List<Protos.PartyLine> partyLines) =>
            partyLines.Select(p => p.ToDto()).ToList();

        /// <summary>
        /// A missing Transcription message counts as disabled. The model id is passed on only when
        /// transcription is enabled, so an id on a disabled line is dropped. The scheduled event is
        /// derived from the line's activators.
        /// </summary>
        public static PartyLineDto ToDto(this Protos.PartyLine partyLine) => new PartyLineDto
        {
            PartyLineName = partyLine.PartyLineName,
            PartyLineId = partyLine.PartyLineId,
            Page = partyLine.Page,
            Categories = partyLine.Categories.ToList(),
            TranscriptionEnabled = partyLine.Transcription?.Enabled ?? false,
            TranscriptionModelId = (partyLine.Transcription?.Enabled ?? false) ? partyLine.Transcription.ModelId : null,
            ScheduledEvent = ScheduledEventOriginDto.Of(partyLine.Activators),
        };

        /// <summary>
        /// A null Id becomes 0 and null categories become an empty list. ScheduledEvent is not set
        /// here, so it stays null.
        /// </summary>
        public static PartyLineDto ToDto(this PartyLineModel model) => new PartyLineDto
        {
            PartyLineName = model.Label,
            PartyLineId = (uint)model.Id.GetValueOrDefault(),
            Page = model.Page ?? string.Empty,
            Categories = model.PartyLineCategories?.Select(c => c.Category).ToList() ?? new List<string>(),
            // The model id is cleared when the line isn't transcribed.
            TranscriptionEnabled = model.TranscriptionEnabled,
            TranscriptionModelId = model.TranscriptionEnabled ? model.TranscriptionModelId : null,
        };

        public static List<PartyLineDto> ToDto(this List<PartyLineModel> models) =>
            models.Select(m => m.ToDto()).ToList();

        public static List<Protos.PartyLine> ToProto(this List<PartyLineDto> partyLines) =>
            partyLines.Select(p => p.ToProto()).ToList();

        /// <summary>
        /// Transcription and the scheduled event are not copied into the proto; categories go into
        /// the repeated field with AddRange.
        /// </summary>
        public static Protos.PartyLine ToProto(this PartyLineDto partyLine)
        {
            var proto = new Protos.PartyLine
            {
                PartyLineName = partyLine.PartyLineName,
                PartyLineId = partyLine.PartyLineId,
                Page = partyLine.Page,
            };
            proto.Categories.AddRange(partyLine.Categories);
            return proto;
        }
    }
}
