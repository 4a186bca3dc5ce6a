/*
 * Keeps license QUANTITIES and HEADROOM for one intramesh cluster as text of up to 1000 characters
 * each. UpdatedAt is set only at construction, and Cluster is JsonIgnore.
 */
namespace ValbeLia.Models;

using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

public class LicensePoolModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    public required long IntrameshClusterModelId { get; set; }

    [MaxLength(1000)]
    public string? QUANTITIES { get; set; }

    [MaxLength(1000)]
    public string? HEADROOM { get; set; }

    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

    [JsonIgnore]
    public IntrameshClusterModel? Cluster { get; set; }
}
