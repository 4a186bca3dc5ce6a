using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models.Scheduler
{
    /// <summary>
    /// Audit entry for one change to a scheduler event.
    /// </summary>
    public class SchedulerEventChangeModel
    {
        /// <summary>
        /// Null until insert; the database generates it, though JSON input must still carry the
        /// property.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventModelId { get; set; }
        public SchedulerEventModel? Event { get; set; }

        [Required]
        public required SchedulerEventChangeType ChangeType { get; set; }

        [MaxLength(200)]
        public string? UserName { get; set; }

        /// <summary>
        /// Time of the change in UTC epoch milliseconds.
        /// </summary>
        [Required]
        public required long AtUtcMs { get; set; }

        [MaxLength(1000)]
        public string? Note { get; set; }

        [MaxLength(64)]
        public string ChangeGuid { get; set; } = string.Empty;

        /// <summary>True when the change came from another participant.</summary>
        public bool Federated { get; set; }

        /// <summary>UTC epoch milliseconds at which the change was read; null while unread.</summary>
        public long? ReadAtUtcMs { get; set; }

        /// <summary>The event's ScheduleVersion after this change.</summary>
        public int ScheduleVersion { get; set; }
    }
}
