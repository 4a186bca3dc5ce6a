/*
 * Stores one Core's place in a scheduled event: it ties an event participant to a peer key and
 * index, a display name, an audio address and a port base, and records the state of pushing the
 * event to that Core. Event and event-participant links are required members that every object
 * initializer must set, while the site and instance links are optional. Resource bindings point
 * back to this row through their own SchedulerEventCoreModelId and are reached through
 * ResourceBindings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventCoreModel
    {
        /// <summary>
        /// The database assigns this value on insert; JsonRequired still makes the property appear
        /// in any JSON being deserialized, even if its value is null.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventModelId { get; set; }
        public SchedulerEventModel? Event { get; set; }

        [Required]
        public required long SchedulerEventParticipantModelId { get; set; }
        public SchedulerEventParticipantModel? EventParticipant { get; set; }

        public long? SchedulerSiteModelId { get; set; }
        public SchedulerSiteModel? Site { get; set; }

        public long? AtherInstanceModelId { get; set; }
        public AtherInstanceModel? AtherInstance { get; set; }

        [Required]
        [MaxLength(128)]
        public required string PeerKey { get; set; }

        [Required]
        public required int PeerIndex { get; set; }

        [Required]
        [MaxLength(300)]
        public required string DisplayName { get; set; }

        [Required]
        [MaxLength(100)]
        public required string AudioIpAddress { get; set; }

        /// <summary>Where AudioIpAddress came from.</summary>
        public SchedulerAudioAddressSource AudioAddressSource { get; set; }

        /// <summary>
        /// 45 characters fits the longest textual IPv6 address, including IPv4-mapped forms.
        /// </summary>
        [MaxLength(45)]
        public string? PublicIpAddress { get; set; }

        [MaxLength(100)]
        public string? CoreVersion { get; set; }

        [Required]
        public required int PortBase { get; set; }

        [Required]
        public required SchedulerCorePushState PushState { get; set; }

        [MaxLength(1000)]
        public string? LastError { get; set; }

        public long? LastPushedAtUtcMs { get; set; }

        [Required]
        public int PushedScheduleVersion { get; set; } = 0;

        public ICollection<SchedulerEventResourceBindingModel>? ResourceBindings { get; set; }
    }
}
