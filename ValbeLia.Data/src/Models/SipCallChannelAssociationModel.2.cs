using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    /// <summary>
    /// Represents a mapping between a local TX channel and an audio entity for a SIP call.
    /// </summary>
    public class SipCallChannelAssociationModel
    {
        /// <summary>
        /// Must be present in JSON, though its value may be null.
        /// </summary>
        [JsonRequired]
        public required long? Id { get; set; }
        
        /// <summary>
        /// The SIP call session ID.
        /// </summary>
        [Required]
        public required uint SessionId { get; set; }
        
        /// <summary>
        /// The local TX channel index in the router.
        /// </summary>
        [Required]
        public required uint TxChannelIndex { get; set; }

        /// <summary>
        /// The navigation property for the audio entity.
        /// </summary>
        public AudioEntityModel SourceEntity { get; set; } = default!;

        /// <summary>
        /// The audio entity providing the source data for this TX channel.
        /// </summary>
        [Required]
        [JsonRequired]
        public long SourceEntityId { get; set; }

        /// <summary>
        /// Gain in dB.
        /// </summary>
        [Required]
        [GainDb]
        public required float Gain { get; set; }
    }
}
