using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models
{
    /// <summary>
    /// Per-instance configuration for the web panel, including the state of its
    /// certificate issuance. One row per <see cref="AtherInstanceModel"/>.
    /// </summary>
    public class InstanceWebPanelModel
    {
        /// <summary>
        /// Null until the row is saved; the database assigns the key on insert.
        /// </summary>
        public long? Id { get; set; }

        public long AtherInstanceModelId { get; set; }

        public bool ExposedToInternet { get; set; } = false;

        /// <summary>
        /// Leaf public hostname.
        /// </summary>
        [MaxLength(253)]
        public string? PublicHostname { get; set; }

        /// <summary>
        /// Selects the ACME staging environment for new orders; the issued certificate's own
        /// environment is kept separately in IssuedStaging.
        /// </summary>
        public bool LetsEncryptStaging { get; set; } = false;

        /// <summary>
        /// The Pending fields describe one in-flight DNS challenge order and are read together as a
        /// set.
        /// </summary>
        [MaxLength(500)]
        public string? PendingOrderUrl { get; set; }

        [MaxLength(253)]
        public string? PendingHostname { get; set; }

        [MaxLength(300)]
        public string? PendingTxtName { get; set; }

        [MaxLength(200)]
        public string? PendingTxtValue { get; set; }

        /// <summary>
        /// Times here and below are Unix epoch milliseconds.
        /// </summary>
        public long? PendingCreatedUnixMs { get; set; }
        public long? PendingExpiresUnixMs { get; set; }

        [MaxLength(200)]
        public string? IssuedFingerprint { get; set; }

        [MaxLength(253)]
        public string? IssuedHostname { get; set; }

        /// <summary>
        /// Expiry of the issued certificate, in epoch milliseconds.
        /// </summary>
        public long? IssuedNotAfterUnixMs { get; set; }
        public long? IssuedUnixMs { get; set; }
        /// <summary>
        /// Records whether the current certificate came from staging, so a later change to
        /// LetsEncryptStaging can be told apart from what is installed.
        /// </summary>
        public bool IssuedStaging { get; set; } = false;

        [MaxLength(2000)]
        public string? LastError { get; set; }

        /// <summary>
        /// Epoch milliseconds of the error held in LastError.
        /// </summary>
        public long? LastErrorUnixMs { get; set; }

        /// <summary>
        /// Allow-list of key target types this instance may be assigned to.
        /// </summary>
        [MaxLength(1000)]
        public string? AllowedKeyTargetTypes { get; set; }
    }
}
