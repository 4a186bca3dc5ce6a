using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    /// <summary>
    /// A web-panel user. The login identity is <see cref="UserId"/>;
    /// <see cref="DisplayName"/> is display only. The roles this user may act as are the
    /// <see cref="WebPanelUserRoleModel"/>s.
    /// </summary>
    public class WebPanelUserModel
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Scopes the user to one audio network configuration.
        /// </summary>
        [Required]
        public long AudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// Optional instance-level configuration scope.
        /// </summary>
        public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <summary>The login identity.</summary>
        [Required]
        [MaxLength(64)]
        public required string UserId { get; set; }

        /// <summary>
        /// Shown to people only; it is never used to log in, so duplicates are harmless.
        /// </summary>
        [Required]
        [MaxLength(128)]
        public required string DisplayName { get; set; }

        /// <summary>
        /// Creation time; its unit is not stated here.
        /// </summary>
        public long CreatedAt { get; set; }

        /// <summary>
        /// Permit a blank password.
        /// </summary>
        [Required]
        public bool AllowEmptyPassword { get; set; } = false;

        /// <summary>
        /// Shows where the user's credentials come from.
        /// </summary>
        public WebPanelUserAuthSource AuthSource { get; set; }
        /// <summary>
        /// Free-form tags, up to 2000 characters.
        /// </summary>
        [MaxLength(2000)]
        public string? Tags { get; set; }
    }

    /// <summary>
    /// Join row that grants a user a role, with flags for forced and default use.
    /// </summary>
    public class WebPanelUserRoleModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelUserId { get; set; }
        public WebPanelUserModel? WebPanelUser { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }
        /// <summary>
        /// A user may hold several of these rows, one for each role.
        /// </summary>
        public WebPanelRoleModel? WebPanelRole { get; set; }

        /// <summary>
        /// Whether this role is forced on the user.
        /// </summary>
        [Required]
        public bool IsForced { get; set; } = false;

        /// <summary>
        /// Whether this role is on by default.
        /// </summary>
        public bool IsDefault { get; set; } = false;
    }
}
