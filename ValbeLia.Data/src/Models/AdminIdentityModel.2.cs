using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// The station's identity. A single row per server install.
/// </summary>
public class AdminIdentityModel
{
    /// <summary>
    /// Null until the row is saved and an id is assigned.
    /// </summary>
    public long? Id { get; set; }

    /// <summary>
    /// Stable identifier for this installation. 32-char hex.
    /// </summary>
    [Required]
    [MaxLength(32)]
    public required string InstallationId { get; set; }

    /// <summary>
    /// Hardware claim tied to the installation. Null until one is recorded.
    /// </summary>
    [MaxLength(200)]
    [JsonIgnore]
    public string? InstallationHardwareId { get; set; }

    [MaxLength(100)]
    public string? Name { get; set; }

    [MaxLength(300)]
    public string? Url { get; set; }

    [MaxLength(200)]
    public string? Contact { get; set; }

    /// <summary>
    /// Whether this installation advertises its license on the local network. On by default.
    /// </summary>
    public bool AnnounceOnNetwork { get; set; } = true;

    /// <summary>
    /// The station's license-signing key (PEM; private half). Null until one is generated.
    /// </summary>
    [MaxLength(4000)]
    [JsonIgnore]
    public string? LicenseSigningKeyPem { get; set; }

    /// <summary>
    /// The previous station key, retained after a rotation. Null otherwise.
    /// </summary>
    [MaxLength(4000)]
    [JsonIgnore]
    public string? PreviousLicenseSigningKeyPem { get; set; }

    /// <summary>
    /// When the station key was created.
    /// </summary>
    public long LicenseSigningKeyCreatedUnixMs { get; set; }

    public long CreatedUnixMs { get; set; }
}
