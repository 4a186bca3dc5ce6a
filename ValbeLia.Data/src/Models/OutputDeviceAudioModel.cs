/*
 * Describes audio sent to a local output device chosen by DeviceId, with an optional name and UID,
 * plus sample rate, session id and Plc settings. Unlike OutboundStreamModel, it has no codec,
 * packet time or session version.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class OutputDeviceAudioModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    public bool Enabled { get; set; } = true;

    public bool PlcEnabled { get; set; }

    public int PlcFadeAfterLostPackets { get; set; } = 4;

    public int PlcRestoreAfterPackets { get; set; } = 8;

    public int PlcFadeMilliseconds { get; set; } = 20;

    /// <summary>
    /// PlcLtcChannel is a plain int that defaults to zero, and nothing here checks it against a
    /// channel count.
    /// </summary>
    public bool PlcLtcEnabled { get; set; }

    public int PlcLtcChannel { get; set; }

    [Required]
    [MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    [Required]
    public required int DeviceId { get; set; }

    [MaxLength(500)]
    public string? DeviceName { get; set; }

    [MaxLength(1000)]
    public string? DeviceUid { get; set; }

    [Required]
    public required int SampleRate { get; set; }

    [Required]
    public required long SessionId { get; set; }

    public long ProvisionedAt { get; set; }
}
