using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    // -----------------------------------------------------------------------
    // Access Online Directory Group Model
    // -----------------------------------------------------------------------

    /// <summary>
    /// One directory group entry for a web panel role, identified by its group name
    /// and the source it comes from.
    /// </summary>
    public class WebPanelDirectoryGroupModel
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long WebPanelRoleId { get; set; }

        public WebPanelRoleModel WebPanelRole { get; set; } = null!;

        public WebPanelDirectoryGroupSource Source { get; set; }

        /// <summary>
        /// Up to 500 characters; [Required] rejects an empty group name.
        /// </summary>
        [Required, MaxLength(500)]
        public required string GroupName { get; set; }
    }

    /// <summary>
    /// Ather-managed hosted HTTPS access for the Silverfish web panel.
    /// </summary>
    public class InstanceWebPanelModel
    {
        public long? Id { get; set; }
        /// <summary>
        /// Non-nullable, so every row names an instance; 0 is the unset value.
        /// </summary>
        public long AtherInstanceModelId { get; set; }

        // --- Operator intent ---

        /// <summary>
        /// True = Ather should try to serve the panel to clients beyond private management ranges even before an
        /// issued LE cert exists, via a manually uploaded cert or self-signed automatic demo cert.
        /// </summary>
        public bool ExposedToInternet { get; set; }

        /// <summary>Public hostname to issue/advertise for. Required to start an ACME order; can still be reported as-is for a manual-cert setup.</summary>
        [MaxLength(253)]
        public string? PublicHostname { get; set; }

        /// <summary>Acme v2 staging directory (untrusted/test certs) vs production (browser-trusted).</summary>
        public bool LetsEncryptStaging { get; set; }

        // --- ACME flow state, persisted so a restart mid-challenge can resume and the panel page can show live progress ---

        /// <summary>Order URL once created. null = no order in flight.</summary>
        [MaxLength(500)]
        public string? PendingOrderUrl { get; set; }

        /// <summary>
        /// 253 characters is the longest a DNS name can be, the same cap as PublicHostname.
        /// </summary>
        [MaxLength(253)]
        public string? PendingHostname { get; set; }

        /// <summary>
        /// Name and value of the TXT record for the order in flight, kept so a restart can resume
        /// the challenge.
        /// </summary>
        [MaxLength(300)]
        public string? PendingTxtName { get; set; }

        [MaxLength(200)]
        public string? PendingTxtValue { get; set; }

        /// <summary>
        /// Unix epoch milliseconds, like the other UnixMs fields; null when unset.
        /// </summary>
        public long? PendingCreatedUnixMs { get; set; }
        public long? PendingExpiresUnixMs { get; set; }

        // --- Issued cert metadata ---

        [MaxLength(200)]
        public string? IssuedFingerprint { get; set; }

        [MaxLength(253)]
        public string? IssuedHostname { get; set; }

        /// <summary>
        /// Expiry of the issued certificate in Unix milliseconds. Nullable so a row without an
        /// issued certificate can leave it empty.
        /// </summary>
        public long? IssuedNotAfterUnixMs { get; set; }
        public long? IssuedUnixMs { get; set; }

        /// <summary>Whether the currently issued cert came from staging (untrusted-by-browser) rather than production.</summary>
        public bool IssuedStaging { get; set; }

        /// <summary>
        /// Up to 2000 characters; LastErrorUnixMs records when it was set.
        /// </summary>
        [MaxLength(2000)]
        public string? LastError { get; set; }

        public long? LastErrorUnixMs { get; set; }

        // --- Web panel config bootstrap resource lists.
        // null/empty = no allowlist = allow everything.

        /// <summary>JSON array of <see cref="WebPanelKeyTargetKind"/> names (e.g. ["Telephone","Rmk"]). null/empty = all kinds allowed.</summary>
        [MaxLength(1000)]
        public string? AllowedKeyTargetTypes { get; set; }

        // --- Per-panel audio profile (hubhub profile dict). Null/empty = no
        // overlay: the server-authored defaults apply unchanged. No UI yet — hand-edit JSON in the
        // DB, same as AllowedKeyTargetTypes.
        // ---

        /// <summary>JSON object of hubhub profile audio fields. null = no overlay.</summary>
        [MaxLength(1000)]
        public string? AudioProfileJson { get; set; }

        /// <summary>JSON object of hubhub profile video fields. null/{} = no override (renderer keeps its own compiled defaults).</summary>
        [MaxLength(1000)]
        public string? VideoProfileJson { get; set; }
    }

    /// <summary>
    /// Ather's own single long-lived ACME account private key (PEM), persisted so a restart
    /// reuses the same account rather than registering anew.
    /// </summary>
    public class AcmeAccountModel
    {
        public long? Id { get; set; }

        /// <summary>Staging (untrusted-by-browser, but real ACME) vs production account. Kept separate on purpose: an account registered against one cannot order against the other.</summary>
        public bool Staging { get; set; }

        /// <summary>
        /// 320 characters covers a 64-character local part, the @ and a 255-character domain.
        /// </summary>
        [MaxLength(320)]
        public string? Email { get; set; }

        /// <summary>
        /// Kept out of JSON so the account private key is never serialised. 32000 characters leaves
        /// room for large PEM keys.
        /// </summary>
        [JsonIgnore]
        [MaxLength(32000)]
        public string? AccountKeyPem { get; set; }

        [MaxLength(500)]
        public string? AccountUrl { get; set; }

        public long CreatedUnixMs { get; set; }
    }
}
