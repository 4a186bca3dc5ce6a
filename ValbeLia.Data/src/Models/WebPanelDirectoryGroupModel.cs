/*
 * Stores one directory group name of up to 500 characters, assigned to a web panel role, with a
 * Source value of type WebPanelDirectoryGroupSource.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    public class WebPanelDirectoryGroupModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel? WebPanelRole { get; set; }

        public WebPanelDirectoryGroupSource Source { get; set; }

        [Required]
        [MaxLength(500)]
        public required string GroupName { get; set; }
    }
}
