/*
 * Describes a stream fed from a local input device, chosen by DeviceId with an optional name and
 * UID, plus a separate direct-out path. The direct-out fields have their own session id, codec and
 * packet time, apart from the main SessionId. Their destinations are stored as JSON text of up to
 * 8000 characters.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class InputDeviceAudioStreamModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    public bool Enabled { get; set; } = true;

    public bool IntrameshGlobal { get; set; }

    [Required]
    public required int DeviceId { get; set; }

    [MaxLength(500)]
    public string? DeviceName { get; set; }

    [MaxLength(1000)]
    public string? DeviceUid { get; set; }

    [Required]
    [MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    [Required]
    public required int SampleRate { get; set; }

    [Required]
    public required long SessionId { get; set; }

    public long ProvisionedAt { get; set; }

    /// <summary>
    /// Direct out sends this device's audio straight to the destinations in
    /// DirectOutDestinationsJson (a JSON array of DirectOutDestination).
    /// </summary>
    public bool DirectOutEnabled { get; set; }

    /// <summary>
    /// DirectOutSessionId and DirectOutPacketTimeMicroseconds default to zero, and nothing here
    /// ties them to DirectOutEnabled.
    /// </summary>
    public long DirectOutSessionId { get; set; }

    [MaxLength(100)]
    public string? DirectOutCodec { get; set; }

    public int DirectOutPacketTimeMicroseconds { get; set; }

    [MaxLength(8000)]
    public string? DirectOutDestinationsJson { get; set; }
}
