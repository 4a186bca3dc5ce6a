using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// This installation's global admin identity: a single row.
/// </summary>
public class AdminIdentityModel
{
    public long? Id { get; set; }

    /// <summary>
    /// Required and capped at 32 characters.
    /// </summary>
    [Required, MaxLength(32)]
    public required string InstallationId { get; set; }

    /// <summary>Never sent to clients.</summary>
    [JsonIgnore]
    [MaxLength(200)]
    public string? InstallationHardwareId { get; set; }

    [MaxLength(100)]
    public string? Name { get; set; }

    [MaxLength(300)]
    public string? Url { get; set; }

    [MaxLength(200)]
    public string? Contact { get; set; }

    /// <summary>
    /// Milliseconds since the Unix epoch, like the other UnixMs fields here.
    /// </summary>
    public long CreatedUnixMs { get; set; }

    /// <summary>Signing key this installation's licenses are signed with; never serialized.</summary>
    [JsonIgnore]
    [MaxLength(4000)]
    public string? LicenseSigningKeyPem { get; set; }

    /// <summary>The previous signing key, kept after a rotation.</summary>
    [JsonIgnore]
    [MaxLength(4000)]
    public string? PreviousLicenseSigningKeyPem { get; set; }

    /// <summary>
    /// Creation time of the current LicenseSigningKeyPem. The previous key keeps no timestamp of
    /// its own.
    /// </summary>
    public long LicenseSigningKeyCreatedUnixMs { get; set; }

    /// <summary>Key used for panel authentication; never serialized.</summary>
    [JsonIgnore]
    [MaxLength(4000)]
    public string? PanelAuthKeyPem { get; set; }

    /// <summary>
    /// Creation time of PanelAuthKeyPem, in Unix milliseconds.
    /// </summary>
    public long PanelAuthKeyCreatedUnixMs { get; set; }

    /// <summary>Whether to announce this installation on the network (default on).</summary>
    public bool AnnounceOnNetwork { get; set; } = true;
}
