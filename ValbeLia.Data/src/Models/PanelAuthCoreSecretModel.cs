using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Per-PanelAuth-core encrypted secret, keyed by <see cref="CoreId"/> and
/// scoped to the owning instance via <see cref="AtherInstanceModelId"/>.
/// One-to-many against <see cref="AtherInstanceModel"/>: each Ather instance can
/// hold secrets for any number of distinct PanelAuth cores (the multi-auth-server
/// client scenario, D19). The secret is encrypted at rest by the application
/// layer; the configurator handlers enforce that invariant and the model
/// carries an opaque blob.
/// </summary>
public class PanelAuthCoreSecretModel
{
    /// <summary>Primary key.</summary>
    [Key]
    public long Id { get; set; }

    /// <summary>FK to the owning Ather instance.</summary>
    [Required]
    public long AtherInstanceModelId { get; set;}

    /// <summary>Stable PanelAuth core identifier (e.g., <c>"default"</c>, <c>"apex-east"</c>).</summary>
    [Required, MaxLength(128)]
    public required string CoreId { get; set; }

    /// <summary>Encrypted secret at rest.</summary>
    [Required, MaxLength(500)]
    public required string Secret { get; set; }

    /// <summary>Unix milliseconds when the row was first committed.</summary>
    public long CreatedUnixMs { get; set; }
}
