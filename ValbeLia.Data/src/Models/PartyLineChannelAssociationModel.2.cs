/*
 * Links a party line to an optional talk audio entity and an optional listen audio entity, each
 * tied by a ForeignKey attribute to its own nullable id, with an optional listen level. A null id
 * means that direction has no entity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models
{
    public class PartyLineChannelAssociationModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }
        
        [Required]
        public required long PartyLineModelId { get; set; }
        [ForeignKey("PartyLineModelId")]
        public PartyLineModel? PartyLine { get; set; }
        
        public long? TalkAudioEntityModelId { get; set; }
        [ForeignKey("TalkAudioEntityModelId")]
        public AudioEntityModel? TalkAudioEntity { get; set; }
        
        public long? ListenAudioEntityModelId { get; set; }
        [ForeignKey("ListenAudioEntityModelId")]
        public AudioEntityModel? ListenAudioEntity { get; set; }

        [GainDb]
        public int? ListenDbLevel { get; set; }
    }
}
