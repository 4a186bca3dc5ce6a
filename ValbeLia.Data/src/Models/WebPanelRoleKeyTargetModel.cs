using System;
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    public class WebPanelRoleKeyTargetModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleKeyId { get; set; }

        public WebPanelRoleKeyModel Key { get; set; } = null!;

        /// <summary>Which of the three target kinds this row carries — exactly one of the &quot;target&quot; columns below is set per row, matching this.</summary>
        [Required]
        public WebPanelKeyDirection Direction { get; set; }

        [Required]
        public WebPanelKeyTargetKind Kind { get; set; }

        /// <summary>
        /// Three optional links. PanelUserId is a Guid because panel users are keyed by Guid; the
        /// other two are longs.
        /// </summary>
        public long? PartyLineModelId { get; set; }

        /// <summary>
        /// Null when PartyLineModelId is null or not loaded.
        /// </summary>
        public PartyLineModel? PartyLine { get; set; }

        public Guid? PanelUserId { get; set; }

        public PanelUserModel? PanelUser { get; set; }

        public long? AudioEntityModelId { get; set; }

        public AudioEntityModel? AudioEntity { get; set; }
    }
}
