using System.ComponentModel.DataAnnotations.Schema;

namespace ValbeLia.Models;

using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

/// <summary>
/// Singleton row that captures the service-wide one-time onboarding wizard state.
/// The wizard is system-scoped (not account-scoped) because it configures the
/// shared LDAP / directory-manager auth path and the year-one license — both of
/// which are properties of the service instance, not of any individual user.
/// </summary>
public class SystemConfiguration
{
    /// <summary>Primary key.</summary>
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// When true, login validation uses an LDAP directory backing.
    /// </summary>
    [Required]
    public required bool UseLdap { get; set; }

    /// <summary>
    /// Legacy hidden-features list (JSON array); retained for migration.
    /// </summary>
    [MaxLength(1000)]
    public string HiddenFeatures { get; set; } = "[\"entra\",\"ldap\",\"partitions\"]";

    /// <summary>
    /// Timestamp when onboarding was completed. Null means the welcome wizard
    /// has not been completed.
    /// </summary>
    public DateTimeOffset? OnboardingCompletedAt { get; set; }

    /// <summary>Set when the user skips the wizard. Distinct from
    /// <see cref="OnboardingCompletedAt"/>: the wizard has been
    /// dismissed but no real configuration was provided, so the 
    /// welcome screen can 
    /// inform the user that the system requires further setup.
    /// </summary>
    public bool OnboardingSkipped { get; set; }

    /// <summary>Operator-declared IPv6 support for this deployment. Consumed by
    /// every in-service URL builder so declared hosts appear before literal-IP
    /// URLs and delegate listen sockets are configured consistently.</summary>
    public bool Ipv6Enabled { get; set; }

    /// <summary>Operator preference when both address families are present.</summary>
    public AddressFamilyPreference AddressFamilyPreference { get; set; }

    /// <summary>Number of days system event rows are retained.</summary>
    [Range(0, 3650)]
    public int SystemEventRetentionDays { get; set; } = 90;
}
