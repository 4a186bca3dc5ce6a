/*
 * Links a panel user to an audio network configuration, optionally narrowed to one Ather instance
 * configuration or intramesh cluster by the two nullable foreign keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValbeLia.Models {
	public class ConfigurationPanelUserModel
	{
		[Key]
		public long Id { get; set; }

		[Required]
		public long AudioNetworkConfigurationModelId { get; set; }

		public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

		public long? IntrameshClusterModelId { get; set; }

		[Required]
		public Guid PanelUserId { get; set; }

		public PanelUserModel PanelUser { get; set; }
	}
}
