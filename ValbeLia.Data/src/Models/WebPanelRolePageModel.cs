using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// A named audio page for a web panel. A role shows exactly one page at a time
    /// (hubhub "pages" semantics: selecting one swaps the whole content area).
    /// Position orders the page-button strip.
    /// </summary>
    public class WebPanelRolePageModel
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Owning role; a page belongs to exactly one role.
        /// </summary>
        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        [Required, MaxLength(100)]
        public required string Name { get; set; }

        /// <summary>
        /// Orders the page-button strip. Keys use their own Position within a page.
        /// </summary>
        public int Position { get; set; }
    }
}
