/*
 * Shapes a Core's incoming-call notification for the WebSocket feed under the caller-supplied
 * instance id. Null text fields become empty strings.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class IncomingCallWebSocketDto {
    public int InstanceId { get; set; }
    public int UserData { get; set; }
    public uint SessionId { get; set; }
    public string FromUri { get; set; } = "";
    public string FromDisplayName { get; set; } = "";
    public string CallId { get; set; } = "";

    public static IncomingCallWebSocketDto FromProto(int instanceId, IncomingCallNotification n) => new() {
        InstanceId = instanceId,
        UserData = n.UserData,
        SessionId = n.SessionId,
        FromUri = n.FromUri ?? "",
        FromDisplayName = n.FromDisplayName ?? "",
        CallId = n.CallId ?? "",
    };
}
