/*
 * Stores one SIP account's settings, tied to a session id and an audio network configuration:
 * credentials, domain, transport, an optional outbound proxy, and an allow list together with
 * flags for answering and registration.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class SipAccountModel
    {
        [JsonRequired]
        public required long? Id { get; set; }

        [Required]
        public required uint SessionId { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Username { get; set; } = string.Empty;

        [MaxLength(200)]
        public string Password { get; set; } = string.Empty;

        [MaxLength(200)]
        public string DisplayName { get; set; } = string.Empty;

        [Required]
        [MaxLength(200)]
        public required string Domain { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to the text Udp and is capped at 20 characters.
        /// </summary>
        [Required]
        [MaxLength(20)]
        public required string TransportProtocol { get; set; } = "Udp";

        public int Port { get; set; } = 0;

        public bool AutoAnswer { get; set; } = false;

        public bool StrictAllowList { get; set; } = false;

        public bool SkipRegistration { get; set; } = false;

        [MaxLength(500)]
        public string OutboundProxy { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty list, not null.
        /// </summary>
        public List<string> AllowList { get; set; } = new();

        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// A new account starts enabled and not disabled by license, through the defaults here and
        /// below.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public bool DisabledByLicense { get; set; } = false;
    }
}
