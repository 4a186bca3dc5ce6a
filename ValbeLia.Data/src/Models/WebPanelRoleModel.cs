using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    /// <summary>
    /// A role that groups pages, keys, party lines and RMK allowlists for web panels.
    /// </summary>
    public class WebPanelRoleModel
    {
        [Key]
        public long Id { get; set; }

        /// <summary>Which Ather instance config this role belongs to.</summary>
        [Required]
        public long AudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// Nullable, unlike AudioNetworkConfigurationModelId above, so a role can exist without
        /// this link.
        /// </summary>
        public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// Also optional; null is allowed.
        /// </summary>
        public long? IntrameshClusterModelId { get; set; }

        [Required, MaxLength(100)]
        public required string Name { get; set; }

        /// <summary>Full modification access vs operational-only.</summary>
        [Required]
        public bool IsAdmin { get; set; }

        /// <summary>Whether this role's users may accept camera-share offers (hubhub canShareVideo). Meaningful for roles reporting cameraShare; inert otherwise.</summary>
        public bool AllowCameraShare { get; set; } = false;

        /// <summary>Max concurrent remote video windows for this role (hubhub sharevideoslimit). Meaningful together with AllowCameraShare.</summary>
        public int MaxVideoWindows { get; set; } = 0;

        /// <summary>
        /// Policy bound ONLY for what this role may see on the hubhub videoSources list and request
        /// ({"entityId":uuid,"streamId":"uuid-or-null"}, JSON array). The per-panel accepted set is the
        /// intersection of (an actual live videoSources entry) × (this role's allowlist); empty/null =
        /// nothing. A role with AllowCameraShare=false gets an empty effective set — the switch only zeroes
        /// it. No UI yet — hand-edit JSON in the DB.
        /// </summary>
        [MaxLength(4000)]
        public string? VideoSourcesJson { get; set; }

        /// <summary>
        /// Total video bitrate (kbps) across this role's concurrently displayed remote video streams
        /// (hubhub sharevideosbitratetolerance). 0 = unlimited.
        /// </summary>
        public int MaxVideoKbps { get; set; } = 0;

        /// <summary>
        /// No initializer, so PanelEncryption and RmkPermission start at their enum's zero value.
        /// </summary>
        public WebPanelEncryption PanelEncryption { get; set; }

        public WebPanelRmkPermission RmkPermission { get; set; }

        /// <summary>
        /// Role-level JSON, capped at the same 1000 characters as the panel's AudioProfileJson and
        /// VideoProfileJson.
        /// </summary>
        [MaxLength(1000)]
        public string? AudioProfileJson { get; set; }

        [MaxLength(1000)]
        public string? VideoProfileJson { get; set; }
    }
}
