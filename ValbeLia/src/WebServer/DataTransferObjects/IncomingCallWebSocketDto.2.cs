using ValbeLia.Protos;


namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Admin-UI relay DTO for the instance's IncomingCallNotificationStream
/// events — one per SIP call offered on the receive profile.
/// </summary>
public class IncomingCallWebSocketDto
{
    /// <summary>
    /// Instance id comes from the caller because the notification does not carry it.
    /// </summary>
    public int InstanceId { get; set; }
    public int UserData { get; set; }
    public uint SessionId { get; set; }
    public string FromUri { get; set; } = "";
    public string FromDisplayName { get; set; } = "";
    public string CallId { get; set; } = "";

    public static IncomingCallWebSocketDto FromProto(
        int instanceId,
        IncomingCallNotification n) => new()
        {
            InstanceId = instanceId,
            UserData = n.UserData,
            SessionId = n.SessionId,
            FromUri = n.FromUri ?? "",
            FromDisplayName = n.FromDisplayName ?? "",
            CallId = n.CallId ?? ""
        };
}
