/*
 * Places one site resource in one group; OrderIndex gives its position among the group's
 * resources, which the group reaches through its Resources collection.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerGroupResourceModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerGroupModelId { get; set; }
        public SchedulerGroupModel? Group { get; set; }

        [Required]
        public required long SchedulerSiteResourceModelId { get; set; }
        public SchedulerSiteResourceModel? Resource { get; set; }

        [Required]
        public required int OrderIndex { get; set; }
    }
}
