/*
 * Defines the web-facing shapes of stream routing: incoming streams, outgoing streams, and
 * per-channel mappings between them. Each shape converts between three forms: the DTO, the gRPC
 * proto message and the stored model. DTO and proto conversions translate the codec and packet
 * time through Utilities helpers. DTO and model conversions keep the codec as a plain string,
 * flatten addresses into separate columns and store channel labels as JSON text. Every model also
 * carries a configuration id, which the caller passes in or, for outgoing streams, the DTO itself
 * holds.
 */
using ValbeLia.Models;
using ValbeLia.Protos;
using System.Text.Json;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class StreamRoutingIncomingStreamDto
    {
        public uint StreamId { get; set; }

        /// <summary>
        /// Starts as a new address so conversions that read its members don't meet a null on a DTO
        /// built without one.
        /// </summary>
        public RemoteAddressDto SourceAddress { get; set; } = new();

        public int NumberOfChannels { get; set; }

        public int SampleRate { get; set; }

        public string Codec { get; set; } = string.Empty;

        /// <summary>
        /// A single microsecond figure, while the proto splits packet time into a PacketTime value
        /// plus a custom-microseconds field; the Utilities helpers below convert between the two.
        /// </summary>
        public int PacketTimeMicroseconds { get; set; }

        public string StreamName { get; set; } = string.Empty;

        /// <summary>
        /// Empty by default; the model form keeps these labels as a JSON array string rather than a
        /// list.
        /// </summary>
        public List<string> ChannelLabels { get; set; } = new();
    }

    public class StreamRoutingOutgoingStreamDto
    {
        public uint StreamId { get; set; }

        public List<RemoteAddressDto> DestinationAddresses { get; set; } = new();

        public int NumberOfChannels { get; set; }

        public int SampleRate { get; set; }

        public string Codec { get; set; } = string.Empty;

        public int PacketTimeMicroseconds { get; set; }

        public uint SessionVersion { get; set; }

        public string StreamName { get; set; } = string.Empty;

        /// <summary>
        /// Order is kept through every conversion, since labels are copied and serialized as a
        /// list.
        /// </summary>
        public List<string> ChannelLabels { get; set; } = new();

        /// <summary>
        /// Model-DTO mapping needs this on the outgoing side.
        /// </summary>
        public long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    }

    /// <summary>
    /// Sends one channel of an incoming stream to one channel of an outgoing stream, each named by
    /// stream id and channel index, with a gain applied.
    /// </summary>
    public class StreamChannelMappingDto
    {
        public uint IncomingStreamId { get; set; }

        public int IncomingChannelIndex { get; set; }

        public uint OutgoingStreamId { get; set; }

        public int OutgoingChannelIndex { get; set; }

        [GainDb]
        public float Gain { get; set; }
    }

    public static class StreamRoutingDtoExtensions
    {
        public static IncomingStream ToProto(this StreamRoutingIncomingStreamDto dto)
        {
            // Called once so both the PacketTime value and its out custom-microseconds companion
            // are ready for the initializer below.
            var packetTime = Utilities.MicrosecondsToPacketTime(dto.PacketTimeMicroseconds, out var customMicroseconds);
            var proto = new IncomingStream
            {
                StreamId = dto.StreamId,
                SourceAddress = dto.SourceAddress.ToProto(),
                NumberOfChannels = dto.NumberOfChannels,
                SampleRate = dto.SampleRate,
                Codec = Utilities.StringToCodec(dto.Codec),
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = customMicroseconds,
                StreamName = dto.StreamName,
            };
            // Protobuf repeated fields have no setter, so labels are added after construction
            // instead of inside the initializer.
            proto.ChannelLabels.AddRange(dto.ChannelLabels);
            return proto;
        }

        public static StreamRoutingIncomingStreamDto ToDto(this IncomingStream proto)
        {
            // Recombines the proto's two packet-time fields into one microsecond figure; ToList
            // copies the labels so the DTO's list doesn't share the proto's repeated field.
            return new StreamRoutingIncomingStreamDto
            {
                StreamId = proto.StreamId,
                SourceAddress = proto.SourceAddress.ToDto(),
                NumberOfChannels = proto.NumberOfChannels,
                SampleRate = proto.SampleRate,
                Codec = Utilities.CodecToString(proto.Codec),
                PacketTimeMicroseconds = Utilities.PacketTimeToMicroseconds(proto.PacketTime, proto.PacketTimeCustomMicroseconds),
                StreamName = proto.StreamName,
                ChannelLabels = proto.ChannelLabels.ToList()
            };
        }

        public static OutgoingStream ToProto(this StreamRoutingOutgoingStreamDto dto)
        {
            var packetTime = Utilities.MicrosecondsToPacketTime(dto.PacketTimeMicroseconds, out var customMicroseconds);
            var proto = new OutgoingStream
            {
                StreamId = dto.StreamId,
                NumberOfChannels = dto.NumberOfChannels,
                SampleRate = dto.SampleRate,
                Codec = Utilities.StringToCodec(dto.Codec),
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = customMicroseconds,
                SessionVersion = dto.SessionVersion,
                StreamName = dto.StreamName,
            };
            // Each destination is converted with its own ToProto and added one by one, as the
            // repeated field can't be assigned directly.
            foreach (var address in dto.DestinationAddresses)
            {
                proto.DestinationAddresses.Add(address.ToProto());
            }
            proto.ChannelLabels.AddRange(dto.ChannelLabels);
            return proto;
        }

        public static StreamRoutingOutgoingStreamDto ToDto(this OutgoingStream proto)
        {
            return new StreamRoutingOutgoingStreamDto
            {
                StreamId = proto.StreamId,
                DestinationAddresses = proto.DestinationAddresses.Select(a => a.ToDto()).ToList(),
                NumberOfChannels = proto.NumberOfChannels,
                SampleRate = proto.SampleRate,
                Codec = Utilities.CodecToString(proto.Codec),
                PacketTimeMicroseconds = Utilities.PacketTimeToMicroseconds(proto.PacketTime, proto.PacketTimeCustomMicroseconds),
                SessionVersion = proto.SessionVersion,
                StreamName = proto.StreamName,
                ChannelLabels = proto.ChannelLabels.ToList()
            };
        }

        /// <summary>
        /// A field-for-field copy; the gain passes through as a float with no conversion.
        /// </summary>
        public static StreamChannelMapping ToProto(this StreamChannelMappingDto dto)
        {
            return new StreamChannelMapping
            {
                IncomingStreamId = dto.IncomingStreamId,
                IncomingChannelIndex = dto.IncomingChannelIndex,
                OutgoingStreamId = dto.OutgoingStreamId,
                OutgoingChannelIndex = dto.OutgoingChannelIndex,
                Gain = dto.Gain,
            };
        }

        public static StreamChannelMappingDto ToDto(this StreamChannelMapping proto)
        {
            return new StreamChannelMappingDto
            {
                IncomingStreamId = proto.IncomingStreamId,
                IncomingChannelIndex = proto.IncomingChannelIndex,
                OutgoingStreamId = proto.OutgoingStreamId,
                OutgoingChannelIndex = proto.OutgoingChannelIndex,
                Gain = proto.Gain,
            };
        }

        /// <summary>
        /// Flattens SourceAddress into columns and turns the transport protocol into a string.
        /// Labels become JSON, so a list of L and R is stored as the text ["L","R"]. Id is null,
        /// and the configuration id comes only from the argument.
        /// </summary>
        public static StreamRoutingIncomingStreamModel ToModel(this StreamRoutingIncomingStreamDto dto, long configId)
        {
            return new StreamRoutingIncomingStreamModel
            {
                Id = null,
                StreamId = dto.StreamId,
                SourceIpAddress = dto.SourceAddress.IpAddress,
                SourcePort = dto.SourceAddress.Port,
                DestinationInterfaceAddress = dto.SourceAddress.DestinationInterfaceAddress,
                TransportProtocol = Utilities.TransportProtocolToString(dto.SourceAddress.TransportProtocol),
                NumberOfChannels = dto.NumberOfChannels,
                SampleRate = dto.SampleRate,
                Codec = dto.Codec,
                PacketTimeMicroseconds = dto.PacketTimeMicroseconds,
                StreamName = dto.StreamName,
                ChannelLabelsJson = JsonSerializer.Serialize(dto.ChannelLabels),
                AtherInstanceAudioNetworkConfigurationModelId = configId,
            };
        }

        /// <summary>
        /// Rebuilds the nested address from columns: a null interface address becomes empty, and a
        /// null protocol string reaches StringToTransportProtocol as empty. Null or empty label
        /// text gives an empty list, as does JSON that deserializes to null.
        /// </summary>
        public static StreamRoutingIncomingStreamDto ToDto(this StreamRoutingIncomingStreamModel model)
        {
            return new StreamRoutingIncomingStreamDto
            {
                StreamId = model.StreamId,
                SourceAddress = new RemoteAddressDto
                {
                    IpAddress = model.SourceIpAddress,
                    Port = model.SourcePort,
                    DestinationInterfaceAddress = model.DestinationInterfaceAddress ?? string.Empty,
                    TransportProtocol = Utilities.StringToTransportProtocol(model.TransportProtocol ?? string.Empty),
                },
                NumberOfChannels = model.NumberOfChannels,
                SampleRate = model.SampleRate,
                Codec = model.Codec,
                PacketTimeMicroseconds = model.PacketTimeMicroseconds,
                StreamName = model.StreamName,
                ChannelLabels = !string.IsNullOrEmpty(model.ChannelLabelsJson)
                    ? JsonSerializer.Deserialize<List<string>>(model.ChannelLabelsJson) ?? new List<string>()
                    : new List<string>()
            };
        }

        /// <summary>
        /// Only scalar columns and labels are set; this method does not write the DTO's
        /// DestinationAddresses to the model. The configId argument wins over any id the DTO holds.
        /// </summary>
        public static StreamRoutingOutgoingStreamModel ToModel(this StreamRoutingOutgoingStreamDto dto, long configId)
        {
            return new StreamRoutingOutgoingStreamModel
            {
                Id = null,
                StreamId = dto.StreamId,
                NumberOfChannels = dto.NumberOfChannels,
                SampleRate = dto.SampleRate,
                Codec = dto.Codec,
                PacketTimeMicroseconds = dto.PacketTimeMicroseconds,
                SessionVersion = dto.SessionVersion,
                StreamName = dto.StreamName,
                ChannelLabelsJson = JsonSerializer.Serialize(dto.ChannelLabels),
                AtherInstanceAudioNetworkConfigurationModelId = configId,
            };
        }

        /// <summary>
        /// Back-compat overload — reads the FK from the DTO itself.
        /// </summary>
        public static StreamRoutingOutgoingStreamModel ToModel(this StreamRoutingOutgoingStreamDto dto) =>
            dto.ToModel(dto.AtherInstanceAudioNetworkConfigurationModelId);

        public static StreamRoutingOutgoingStreamDto ToDto(this StreamRoutingOutgoingStreamModel model)
        {
            // A null address collection is read as empty, so a model loaded without its addresses
            // gives an empty list instead of throwing.
            var destinations = model.DestinationAddresses ?? Array.Empty<StreamRoutingDestinationAddressModel>();
            // Only IP, port and interface address are filled on each destination, with
            // TransportProtocol left unset. The configuration id is copied back so the
            // one-argument ToModel overload can reuse it.
            return new StreamRoutingOutgoingStreamDto
            {
                StreamId = model.StreamId,
                DestinationAddresses = destinations.Select(a => new RemoteAddressDto
                {
                    IpAddress = a.IpAddress,
                    Port = a.Port,
                    DestinationInterfaceAddress = a.DestinationInterfaceAddress ?? string.Empty,
                }).ToList(),
                NumberOfChannels = model.NumberOfChannels,
                SampleRate = model.SampleRate,
                Codec = model.Codec,
                PacketTimeMicroseconds = model.PacketTimeMicroseconds,
                SessionVersion = model.SessionVersion,
                StreamName = model.StreamName,
                ChannelLabels = !string.IsNullOrEmpty(model.ChannelLabelsJson)
                    ? JsonSerializer.Deserialize<List<string>>(model.ChannelLabelsJson) ?? new List<string>()
                    : new List<string>(),
                AtherInstanceAudioNetworkConfigurationModelId = model.AtherInstanceAudioNetworkConfigurationModelId,
            };
        }

        /// <summary>
        /// The configuration id comes from the argument; the DTO has no field for it.
        /// </summary>
        public static StreamChannelMappingModel ToModel(this StreamChannelMappingDto dto, long configId)
        {
            return new StreamChannelMappingModel
            {
                Id = null,
                IncomingStreamId = dto.IncomingStreamId,
                IncomingChannelIndex = dto.IncomingChannelIndex,
                OutgoingStreamId = dto.OutgoingStreamId,
                OutgoingChannelIndex = dto.OutgoingChannelIndex,
                Gain = dto.Gain,
                AtherInstanceAudioNetworkConfigurationModelId = configId,
            };
        }

        /// <summary>
        /// Id and configuration id are not carried back, so turning the result into a model again
        /// needs the configuration id passed in.
        /// </summary>
        public static StreamChannelMappingDto ToDto(this StreamChannelMappingModel model)
        {
            return new StreamChannelMappingDto
            {
                IncomingStreamId = model.IncomingStreamId,
                IncomingChannelIndex = model.IncomingChannelIndex,
                OutgoingStreamId = model.OutgoingStreamId,
                OutgoingChannelIndex = model.OutgoingChannelIndex,
                Gain = model.Gain,
            };
        }
    }
}
