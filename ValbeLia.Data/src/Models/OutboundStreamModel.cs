/*
 * Describes an outbound stream on an instance's audio network configuration: codec, name, sample
 * rate, packet time, session values and Plc settings, together with its destination addresses and
 * panel items.
 */
namespace ValbeLia.Models;

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class OutboundStreamModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    public bool Enabled { get; set; } = true;

    public bool PlcEnabled { get; set; }

    /// <summary>
    /// The Plc numbers default to 4, 8 and 20, the same as in OutputDeviceAudioModel and
    /// PacketForwardingStreamModel, and they keep those values while PlcEnabled is false.
    /// </summary>
    public int PlcFadeAfterLostPackets { get; set; } = 4;

    public int PlcRestoreAfterPackets { get; set; } = 8;

    public int PlcFadeMilliseconds { get; set; } = 20;

    public bool PlcLtcEnabled { get; set; }

    public int PlcLtcChannel { get; set; }

    [Required]
    [MaxLength(100)]
    public required string Codec { get; set; } = string.Empty;

    [Required]
    [MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    [Required]
    public required int SampleRate { get; set; }

    [Required]
    public required int PacketTimeMicroseconds { get; set; }

    [Required]
    public required long SessionId { get; set; }

    [Required]
    public required long SessionVersion { get; set; }

    public long ProvisionedAt { get; set; }

    /// <summary>
    /// Neither collection is JsonIgnore, so loaded destinations and panel items serialize with the
    /// stream.
    /// </summary>
    public ICollection<OutboundStreamDestinationAddressModel>? DestinationAddresses { get; set; }

    public ICollection<PanelConfigurationModel>? PanelConfigurationItems { get; set; }
}
