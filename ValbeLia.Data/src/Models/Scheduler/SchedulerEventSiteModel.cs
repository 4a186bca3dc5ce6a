/*
 * Attaches one scheduler site to one event; an event reaches its sites through its Sites
 * collection of these rows, each holding both required Ids.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventSiteModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventModelId { get; set; }
        public SchedulerEventModel? Event { get; set; }

        [Required]
        public required long SchedulerSiteModelId { get; set; }
        public SchedulerSiteModel? Site { get; set; }
    }
}
