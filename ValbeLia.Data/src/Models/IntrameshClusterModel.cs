/*
 * Names an intramesh cluster under one audio network configuration, with its audio encryption
 * setting. Loaded Members serialize with the cluster, because each member's Cluster back-reference
 * is JsonIgnore.
 */
namespace ValbeLia.Models;

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

public class IntrameshClusterModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long AudioNetworkConfigurationModelId { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }

    public IntrameshAudioEncryption AudioEncryption { get; set; }

    public ICollection<IntrameshClusterMemberModel>? Members { get; set; }
}
