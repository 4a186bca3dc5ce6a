/*
 * Holds installation-wide settings: whether LDAP is used, a hidden-features string, onboarding
 * state, and how many days system events are kept.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class SystemConfiguration
    {
        [JsonRequired]
        public required long? Id { get; set; }
        [Required]
        public required bool UseLdap { get; set; }
        [MaxLength(1000)]
        public string? HiddenFeatures { get; set; }

        public DateTimeOffset? OnboardingCompletedAt { get; set; }
        public bool OnboardingSkipped { get; set; }

        /// <summary>
        /// Validation accepts 0 to 3650 inclusive; the default is 90.
        /// </summary>
        [Range(0, 3650)]
        public int SystemEventRetentionDays { get; set; } = 90;
    }
}
