/*
 * Stores one instance's QUANTITIES text within a license profile. JSON input must include Id,
 * while the two link ids default to zero, and the LicenseProfile back-reference is JsonIgnore.
 */
namespace ValbeLia.Models;

using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

// One row per (LicenseProfileModelId, AtherInstanceModelId).
public class LicenseProfileAllocationModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long LicenseProfileModelId { get; set; }

    public long AtherInstanceModelId { get; set; }

    [MaxLength(1000)]
    public string? QUANTITIES { get; set; }

    [JsonIgnore]
    public LicenseProfileModel? LicenseProfile { get; set; }
}
