/*
 * Defines a named group of resources within one site, placed by OrderIndex, with an optional
 * description and a prefix of at most 7 characters. Its resources are listed through
 * SchedulerGroupResourceModel rows, which give each resource its position in the group.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ValbeLia.Models.Scheduler
{
    public class SchedulerGroupModel
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonRequired]
        public long? Id { get; set; }

        [Required]
        public required long SchedulerSiteModelId { get; set; }
        public SchedulerSiteModel? Site { get; set; }

        [Required]
        [MaxLength(200)]
        public required string Name { get; set; }

        [MaxLength(1000)]
        public string? Description { get; set; }

        [MaxLength(7)]
        public string? Prefix { get; set; }

        [Required]
        public required int OrderIndex { get; set; }

        public ICollection<SchedulerGroupResourceModel>? Resources { get; set; }
    }
}
