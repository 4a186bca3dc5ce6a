using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// Per-instance core state for a web-panel user: one row for each (web-panel user,
    /// instance) pair.
    /// </summary>
    public class WebPanelUserCoreStateModel
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Together with AtherInstanceModelId, this identifies the single row for a user on an
        /// instance.
        /// </summary>
        [Required]
        public long WebPanelUserId { get; set; }

        [Required]
        public long AtherInstanceModelId { get; set; }

        /// <summary>True once this user has been reported to the instance.</summary>
        public bool Reported { get; set; } = false;

        /// <summary>True when the user's password has been reset on the instance.</summary>
        public bool PasswordIsReset { get; set; } = false;

        /// <summary>
        /// At most 64 characters.
        /// </summary>
        [MaxLength(64)]
        public string? ResetToken { get; set; }

        /// <summary>Last login epoch-ms reported for this user on the instance.</summary>
        public long? LastLoginAt { get; set; }

        /// <summary>
        /// Epoch milliseconds at which Reported was set.
        /// </summary>
        public long? ReportedAtUnixMs { get; set; }

        /// <summary>
        /// Set when a reset is asked for; PasswordIsReset records the outcome on the instance.
        /// </summary>
        public bool ResetRequested { get; set; } = false;
    }
}
