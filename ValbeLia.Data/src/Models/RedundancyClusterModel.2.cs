using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    // Persisted cluster definition. Each cluster pairs three instances into
    // an Active/Standby/Witness trio; the witness is the tiebreaker.
    public class RedundancyClusterModel
    {
        /// <summary>
        /// Required together with a nullable type means callers must set Id explicitly, null
        /// included.
        /// </summary>
        [JsonRequired]
        public required long? Id { get; set; }

        [Required]
        public required long AudioNetworkConfigurationModelId { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Name { get; set; }

        /// <summary>
        /// The three role ids are plain values, with no foreign key or navigation declared here.
        /// </summary>
        [Required]
        public required long ActiveInstanceId { get; set; }

        [Required]
        public required long StandbyInstanceId { get; set; }

        [Required]
        public required long WitnessInstanceId { get; set; }

        // The cluster's Virtual IP, stored as a string.
        [MaxLength(64)]
        public string? VirtualIp { get; set; }

        // Failback hold timer (ms) applied to hardware-down triggers.
        public int HoldMs { get; set; } = 2000;
    }
}
