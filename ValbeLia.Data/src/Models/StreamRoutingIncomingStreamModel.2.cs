/*
 * Stores the settings of one incoming stream: its numeric stream id, source address and port,
 * codec, channel count, sample rate, packet time in microseconds, name, and link to an instance
 * audio network configuration. Channel labels are kept as one JSON string of up to 2000 characters
 * rather than as related rows.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class StreamRoutingIncomingStreamModel
    {
        [JsonRequired]
        public required long? Id { get; set; }
        [Required]
        public required uint StreamId { get; set; }
        [Required]
        [MaxLength(100)]
        public required string SourceIpAddress { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 0 when not set, unlike the required source address.
        /// </summary>
        public int SourcePort { get; set; } = 0;

        [MaxLength(100)]
        public string? DestinationInterfaceAddress { get; set; }
        [MaxLength(20)]
        public string? TransportProtocol { get; set; }
        [Required]
        [MaxLength(50)]
        public required string Codec { get; set; } = string.Empty;
        [Required]
        public required int NumberOfChannels { get; set; }
        [Required]
        public required int SampleRate { get; set; }
        [Required]
        public required int PacketTimeMicroseconds { get; set; }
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
