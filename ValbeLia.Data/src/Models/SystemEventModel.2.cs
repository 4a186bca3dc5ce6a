/*
 * Records one system event from an instance: a boot id and sequence number, kind, severity and
 * category, a title with optional detail and condition id, and three timestamps in Unix
 * milliseconds.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models
{
    public class SystemEventModel
    {
        [JsonRequired]
        public long? Id { get; set; }

        /// <summary>
        /// Nullable yet required, so creators must state the instance id explicitly, even when it
        /// is null.
        /// </summary>
        public required long? QuameniaInstanceModelId { get; set; }

        [Required]
        [MaxLength(64)]
        public required string BootId { get; set; }

        public long Sequence { get; set; }

        public SystemEventKind Kind { get; set; }
        public SystemEventSeverity Severity { get; set; }
        public SystemEventCategory Category { get; set; }

        [MaxLength(200)]
        public string? ConditionId { get; set; }
        [Required]
        [MaxLength(500)]
        public required string Title { get; set; }

        [MaxLength(2000)]
        public string? Detail { get; set; }
        public long TimestampUnixMs { get; set; }

        public long RaisedAtUnixMs { get; set; }

        // Originating entity.
        public EntityType EntityType { get; set; }
        public long SessionId { get; set; }

        // Receive time.
        public long ReceivedAtUnixMs { get; set; }
    }
}
