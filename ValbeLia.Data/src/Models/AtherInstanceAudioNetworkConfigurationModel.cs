using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    /// <summary>
    /// Junction between an Ather instance and an audio network configuration.
    /// Records which configuration version was last delivered to the Ather.
    /// </summary>
    public class AtherInstanceAudioNetworkConfigurationModel
    {
        /// <summary>
        /// Must appear in incoming JSON even when its value is null.
        /// </summary>
        [JsonRequired]
        public required long? Id { get; set; }

        [Required]
        public required long AtherInstanceModelId { get; set; }

        [Required]
        public required long AudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// The parent network's configuration version at the moment we last delivered
        /// a payload to the Ather. Null because a fresh junction has never been pushed.
        /// </summary>
        public long? LastAppliedConfigurationVersion { get; set; }

        /// <summary>
        /// Timestamp of the most recent delivery to this Ather. Null until the first delivery.
        /// </summary>
        public DateTimeOffset? LastAppliedAt { get; set; }

        /// <summary>
        /// Snapshot stored with the last delivery.
        /// </summary>
        [JsonIgnore]
        public byte[]? LastAppliedSnapshot { get; set; }

        /// <summary>
        /// Navigation properties are nullable and only filled when loaded.
        /// </summary>
        public AtherInstanceModel? AtherInstance { get; set; }

        public AudioNetworkConfigurationModel? AudioNetworkConfiguration { get; set; }
    }
}
