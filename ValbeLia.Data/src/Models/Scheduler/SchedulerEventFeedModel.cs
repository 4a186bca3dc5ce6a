/*
 * Describes one audio feed published into an event: a feed key, the participant that publishes it,
 * a label and an order position, with optional party-line, port slot, site, group and resource
 * links. Receive rows refer to a feed through the same FeedKey string rather than through this
 * row's Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventFeedModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventModelId { get; set; }
        public SchedulerEventModel? Event { get; set; }

        [Required]
        [MaxLength(128)]
        public required string FeedKey { get; set; }

        [Required]
        public required long PublisherSchedulerParticipantModelId { get; set; }
        public SchedulerParticipantModel? Publisher { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Label { get; set; }

        [MaxLength(128)]
        public string? PartyLineKey { get; set; }

        [Required]
        public required int OrderIndex { get; set; }

        /// <summary>
        /// Nullable, unlike the party-line PortSlot, which defaults to 0, so a feed can exist with
        /// no slot recorded.
        /// </summary>
        public int? PortSlot { get; set; }

        public long? SchedulerSiteModelId { get; set; }
        public SchedulerSiteModel? Site { get; set; }

        public long? SchedulerGroupModelId { get; set; }
        public SchedulerGroupModel? Group { get; set; }

        public long? SchedulerSiteResourceModelId { get; set; }
        public SchedulerSiteResourceModel? Resource { get; set; }
    }
}
