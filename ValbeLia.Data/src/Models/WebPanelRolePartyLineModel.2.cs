/*
 * Links a web-panel role to one party line by Id, so each row holds exactly one role and one line.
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
        public WebPanelRoleModel? WebPanelRole { get; set; }

        [Required]
        public long PartyLineModelId { get; set; }
        public PartyLineModel? PartyLine { get; set; }
    }
}
