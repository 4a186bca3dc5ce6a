using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Extensions to the OutboundAudioStream gRPC type
/// Helps build its REST counterpart.
/// </summary>
public static class OutboundStreamDtoExtensions
{
    /// <summary>
    /// Shortcut to convert a list of outbound audio streams to their REST counterpart.
    /// </summary>
    /// <param name="streams">List of gRPC outbound audio streams</param>
    /// <returns>REST outbound stream dto</returns>
    public static List<OutboundStreamDto> ToDto(this List<OutboundAudioStream> streams)
    {
        // Produces a new list, so changes to the result never touch the source; an empty input
        // yields an empty list.
        return [.. streams.Select(s => s.ToDto())];
    }
    /// <summary>
    /// Shortcut to convert an outbound audio stream to its REST counterpart.
    /// </summary>
    /// <param name="stream">The gRPC protocol</param>
    /// <returns>The REST dto object</returns>
    public static OutboundStreamDto ToDto(this OutboundAudioStream stream)
    {
        // Session and format fields are copied as is; codec and packet time go through the shared
        // conversions so REST values stay symmetric with ToProto.
        return new OutboundStreamDto
        {
            StreamName = stream.StreamName,
            SessionId = stream.SessionId,
            SessionVersion = stream.SessionVersion,
            NumberOfChannels = stream.NumberOfChannels,
            SampleRate = stream.SampleRate,
            Codec = Utilities.CodecToString(stream.Codec),
            PacketTime = Utilities.PacketTimeToMicroseconds(stream.PacketTime, stream.PacketTimeCustomMicroseconds),
            DestinationAddresses = [.. stream.DestinationAddresses.Select(a => a.ToDto())],
            ConcealmentStatus = stream.PacketLossConcealment?.Enabled == true ? stream.ConcealmentStatus.ToDto() : null,
            ScheduledEvent = ScheduledEventOriginDto.Of(stream.Activators),
        };
    }


    /// <summary>
    /// Shortcut to convert a list of outbound audio stream rest objects to protocol types.
    /// </summary>
    /// <param name="streams">A list of the dto objects</param>
    /// <returns>A list of the gRPC protocol objects</returns> 
    public static List<OutboundAudioStream> ToProto(this List<OutboundStreamDto> streams)
    {
        return [.. streams.Select(s => s.ToProto())];
    }

    /// <summary>
    /// Shortcut to convert an outbound audio stream rest object to its protocol type.
    /// </summary>
    /// <param name="stream">The REST object</param>
    /// <returns>The gRPC protocol object</returns>
    public static OutboundAudioStream ToProto(this OutboundStreamDto stream)
    {
        // The REST side keeps packet time as plain microseconds; this splits it back into the enum
        // and, through the out value, the custom microseconds the proto needs.
        var packetTime = Utilities.MicrosecondsToPacketTime(stream.PacketTime, out uint packetTimeCustomMicroseconds);

        // Activators, concealment settings and concealment status are not carried from the dto, so
        // the proto built here leaves them unset.
        var outbound = new OutboundAudioStream
        {
            StreamName = stream.StreamName,
            SessionId = stream.SessionId,
            SessionVersion = stream.SessionVersion,
            NumberOfChannels = stream.NumberOfChannels,
            SampleRate = stream.SampleRate,
            Codec = Utilities.StringToCodec(stream.Codec),
            PacketTime = packetTime,
            PacketTimeCustomMicroseconds = packetTimeCustomMicroseconds,
            DestinationAddresses = { stream.DestinationAddresses.Select(a => a.ToProto()) },
            ProvisionedAt = Utilities.ProvisionedAtNow()
        };

        return outbound;
    }
}
