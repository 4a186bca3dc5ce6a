using System;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// Allowlist entry: the user whose configured RMK key gets a listen-only
    /// key line on panels with this role — the line is that user's own configured RMK
    /// party line (per-user, not one shared line). Access is the UNION across this user's roles that match the
    /// panel's instance: any matching role with at least one row here allows RMK for this user;
    /// roles without the user are simply no vote — there is no deny-override.
    /// </summary>
    public class WebPanelRoleRmkUserModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        /// <summary>
        /// A Guid, matching the key type of PanelUserModel, unlike the long role id above.
        /// </summary>
        [Required]
        public Guid PanelUserId { get; set; }

        public PanelUserModel PanelUser { get; set; } = null!;
    }
}
