/*
 * Describes one inbound stream on an instance's audio network configuration: remote address and
 * port, codec, timing, transport options and session values. Transport, security and AVB settings
 * are kept as plain text and JSON strings, so nothing here checks their content beyond length.
 * None of the three collections is JsonIgnore, so any loaded channel labels, outbound streams and
 * panel items serialize with the stream.
 */
namespace ValbeLia.Models;

using ValbeLia.Models.Enums;

using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class InboundStreamModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    public bool Enabled { get; set; } = true;

    public bool IntrameshGlobal { get; set; }

    [Required]
    [MaxLength(100)]
    public required string RemoteAddress { get; set; }

    [Required]
    public required int RemoteAddressPort { get; set; }

    [MaxLength(100)]
    public string DestinationInterfaceAddress { get; set; } = string.Empty;

    /// <summary>
    /// The required modifier still forces initializers to set Codec and StreamName, so the empty
    /// default only shows on paths that skip that check.
    /// </summary>
    [Required]
    [MaxLength(100)]
    public required string Codec { get; set; } = string.Empty;

    [Required]
    [MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    [MaxLength(45)]
    public string? MulticastSenderIp { get; set; }

    /// <summary>
    /// DefaultValue is metadata only; the property itself starts at the enum's zero value unless
    /// something assigns it.
    /// </summary>
    [DefaultValue(ClockReference.Auto)]
    public ClockReference ClockReference { get; set; }

    // Transport is free-form text here
    [MaxLength(20)]
    public string? TransportProtocol { get; set; }

    [MaxLength(20)]
    public string? TcpRole { get; set; }

    [MaxLength(2000)]
    public string? SrtSettingsJson { get; set; }

    [MaxLength(4000)]
    public string? SecurityJson { get; set; }

    [MaxLength(20)]
    public string? MediaTransport { get; set; }

    [MaxLength(1000)]
    public string? AvbSettingsJson { get; set; }

    /// <summary>The primary stream this one mirrors as a redundant leg; null for a primary.</summary>
    public long? RedundantOfInboundStreamId { get; set; }

    [Required]
    public required int SampleRate { get; set; }

    [Required]
    public required int PacketTimeMicroseconds { get; set; }

    [Required]
    public required long SessionId { get; set; }

    [Required]
    public required long SessionVersion { get; set; }

    public long ProvisionedAt { get; set; }

    public ICollection<InboundChannelConfigurationModel>? ChannelConfiguration { get; set; }

    public ICollection<OutboundStreamModel>? OutboundStreamItems { get; set; }

    public ICollection<PanelConfigurationModel>? PanelConfigurationItems { get; set; }
}
