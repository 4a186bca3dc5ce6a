/*
 * Binds a site resource to a party line on one event Core, with separate inbound and outbound
 * flags and a string of exclusion keys. The Core and resource are linked by Id, while the party
 * line is named by its key string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventResourceBindingModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventCoreModelId { get; set; }
        public SchedulerEventCoreModel? Core { get; set; }

        [Required]
        public required long SchedulerSiteResourceModelId { get; set; }
        public SchedulerSiteResourceModel? Resource { get; set; }

        [Required]
        [MaxLength(128)]
        public required string PartyLineKey { get; set; }

        [Required]
        public required bool Inbound { get; set; }

        [Required]
        public required bool Outbound { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null, so a new object never holds null here.
        /// </summary>
        [MaxLength(1024)]
        public string ExclusionKeys { get; set; } = string.Empty;
    }
}
