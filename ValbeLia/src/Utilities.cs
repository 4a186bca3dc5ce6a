/*
 * Static helpers that translate between the model enums, the generated proto enums and the text
 * forms used for codecs, transport protocols and TCP roles, plus a gRPC channel factory and a
 * nanosecond timestamp. Most conversions come in inverse pairs, but the pairs treat values outside
 * their cases differently. PacketTimeToMicroseconds, CodecToString, TransportProtocolToString,
 * TcpRoleToString and both entity-type mappings throw InvalidCastException. The others fall back
 * to a default such as Unknown, Udp, None, Unassigned or Info. TryEntityTypeToProtoEntityType
 * wraps one throwing mapping so callers can branch on a bool instead of catching.
 */
using Grpc.Net.Client;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Security;
using EntityType = ValbeLia.Models.Enums.EntityType;
using AudioDirection = ValbeLia.Models.Enums.AudioDirection;
using LogSeverity = ValbeLia.Models.Enums.LogSeverity;

namespace ValbeLia;

public static class Utilities
{
    /// <summary>
    /// Create a gRPC secure client channel using TLS.
    /// </summary>
    /// <param name="address">The server address</param>
    /// <returns>gRPC client channel with HTTP2Support</returns>
    public static GrpcChannel CreateGrpcChannel(string address)
    {
        return CoreTrust.CreateChannel(address, false);
    }

    /// <summary>
    /// Gets epoch timestamp in nanoseconds
    /// </summary>
    /// <returns>the epoch time in nanoseconds</returns>
    public static long ProvisionedAtNow()
    {
        // Milliseconds are multiplied by 1,000,000, so the result is in nanoseconds but only has
        // millisecond resolution. For example, 1,500 ms becomes 1,500,000,000 ns, and the last six
        // digits are always zero.
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000000;
    }

    public static PacketTime MicrosecondsToPacketTime(int microseconds)
    {

        // Discards the custom value, so a caller passing 5000 gets Custom but loses the 5000
        // itself.
        return MicrosecondsToPacketTime(microseconds, out _);
    }

    /// <summary>
    /// The six named durations map to their enum values with customMicroseconds left at 0. Any
    /// other positive value becomes Custom and is returned through the out parameter; for example,
    /// 5000 gives Custom with 5000. Zero and negative values give Unknown.
    /// </summary>
    public static PacketTime MicrosecondsToPacketTime(int microseconds, out uint customMicroseconds)
    {
        customMicroseconds = 0;
        switch (microseconds)
        {
            case 20000: return PacketTime._20Ms;
            case 10000: return PacketTime._10Ms;
            case 4000: return PacketTime._4Ms;
            case 1000: return PacketTime._1Ms;
            case 250: return PacketTime._250Us;
            case 125: return PacketTime._125Us;
        }

        if (microseconds > 0)
        {
            customMicroseconds = (uint)microseconds;
            return PacketTime.Custom;
        }

        return PacketTime.Unknown;
    }

    public static int PacketTimeToMicroseconds(PacketTime packetTime)
    {
        // Passes 0 as the custom value, so Custom converts to 0 through this overload.
        return PacketTimeToMicroseconds(packetTime, 0);
    }

    /// <summary>
    /// Reverses MicrosecondsToPacketTime: Custom returns the supplied custom value, so 5000 becomes
    /// Custom/5000 and then 5000 again. Unknown gives 0, and any value outside the listed cases
    /// throws.
    /// </summary>
    public static int PacketTimeToMicroseconds(PacketTime packetTime, uint packetTimeCustomMicroseconds)
    {
        switch (packetTime)
        {
            case PacketTime._20Ms: return 20000;
            case PacketTime._10Ms: return 10000;
            case PacketTime._4Ms: return 4000;
            case PacketTime._1Ms: return 1000;
            case PacketTime._250Us: return 250;
            case PacketTime._125Us: return 125;
            case PacketTime.Custom: return (int)packetTimeCustomMicroseconds;
            case PacketTime.Unknown: return 0;
        }

        throw new InvalidCastException();
    }

    public static Codec StringToCodec(string codecString)
    {
        // Matching is exact and case-sensitive, so "opus" or "l24" falls through to Unknown.
        switch (codecString)
        {
            case "L24": return Codec.L24;
            case "L16": return Codec.L16;
            case "Opus": return Codec.Opus;
            case "G711a": return Codec.G711A;
            case "G711u": return Codec.G711U;
            case "WavPack": return Codec.Wavpack;
        }

        return Codec.Unknown;
    }

    /// <summary>
    /// The strings match those in StringToCodec, so each named codec round-trips. Unknown becomes
    /// "UNKNOWN", which StringToCodec also maps back to Unknown because no case matches it.
    /// </summary>
    public static string CodecToString(Codec codec)
    {
        switch (codec)
        {
            case Codec.L24: return "L24";
            case Codec.L16: return "L16";
            case Codec.Opus: return "Opus";
            case Codec.G711A: return "G711a";
            case Codec.G711U: return "G711u";
            case Codec.Wavpack: return "WavPack";
            case Codec.Unknown: return "UNKNOWN";
        }

        throw new InvalidCastException();
    }

    public static TransportProtocol StringToTransportProtocol(string transportProtocolString)
    {
        // Only null or empty input gives Unknown.
        if (string.IsNullOrEmpty(transportProtocolString))
            return TransportProtocol.Unknown;

        // Input is trimmed and lower-cased, so " TCP " gives Tcp. Any unrecognised non-empty text,
        // such as "quic", defaults to Udp rather than Unknown.
        return transportProtocolString.Trim().ToLowerInvariant() switch
        {
            "udp" => TransportProtocol.Udp,
            "tcp" => TransportProtocol.Tcp,
            "tls" => TransportProtocol.Tls,
            "dtls" => TransportProtocol.Dtls,
            "turn" => TransportProtocol.Turn,
            "srt" => TransportProtocol.Srt,
            _ => TransportProtocol.Udp
        };
    }

    public static string TransportProtocolToString(TransportProtocol transportProtocol)
    {
        // Unknown is written as "Udp", so Unknown converts to "Udp" and back to Udp rather than to
        // itself. Values outside the enum's cases throw.
        return transportProtocol switch
        {
            TransportProtocol.Udp => "Udp",
            TransportProtocol.Tcp => "Tcp",
            TransportProtocol.Tls => "Tls",
            TransportProtocol.Dtls => "Dtls",
            TransportProtocol.Turn => "Turn",
            TransportProtocol.Srt => "Srt",
            TransportProtocol.Unknown => "Udp",
            _ => throw new InvalidCastException()
        };
    }

    public static TcpRole StringToTcpRole(string tcpRoleString)
    {
        if (string.IsNullOrEmpty(tcpRoleString))
            return TcpRole.None;

        // Trimmed and case-insensitive like the transport parser, but unrecognised text gives None
        // rather than a protocol default.
        return tcpRoleString.Trim().ToLowerInvariant() switch
        {
            "connect" => TcpRole.Connect,
            "listen" => TcpRole.Listen,
            _ => TcpRole.None
        };
    }

    public static string TcpRoleToString(TcpRole tcpRole)
    {
        // Output is capitalised; StringToTcpRole lower-cases before matching, so these strings
        // parse back to the same role.
        return tcpRole switch
        {
            TcpRole.Connect => "Connect",
            TcpRole.Listen => "Listen",
            TcpRole.None => "None",
            _ => throw new InvalidCastException()
        };
    }

    /// <summary>
    /// A one-to-one mapping, mostly differing only in spelling such as Partyline and PartyLine. A
    /// proto value that is numerically outside these cases throws InvalidCastException instead of
    /// becoming Unknown.
    /// </summary>
    public static EntityType ProtoEntityTypeToEntityType(Protos.EntityType entity)
    {
        switch (entity)
        {
            case Protos.EntityType.Unknown:
                return EntityType.Unknown;
            case Protos.EntityType.Partyline:
                return EntityType.PartyLine;
            case Protos.EntityType.System:
                return EntityType.System;
            case Protos.EntityType.PanelKey:
                return EntityType.PanelKey;
            case Protos.EntityType.Panel:
                return EntityType.Panel;
            case Protos.EntityType.Audiochannel:
                return EntityType.AudioChannel;
            case Protos.EntityType.InputDevice:
                return EntityType.InputDevice;
            case Protos.EntityType.OutputDevice:
                return EntityType.OutputDevice;
            case Protos.EntityType.InboundChannel:
                return EntityType.InboundChannel;
            case Protos.EntityType.OutboundChannel:
                return EntityType.OutboundChannel;
            case Protos.EntityType.SipChannel:
                return EntityType.SipChannel;
            case Protos.EntityType.WebrtcChannel:
                return EntityType.WebRtcChannel;
            case Protos.EntityType.StreamRoutingChannel:
                return EntityType.StreamRoutingChannel;
            case Protos.EntityType.PacketForwardingChannel:
                return EntityType.PacketForwardingChannel;
            case Protos.EntityType.AudioFileChannel:
                return EntityType.AudioFileChannel;
            case Protos.EntityType.ToneChannel:
                return EntityType.ToneChannel;
            case Protos.EntityType.DuplexStream:
                return EntityType.DuplexStream;
            case Protos.EntityType.AudioRecording:
                return EntityType.AudioRecording;
            case Protos.EntityType.Nmos:
                return EntityType.Nmos;
            case Protos.EntityType.Event:
                return EntityType.Event;
            default:
                throw new InvalidCastException();
        }
    }

    /// <summary>
    /// The exact inverse of ProtoEntityTypeToEntityType for every listed value, so a round trip in
    /// either direction returns the starting value. Values outside the listed cases throw.
    /// </summary>
    public static Protos.EntityType EntityTypeToProtoEntityType(EntityType entity)
    {
        switch (entity)
        {
            case EntityType.Unknown:
                return Protos.EntityType.Unknown;
            case EntityType.PartyLine:
                return Protos.EntityType.Partyline;
            case EntityType.System:
                return Protos.EntityType.System;
            case EntityType.PanelKey:
                return Protos.EntityType.PanelKey;
            case EntityType.Panel:
                return Protos.EntityType.Panel;
            case EntityType.AudioChannel:
                return Protos.EntityType.Audiochannel;
            case EntityType.InputDevice:
                return Protos.EntityType.InputDevice;
            case EntityType.OutputDevice:
                return Protos.EntityType.OutputDevice;
            case EntityType.InboundChannel:
                return Protos.EntityType.InboundChannel;
            case EntityType.OutboundChannel:
                return Protos.EntityType.OutboundChannel;
            case EntityType.SipChannel:
                return Protos.EntityType.SipChannel;
            case EntityType.WebRtcChannel:
                return Protos.EntityType.WebrtcChannel;
            case EntityType.StreamRoutingChannel:
                return Protos.EntityType.StreamRoutingChannel;
            case EntityType.PacketForwardingChannel:
                return Protos.EntityType.PacketForwardingChannel;
            case EntityType.AudioFileChannel:
                return Protos.EntityType.AudioFileChannel;
            case EntityType.ToneChannel:
                return Protos.EntityType.ToneChannel;
            // AudioRecording is sent as AudioRecording, so converting back gives AudioRecording
            // again.
            case EntityType.AudioRecording:
                return Protos.EntityType.AudioRecording;
            case EntityType.DuplexStream:
                return Protos.EntityType.DuplexStream;
            case EntityType.Nmos:
                return Protos.EntityType.Nmos;
            case EntityType.Event:
                return Protos.EntityType.Event;
            default:
                throw new InvalidCastException();
        }
    }

    /// <summary>
    /// Safe counterpart to <see cref="EntityTypeToProtoEntityType"/> for callers holding a
    /// value that may have no <see cref="Protos.EntityType"/> counterpart.
    /// Returns false instead of throwing.
    /// </summary>
    public static bool TryEntityTypeToProtoEntityType(EntityType entity, out Protos.EntityType protoEntity)
    {
        // Only a value outside every case reaches the catch; every listed value returns true
        // with its proto counterpart.
        try
        {
            protoEntity = EntityTypeToProtoEntityType(entity);
            return true;
        }
        catch (InvalidCastException)
        {
            protoEntity = Protos.EntityType.Unknown;
            return false;
        }
    }

    /// <summary>
    /// Only these six entity types count as routable sources. Every other type, including
    /// OutboundChannel, PartyLine and Unknown, gives false.
    /// </summary>
    public static bool IsRoutableSourceEntityType(EntityType entity)
    {
        return entity switch
        {
            EntityType.InboundChannel => true,
            EntityType.InputDevice => true,
            EntityType.AudioFileChannel => true,
            EntityType.ToneChannel => true,
            EntityType.SipChannel => true,
            EntityType.WebRtcChannel => true,
            _ => false
        };
    }


    /// <summary>
    /// Unassigned and any value outside the cases both become Activation.Unknown. The reverse
    /// method maps Unknown back to Unassigned, so Unassigned, Talk and Listen round-trip unchanged.
    /// </summary>
    public static Activation ActivationTypeToProtoActivation(ActivationType activationType)
    {
        switch (activationType)
        {
            case ActivationType.Unassigned: return Activation.Unknown;
            case ActivationType.Talk: return Activation.Talk;
            case ActivationType.Listen: return Activation.Listen;
            default: return Activation.Unknown; ;
        }
    }
    public static ActivationType ProtoActivationToActivationType(Activation activationType)
    {
        switch (activationType)
        {
            case Activation.Unknown: return ActivationType.Unassigned;
            case Activation.Talk: return ActivationType.Talk;
            case Activation.Listen: return ActivationType.Listen;
            default: return ActivationType.Unassigned; ;
        }
    }

    /// <summary>
    /// Unassigned and unlisted values both become Unknown. ProtoAudioDirectionToAudioDirection maps
    /// Unknown back to Unassigned, so the three named directions round-trip.
    /// </summary>
    public static Protos.AudioDirection AudioDirectionToProtoAudioDirection(AudioDirection audioDirection)
    {
        switch (audioDirection)
        {
            case AudioDirection.Unassigned: return Protos.AudioDirection.Unknown;
            case AudioDirection.Inbound: return Protos.AudioDirection.Inbound;
            case AudioDirection.Outbound: return Protos.AudioDirection.Outbound;
            default: return Protos.AudioDirection.Unknown; ;
        }
    }
    public static AudioDirection ProtoAudioDirectionToAudioDirection(Protos.AudioDirection audioDirection)
    {
        switch (audioDirection)
        {
            case Protos.AudioDirection.Unknown: return AudioDirection.Unassigned;
            case Protos.AudioDirection.Inbound: return AudioDirection.Inbound;
            case Protos.AudioDirection.Outbound: return AudioDirection.Outbound;
            default: return AudioDirection.Unassigned; ;
        }
    }

    /// <summary>
    /// A value outside the listed cases becomes Info rather than Unspecified, so it reads back as
    /// Info through ProtoLogSeverityToLogSeverity.
    /// </summary>
    public static Protos.LogSeverity LogSeverityToProtoLogSeverity(LogSeverity severity)
    {
        return severity switch
        {
            LogSeverity.Unspecified => Protos.LogSeverity.Unspecified,
            LogSeverity.Info => Protos.LogSeverity.Info,
            LogSeverity.Warning => Protos.LogSeverity.Warning,
            LogSeverity.Error => Protos.LogSeverity.Error,
            LogSeverity.Fatal => Protos.LogSeverity.Fatal,
            _ => Protos.LogSeverity.Info
        };
    }
    
    
    /// <summary>
    /// Mirrors LogSeverityToProtoLogSeverity, and unlisted proto values also fall back to Info. The
    /// five named severities therefore round-trip in both directions.
    /// </summary>
    public static ValbeLia.Models.Enums.LogSeverity ProtoLogSeverityToLogSeverity(Protos.LogSeverity severity)
    {
        return severity switch
        {
            Protos.LogSeverity.Unspecified => ValbeLia.Models.Enums.LogSeverity.Unspecified,
            Protos.LogSeverity.Info => ValbeLia.Models.Enums.LogSeverity.Info,
            Protos.LogSeverity.Warning => ValbeLia.Models.Enums.LogSeverity.Warning,
            Protos.LogSeverity.Error => ValbeLia.Models.Enums.LogSeverity.Error,
            Protos.LogSeverity.Fatal => ValbeLia.Models.Enums.LogSeverity.Fatal,
            _ => ValbeLia.Models.Enums.LogSeverity.Info
        };
    }
}
