using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Redundancy cluster: active + standby + witness trio.
/// The witness is a third instance each member clusters against — it is a full
/// Ather service instance (same configuration and delegate as the other two),
/// used as a vote arbitrator so
/// the active and standby can never both declare themselves active.
/// One <see cref="RedundancyClusterModel"/> row describes the trio: membership
/// among exactly three instances in the same audio network, plus the virtual
/// IP. The registry resolves which row (if any) a distributing instance
/// belongs to and what its peer and witness IPs are.
/// </summary>
public class RedundancyClusterModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>AN scope FK; all three instances must belong to this AN.</summary>
    [Required]
    public required long AudioNetworkConfigurationModelId { get; set; }

    /// <summary>Operator concern. Human-readable group label; scopes the PanelAuth <c>ha_group</c> tag.
    /// <c>PanelAuthGroup.From</c> rejects empty input, so the configurator must
    /// supply a non-empty value to keep the trio's
    /// <c>ha_group</c> tag valid.</summary>
    [Required, MaxLength(200)]
    public required string Name { get; set; }

    /// <summary>Instance that initially wants Active.</summary>
    [Required]
    public required long ActiveInstanceId { get; set; }

    /// <summary>Instance that initially wants Standby.</summary>
    [Required]
    public required long StandbyInstanceId { get; set; }

    /// <summary>
    /// Witness instance: a full Ather service instance, identical in
    /// configuration and delegate to the active/standby, acting as the vote
    /// arbitrator. Must differ from both the active and standby instance.
    /// </summary>
    [Required]
    public required long WitnessInstanceId { get; set; }

    /// <summary>Operator concern. Operator-typed virtual IP constant; surfaced on the HA trio dashboard and
    /// in the console's HA tooltips. Distinct from <c>ha_group</c> (a PanelAuth
    /// re-resolution handle); must not be confused with that concept.</summary>
    [MaxLength(64)]
    public string? VirtualIp { get; set; }

    /// <summary>Operator concern. Minimum vote-holding time (ms) used for both the Active->Standby
    /// hold and the Standby->Active relight duration: how long the trio must
    /// agree before a member may stand down (Active) or light (Standby).
    /// Default 2000 ms.</summary>
    public int HoldMs { get; set; } = 2000;
}
