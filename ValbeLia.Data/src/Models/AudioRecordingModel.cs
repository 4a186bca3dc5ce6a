using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace ValbeLia.Models {
	public class AudioRecordingModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		/// <summary>
		/// Separate from the row Id and set independently of it.
		/// </summary>
		[Required]
		public required long RecordingId { get; set; }

        [Required]
        [MaxLength(200)]
        public required string RecordingName { get; set; }

        [Required]
		[MaxLength(500)]
		public required string FilePath { get; set; }

		[Required]
		public required int NumberOfChannels { get; set; }

		[Required]
		public required int SampleRate { get; set; }

		[Required]
		public required int Format { get; set; }  // 0: wav, 1: aiff, 2: caf

        /// <summary>
        /// DefaultValue is metadata only; the required members here still need explicit values from
        /// every initializer and JSON payload.
        /// </summary>
        [Required]
        [DefaultValue(false)]
        public required bool AutoStart { get; set; }

        /// <summary>0 = no limit (use until stopped). Otherwise stop after this many seconds of recording.</summary>
        [Required]
        [DefaultValue(0)]
        public required long MaxDurationSeconds { get; set; }

        /// <summary>0 = no limit. Otherwise stop before writing past this many bytes of audio samples (per file if splitting).</summary>
        [Required]
        [DefaultValue(0)]
        public required long MaxFileSizeBytes { get; set; }

        [Required]
        [DefaultValue(false)]
        public required bool SplitFiles { get; set; }

        [Required]
        [DefaultValue(0)]
        public required long SplitDurationSeconds { get; set; }

        [Required]
        [DefaultValue(false)]
        public required bool StartImmediately { get; set; }

		/// <summary>
		/// Not required, so it is false unless set.
		/// </summary>
		public bool WriteTimeReference { get; set; }

        public bool Enabled { get; set; } = true;

        [Required]
        public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        // Packet-loss concealment. When PlcEnabled is true, the recorder synthesizes
        // replacements for missing blocks instead of writing silence. PlcLtcEnabled
        // controls whether the PlcLtcChannel gets a timecode track during concealment.
        public bool PlcEnabled { get; set; }
        /// <summary>
        /// No range check ties PlcLtcChannel to NumberOfChannels in this class.
        /// </summary>
        public bool PlcLtcEnabled { get; set; }
        public int PlcLtcChannel { get; set; }

        // Concealment ramp + back-off tuning.
        public int PlcFadeAfterLostPackets { get; set; } = 4;
        /// <summary>
        /// These defaults, together with the 4 for lost packets above, apply whenever JSON omits
        /// them. Counts are in packets and the fade is in milliseconds.
        /// </summary>
        public int PlcRestoreAfterPackets { get; set; } = 8;
        public int PlcFadeMilliseconds { get; set; } = 20;

        /// <summary>
        /// Multi-target recording: each row maps one of the stream's source entities to one
        /// destination recording channel.
        /// </summary>
        public ICollection<AudioRecordingSourceChannelAssociationModel>? SourceChannelAssociations { get; set; }
	}
}
