using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// A configured directory (LDAP / Active Directory or Microsoft Entra) used for admin and panel-user sign-in.
/// Directories are tried in <see cref="SortOrder"/> order.
/// </summary>
public class DirectoryServerModel
{
    /// <summary>
    /// JsonRequired makes the property mandatory in incoming JSON, but its value may still be null.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }

    [Required, MaxLength(200)]
    public required string Name { get; set; }

    public DirectoryServerKind Kind { get; set; }

    /// <summary>
    /// A new directory starts enabled. Because UseForAdmin and UseForPanelUsers both start false,
    /// it serves neither sign-in until one of them is set.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>Administrator sign-in may authenticate through this directory.</summary>
    public bool UseForAdmin { get; set; }

    /// <summary>Panel-user sign-in may use this directory.</summary>
    public bool UseForPanelUsers { get; set; }

    /// <summary>Order in which directories are tried.</summary>
    public int SortOrder { get; set; }

    /// <summary>
    /// 253 characters is the longest DNS name.
    /// </summary>
    [MaxLength(253)]
    public string Domain { get; set; } = string.Empty;

    [MaxLength(253)]
    public string Host { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to LDAPS. Port has no initializer and starts at zero.
    /// </summary>
    public DirectoryServerTransport Transport { get; set; } = DirectoryServerTransport.Ldaps;

    public int Port { get; set; }

    /// <summary>PEM certificate to trust for the connection; empty to trust the system store.</summary>
    public string? CaCertificatePem { get; set; }

    /// <summary>Bind credentials template.</summary>
    [MaxLength(500)]
    public string? BindFormat { get; set; }

    [MaxLength(500)]
    public string BaseDn { get; set; } = string.Empty;

    /// <summary>User lookup filter.</summary>
    [MaxLength(500)]
    public string? UserFilter { get; set; }

    public bool NestedGroups { get; set; } = true;

    /// <summary>
    /// Sign-in session length in hours; 12 unless changed.
    /// </summary>
    public int SessionHours { get; set; } = 12;

    // ---- Microsoft Entra -------------------------------------------------------

    [MaxLength(100)]
    public string? TenantId { get; set; }

    [MaxLength(64)]
    public string? ClientId { get; set; }

    /// <summary>App registration client secret; never returned to clients.</summary>
    [JsonIgnore]
    [MaxLength(1000)]
    public string? ClientSecret { get; set; }

    /// <summary>Authority host; empty for the standard global cloud.</summary>
    [MaxLength(253)]
    public string? AuthorityHost { get; set; }
}
