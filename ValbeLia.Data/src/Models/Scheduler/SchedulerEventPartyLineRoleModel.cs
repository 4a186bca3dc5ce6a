/*
 * Grants a web-panel role to one party line of an event, naming the line by its PartyLineKey
 * string and the role by WebPanelRoleModelId, so each role and line pair takes its own row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventPartyLineRoleModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerEventModelId { get; set; }
        public SchedulerEventModel? Event { get; set; }

        [Required]
        [MaxLength(128)]
        public required string PartyLineKey { get; set; }

        [Required]
        public required long WebPanelRoleModelId { get; set; }
        public WebPanelRoleModel? Role { get; set; }
    }
}
