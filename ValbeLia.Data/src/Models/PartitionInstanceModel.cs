using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Many-to-many mapping between a <see cref="PartitionModel"/> and an
/// <see cref="AtherInstanceModel"/>. An instance may appear in multiple partitions
/// only under the prototype limitation documented on <see cref="PartitionModel"/>;
/// production instances are unique to one partition.
///
/// Actually has to be a many-to-many relationship instead of a 1-to-many primarily
/// for migration purposes and backwards compatibility with older releases that predated partitions.
/// </summary>
public class PartitionInstanceModel
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>FK to the owning partition.</summary>
    public long PartitionId { get; set; }

    /// <summary>FK to the member Ather instance.</summary>
    public long AtherInstanceModelId { get; set; }

    /// <summary>Navigation to the owning partition.</summary>
    [JsonIgnore]
    public PartitionModel? Partition { get; set; }

    /// <summary>Navigation to the Ather instance that is a member of the partition.</summary>
    [JsonIgnore]
    public AtherInstanceModel? AtherInstance { get; set; }
}
