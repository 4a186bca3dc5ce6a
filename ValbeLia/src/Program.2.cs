/*
 * Starts the web host and holds the helpers it shares. Main prepares the settings directory, then
 * adds configuration, host and logging, services and background workers to the builder, builds the
 * app, initializes the database and installs the request pipeline before running. RuntimeLogsSink
 * keeps a bounded in-memory history of log events behind one lock, which callers can read filtered
 * by level or clear. Utilities converts between model enums, strings and protobuf enums, mostly in
 * matched pairs whose round trips differ in a few cases. WebUserSyncResult collects the instance
 * ids that failed during a sync.
 */
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.Startup;
using Google.Protobuf.Collections;
using Grpc.Net.Client;
using ValbeLia.Protos;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Collections.Immutable;
using System.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Microsoft.AspNetCore.Http.Features;
using EntityType = ValbeLia.Models.Enums.EntityType;
using AudioDirection = ValbeLia.Protos.AudioDirection;
using LogSeverity = ValbeLia.Protos.LogSeverity;

namespace ValbeLia;

public class Program
{
    public static void Main(string[] args)
    {
        // EF.IsDesignTime is true when Entity Framework tooling invokes the entry point, so
        // returning here keeps tools such as migrations from building and running the whole host.
        if (EF.IsDesignTime)
        {
            return;
        }

        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        string settingsDirectory = AppDataPaths.BasePath;
        // The directory is prepared first because the configuration and service registration steps
        // below are handed the same path.
        AppBootstrap.PrepareDataDirectory(settingsDirectory);
        HostSetup.AddSilverFishstickConfiguration(builder, settingsDirectory);
        HostSetup.AddSilverFishstickHostAndLogging(builder);
        ServiceRegistration.AddValbeLias(builder, settingsDirectory);
        // This reads builder.Configuration as assembled by the configuration step above, so it
        // must stay after that call.
        ServiceRegistration.AddSilverFishstickBackgroundWorkers(builder.Services, builder.Configuration);
        WebApplication app = builder.Build();

        // Takes the built app, so it can only run after Build. It runs before the pipeline and
        // Run, so initialization finishes before the app starts serving.
        DatabaseInitialization.InitializeSilverFishstickDatabase(app);

        Pipeline.UseSilverFishstickPipeline(app);

        // Run blocks until the host shuts down.
        app.Run();
    }
}

/// <summary>
/// A log sink that keeps only the most recent events in memory. Emit, GetLogs and FlushLogs all
/// lock the same list, so logging threads and readers never touch it at the same time.
/// </summary>
public class RuntimeLogsSink : ILogEventSink
{
    /// <summary>
    /// Capacity of the history. Once reached, each new event evicts the oldest.
    /// </summary>
    public const int MaxLogs = 500;

    /// <summary>
    /// Preallocated to MaxLogs so the list never grows past its first capacity. The list itself
    /// also serves as the lock object.
    /// </summary>
    private readonly List<LogEvent> _logEvents = new(MaxLogs);

    public void Emit(LogEvent logEvent)
    {
        lock (_logEvents)
        {
            // When full, index 0 holds the oldest event and is removed first, so the count never
            // exceeds MaxLogs. For example, the 501st event pushes out the 1st.
            if (_logEvents.Count == MaxLogs)
            {
                _logEvents.RemoveAt(0);
            }

            _logEvents.Add(logEvent);
        }
    }

    /// <summary>
    /// Returns a copy made under the lock, so callers can enumerate it freely while logging
    /// continues. Matching is exact and case-sensitive: "all", "Error" or any other unlisted string
    /// falls to the default branch and returns every event. Levels without a case, such as Verbose,
    /// are therefore only seen unfiltered.
    /// </summary>
    public ImmutableArray<LogEvent> GetLogs(string type = "all")
    {
        lock (_logEvents)
        {
            switch (type)
            {
                case "debug":
                    return [.. _logEvents.Where(x => x.Level == LogEventLevel.Debug)];
                case "error":
                    return [.. _logEvents.Where(x => x.Level == LogEventLevel.Error)];
                case "fatal":
                    return [.. _logEvents.Where(x => x.Level == LogEventLevel.Fatal)];
                case "warning":
                    return [.. _logEvents.Where(x => x.Level == LogEventLevel.Warning)];
                case "information":
                    return [.. _logEvents.Where(x => x.Level == LogEventLevel.Information)];
                default:
                    return [.. _logEvents];
            }
        }
    }

    /// <summary>
    /// Empties the history under the same lock, so an Emit running at the same moment lands either
    /// before or after the clear.
    /// </summary>
    public void FlushLogs()
    {
        lock (_logEvents)
        {
            _logEvents.Clear();
        }
    }
}

public static class Utilities
{
    public static GrpcChannel CreateGrpcChannel(string address)
    {
        // Passes disposeHttpClient: false to CoreTrust.CreateChannel and returns its channel
        // unchanged.
        return CoreTrust.CreateChannel(address, disposeHttpClient: false);
    }

    public static long ProvisionedAtNow()
    {
        // Unix time in milliseconds scaled by 1,000,000, which is nanoseconds at millisecond
        // resolution. For example, 1,700,000,000,000 ms becomes 1,700,000,000,000,000,000.
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1_000_000L;
    }

    public static PacketTime MicrosecondsToPacketTime(int microseconds)
    {
        // Discards the custom value, so callers using this overload lose the length behind a
        // Custom result.
        return MicrosecondsToPacketTime(microseconds, out _);
    }
    public static PacketTime MicrosecondsToPacketTime(int microseconds, out uint customMicroseconds)
    {
        customMicroseconds = 0;
        // Exact matches map to named packet times with customMicroseconds left at 0. For example,
        // 10000 gives _10Ms, while 5000 gives Custom with customMicroseconds 5000.
        switch (microseconds)
        {
            case 20_000:
                return PacketTime._20Ms;
            case 10_000:
                return PacketTime._10Ms;
            case 4_000:
                return PacketTime._4Ms;
            case 1_000:
                return PacketTime._1Ms;
            case 250:
                return PacketTime._250Us;
            case 125:
                return PacketTime._125Us;
            default:
                // Any other positive length becomes Custom and carries its value out. Zero and
                // negative inputs give Unknown.
                if (microseconds > 0)
                {
                    customMicroseconds = (uint)microseconds;
                    return PacketTime.Custom;
                }
                return PacketTime.Unknown;
        }
    }

    public static int PacketTimeToMicroseconds(PacketTime packetTime)
    {
        // Passes 0 as the custom length, so Custom converts to 0 through this overload.
        return PacketTimeToMicroseconds(packetTime, 0);
    }
    
    public static int PacketTimeToMicroseconds(PacketTime packetTime, uint packetTimeCustomMicroseconds)
    {
        // The inverse of MicrosecondsToPacketTime. Custom returns the supplied microseconds, so
        // (Custom, 5000) gives back 5000, and Unknown gives 0. Values without a named case throw
        // InvalidCastException.
        return packetTime switch
        {
            PacketTime._20Ms => 20_000,
            PacketTime._10Ms => 10_000,
            PacketTime._4Ms => 4_000,
            PacketTime._1Ms => 1_000,
            PacketTime._250Us => 250,
            PacketTime._125Us => 125,
            PacketTime.Custom => (int)packetTimeCustomMicroseconds,
            PacketTime.Unknown => 0,
            _ => throw new InvalidCastException()
        };
    }

    public static Codec StringToCodec(string codecString)
    {
        // Matching is case-sensitive, so "g711a" or "opus" yields Unknown. Null also falls to
        // Unknown.
        return codecString switch
        {
            "L24" => Codec.L24,
            "L16" => Codec.L16,
            "Opus" => Codec.Opus,
            "G711a" => Codec.G711A,
            "G711u" => Codec.G711U,
            _ => Codec.Unknown
        };
    }
    public static string CodecToString(Codec codec)
    {
        // Produces exactly the strings StringToCodec accepts, so named codecs round-trip.
        // "UNKNOWN" is not matched on parsing and falls back to Unknown.
        return codec switch
        {
            Codec.L24 => "L24",
            Codec.L16 => "L16",
            Codec.Opus => "Opus",
            Codec.G711A => "G711a",
            Codec.G711U => "G711u",
            Codec.Unknown => "UNKNOWN",
            _ => throw new InvalidCastException()
        };
    }

    public static TransportProtocol StringToTransportProtocol(string transportProtocolString)
    {
        // Only null or empty input yields Unknown. A whitespace-only string is trimmed to empty,
        // matches nothing and lands on the Udp default.
        if (string.IsNullOrEmpty(transportProtocolString))
        {
            return TransportProtocol.Unknown;
        }

        // Trimming and lowercasing make " TCP " parse as Tcp. Any non-empty unrecognized value
        // defaults to Udp, not Unknown.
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
        // Output is in mixed case, which parses back after lowercasing. Unknown is written as
        // "Udp", so it reads back as Udp rather than Unknown.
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
        {
            return TcpRole.None;
        }

        // Trimmed and lowercased like transport protocols, so "Listen" and " LISTEN" both give
        // Listen. Any other value, including "None", gives None.
        return tcpRoleString.Trim().ToLowerInvariant() switch
        {
            "connect" => TcpRole.Connect,
            "listen" => TcpRole.Listen,
            _ => TcpRole.None
        };
    }

    public static string TcpRoleToString(TcpRole tcpRole)
    {
        // Output parses back to the same role, with "None" reaching None through the default
        // branch.
        return tcpRole switch
        {
            TcpRole.Connect => "Connect",
            TcpRole.Listen => "Listen",
            TcpRole.None => "None",
            _ => throw new InvalidCastException()
        };
    }


    public static EntityType ProtoEntityTypeToEntityType(Protos.EntityType entity)
    {
        // A one-to-one map of every listed proto value. It never yields RecordingChannel, and any
        // unlisted proto value throws InvalidCastException.
        return entity switch
        {
            Protos.EntityType.Unknown => EntityType.Unknown,
            Protos.EntityType.Partyline => EntityType.Partyline,
            Protos.EntityType.System => EntityType.System,
            Protos.EntityType.PanelKey => EntityType.PanelKey,
            Protos.EntityType.Panel => EntityType.Panel,
            Protos.EntityType.Audiochannel => EntityType.Audiochannel,
            Protos.EntityType.InputDevice => EntityType.InputDevice,
            Protos.EntityType.OutputDevice => EntityType.OutputDevice,
            Protos.EntityType.InboundChannel => EntityType.InboundChannel,
            Protos.EntityType.OutboundChannel => EntityType.OutboundChannel,
            Protos.EntityType.SipChannel => EntityType.SipChannel,
            Protos.EntityType.WebrtcChannel => EntityType.WebrtcChannel,
            Protos.EntityType.StreamRoutingChannel => EntityType.StreamRoutingChannel,
            Protos.EntityType.PacketForwardingChannel => EntityType.PacketForwardingChannel,
            Protos.EntityType.AudioFileChannel => EntityType.AudioFileChannel,
            Protos.EntityType.ToneChannel => EntityType.ToneChannel,
            Protos.EntityType.DuplexStream => EntityType.DuplexStream,
            _ => throw new InvalidCastException()
        };
    }
    public static Protos.EntityType EntityTypeToProtoEntityType(EntityType entity)
    {
        // RecordingChannel has no proto counterpart and is sent as Unknown, so it comes back as
        // Unknown after a round trip.
        return entity switch
        {
            EntityType.Unknown => Protos.EntityType.Unknown,
            EntityType.Partyline => Protos.EntityType.Partyline,
            EntityType.System => Protos.EntityType.System,
            EntityType.PanelKey => Protos.EntityType.PanelKey,
            EntityType.Panel => Protos.EntityType.Panel,
            EntityType.Audiochannel => Protos.EntityType.Audiochannel,
            EntityType.InputDevice => Protos.EntityType.InputDevice,
            EntityType.OutputDevice => Protos.EntityType.OutputDevice,
            EntityType.InboundChannel => Protos.EntityType.InboundChannel,
            EntityType.OutboundChannel => Protos.EntityType.OutboundChannel,
            EntityType.SipChannel => Protos.EntityType.SipChannel,
            EntityType.WebrtcChannel => Protos.EntityType.WebrtcChannel,
            EntityType.StreamRoutingChannel => Protos.EntityType.StreamRoutingChannel,
            EntityType.PacketForwardingChannel => Protos.EntityType.PacketForwardingChannel,
            EntityType.AudioFileChannel => Protos.EntityType.AudioFileChannel,
            EntityType.ToneChannel => Protos.EntityType.ToneChannel,
            EntityType.RecordingChannel => Protos.EntityType.Unknown,
            EntityType.DuplexStream => Protos.EntityType.DuplexStream,
            _ => throw new InvalidCastException()
        };
    }

    /// <summary>
    /// Turns the InvalidCastException from unlisted values into a false result, with protoEntity
    /// set to Unknown.
    /// </summary>
    public static bool TryEntityTypeToProtoEntityType(EntityType entity, out Protos.EntityType protoEntity)
    {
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

    public static bool IsRoutableSourceEntityType(EntityType entity)
    {
        // Only these six entity types count as routing sources. Every other type, including
        // Unknown, returns false.
        return entity switch
        {
            EntityType.InboundChannel => true,
            EntityType.InputDevice => true,
            EntityType.AudioFileChannel => true,
            EntityType.ToneChannel => true,
            EntityType.SipChannel => true,
            EntityType.WebrtcChannel => true,
            _ => false
        };
    }

    public static Activation ActivationTypeToProtoActivation(ActivationType activationType)
    {
        // Unlike the entity type maps, unlisted values fall back to Unknown instead of throwing.
        // The same holds for the reverse method below.
        return activationType switch
        {
            ActivationType.Unknown => Activation.Unknown,
            ActivationType.Talk => Activation.Talk,
            ActivationType.Listen => Activation.Listen,
            _ => Activation.Unknown
        };
    }
    public static ActivationType ProtoActivationToActivationType(Activation activationType)
    {
        return activationType switch
        {
            Activation.Unknown => ActivationType.Unknown,
            Activation.Talk => ActivationType.Talk,
            Activation.Listen => ActivationType.Listen,
            _ => ActivationType.Unknown
        };
    }

    public static AudioDirection AudioDirectionToProtoAudioDirection(Models.Enums.AudioDirection audioDirection)
    {
        // Unlisted directions map to Unknown in both directions rather than throwing.
        return audioDirection switch
        {
            Models.Enums.AudioDirection.Unknown => AudioDirection.Unknown,
            Models.Enums.AudioDirection.Inbound => AudioDirection.Inbound,
            Models.Enums.AudioDirection.Outbound => AudioDirection.Outbound,
            _ => AudioDirection.Unknown
        };
    }
    public static Models.Enums.AudioDirection ProtoAudioDirectionToAudioDirection(AudioDirection audioDirection)
    {
        return audioDirection switch
        {
            AudioDirection.Unknown => Models.Enums.AudioDirection.Unknown,
            AudioDirection.Inbound => Models.Enums.AudioDirection.Inbound,
            AudioDirection.Outbound => Models.Enums.AudioDirection.Outbound,
            _ => Models.Enums.AudioDirection.Unknown
        };
    }

    public static LogSeverity LogSeverityToProtoLogSeverity(Models.Enums.LogSeverity severity)
    {
        // Unlisted severities fall back to Info, not Unspecified. The reverse method below does
        // the same.
        return severity switch
        {
            Models.Enums.LogSeverity.Unspecified => LogSeverity.Unspecified,
            Models.Enums.LogSeverity.Info => LogSeverity.Info,
            Models.Enums.LogSeverity.Warning => LogSeverity.Warning,
            Models.Enums.LogSeverity.Error => LogSeverity.Error,
            Models.Enums.LogSeverity.Fatal => LogSeverity.Fatal,
            _ => LogSeverity.Info,
        };
    }

    public static Models.Enums.LogSeverity ProtoLogSeverityToLogSeverity(LogSeverity severity)
    {
        return severity switch
        {
            LogSeverity.Unspecified => Models.Enums.LogSeverity.Unspecified,
            LogSeverity.Info => Models.Enums.LogSeverity.Info,
            LogSeverity.Warning => Models.Enums.LogSeverity.Warning,
            LogSeverity.Error => Models.Enums.LogSeverity.Error,
            LogSeverity.Fatal => Models.Enums.LogSeverity.Fatal,
            _ => Models.Enums.LogSeverity.Info,
        };
    }
}

/// <summary>
/// Attempted is set by the caller. FullySynced is derived from the failure list alone, so a result
/// with no attempts still reports true.
/// </summary>
public class WebUserSyncResult
{
    public int Attempted { get; set; }
    /// <summary>
    /// True exactly when no instance id has been added to FailedInstanceIds.
    /// </summary>
    public bool FullySynced => FailedInstanceIds.Count == 0;
    public List<long> FailedInstanceIds { get; } = [];
}
