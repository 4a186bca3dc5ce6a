/*
 * Checks a transcriber model, copies its settings onto another model and maps it into the proto
 * message. Problem returns the first failing rule as a user-facing message, or null when every
 * check passes. ToProto trims keyword phrases, so callers are expected to run Problem first to
 * rule out null phrases. CopySettings and ToProto both turn null strings into empty ones and build
 * fresh lists, so the result never shares a list with its source.
 */
using System.Text.RegularExpressions;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Helpers for converting and validating TranscriberModel values into SilverFishStick proto messages.
/// </summary>
public static partial class TranscriberMapping
{
    /// <summary>
    /// Also caps the hotword count and the length of the output folder string.
    /// </summary>
    public const int MaxKeywords = 200;

    /// <summary>
    /// Allows 1 to 100 characters in total: the first must be a letter, digit or underscore, and
    /// the rest may also be dots or hyphens. "base.en" passes, while ".hidden", "-x" and anything
    /// containing '/' fail.
    /// </summary>
    [GeneratedRegex("^[A-Za-z0-9_][A-Za-z0-9_.\\-]{0,99}$")]
    private static partial Regex ModelIdPattern();

    /// <summary>
    /// Null or empty ids are rejected before the regex runs.
    /// </summary>
    public static bool ValidModelId(string? id) => !string.IsNullOrEmpty(id) && ModelIdPattern().IsMatch(id);

    /// <summary>
    /// Relative folder inside the transcript directory: no absolute paths, no '..', no leading dots.
    /// Empty means the directory root.
    /// </summary>
    public static bool SafeRelativeFolder(string? folder)
    {
        // Null or empty stands for the transcript root, so it passes.
        if (string.IsNullOrEmpty(folder)) return true;
        // Backslashes, drive colons and a leading '/' are rejected outright, so only forward-slash
        // relative paths reach the segment check.
        if (folder.Length > MaxKeywords || folder.Contains('\\') || folder.Contains(':') || folder.StartsWith('/')) return false;
        // Every segment must be non-empty, so "a//b" and a trailing "a/" fail. The leading-dot
        // rule already excludes "..", and segments may not contain wildcard, quote or angle
        // characters. "calls/night" passes and "calls/.tmp" fails.
        return folder.Split('/').All(p => p.Length > 0 && p != ".." && !p.StartsWith('.') && p.IndexOfAny(new[] { '\0', '*', '?', '"', '<', '>', '|' }) < 0);
    }

    /// <summary>The first problem with the model, or null when it can be saved and applied.</summary>
    public static string? Problem(TranscriberModel t)
    {
        // This range is exactly the uint range, so the cast in ToProto keeps the value.
        if (t.SessionId is <= 0 or > 0xFFFFFFFFL) return "The session id must be between 1 and 4294967295.";
        if (string.IsNullOrWhiteSpace(t.Name) || t.Name.Length > 100) return "A name of 1 to 100 characters is needed.";
        if (t.SourceAudioEntityModelId is null) return "Choose the channel to transcribe.";
        if (t.Engine is not ((int)SpeechEngine.SherpaOnnx or (int)SpeechEngine.Whisper or (int)SpeechEngine.KeywordsOnly))
            return "Choose an engine.";

        // Keywords may be null, so it is materialised once as a list, with an empty list standing
        // in for null.
        var keywords = t.Keywords?.ToList() ?? new();
        if (t.Engine == (int)SpeechEngine.KeywordsOnly)
        {
            if (keywords.Count == 0) return "Keyword spotting needs at least one keyword.";
            // For keyword-only engines an empty SpotterModelId falls back to ModelId, so a single
            // model id is enough.
            var spotter = string.IsNullOrEmpty(t.SpotterModelId) ? t.ModelId : t.SpotterModelId;
            if (!ValidModelId(spotter)) return "Choose a keyword-spotting model.";
        }
        else if (!ValidModelId(t.ModelId))
        {
            return "Choose a model.";
        }
        // "auto" language detection and translation are both tied to the Whisper engine.
        if (t.Language == "auto" && t.Engine != (int)SpeechEngine.Whisper)
            return "Only Whisper can detect the language.";
        if (t.TranslateToEnglish && t.Engine != (int)SpeechEngine.Whisper)
            return "Only Whisper can translate.";
        if (t.MinConfidence is < 0 or > 1) return "The confidence floor goes from 0 to 1.";
        if (t.Threads is < 0 or > 32) return "Threads go from 0 (automatic) to 32.";
        if (t.BeamSize is < 0 or > 16) return "The beam size goes from 0 (automatic) to 16.";
        if (t.VadThreshold is < 0 or > 1) return "The speech threshold goes from 0 to 1.";
        if (t.VadMaxSegmentMs is < 0 or > 60000) return "The longest segment goes up to 60 seconds.";
        if (t.VadMinSilenceMs < 0 || t.VadMinSpeechMs < 0 || t.VadPaddingMs < 0)
            return "Speech detection times can't be negative.";
        if (keywords.Count > MaxKeywords) return $"At most {MaxKeywords} keywords.";

        // Any int casts without error; an undefined value simply matches neither Spotter nor Both.
        var mode = (KeywordDetectionMode)t.KeywordMode;
        // Other engines get no fallback here: Spotter or Both mode needs its own valid
        // SpotterModelId.
        if (mode is KeywordDetectionMode.Spotter or KeywordDetectionMode.Both
            && t.Engine != (int)SpeechEngine.KeywordsOnly
            && !ValidModelId(t.SpotterModelId))
            return "Choose a keyword-spotting model.";
        foreach (var k in keywords)
        {
            // IsNullOrWhiteSpace also rejects null phrases, which lets the Trim in the duplicate
            // check below run without throwing.
            if (string.IsNullOrWhiteSpace(k.Phrase) || k.Phrase.Length > 100) return "Keywords need 1 to 100 characters.";
            if (k.Sensitivity is < 0 or > 1) return "Keyword sensitivity goes from 0 to 1.";
            if (k.MaxEditDistance is < 0 or > 5) return "Allowed spelling differences go from 0 to 5.";
            if (k.DebounceMs < 0) return "The keyword repeat delay can't be negative.";
        }
        // Duplicates are compared after trimming and lower-casing, so "Alarm " and "alarm" count
        // as the same keyword.
        if (keywords.Select(k => k.Phrase.Trim().ToLowerInvariant()).Distinct().Count() != keywords.Count)
            return "Each keyword can only be listed once.";
        if (!string.IsNullOrEmpty(t.PunctuationModelId) && !ValidModelId(t.PunctuationModelId))
            return "Choose a valid punctuation model.";
        if (t.Hotwords.Count > MaxKeywords || t.Hotwords.Any(h => string.IsNullOrWhiteSpace(h) || h.Length > 100))
            return "Up to 200 hotwords of 1 to 100 characters.";
        if (t.HotwordBoost is < 0 or > 10) return "The hotword boost goes from 0 to 10.";

        // Folder, format and limit checks apply only when saving to disk; otherwise those values
        // pass unchecked but are still mapped by ToProto.
        if (t.SaveToDisk)
        {
            if (!SafeRelativeFolder(t.OutputDirectory)) return "The transcript folder must be a relative path inside transcripts/, without '..' or names starting with a dot.";
            if (t.FileFormats.Count == 0) return "Choose at least one file format.";
            // Format codes 1 to 4 are the only values accepted before the cast to
            // TranscriptFileFormat.
            if (t.FileFormats.Any(f => f is < 1 or > 4)) return "Unknown file format.";
            if (t.RetentionDays < 0 || t.MaxTotalBytes < 0 || t.SplitDurationSeconds < 0)
                return "File limits can't be negative.";
        }
        return null;
    }

    public static Transcriber ToProto(TranscriberModel t, AudioChannel source)
    {
        // The proto's Enabled flag is taken from AutoStart, not from the model's Enabled field.
        var p = new Transcriber
        {
            SessionId = (uint)t.SessionId,
            Name = t.Name,
            SourceChannel = source,
            Engine = (SpeechEngine)t.Engine,
            ModelId = t.ModelId ?? string.Empty,
            Language = t.Language ?? string.Empty,
            Enabled = t.AutoStart,
            Vad = new VadSettings
            {
                Enabled = t.VadEnabled, Threshold = t.VadThreshold, MinSilenceMs = t.VadMinSilenceMs,
                MinSpeechMs = t.VadMinSpeechMs, MaxSegmentMs = t.VadMaxSegmentMs, PaddingMs = t.VadPaddingMs,
            },
            Keywords = new KeywordSettings
            {
                Mode = (KeywordDetectionMode)t.KeywordMode,
                SpotterModelId = t.SpotterModelId ?? string.Empty,
                MatchPartials = t.KeywordMatchPartials,
            },
            Output = new TranscriptOutputSettings
            {
                SaveToDisk = t.SaveToDisk, Directory = t.OutputDirectory ?? string.Empty,
                SplitDurationSeconds = t.SplitDurationSeconds, RetentionDays = t.RetentionDays,
                MaxTotalBytes = t.MaxTotalBytes, IncludePartials = t.IncludePartialsInFiles,
            },
            Advanced = new TranscriberAdvanced
            {
                Threads = t.Threads, BeamSize = t.BeamSize, HotwordBoost = t.HotwordBoost,
                InitialPrompt = t.InitialPrompt ?? string.Empty, MinConfidence = t.MinConfidence,
                PartialResults = t.PartialResults, TranslateToEnglish = t.TranslateToEnglish,
                PunctuationModelId = t.PunctuationModelId ?? string.Empty, WordTimestamps = t.WordTimestamps,
            },
        };
        // Saved keywords are ordered by Id, and keywords without an Id sort last through
        // long.MaxValue. OrderBy is stable, so unsaved ones keep their list order.
        foreach (var k in (t.Keywords ?? new System.Collections.Generic.List<TranscriberKeywordModel>()).OrderBy(k => k.Id ?? long.MaxValue))
            p.Keywords.Keywords.Add(new Keyword
            {
                Phrase = k.Phrase.Trim(), Sensitivity = k.Sensitivity, DebounceMs = k.DebounceMs,
                MaxEditDistance = k.MaxEditDistance,
            });
        // Formats are deduplicated and sorted before the cast, so [3, 1, 3] becomes [1, 3].
        p.Output.Formats.AddRange(t.FileFormats.Distinct().OrderBy(f => f).Select(f => (TranscriptFileFormat)f));
        // Hotwords are trimmed here; Problem has already rejected null or blank ones.
        p.Advanced.Hotwords.AddRange(t.Hotwords.Select(h => h.Trim()));
        return p;
    }

    /// <summary>Copy every user-editable field of one transcriber onto another (the id lines stay as they are).</summary>
    public static void CopySettings(TranscriberModel from, TranscriberModel to)
    {
        to.SessionId = from.SessionId;
        // The name is stored trimmed, so "  Desk " becomes "Desk".
        to.Name = from.Name.Trim();
        to.Enabled = from.Enabled;
        to.AutoStart = from.AutoStart;
        to.SourceAudioEntityModelId = from.SourceAudioEntityModelId;
        to.Engine = from.Engine;
        to.ModelId = from.ModelId ?? string.Empty;
        to.Language = from.Language ?? string.Empty;
        to.VadEnabled = from.VadEnabled;
        to.VadThreshold = from.VadThreshold;
        to.VadMinSilenceMs = from.VadMinSilenceMs;
        to.VadMinSpeechMs = from.VadMinSpeechMs;
        to.VadMaxSegmentMs = from.VadMaxSegmentMs;
        to.VadPaddingMs = from.VadPaddingMs;
        to.KeywordMode = from.KeywordMode;
        to.SpotterModelId = from.SpotterModelId ?? string.Empty;
        to.KeywordMatchPartials = from.KeywordMatchPartials;
        to.SaveToDisk = from.SaveToDisk;
        // ToList gives the target its own list, so later edits to one model's formats or hotwords
        // don't reach the other.
        to.FileFormats = from.FileFormats.ToList();
        to.OutputDirectory = from.OutputDirectory ?? string.Empty;
        to.SplitDurationSeconds = from.SplitDurationSeconds;
        to.RetentionDays = from.RetentionDays;
        to.MaxTotalBytes = from.MaxTotalBytes;
        to.IncludePartialsInFiles = from.IncludePartialsInFiles;
        to.Threads = from.Threads;
        to.BeamSize = from.BeamSize;
        to.Hotwords = from.Hotwords.ToList();
        to.HotwordBoost = from.HotwordBoost;
        to.InitialPrompt = from.InitialPrompt ?? string.Empty;
        to.MinConfidence = from.MinConfidence;
        to.PartialResults = from.PartialResults;
        to.TranslateToEnglish = from.TranslateToEnglish;
        to.PunctuationModelId = from.PunctuationModelId ?? string.Empty;
        to.WordTimestamps = from.WordTimestamps;
        // Keywords are rebuilt as new objects with trimmed phrases and no Id, so the target's
        // keyword entries never point at the source's entries.
        to.Keywords.Clear();
        foreach (var k in from.Keywords ?? new System.Collections.Generic.List<TranscriberKeywordModel>())
            to.Keywords.Add(new TranscriberKeywordModel
            {
                Phrase = k.Phrase.Trim(), Sensitivity = k.Sensitivity, DebounceMs = k.DebounceMs, MaxEditDistance = k.MaxEditDistance,
            });
    }
}
