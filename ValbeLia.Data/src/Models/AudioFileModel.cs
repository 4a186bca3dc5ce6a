/*
 * Describes a playable audio file bound to an audio network configuration and session, with
 * playback options such as repeat, autoplay, gain, start time and channel count.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;


namespace ValbeLia.Models {
	public class AudioFileModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		[Required]
		public required uint SessionId { get; set; }

		[Required]
		[MaxLength(100)]
		public required string StreamName {get; set; } = string.Empty;

		[Required]
		[MaxLength(500)]
		public required string FileLocation { get; set; }

        /// <summary>
        /// DefaultValue is metadata only; because these members are required, every initializer
        /// must still supply a value.
        /// </summary>
        [Required]
        [DefaultValue(false)]
        public required bool Repeat { get; set; }

        [Required]
        [DefaultValue(false)]
        public required bool AutoPlay { get; set; }

        /// <summary>
        /// GainDb limits the value to -72 to +18 dB when data annotations are validated.
        /// </summary>
        [Required]
        [DefaultValue(0)]
        [GainDb]
        public required int Gain { get; set; }

        [Required]
        [DefaultValue(0)]
        public required int Duration { get; set; }

        [Required]
        [DefaultValue(0)]
        public required ulong StartTime { get; set; }

        [Required]
        [DefaultValue(0)]
        public required uint ChannelCount { get; set; }

        public bool Enabled { get; set; } = true;

        [Required]
        public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

		public bool IntrameshGlobal { get; set; }
	}
}
