/*
 * Builds one complete FullConfigurationRequest protobuf message for a single instance
 * configuration id. It reads that instance's rows through Entity Framework Core and turns mostly
 * enabled rows into their proto counterparts: streams, devices, channel associations, panels,
 * party lines, files, tones, stream routing, packet forwarding, video, automation, SIP,
 * recordings, transcribers and panel users. BuildAsync loads the audio entities, the disabled-item
 * set and the intramesh scope once at the start and consults them throughout, so channel counts,
 * skips and intramesh flags agree across sections. Most untranslatable rows are skipped, some with
 * a Serilog warning, while a few missing links throw and abort the whole build.
 * WithoutPanelPasswords returns a copy with login hashes blanked, and ApplySecurity,
 * ApplySrtSettings and DirectOutProto fill address and direct-out details for several sections.
 */
using Google.Protobuf.Collections;
using Microsoft.EntityFrameworkCore;
using Serilog;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services.WebPanel;
using ValbeLia.Services.PanelUsers;
using ValbeLia.WebServer;
using ValbeLia.WebServer.DataTransferObjects;
using System.Text.Json;

namespace ValbeLia.Services;

/// <summary>
/// Holds no fields, so each call works only on the context and arguments passed to it, and builds
/// for different instances share nothing.
/// </summary>
public static class ConfigurationSnapshotBuilder
{
    /// <summary>
    /// Queries run one after another on the single context and are awaited in order, so the caller
    /// must not use the same context concurrently during a build. Every query filters on the given
    /// instance id; the optional problems list only ever receives party-line messages.
    /// </summary>
    public static async Task<FullConfigurationRequest> BuildAsync(AppDbContext context, long quameniaInstanceAudioNetworkConfigurationModelId, string configurationName, long configurationVersion, List<string>? problems = null)
    {
        // Persist is always true for a built snapshot, and a null configurationName becomes the
        // literal "Unset" even though the parameter is declared non-nullable.
        FullConfigurationRequest fullConfigurationRequest = new()
        {
            ConfigurationName = configurationName ?? "Unset",
            ConfigurationVersion = configurationVersion,
            Persist = true,
        };

        // Loaded once and asked through Owns wherever a single entity could drop out:
        // output-device associations, outbound associations, panel key channels, the labeled
        // channel list, recording sources and transcriber sources.
        DisabledConfigurationItems disabled =
            await DisabledConfigurationItems.LoadAsync(context);

        // Every audio entity of this instance, enabled or not, loaded once; the per-stream channel
        // counts below are taken from this list without consulting disabled.Owns, so a count
        // covers every matching row.
        List<AudioEntityModel> audioEntities =
            await context.AudioEntity
                .Where(ae => ae.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId)
                .ToListAsync();
        // Whether the fleet has an intraMESH scope at all. Only then do the FIRST legs of
        // a marked stream carry intramesh_global: an instance with no intraMESH button gets
        // a plain configuration.
        IntrameshScope intrameshScope =
            await IntrameshScope.LoadAsync(context, quameniaInstanceAudioNetworkConfigurationModelId);

        // Include pulls each stream's destination addresses in the same query; only enabled
        // outbound streams are read, and these same rows later supply session ids for the outbound
        // association filter.
        List<OutboundStreamModel> outboundStreams = await context
            .OutboundStream
            .Include(stream => stream.DestinationAddresses)
            .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && os.Enabled)
            .ToListAsync();

        foreach (var stream in outboundStreams)
        {
            // The channel count is the number of Outbound audio entities sharing the stream's
            // session id: entities at channel indices 0 to 3 with SessionId 12 give the stream
            // with SessionId 12 four channels, and a stream with no such entities gets zero.
            int numberOfChannels = audioEntities
                .Count(ae => ae.SessionId == stream.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Outbound);

            // One conversion of the stored microseconds yields both the PacketTime enum value and
            // the out value written to PacketTimeCustomMicroseconds; every stream type below uses
            // the same pairing.
            PacketTime packetTime = Utilities.MicrosecondsToPacketTime(stream.PacketTimeMicroseconds, out uint packetTimeMicroseconds);

            // SessionVersion and SessionId are narrowed by casts from their stored types, and
            // packet loss concealment is assembled from the six Plc columns of the stream row.
            OutboundAudioStream outboundAudioStream = new()
            {
                Codec = Utilities.StringToCodec(stream.Codec),
                NumberOfChannels = numberOfChannels,
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = packetTimeMicroseconds,
                SampleRate = stream.SampleRate,
                SessionVersion = (int)stream.SessionVersion,
                SessionId = (uint)stream.SessionId,
                StreamName = stream.StreamName,
                ProvisionedAt = stream.ProvisionedAt,
                PacketLossConcealment = ConcealmentMapping.Proto(stream.PlcEnabled, stream.PlcFadeAfterLostPackets, stream.PlcRestoreAfterPackets, stream.PlcFadeMilliseconds, stream.PlcLtcEnabled, stream.PlcLtcChannel)
            };

            // A null collection leaves the stream without destinations instead of being treated as
            // an error.
            if (stream.DestinationAddresses is not null)
            {
                foreach (var model in stream.DestinationAddresses)
                {
                    // A missing transport protocol falls back to "Udp" before conversion, while
                    // TcpRole is passed to its converter as stored, null included.
                    RemoteAddress remoteAddress = new()
                    {
                        IpAddress = model.IpAddress,
                        Port = model.Port,
                        DestinationInterfaceAddress = model.InterfaceAddress,
                        TransportProtocol = Utilities.StringToTransportProtocol(model.TransportProtocol ?? "Udp"),
                        TcpRole = Utilities.StringToTcpRole(model.TcpRole)
                    };
                    // Must come after the initializer: ApplySrtSettings reads the
                    // TransportProtocol just set and does nothing unless it is SRT.
                    ApplySrtSettings(remoteAddress, model.SrtSettingsJson);
                    // Security and AVB settings are stored as JSON text per address and folded
                    // into the same RemoteAddress; the AVB helper also receives the address
                    // model's media transport.
                    ApplySecurity(remoteAddress, model.SecurityJson);
                    AvbSettingsJsonHelper.Apply(remoteAddress, model.MediaTransport, model.AvbSettingsJson);
                    outboundAudioStream.DestinationAddresses.Add(remoteAddress);
                }
            }

            // Each stream is added with all its destinations, so a multi-destination stream is
            // still one OutboundAudioStream message.
            fullConfigurationRequest.OutboundStreams.Add(outboundAudioStream);
        }

        // All inbound rows, enabled or not and redundant or not, are loaded because the pairing
        // below needs every primary and every leg; sorting by Id fixes the order in which
        // primaries, and their legs after them, are emitted.
        List<InboundStreamModel> allInboundStreams = await context
            .InboundStream
            .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId)
            .OrderBy(os => os.Id)
            .ToListAsync();

        // The legs to send: a leg marked redundant isn't itself sent - it's a second
        // receiving path for the leg it mirrors, and that leg's message carries it as a
        // redundant_leg (it and its settings only ever exist as a pair). A leg whose primary
        // is disabled isn't sent either, as the primary's channels count as disabled. The
        // audio entities belong to the mirrored leg, which is the one subscribing to the audio.
        var activeInboundStreams = allInboundStreams
            .Where(s => !s.RedundantOfInboundStreamId.HasValue && s.Enabled)
            .SelectMany(primary =>
                allInboundStreams
                    .Where(leg => leg.RedundantOfInboundStreamId == primary.Id && leg.Enabled)
                    .Select(leg => (leg, primary))
                    .Prepend((primary, (InboundStreamModel?)null)))
            .ToList();

        // Each tuple holds the row to address and, for a redundant leg, its primary, which is what
        // pairedLeg holds. With primaries 1 (enabled) and 2 (disabled) and enabled legs 3 and 4
        // redundant of 1 and 2, the list is (1, null), (3, 1): each enabled primary first, then
        // its enabled legs in Id order, while leg 4 drops with its primary. A leg pointing at an
        // id that is not a primary is never emitted.
        foreach (var (stream, pairedLeg) in activeInboundStreams)
        {
            // A redundant leg takes its session id, codec, packet time, sample rate, version and
            // channel count from its primary so both paths describe the same audio; a primary uses
            // its own row.
            InboundStreamModel format = pairedLeg ?? stream;

            // Counted on the format row's session id, so a redundant leg reports its primary's
            // inbound channel count rather than its own.
            int numberOfChannels = audioEntities
                .Count(ae => ae.SessionId == format.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Inbound);

            PacketTime packetTime = Utilities.MicrosecondsToPacketTime(format.PacketTimeMicroseconds, out uint packetTimeMicroseconds);

            // Address, multicast sender, clock reference and transport always come from the row
            // being addressed, since that is what differs between the two paths; ClockReference is
            // a direct numeric cast between the model and proto enums.
            RemoteAddress remote = new()
            {
                IpAddress = stream.RemoteAddress,
                Port = stream.RemoteAddressPort,
                DestinationInterfaceAddress = stream.DestinationInterfaceAddress,
                MulticastSenderIp = stream.MulticastSenderIp ?? string.Empty,
                ClockReference = (Protos.ClockReference)stream.ClockReference,
                TransportProtocol = Utilities.StringToTransportProtocol(stream.TransportProtocol ?? "Udp"),
                TcpRole = Utilities.StringToTcpRole(stream.TcpRole)
            };
            // Runs after the initializer so the SRT check sees this row's transport protocol.
            ApplySrtSettings(remote, stream.SrtSettingsJson);
            ApplySecurity(remote, stream.SecurityJson);
            AvbSettingsJsonHelper.Apply(remote, stream.MediaTransport, stream.AvbSettingsJson);

            // IntrameshGlobal can only be true on a primary, and only when the fleet scope is
            // enabled and the row asks for it; RedundantLeg is true exactly for entries built from
            // a leg, while StreamName and ProvisionedAt stay the leg's own.
            fullConfigurationRequest.InboundStreams.Add(new InboundAudioStream
            {
                SessionId = (uint)format.SessionId,
                Codec = Utilities.StringToCodec(format.Codec),
                RemoteAddress = remote,
                NumberOfChannels = numberOfChannels,
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = packetTimeMicroseconds,
                SampleRate = format.SampleRate,
                StreamVersion = format.SessionVersion,
                StreamName = stream.StreamName,
                ProvisionedAt = stream.ProvisionedAt,
                IntrameshGlobal = pairedLeg is null && intrameshScope.Enabled && stream.IntrameshGlobal,
                RedundantLeg = pairedLeg is not null
            });
        }

        // Only enabled input devices of this instance; each becomes one InputDeviceAudioStream.
        List<InputDeviceAudioStreamModel> inputDeviceStreams = await context
            .InputDeviceAudioStream
            .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && os.Enabled)
            .ToListAsync();

        foreach (var device in inputDeviceStreams)
        {
            // Input devices count Inbound entities on their session id, the same direction inbound
            // streams use, whereas output devices count Outbound.
            int numberOfChannels = audioEntities
                .Count(ae => ae.SessionId == device.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Inbound);

            // DirectOut is built only when the device has it enabled and is otherwise left null; a
            // null device uid or name is sent as an empty string because proto string fields can't
            // hold null, and IntrameshGlobal again needs the fleet scope.
            fullConfigurationRequest.InputDevices.Add(new InputDeviceAudioStream
            {
                NumberOfChannels = numberOfChannels,
                SampleRate = device.SampleRate,
                DeviceId = device.DeviceId,
                DeviceUid = device.DeviceUid ?? string.Empty,
                DeviceName = device.DeviceName ?? string.Empty,
                SessionId = (uint)device.SessionId,
                StreamName = device.StreamName,
                ProvisionedAt = device.ProvisionedAt,
                IntrameshGlobal = intrameshScope.Enabled && device.IntrameshGlobal,
                DirectOut = device.DirectOutEnabled ? DirectOutProto(device) : null
            });
        }

        // These enabled output devices are reused as the filter for the output-device associations
        // that follow.
        List<OutputDeviceAudioModel> OutputDeviceAudio = await context.OutputDeviceAudio
            .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && os.Enabled).ToListAsync();

        foreach (var device in OutputDeviceAudio)
        {
            // OutChannels is the count of Outbound entities sharing the device's session id.
            int numberOfChannels = audioEntities
                .Count(ae => ae.SessionId == device.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Outbound);

            // Concealment settings come from the device row's Plc columns, the same six-value
            // mapping used for outbound streams and recordings.
            fullConfigurationRequest.OutputDevices.Add(new OutputDeviceAudio
            {
                OutChannels = numberOfChannels,
                SampleRate = device.SampleRate,
                DeviceId = device.DeviceId,
                DeviceUid = device.DeviceUid ?? string.Empty,
                DeviceName = device.DeviceName ?? string.Empty,
                StreamName = device.StreamName,
                ProvisionedAt = device.ProvisionedAt,
                PacketLossConcealment = ConcealmentMapping.Proto(device.PlcEnabled, device.PlcFadeAfterLostPackets, device.PlcRestoreAfterPackets, device.PlcFadeMilliseconds, device.PlcLtcEnabled, device.PlcLtcChannel)
            });
        }

        // Every association row is brought into memory and kept when its destination entity's
        // session id matches one of the enabled output devices above; the match is by session id
        // alone, and ToList fixes the set before the loop.
        foreach (var association in context.AudioStreamChannelAssociation.AsEnumerable().Where(association => OutputDeviceAudio.Any(s => association.DestinationEntity is not null && s.SessionId == association.DestinationEntity.SessionId)).ToList())
        {
            // The source must be one of this instance's audio entities, matched by Id; a null
            // SourceEntity also finds nothing and takes the same skip.
            var sourceChannel = audioEntities.Find(s => s.Id == association.SourceEntity?.Id);
            // Looks up the device whose session id satisfied the filter above, to supply its
            // DeviceId.
            var outCfg = OutputDeviceAudio.Find(device => device.SessionId == association.DestinationEntity.SessionId);

            // A source that is not among this instance's entities skips just this association.
            // The device must be found, or the whole build throws.
            if (sourceChannel is null)
            {
                Log.Warning("Skipping output device association {Id}: its source is not an audio entity of this instance.", association.Id);
                continue;
            }

            if (outCfg is null)
            {
                throw new ArgumentNullException("Well this is awkward");
            }

            // Checked only after both lookups, so a disabled source produces nothing but still
            // goes through the device check first.
            if (disabled.Owns(sourceChannel))
            {
                continue;
            }

            // A source entity type with no proto equivalent is logged and skipped rather than
            // failing the build.
            if (!Utilities.TryEntityTypeToProtoEntityType(sourceChannel.EntityType, out var sourceChannelProtoEntityType))
            {
                Log.Warning("Skipping output device association: audio entity {Label} (id {Id}) has entity type {EntityType}, which has no audio engine equivalent.", sourceChannel.Label, sourceChannel.Id, sourceChannel.EntityType);
                continue;
            }

            // Gain is narrowed to int, the destination entity's channel index becomes the output
            // device channel, and the device is named by DeviceId rather than session id.
            fullConfigurationRequest.RemoteToOutputChannelAssociations.Add(new RemoteChannelToOutputDeviceAudio
            {
                AudioChannel = new AudioChannel
                {
                    ChannelIndex = (int)sourceChannel.ChannelIndex,
                    EntityType = sourceChannelProtoEntityType,
                    SessionId = sourceChannel.SessionId
                },

                Gain = (int)association.Gain,
                OutputDeviceChannelsIndex = (int)association.DestinationEntity.ChannelIndex,
                DeviceId = outCfg.DeviceId
            });
        }

        // Duplex rows carry their own channel count and a single codec and packet time for both
        // directions, so no audio entities are counted for them.
        var duplexStreams = await context.DuplexStream
            .Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                && d.Enabled)
            .ToListAsync();

        foreach (var d in duplexStreams)
        {
            // Converted once and shared by the send and receive halves, so the two directions
            // can't disagree on format.
            PacketTime duplexPacketTime = Utilities.MicrosecondsToPacketTime(d.PacketTimeMicroseconds, out uint duplexPacketTimeMicroseconds);
            var duplexCodec = Utilities.StringToCodec(d.Codec);

            // The send half reuses the outbound stream message shape with the duplex row's own
            // session id and version.
            OutboundAudioStream send = new()
            {
                Codec = duplexCodec,
                NumberOfChannels = d.NumberOfChannels,
                PacketTime = duplexPacketTime,
                PacketTimeCustomMicroseconds = duplexPacketTimeMicroseconds,
                SampleRate = d.SampleRate,
                SessionVersion = (int)d.SessionVersion,
                SessionId = (uint)d.SessionId,
                StreamName = d.StreamName,
                ProvisionedAt = d.ProvisionedAt
            };
            // The send direction has exactly one destination, built from the Send columns.
            RemoteAddress sendRemote = new()
            {
                IpAddress = d.SendAddress,
                Port = d.SendPort,
                DestinationInterfaceAddress = d.SendInterfaceAddress,
                TransportProtocol = Utilities.StringToTransportProtocol(d.SendTransportProtocol ?? "Udp"),
                TcpRole = Utilities.StringToTcpRole(d.SendTcpRole)
            };
            // SRT, security and AVB are applied per direction, each from its own Send or Receive
            // JSON column, with one media transport value for both.
            ApplySrtSettings(sendRemote, d.SendSrtSettingsJson);
            ApplySecurity(sendRemote, d.SendSecurityJson);
            AvbSettingsJsonHelper.Apply(sendRemote, d.MediaTransport, d.SendAvbSettingsJson);
            send.DestinationAddresses.Add(sendRemote);

            // The receive side carries the multicast sender and clock reference, which the send
            // address does not.
            RemoteAddress receiveRemote = new()
            {
                IpAddress = d.ReceiveAddress,
                Port = d.ReceivePort,
                DestinationInterfaceAddress = d.ReceiveInterfaceAddress,
                MulticastSenderIp = d.MulticastSenderIp ?? string.Empty,
                ClockReference = (Protos.ClockReference)d.ClockReference,
                TransportProtocol = Utilities.StringToTransportProtocol(d.ReceiveTransportProtocol ?? "Udp"),
                TcpRole = Utilities.StringToTcpRole(d.ReceiveTcpRole)
            };
            ApplySrtSettings(receiveRemote, d.ReceiveSrtSettingsJson);
            ApplySecurity(receiveRemote, d.ReceiveSecurityJson);
            AvbSettingsJsonHelper.Apply(receiveRemote, d.MediaTransport, d.ReceiveAvbSettingsJson);

            // The duplex session id appears on the outer message, the Receive half and the Send
            // half alike; the outer NumberOfChannels is cast to uint while the halves keep the
            // stored value.
            fullConfigurationRequest.DuplexStreams.Add(new DuplexStream
            {
                SessionId = (uint)d.SessionId,
                StreamName = d.StreamName,
                NumberOfChannels = (uint)d.NumberOfChannels,
                ProvisionedAt = d.ProvisionedAt,
                Receive = new InboundAudioStream
                {
                    SessionId = (uint)d.SessionId,
                    Codec = duplexCodec,
                    RemoteAddress = receiveRemote,
                    NumberOfChannels = d.NumberOfChannels,
                    PacketTime = duplexPacketTime,
                    PacketTimeCustomMicroseconds = duplexPacketTimeMicroseconds,
                    SampleRate = d.SampleRate,
                    StreamVersion = d.SessionVersion,
                    StreamName = d.StreamName,
                    ProvisionedAt = d.ProvisionedAt
                },
                Send = send
            });
        }

        // Session ids of enabled outbound and duplex streams; only associations feeding one of
        // these are emitted, so routing into a disabled stream is dropped without a warning.
        HashSet<long> outboundSessionIds = outboundStreams.Select(s => s.SessionId)
            .Concat(duplexStreams.Select(d => d.SessionId))
            .ToHashSet();

        // Destinations are restricted to this instance but sources are not, which lets a source
        // from another instance reach the cross-instance branch below; both ends are eager-loaded.
        List<AudioStreamChannelAssociationModel> outboundChannelAssociators = await context
            .AudioStreamChannelAssociation
            .Include(a => a.SourceEntity)
            .Include(a => a.DestinationEntity)
            .Where(a => a.DestinationEntity != null &&
                        a.DestinationEntity.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId)
            .ToListAsync();

        // The null-forgiving operator rests on the query's DestinationEntity != null condition;
        // the filter keeps destinations on an enabled outbound or duplex stream.
        foreach (var oca in outboundChannelAssociators
            .Where(a => outboundSessionIds.Contains(a.DestinationEntity!.SessionId)).ToList())
        {
            // A missing end aborts the whole build with an exception, unlike the per-row skips
            // that follow.
            if (oca.SourceEntity is null || oca.DestinationEntity is null)
            {
                throw new ArgumentNullException("Well this is awkward");
            }

            // A disabled source leaves the association out silently.
            if (disabled.Owns(oca.SourceEntity))
            {
                continue;
            }

            // A local source (an entity of this instance) is sent with core 0 - the
            // source's own index. Only a source selected from ANOTHER instance goes
            // cross-instance now, carrying that instance's core and translating the
            // entity to its audio engine equivalent.
            int sourceCore = 0;

            // For a local source the && short-circuits, TryRemoteSource is never called and
            // sourceCore stays 0. For a source of another instance, false logs the returned reason
            // and skips the association, while true supplies that instance's core in sourceCore.
            if (oca.SourceEntity.AtherInstanceAudioNetworkConfigurationModelId != quameniaInstanceAudioNetworkConfigurationModelId &&
                !intrameshScope.TryRemoteSource(oca.SourceEntity, out sourceCore, out string reason))
            {
                Log.Warning("Skipping outbound association {SourceLabel} -> {DestinationLabel}: {Reason}", oca.SourceEntity.Label, oca.DestinationEntity.Label, reason);
                continue;
            }

            // Both ends need a proto entity type; when the destination fails the source is not
            // tried, and either failure skips with one warning naming both types.
            if (!Utilities.TryEntityTypeToProtoEntityType(oca.DestinationEntity.EntityType, out var destinationChannelProtoEntityType)
                || !Utilities.TryEntityTypeToProtoEntityType(oca.SourceEntity.EntityType, out var sourceChannelProtoEntityType))
            {
                Log.Warning("Skipping outbound association {SourceLabel} -> {DestinationLabel}: entity type {SourceEntityType}/{DestinationEntityType} has no audio engine equivalent.", oca.SourceEntity.Label, oca.DestinationEntity.Label, oca.SourceEntity.EntityType, oca.DestinationEntity.EntityType);
                continue;
            }

            // The destination keeps its own stored channel index on this instance's session.
            AudioChannel destinationChannel = new ()
            {
                SessionId = oca.DestinationEntity.SessionId,
                ChannelIndex = (int)oca.DestinationEntity.ChannelIndex,
                EntityType = destinationChannelProtoEntityType
            };

            // An AudioFileChannel source always goes out with channel index 0, whatever index its entity
            // row holds.
            int sourceChannelOutputChannelIndex =
                oca.SourceEntity.EntityType == Models.Enums.EntityType.AudioFileChannel
                ? 0
                : (int)oca.SourceEntity.ChannelIndex;

            // CoreId is 0 for local sources and the remote core otherwise; for example, an
            // AudioFileChannel source whose row holds ChannelIndex 5 still goes out with index 0,
            // while any other type keeps its 5.
            AudioChannel sourceChannel = new()
            {
                SessionId = oca.SourceEntity.SessionId,
                ChannelIndex = sourceChannelOutputChannelIndex,
                EntityType = sourceChannelProtoEntityType,
                CoreId = sourceCore
            };

            // Gain is passed through unchanged from the association row.
            fullConfigurationRequest.OutboundChannelAssociations.Add(new AudioStreamChannelAssociation
            {
                DestinationChannel = destinationChannel,
                SourceChannel = sourceChannel,
                Gain = oca.Gain

            });
        }

        // Only enabled panels of this instance; keys and their channels are eager-loaded with the
        // panel.
        List<PanelConfigurationModel> panels = await context
            .PanelConfiguration
            .Include(panel => panel.KeyConfigurations)
            .ThenInclude(key => key.Channels)
            .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && os.Enabled)
            .ToListAsync();

        foreach (var panel in panels)
        {
            // Talk and listen packet times are converted separately, since each direction has its
            // own stored value.
            var talkPacketTime = Utilities.MicrosecondsToPacketTime(panel.TalkPacketTimeMicroseconds, out uint talkPacketTimeMicroseconds);
            var listenPacketTime = Utilities.MicrosecondsToPacketTime(panel.ListenPacketTimeMicroseconds, out uint listenPacketTimeMicroseconds);

            // Both directions are fixed at one channel whatever the panel holds; PanelId is the
            // database id narrowed to int, and ports come straight from the row.
            var panelProto = new PanelConfiguration
            {
                PanelId = (int)panel.Id,
                PanelName = panel.PanelName,
                TalkCodec = Utilities.StringToCodec(panel.TalkCodec),
                TalkPacketTime = talkPacketTime,
                TalkPacketTimeCustomMicroseconds = talkPacketTimeMicroseconds,
                TalkSampleRate = panel.TalkSampleRate,
                TalkChannelCount = 1,
                ListenCodec = Utilities.StringToCodec(panel.ListenCodec),
                ListenPacketTime = listenPacketTime,
                ListenPacketTimeCustomMicroseconds = listenPacketTimeMicroseconds,
                ListenSampleRate = panel.ListenSampleRate,
                ListenChannelCount = 1,
                TalkPort = panel.TalkPort,
                ListenPort = panel.ListenPort
            };

            // Keys are queried again by panel id and enumerated as the query is read, rather than
            // taken from the loaded KeyConfigurations.
            var panelKeys = context.PanelKey
                .Where(pk => pk.PanelConfigurationModelId == panel.Id);

            foreach (var key in panelKeys)
            {
                // KeyPosition is cast to uint and the label is sent as stored.
                var keyProto = new KeyConfiguration
                {
                    KeyPosition = (uint)key.KeyPosition,
                    Label = key.Label
                };

                // Activation is converted from the model's activation type to the proto form.
                keyProto.Activation = (Utilities.ActivationTypeToProtoActivation(key.Activation));

                // The key's channel links, each pointing at an audio entity by AudioEntityModelId.
                var keyChannels = context.PanelKeyAudioEntity
                    .Where(pkae => pkae.PanelKeyModelId == key.Id)
                    .Include(pkae => pkae.AudioEntity);

                foreach (var keyChannel in keyChannels)
                {
                    // Each linked entity is fetched by id with its own query, not restricted to
                    // this instance's entities.
                    var channel = await context.AudioEntity.FirstAsync(ae => ae.Id == keyChannel.AudioEntityModelId);

                    if (channel is null)
                    {
                        continue;
                    }

                    // A disabled audio entity is out of the configuration: it never reaches the
                    // panel, so the key only carries whatever channels remain routable
                    if (disabled.Owns(channel))
                    {
                        continue;
                    }

                    // A key channel the audio engine can't act on (eg an interconneX channel:
                    // a physical breakout fibre the engine doesn't click-jump to) isn't sent
                    // rather than failing the whole snapshot
                    if (!Utilities.TryEntityTypeToProtoEntityType(channel.EntityType, out var protoEntityType))
                    {
                        Serilog.Log.Warning("Skipping panel key channel: audio entity {Label} (id {Id}) on panel {PanelName} key {KeyPosition} has entity type {EntityType}, which doesn't have an audio engine equivalent.", channel.Label, channel.Id, panel.PanelName, key.KeyPosition, channel.EntityType);
                        continue;
                    }

                    // Inbound links become talk channels and Outbound links become listen
                    // channels; a link with any other direction value adds nothing, though the key
                    // itself is still sent.
                    if (keyChannel.Direction == Models.Enums.AudioDirection.Inbound)
                    {
                        keyProto.TalkChannels.Add(new AudioChannel
                        {
                            ChannelIndex = (int)channel.ChannelIndex,
                            EntityType = protoEntityType,
                            SessionId = channel.SessionId
                        });
                    }

                    if (keyChannel.Direction == Models.Enums.AudioDirection.Outbound)
                    {
                        keyProto.ListenChannels.Add(new AudioChannel
                        {
                            ChannelIndex = (int)channel.ChannelIndex,
                            EntityType = protoEntityType,
                            SessionId = channel.SessionId
                        });
                    }
                }

                // Every key is added, even one whose channels were all skipped.
                panelProto.KeyConfigurations.Add(keyProto);
            }

            // Each panel is added with its keys in the order the key query returned them.
            fullConfigurationRequest.Panels.Add(panelProto);
        }

        // Party lines: a line is only useful if every core gets it - the declaring core is what lets the
        // other cores COMPLETE graphs the operator built there, subscribing to the nodes they don't own
        List<PartyLineModel> partyLines = PartyLineScope.ForJunction(context, quameniaInstanceAudioNetworkConfigurationModelId)
            .Where(pl => pl.Enabled)
            .OrderBy(pl => pl.Id)
            .ToList();

        // A line parked on an id its core can't keep out of its own (intramesh ids start above 255) can't be
        // declared. Say so, so the party line doesn't just quietly not exist
        foreach (var parked in partyLines.Where(pl => !PartyLineScope.IdFitsCores(pl.Id ?? 0)))
        {
            // When the caller passed no list these messages are dropped; a line with no Id was
            // tested as id 0 and shows an empty id in the message.
            problems?.Add($"Party line {parked.Label} has id {parked.Id}, which cores keep for their own lines, so it wasn't sent.");
        }

        // The same predicate as the report above, so exactly the reported lines are removed and
        // the rest keep their Id order.
        partyLines = partyLines.Where(pl => PartyLineScope.IdFitsCores(pl.Id ?? 0)).ToList();

        // Tags are fetched in one call for the ids that exist and looked up per line below.
        var partyLineTags = PartyLineTags.For(context, partyLines.Where(pl => pl.Id.HasValue).Select(pl => pl.Id!.Value));

        // Each remaining line becomes one PartyLine message, in Id order.
        foreach (var pl in partyLines)
        {
            // Both must hold: with the fleet scope disabled, a line linked to an intramesh cluster
            // still goes out as a plain line with an empty MeshLineUuid.
            bool intraMesh = intrameshScope.Enabled && pl.IntrameshClusterModelId.HasValue;

            // Guid format "D" gives the hyphenated 36-character form; a null Page becomes an empty
            // string and the Id is cast to uint.
            PartyLine partyLine = new()
            {
                PartyLineName = pl.Label,
                PartyLineId = (uint)pl.Id!.Value,
                Page = pl.Page ?? string.Empty,

                // A party line with an intraMESH scope is one logical line across the whole fleet, so it carries the
                // uuid every core declares AG against - and it isn't tied to an instance (a core relays every member)
                IntrameshGlobal = intraMesh,
                MeshLineUuid = intraMesh ? pl.Uuid.ToString("D") : string.Empty
            };
            // A line's categories ride along so every core declares its node in the right browser folders, not just
            // the one the line was created on
            partyLine.Categories.AddRange(partyLineTags.GetValueOrDefault(pl.Id!.Value) ?? []);

            // Transcription is set only when the mapping returns one; otherwise the proto field
            // stays unset.
            var transcription = PartyLineTranscriptionMapping.ToProto(pl);

            if (transcription is not null)
            {
                partyLine.Transcription = transcription;
            }

            fullConfigurationRequest.PartyLines.Add(partyLine);
        }

        // Builds the labeled channel list from the entity set loaded at the start, skipping
        // disabled entities, untranslatable types and output-side types.
        foreach (var audioEntity in audioEntities)
        {
            if (disabled.Owns(audioEntity))
            {
                continue;
            }

            // A channel the audio engine can't list in its node reply (eg a SilverQnX input
            // jack - intercomX hardware the engine doesn't address per-input) isn't listed,
            // rather than the whole snapshot failing on it
            if (!Utilities.TryEntityTypeToProtoEntityType(audioEntity.EntityType, out var entityType))
            {
                continue;
            }

            // Output devices and outbound channels are left out; only the other engine-addressable
            // types get a label here.
            if (entityType == Protos.EntityType.OutputDevice
            || entityType == Protos.EntityType.OutboundChannel)
            {
                continue;
            }

            // Each entry pairs the entity's session id, index and proto type with its stored
            // label.
            fullConfigurationRequest.AudioChannels.Add(new LabeledAudioChannel
            {
                AudioChannel = new AudioChannel
                {
                    EntityType = entityType,
                    SessionId = audioEntity.SessionId,
                    ChannelIndex = (int)audioEntity.ChannelIndex
                },
                Label = audioEntity.Label
            });
        }

        // Only enabled audio files of this instance.
        var audioFiles = await context.AudioFile
            .Where(af => af.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && af.Enabled)
            .ToListAsync();

        foreach (var row in audioFiles)
        {
            // Fields are copied as stored; IntrameshGlobal needs both the fleet scope and the
            // row's own flag.
            fullConfigurationRequest.AudioFiles.Add(new AudioFile
            {
                SessionId = row.SessionId,
                FileLocation = row.FileLocation,
                Repeat = row.Repeat,
                AutoPlay = row.AutoPlay,
                Gain = row.Gain,
                Duration = row.Duration,
                StartTime = row.StartTime,
                ChannelCount = row.ChannelCount,
                IntrameshGlobal = intrameshScope.Enabled && row.IntrameshGlobal
            });
        }

        // Only enabled tone channels of this instance.
        var toneChannels = await context.ToneChannel
            .Where(tc => tc.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                && tc.Enabled)
            .ToListAsync();

        foreach (var row in toneChannels)
        {
            // Shape is a direct numeric cast from the model value into ToneShape, so the two enums
            // must keep matching numbers; IntrameshGlobal is gated as for audio files.
            fullConfigurationRequest.ToneChannels.Add(new ToneChannel
            {
                SessionId = (uint)row.SessionId,
                StreamName = row.StreamName,
                Frequency = row.Frequency,
                Gain = row.Gain,
                SampleRate = row.SampleRate,
                Shape = (ToneShape)row.Shape,
                IntrameshGlobal = intrameshScope.Enabled && row.IntrameshGlobal
            });
        }

        // Only enabled incoming routing streams; their StreamIds also form the set that decides
        // which mappings are sent.
        List<StreamRoutingIncomingStreamModel> incomingStreams =
            await context.StreamRoutingIncomingStream
                .Where(s =>
                    s.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                    && s.Enabled)
                .ToListAsync();

        foreach (var s in incomingStreams)
        {
            var packetTime = Utilities.MicrosecondsToPacketTime(
                s.PacketTimeMicroseconds, out uint packetTimeMicroseconds);

            // The source address gets no TcpRole, SRT or AVB settings; only security is applied
            // after the initializer.
            var incoming = new IncomingStream
            {
                StreamId = s.StreamId,
                SourceAddress = new RemoteAddress
                {
                    IpAddress = s.SourceIpAddress,
                    Port = s.SourcePort,
                    DestinationInterfaceAddress = s.DestinationInterfaceAddress ?? string.Empty,
                    TransportProtocol = Utilities.StringToTransportProtocol(s.TransportProtocol ?? "Udp")
                },
                NumberOfChannels = s.NumberOfChannels,
                SampleRate = s.SampleRate,
                Codec = Utilities.StringToCodec(s.Codec),
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = packetTimeMicroseconds,
                StreamName = s.StreamName
            };

            ApplySecurity(incoming.SourceAddress, s.SecurityJson);

            // ChannelLabelsJson must be a JSON array of strings: ["L","R"] adds two labels in that
            // order, JSON null adds nothing, and malformed text throws out of BuildAsync since no
            // try surrounds it.
            if (!string.IsNullOrEmpty(s.ChannelLabelsJson))
            {
                var cols = JsonSerializer.Deserialize<List<string>>(s.ChannelLabelsJson);
                if (cols is not null) incoming.ChannelLabels.AddRange(cols);
            }

            fullConfigurationRequest.StreamRoutingIncomingStreams.Add(incoming);
        }

        // Only enabled outgoing routing streams, with destination addresses eager-loaded; their
        // StreamIds form the second mapping filter set.
        var outgoingStreams = await context
            .StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && s.Enabled)
            .ToListAsync();

        foreach (var s in outgoingStreams)
        {
            var packetTime = Utilities.MicrosecondsToPacketTime(
                s.PacketTimeMicroseconds, out uint packetTimeMicroseconds);

            // SessionVersion is assigned without a cast here, unlike the outbound audio streams.
            var outgoingProto = new OutgoingStream
            {
                StreamId = s.StreamId,
                NumberOfChannels = s.NumberOfChannels,
                SampleRate = s.SampleRate,
                Codec = Utilities.StringToCodec(s.Codec),
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = packetTimeMicroseconds,
                SessionVersion = s.SessionVersion,
                StreamName = s.StreamName
            };

            if (s.DestinationAddresses is not null)
            {
                foreach (var model in s.DestinationAddresses)
                {
                    // Outgoing destinations carry only address, port and interface plus security;
                    // transport and TCP role stay at their proto defaults.
                    RemoteAddress remoteAddress = new()
                    {
                        IpAddress = model.IpAddress,
                        Port = model.Port,
                        DestinationInterfaceAddress = model.DestinationInterfaceAddress ?? string.Empty
                    };
                    ApplySecurity(remoteAddress, model.SecurityJson);
                    outgoingProto.DestinationAddresses.Add(remoteAddress);
                }
            }

            // Parsed the same way as the incoming labels, with the same handling of null and
            // malformed JSON.
            if (!string.IsNullOrEmpty(s.ChannelLabelsJson))
            {
                var cols = JsonSerializer.Deserialize<List<string>>(s.ChannelLabelsJson);
                if (cols is not null) outgoingProto.ChannelLabels.AddRange(cols);
            }

            fullConfigurationRequest.StreamRoutingOutgoingStreams.Add(outgoingProto);
        }

        // Mappings are read regardless of Enabled; whether each survives is decided by the
        // endpoint id sets below.
        List<StreamChannelMappingModel> streamChannelMappings =
            await context.StreamChannelMapping
                .Where(m => m.AtherInstanceAudioNetworkConfigurationModelId
                            == quameniaInstanceAudioNetworkConfigurationModelId)
                .ToListAsync();

        // Only emit mappings whose endpoints survived the .Enabled filter on the
        // lists above: an InboundStream on a remote core has its sibling
        // StreamRouting* rows filtered out, and core-0 rejects
        // ADD_STREAM_ROUTING_CHANNEL_MAPPING with NOT_PERMITTED when the
        // COMPLETE_CONFIGURATION stream-id sets are permuted.
        var incomingStreamIds = incomingStreams.Select(s => s.StreamId).ToHashSet();
        var outgoingStreamIds = outgoingStreams.Select(s => s.StreamId).ToHashSet();

        foreach (var m in streamChannelMappings)
        {
            // A mapping from incoming stream 3 to outgoing stream 5 is emitted only if both ids
            // belong to rows loaded above; if stream 5 is disabled the mapping is dropped
            // silently.
            if (!incomingStreamIds.Contains(m.IncomingStreamId)
                || !outgoingStreamIds.Contains(m.OutgoingStreamId))
            {
                continue;
            }

            // Channel indices and gain are copied as stored.
            fullConfigurationRequest.StreamRoutingMappings.Add(new StreamChannelMapping
            {
                IncomingStreamId = m.IncomingStreamId,
                IncomingChannelIndex = m.IncomingChannelIndex,
                OutgoingStreamId = m.OutgoingStreamId,
                OutgoingChannelIndex = m.OutgoingChannelIndex,
                Gain = m.Gain
            });
        }

        // Only enabled packet forwarding streams of this instance, with destination addresses
        // eager-loaded.
        var packetForwardingStreams = await context.PacketForwardingStream
            .Include(p => p.DestinationAddresses)
            .Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && p.Enabled)
            .ToListAsync();

        foreach (var p in packetForwardingStreams)
        {
            // A null stored packet time sends PacketTime.Unknown with 0 custom microseconds
            // instead of calling the conversion.
            PacketTime packetTime = PacketTime.Unknown;
            uint packetTimeMicroseconds = 0;
            if (p.PacketTimeMicroseconds.HasValue)
            {
                packetTime = Utilities.MicrosecondsToPacketTime(p.PacketTimeMicroseconds.Value, out packetTimeMicroseconds);
            }

            // A null SampleRate becomes 0, and NumberOfChannels is clamped at zero before the uint
            // cast, so a stored -1 is sent as 0 rather than a very large value.
            PacketForwardingStream packetForwarding = new()
            {
                SessionId = p.SessionId,
                SourceAddress = new RemoteAddress
                {
                    IpAddress = p.SourceIpAddress,
                    Port = p.SourcePort,
                    DestinationInterfaceAddress = p.DestinationInterfaceAddress ?? string.Empty,
                    TransportProtocol = Utilities.StringToTransportProtocol(p.TransportProtocol ?? "Udp"),
                    TcpRole = Utilities.StringToTcpRole(p.TcpRole),
                    MulticastSenderIp = p.MulticastSenderIp ?? string.Empty,
                    ClockReference = (Protos.ClockReference)p.ClockReference
                },

                JitterMilliseconds = p.JitterMilliseconds,
                StreamName = p.StreamName,
                UpdateMediaClockOnSend = p.UpdateMediaClockOnSend,
                SampleRate = p.SampleRate ?? 0,
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = packetTimeMicroseconds,
                ProvisionedAt = p.ProvisionedAt,
                PacketLossConcealment = PacketForwardingDtoExtensions.ToProto(PacketForwardingDtoExtensions.PacketLossConcealmentOf(p)),
                Kind = PacketForwardingDtoExtensions.KindToProto(p.Kind),

                NumberOfChannels = (uint)Math.Max(0, p.NumberOfChannels)
            };

            // Runs after the SourceAddress initializer so the SRT check sees its transport;
            // VideoMapping then adds its video details to the whole forwarding message.
            ApplySrtSettings(packetForwarding.SourceAddress, p.SrtSettingsJson);
            ApplySecurity(packetForwarding.SourceAddress, p.SecurityJson);
            AvbSettingsJsonHelper.Apply(packetForwarding.SourceAddress, p.MediaTransport, p.AvbSettingsJson);
            VideoMapping.ApplyForwarding(packetForwarding, p);

            if (p.DestinationAddresses is not null)
            {
                foreach (var model in p.DestinationAddresses)
                {
                    // Each destination is built like an outbound stream destination, with the same
                    // Udp fallback, SRT, security and AVB steps in the same order.
                    RemoteAddress remoteAddress = new()
                    {
                        IpAddress = model.IpAddress,
                        Port = model.Port,
                        DestinationInterfaceAddress = model.DestinationInterfaceAddress ?? string.Empty,
                        TransportProtocol = Utilities.StringToTransportProtocol(model.TransportProtocol ?? "Udp"),
                        TcpRole = Utilities.StringToTcpRole(model.TcpRole)
                    };
                    ApplySrtSettings(remoteAddress, model.SrtSettingsJson);
                    ApplySecurity(remoteAddress, model.SecurityJson);
                    AvbSettingsJsonHelper.Apply(remoteAddress, model.MediaTransport, model.AvbSettingsJson);
                    packetForwarding.DestinationAddresses.Add(remoteAddress);
                }
            }

            // IdBytesJson must be a JSON array of unsigned integers, so [1,2] adds two entries;
            // JSON null adds nothing and malformed text throws out of the build.
            if (!string.IsNullOrEmpty(p.IdBytesJson))
            {
                var ids = JsonSerializer.Deserialize<List<uint>>(p.IdBytesJson);
                if (ids is not null) packetForwarding.IdBytes.AddRange(ids);
            }

            fullConfigurationRequest.PacketForwardingStreams.Add(packetForwarding);
        }

        // A configuration is whole: the video streams ride along so every remote carries
        // the same one as its local cores. Each device models them the same way the local
        // cores do - they're DESTINATIONS, so the device connects to the sender rather
        // than listening.
        foreach (var v in await context.VideoInboundStream
            .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                        && v.Enabled)
            .OrderBy(v => v.SessionId)
            .ToListAsync())
        {
            // Ordering by SessionId keeps the video inbound list in a stable order between builds.
            fullConfigurationRequest.VideoInboundStreams.Add(VideoMapping.ToProto(v));
        }

        foreach (var v in await context.VideoOutboundStream
            .Include(v => v.DestinationAddresses)
            .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                        && v.Enabled)
            .OrderBy(v => v.SessionId)
            .ToListAsync())
        {
            // Destination addresses are eager-loaded so VideoMapping can include them without
            // further queries.
            fullConfigurationRequest.VideoOutboundStreams.Add(VideoMapping.ToProto(v));
        }

        foreach (var v in await context.VideoFile
            .Include(v => v.DestinationAddresses)
            .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                        && v.Enabled)
            .OrderBy(v => v.SessionId)
            .ToListAsync())
        {
            // Video files are mapped the same way, also with destinations loaded and ordered by
            // SessionId.
            fullConfigurationRequest.VideoFiles.Add(VideoMapping.ToProto(v));
        }


        // A recording rides along whole: its bookkeeping row (so the forward keeps its file
        // and its stillborn marker). A rack switcher "plays" clocked video by recording it.
        foreach (var v in await context.VideoRecording
            .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                        && v.Enabled)
            .OrderBy(v => v.SessionId)
            .ToListAsync())
        {
            // Recordings need no related rows loaded; each is mapped whole.
            fullConfigurationRequest.VideoRecordings.Add(VideoMapping.ToProto(v));
        }

        // Webcams ride along: the shared definition every cluster carries the same, with
        // placement riding a switcher's player like a clocked video file does
        foreach (var v in await context.Webcam
            .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                        && v.Enabled)
            .OrderBy(v => v.SessionId)
            .ToListAsync())
        {
            // Webcams follow the same enabled, ordered, map-whole pattern as the other video
            // sections.
            fullConfigurationRequest.Webcams.Add(VideoMapping.ToProto(v));
        }

        foreach (var row in await context.AutomationRule
            .Where(a => a.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && a.Enabled).ToListAsync())
        {
            // Any exception from parsing or adding drops just this rule, with no log entry.
            try { fullConfigurationRequest.AutomationRules.Add(AutomationRuleJsonHelper.ParseRule(row.RuleDefinitionJson)); }
            catch { /* a corrupt definition is skipped; the whole configuration still builds */ }
        }

        // HTTP auth profiles the cores adopt: the shared credential store an HTTP action
        // (and listener) selects by name, every core resolving the same one
        foreach (var row in await context.HttpAuthProfile
            .Where(p => p.InstanceAudioNetworkConfigurationModelId
                == quameniaInstanceAudioNetworkConfigurationModelId && p.Enabled).ToListAsync())
        {
            // Profiles are keyed on InstanceAudioNetworkConfigurationModelId rather than the
            // column the other sections use; a failing parse drops the profile silently like a
            // rule.
            try { fullConfigurationRequest.HttpAuthProfiles.Add(HttpAuthProfileJsonHelper.ParseProfile(row.ProfileDefinitionJson)); }
            catch { /* corrupt definition is skipped; the whole configuration still builds */ }
        }

        // SIP accounts ride along for the same reason HTTP auth profiles do: the account store is the
        // authority, so a "configure" that omitted it would silently delete every account already on
        // the core.
        foreach (var externalParty in await context.SipAccount
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && s.Enabled)
            .ToListAsync())
        {
            // All three fields must be non-empty; the warning names username, domain and session
            // but never the password.
            if (string.IsNullOrEmpty(externalParty.Username) || string.IsNullOrEmpty(externalParty.Password) || string.IsNullOrEmpty(externalParty.Domain))
            {
                Log.Warning("Skipping SIP account {Username}@{Domain} (session {SessionId}): username, password, and domain are all required.", externalParty.Username, externalParty.Domain, externalParty.SessionId);
                continue;
            }

            // Transport falls back to "Udp" like stream addresses, and the password is placed in
            // the message as stored.
            var sipAccountProto = new SipAccount
            {
                SessionId = externalParty.SessionId,
                Username = externalParty.Username,
                Password = externalParty.Password,
                DisplayName = externalParty.DisplayName,
                Domain = externalParty.Domain,
                Port = externalParty.Port,
                TransportProtocol = Utilities.StringToTransportProtocol(externalParty.TransportProtocol ?? "Udp"),
                OutboundProxy = externalParty.OutboundProxy,
                AutoAnswer = externalParty.AutoAnswer,
                StrictAllowList = externalParty.StrictAllowList,
                SkipRegistration = externalParty.SkipRegistration,
            };
            // A null allow list leaves the repeated field empty.
            if (externalParty.AllowList is not null) sipAccountProto.AllowList.AddRange(externalParty.AllowList);
            fullConfigurationRequest.SipAccounts.Add(sipAccountProto);
        }

        // Source associations and their entities are eager-loaded so the second pass below needs
        // no further queries.
        List<AudioRecordingModel> audioRecordingModel = await context.AudioRecording
            .Include(r => r.SourceChannelAssociations)
            .ThenInclude(a => a.SourceAudioEntity)
            .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
            && os.Enabled).ToListAsync();

        foreach (var row in audioRecordingModel)
        {
            // The channel count comes from a separate query per recording, keyed by instance and
            // RecordingId, and is handed to the proto conversion; concealment is then set on its
            // result.
            var channelCount = await AudioRecordingChannelCounter.GetChannelCountAsync(context, quameniaInstanceAudioNetworkConfigurationModelId, row.RecordingId);
            var recordingProto = AudioRecordingDtoExtensions.ToProto(row, channelCount);
            recordingProto.PacketLossConcealment = ConcealmentMapping.Proto(row.PlcEnabled, row.PlcFadeAfterLostPackets, row.PlcRestoreAfterPackets, row.PlcFadeMilliseconds, row.PlcLtcEnabled, row.PlcLtcChannel);

            fullConfigurationRequest.AudioRecordings.Add(recordingProto);
        }

        // A second pass over the same rows, so every recording is in AudioRecordings before any
        // channel request is built.
        foreach (var row in audioRecordingModel)
        {
            // A recording with no source links gets no channel request.
            if (row.SourceChannelAssociations is null || row.SourceChannelAssociations.Count == 0)
            {
                continue;
            }

            // One request per recording, with UserData fixed at 0 and the recording's own
            // RecordingId.
            AddInboundChannelsToAudioRecordingRequest req = new()
            {
                UserData = 0,
                RecordingId = row.RecordingId
            };

            foreach (var a in row.SourceChannelAssociations)
            {
                // A link whose entity did not load is skipped silently.
                if (a.SourceAudioEntity is null)
                {
                    continue;
                }

                // A channel whose entity is disabled contributes nothing: absent the
                // association, the recorders address exactly as they would without it
                if (disabled.Owns(a.SourceAudioEntity))
                {
                    continue;
                }

                // A recording branch fed by a channel the engine can't act on is skipped, not
                // fatal - the recorder then addresses exactly as it would without the branch
                var channelEntity = a.SourceAudioEntity;

                if (!Utilities.TryEntityTypeToProtoEntityType(channelEntity.EntityType, out var sourceProtoEntityType))
                {
                    Log.Warning("Skipping recording source association: audio entity {Label} (id {Id}) has entity type {EntityType}, which has no audio engine equivalent.", channelEntity.Label, channelEntity.Id, channelEntity.EntityType);
                    continue;
                }

                // RecordingChannelIndex places the source in the recording, and gain is passed
                // unchanged.
                req.ChannelAssociations.Add(new AudioRecordingChannelAssociation
                {
                    SourceChannel = new AudioChannel
                    {
                        EntityType = sourceProtoEntityType,
                        SessionId = channelEntity.SessionId,
                        ChannelIndex = (int)channelEntity.ChannelIndex
                    },
                    RecordingChannelIndex = a.RecordingChannelIndex,
                    Gain = a.Gain
                });
            }

            // A recording whose links were all skipped gets no request at all rather than an empty
            // one.
            if (req.ChannelAssociations.Count > 0)
            {
                fullConfigurationRequest.AddInboundChannelsToAudioRecordings.Add(req);
            }
        }

        // Ordered by SessionId for a stable list; keywords and the source entity are eager-loaded.
        List<TranscriberModel> transcribers = await context.Transcriber
            .Include(t => t.Keywords)
            .Include(t => t.SourceAudioEntity)
            .Where(t => t.AtherInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId
                && t.Enabled)
            .OrderBy(t => t.SessionId)
            .ToListAsync();

        foreach (var t in transcribers)
        {
            var source = t.SourceAudioEntity;
            // A transcriber without a source entity, or with a disabled one, is skipped without a
            // warning.
            if (source is null || disabled.Owns(source))
            {
                continue;
            }

            // An untranslatable source type is logged and skipped like the other sections.
            if (!Utilities.TryEntityTypeToProtoEntityType(source.EntityType, out var sourceProtoEntityType))
            {
                Log.Warning("Skipping transcriber {Name}: audio entity {Label} (id {Id}) has entity type {EntityType}, which has no audio engine equivalent.", t.Name, source.Label, source.Id, source.EntityType);
                continue;
            }

            // Discovered the hard way: a garbage language tag (a mis-ported row, a default that
            // never tracked the model) builds a snapshot no engine will load, so the reject lands
            // here instead - the transcriber is skipped, the rest of the configuration still ships
            var problem = TranscriberMapping.Problem(t);
            // Problem returns null when the row is usable; any returned text is logged and the
            // transcriber is left out.
            if (problem is not null)
            {
                Log.Warning("Skipping transcriber {Name}: {Problem}", t.Name, problem);
                continue;
            }

            // Not ConfigurationSessionId: that's this row's key in the CONFIG file, which
            // an engine restart rewrites - a live timeline (and its transcript) must
            // outlive one.
            AudioChannel sourceChannel = new()
            {
                EntityType = sourceProtoEntityType,
                SessionId = source.SessionId,
                ChannelIndex = (int)source.ChannelIndex
            };

            // The mapping receives the row and the source channel built just above.
            fullConfigurationRequest.Transcribers.Add(TranscriberMapping.ToProto(t, sourceChannel));
        }
        // The panel user ACL: the authoritative copy rides the configuration so every
        // engine and every other coordinating panel converges on it
        var panelUserSnapshot = await PanelUserSnapshot.BuildAsync(context, quameniaInstanceAudioNetworkConfigurationModelId);

        // Always true in a built snapshot; WithoutPanelPasswords keeps this flag and only clears
        // the hashes.
        fullConfigurationRequest.ManagesPanelUsers = true;
        // Users and roles come from one snapshot, so they describe the same state.
        fullConfigurationRequest.PanelUsers.AddRange(panelUserSnapshot.Users);
        fullConfigurationRequest.PanelRoles.AddRange(panelUserSnapshot.Roles);

        // The instance's picked combos go out with the configuration, so a console reflashed from this
        // database opens to the same selections without the operator touching it
        await InstancePanelMedia.AddToAsync(context, quameniaInstanceAudioNetworkConfigurationModelId, fullConfigurationRequest);

        // The returned request still holds the panel login hashes; callers that must not send them
        // use WithoutPanelPasswords.
        return fullConfigurationRequest;
    }

    /// <summary>
    /// A copy of the snapshot with the panel login hashes blanked. The hashes reach the
    /// network in exactly one place - ApplyAndPersistFullConfigurationAsync - which
    /// restores each hash from the engine's own stored copy. Blanking is safe because
    /// ApplyFullConfiguration applies panelUsers/panelRoles only when the source opts
    /// in via manages_panel_users, and no client - the coordinator included - ever
    /// opts in; only the origin core's persist path does.
    /// </summary>
    public static FullConfigurationRequest WithoutPanelPasswords(FullConfigurationRequest request)
    {
        // Everything but PasswordHash comes across as Clone produced it, including
        // ManagesPanelUsers and the roles.
        FullConfigurationRequest copy = request.Clone();
        foreach (WebUser user in copy.PanelUsers)
        {
            // An empty string rather than null, because proto string fields can't hold null; every
            // user in the copy is cleared.
            user.PasswordHash = "";
        }
        return copy;
    }

    /// <summary>
    /// Shared by every section that builds an address, including routing streams that skip SRT and
    /// AVB; when the helper returns null, whatever Security the address already has is left as it
    /// was.
    /// </summary>
    public static void ApplySecurity(RemoteAddress address, string? securityJson)
    {
        var security = StreamSecurityJsonHelper.ToProto(securityJson);
        if (security is not null)
        {
            address.Security = security;
        }
    }

    /// <summary>
    /// Depends on address.TransportProtocol already being set, so every caller runs it after the
    /// address initializer.
    /// </summary>
    private static void ApplySrtSettings(RemoteAddress address, string? srtSettingsJson)
    {
        // SRT settings only mean anything on an SRT transport, so for any other
        // transport the proto field simply isn't filled
        if (address.TransportProtocol != TransportProtocol.Srt)
        {
            return;
        }

        // A null parse result leaves SrtSettings unset on an SRT address.
        var settings = SrtSettingsJsonHelper.Parse(srtSettingsJson);
        if (settings is not null)
        {
            address.SrtSettings = settings;
        }
    }

    /// <summary>
    /// BuildAsync calls this only for devices with direct out enabled, but Enabled is copied from
    /// the row, so another caller passing a disabled device gets Enabled false.
    /// </summary>
    public static InputDirectOut DirectOutProto(InputDeviceAudioStreamModel device)
    {
        // The direct out has its own packet time column, converted with the same pairing of enum
        // and custom microseconds.
        PacketTime packetTime = Utilities.MicrosecondsToPacketTime(device.DirectOutPacketTimeMicroseconds, out uint packetTimeMicroseconds);

        // An empty or null codec falls back to "L24" before conversion; the direct out session id
        // is cast to uint.
        InputDirectOut proto = new()
        {
            Enabled = device.DirectOutEnabled,
            SessionId = (uint)device.DirectOutSessionId,
            Codec = Utilities.StringToCodec(string.IsNullOrEmpty(device.DirectOutCodec) ? "L24" : device.DirectOutCodec),
            PacketTime = packetTime,
            PacketTimeCustomMicroseconds = packetTimeMicroseconds
        };

        // Each parsed destination gets the Udp fallback, SRT and security like stream addresses,
        // but no AVB settings.
        foreach (var destination in DirectOutDestination.Parse(device.DirectOutDestinationsJson))
        {
            RemoteAddress remoteAddress = new()
            {
                IpAddress = destination.IpAddress,
                Port = destination.Port,
                DestinationInterfaceAddress = destination.InterfaceAddress ?? string.Empty,
                TransportProtocol = Utilities.StringToTransportProtocol(destination.TransportProtocol ?? "Udp"),
                TcpRole = Utilities.StringToTcpRole(destination.TcpRole)
            };
            ApplySrtSettings(remoteAddress, destination.SrtSettingsJson);
            ApplySecurity(remoteAddress, destination.SecurityJson);
            proto.DestinationAddresses.Add(remoteAddress);
        }

        // A device whose destinations JSON yields none still returns a direct out with no
        // destination addresses.
        return proto;
    }
}
