/*
 * Routes one source audio entity to one destination entity at a gain held as a whole number, which
 * GainDb keeps within -72 to +18 dB.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models {
	public class AudioStreamChannelAssociationModel
	{
		[JsonRequired]
		public required long? Id { get; set; }

		public AudioEntityModel? SourceEntity { get; set; }

		[Required]
		public long SourceEntityId { get; set; }

		public AudioEntityModel? DestinationEntity { get; set; }

		[Required]
		public long DestinationEntityId { get; set; }

		[Required]
		[GainDb]
		public required long Gain { get; set; }
	}
}
