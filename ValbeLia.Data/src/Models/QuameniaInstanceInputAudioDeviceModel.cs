/*
 * Stores one input audio device reported by an instance's audio adapter. Each row links to its
 * instance through AtherInstanceModelId and carries the channel counts, default flags and sample
 * rates of the shared device shape.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Input audio device reported by an instance's audio adapter.
/// </summary>
public class AtherInstanceInputAudioDeviceModel : IAtherInstanceAudioDevice
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AtherInstanceModelId { get; set; }

    [Required]
    public required int DeviceId { get; set; }

    [Required, MaxLength(500)]
    public required string Name { get; set; } = string.Empty;

    [MaxLength(1000)]
    public string? DeviceUid { get; set; }

    public int OutputChannels { get; set; }

    public int InputChannels { get; set; }

    public int DuplexChannels { get; set; }

    public bool IsDefaultOutput { get; set; }

    public bool IsDefaultInput { get; set; }

    [MaxLength(2000)]
    public string? SampleRatesJson { get; set; }

    public int CurrentSampleRate { get; set; }

    public int PreferredSampleRate { get; set; }

    public long NativeFormats { get; set; }

    /// <summary>
    /// Loopback exists only on this class and not on the shared interface, so it can only be
    /// reached through the concrete type.
    /// </summary>
    public bool Loopback { get; set; }

    /// <summary>
    /// JsonIgnore keeps the owning instance out of serialized output, so serializing a device does
    /// not pull in the whole instance.
    /// </summary>
    [JsonIgnore]
    public AtherInstanceModel? AtherInstance { get; set; }
}
