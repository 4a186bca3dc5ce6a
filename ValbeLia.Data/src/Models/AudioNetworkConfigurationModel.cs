/*
 * Names an audio network, records whether intramesh is on and which partition and licence profile
 * apply, and lists the Ather instance links that belong to it.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models {
    public class AudioNetworkConfigurationModel
    {
		[JsonRequired]
		public required long? Id { get; set; }

		[Required]
		[MaxLength(200)]
		public required string Name { get; set; }

		public bool IntrameshEnabled { get; set; }

		public long PartitionId { get; set; } = 1;

		public long? LicenseProfileModelId { get; set; }   // FK to LicenseProfileModel

		public ICollection<AtherInstanceAudioNetworkConfigurationModel>? AtherInstances { get; set; }
	}
}
