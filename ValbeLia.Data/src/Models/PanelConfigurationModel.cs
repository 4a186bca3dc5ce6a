using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Delegate-side panel configuration. Each record defines one active panel the
/// delegate should serve, along with the full set of key configurations that
/// will be applied to this panel. Un-configured keys on this panel must
/// be driven to the unassigned state by the delegate.
/// </summary>
public class PanelConfigurationModel
{
    /// <summary>Primary key.</summary>
    [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity), JsonPropertyName("id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public long Id { get; set; }

    /// <summary>FK back to the owning Ather instance.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// True when the owning Ather instance's license has lapsed (on-prem only).
    /// Mirrors the flag propagated to <see cref="AtherInstanceModel.DisabledByLicense"/>;
    /// the provision snapshot uses this to suppress panel configurations on a
    /// license-disabled instance before delivery (#851 A1).
    /// </summary>
    public bool DisabledByLicense { get; set; }

    /// <summary>
    /// Operator-supplied display name for this panel configuration record.
    /// This name is rendered to the control surface.
    /// </summary>
    [Required, MaxLength(100)]
    public required string PanelName { get; set; }

    /// <summary>
    /// Mic (talk) sample rate in Hz (e.g. 44100, 48000).
    /// </summary>
    [Required]
    public required int TalkSampleRate { get; set; }

    /// <summary>Mic (talk) packet time in microseconds per packet (not milliseconds). Example values of 1000 (1 ms), 2000 (2 ms), etc.</summary>
    [Required]
    public required int TalkPacketTimeMicroseconds { get; set; }

    /// <summary>Sample rate of the incoming listen / monitor stream in Hz.</summary>
    [Required]
    public required int ListenSampleRate { get; set; }

    /// <summary>Packet time in microseconds per packet for the incoming listen / monitor stream.</summary>
    [Required]
    public required int ListenPacketTimeMicroseconds { get; set; }

    /// <summary>
    /// Outgoing talk / mic audio codec name. Populated from the browser's supported codec list
    /// and selected by the operator from the browser before the panel is activated.
    /// Replaces the historical <c>TalkPayloadTypeValue</c>; the persisted value feeds the
    /// per-side codec/rate mismatch check so an operator who negotiated one rate on
    /// the wire isn't silently handed audio at a different rate.
    /// </summary>
    [Required, MaxLength(100)]
    public required string TalkCodec { get; set; } = string.Empty;

    /// <summary>
    /// Incoming listen / monitor audio codec name. Populated from the browser's
    /// supported codec list on incoming panel setup.
    /// Replaces the historical <c>ListenPayloadTypeValue</c>; mirrors
    /// <see cref="TalkCodec"/> for the listen half.
    /// </summary>
    [Required, MaxLength(100)]
    public required string ListenCodec { get; set; } = string.Empty;

    /// <summary>
    /// Operator on/off switch for this panel. It defaults to true, so a record posted without the
    /// field is created enabled. It is separate from DisabledByLicense, which mirrors the owning
    /// instance's license state and is set by the service. A panel can be enabled by the operator
    /// and still be suppressed by license, so check both flags wherever panels are filtered.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>Outgoing talk / mic UDP port.</summary>
    [Required]
    public required int TalkPort { get; set; }

    /// <summary>Incoming listen / monitor UDP port.</summary>
    [Required]
    public required int ListenPort { get; set; }

    /// <summary>Number of keys rendered on the panel</summary>
    [Required]
    public required int NumberOfKeys { get; set; }

    /// <summary>
    /// Per-key configuration. One row per key on the panel; the client applies
    /// these when the StartPanel socket command is received.
    /// </summary>
    public ICollection<PanelKeyModel>? KeyConfigurations { get; set; }
}
