/*
 * Stores the settings of one outgoing stream and its destination addresses, which refer back to it
 * through StreamRoutingOutgoingStreamModelId. The format fields match the incoming stream model,
 * with channel labels held as one JSON string.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class StreamRoutingOutgoingStreamModel
    {
        [JsonRequired]
        public required long? Id { get; set; }
        [Required]
        public required uint StreamId { get; set; }
        [Required]
        public required int NumberOfChannels { get; set; }
        [Required]
        public required int SampleRate { get; set; }
        [Required]
        public required int PacketTimeMicroseconds { get; set; }
        /// <summary>
        /// Must still be set in initializers even though it defaults to 0.
        /// </summary>
        [Required]
        public required uint SessionVersion { get; set; } = 0;
        /// <summary>
        /// Nullable and not initialized, so code reading it must handle null.
        /// </summary>
        public ICollection<StreamRoutingDestinationAddressModel>? DestinationAddresses { get; set; }
        [Required]
        [MaxLength(50)]
        public required string Codec { get; set; } = string.Empty;
        [Required]
        [MaxLength(200)]
        public required string StreamName { get; set; } = string.Empty;
        [MaxLength(2000)]
        public string? ChannelLabelsJson { get; set; }
        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }

        public bool Enabled { get; set; } = true;
    }
}
