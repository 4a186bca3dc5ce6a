using System.Text.Json.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>A single named tone channel on a tone stream.</summary>
public class ToneChannelModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>FK to the owning tone stream.</summary>
    [Required]
    public required long SessionId { get; set; }

    /// <summary>
    /// Name of this tone channel. required forces callers to set it, so the empty-string
    /// initializer never survives object creation. The [Required] attribute also rejects an empty
    /// string during validation, so a blank name fails there too.
    /// </summary>
    [Required, MaxLength(100)]
    public required string StreamName { get; set; } = string.Empty;

    /// <summary>Tone frequency in Hz (for example 1000 for a 1 kHz test tone).</summary>
    [Required]
    public required int Frequency { get; set; }

    /// <summary>Operator concern. Gain in dB applied to the tone.</summary>
    [Required, DefaultValue(0), GainDb]
    public required int Gain { get; set; }

    /// <summary>Sample rate of this tone channel.</summary>
    [Required]
    public required int SampleRate { get; set; }

    /// <summary>Waveform shape.</summary>
    [Required, DefaultValue(1)]
    public required int Shape { get; set; }

    /// <summary>FK back to the owning configuration; populated on create.</summary>
    [Required]
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>Operator concern. When true, the tone is emitted cluster-wide across this
    /// ACR instance's intramesh cluster rather than only on this instance.</summary>
    public bool IntrameshGlobal { get; set; }

    /// <summary>Per-tone switch; when false the tone object is dropped from the rebuild script.</summary>
    public bool Enabled { get; set; } = true;
}
