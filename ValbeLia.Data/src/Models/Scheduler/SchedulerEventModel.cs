/*
 * Holds a scheduled event as the root of the scheduler data: identity, timing, recurrence, origin
 * participant, cancellation, handover, lock state and audio stream settings. Party lines,
 * participants, sites, Cores, change records, feeds and receives each point back here through
 * SchedulerEventModelId and appear in the nullable collections below. ScheduleVersion is mirrored
 * by number fields on change, participant and Core rows, each of which also starts at 0.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        [MaxLength(128)]
        public required string EventGuid { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Name { get; set; }

        [MaxLength(1000)]
        public string? Description { get; set; }

        [MaxLength(200)]
        public string? OwnerName { get; set; }

        /// <summary>The partition that scopes the event; 1 is the Default partition.</summary>
        public long PartitionId { get; set; } = 1;

        [Required]
        public required SchedulerEventStatus Status { get; set; }

        [Required]
        public required long StartUtcMs { get; set; }

        [Required]
        public required long EndUtcMs { get; set; }

        [MaxLength(100)]
        public string? Timezone { get; set; }

        [MaxLength(1000)]
        public string? Tags { get; set; }

        [Required]
        public bool IsOngoing { get; set; } = false;

        /// <summary>
        /// With the required modifier, every object initializer must set this even though it also
        /// has a default of false.
        /// </summary>
        [Required]
        public required bool IsRecurring { get; set; } = false;

        /// <summary>
        /// Both recurrence fields are nullable and separate from IsRecurring, so a non-recurring
        /// event can leave them null.
        /// </summary>
        public int? RecurringEvery { get; set; }
        public SchedulerRecurringUnit? RecurringUnit { get; set; }

        [Required]
        public required long OriginSchedulerParticipantModelId { get; set; }
        public SchedulerParticipantModel? OriginParticipant { get; set; }

        [Required]
        public required bool IsRemoteOrigin { get; set; } = false;

        public long? MeshFrozenAtUtcMs { get; set; }

        /// <summary>
        /// Starts at 0, matching the 0 defaults of participant DeliveredScheduleVersion and Core
        /// PushedScheduleVersion, so a new event and its new rows begin with equal versions.
        /// </summary>
        [Required]
        public int ScheduleVersion { get; set; } = 0;

        public long? HostCancelledAtUtcMs { get; set; }
        [MaxLength(1000)]
        public string? HostCancelReason { get; set; }
        public SchedulerHostCancelResolution? HostCancelResolution { get; set; }

        /// <summary>True when the host cancelled the event for every participant.</summary>
        public bool CancelledForEveryone { get; set; }

        /// <summary>The participant the host handed the event over to; null while the host keeps it.</summary>
        public long? HandedOverToSchedulerParticipantModelId { get; set; }

        /// <summary>A locked event takes no further schedule changes.</summary>
        public bool IsLocked { get; set; }

        /// <summary>The host's Core versions, joined; null when unknown.</summary>
        [MaxLength(500)]
        public string? HostCoreVersions { get; set; }

        public SchedulerMismatchedCorePolicy MismatchedCorePolicy { get; set; }

        [Required]
        public required long CreatedAtUtcMs { get; set; }

        /// <summary>
        /// These collections are null until assigned or loaded, so callers must check before
        /// enumerating them.
        /// </summary>
        public ICollection<SchedulerEventPartyLineModel>? PartyLines { get; set; }
        public ICollection<SchedulerEventParticipantModel>? Participants { get; set; }
        public ICollection<SchedulerEventSiteModel>? Sites { get; set; }
        public ICollection<SchedulerEventCoreModel>? Cores { get; set; }
        public ICollection<SchedulerEventChangeModel>? Changes { get; set; }
        public ICollection<SchedulerEventFeedModel>? Feeds { get; set; }
        public ICollection<SchedulerEventReceiveModel>? Receives { get; set; }

        /// <summary>
        /// Defaults to 32 slots; party lines and feeds carry their own PortSlot numbers.
        /// </summary>
        [Required]
        public int ReservedPortSlots { get; set; } = 32;

        /// <summary>
        /// L16 at 48000 Hz with 10000 µs packets gives 480 samples, or 960 bytes, per channel in
        /// each packet.
        /// </summary>
        [Required]
        [MaxLength(20)]
        public string StreamCodec { get; set; } = "L16";

        [Required]
        public int StreamSampleRate { get; set; } = 48000;

        [Required]
        public int StreamPacketTimeMicroseconds { get; set; } = 10000;
    }
}
