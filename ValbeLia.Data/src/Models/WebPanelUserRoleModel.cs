using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// Join row assigning a web panel role to a configuration panel user, with forced and default
    /// flags.
    /// </summary>
    public class WebPanelUserRoleModel
    {
        [Key]
        public long Id { get; set; }

        /// <summary>
        /// Links by the user's long id, not the Guid that the panel-user tables use.
        /// </summary>
        [Required]
        public long ConfigurationPanelUserId { get; set; }

        public ConfigurationPanelUserModel ConfigurationPanelUser { get; set; } = null!;

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        /// <summary>Panel ignores its configured startup file and loads this role's file instead.</summary>
        [Required]
        public bool IsForced { get; set; }

        /// <summary>
        /// Permission-selection default. True only for a known-safe
        /// auto-load or for recorded panel choice to remember; false always forces
        /// an explicit selector tap even when the panel record remembers one.
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
