/*
 * Stores one destination IP address and port of an outgoing stream, optionally with a local
 * interface address, and points back to its StreamRoutingOutgoingStreamModel.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class StreamRoutingDestinationAddressModel
    {
        [JsonRequired]
        public required long? Id { get; set; }

        [Required]
        public required long StreamRoutingOutgoingStreamModelId { get; set; }

        [Required]
        [MaxLength(100)]
        public required string IpAddress { get; set; } = string.Empty;

        [Required]
        public required int Port { get; set; }

        [MaxLength(100)]
        public string? DestinationInterfaceAddress { get; set; }

        /// <summary>
        /// Left out of JSON, so serializing a destination does not walk back into its stream.
        /// </summary>
        [JsonIgnore]
        public StreamRoutingOutgoingStreamModel OutgoingStream { get; set; } = null;
    }
}
