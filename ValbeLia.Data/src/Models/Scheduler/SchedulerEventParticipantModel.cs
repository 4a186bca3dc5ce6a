/*
 * Links a participant to one event and tracks the invitation from there: invite status and
 * response, acknowledgement and its delivery, granted rights, cancellation delivery, the delivered
 * schedule version, administrator change delivery and Core version mismatch handling. Its Cores
 * collection holds the SchedulerEventCoreModel rows that point back to this row through
 * SchedulerEventParticipantModelId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventParticipantModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventModelId { get; set; }
        public SchedulerEventModel? Event { get; set; }

        [Required]
        public required long SchedulerParticipantModelId { get; set; }
        public SchedulerParticipantModel? Participant { get; set; }

        [Required]
        public required SchedulerParticipantInviteStatus InviteStatus { get; set; }

        public long? RespondedAtUtcMs { get; set; }

        [Required]
        public bool Acknowledged { get; set; } = false;
        public long? AcknowledgedAtUtcMs { get; set; }

        [Required]
        public bool AcknowledgeDelivered { get; set; } = false;

        [MaxLength(256)]
        public string? RejectReason { get; set; }

        /// <summary>
        /// Both rights default to false, so a new invitee holds neither until one is set.
        /// </summary>
        [Required]
        public bool CanPublishNonPartyLineAudio { get; set; } = false;

        [Required]
        public bool CanInviteOthers { get; set; } = false;

        [MaxLength(1000)]
        public string? LastError { get; set; }

        public long? CancelDeliveredAtUtcMs { get; set; }

        /// <summary>
        /// Starts at 0 like the event's ScheduleVersion, so a new row matches a new event.
        /// </summary>
        [Required]
        public int DeliveredScheduleVersion { get; set; } = 0;

        /// <summary>Order in which the participant was invited.</summary>
        public int InviteOrder { get; set; }

        /// <summary>UTC time a change of administrator reached this participant; null until then.</summary>
        public long? AdministratorChangeDeliveredAtUtcMs { get; set; }

        /// <summary>The participant's Core versions that differ from the host's; null when none.</summary>
        [MaxLength(500)]
        public string? MismatchedCoreVersions { get; set; }

        /// <summary>
        /// Both mismatch flags default to false on a new row.
        /// </summary>
        public bool AwaitingHostApproval { get; set; }

        public bool AdmittedDespiteMismatch { get; set; }

        public ICollection<SchedulerEventCoreModel>? Cores { get; set; }
    }
}
