using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    /// <summary>
    /// A scheduler peer: either the local participant or a remote one.
    /// </summary>
    public class SchedulerParticipantModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Name { get; set; }

        [Required]
        [MaxLength(20)]
        public required string Abbreviation { get; set; }

        /// <summary>
        /// Tells the local participant apart from remote ones.
        /// </summary>
        [Required]
        public required bool IsLocal { get; set; }

        /// <summary>
        /// Address of the participant's service, at most 300 characters.
        /// </summary>
        [MaxLength(300)]
        public string? BaseUrl { get; set; }

        /// <summary>
        /// Last time this participant was heard from, in UTC ms.
        /// </summary>
        public long? LastSeenAtUtcMs { get; set; }

        /// <summary>
        /// When non-null, the participant's <see cref="Name"/> has been confirmed.
        /// </summary>
        public long? NameConfirmedAtUtcMs { get; set; }

        /// <summary>
        /// Admin-chosen instance ID for the administrative core.
        /// </summary>
        [MaxLength(64)]
        public string? AdminId { get; set; }

        /// <summary>
        /// Fingerprint of the administrative core's certificate authority.
        /// </summary>
        [MaxLength(100)]
        public string? CaFingerprint { get; set; }

        /// <summary>
        /// Version of the participant's admin server, as it last reported it.
        /// </summary>
        [MaxLength(100)]
        public string? AdminVersion { get; set; }

        /// <summary>
        /// The sites that belong to this participant.
        /// </summary>
        public ICollection<SchedulerSiteModel>? Sites { get; set; }
    }
}
