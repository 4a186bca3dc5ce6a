/*
 * Links one web panel role to one party line: a join row carrying both foreign key ids beside
 * their navigation properties.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    public class WebPanelRolePartyLineModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        [Required]
        public long PartyLineModelId { get; set; }

        public PartyLineModel PartyLine { get; set; } = null!;
    }
}
