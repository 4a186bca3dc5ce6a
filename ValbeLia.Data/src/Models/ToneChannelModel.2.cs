/*
 * Stores one tone channel: its session id, frequency, gain, shape, stream name, sample rate and
 * enable flags, linked to an instance audio network configuration.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class ToneChannelModel
    {
        [JsonRequired]
        public required long? Id { get; set; }
        [Required]
        public required long SessionId { get; set; }
        [Required]
        public required int Frequency { get; set; }
        /// <summary>
        /// DefaultValue only records metadata; the required modifier still forces callers to set
        /// Gain and Shape, so the attribute supplies no value.
        /// </summary>
        [Required]
        [DefaultValue(0)]
        [GainDb]
        public required int Gain { get; set; }
        [Required]
        [DefaultValue(1)]
        public required int Shape { get; set; }
        [Required]
        [MaxLength(100)]
        public required string StreamName { get; set; } = string.Empty;
        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }
        public bool IntrameshGlobal { get; set; }
        [Required]
        public required int SampleRate { get; set; }

        public bool Enabled { get; set; } = true;
    }
}
