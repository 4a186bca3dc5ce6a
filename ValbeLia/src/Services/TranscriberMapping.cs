/*
 * Validates transcriber settings entered by an admin, turns a stored transcriber row into the
 * protobuf message sent for it, and copies edited settings onto a stored row. Problem runs its
 * checks in a fixed order and returns the message of the first failure, or null. ToProto and
 * CopySettings depend on the ranges Problem enforces; for example, the session id must fit the
 * uint cast. CopySettings replaces the target's keywords with fresh rows, so they carry no ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Maps transcriber rows to protobuf messages, and validates admin input.
/// </summary>
public static partial class TranscriberMapping
{
    /// <summary>Keyword cap.</summary>
    public const int MaxKeywords = 200;

    // Model identities are short safe tokens.
    [GeneratedRegex(@"^[A-Za-z0-9_][A-Za-z0-9_.\-]{0,99}$")]
    private static partial Regex ModelIdPattern();

    /// <summary>
    /// Accepts 1 to 100 characters, where the first is a letter, digit or underscore and the rest
    /// may also use dot or hyphen. So "en-small.v2" passes, while ".hidden" or "a/b" fail. Null and
    /// empty are rejected before the regex runs.
    /// </summary>
    public static bool ValidModelId(string? id) =>
        !string.IsNullOrEmpty(id) && ModelIdPattern().IsMatch(id);

    /// <summary>True when the folder is a relative path inside the store root.</summary>
    public static bool SafeRelativeFolder(string? folder)
    {
        // A null or empty folder is accepted.
        if (string.IsNullOrEmpty(folder)) return true;
        // Rejects folders longer than 200 characters (the cap reuses MaxKeywords), any backslash
        // or colon, and absolute paths that start with a slash.
        if (folder.Length > MaxKeywords || folder.Contains('\\') || folder.Contains(':') || folder.StartsWith('/'))
            return false;
        // Each slash-separated segment must be non-empty, must not start with a dot (which also
        // excludes ".."), and must hold none of the listed characters. "calls/night" passes, but
        // "calls/../x" and "calls/" fail, because the trailing slash yields an empty segment.
        return folder.Split('/').All(p =>
            p.Length > 0 && p != ".." && !p.StartsWith('.') && p.IndexOfAny(new[] { '\0', '*', '?', '"', '<', '>', '|' }) < 0);
    }

    /// <summary>Returns the first problem with a transcriber, or null when it is valid.</summary>
    public static string? Problem(TranscriberModel t)
    {
        // Zero is rejected, and the upper bound keeps the (uint) cast in ToProto lossless.
        if (t.SessionId <= 0 || t.SessionId > uint.MaxValue)
            return "The session id must be between 1 and 4294967295.";
        // A whitespace-only name fails here. Length is measured before CopySettings trims it.
        if (string.IsNullOrWhiteSpace(t.Name) || t.Name.Length > 100)
            return "A name of 1 to 100 characters is needed.";
        if (t.SourceAudioEntityModelId == null)
            return "Choose the channel to transcribe.";

        // Casting an integer to an enum never fails for unknown values, so the three accepted
        // engines are checked explicitly.
        var engine = (SpeechEngine)t.Engine;
        if (engine != SpeechEngine.SherpaOnnx && engine != SpeechEngine.Whisper &&
            engine != SpeechEngine.KeywordsOnly)
            return "Choose an engine.";

        // A null keyword list counts as empty.
        var keywords = (t.Keywords ?? new List<TranscriberKeywordModel>()).ToList();
        if (engine == SpeechEngine.KeywordsOnly)
        {
            if (keywords.Count == 0)
                return "Keyword spotting needs at least one keyword.";
            // Keyword-only transcribers may leave SpotterModelId empty and fall back to ModelId.
            // With SpotterModelId "" and ModelId "kws-a", "kws-a" is the id validated.
            var modelId = string.IsNullOrEmpty(t.SpotterModelId) ? t.ModelId : t.SpotterModelId;
            if (!ValidModelId(modelId))
                return "Choose a keyword-spotting model.";
        }
        else if (!ValidModelId(t.ModelId))
        {
            // Every other engine needs a valid main ModelId.
            return "Choose a model.";
        }
        // Automatic language detection and translation are allowed only with Whisper.
        if (t.Language == "auto" && engine != SpeechEngine.Whisper)
            return "Only Whisper can detect the language.";
        if (t.TranslateToEnglish && engine != SpeechEngine.Whisper)
            return "Only Whisper can translate.";

        // The "is < 0 or > 1" pattern keeps both bounds inclusive, so 0 and 1 are valid.
        if (t.MinConfidence is < 0 or > 1) return "The confidence floor goes from 0 to 1.";

        // Zero stays valid for threads and beam size, and the upper bounds 32 and 16 are
        // inclusive.
        if (t.Threads is < 0 or > 32) return "Threads go from 0 (automatic) to 32.";
        if (t.BeamSize is < 0 or > 16) return "The beam size goes from 0 (automatic) to 16.";

        if (t.VadThreshold is < 0 or > 1) return "The speech threshold goes from 0 to 1.";
        // Only the longest segment has an upper bound (60000 ms is allowed). The other
        // speech-detection times just have to be non-negative.
        if (t.VadMaxSegmentMs is < 0 or > 60000) return "The longest segment goes up to 60 seconds.";
        if (t.VadMinSilenceMs < 0 || t.VadMinSpeechMs < 0 || t.VadPaddingMs < 0)
            return "Speech detection times can't be negative.";

        // An empty list was already rejected above for keyword-only engines, so only the upper cap
        // applies here.
        if (keywords.Count > MaxKeywords) return $"At most {MaxKeywords} keywords.";

        var mode = (KeywordDetectionMode)t.KeywordMode;
        if (mode == KeywordDetectionMode.Spotter || mode == KeywordDetectionMode.Both)
        {
            // Keyword-only engines already had their spotter model checked above, with its ModelId
            // fallback, so they skip this stricter check.
            if (engine != SpeechEngine.KeywordsOnly && !ValidModelId(t.SpotterModelId))
                return "Choose a keyword-spotting model.";
        }

        // This loop runs before the duplicate check, so every Phrase is known to be non-null
        // there.
        foreach (var k in keywords)
        {
            if (string.IsNullOrWhiteSpace(k.Phrase) || k.Phrase.Length > 100)
                return "Keywords need 1 to 100 characters.";
            if (k.Sensitivity is < 0 or > 1) return "Keyword sensitivity goes from 0 to 1.";
            if (k.MaxEditDistance is < 0 or > 5) return "Allowed spelling differences go from 0 to 5.";
            if (k.DebounceMs < 0) return "The keyword repeat delay can't be negative.";
        }

        // Phrases are trimmed and lower-cased before comparison, so " Alarm" and "alarm" collide.
        // A distinct count smaller than the list count means a duplicate.
        if (keywords.Select(k => k.Phrase.Trim().ToLowerInvariant()).Distinct().Count() != keywords.Count)
            return "Each keyword can only be listed once.";

        // The punctuation model is optional. An empty id skips the check.
        if (!string.IsNullOrEmpty(t.PunctuationModelId) && !ValidModelId(t.PunctuationModelId))
            return "Choose a valid punctuation model.";

        // Hotwords allow up to 200 entries, matching MaxKeywords, and each must be 1 to 100
        // non-blank characters.
        if (t.Hotwords.Count > MaxKeywords || t.Hotwords.Any(h => string.IsNullOrWhiteSpace(h) || h.Length > 100))
            return "Up to 200 hotwords of 1 to 100 characters.";
        if (t.HotwordBoost is < 0 or > 10) return "The hotword boost goes from 0 to 10.";

        // Folder and file limits are checked only when saving to disk. Otherwise their stored
        // values pass unchecked.
        if (t.SaveToDisk)
        {
            if (!SafeRelativeFolder(t.OutputDirectory))
                return "The transcript folder must be a relative path inside transcripts/, without '..' or names starting with a dot.";
            if (t.FileFormats.Count == 0)
                return "Choose at least one file format.";
            // Format codes 1 to 4 are the accepted set, and ToProto casts them to
            // TranscriptFileFormat.
            if (t.FileFormats.Any(f => f < 1 || f > 4))
                return "Unknown file format.";
            if (t.RetentionDays < 0 || t.MaxTotalBytes < 0 || t.SplitDurationSeconds < 0)
                return "File limits can't be negative.";
        }

        return null;
    }

    /// <summary>Builds the message pushed for one transcriber.</summary>
    public static Protos.Transcriber ToProto(TranscriberModel t, AudioChannel source)
    {
        // Null optional strings become empty, because Google.Protobuf string fields reject null.
        // Enabled is taken from AutoStart, not from the row's Enabled field.
        var msg = new Protos.Transcriber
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
                Enabled = t.VadEnabled,
                Threshold = t.VadThreshold,
                MinSilenceMs = t.VadMinSilenceMs,
                MinSpeechMs = t.VadMinSpeechMs,
                MaxSegmentMs = t.VadMaxSegmentMs,
                PaddingMs = t.VadPaddingMs,
            },
            Keywords = new KeywordSettings
            {
                Mode = (KeywordDetectionMode)t.KeywordMode,
                SpotterModelId = t.SpotterModelId ?? string.Empty,
                MatchPartials = t.KeywordMatchPartials,
            },
            Output = new TranscriptOutputSettings
            {
                SaveToDisk = t.SaveToDisk,
                Directory = t.OutputDirectory ?? string.Empty,
                SplitDurationSeconds = t.SplitDurationSeconds,
                RetentionDays = t.RetentionDays,
                MaxTotalBytes = t.MaxTotalBytes,
                IncludePartials = t.IncludePartialsInFiles,
            },
            Advanced = new TranscriberAdvanced
            {
                Threads = t.Threads,
                BeamSize = t.BeamSize,
                HotwordBoost = t.HotwordBoost,
                InitialPrompt = t.InitialPrompt ?? string.Empty,
                MinConfidence = t.MinConfidence,
                PartialResults = t.PartialResults,
                TranslateToEnglish = t.TranslateToEnglish,
                PunctuationModelId = t.PunctuationModelId ?? string.Empty,
                WordTimestamps = t.WordTimestamps,
            },
        };

        // Keywords are ordered by id, with unsaved ones (null id) last. OrderBy is stable, so
        // unsaved keywords keep their list order. Ids 7, null and 3 come out as 3, 7, null.
        foreach (var k in (t.Keywords ?? new List<TranscriberKeywordModel>()).OrderBy(k => k.Id ?? long.MaxValue))
        {
            msg.Keywords.Keywords.Add(new Protos.Keyword
            {
                Phrase = k.Phrase.Trim(),
                Sensitivity = k.Sensitivity,
                DebounceMs = k.DebounceMs,
                MaxEditDistance = k.MaxEditDistance,
            });
        }

        // Duplicate format codes are dropped and the rest sorted, so [3, 1, 3] is sent as 1, 3.
        msg.Output.Formats.AddRange(t.FileFormats.Distinct().OrderBy(f => f)
            .Select(f => (TranscriptFileFormat)f));
        // Hotwords are trimmed but not de-duplicated.
        msg.Advanced.Hotwords.AddRange(t.Hotwords.Select(h => h.Trim()));

        return msg;
    }

    /// <summary>Copies the editable settings, leaving bookkeeping fields alone.</summary>
    public static void CopySettings(TranscriberModel from, TranscriberModel to)
    {
        // Only the fields assigned below change. Every other member of the target keeps its value.
        to.SessionId = from.SessionId;
        to.Name = from.Name.Trim();
        // Both flags are copied, although ToProto sends AutoStart as the message's Enabled.
        to.Enabled = from.Enabled;
        to.AutoStart = from.AutoStart;
        to.SourceAudioEntityModelId = from.SourceAudioEntityModelId;
        to.Engine = from.Engine;
        // Null optional strings are stored as empty, matching what ToProto sends.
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
        // ToList gives the target its own list, so later edits to the source list don't reach it.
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

        // Clearing first makes the source's keywords replace the target's rather than add to them.
        to.Keywords.Clear();
        foreach (var k in from.Keywords ?? new List<TranscriberKeywordModel>())
        {
            // The new rows carry only the phrase and three tuning values, so their Id stays null
            // and ToProto keeps them in this order.
            to.Keywords.Add(new TranscriberKeywordModel
            {
                Phrase = k.Phrase.Trim(),
                Sensitivity = k.Sensitivity,
                DebounceMs = k.DebounceMs,
                MaxEditDistance = k.MaxEditDistance,
            });
        }
    }
}
