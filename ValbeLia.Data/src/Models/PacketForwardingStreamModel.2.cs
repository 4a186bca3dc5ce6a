/*
 * Describes forwarding packets from a source IP and port to one or more destinations, with Plc
 * settings, jitter, clock reference and optional media timing. Kind defaults to Audio, and
 * DisabledByLicense is a flag separate from Enabled. Stream-level transport holds only the
 * protocol, the TCP role and SRT JSON. Security, media transport and AVB settings live on each
 * destination instead.
 */
namespace ValbeLia.Models;

using ValbeLia.Models.Enums;

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class PacketForwardingStreamModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    [MaxLength(100)]
    public required string SourceIpAddress { get; set; } = string.Empty;

    [Required]
    [MaxLength(200)]
    public required string StreamName { get; set; } = string.Empty;

    public PacketForwardingKind Kind { get; set; } = PacketForwardingKind.Audio;

    public bool Enabled { get; set; } = true;

    /// <summary>
    /// SessionId is uint here but long in the other stream models, so values above uint.MaxValue
    /// cannot be copied across unchanged.
    /// </summary>
    [Required]
    public required uint SessionId { get; set; }

    public bool PlcEnabled { get; set; }

    public int PlcFadeAfterLostPackets { get; set; } = 4;

    public int PlcRestoreAfterPackets { get; set; } = 8;

    public int PlcFadeMilliseconds { get; set; } = 20;

    [MaxLength(20)]
    public string? PlcCodec { get; set; }

    public int PlcNumberOfChannels { get; set; }

    public bool PlcLtcEnabled { get; set; }

    public int PlcLtcChannel { get; set; }

    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    public bool DisabledByLicense { get; set; }
    
    [Required]
    public required int SourcePort { get; set; }

    [MaxLength(100)]
    public string? DestinationInterfaceAddress { get; set; }

    // Free-form text here
    [MaxLength(20)]
    public string? TransportProtocol { get; set; }

    [MaxLength(20)]
    public string? TcpRole { get; set; }

    [MaxLength(2000)]
    public string? SrtSettingsJson { get; set; }

    [MaxLength(45)]
    public string? MulticastSenderIp { get; set; }

    /// <summary>
    /// This starts at the enum's zero value, and unlike InboundStreamModel it carries no
    /// DefaultValue marker.
    /// </summary>
    public ClockReference ClockReference { get; set; }

    [Required]
    public required int JitterMilliseconds { get; set; }

    [MaxLength(500)]
    public string? IdBytesJson { get; set; }

    public bool UpdateMediaClockOnSend { get; set; }

    /// <summary>
    /// SampleRate and PacketTimeMicroseconds are nullable here, unlike the required ints in the
    /// other stream models, so timing that is not given stays null.
    /// </summary>
    public int? SampleRate { get; set; }

    public int? PacketTimeMicroseconds { get; set; }

    public int NumberOfChannels { get; set; }

    public ICollection<PacketForwardingDestinationAddressModel>? DestinationAddresses { get; set; }

    public long ProvisionedAt { get; set; }
}
