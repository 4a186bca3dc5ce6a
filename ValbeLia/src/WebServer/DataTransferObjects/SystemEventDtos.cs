using ValbeLia.Models;
using ValbeLia.Models.Enums;
using System.Text.Json.Serialization;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class SystemEventDto
    {
        /// <summary>
        /// Null for an event that has no database row yet.
        /// </summary>
        public long? Id { get; set; }

        public long QuameniaInstanceId { get; set; }

        public string? QuameniaInstanceName { get; set; }

        public string BootId { get; set; } = "";

        public long Sequence { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SystemEventKind Kind { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SystemEventSeverity Severity { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SystemEventCategory Category { get; set; }

        public string? ConditionId { get; set; }

        public string Title { get; set; } = "";

        public string? Detail { get; set; }

        /// <summary>Unix-ms of the underlying event (e.g. XRUN timestamp).</summary>
        public long TimestampUnixMs { get; set; }

        /// <summary>Unix-ms when the watchdog persisted this row.</summary>
        public long RaisedAtUnixMs { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public EntityType EntityType { get; set; }

        /// <summary>
        /// The stream / tone channel the event is attributed to. Entity-specific and meaningful
        /// alongside <see cref="EntityType"/> — zero when unattributed.
        /// </summary>
        public long SessionId { get; set; }
    }

    public class SystemEventPageDto
    {
        public List<SystemEventDto> Items { get; set; } = new();

        public int Total { get; set; }
    }

    public class InstanceActiveConditionsDto
    {
        public long QuameniaInstanceId { get; set; }

        public string? QuameniaInstanceName { get; set; }

        public List<SystemEventDto> Conditions { get; set; } = new();
    }

    /// <summary>
    /// WebSocket payload for the system-events live feed. <c>InstanceId</c> is
    /// the QuameniaInstance.Id, NOT a connection GUID — see the routing decision
    /// in <c>SystemEventsWebSocketMiddleware</c>.
    /// </summary>
    public class SystemEventsWebSocketDto
    {
        public long InstanceId { get; set; }

        public SystemEventDto? Event { get; set; }

        public List<SystemEventDto>? ActiveConditions { get; set; }
    }

    public static class SystemEventDtoExtensions
    {
        /// <summary>
        /// A row with no instance foreign key maps to QuameniaInstanceId 0. The instance name isn't
        /// stored on the row, so the caller passes it in.
        /// </summary>
        public static SystemEventDto ToDto(this SystemEventModel model, string? instanceName = null) => new()
        {
            Id = model.Id,
            QuameniaInstanceId = model.AtherInstanceModelId ?? 0,
            QuameniaInstanceName = instanceName,
            BootId = model.BootId,
            Sequence = model.Sequence,
            Kind = model.Kind,
            Severity = model.Severity,
            Category = model.Category,
            ConditionId = model.ConditionId,
            Title = model.Title,
            Detail = model.Detail,
            TimestampUnixMs = model.TimestampUnixMs,
            RaisedAtUnixMs = model.RaisedAtUnixMs,
            EntityType = model.EntityType,
            SessionId = model.SessionId,
        };

        /// <summary>
        /// A core's event as a row to store. The kind is the message's own unless the caller gives
        /// another (snapshot rows); text is cut to the column lengths, and an empty condition id
        /// (proto3's unset string) is stored as null.
        /// </summary>
        public static SystemEventModel ToModel(this ValbeLia.Protos.SystemEvent message, long instanceId, SystemEventKind? kind = null) => new()
        {
            Id = null,
            AtherInstanceModelId = instanceId,
            BootId = Truncate(message.BootId, 64),
            Sequence = (long)message.Sequence,
            Kind = kind ?? (SystemEventKind)message.Kind,
            Severity = (SystemEventSeverity)message.Severity,
            Category = (SystemEventCategory)message.Category,
            ConditionId = string.IsNullOrEmpty(message.ConditionId) ? null : Truncate(message.ConditionId, 200),
            Title = Truncate(message.Title, 500),
            Detail = string.IsNullOrEmpty(message.Detail) ? null : Truncate(message.Detail, 2000),
            TimestampUnixMs = message.TimestampUnixMs,
            RaisedAtUnixMs = message.RaisedAtUnixMs,
            EntityType = (EntityType)message.EntityType,
            SessionId = message.SessionId,
        };

        private static string Truncate(string value, int maxLength) =>
            value.Length > maxLength ? value.Substring(0, maxLength) : value;
    }
}
