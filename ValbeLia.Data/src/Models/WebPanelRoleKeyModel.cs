using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    /// <summary>
    /// One button on a web panel, belonging to a role and placed on one of its pages.
    /// </summary>
    public class WebPanelRoleKeyModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        /// <summary>Required — every key belongs to a page.</summary>
        [Required]
        public long WebPanelRolePageId { get; set; }

        public WebPanelRolePageModel Page { get; set; } = null!;

        /// <summary>Sort order within the chosen page.</summary>
        public int Position { get; set; }

        [Required, MaxLength(100)]
        public required string Label { get; set; }

        [MaxLength(1000)]
        public string? Tags { get; set; }

        /// <summary>Backend-enforced authorization to direct phone calls to this key's telephone targets.</summary>
        public bool AllowCallSignal { get; set; } = false;

        /// <summary>Backend-enforced authorization for this key's outbound text actions.</summary>
        public WebPanelKeyTextMessaging TextMessaging { get; set; }

        /// <summary>
        /// New keys get Normal priority; the other enum properties here start at their zero value.
        /// </summary>
        public WebPanelKeyPriority Priority { get; set; } = WebPanelKeyPriority.Normal;

        public bool Rmk { get; set; }

        /// <summary>
        /// Initialised empty so a new key has no targets rather than a null collection.
        /// </summary>
        public ICollection<WebPanelRoleKeyTargetModel> Targets { get; set; } = new List<WebPanelRoleKeyTargetModel>();
    }
}
