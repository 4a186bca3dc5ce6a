using System;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// Per-user, per-instance snapshot; each row pairs a panel user with an Ather instance.
    /// </summary>
    public class WebPanelUserCoreStateModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public Guid PanelUserId { get; set; }

        [Required]
        public long AtherInstanceModelId { get; set; }

        public bool Reported { get; set; }

        // v2 snapshot columns: LastLoginAt mirrors the user's last login;
        // ReportedAtUnixMs records when the snapshot was reported.

        public long? LastLoginAt { get; set; }

        public long? ReportedAtUnixMs { get; set; }
    }
}
