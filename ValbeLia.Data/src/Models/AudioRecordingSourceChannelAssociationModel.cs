using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
	/// <summary>
	/// One entity→channel mapping of a multi-target recording. A stream associates many
	/// source <see cref="AudioEntityModel"/>s (each with its own gain and destination
	/// recording channel).
	/// </summary>
	public class AudioRecordingSourceChannelAssociationModel
	{
		/// <summary>
		/// Identity column, so null before insert.
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[JsonRequired]
		public long? Id { get; set; }

		/// <summary>
		/// JsonRequired turns an absent key into a JSON error instead of a silent 0.
		/// </summary>
		[Required]
		[JsonRequired]
		public long AudioRecordingModelId { get; set; }

		[ForeignKey("AudioRecordingModelId")]
		public AudioRecordingModel? AudioRecording { get; set; }

		[Required]
		[JsonRequired]
		public long SourceAudioEntityModelId { get; set; }

		[ForeignKey("SourceAudioEntityModelId")]
		public AudioEntityModel? SourceAudioEntity { get; set; }

		[Required]
		public required int RecordingChannelIndex { get; set; }

		/// <summary>
		/// Float gain in dB, held by GainDb to -72 through +18.
		/// </summary>
		[Required]
		[GainDb]
		public required float Gain { get; set; }
	}
}
