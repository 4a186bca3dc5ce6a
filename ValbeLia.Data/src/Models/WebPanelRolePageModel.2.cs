/*
 * Names one page of a web-panel role; Position orders pages and defaults to 0, as key positions
 * do.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    public class WebPanelRolePageModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }
        public WebPanelRoleModel? WebPanelRole { get; set; }

        [Required]
        [MaxLength(100)]
        public required string Name { get; set; }

        public int Position { get; set; } = 0;
    }
}
