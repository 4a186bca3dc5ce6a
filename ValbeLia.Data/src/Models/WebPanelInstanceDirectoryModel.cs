using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    /// <summary>
    /// The per-instance override of the directory configuration (LDAP /
    /// Domain / Entra), as opposed to the installation-level
    /// <see cref="WebPanelDirectoryModel"/>.
    ///
    /// Carries no webpanel network fields; only directory bind/auth inputs
    /// live here.
    /// </summary>
    public class WebPanelInstanceDirectoryModel : IWebPanelDirectorySettings
    {
        /// <summary>
        /// Per-instance row, so each instance can hold its own override.
        /// </summary>
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// References the instance by id alone, with no navigation property.
        /// </summary>
        [Required]
        public long QuameniaInstanceModelId { get; set; }

        public bool Enabled { get; set; }
        public WebPanelDirectoryKind Kind { get; set; }
        public int Port { get; set; }
        public WebPanelDirectoryTransport Transport { get; set; }
        /// <summary>
        /// Unlimited length, so a full PEM certificate chain can be stored.
        /// </summary>
        public string? CaCertificatePem { get; set; }

        // LDAP / Domain
        [MaxLength(253)] public string Domain { get; set; } = string.Empty;
        [MaxLength(253)] public string Host { get; set; } = string.Empty;
        [MaxLength(500)] public string BaseDn { get; set; } = string.Empty;
        [MaxLength(500)] public string? BindFormat { get; set; }
        [MaxLength(500)] public string? UserFilter { get; set; }
        public bool NestedGroups { get; set; } = true;
        /// <summary>
        /// Directory sessions and Entra sessions each default to 12 hours and are set separately.
        /// </summary>
        public int SessionHours { get; set; } = 12;

        // Microsoft Entra ID
        public bool EntraEnabled { get; set; }
        /// <summary>
        /// Only the Entra tenant and client ids are kept here; no client secret field is stored.
        /// </summary>
        [MaxLength(100)] public string? EntraTenantId { get; set; }
        [MaxLength(64)] public string? EntraClientId { get; set; }
        // OAuth authority host (e.g. "login.microsoftonline.us").
        [MaxLength(253)] public string? EntraAuthorityHost { get; set; }
        public int EntraSessionHours { get; set; } = 12;
    }
}
