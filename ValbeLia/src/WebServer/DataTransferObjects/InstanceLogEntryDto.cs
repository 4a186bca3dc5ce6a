/*
 * Turns one StreamLogsResponse from an instance's log stream into a web-facing entry tagged with
 * the instance Id the caller passes in. The timestamp stays split into seconds and nanoseconds,
 * the severity is mapped from the message's value to the model enum through Utilities, and a null
 * message becomes an empty string.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InstanceLogEntryDto
    {
        public int AtherInstanceId { get; set; }
        public long TimestampSeconds { get; set; }
        public int TimestampNanos { get; set; }
        public ValbeLia.Models.Enums.LogSeverity Severity { get; set; }
        public string Message { get; set; } = string.Empty;

        public static InstanceLogEntryDto FromProto(StreamLogsResponse response, int atherInstanceId) => new()
        {
            AtherInstanceId = atherInstanceId,
            TimestampSeconds = response.TimestampSeconds,
            TimestampNanos = response.TimestampNanos,
            Severity = Utilities.ProtoLogSeverityToLogSeverity(response.Severity),
            Message = response.Message ?? string.Empty
        };
    }
}
