/*
 * Defines the keys of a web-panel role and what each key targets. A key names its role and a page,
 * has a position, label, optional tags, a call-signal flag and a priority, and lists its targets.
 * Each target has a direction, a kind and optional links to a party line, a web-panel user or an
 * audio entity.
 */
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    public class WebPanelRoleKeyModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }
        public WebPanelRoleModel? WebPanelRole { get; set; }

        [Required]
        public long WebPanelRolePageId { get; set; }
        public WebPanelRolePageModel? Page { get; set; }

        public int Position { get; set; } = 0;

        [Required]
        [MaxLength(100)]
        public required string Label { get; set; }

        [MaxLength(1000)]
        public string? Tags { get; set; }

        public bool AllowCallSignal { get; set; } = false;

        public WebPanelKeyPriority Priority { get; set; } = WebPanelKeyPriority.Normal;

        /// <summary>
        /// Unlike the nullable scheduler collections, this starts as an empty list, so it can be
        /// enumerated or added to without a null check.
        /// </summary>
        public ICollection<WebPanelRoleKeyTargetModel> Targets { get; set; } = new List<WebPanelRoleKeyTargetModel>();
    }

    public class WebPanelRoleKeyTargetModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleKeyId { get; set; }
        public WebPanelRoleKeyModel? Key { get; set; }

        [Required]
        public WebPanelKeyDirection Direction { get; set; }

        [Required]
        public WebPanelKeyTargetKind Kind { get; set; }

        /// <summary>
        /// Each of the three links is optional and stored apart from Kind, so a row may carry any
        /// mix of them.
        /// </summary>
        public long? PartyLineModelId { get; set; }
        public PartyLineModel? PartyLine { get; set; }

        public long? WebPanelUserModelId { get; set; }
        public WebPanelUserModel? WebPanelUser { get; set; }

        public long? AudioEntityModelId { get; set; }
        public AudioEntityModel? AudioEntity { get; set; }
    }
}
