/*
 * Checks and converts party line transcription settings between an editable DTO, the stored
 * PartyLineModel and the protobuf PartyLineTranscription. Problem returns the first user-facing
 * error message, or null. Apply writes a DTO into a model with trimming, sorting and
 * de-duplication. Copy clones settings between models, and ToProto builds the outgoing message or
 * null. Apply does not call Problem itself, so validation has to happen before it.
 */
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    public class PartyLineTranscriptionDto
    {
        public bool Enabled { get; set; }
        public string ModelId { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Partial results default to on, and both lists start empty rather than null.
        /// </summary>
        public bool PartialResults { get; set; } = true;
        public bool SaveToDisk { get; set; }
        public List<int> FileFormats { get; set; } = new();
        public int RetentionDays { get; set; }
        public List<string> Hotwords { get; set; } = new();
        public float MinConfidence { get; set; }
    }

    // Validation of enabled transcription settings, and the single
    // DTO -> model writer.
    public static class PartyLineTranscriptionMapping
    {
        public static string Problem(PartyLineTranscriptionDto dto)
        {
            // Disabled or missing settings are not validated, so any values in them pass.
            // Otherwise the first failing check below decides the single message returned.
            if (dto == null || !dto.Enabled) return null;
            if (!TranscriberMapping.ValidModelId(dto.ModelId))
                return "Choose a real-time speech model for the party line.";
            if ((dto.Language ?? "").Length > 16) return "The language code is too long.";
            // This is an exact, case-sensitive match on the untrimmed value, so "AUTO" would pass
            // this check.
            if (dto.Language == "auto")
                return "Party lines use real-time models, which can't detect the language.";
            var minConfidence = dto.MinConfidence;
            if (minConfidence < 0 || minConfidence > 1)
                return "The confidence floor goes from 0 to 1.";
            if (dto.RetentionDays < 0) return "File limits can't be negative.";
            // Formats are numbered 1 to 4, so [1, 5] fails here.
            if (dto.FileFormats.Any(f => f < 1 || f > 4)) return "Unknown file format.";
            if (dto.SaveToDisk && dto.FileFormats.Count == 0)
                return "Choose at least one file format.";
            // Length is measured before trimming, and a null or blank entry fails. For example,
            // 201 entries, or one entry of 101 characters, is rejected.
            if (dto.Hotwords.Count > 200 || dto.Hotwords.Any(h =>
                string.IsNullOrWhiteSpace(h) || h.Length > 100))
                return "Up to 200 hotwords of 1 to 100 characters.";
            return null;
        }

        public static void Apply(PartyLineTranscriptionDto dto, PartyLineModel model)
        {
            model.TranscriptionEnabled = dto.Enabled;
            model.TranscriptionModelId = dto.ModelId?.Trim() ?? string.Empty;
            model.TranscriptionLanguage = dto.Language?.Trim() ?? string.Empty;
            model.TranscriptionPartialResults = dto.PartialResults;
            model.TranscriptionSaveToDisk = dto.SaveToDisk;
            // Duplicates are dropped and the rest sorted, so [3, 1, 3] becomes [1, 3].
            model.TranscriptionFileFormats = dto.FileFormats.Distinct().OrderBy(f => f).ToList();
            model.TranscriptionRetentionDays = dto.RetentionDays;
            // Each hotword is trimmed and blanks are dropped, so [" a ", " "] becomes ["a"].
            model.TranscriptionHotwords = dto.Hotwords
                .Select(h => h.Trim()).Where(h => h.Length > 0).ToList();
            model.TranscriptionMinConfidence = dto.MinConfidence;
        }

        // A plain copy between two models. Unlike Apply it does no trimming
        // and no removal of empty hotwords.
        public static void Copy(PartyLineModel from, PartyLineModel to)
        {
            to.TranscriptionEnabled = from.TranscriptionEnabled;
            to.TranscriptionModelId = from.TranscriptionModelId;
            to.TranscriptionLanguage = from.TranscriptionLanguage;
            to.TranscriptionPartialResults = from.TranscriptionPartialResults;
            to.TranscriptionSaveToDisk = from.TranscriptionSaveToDisk;
            // ToList gives the target its own lists, so later edits to one model's lists do not
            // change the other's.
            to.TranscriptionFileFormats = from.TranscriptionFileFormats.ToList();
            to.TranscriptionRetentionDays = from.TranscriptionRetentionDays;
            to.TranscriptionHotwords = from.TranscriptionHotwords.ToList();
            to.TranscriptionMinConfidence = from.TranscriptionMinConfidence;
        }

        public static PartyLineTranscription ToProto(PartyLineModel model)
        {
            // Only an enabled setup with a valid real-time model is sent;
            // otherwise the whole block stays absent.
            if (!model.TranscriptionEnabled || !TranscriberMapping.ValidModelId(model.TranscriptionModelId))
                return null;
            var transcription = new PartyLineTranscription
            {
                Enabled = true,
                ModelId = model.TranscriptionModelId,
                Language = model.TranscriptionLanguage ?? string.Empty,
                // Party lines always have the detector on.
                Vad = new VadSettings { Enabled = true },
                PartialResults = model.TranscriptionPartialResults,
                SaveToDisk = model.TranscriptionSaveToDisk,
                RetentionDays = model.TranscriptionRetentionDays,
                MinConfidence = model.TranscriptionMinConfidence,
            };
            // Stored ints are de-duplicated, sorted and cast to the enum without a range check.
            // For example, [2, 2, 1] is sent as formats 1 and 2.
            transcription.Formats.AddRange(model.TranscriptionFileFormats.Distinct().OrderBy(f => f)
                .Select(f => (TranscriptFileFormat)f));
            transcription.Hotwords.AddRange(model.TranscriptionHotwords);
            return transcription;
        }
    }
}
