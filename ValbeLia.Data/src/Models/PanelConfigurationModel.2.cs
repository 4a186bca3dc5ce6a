/*
 * Describes a panel's stored configuration as three linked records: a panel with talk and listen
 * audio settings, its keys, and each key's links to audio entities with a direction. PanelKeyModel
 * points back to its panel through PanelConfigurationModelId, and PanelKeyAudioEntityModel joins
 * one key to one AudioEntityModel. Data annotations set keys, required columns and length limits,
 * while the C# required modifier makes callers set the marked members when they create an object.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    public class PanelConfigurationModel
    {
        /// <summary>
        /// Generated by the database on insert; while it is still 0 it is left out of serialized
        /// JSON, so a new unsaved panel carries no id.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonPropertyName("id")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public long Id { get; set; }
        [Required]
        public required long QuameniaInstanceAudioNetworkConfigurationModelId { get; set; }

        // True when this panel is disabled because its count exceeds the
        // current license.
        public bool DisabledByLicense { get; set; }

        [Required]
        [MaxLength(100)]
        public required string PanelName { get; set; }
        [Required]
        public required int TalkSampleRate { get; set; }
        [Required]
        public required int TalkPacketTimeMicroseconds { get; set; }
        [Required]
        [MaxLength(100)]
        public required string TalkCodec { get; set; } = string.Empty;
        [Required]
        public required int ListenSampleRate { get; set; }
        [Required]
        public required int ListenPacketTimeMicroseconds { get; set; }
        [Required]
        [MaxLength(100)]
        public required string ListenCodec { get; set; } = string.Empty;
        [Required]
        public required int TalkPort { get; set; }
        [Required]
        public required int ListenPort { get; set; }
        [Required]
        public required int NumberOfKeys { get; set; }
        /// <summary>
        /// Defaults to true, so a panel created without setting it starts enabled.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public ICollection<PanelKeyModel> KeyConfigurations { get; set; } = null;
    }
    public class PanelKeyAudioEntityModel
    {
        /// <summary>
        /// JsonRequired makes JSON deserialization fail when the id property is absent, though an
        /// explicit null is accepted for a link not yet stored.
        /// </summary>
        [JsonRequired]
        public required long? Id { get; set; }
        
        /// <summary>
        /// Declared as long, the type of the Id on the key it points at.
        /// </summary>
        [Required]
        public required long PanelKeyModelId { get; set; }
        
        [Required]
        public required long AudioEntityModelId { get; set; }
        
        public PanelKeyModel? PanelKey { get; set; }
        
        public AudioEntityModel? AudioEntity { get; set; }
        [Required]
        public required AudioDirection Direction { get; set; }
    }

    public class PanelKeyModel
    {
        [JsonRequired]
        public required long? Id { get; set; }
        [Required]
        public required long PanelConfigurationModelId { get; set; }
        [Required]
        public required long KeyPosition { get; set; }
        [Required]
        [MaxLength(100)]
        public required string Label { get; set; }
        /// <summary>
        /// Starts as Unassigned, but the required modifier still makes object initializers set it.
        /// </summary>
        [Required]
        public required ActivationType Activation { get; set; } = ActivationType.Unassigned;
        public ICollection<PanelKeyAudioEntityModel> Channels { get; set; }


    }
}
