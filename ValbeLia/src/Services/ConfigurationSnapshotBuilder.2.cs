using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Google.Protobuf.Collections;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.WebServer;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services
{
    /// <summary>
    /// Has no fields. Each BuildAsync call works only with the context and arguments it is given.
    /// </summary>
    public static class ConfigurationSnapshotBuilder
    {
        /// <summary>
        /// Reads every section for the given configuration id and returns the finished request. The
        /// name and version are copied onto it unchanged, except that a null name becomes "Unset".
        /// All queries are awaited one after another on the same DbContext. EF Core contexts do not
        /// support concurrent operations, so the caller must not use this context elsewhere while
        /// the build is in progress.
        /// </summary>
        public static async Task<FullConfigurationRequest> BuildAsync(AppDbContext context, long quameniaInstanceAudioNetworkConfigurationModelId, string configurationName, long configurationVersion)
        {
            // Persist is set to true on every snapshot built here. The "Unset" fallback is needed
            // because generated protobuf string setters throw on null. The same rule explains the
            // `?? string.Empty` fallbacks further down.
            var fullConfigurationRequest = new FullConfigurationRequest { ConfigurationName = configurationName ?? "Unset", ConfigurationVersion = configurationVersion, Persist = true };
            // Items disabled for this configuration are left out everywhere below.
            var disabledItems = await DisabledConfigurationItems.LoadAsync(context);

            // Every audio entity of this instance, loaded once and filtered in memory.
            var audioEntities = await context.AudioEntity.Where(ae => ae.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId).ToListAsync();

            // The scope controls intramesh behaviour in two places. Every IntrameshGlobal flag
            // below is ANDed with intrameshScope.Enabled, so when the scope is off every emitted
            // IntrameshGlobal is false whatever the row says. In the mix-matrix pass, the scope
            // also decides whether a source owned by another instance is accepted.
            var intrameshScope = await IntrameshScope.LoadAsync(context, quameniaInstanceAudioNetworkConfigurationModelId);

            // DestinationAddresses is eager-loaded because each outbound stream fans out to one
            // RemoteAddress per destination row. The list is kept after this loop, because its
            // session ids later mark valid mix-matrix destinations.
            var outboundStreams = await context.OutboundStream.Include(stream => stream.DestinationAddresses).Where(stream => stream.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && stream.Enabled).ToListAsync();

            foreach (var stream in outboundStreams)
            {
                // The channel count is not stored on the stream. It is derived by counting
                // outbound audio entities with the stream's session id. Example: three outbound
                // entities with SessionId 42 give NumberOfChannels = 3 for stream 42. A stream
                // with no matching entities is still sent, with 0 channels.
                var numberOfChannels = audioEntities.Count(ae => ae.SessionId == stream.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Outbound);

                // Converts the stored microsecond value into the proto PacketTime enum. The out
                // parameter supplies the custom microsecond figure, and both values are written to
                // the proto side by side.
                var packetTime = Utilities.MicrosecondsToPacketTime(stream.PacketTimeMicroseconds, out var customPacketTimeMicroseconds);
                // SessionVersion is narrowed to int and SessionId to uint by plain casts, so the
                // stored values are assumed to fit those ranges. Packet-loss concealment is
                // assembled by ConcealmentMapping from six separate PLC columns on the row.
                OutboundAudioStream protoOutboundStream = new OutboundAudioStream
                {
                    Codec = Utilities.StringToCodec(stream.Codec),
                    NumberOfChannels = numberOfChannels,
                    PacketTime = packetTime,
                    PacketTimeCustomMicroseconds = customPacketTimeMicroseconds,
                    SampleRate = stream.SampleRate,
                    SessionVersion = (int)stream.SessionVersion,
                    SessionId = (uint)stream.SessionId,
                    StreamName = stream.StreamName,
                    ProvisionedAt = stream.ProvisionedAt,
                    PacketLossConcealment = ConcealmentMapping.Proto(stream.PlcEnabled, stream.PlcFadeAfterLostPackets, stream.PlcRestoreAfterPackets, stream.PlcFadeMilliseconds, stream.PlcLtcEnabled, stream.PlcLtcChannel),
                };

                // A stream with no destination rows is still emitted, with an empty
                // DestinationAddresses list.
                if (stream.DestinationAddresses is not null)
                {
                    foreach (var destination in stream.DestinationAddresses)
                    {
                        // A null transport column is treated as "Udp". The TCP role string is
                        // passed to its converter as stored, including when it is null.
                        var remoteAddress = new RemoteAddress
                        {
                            IpAddress = destination.IpAddress,
                            Port = destination.Port,
                            DestinationInterfaceAddress = destination.InterfaceAddress,
                            TransportProtocol = Utilities.StringToTransportProtocol(destination.TransportProtocol ?? "Udp"),
                            TcpRole = Utilities.StringToTcpRole(destination.TcpRole)
                        };
                        // This call must come after TransportProtocol has been set in the
                        // initializer. ApplySrtSettings reads that field and does nothing unless
                        // it is SRT.
                        ApplySrtSettings(remoteAddress, destination.SrtSettingsJson);
                        protoOutboundStream.DestinationAddresses.Add(remoteAddress);
                    }
                }

                // Each outbound stream is appended only after its destinations are attached,
                // because the proto object is built completely before it is added.
                fullConfigurationRequest.OutboundStreams.Add(protoOutboundStream);
            }

            // Inbound streams have no destination list. Each gets exactly one RemoteAddress built
            // from its own address, port, interface and transport columns.
            var inboundStreams = await context.InboundStream.Where(stream => stream.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && stream.Enabled).ToListAsync();

            foreach (var stream in inboundStreams)
            {
                // Mirrors the outbound count above, but counts inbound entities. Example: two
                // inbound entities with the stream's SessionId give NumberOfChannels = 2.
                var numberOfChannels = audioEntities.Count(ae => ae.SessionId == stream.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Inbound);

                var packetTime = Utilities.MicrosecondsToPacketTime(stream.PacketTimeMicroseconds, out var customPacketTimeMicroseconds);

                // A null MulticastSenderIp becomes an empty string because a protobuf string field
                // cannot be assigned null. ClockReference is copied as stored.
                var remoteAddress = new RemoteAddress
                {
                    IpAddress = stream.RemoteAddress,
                    Port = stream.RemoteAddressPort,
                    DestinationInterfaceAddress = stream.DestinationInterfaceAddress,
                    MulticastSenderIp = stream.MulticastSenderIp ?? string.Empty,
                    ClockReference = stream.ClockReference,
                    TransportProtocol = Utilities.StringToTransportProtocol(stream.TransportProtocol ?? "Udp"),
                    TcpRole = Utilities.StringToTcpRole(stream.TcpRole),
                };
                // Same ordering rule as for outbound destinations: the transport protocol must be
                // set before the SRT settings are applied.
                ApplySrtSettings(remoteAddress, stream.SrtSettingsJson);

                // IntrameshGlobal is true only when both the instance scope and the stream row
                // allow it.
                fullConfigurationRequest.InboundStreams.Add(new InboundAudioStream
                {
                    SessionId = (uint)stream.SessionId,
                    Codec = Utilities.StringToCodec(stream.Codec),
                    RemoteAddress = remoteAddress,
                    NumberOfChannels = numberOfChannels,
                    PacketTime = packetTime,
                    PacketTimeCustomMicroseconds = customPacketTimeMicroseconds,
                    SampleRate = stream.SampleRate,
                    StreamVersion = stream.SessionVersion,
                    StreamName = stream.StreamName,
                    ProvisionedAt = stream.ProvisionedAt,
                    IntrameshGlobal = intrameshScope.Enabled && stream.IntrameshGlobal,
                });
            }

            // Input devices take their channel count from inbound audio entities, so a device is
            // counted like an inbound session keyed by its SessionId.
            var inputDeviceAudioStreams = await context.InputDeviceAudioStream.Where(stream => stream.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && stream.Enabled).ToListAsync();

            foreach (var device in inputDeviceAudioStreams)
            {
                // Example: an input device with SessionId 7 and four inbound entities with
                // SessionId 7 is sent with NumberOfChannels = 4.
                var numberOfChannels = audioEntities.Count(ae => ae.SessionId == device.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Inbound);

                fullConfigurationRequest.InputDevices.Add(new InputDeviceAudioStream
                {
                    NumberOfChannels = numberOfChannels,
                    SampleRate = device.SampleRate,
                    DeviceId = device.DeviceId,
                    SessionId = (uint)device.SessionId,
                    StreamName = device.StreamName,
                    ProvisionedAt = device.ProvisionedAt,
                    IntrameshGlobal = intrameshScope.Enabled && device.IntrameshGlobal,
                });
            }

            // The list is kept in memory because the output-device association pass below looks
            // devices up in it by session id.
            var outputDeviceAudioModels = await context.OutputDeviceAudio.Where(stream => stream.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && stream.Enabled).ToListAsync();

            foreach (var device in outputDeviceAudioModels)
            {
                // The count comes from outbound entities and is written to OutChannels. The device
                // also carries its own packet-loss concealment settings.
                var numberOfChannels = audioEntities.Count(ae => ae.SessionId == device.SessionId && ae.AudioDirection == Models.Enums.AudioDirection.Outbound);

                fullConfigurationRequest.OutputDevices.Add(new OutputDeviceAudio
                {
                    OutChannels = numberOfChannels,
                    SampleRate = device.SampleRate,
                    DeviceId = device.DeviceId,
                    StreamName = device.StreamName,
                    ProvisionedAt = device.ProvisionedAt,
                    PacketLossConcealment = ConcealmentMapping.Proto(device.PlcEnabled, device.PlcFadeAfterLostPackets, device.PlcRestoreAfterPackets, device.PlcFadeMilliseconds, device.PlcLtcEnabled, device.PlcLtcChannel),
                });
            }

            // Bridges remote (inbound) channels to local output devices. Only associations whose destination
            // is one of this instance's OutputDeviceAudio rows materialize as RemoteChannelToOutputDeviceAudio protos.
            var outputDeviceAssociations = context.AudioStreamChannelAssociation.AsEnumerable().Where(association => outputDeviceAudioModels.Any(s => association.DestinationEntity is not null && s.SessionId == association.DestinationEntity.SessionId)).ToList();

            // The association set above is filtered in memory after AsEnumerable, so every
            // association row is read from the table before the check. The filter keeps only rows
            // whose destination session id belongs to one of this instance's enabled output
            // devices.
            foreach (var channelAssociation in outputDeviceAssociations)
            {
                // Maps the destination channel's session id back to its output device. That device
                // supplies the DeviceId written to the proto.
                var outputDevice = outputDeviceAudioModels.Find(device => device.SessionId == (long)channelAssociation.DestinationEntity!.SessionId);

                // The source is looked up only among this instance's audio entities, so a source
                // owned by another instance is not found here.
                var sourceAudioModel = audioEntities.Find(s => s.Id == channelAssociation.SourceEntity!.Id);

                // A missing source or device stops the whole build with an exception instead of
                // skipping the row.
                if (sourceAudioModel == null || outputDevice == null)
                {
                    throw new ArgumentNullException("Well this is awkward");
                }

                // A disabled source drops this association without writing a log entry.
                if (disabledItems.Owns(sourceAudioModel))
                {
                    continue;
                }

                // An entity type with no proto equivalent is logged and skipped, so one unmappable
                // row does not stop the snapshot.
                if (!Utilities.TryEntityTypeToProtoEntityType(sourceAudioModel.EntityType, out var sourceEntityType))
                {
                    Log.Warning("Skipping output device association: audio entity {Label} (id {Id}) has entity type {EntityType}, which has no audio engine equivalent.", sourceAudioModel.Label, sourceAudioModel.Id, sourceAudioModel.EntityType);
                    continue;
                }

                // Gain is cast to int. The destination entity's ChannelIndex becomes the slot on
                // the device. Example: a source routed to a destination entity with ChannelIndex 1
                // on device X is sent as OutputDeviceChannelsIndex 1 with DeviceId X.
                fullConfigurationRequest.RemoteToOutputChannelAssociations.Add(new RemoteChannelToOutputDeviceAudio
                {
                    AudioChannel = new AudioChannel
                    {
                        ChannelIndex = (int)sourceAudioModel.ChannelIndex,
                        EntityType = sourceEntityType,
                        SessionId = sourceAudioModel.SessionId,
                    },
                    Gain = (int)channelAssociation.Gain,
                    OutputDeviceChannelsIndex = (int)channelAssociation.DestinationEntity!.ChannelIndex,
                    DeviceId = outputDevice.DeviceId
                });
            }

            // Duplex streams are loaded here, well before they are emitted, because their session
            // ids also count as mix destinations in the pass below.
            var duplexStreams = await context.DuplexStream.Where(stream => stream.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && stream.Enabled).ToListAsync();

            // Builds the set of session ids that can receive mixed audio: every enabled outbound
            // stream plus every enabled duplex stream. Example: outbound sessions {10, 11} and
            // duplex session {20} give {10, 11, 20}.
            var outboundSessionIds = outboundStreams.Select(s => s.SessionId)
                .Concat(duplexStreams.Select(d => d.SessionId))
                .ToHashSet();

            // Associations are selected by the instance of their destination entity, with both
            // ends loaded. The source can therefore belong to another instance, which is resolved
            // through the intramesh scope below.
            var localAssociations = await context.AudioStreamChannelAssociation
                .Include(a => a.SourceEntity).Include(a => a.DestinationEntity)
                .Where(a => a.DestinationEntity != null && a.DestinationEntity.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId)
                .ToListAsync();

            // Keeps only associations that land on one of the sessions collected above. An
            // association into a disabled stream's session, or into an inbound session, is dropped
            // here.
            var localAssociationsBoundForThisInstance = localAssociations.Where(a => outboundSessionIds.Contains(a.DestinationEntity!.SessionId)).ToList();

            // Inbound channel to outbound stream association (raw mix matrix).
            foreach (var association in localAssociationsBoundForThisInstance)
            {
                // If either end of the association is missing, the build stops with an exception.
                if (association.SourceEntity == null || association.DestinationEntity == null)
                {
                    throw new ArgumentNullException("Well this is awkward");
                }

                // A disabled source drops the association without writing a log entry.
                if (disabledItems.Owns(association.SourceEntity))
                {
                    continue;
                }

                // sourceCoreId stays 0 for a local source. For a source owned by another instance,
                // TryRemoteSource provides either the core id or a reason for refusing it. Because
                // `&&` short-circuits, TryRemoteSource is called only for non-local sources.
                var sourceCoreId = 0;
                if (association.SourceEntity.QuameniaInstanceAudioNetworkConfigurationModelId != quameniaInstanceAudioNetworkConfigurationModelId
                    && !intrameshScope.TryRemoteSource(association.SourceEntity, out sourceCoreId, out var refusalReason))
                {
                    // A refused remote source is logged with its label, its destination and the
                    // reason, then skipped.
                    Log.Warning("Skipping outbound association {SourceLabel} -> {DestinationLabel}: {Reason}", association.SourceEntity.Label, association.DestinationEntity.Label, refusalReason);
                    continue;
                }

                // Both ends must map to proto entity types. Because `||` short-circuits, the
                // source is not converted when the destination fails, but the warning still prints
                // both raw types.
                if (!Utilities.TryEntityTypeToProtoEntityType(association.DestinationEntity.EntityType, out var destinationEntityType)
                    || !Utilities.TryEntityTypeToProtoEntityType(association.SourceEntity.EntityType, out var sourceEntityType))
                {
                    Log.Warning("Skipping outbound association {SourceLabel} -> {DestinationLabel}: entity type {SourceEntityType}/{DestinationEntityType} has no audio engine equivalent.", association.SourceEntity.Label, association.DestinationEntity.Label, association.SourceEntity.EntityType, association.DestinationEntity.EntityType);
                    continue;
                }

                // The destination channel keeps its stored ChannelIndex and session id.
                var destinationAudioChannel = new AudioChannel
                {
                    SessionId = association.DestinationEntity.SessionId,
                    ChannelIndex = (int)association.DestinationEntity.ChannelIndex,
                    EntityType = destinationEntityType
                };

                // A SocketInboundMono source is always sent with channel index 0, whatever
                // ChannelIndex is stored. Other types keep their stored index. Example: a mono
                // socket entity stored with ChannelIndex 3 goes out as index 0. CoreId carries the
                // remote core for cross-instance sources and 0 for local ones.
                var sourceAudioChannel = new AudioChannel
                {
                    SessionId = association.SourceEntity.SessionId,
                    ChannelIndex =
                        association.SourceEntity.EntityType == Models.Enums.EntityType.SocketInboundMono
                            ? 0
                            : (int)association.SourceEntity.ChannelIndex,
                    EntityType = sourceEntityType,
                    CoreId = sourceCoreId,
                };

                // Adds one matrix cell per surviving association: the source channel feeds the
                // destination channel at the stored gain.
                fullConfigurationRequest.OutboundChannelAssociations.Add(new AudioStreamChannelAssociation
                {
                    DestinationChannel = destinationAudioChannel,
                    SourceChannel = sourceAudioChannel,
                    Gain = association.Gain,
                });
            }

            // Prepare panels + keys with populated panel key audio entities (2-level nested object)
            var panelConfigurations = await context.PanelConfiguration.Include(panel => panel.KeyConfigurations).ThenInclude(key => key.Channels).Where(panel => panel.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && panel.Enabled).ToListAsync();

            // Each enabled panel becomes one PanelConfiguration proto. Its keys and their channels
            // are read by further queries inside this loop.
            foreach (var panel in panelConfigurations)
            {
                // Talk and listen are configured separately, each with its own codec, packet time
                // and sample rate. Both directions are fixed at one channel in the initializer
                // below.
                var talkPacketTime = Utilities.MicrosecondsToPacketTime(panel.TalkPacketTimeMicroseconds, out var talkCustomPacketTimeMicroseconds);
                var listenPacketTime = Utilities.MicrosecondsToPacketTime(panel.ListenPacketTimeMicroseconds, out var listenCustomPacketTimeMicroseconds);

                // PanelId narrows the database id to int. The talk and listen ports are copied as
                // stored.
                PanelConfiguration protoPanel = new PanelConfiguration
                {
                    PanelId = (int)panel.Id,
                    PanelName = panel.PanelName,

                    TalkCodec = Utilities.StringToCodec(panel.TalkCodec),
                    TalkPacketTime = talkPacketTime,
                    TalkPacketTimeCustomMicroseconds = talkCustomPacketTimeMicroseconds,
                    TalkSampleRate = panel.TalkSampleRate,
                    TalkChannelCount = 1,

                    ListenCodec = Utilities.StringToCodec(panel.ListenCodec),
                    ListenPacketTime = listenPacketTime,
                    ListenPacketTimeCustomMicroseconds = listenCustomPacketTimeMicroseconds,
                    ListenSampleRate = panel.ListenSampleRate,
                    ListenChannelCount = 1,

                    TalkPort = panel.TalkPort,
                    ListenPort = panel.ListenPort
                };

                // Keys are read with a separate query for each panel, and the foreach below
                // enumerates that query synchronously. The KeyConfigurations included with the
                // panel query are not what feeds this loop.
                IQueryable<PanelKeyModel> panelKeys = context.PanelKey.Where(pk => pk.PanelConfigurationModelId == panel.Id);

                foreach (var key in panelKeys)
                {
                    // KeyPosition is cast to uint. Activation is converted after the initializer
                    // by a separate Utilities call.
                    var protoKey = new KeyConfiguration
                    {
                        KeyPosition = (uint)key.KeyPosition,
                        Label = key.Label,
                    };

                    protoKey.Activation = Utilities.ActivationTypeToProtoActivation(key.Activation);

                    // Each key-channel row links the key to one audio entity. The row's Direction,
                    // not the entity's, decides whether that entity is a talk or a listen channel
                    // on the key.
                    var panelKeyChannels = context.PanelKeyAudioEntity.Include(pkae => pkae.AudioEntity).Where(pkae => pkae.PanelKeyModelId == key.Id);

                    foreach (var keyChannel in panelKeyChannels)
                    {
                        // The linked entity is read again by id from the full AudioEntity table.
                        // This lookup is not limited to this instance's entities.
                        AudioEntityModel? dbAudioEntity = await context.AudioEntity.FirstAsync(ae => ae.Id == keyChannel.AudioEntityModelId);

                        // Disabled entities are left off the key. The key itself is still emitted.
                        if (dbAudioEntity is null || disabledItems.Owns(dbAudioEntity))
                        {
                            continue;
                        }

                        // An unmappable entity type is logged with its panel and key position and
                        // skipped, while the key's other channels are kept.
                        if (!Utilities.TryEntityTypeToProtoEntityType(dbAudioEntity.EntityType, out var keyEntityType))
                        {
                            Log.Warning("Skipping panel key channel: audio entity {Label} (id {Id}) on panel {PanelName} key {KeyPosition} has entity type {EntityType}, which doesn't have an audio engine equivalent.", dbAudioEntity.Label, dbAudioEntity.Id, panel.PanelName, key.KeyPosition, dbAudioEntity.EntityType);
                            continue;
                        }

                        // An Inbound link becomes a talk channel and an Outbound link becomes a
                        // listen channel. A link with any other Direction is added to neither
                        // list.
                        if (keyChannel.Direction == Models.Enums.AudioDirection.Inbound)
                        {
                            protoKey.TalkChannels.Add(new AudioChannel
                            {
                                ChannelIndex = (int)dbAudioEntity.ChannelIndex,
                                EntityType = keyEntityType,
                                SessionId = dbAudioEntity.SessionId,
                            });
                        }

                        if (keyChannel.Direction == Models.Enums.AudioDirection.Outbound)
                        {
                            protoKey.ListenChannels.Add(new AudioChannel
                            {
                                ChannelIndex = (int)dbAudioEntity.ChannelIndex,
                                EntityType = keyEntityType,
                                SessionId = dbAudioEntity.SessionId,
                            });
                        }
                    }

                    // The key is added even if all its channels were skipped, so a key can reach
                    // the engine with empty talk and listen lists.
                    protoPanel.KeyConfigurations.Add(protoKey);
                }

                // A panel is added even when it has no keys.
                fullConfigurationRequest.Panels.Add(protoPanel);
            }

            // Party lines.
            var partyLines = context.PartyLine.Include(pl => pl.PartyLineCategories).Where(pl => pl.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && pl.Enabled);
            // Party lines are enumerated directly from the query, without ToListAsync. Their
            // categories are loaded by the Include.
            foreach (var partyLine in partyLines)
            {
                // PartyLineId applies the null-forgiving operator and a uint cast to the database
                // id. A null Page becomes an empty string so the proto setter accepts it.
                var protoPartyLine = new PartyLine
                {
                    PartyLineName = partyLine.Label,
                    PartyLineId = (uint)partyLine.Id!,
                    Page = partyLine.Page ?? string.Empty,
                    IntrameshGlobal = intrameshScope.Enabled && partyLine.IntrameshGlobal,
                };
                // Each category row contributes its Category value, in enumeration order. If the
                // categories collection is null, the Categories list stays empty.
                if (partyLine.PartyLineCategories is not null)
                {
                    protoPartyLine.Categories.AddRange(partyLine.PartyLineCategories.Select(c => c.Category));
                }
                // Transcription is set only when the mapping returns a value. Otherwise the proto
                // field is left unset.
                var transcription = PartyLineTranscriptionMapping.ToProto(partyLine);
                if (transcription is not null)
                {
                    protoPartyLine.Transcription = transcription;
                }
                fullConfigurationRequest.PartyLines.Add(protoPartyLine);
            }

            // Labeled channel catalog, without output devices and outbound channels
            foreach (var audioModel in audioEntities)
            {
                // The catalog skips disabled entities but otherwise covers every audio entity of
                // the instance, whether or not a stream was emitted for its session.
                if (disabledItems.Owns(audioModel))
                {
                    continue;
                }
                // An entity enters the catalog only if its type maps to a proto type and that type
                // is neither OutputDevice nor OutboundChannel. Example: an inbound channel with
                // label "Mic 1" is listed, while an output-device channel is left out.
                if (Utilities.TryEntityTypeToProtoEntityType(audioModel.EntityType, out var labeledEntityType)
                    && labeledEntityType is not (Protos.EntityType.OutputDevice or Protos.EntityType.OutboundChannel))
                {
                    fullConfigurationRequest.AudioChannels.Add(new LabeledAudioChannel
                    {
                        AudioChannel = new AudioChannel
                        {
                            EntityType = labeledEntityType,
                            SessionId = audioModel.SessionId,
                            ChannelIndex = (int)audioModel.ChannelIndex
                        },
                        Label = audioModel.Label
                    });
                }
            }

            // One-shot and looping audio files
            var audioFiles = await context.AudioFile.Where(af => af.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && af.Enabled).ToListAsync();

            // Audio files are copied field by field. Only IntrameshGlobal depends on anything
            // outside the row, namely the instance scope.
            foreach (var audioFile in audioFiles)
            {
                fullConfigurationRequest.AudioFiles.Add(new AudioFile
                {
                    SessionId = audioFile.SessionId,
                    FileLocation = audioFile.FileLocation,
                    Repeat = audioFile.Repeat,
                    AutoPlay = audioFile.AutoPlay,
                    Gain = audioFile.Gain,
                    Duration = audioFile.Duration,
                    StartTime = audioFile.StartTime,
                    ChannelCount = audioFile.ChannelCount,
                    IntrameshGlobal = intrameshScope.Enabled && audioFile.IntrameshGlobal,
                });
            }

            var toneChannels = await context.ToneChannel.Where(tc => tc.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && tc.Enabled).ToListAsync();
            foreach (var toneChannel in toneChannels)
            {
                // Shape is cast directly to the ToneShape enum, so the stored integer must follow
                // the proto enum's numbering. A session id that does not fit uint is narrowed by
                // the cast.
                fullConfigurationRequest.ToneChannels.Add(new ToneChannel
                {
                    SessionId = (uint)toneChannel.SessionId,
                    StreamName = toneChannel.StreamName,
                    Frequency = toneChannel.Frequency,
                    Gain = toneChannel.Gain,
                    SampleRate = toneChannel.SampleRate,
                    Shape = (ToneShape)toneChannel.Shape,
                    IntrameshGlobal = intrameshScope.Enabled && toneChannel.IntrameshGlobal,
                });
            }

            // Stream-routing subscriptions + outgoing streams + mapping rows
            var streamRoutingIncomingStreams = await context.StreamRoutingIncomingStream.Where(s => s.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && s.Enabled).ToListAsync();
            foreach (var sub in streamRoutingIncomingStreams)
            {
                // Uses the same packet-time conversion as the network streams. The custom
                // microsecond value goes into PacketTimeCustomMicroseconds.
                var pt = Utilities.MicrosecondsToPacketTime(sub.PacketTimeMicroseconds, out var customUs);
                // Incoming routed streams store their own channel count, unlike the network
                // streams above, whose count is derived from audio entities. Their source address
                // gets no TCP role and no SRT settings.
                var incoming = new IncomingStream
                {
                    StreamId = sub.StreamId,
                    SourceAddress = new RemoteAddress
                    {
                        IpAddress = sub.SourceIpAddress,
                        Port = sub.SourcePort,
                        DestinationInterfaceAddress = sub.DestinationInterfaceAddress ?? string.Empty,
                        TransportProtocol = Utilities.StringToTransportProtocol(sub.TransportProtocol ?? "Udp")
                    },
                    NumberOfChannels = sub.NumberOfChannels,
                    SampleRate = sub.SampleRate,
                    Codec = Utilities.StringToCodec(sub.Codec),
                    PacketTime = pt,
                    PacketTimeCustomMicroseconds = customUs,
                    StreamName = sub.StreamName
                };
                // Channel labels are stored as a JSON array of strings. A null or empty column
                // adds no labels, and a JSON `null` deserializes to null and also adds none.
                // Malformed JSON throws from JsonSerializer and is not caught in this loop.
                if (!string.IsNullOrEmpty(sub.ChannelLabelsJson))
                {
                    var labels = System.Text.Json.JsonSerializer.Deserialize<List<string>>(sub.ChannelLabelsJson);
                    if (labels != null) incoming.ChannelLabels.AddRange(labels);
                }
                fullConfigurationRequest.StreamRoutingIncomingStreams.Add(incoming);
            }

            // Destination addresses are eager-loaded because each outgoing routed stream can list
            // several of them.
            var localStreamRoutingOutgoingStreams = await context.StreamRoutingOutgoingStream.Include(s => s.DestinationAddresses).Where(s => s.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && s.Enabled).ToListAsync();
            foreach (var outgoing in localStreamRoutingOutgoingStreams)
            {
                var pt = Utilities.MicrosecondsToPacketTime(outgoing.PacketTimeMicroseconds, out var customUs);
                var protoOutgoing = new OutgoingStream
                {
                    StreamId = outgoing.StreamId,
                    NumberOfChannels = outgoing.NumberOfChannels,
                    SampleRate = outgoing.SampleRate,
                    Codec = Utilities.StringToCodec(outgoing.Codec),
                    PacketTime = pt,
                    PacketTimeCustomMicroseconds = customUs,
                    SessionVersion = outgoing.SessionVersion,
                    StreamName = outgoing.StreamName
                };
                if (outgoing.DestinationAddresses is not null)
                {
                    foreach (var dest in outgoing.DestinationAddresses)
                    {
                        // These destination addresses carry only IP, port and interface, with a
                        // null interface turned into an empty string. Transport and SRT settings
                        // are not set on them.
                        protoOutgoing.DestinationAddresses.Add(new RemoteAddress
                        {
                            IpAddress = dest.IpAddress,
                            Port = dest.Port,
                            DestinationInterfaceAddress = dest.DestinationInterfaceAddress ?? string.Empty
                        });
                    }
                }
                // Same JSON label handling as for incoming routed streams.
                if (!string.IsNullOrEmpty(outgoing.ChannelLabelsJson))
                {
                    var labels = System.Text.Json.JsonSerializer.Deserialize<List<string>>(outgoing.ChannelLabelsJson);
                    if (labels != null) protoOutgoing.ChannelLabels.AddRange(labels);
                }
                fullConfigurationRequest.StreamRoutingOutgoingStreams.Add(protoOutgoing);
            }

            // Mapping rows are scoped to Incoming×Outgoing across the instance — only carry the ones
            // whose endpoints both made it into the proto lists above.
            var mappingRows = await context.StreamChannelMapping.Where(m => m.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId).ToListAsync();

            // Both sets contain only ids of enabled routed streams. A mapping row that names a
            // disabled or unknown stream on either side is therefore skipped.
            var localIncomingIds = streamRoutingIncomingStreams.Select(s => s.StreamId).ToHashSet();
            var localOutgoingIds = localStreamRoutingOutgoingStreams.Select(s => s.StreamId).ToHashSet();

            foreach (var row in mappingRows)
            {
                // Example: incoming ids {A} and outgoing ids {B, C}. A row A→C is kept, a row A→D
                // is dropped because D is not an enabled outgoing stream, and a row E→B is dropped
                // because of E.
                if (!localIncomingIds.Contains(row.IncomingStreamId) || !localOutgoingIds.Contains(row.OutgoingStreamId))
                {
                    continue;
                }
                // Channel indices and gain are copied unchanged, with no check against the
                // streams' channel counts.
                fullConfigurationRequest.StreamRoutingMappings.Add(new StreamChannelMapping
                {
                    IncomingStreamId = row.IncomingStreamId,
                    IncomingChannelIndex = row.IncomingChannelIndex,
                    OutgoingStreamId = row.OutgoingStreamId,
                    OutgoingChannelIndex = row.OutgoingChannelIndex,
                    Gain = row.Gain
                });
            }

            // Packet-forwarding rows
            var packetForwardingStreams = await context.PacketForwardingStream.Include(p => p.DestinationAddresses).Where(p => p.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && p.Enabled).ToListAsync();

            foreach (var pf in packetForwardingStreams)
            {
                // Packet time is optional for forwarded streams. With no stored value it stays
                // PacketTime.Unknown with custom microseconds 0, and the converter is not called.
                var pt = PacketTime.Unknown;
                uint customUs = 0;
                if (pf.PacketTimeMicroseconds.HasValue)
                {
                    pt = Utilities.MicrosecondsToPacketTime(pf.PacketTimeMicroseconds.Value, out customUs);
                }
                // A null SampleRate falls back to 0. A negative channel count is clamped to 0
                // before the uint cast. Example: NumberOfChannels -1 becomes 0, and 2 stays 2. PLC
                // and Kind come from extension mappings on the row.
                var protoPf = new PacketForwardingStream
                {
                    SessionId = pf.SessionId,
                    SourceAddress = new RemoteAddress
                    {
                        IpAddress = pf.SourceIpAddress,
                        Port = pf.SourcePort,
                        DestinationInterfaceAddress = pf.DestinationInterfaceAddress ?? string.Empty,
                        TransportProtocol = Utilities.StringToTransportProtocol(pf.TransportProtocol ?? "Udp"),
                        TcpRole = Utilities.StringToTcpRole(pf.TcpRole),
                        MulticastSenderIp = pf.MulticastSenderIp ?? string.Empty,
                        ClockReference = pf.ClockReference
                    },
                    JitterMilliseconds = pf.JitterMilliseconds,
                    StreamName = pf.StreamName,
                    UpdateMediaClockOnSend = pf.UpdateMediaClockOnSend,
                    SampleRate = pf.SampleRate ?? 0,
                    PacketTime = pt,
                    PacketTimeCustomMicroseconds = customUs,
                    ProvisionedAt = pf.ProvisionedAt,
                    PacketLossConcealment = pf.PacketLossConcealmentOf().ToProto(),
                    Kind = pf.Kind.KindToProto(),
                    NumberOfChannels = (uint)Math.Max(0, pf.NumberOfChannels)
                };
                // Runs after the initializer, so SourceAddress exists and its transport protocol
                // is already set when the SRT check reads it.
                ApplySrtSettings(protoPf.SourceAddress, pf.SrtSettingsJson);
                if (pf.DestinationAddresses is not null)
                {
                    foreach (var dest in pf.DestinationAddresses)
                    {
                        // Each destination gets its own transport, TCP role and SRT settings,
                        // independent of the source address.
                        var remoteAddress = new RemoteAddress
                        {
                            IpAddress = dest.IpAddress,
                            Port = dest.Port,
                            DestinationInterfaceAddress = dest.DestinationInterfaceAddress ?? string.Empty,
                            TransportProtocol = Utilities.StringToTransportProtocol(dest.TransportProtocol ?? "Udp"),
                            TcpRole = Utilities.StringToTcpRole(dest.TcpRole)
                        };
                        ApplySrtSettings(remoteAddress, dest.SrtSettingsJson);
                        protoPf.DestinationAddresses.Add(remoteAddress);
                    }
                }
                // IdBytes are stored as a JSON array of unsigned numbers and appended in order. A
                // null or empty column adds nothing.
                if (!string.IsNullOrEmpty(pf.IdBytesJson))
                {
                    var idBytes = System.Text.Json.JsonSerializer.Deserialize<List<uint>>(pf.IdBytesJson);
                    if (idBytes != null) protoPf.IdBytes.AddRange(idBytes);
                }
                fullConfigurationRequest.PacketForwardingStreams.Add(protoPf);
            }

            // Duplex streams: a send half and a receive half under one session id.
            foreach (var duplexStream in duplexStreams)
            {
                // One packet-time conversion and one codec conversion are shared by both halves,
                // so the send and receive sides always agree on these values.
                var pt = Utilities.MicrosecondsToPacketTime(duplexStream.PacketTimeMicroseconds, out var customPacketTimeMicroseconds);
                var protoCodec = Utilities.StringToCodec(duplexStream.Codec);

                // The send half has exactly one destination, and its channel count comes from the
                // duplex row rather than from audio entities.
                var protoSendStream = new OutboundAudioStream
                {
                    Codec = protoCodec,
                    NumberOfChannels = duplexStream.NumberOfChannels,
                    PacketTime = pt,
                    PacketTimeCustomMicroseconds = customPacketTimeMicroseconds,
                    SampleRate = duplexStream.SampleRate,
                    SessionVersion = (int)duplexStream.SessionVersion,
                    SessionId = (uint)duplexStream.SessionId,
                    StreamName = duplexStream.StreamName,
                    ProvisionedAt = duplexStream.ProvisionedAt,
                };
                // The send address uses the Send* columns, with "Udp" as the fallback when no
                // transport is stored.
                var duplexSendAddress = new RemoteAddress
                {
                    IpAddress = duplexStream.SendAddress,
                    Port = duplexStream.SendPort,
                    DestinationInterfaceAddress = duplexStream.SendInterfaceAddress,
                    TransportProtocol = Utilities.StringToTransportProtocol(duplexStream.SendTransportProtocol ?? "Udp"),
                    TcpRole = Utilities.StringToTcpRole(duplexStream.SendTcpRole)
                };
                ApplySrtSettings(duplexSendAddress, duplexStream.SendSrtSettingsJson);
                protoSendStream.DestinationAddresses.Add(duplexSendAddress);

                // The receive address uses the Receive* columns and is the only half that carries
                // a multicast sender and a clock reference.
                var duplexProtoRemoteAddress = new RemoteAddress
                {
                    IpAddress = duplexStream.ReceiveAddress,
                    Port = duplexStream.ReceivePort,
                    DestinationInterfaceAddress = duplexStream.ReceiveInterfaceAddress,
                    MulticastSenderIp = duplexStream.MulticastSenderIp ?? string.Empty,
                    ClockReference = duplexStream.ClockReference,
                    TransportProtocol = Utilities.StringToTransportProtocol(duplexStream.ReceiveTransportProtocol ?? "Udp"),
                    TcpRole = Utilities.StringToTcpRole(duplexStream.ReceiveTcpRole)
                };
                ApplySrtSettings(duplexProtoRemoteAddress, duplexStream.ReceiveSrtSettingsJson);

                var protoReceiveStream = new InboundAudioStream
                {
                    SessionId = (uint)duplexStream.SessionId,
                    Codec = protoCodec,
                    RemoteAddress = duplexProtoRemoteAddress,
                    NumberOfChannels = duplexStream.NumberOfChannels,
                    PacketTime = pt,
                    PacketTimeCustomMicroseconds = customPacketTimeMicroseconds,
                    SampleRate = duplexStream.SampleRate,
                    StreamVersion = duplexStream.SessionVersion,
                    StreamName = duplexStream.StreamName,
                    ProvisionedAt = duplexStream.ProvisionedAt,
                };

                // The wrapper and both halves carry the same session id. That shared id is also
                // why duplex streams counted as mix-matrix destinations earlier.
                fullConfigurationRequest.DuplexStreams.Add(new DuplexStream
                {
                    SessionId = (uint)duplexStream.SessionId,
                    StreamName = duplexStream.StreamName,
                    NumberOfChannels = (uint)duplexStream.NumberOfChannels,
                    ProvisionedAt = duplexStream.ProvisionedAt,
                    Receive = protoReceiveStream,
                    Send = protoSendStream,
                });
            }

            // Automation rules, parsed from their stored rule-definition JSON.
            var automationRules = await context.AutomationRule.Where(a => a.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && a.Enabled).ToListAsync();
            // Each rule is parsed from its stored JSON by AutomationRuleJsonHelper.
            foreach (var automationRule in automationRules)
            {
                // A row whose parse throws is dropped without a log entry, and the other rules are
                // still added.
                try
                {
                    fullConfigurationRequest.AutomationRules.Add(AutomationRuleJsonHelper.ParseRule(automationRule.RuleDefinitionJson));
                }
                catch
                {
                    // one malformed row shouldn't sink the whole snapshot
                }
            }

            // HTTP automation auth profiles, parsed from their stored profile-definition JSON.
            var httpAuthProfiles = await context.HttpAuthProfile.Where(p => p.InstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && p.Enabled).ToListAsync();
            foreach (var profile in httpAuthProfiles)
            {
                // Same handling as automation rules: a profile that fails to parse is dropped
                // without logging, and the rest are kept.
                try
                {
                    fullConfigurationRequest.HttpAuthProfiles.Add(HttpAuthProfileJsonHelper.ParseProfile(profile.ProfileDefinitionJson));
                }
                catch
                {
                    // one malformed row shouldn't sink the whole snapshot
                }
            }

            // SIP accounts — credentials + answer policy.
            var sipAccounts = await context.SipAccount.Where(s => s.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && s.Enabled).ToListAsync();
            foreach (var sip in sipAccounts)
            {
                // An account needs a username, a password and a domain. If any of them is missing
                // it is logged and skipped, and the log line never includes the password.
                if (string.IsNullOrEmpty(sip.Username) || string.IsNullOrEmpty(sip.Password) || string.IsNullOrEmpty(sip.Domain))
                {
                    Log.Warning("Skipping SIP account {Username}@{Domain} (session {SessionId}): username, password, and domain are all required.", sip.Username, sip.Domain, sip.SessionId);
                    continue;
                }
                var protoAccount = new SipAccount
                {
                    SessionId = sip.SessionId,
                    Username = sip.Username,
                    Password = sip.Password,
                    DisplayName = sip.DisplayName,
                    Domain = sip.Domain,
                    Port = sip.Port,
                    TransportProtocol = Utilities.StringToTransportProtocol(sip.TransportProtocol ?? "Udp"),
                    OutboundProxy = sip.OutboundProxy,
                    AutoAnswer = sip.AutoAnswer,
                    StrictAllowList = sip.StrictAllowList,
                    SkipRegistration = sip.SkipRegistration,
                };
                // AllowList entries are copied only when the list is present. StrictAllowList is
                // sent as its own flag whether or not entries exist.
                if (sip.AllowList is not null)
                {
                    protoAccount.AllowList.AddRange(sip.AllowList);
                }
                fullConfigurationRequest.SipAccounts.Add(protoAccount);
            }

            // Audio recordings + their source-channel associations. Each recording's channel count
            // is looked up separately.
            var audioRecordings = await context.AudioRecording
                .Include(r => r.SourceChannelAssociations)
                .ThenInclude(a => a.SourceAudioEntity)
                .Where(r => r.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && r.Enabled)
                .ToListAsync();

            // Every enabled recording gets a proto, including recordings with no source
            // associations.
            foreach (var recording in audioRecordings)
            {
                // The channel count comes from a separate query for each recording, keyed by the
                // instance id and the recording id.
                var channelCount = await AudioRecordingChannelCounter.GetChannelCountAsync(context, quameniaInstanceAudioNetworkConfigurationModelId, recording.RecordingId);

                // The base conversion receives the looked-up channel count. Packet-loss
                // concealment is then assigned from the recording's own PLC columns.
                var protoRecording = recording.ToProto(channelCount);
                protoRecording.PacketLossConcealment = ConcealmentMapping.Proto(recording.PlcEnabled, recording.PlcFadeAfterLostPackets, recording.PlcRestoreAfterPackets, recording.PlcFadeMilliseconds, recording.PlcLtcEnabled, recording.PlcLtcChannel);
                fullConfigurationRequest.AudioRecordings.Add(protoRecording);
            }

            // One add request per recording that has source channels.
            foreach (var recording in audioRecordings)
            {
                // The second pass over the same recordings runs after all recording protos have
                // been added. Recordings without source associations get no add request.
                if (recording.SourceChannelAssociations is null || recording.SourceChannelAssociations.Count == 0)
                {
                    continue;
                }

                // UserData is fixed at 0 for these requests. One request collects all surviving
                // channels of a recording.
                var addChannels = new AddInboundChannelsToAudioRecordingRequest { UserData = 0, RecordingId = recording.RecordingId };

                foreach (var channelAssociation in recording.SourceChannelAssociations)
                {
                    // An association whose source entity is absent or disabled is skipped without
                    // a log entry.
                    if (channelAssociation.SourceAudioEntity is null || disabledItems.Owns(channelAssociation.SourceAudioEntity))
                    {
                        continue;
                    }

                    var sourceEntity = channelAssociation.SourceAudioEntity;

                    // An unmappable source type is logged and skipped, and the recording's other
                    // channels are kept.
                    if (!Utilities.TryEntityTypeToProtoEntityType(sourceEntity.EntityType, out var protoEntityType))
                    {
                        Log.Warning("Skipping recording source association: audio entity {Label} (id {Id}) has entity type {EntityType}, which has no audio engine equivalent.", sourceEntity.Label, sourceEntity.Id, sourceEntity.EntityType);
                        continue;
                    }

                    addChannels.ChannelAssociations.Add(new AudioRecordingChannelAssociation
                    {
                        SourceChannel = new AudioChannel
                        {
                            EntityType = protoEntityType,
                            SessionId = sourceEntity.SessionId,
                            ChannelIndex = (int)sourceEntity.ChannelIndex,
                        },
                        RecordingChannelIndex = channelAssociation.RecordingChannelIndex,
                        Gain = channelAssociation.Gain,
                    });
                }

                // If every association was filtered out, no add request is emitted for the
                // recording. The recording proto itself stays in the request.
                if (addChannels.ChannelAssociations.Count > 0)
                {
                    fullConfigurationRequest.AddInboundChannelsToAudioRecordings.Add(addChannels);
                }
            }

            // One session per transcriber, ordered by session id.
            var transcribers = await context.Transcriber.Include(t => t.Keywords).Include(t => t.SourceAudioEntity).Where(t => t.QuameniaInstanceAudioNetworkConfigurationModelId == quameniaInstanceAudioNetworkConfigurationModelId && t.Enabled).OrderBy(t => t.SessionId).ToListAsync();

            foreach (var transcriber in transcribers)
            {
                // A transcriber without a source entity, or with a disabled one, is skipped
                // without a log entry.
                var sourceEntity = transcriber.SourceAudioEntity;
                if (sourceEntity is null || disabledItems.Owns(sourceEntity))
                {
                    continue;
                }

                // The source entity's type must map to a proto type, otherwise the transcriber is
                // logged and skipped.
                if (!Utilities.TryEntityTypeToProtoEntityType(sourceEntity.EntityType, out var sourceEntityType))
                {
                    Log.Warning("Skipping transcriber {Name}: audio entity {Label} (id {Id}) has entity type {EntityType}, which has no audio engine equivalent.", transcriber.Name, sourceEntity.Label, sourceEntity.Id, sourceEntity.EntityType);
                    continue;
                }

                // Problem returns a description when the row cannot be sent. Such a transcriber is
                // logged with that text and skipped, so ToProto only ever receives rows that
                // passed this check.
                var problem = TranscriberMapping.Problem(transcriber);
                if (problem is not null)
                {
                    Log.Warning("Skipping transcriber {Name}: {Problem}", transcriber.Name, problem);
                    continue;
                }

                // The source channel is built here and passed to TranscriberMapping.ToProto along
                // with the row.
                fullConfigurationRequest.Transcribers.Add(TranscriberMapping.ToProto(transcriber, new AudioChannel
                {
                    EntityType = sourceEntityType,
                    SessionId = sourceEntity.SessionId,
                    ChannelIndex = (int)sourceEntity.ChannelIndex,
                }));
            }


            // The request is returned without being sent. Sending it or storing it is left to the
            // caller.
            return fullConfigurationRequest;
        }

        /// <summary>
        /// Copies the optional SRT settings block onto an SRT transport (see <see cref="SrtSettingsJsonHelper"/>).
        /// When no settings are parsed, the address is left without SRT settings rather than defaulted.
        /// </summary>
        static void ApplySrtSettings(RemoteAddress address, string? srtSettingsJson)
        {
            // Addresses that do not use SRT are left untouched. This is why every caller sets
            // TransportProtocol before calling here.
            if (address.TransportProtocol != TransportProtocol.Srt)
            {
                return;
            }
            // Parse is reached only for SRT addresses, so SRT JSON stored on a UDP or TCP row is
            // ignored.
            var settings = SrtSettingsJsonHelper.Parse(srtSettingsJson);
            if (settings is not null)
            {
                address.SrtSettings = settings;
            }
        }
    }
}
