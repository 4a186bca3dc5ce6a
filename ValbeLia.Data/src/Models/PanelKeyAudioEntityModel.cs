using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// Controls how audio is delivered via a PanelKeyModel and which
/// audio line is associated to the panel key.
/// </summary>
public class PanelKeyAudioEntityModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>FK to the owning panel key.</summary>
    [Required]
    public required long PanelKeyModelId { get; set; }

    /// <summary>FK to the associated audio entity.</summary>
    [Required]
    public required long AudioEntityModelId { get; set; }

    /// <summary>Reference to the panel key configuration row.</summary>
    public PanelKeyModel? PanelKey { get; set; }

    /// <summary>Reference to the audio entity (e.g. routing stream, IntraMesh session) for this audio line.</summary>
    public AudioEntityModel? AudioEntity { get; set; }

    /// <summary>Direction / role of this audio line on the panel key.</summary>
    [Required]
    public required AudioDirection Direction { get; set; }
}
