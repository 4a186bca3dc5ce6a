/*
 * Maps inbound audio streams between the gRPC message and its REST DTO in both directions, singly
 * or as lists. Packet time is shown in microseconds in the DTO, and the message splits it into an
 * enum plus a custom value. The ToProto direction stamps a fresh provisioning time on each stream.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class InboundStreamDto {
    public uint SessionId { get; set; }
    public int StreamVersion { get; set; }
    public string Codec { get; set; } = string.Empty;
    public int NumberOfChannels { get; set; }
    public int SampleRate { get; set; }
    /// <summary>
    /// Microseconds, derived from the message's packet-time enum and custom-microseconds field.
    /// </summary>
    public int PacketTime { get; set; }
    public RemoteAddressDto RemoteAddress { get; set; } = new RemoteAddressDto();
    public string StreamName { get; set; } = string.Empty;
    public ScheduledEventOriginDto? ScheduledEvent { get; set; }
    public bool RedundantLeg { get; set; }
}

public static class InboundStreamDtoExtensions {
    public static List<InboundStreamDto> ToDto(this List<InboundAudioStream> streams) {
        return streams.Select(s => s.ToDto()).ToList();
    }

    /// <summary>
    /// Codec is rendered as a string and the unsigned StreamVersion is cast to int. ScheduledEvent
    /// is derived from the stream's activators.
    /// </summary>
    public static InboundStreamDto ToDto(this InboundAudioStream stream) {
        return new InboundStreamDto() {
            SessionId = stream.SessionId,
            StreamVersion = (int)stream.StreamVersion,
            NumberOfChannels = stream.NumberOfChannels,
            SampleRate = stream.SampleRate,
            Codec = Utilities.CodecToString(stream.Codec),
            PacketTime = Utilities.PacketTimeToMicroseconds(stream.PacketTime, stream.PacketTimeCustomMicroseconds),
            RemoteAddress = stream.RemoteAddress.ToDto(),
            StreamName = stream.StreamName,
            ScheduledEvent = ScheduledEventOriginDto.Of(stream.Activators),
            RedundantLeg = stream.RedundantLeg,
        };
    }

    public static List<InboundAudioStream> ToProto(this List<InboundStreamDto> streams) {
        return streams.Select(s => s.ToProto()).ToList();
    }

    /// <summary>
    /// The microsecond count is turned back into a PacketTime value, with customMicroseconds
    /// returned alongside it. ScheduledEvent is not carried into the message, and ProvisionedAt is
    /// set to the moment of conversion.
    /// </summary>
    public static InboundAudioStream ToProto(this InboundStreamDto stream) {
        PacketTime packetTime = Utilities.MicrosecondsToPacketTime(stream.PacketTime, out uint customMicroseconds);
        return new InboundAudioStream() {
            SessionId = stream.SessionId,
            StreamVersion = (uint)stream.StreamVersion,
            NumberOfChannels = stream.NumberOfChannels,
            SampleRate = stream.SampleRate,
            Codec = Utilities.StringToCodec(stream.Codec),
            PacketTime = packetTime,
            PacketTimeCustomMicroseconds = customMicroseconds,
            RemoteAddress = stream.RemoteAddress.ToProto(),
            StreamName = stream.StreamName,
            RedundantLeg = stream.RedundantLeg,
            ProvisionedAt = Utilities.ProvisionedAtNow(),
        };
    }
}
