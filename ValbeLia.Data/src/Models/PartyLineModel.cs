using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Row in the PartyLine table. Each record represents one party line.
/// A party line is a shared broadcast group (one talker + many listeners,
/// or rotating talker), wired by the plugin layer via <c>SIOBroadcast</c>.
/// Members are tracked per (talk stream, listen stream) pairing in a
/// listen sub-model. This sub-typing lets us do gain controls on a per member,
/// per channel basis.
/// </summary>
public class PartyLineModel
{
    /// <summary>
    /// Primary key; database-generated. Null for unsaved records.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Identity), JsonRequired]
    public long? Id { get; set; }

    /// <summary>
    /// Foreign key to <see cref="AtherInstanceAudioNetworkConfigurationModel"/>.
    /// </summary>
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// IntraMesh scope discriminator. <c>null</c> = instance-scoped: the broadcast rebuilds
    /// under this instance's own IPv6 session multicast address and its members carry
    /// <c>TalkAudioEntityModelId</c> / <c>ListenAudioEntityModelId</c> on that instance.
    /// Non-null = global: the row is keyed to the IntraMesh cluster (this same column),
    /// the broadcast rebuilds under that cluster's GLOBAL multicast address, and
    /// every ACR instance in the cluster reconciles the row idempotently. <c>Page</c>
    /// segregation still applies — each ACR instance gets its own broadcast per page it
    /// serves. Global members carry <c>IntraMeshTalkAudioEntityModelId</c> /
    /// <c>IntraMeshListenAudioEntityModelId</c> (cluster-stream FKs) instead.
    /// </summary>
    public long? IntrameshClusterModelId { get; set; }

    /// <summary>
    /// Projected scope flag: true when <see cref="IntrameshClusterModelId"/> is set (a global,
    /// cluster-scope line that reconciles across every ACR instance sharing the cluster). A
    /// projection for API/diagnostics, deliberately NOT a persisted duplicate of the discriminator.
    /// </summary>
    [NotMapped]
    public bool IntrameshGlobal => IntrameshClusterModelId.HasValue;

    /// <summary>
    /// Operator-facing label for this party line.
    /// </summary>
    [Required, MaxLength(200)]
    public required string Label { get; set; }

    /// <summary>
    /// Timestamp when this party line record was created.
    /// </summary>
    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// Whether this party line is enabled.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// <c>[Not Mapped]</c>: categories this party line belongs to.
    /// </summary>
    [NotMapped]
    public List<string> Categories { get; set; } = new List<string>();

    /// <summary>Optional grouping within a category (e.g. "fire", "tower"). Operator-typed;
    /// not validated against a closed set.</summary>
    [MaxLength(200)]
    public string? Page { get; set; }


    /// <summary>
    /// Native stable identifier for this party line.
    /// </summary>
    public Guid Uuid { get; set; } = Guid.NewGuid();

    // ── Per-line transcription ─────────────────────────────────
    // Security note (D5): enabling transcription on any line makes this ACR instance
    // a one-way audio sink for every channel bound to that line. The flag and any
    // hotword stored here are control-surface identifiers only — never authentication
    // secrets or PII.

    /// <summary>Master switch for this line.</summary>
    public bool TranscriptionEnabled { get; set; }

    /// <summary>Per-line Vosk model id ("gigaspeech" / "bca-voice-english"). Required when enabled.</summary>
    [MaxLength(100)]
    public string TranscriptionModelId { get; set; } = string.Empty;

    /// <summary>Per-line language tag (e.g. "en-US"). Required when enabled.</summary>
    [MaxLength(16)]
    public string TranscriptionLanguage { get; set; } = string.Empty;

    /// <summary>True = stream non-final hypotheses.</summary>
    public bool TranscriptionPartialResults { get; set; } = true;

    /// <summary>True = also write completed transcripts to the instance volume.</summary>
    public bool TranscriptionSaveToDisk { get; set; }

    /// <summary>Days to keep non-pinned files. 0 = unlimited.</summary>
    public int TranscriptionRetentionDays { get; set; }

    /// <summary>Drop hypotheses below this confidence. 0 = keep all.</summary>
    public float TranscriptionMinConfidence { get; set; }

    /// <summary>
    /// Output file formats projected into the party-line delegate event tag.
    /// </summary>
    public List<int> TranscriptionFileFormats { get; set; } = new List<int>();

    /// <summary>
    /// Per-line initial-prompt hotwords.
    /// </summary>
    public List<string> TranscriptionHotwords { get; set; } = new List<string>();

}
