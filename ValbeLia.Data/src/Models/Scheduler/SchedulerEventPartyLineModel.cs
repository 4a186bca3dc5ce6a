/*
 * Defines one party line within an event: key, label, optional page, order position and port slot,
 * visibility flags and an optional source feed key. Other rows find a party line by this
 * PartyLineKey string, as resource bindings and party-line roles carry the same key rather than
 * this row's Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerEventPartyLineModel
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
        [MaxLength(200)]
        public required string Label { get; set; }

        [MaxLength(200)]
        public string? Page { get; set; }

        [Required]
        public required int OrderIndex { get; set; }

        /// <summary>
        /// Defaults to 0, whereas a feed's PortSlot may be null.
        /// </summary>
        [Required]
        public int PortSlot { get; set; } = 0;

        [Required]
        public bool Hidden { get; set; } = false;

        [Required]
        public bool ShowInPanel { get; set; } = false;

        [MaxLength(128)]
        public string? SourceFeedKey { get; set; }
    }
}
