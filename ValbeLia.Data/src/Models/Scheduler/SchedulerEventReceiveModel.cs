/*
 * Records that an event feed, named by its FeedKey string, is received into a site resource within
 * a group. The group and resource links are both required here, whereas a feed row holds them as
 * optional; the feed itself is matched by key, not by row Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventReceiveModel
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
        public required long SchedulerGroupModelId { get; set; }
        public SchedulerGroupModel? Group { get; set; }

        [Required]
        public required long SchedulerSiteResourceModelId { get; set; }
        public SchedulerSiteResourceModel? Resource { get; set; }
    }
}
