/*
 * Builds one transfer object from a DuplexStream message. Its receive and send halves are
 * converted by their own ToDto extensions. Each half is then stamped with the duplex stream's
 * session id and channel count.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// The send and receive halves of one duplex stream.
/// </summary>
public class DuplexStreamDto
{
    public uint SessionId { get; set; }
    public string StreamName { get; set; } = string.Empty;
    public int NumberOfChannels { get; set; }
    public InboundStreamDto Receive { get; set; } = new();
    public OutboundStreamDto Send { get; set; } = new();
}

public static class DuplexStreamDtoExtensions
{
    public static DuplexStreamDto ToDto(this DuplexStream stream)
    {
        var channels = (int)stream.NumberOfChannels;
        // A missing receive or send half is replaced by a new empty message. The receive half also
        // gets a default RemoteAddress when it has none, so ToDto always runs on a populated
        // object.
        var receive = (stream.Receive?.Clone() ?? new InboundAudioStream());
        receive.RemoteAddress ??= new RemoteAddress();

        var inbound = receive.ToDto();
        inbound.SessionId = stream.SessionId;
        inbound.NumberOfChannels = channels;
        // A half keeps the name its own ToDto produced, and only an empty or null name falls back
        // to the duplex stream's name.
        if (string.IsNullOrEmpty(inbound.StreamName))
            inbound.StreamName = stream.StreamName;

        var outbound = (stream.Send ?? new OutboundAudioStream()).ToDto();
        outbound.SessionId = stream.SessionId;
        outbound.NumberOfChannels = channels;
        if (string.IsNullOrEmpty(outbound.StreamName))
            outbound.StreamName = stream.StreamName;

        return new DuplexStreamDto
        {
            SessionId = stream.SessionId,
            StreamName = stream.StreamName,
            NumberOfChannels = channels,
            Receive = inbound,
            Send = outbound,
        };
    }
}
