/*
 * Converts inbound audio stream records between the gRPC message InboundAudioStream and the
 * JSON-facing InboundStreamDto, both one at a time and for whole lists. ToDto turns the codec enum
 * into a string and the packet-time enum plus its custom value into one microsecond figure through
 * Utilities; ToProto reverses both and stamps ProvisionedAt with the current time. The mapping is
 * not symmetric: ScheduledEvent is filled from the stream's activators on the way out but ToProto
 * does not write it back.
 */
using ValbeLia.Data.Migrations;
using ValbeLia.Protos;


namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InboundStreamDto
    {
        public uint SessionId { get; set; }
        public int StreamVersion { get; set; }
        public int NumberOfChannels { get; set; }
        public int SampleRate { get; set; }
        public string Codec { get; set; } = string.Empty;
        public int PacketTime { get; set; }
        public RemoteAddressDto RemoteAddress { get; set; } = new RemoteAddressDto();
        public string StreamName { get; set; } = string.Empty;
        public ScheduledEventOriginDto ScheduledEvent { get; set; }
    }

    public static class InboundStreamDtoExtensions
    {
        public static List<InboundStreamDto> ToDto(this List<InboundAudioStream> streams)
        {
            return streams.Select(s => s.ToDto()).ToList();
        }

        public static InboundStreamDto ToDto(this InboundAudioStream stream)
        {
            return new InboundStreamDto
            {
                SessionId = stream.SessionId,
                StreamVersion = (int)stream.StreamVersion,
                NumberOfChannels = stream.NumberOfChannels,
                SampleRate = stream.SampleRate,
                Codec = Utilities.CodecToString(stream.Codec),
                PacketTime = Utilities.PacketTimeToMicroseconds(
                    stream.PacketTime, stream.PacketTimeCustomMicroseconds),
                RemoteAddress = stream.RemoteAddress.ToDto(),
                StreamName = stream.StreamName,
                ScheduledEvent = ScheduledEventOriginDto.Of(stream.Activators)
            };
        }

        public static List<InboundAudioStream> ToProto(this List<InboundStreamDto> streams)
        {
            return streams.Select(s => s.ToProto()).ToList();
        }

        public static InboundAudioStream ToProto(this InboundStreamDto stream)
        {
            // The out parameter receives the custom microsecond count that pairs with the returned
            // enum value, and both are written to the message below.
            var packetTime = Utilities.MicrosecondsToPacketTime(
                stream.PacketTime, out var customMicroseconds);
            return new InboundAudioStream
            {
                SessionId = stream.SessionId,
                StreamVersion = (uint)stream.StreamVersion,
                NumberOfChannels = stream.NumberOfChannels,
                SampleRate = stream.SampleRate,
                Codec = Utilities.StringToCodec(stream.Codec),
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = customMicroseconds,
                RemoteAddress = stream.RemoteAddress.ToProto(),
                StreamName = stream.StreamName,
                ProvisionedAt = Utilities.ProvisionedAtNow()
            };
        }
    }    
}
