using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// Per-key configuration for a panel. One <see cref="PanelConfigurationModel"/>
/// row defines <c>NumberOfKeys</c> rows of this entity. The full configuration
/// is what the client applies to the key when StartPanel is received.
/// </summary>
public class PanelKeyModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>FK back to the owning panel configuration.</summary>
    [Required]
    public required long PanelConfigurationModelId { get; set; }

    /// <summary>
    /// The position/number of a key on a control surface this configuration
    /// is going to be applied to.
    /// </summary>
    [Required]
    public required long KeyPosition { get; set; }

    /// <summary>
    /// The label that is to be applied to a control surface representing this key,
    /// and rendered to the key unit.
    /// </summary>
    [Required, MaxLength(100)]
    public required string Label { get; set; }

    /// <summary>
    /// Audio lines associated with this key (mic / speaker assignments per role).
    /// </summary>
    public ICollection<PanelKeyAudioEntityModel>? Channels { get; set; }

    /// <summary>Activation method: momentary hold, latched toggle, or unassigned.</summary>
    [Required]
    public required ActivationType Activation { get; set; } = ActivationType.Unassigned;
}
