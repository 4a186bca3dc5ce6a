using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Configures a Mode-A RTP receiver slot: one explicit source paired with
/// user interface channels. Channels of this stream are routed to outbound
/// streams via <see cref="StreamChannelMappingModel"/>.
/// </summary>
public class StreamRoutingIncomingStreamModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Unique stable identifier for this incoming stream.
    /// </summary>
    [Required]
    public required uint StreamId { get; set; }

    /// <summary>
    /// IP address of the sender.
    /// </summary>
    [Required, MaxLength(100)]
    public required string SourceIpAddress { get; set; } = string.Empty;

    /// <summary>
    /// Local port to listen on for the inbound stream.
    /// </summary>
    public int SourcePort { get; set; }

    /// <summary>
    /// Optional local interface IP to bind the listener to. Empty / null means "bind to any
    /// local interface" (INADDR_ANY). Same shape as
    /// <see cref="StreamRoutingOutgoingStreamModel"/>'s equivalent field.
    /// </summary>
    [MaxLength(100)]
    public string? DestinationInterfaceAddress { get; set; }

    /// <summary>Transport protocol used to receive this stream.</summary>
    [MaxLength(20)]
    public string? TransportProtocol { get; set; }

    /// <summary>Wire codec (e.g. "L24", "PCMU"). Match the payload type the remote sends.</summary>
    [Required, MaxLength(50)]
    public required string Codec { get; set; } = string.Empty;

    /// <summary>
    /// Operator-facing name of the incoming stream.
    /// </summary>
    [Required, MaxLength(200)]
    public required string StreamName { get; set; } = string.Empty;

    /// <summary>
    /// Number of channels in the incoming stream payload.
    /// </summary>
    [Required]
    public required int NumberOfChannels { get; set; }

    /// <summary>
    /// Sample rate of the incoming stream in Hz.
    /// </summary>
    [Required]
    public required int SampleRate { get; set; }

    /// <summary>
    /// Packet time in microseconds for the incoming stream.
    /// </summary>
    [Required]
    public required int PacketTimeMicroseconds { get; set; }

    /// <summary>Operator concern. Optional per-channel display labels (JSON array). Empty = unlabeled.
    /// Display/operator-intent only; does not affect channel count or mapping.</summary>
    [MaxLength(2000)]
    public string? ChannelLabelsJson { get; set; }

    /// <summary>FK back to the owning configuration.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// Operator-toggled: when false, this incoming stream contributes no entries
    /// to the delegate build. Defaults to true so existing rows behave unchanged after the field is added.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// TLS configuration serialized as JSON. Null = plaintext UDP (backward compat). Non-null
    /// = UDP-TLS receive. See StreamSecurity for the JSON schema.
    /// REST GET/POST/PUT responses always show it redacted.
    /// </summary>
    [JsonConverter(typeof(RedactedSecurityJsonConverter))]
    [MaxLength(4000)]
    public string? SecurityJson { get; set; }
}
