namespace ValbeLia.Services;

using Models;
using Protos;

/// <summary>
/// Party line transcription: the panel's request shape and the line row <-> RPC conversion.
/// Kept apart from the per-user logic, which works on a full <see cref="TranscriptionDto"/>.
/// </summary>
public class PartyLineTranscriptionDto
{
    /// <summary>Always use a real-time model — a file model can't work a live line.</summary>
    public bool Enabled { get; set; }
    public string? ModelId { get; set; }
    public string? Language { get; set; }

    /// <summary>Live captions on by default: they are the point of transcribing a line.</summary>
    public bool PartialResults { get; set; } = true;
    public bool SaveToDisk { get; set; }
    public List<int> FileFormats { get; set; } = new();
    /// <summary>Days to keep saved files.</summary>
    public int RetentionDays { get; set; }
    public List<string> Hotwords { get; set; } = new();
    public float MinConfidence { get; set; }
}

/// <summary>
/// Problem validates a request, Apply stores it on a row, Copy mirrors rows, and ToProto builds
/// what the node receives. Apply does not call Problem, so callers must.
/// </summary>
public static class PartyLineTranscriptionMapping
{
    /// <summary>A user-facing reason the request is unusable, or null when it is fine.</summary>
    public static string Problem(PartyLineTranscriptionDto dto)
    {
        // A disabled request passes whatever its other fields hold, and Apply still stores them.
        if (dto is null || !dto.Enabled) return null;

        if (!TranscriberMapping.ValidModelId(dto.ModelId))
            return "Choose a real-time speech model for the party line.";
        // A null language counts as empty. The length is checked before the "auto" rule.
        if ((dto.Language ?? "").Length > 16) return "The language code is too long.";
        // Detection needs a file model's full context; a party line only ever has real-time ones.
        if (dto.Language == "auto")
            return "Party lines use real-time models, which can't detect the language.";
        if (dto.MinConfidence is < 0 or > 1) return "The confidence floor goes from 0 to 1.";
        if (dto.RetentionDays < 0) return "File limits can't be negative.";

        // Codes 1 to 4 are later cast directly to TranscriptFileFormat in ToProto.
        if (dto.FileFormats.Any(f => f is < 1 or > 4)) return "Unknown file format.";
        if (dto.SaveToDisk && dto.FileFormats.Count == 0)
            return "Choose at least one file format.";

        // Length counts untrimmed text, so padding counts toward the 100-character limit.
        if (dto.Hotwords.Count > 200 || dto.Hotwords.Any(h => string.IsNullOrWhiteSpace(h) || h.Length > 100))
            return "Up to 200 hotwords of 1 to 100 characters.";

        return null;
    }

    /// <summary>Copy the request onto a line row, trimmed and de-duplicated.</summary>
    public static void Apply(PartyLineTranscriptionDto dto, PartyLineModel model)
    {
        model.TranscriptionEnabled = dto.Enabled;
        // Null becomes an empty string, so a stored row never holds null here.
        model.TranscriptionModelId = dto.ModelId?.Trim() ?? string.Empty;
        model.TranscriptionLanguage = dto.Language?.Trim() ?? string.Empty;
        model.TranscriptionPartialResults = dto.PartialResults;
        model.TranscriptionSaveToDisk = dto.SaveToDisk;
        // Sorted and unique so equal choices store identically; [3, 1, 3] becomes [1, 3].
        model.TranscriptionFileFormats = [.. dto.FileFormats.Distinct().OrderBy(f => f)];
        model.TranscriptionRetentionDays = dto.RetentionDays;
        // Hotwords are trimmed and empties dropped, but duplicates are kept, unlike formats.
        model.TranscriptionHotwords = [.. dto.Hotwords.Select(h => h.Trim()).Where(h => h.Length > 0)];
        model.TranscriptionMinConfidence = dto.MinConfidence;
    }

    /// <summary>Make both rows hold the same settings (an add on two servers).</summary>
    public static void Copy(PartyLineModel from, PartyLineModel to)
    {
        to.TranscriptionEnabled = from.TranscriptionEnabled;
        to.TranscriptionModelId = from.TranscriptionModelId;
        to.TranscriptionLanguage = from.TranscriptionLanguage;
        to.TranscriptionPartialResults = from.TranscriptionPartialResults;
        to.TranscriptionSaveToDisk = from.TranscriptionSaveToDisk;
        // New lists, so later edits to one row never reach the other.
        to.TranscriptionFileFormats = [.. from.TranscriptionFileFormats];
        to.TranscriptionRetentionDays = from.TranscriptionRetentionDays;
        to.TranscriptionHotwords = [.. from.TranscriptionHotwords];
        to.TranscriptionMinConfidence = from.TranscriptionMinConfidence;
    }

    /// <summary>What the node starts transcribing with. Null means nothing to do.</summary>
    public static PartyLineTranscription ToProto(PartyLineModel model)
    {
        // A row whose stored model id no longer passes ValidModelId produces null, the same as
        // disabled.
        if (!model.TranscriptionEnabled || !TranscriberMapping.ValidModelId(model.TranscriptionModelId))
            return null;

        var p = new PartyLineTranscription
        {
            Enabled = true,
            ModelId = model.TranscriptionModelId,
            Language = model.TranscriptionLanguage ?? string.Empty,
            // A live transcriber gates decode on speech, so a line with dead air costs nothing.
            Vad = new VadSettings { Enabled = true },
            PartialResults = model.TranscriptionPartialResults,
            SaveToDisk = model.TranscriptionSaveToDisk,
            RetentionDays = model.TranscriptionRetentionDays,
            MinConfidence = model.TranscriptionMinConfidence
        };
        // Formats are sorted and de-duplicated again for rows not written by Apply. Values are
        // cast unchecked.
        p.Formats.AddRange(model.TranscriptionFileFormats.Distinct().OrderBy(f => f)
            .Select(f => (TranscriptFileFormat)f));
        p.Hotwords.AddRange(model.TranscriptionHotwords);
        return p;
    }
}
