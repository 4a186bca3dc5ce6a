using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    /// <summary>
    /// Represents a mapping from an incoming stream channel to an outgoing stream channel
    /// </summary>
    public class StreamChannelMappingModel
    {
        /// <summary>
        /// Must be present in JSON even when its value is null.
        /// </summary>
        [JsonRequired]
        public required long? Id { get; set; }

        /// <summary>
        /// The incoming stream ID
        /// </summary>
        [Required]
        public required uint IncomingStreamId { get; set; }

        /// <summary>
        /// The channel index in the incoming stream
        /// </summary>
        [Required]
        public required int IncomingChannelIndex { get; set; }

        /// <summary>
        /// The outgoing stream ID
        /// </summary>
        [Required]
        public required uint OutgoingStreamId { get; set; }

        /// <summary>
        /// The channel index in the outgoing stream
        /// </summary>
        [Required]
        public required int OutgoingChannelIndex { get; set; }

        /// <summary>
        /// Gain in dB.
        /// </summary>
        [GainDb]
        public float Gain { get; set; }

        /// <summary>
        /// Refers to the owning network configuration by id alone.
        /// </summary>
        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }
    }
}
