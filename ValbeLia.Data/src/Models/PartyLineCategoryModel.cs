/*
 * Stores one category name of up to 200 characters, attached to a party line through
 * PartyLineModelId and the PartyLine navigation.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    public class PartyLineCategoryModel
    {
        [Key]
        public long Id { get; set; }

        [Required] 
        public long PartyLineModelId { get; set; }
        public PartyLineModel PartyLine { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Category { get; set; }
    }
}
