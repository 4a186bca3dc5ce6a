using ValbeLia.Protos;
using System.Linq;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// One word inside a transcript segment — the text plus its span in unix ms (so the
    /// client can seek to exactly this word) and the engine's confidence. Mirrors the
    /// proto <c>TranscriptWord</c>.
    /// </summary>
    public class TranscriptWordDto
    {
        public string Text { get; set; } = "";

        public long StartUnixMs { get; set; }

        public long EndUnixMs { get; set; }

        public float Confidence { get; set; }
    }

    /// <summary>
    /// One piece of recognized text, decoded off
    /// <c>GET /api/transcriber/{id}/segments</c>. Mirrors the proto
    /// <c>TranscriptSegment</c>.
    /// </summary>
    public class TranscriptSegmentDto
    {
        public uint SessionId { get; set; }

        /// <summary>
        /// String form so JSON consumers don't drop precision past 2^53.
        /// </summary>
        public string SegmentId { get; set; } = "";

        public bool IsFinal { get; set; }

        public string Text { get; set; } = "";

        public long StartUnixMs { get; set; }

        public long EndUnixMs { get; set; }

        /// <summary>
        /// Null when the engine didn't produce a confidence — distinct from 0
        /// ("very unsure"), which would otherwise filter as a low-confidence
        /// segment.
        /// </summary>
        public float? Confidence { get; set; }

        /// <summary>
        /// The per-word breakdown of this segment, with its own timing. Empty when the engine
        /// doesn't produce it.
        /// </summary>
        public List<TranscriptWordDto> Words { get; set; } = new();

        /// <summary>
        /// The BCP-47 language of this segment. Always present — in translation mode it's the
        /// configured output language, and typically the SAME on consecutive segments, so a
        /// client groups/merges on it rather than treating a new language as a new segment.
        /// </summary>
        public string? Language { get; set; }

        /// <summary>True when the translation didn't carry the source words across, so <see cref="Words"/> — which index the source text — can't be trusted for this segment.</summary>
        public bool Translated { get; set; }

        /// <summary>
        /// True when its timestamps sit on the AES67 word clock — comparable across sources, so
        /// the party line merges by Start.
        /// </summary>
        public bool ClockLocked { get; set; }

        /// <summary>
        /// SegmentId is formatted with the invariant culture so the string never picks up
        /// culture-specific formatting.
        /// </summary>
        public static TranscriptSegmentDto From(TranscriptSegment s) => new()
        {
            SessionId = s.SessionId,
            SegmentId = s.SegmentId.ToString(System.Globalization.CultureInfo.InvariantCulture),
            IsFinal = s.IsFinal,
            Text = s.Text,
            StartUnixMs = s.StartUnixMs,
            EndUnixMs = s.EndUnixMs,
            // proto3 HasX, generated for `optional float confidence` — false means
            // the engine declined to score this segment; null vs 0.0 keeps that
            // signal in the JSON instead of conflating them.
            Confidence = s.HasConfidence ? s.Confidence : null,
            Language = string.IsNullOrEmpty(s.Language) ? null : s.Language,
            Translated = s.Translated,
            ClockLocked = s.ClockLocked,
            Words = s.Words.Select(w => new TranscriptWordDto
            {
                Text = w.Text,
                // per-word timing rides in SOURCE-MEDIA nanoseconds on its own axis; the
                // segment's own start_unix_ns is that same point on the clock, so a word's clock
                // time is that anchor plus its offset from the segment start.
                StartUnixMs = s.StartUnixMs + (w.StartMediaNs - s.StartMediaNs) / 1_000_000,
                EndUnixMs = s.StartUnixMs + (w.EndMediaNs - s.StartMediaNs) / 1_000_000,
                Confidence = w.Confidence,
            }).ToList(),
        };
    }

    /// <summary>
    /// One finalized-or-partial sentence off a party line's merged transcript stream.
    /// Mirrors the proto <c>PartyLineTranscriptSegment</c>.
    ///
    /// <c>Key</c> is <c>{SpeakerCoreId}:{SessionId}:{SegmentId}</c> for this run's current
    /// LIFETIME, not for the (line, slot) or (line, membership) — across restarts the same logical
    /// slot-holder gets a different transcription session / a wrapped-around segment id, so those
    /// are intentionally not used as the identity. The frontend pairs a segment with the
    /// latest FINAL <c>keyword-hit</c> for this core by that same composite.
    /// </summary>
    public class PartyLineTranscriptSegmentDto
    {
        public uint PartyLineId { get; set; }

        /// <summary>
        /// Identifies this utterance on the merged stream and lets the UI pair a finalized
        /// sentence with a later keyword hit for the same core.
        /// </summary>
        public string Key { get; set; } = "";

        /// <summary>
        /// The display name of the intercom member whose audio the transcriber ran over.
        /// Labels every sentence, partial or FINAL, as who said it.
        /// </summary>
        public string Speaker { get; set; } = "";

        /// <summary>
        /// Stable member identity — a junction id, surviving a rename where <c>Speaker</c>
        /// (which changes the instant the display name does) can't name the same person twice.
        /// </summary>
        public int SpeakerCoreId { get; set; }

        public string Text { get; set; } = "";

        public bool IsFinal { get; set; }

        public long StartUnixMs { get; set; }

        public long EndUnixMs { get; set; }

        public float? Confidence { get; set; }

        public static PartyLineTranscriptSegmentDto From(PartyLineTranscriptSegment s)
        {
            // Key joins SpeakerCoreId, SessionId and SegmentId with ':', for example "7:3:42".
            // Change the order or separator only together with the client code that pairs segments
            // with keyword hits on it.
            return new PartyLineTranscriptSegmentDto
            {
                PartyLineId = s.PartyLineId,
                Key = $"{s.SpeakerCoreId}:{s.Segment.SessionId}:{s.Segment.SegmentId}",
                Speaker = s.Speaker,
                SpeakerCoreId = s.SpeakerCoreId,
                Text = s.Segment.Text,
                IsFinal = s.Segment.IsFinal,
                StartUnixMs = s.Segment.StartUnixMs,
                EndUnixMs = s.Segment.EndUnixMs,
                Confidence = s.Segment.HasConfidence ? s.Segment.Confidence : null,
            };
        }
    }

    /// <summary>
    /// Live state of a party line's merged transcription — a single job that stays
    /// <see cref="PartyLineTranscriptionState.Running"/> across members joining and
    /// leaving, carries only the current speakers' audio, and names who spoke each beat
    /// instead of multiplexing parallel streams. See <c>PartyLineTranscriber</c>.
    /// </summary>
    public class PartyLineTranscriptionStatusDto
    {
        public uint PartyLineId { get; set; }

        public PartyLineTranscriptionState State { get; set; }

        public string? Error { get; set; }

        public int ActiveTalkers { get; set; }

        public bool FallingBehind { get; set; }

        public int CoreId { get; set; }

        /// <summary>
        /// Only Error turns "" into null; every other field is copied as it is.
        /// </summary>
        public static PartyLineTranscriptionStatusDto From(PartyLineTranscriptionStatus s)
        {
            return new PartyLineTranscriptionStatusDto
            {
                PartyLineId = s.PartyLineId,
                State = s.State,
                Error = string.IsNullOrEmpty(s.Error) ? null : s.Error,
                ActiveTalkers = s.ActiveTalkers,
                FallingBehind = s.FallingBehind,
                CoreId = s.CoreId
            };
        }
    }

    /// <summary>
    /// One keyword match off <c>GET /api/transcriber/{id}/keywords</c>.
    /// Mirrors the proto <c>KeywordHit</c>; <c>SegmentId</c> goes out as a
    /// string for the same precision-past-2^53 reason as
    /// <see cref="TranscriptSegmentDto.SegmentId"/>.
    /// </summary>
    public class KeywordHitDto
    {
        public uint SessionId { get; set; }

        /// <summary>
        /// The configured list entry that triggered the hit — a variant counts as this.
        /// </summary>
        public string Keyword { get; set; } = "";

        /// <summary>
        /// The exact word the recogizer produced (e.g. a same-pronounced homophone of the
        /// keyword, or a near match within the fuzzy window). This is what the UI shows, so the
        /// operator sees what was HEARD rather than the configured variant it matched.
        /// </summary>
        public string Heard { get; set; } = "";

        /// <summary>
        /// String form so JSON consumers don't drop precision past 2^53.
        /// </summary>
        public string SegmentId { get; set; } = "";

        /// <summary>
        /// Which lineup produced the match — the FINAL pass or the faster partial one.
        /// </summary>
        public KeywordSource Source { get; set; }

        /// <summary>
        /// 0..1; below 1 only for the fuzzy matcher.
        /// </summary>
        public float Score { get; set; }

        public long UnixMs { get; set; }

        /// <summary>
        /// SegmentId is formatted with the invariant culture, matching TranscriptSegmentDto, so the
        /// two string ids can be compared for equality.
        /// </summary>
        public static KeywordHitDto From(KeywordHit h) => new()
        {
            SessionId = h.SessionId,
            Keyword = h.Keyword,
            Heard = h.Heard,
            SegmentId = h.SegmentId.ToString(System.Globalization.CultureInfo.InvariantCulture),
            Source = h.Source,
            Score = h.Score,
            UnixMs = h.UnixMs,
        };
    }
}
