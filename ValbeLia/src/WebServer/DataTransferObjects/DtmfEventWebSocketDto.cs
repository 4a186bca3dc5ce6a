/*
 * Copies a DtmfEvent message into a settable object tagged with the instance id the caller passes
 * in.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class DtmfEventWebSocketDto
{
    public int InstanceId { get; set; }
    public int UserData { get; set; }
    public uint SessionId { get; set; }
    public string Key { get; set; } = "";
    public uint DurationMs { get; set; }
    public long ReceivedUnixMs { get; set; }

    public static DtmfEventWebSocketDto FromProto(int instanceId, DtmfEvent e)
    {
        return new DtmfEventWebSocketDto
        {
            InstanceId = instanceId,
            UserData = e.UserData,
            SessionId = e.SessionId,
            Key = e.Key ?? "",
            DurationMs = e.DurationMs,
            ReceivedUnixMs = e.ReceivedUnixMs,
        };
    }
}
