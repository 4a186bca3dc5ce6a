/*
 * Tracks whether a profile is active, for which configuration id and since when. Nothing in this
 * class keeps IsActive, ActiveConfigurationId and ActivatedAt in step.
 */
namespace ValbeLia.Models;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// A named license profile with its per-instance allocations.
public class LicenseProfileModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }

    public bool IsActive { get; set; }

    public long? ActiveConfigurationId { get; set; }

    public DateTimeOffset? ActivatedAt { get; set; }

    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;

    public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// JsonIgnore applies both ways, so profile JSON neither shows nor sets its allocations.
    /// </summary>
    [JsonIgnore]
    public ICollection<LicenseProfileAllocationModel>? Allocations { get; set; }
}
