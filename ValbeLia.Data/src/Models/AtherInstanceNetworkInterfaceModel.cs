/*
 * Stores one network interface reported for an Ather instance, linked to it by
 * AtherInstanceModelId; only IpAddress is mandatory, and the other addressing details stay null
 * when unknown.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models {
    public class AtherInstanceNetworkInterfaceModel
    {
        [JsonRequired]
        public required long? Id { get; set; }

        [Required]
        public required long AtherInstanceModelId { get; set; }

        [Required]
        [MaxLength(100)]
        public required string IpAddress { get; set; } = string.Empty;

        [MaxLength(100)]
        public string? InterfaceName { get; set; }

        public int? PrefixLength { get; set; }

        [MaxLength(100)]
        public string? Gateway { get; set; }

        public bool? MulticastCapable { get; set; }

        /// <summary>
        /// Excluded from JSON so serialization stops at the foreign key instead of walking back
        /// into the instance.
        /// </summary>
        [JsonIgnore]
        public AtherInstanceModel? AtherInstance { get; set; }
    }
}
