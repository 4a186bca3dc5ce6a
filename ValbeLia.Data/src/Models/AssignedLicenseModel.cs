using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// A signed license issued under a master license, optionally assigned to an instance.
/// </summary>
public class AssignedLicenseModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// Upper-case property names are used as they stand. Under EF Core's default conventions,
    /// renaming one also renames its column.
    /// </summary>
    [Required]
    public required string LICENSE_ID { get; set; }

    [Required]
    public required int NUMBER_OF_CONNECTIONS { get; set; }

    [Required]
    public required int ALLOWED_BROWSER_CONNECTIONS { get; set; }

    /// <summary>The signed license blob; present when assigned to an instance.</summary>
    public byte[]? LICENSE_BLOB { get; set; }

    public string? CAPABILITIES { get; set; }

    [MaxLength(1000)]
    public string? QUANTITIES { get; set; }

    /// <summary>
    /// The master license this license was issued under.
    /// </summary>
    public long MasterLicenseModelId { get; set; }

    /// <summary>The instance the license is assigned to; null for licenses not assigned to an instance.</summary>
    public long? QuameniaInstanceModelId { get; set; }

    /// <summary>
    /// Defaults to the UTC construction time. Loading a row replaces it.
    /// </summary>
    public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;
}
