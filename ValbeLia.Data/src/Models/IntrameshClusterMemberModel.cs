/*
 * Places one instance in an intramesh cluster, optionally also in a redundancy cluster. Cluster is
 * JsonIgnore, so serializing a cluster with its Members does not loop back.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

public class IntrameshClusterMemberModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long IntrameshClusterModelId { get; set; }

    [Required]
    public required long AtherInstanceModelId { get; set; }

    public long? RedundancyClusterModelId { get; set; }

    [JsonIgnore]
    public IntrameshClusterModel? Cluster { get; set; }
}
