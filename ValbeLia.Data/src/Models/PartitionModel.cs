using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValbeLia.Models;

/// <summary>
/// A named grouping of <see cref="AtherInstanceModel"/> rows. A partition is the
/// unit of activation: at most one partition is active at a time, and that active
/// partition's <see cref="ActiveConfigurationId"/> points at a stored
/// <see cref="SystemConfigurationModel"/> snapshot that is delivered to the active
/// partition's member Ather devices.
///
/// A single reserved partition named <see cref="DefaultName"/> (Id
/// <see cref="DefaultId"/>) is always present and non-deletable; it is the always-on
/// home for backwards compatibility with deployments that predate partitions.
///
/// Prototype limitation: a prototype instance may be a member of more than one
/// partition. When the active partition is swapped at runtime, a shared prototype
/// instance is treated as a control-plane no-op (stays in its current design); only
/// its membership bookkeeping changes. The runtime part of the swap simply does not
/// apply to it. Production instances are unique to one partition.
/// </summary>
public class PartitionModel
{
    /// <summary>Id of the reserved Default partition.</summary>
    public const long DefaultId = 1L;

    /// <summary>Name of the reserved Default partition.</summary>
    public const string DefaultName = "Default";

    /// <summary>Primary key. The reserved Default partition uses <see cref="DefaultId"/>.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>Operator concern. Display name; unique (case-insensitive under the Case_Insensitive collation).</summary>
    [Required, MaxLength(200)]
    public required string Name { get; set; }

    /// <summary>Operator concern. Operator on/off switch for the partition.</summary>
    public bool IsEnabled { get; set; } = true;

    /// <summary>
    /// Service-managed marker. True only for the reserved Default partition (Id =
    /// <see cref="DefaultId"/>). It can never be deleted; it is the partition that is
    /// always present and active in a fresh install.
    /// </summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// SERVICE-MANAGED, NOT a console concern: the FK to the
    /// <see cref="SystemConfigurationModel"/> that is actually delivered to the
    /// active partition's member Ather devices. Left null until the partition is
    /// activated or a snapshot is calculated. Writes to the Configurator do not
    /// touch this field; only the activation and snapshot handlers do.
    /// </summary>
    public long? ActiveConfigurationId { get; set; }

    /// <summary>
    /// SERVICE-MANAGED, NOT a console concern: timestamp of the last activation.
    /// Null until first activation. Drives the console's "active since" display.
    /// </summary>
    public DateTimeOffset? ActivatedAt { get; set; }

    /// <summary>Timestamp this partition row was created.</summary>
    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// SERVICE-MANAGED, NOT a console concern: display ordering of partitions in the
    /// console list. The Configurator computes this when partitions are listed (e.g. by
    /// creation order). The console only ever sends an explicit value in an update
    /// payload (e.g. when reordering); it has no computed assignment of its own.
    /// </summary>
    public int SortOrder { get; set; }

    /// <summary>Member instances. Navigation collection populated by EF; FK lives on <see cref="PartitionInstanceModel.PartitionId"/>.</summary>
    [JsonIgnore]
    public ICollection<PartitionInstanceModel> Instances { get; set; }
}
