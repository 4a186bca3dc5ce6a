using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Configures a Mode-A RTP transmitter slot: one output stream creator
/// instance allocated at the runtime's chosen output index. Inbound channels
/// chain in through <see cref="StreamChannelMappingModel"/>, which writes
/// copychannel ops targeting this stream's channel buffer.
/// </summary>
public class StreamRoutingOutgoingStreamModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Unique stable identifier for this outgoing stream.
    /// </summary>
    [Required]
    public required uint StreamId { get; set; }

    /// <summary>Number of channels in the outbound stream payload.</summary>
    [Required]
    public required int NumberOfChannels { get; set; }

    /// <summary>
    /// Sample rate of the outbound stream in Hz.
    /// </summary>
    [Required]
    public required int SampleRate { get; set; }

    /// <summary>
    /// Packet time in microseconds for the outbound stream.
    /// </summary>
    [Required]
    public required int PacketTimeMicroseconds { get; set; }

    /// <summary>
    /// Session version of the outbound stream.
    /// </summary>
    [Required]
    public required uint SessionVersion { get; set; }

    /// <summary>Operator concern. Optional per-channel display labels (JSON array). Empty = unlabeled.
    /// Display/operator-intent only; does not affect channel count or mapping.</summary>
    [MaxLength(2000)]
    public string? ChannelLabelsJson { get; set; }

    /// <summary>
    /// Wire codec the transmitter emits (e.g. "PCMU", "L24"). Match the remote
    /// receiver's expected codec.
    /// </summary>
    [Required, MaxLength(50)]
    public required string Codec { get; set; } = string.Empty;

    /// <summary>
    /// Operator-facing name of the outgoing stream.
    /// </summary>
    [Required, MaxLength(200)]
    public required string StreamName { get; set; } = string.Empty;

    /// <summary>
    /// Per-stream enable switch.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>FK back to the owning configuration.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>Destination addresses this stream forwards packets to.</summary>
    public ICollection<StreamRoutingDestinationAddressModel>? DestinationAddresses { get; set; }
}
