using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// A party line whose RMK keys are only built for panels with this role (plus the same
    /// key-show/hide gate as <see cref="WebPanelRoleRmkUserModel"/>).
    /// Any one matching row suffices (UNION across rows).
    /// </summary>
    public class WebPanelRoleRmkPartyLineModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        /// <summary>
        /// Each row allows one party line. Several rows for a role combine as a union, not an
        /// intersection.
        /// </summary>
        [Required]
        public long PartyLineModelId { get; set; }

        public PartyLineModel PartyLine { get; set; } = null!;
    }
}
