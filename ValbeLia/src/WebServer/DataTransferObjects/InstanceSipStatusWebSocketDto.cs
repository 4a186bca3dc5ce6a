/*
 * Converts a SipStatusUpdate into a nested WebSocket payload: an instance-level wrapper holding
 * one entry per account status, each with an optional active-call block.
 * InstanceSipStatusWebSocketDto.FromProto maps each account status through
 * SipAccountStatusWebSocketDto.FromProto, which calls ActiveCallInfoWebSocketDto.FromProto only
 * when CallActive is set, and that in turn maps the call's receive statistics when present.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;


namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// WebSocket relay DTO for live SIP account status from an Ather instance.
    /// Matches the client-side InstanceSipStatusWebSocketEvent.
    /// </summary>
    public class SipAccountStatusWebSocketDto
    {
        public uint SessionId { get; set; }
        /// <summary>
        /// Sent as the enum's integer value, so the client sees a number rather than a name.
        /// </summary>
        public int RegistrationStatus { get; set; }
        public bool CallActive { get; set; }
        public ActiveCallInfoWebSocketDto? ActiveCall { get; set; }

        /// <summary>
        /// ActiveCall is null whenever CallActive is false, even if the message carries call
        /// details; when CallActive is true but no call message is present, an empty block is sent
        /// rather than null.
        /// </summary>
        public static SipAccountStatusWebSocketDto FromProto(SipAccountStatus s) => new()
        {
            SessionId = s.SessionId,
            RegistrationStatus = (int)s.RegistrationStatus,
            CallActive = s.CallActive,
            ActiveCall = s.CallActive ? ActiveCallInfoWebSocketDto.FromProto(s.ActiveCall) : null
        };
    }

    public class ActiveCallInfoWebSocketDto
    {
        public string CallId { get; set; } = "";
        public string FromUri { get; set; } = "";
        public string FromDisplayName { get; set; } = "";
        public string ToUri { get; set; } = "";
        public string ToDisplayName { get; set; } = "";
        public ulong DurationSeconds { get; set; }
        public bool IsIncoming { get; set; }
        /// <summary>
        /// Stays null when the call message has no receive statistics, through the null-conditional
        /// call in FromProto.
        /// </summary>
        public ReceiveStatisticsDto? ReceiveStatistics { get; set; }

        public static ActiveCallInfoWebSocketDto FromProto(ActiveCallInfo? c)
        {
            // A null call gives empty strings, zero duration, IsIncoming false and no statistics.
            if (c == null) return new();
            return new ActiveCallInfoWebSocketDto
            {
                CallId = c.CallId ?? "",
                FromUri = c.FromUri ?? "",
                FromDisplayName = c.FromDisplayName ?? "",
                ToUri = c.ToUri ?? "",
                ToDisplayName = c.ToDisplayName ?? "",
                DurationSeconds = c.DurationSeconds,
                IsIncoming = c.IsIncoming,
                ReceiveStatistics = c.ReceiveStatistics?.ToDto()
            };
        }
    }

    public class InstanceSipStatusWebSocketDto
    {
        public int InstanceId { get; set; }
        public int UserData { get; set; }
        public List<SipAccountStatusWebSocketDto> AccountStatuses { get; set; } = new();

        public static InstanceSipStatusWebSocketDto FromProto(int instanceId, SipStatusUpdate update) => new()
        {
            InstanceId = instanceId,
            UserData = update.UserData,
            AccountStatuses = update.AccountStatuses
                .Select(SipAccountStatusWebSocketDto.FromProto).ToList()
        };
    }
}
