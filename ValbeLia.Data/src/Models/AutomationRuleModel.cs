/*
 * Holds one automation rule as a JSON definition string, tied to an audio network configuration
 * and enabled by default.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models {
	public class AutomationRuleModel
	{
		[JsonRequired]
		public long? Id { get; set; }

		[Required]
		public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }

		[Required]
		public required string RuleDefinitionJson { get; set; }

		public bool Enabled { get; set; } = true;
	}
}
