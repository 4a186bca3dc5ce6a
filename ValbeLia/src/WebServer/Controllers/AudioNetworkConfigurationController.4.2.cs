/*
 * Duplicates a stored audio network configuration under a new name and license profile, including
 * everything attached to each of its Ather instance links. The whole copy runs inside an EF Core
 * execution strategy and one database transaction. A transient failure reruns it from a cleared
 * change tracker, and any other failure leaves no partial copy. For each source junction row it
 * creates a matching junction, then copies child tables in order, saving early wherever a
 * generated id is needed. Old-to-new id dictionaries let later tables re-point their references at
 * the copies.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Services;
using System.Text.Json;
using static ValbeLia.Controllers.PanelController;
using static ValbeLia.Controllers.RecordingController;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        /// <summary>
        /// Creates the copy and returns it with its database-generated Id set. sourceConfig.Id must
        /// hold a value, because Id.Value throws on an empty nullable before any row is written.
        /// Only Name, IntrameshEnabled and the license profile are set from the arguments or the
        /// source object. Every child row is found by querying the database with the source
        /// junction ids, so sourceConfig does not need its collections loaded.
        /// </summary>
        public async Task<AudioNetworkConfigurationModel?> CopySettingsForAtherInstance(AppDbContext context, AudioNetworkConfigurationModel sourceConfig, string name, int profileId)
        {
            // Use ExecutionStrategy to handle transient failures
            var strategy = context.Database.CreateExecutionStrategy();
            // Counts runs of the delegate and is captured by the lambda, so it keeps its value
            // across retries. The first run sees 0 and skips the clear; each later run sees 1 or
            // more.
            var attempt = 0;

            var newConfig = await strategy.ExecuteAsync(async () =>
            {
                // A retry drops whatever the failed run left in the change tracker.
                if (attempt++ > 0)
                {
                    // Without the clear, entities added by the failed run would still be marked
                    // Added. They would then be inserted again, beside the fresh copies, at the
                    // next SaveChangesAsync.
                    context.ChangeTracker.Clear();
                }

                // All saves of one run share a transaction, so a failed run leaves no rows behind.
                await using var transaction = await context.Database.BeginTransactionAsync();

                // Id of the source configuration. It is used below to find the source junctions
                // and is passed to the cluster copies at the end.
                var id = sourceConfig.Id.Value;

                // Create a fresh copy of the configuration with NULL Id so EF's save will generate the DB identity
                var newConfigLocal = new AudioNetworkConfigurationModel
                {
                    Id = null,
                    Name = name,
                    IntrameshEnabled = sourceConfig.IntrameshEnabled,
                    LicenseProfileModelId = profileId,
                };

                context.AudioNetworkConfiguration.Add(newConfigLocal);
                // This save makes the database assign the new configuration's Id. The junction
                // rows created next need that Id as their foreign key, so it must exist before the
                // loop.
                await context.SaveChangesAsync();
                var configurationModelId = newConfigLocal.Id.Value;

                // Each junction links the source configuration to one Ather instance. The loop
                // makes one new junction per source junction, for the same instance, so the copy
                // is attached to the same instances. With no junctions, only the bare
                // configuration and the cluster copies are made.
                foreach (var junction in await context.AtherInstanceAudioNetworkConfiguration.Where(j => j.AudioNetworkConfigurationModelId == id).ToListAsync())
                {
                    var newJunction = new AtherInstanceAudioNetworkConfigurationModel
                    {
                        Id = null,
                        AudioNetworkConfigurationModelId = configurationModelId,
                        AtherInstanceModelId = junction.AtherInstanceModelId
                    };

                    context.AtherInstanceAudioNetworkConfiguration.Add(newJunction);
                    // Saved at once so newJunction gets its Id. Every child row copied in this
                    // iteration is attached to that id in place of oldJunctionId.
                    await context.SaveChangesAsync();

                    var configurationAtherInstanceId = newJunction.Id.Value;
                    var oldJunctionId = junction.Id.Value;

                    // Each dictionary maps a row id under the source junction to the id of its
                    // copy. All are rebuilt per junction, so mappings never cross between
                    // instances. entityIdMap is read by recording associations, transcribers,
                    // party-line associations, panel-key channels and stream channel associations;
                    // audioRecordingMap is read by recording associations.
                    var entityIdMap = new Dictionary<long, long>();
                    var audioRecordingMap = new Dictionary<long, long>();
                    var panelConfigMap = new Dictionary<long, long>();
                    var panelKeyMap = new Dictionary<long, long>();
                    var inboundStreamMap = new Dictionary<long, long>();
                    var outboundStreamMap = new Dictionary<long, long>();
                    var incomingStreamMap = new Dictionary<long, long>();
                    var outgoingStreamMap = new Dictionary<long, long>();
                    var packetForwardingStreamMap = new Dictionary<long, long>();
                    var partyLineMap = new Dictionary<long, long>();

                    // Audio entities are copied first because several later tables point at them,
                    // and those tables need entityIdMap already filled.
                    var sourceEntities = await context.AudioEntity.Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var entity in sourceEntities)
                    {
                        var newEntity = new AudioEntityModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            Label = entity.Label,
                            EntityType = entity.EntityType,
                            SessionId = entity.SessionId,
                            ChannelIndex = entity.ChannelIndex,
                            AudioDirection = entity.AudioDirection
                        };
                        context.AudioEntity.Add(newEntity);
                        // Saved one by one so newEntity.Id is set when the map entry is written.
                        // For example, source entities 12 and 15 copied as 40 and 41 give
                        // entityIdMap {12: 40, 15: 41}.
                        await context.SaveChangesAsync();
                        if (entity.Id.HasValue)
                        {
                            entityIdMap[entity.Id.Value] = newEntity.Id!.Value;
                        }
                    }

                    // SIP accounts, tone channels, recordings and audio files are only added here.
                    // All of them are written together by the single save after the audio files.
                    var sipAccounts = await context.SipAccount.Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var sipAccount in sipAccounts)
                    {
                        context.SipAccount.Add(new SipAccountModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            DisplayName = sipAccount.DisplayName,
                            Domain = sipAccount.Domain,
                            Username = sipAccount.Username,
                            Password = sipAccount.Password ?? string.Empty,
                            OutboundProxy = sipAccount.OutboundProxy ?? string.Empty,
                            Port = sipAccount.Port,
                            TransportProtocol = sipAccount.TransportProtocol,
                            SessionId = sipAccount.SessionId,
                            AutoAnswer = sipAccount.AutoAnswer,
                            AllowList = sipAccount.AllowList != null ? sipAccount.AllowList.ToList() : new List<string>(),
                            StrictAllowList = sipAccount.StrictAllowList
                        });
                    }

                    var toneChannels = await context.ToneChannel.Where(t => t.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var tone in toneChannels)
                    {
                        context.ToneChannel.Add(new ToneChannelModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            StreamName = tone.StreamName,
                            SessionId = tone.SessionId,
                            Frequency = tone.Frequency,
                            Gain = tone.Gain,
                            SampleRate = tone.SampleRate,
                            Shape = tone.Shape
                        });
                    }

                    var oldRecordings = await context.AudioRecording.Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    // newRecordings is filled in the same order as oldRecordings. After the shared
                    // save, index i therefore pairs each source recording with its copy.
                    var newRecordings = new List<AudioRecordingModel>();
                    foreach (var rec in oldRecordings)
                    {
                        var newRec = new AudioRecordingModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            RecordingId = rec.RecordingId,
                            FilePath = rec.FilePath,
                            NumberOfChannels = rec.NumberOfChannels,
                            SampleRate = rec.SampleRate,
                            Format = rec.Format,
                            RecordingName = rec.RecordingName,
                            AutoStart = rec.AutoStart,
                            MaxDurationSeconds = rec.MaxDurationSeconds,
                            MaxFileSizeBytes = rec.MaxFileSizeBytes,
                            SplitFiles = rec.SplitFiles,
                            SplitDurationSeconds = rec.SplitDurationSeconds,
                            StartImmediately = rec.StartImmediately,
                            WriteTimeReference = rec.WriteTimeReference
                        };
                        context.AudioRecording.Add(newRec);
                        newRecordings.Add(newRec);
                    }

                    var audioFiles = await context.AudioFile.Where(f => f.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var file in audioFiles)
                    {
                        context.AudioFile.Add(new AudioFileModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            StreamName = file.StreamName,
                            SessionId = file.SessionId,
                            FileLocation = file.FileLocation,
                            Repeat = file.Repeat,
                            AutoPlay = file.AutoPlay,
                            Gain = file.Gain,
                            Duration = file.Duration,
                            StartTime = file.StartTime,
                            ChannelCount = file.ChannelCount,
                        });
                    }

                    // One save writes every SIP account, tone channel, recording and audio file
                    // added above, and gives the new recordings their Ids.
                    await context.SaveChangesAsync();

                    // Builds audioRecordingMap from the index pairing. For example, source
                    // recordings 7 and 9 whose copies got 31 and 32 give {7: 31, 9: 32}. Pairs
                    // where either side lacks an Id are skipped.
                    for (int i = 0; i < oldRecordings.Count; i++)
                    {
                        if (oldRecordings[i].Id.HasValue && newRecordings[i].Id.HasValue)
                        {
                            audioRecordingMap[oldRecordings[i].Id!.Value] = newRecordings[i].Id!.Value;
                        }
                    }

                    var oldRecordingIds = oldRecordings.Where(r => r.Id.HasValue).Select(r => r.Id!.Value).ToList();
                    // Channel associations hang off recordings, so they are found by the old
                    // recording ids rather than by junction. With no recordings the id list is
                    // empty and the Contains filter matches nothing.
                    var recordingChannelAssociations = await context.AudioRecordingSourceChannelAssociation
                        .Where(a => oldRecordingIds.Contains(a.AudioRecordingModelId))
                        .ToListAsync();

                    foreach (var assoc in recordingChannelAssociations)
                    {
                        // An association is copied only when both its recording and its source
                        // entity have copies. One whose entity is not in entityIdMap is left out.
                        if (audioRecordingMap.TryGetValue(assoc.AudioRecordingModelId, out var newRecId) && entityIdMap.TryGetValue(assoc.SourceAudioEntityModelId, out var newEntityId))
                        {
                            context.AudioRecordingSourceChannelAssociation.Add(new AudioRecordingSourceChannelAssociationModel
                            {
                                Id = null,
                                AudioRecordingModelId = newRecId,
                                SourceAudioEntityModelId = newEntityId,
                                RecordingChannelIndex = assoc.RecordingChannelIndex,
                                Gain = assoc.Gain,
                            });
                        }
                    }
                    await context.SaveChangesAsync();

                    // Keywords are loaded with each transcriber, so they are in memory when the
                    // source object is passed to TranscriberMapping.CopySettings.
                    var transcribers = await context.Transcriber.Include(tr => tr.Keywords).Where(tr => tr.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var tr in transcribers)
                    {
                        var trCopy = new TranscriberModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            SessionId = tr.SessionId,
                            Name = tr.Name,
                        };

                        // Settings beyond the initializer come from
                        // TranscriberMapping.CopySettings. SourceAudioEntityModelId is assigned
                        // after that call, so the remapped value is the one that stays.
                        TranscriberMapping.CopySettings(tr, trCopy);
                        // The source entity is remapped through entityIdMap. A null source, or one
                        // with no copy, leaves the copy with null rather than the old instance's
                        // entity id.
                        trCopy.SourceAudioEntityModelId = tr.SourceAudioEntityModelId.HasValue && entityIdMap.TryGetValue(tr.SourceAudioEntityModelId.Value, out var newEntityId) ? newEntityId : null;
                        context.Transcriber.Add(trCopy);
                    }
                    await context.SaveChangesAsync();

                    // Input and output device audio is copied by the class's helpers. Both receive
                    // the old and new junction ids and the same context.
                    await CopyInputDeviceAudioStreams(context, oldJunctionId, configurationAtherInstanceId);
                    await CopyOutputDeviceAudio(context, oldJunctionId, configurationAtherInstanceId);

                    // Inbound streams are copied before outbound ones because an outbound stream
                    // can refer to an inbound one, and inboundStreamMap must be filled for that
                    // lookup.
                    var inboundStreams = await context.InboundStream.Include(s => s.ChannelConfiguration).Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var stream in inboundStreams)
                    {
                        var newInbound = new InboundStreamModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            RemoteAddress = stream.RemoteAddress,
                            RemoteAddressPort = stream.RemoteAddressPort,
                            DestinationInterfaceAddress = stream.DestinationInterfaceAddress ?? string.Empty,
                            MulticastSenderIp = stream.MulticastSenderIp,
                            ClockReference = stream.ClockReference,
                            TransportProtocol = stream.TransportProtocol,
                            TcpRole = stream.TcpRole,
                            SrtSettingsJson = stream.SrtSettingsJson,
                            SampleRate = stream.SampleRate,
                            PacketTimeMicroseconds = stream.PacketTimeMicroseconds,
                            Codec = stream.Codec,
                            StreamName = stream.StreamName,
                            SessionId = stream.SessionId,
                            SessionVersion = stream.SessionVersion,
                            ProvisionedAt = stream.ProvisionedAt,
                        };
                        context.InboundStream.Add(newInbound);
                        // Saved per stream so newInbound.Id exists for the map entry and for the
                        // channel label rows below.
                        await context.SaveChangesAsync();
                        if (stream.Id.HasValue)
                        {
                            inboundStreamMap[stream.Id.Value] = newInbound.Id!.Value;
                        }

                        if (stream.ChannelConfiguration != null)
                        {
                            // Each channel configuration row carries over only its Label. The new
                            // rows point at the copied stream and are saved once per stream.
                            foreach (var label in stream.ChannelConfiguration)
                            {
                                context.Set<InboundChannelConfigurationModel>().Add(new InboundChannelConfigurationModel
                                {
                                    Id = null,
                                    InboundStreamModelId = newInbound.Id!.Value,
                                    Label = label.Label
                                });
                            }
                            await context.SaveChangesAsync();
                        }
                    }

                    var outboundStreams = await context.OutboundStream.Include(s => s.DestinationAddresses).Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var stream in outboundStreams)
                    {
                        // Reads the source stream's InboundStreamModelId by name through the
                        // change tracker; the value is the old inbound stream id. It is then
                        // looked up in inboundStreamMap. For example, source inbound 4 copied as
                        // 22 gives mappedInboundId 22, while a null or unmapped id leaves it null.
                        var newInboundId = context.Entry(stream).Property<long?>("InboundStreamModelId").CurrentValue;
                        long? mappedInboundId = null;
                        if (newInboundId.HasValue && inboundStreamMap.TryGetValue(newInboundId.Value, out var newInboundIdValue))
                        {
                            mappedInboundId = newInboundIdValue;
                        }

                        var newOutbound = new OutboundStreamModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            SampleRate = stream.SampleRate,
                            PacketTimeMicroseconds = stream.PacketTimeMicroseconds,
                            Codec = stream.Codec,
                            StreamName = stream.StreamName,
                            SessionId = stream.SessionId,
                            SessionVersion = stream.SessionVersion,
                            ProvisionedAt = stream.ProvisionedAt,
                        };
                        context.OutboundStream.Add(newOutbound);
                        if (mappedInboundId.HasValue)
                        {
                            // The foreign key is written through the entry after Add, once the new
                            // outbound stream is tracked. When no mapping exists the property
                            // keeps its default.
                            context.Entry(newOutbound).Property("InboundStreamModelId").CurrentValue = mappedInboundId.Value;
                        }
                        await context.SaveChangesAsync();
                        if (stream.Id.HasValue)
                        {
                            outboundStreamMap[stream.Id.Value] = newOutbound.Id!.Value;
                        }

                        // Destination addresses are copied field by field onto the new stream's id
                        // and saved once per stream.
                        if (stream.DestinationAddresses != null)
                        {
                            foreach (var dest in stream.DestinationAddresses)
                            {
                                context.OutboundStreamDestinationAddress.Add(new OutboundStreamDestinationAddressModel
                                {
                                    Id = null,
                                    OutboundStreamModelId = newOutbound.Id!.Value,
                                    IpAddress = dest.IpAddress,
                                    Port = dest.Port,
                                    InterfaceAddress = dest.InterfaceAddress,
                                    TransportProtocol = dest.TransportProtocol,
                                    TcpRole = dest.TcpRole,
                                    SrtSettingsJson = dest.SrtSettingsJson
                                });
                            }
                            await context.SaveChangesAsync();
                        }
                    }

                    // Incoming routing streams keep their StreamId values; only the row id and
                    // junction link are new. Each is saved alone so incomingStreamMap can record
                    // the new id.
                    var routingIncomingStreams = await context.StreamRoutingIncomingStream.Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var stream in routingIncomingStreams)
                    {
                        var newIncoming = new StreamRoutingIncomingStreamModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            StreamId = stream.StreamId,
                            SourceIpAddress = stream.SourceIpAddress,
                            SourcePort = stream.SourcePort,
                            DestinationInterfaceAddress = stream.DestinationInterfaceAddress,
                            TransportProtocol = stream.TransportProtocol,
                            NumberOfChannels = stream.NumberOfChannels,
                            SampleRate = stream.SampleRate,
                            Codec = stream.Codec,
                            PacketTimeMicroseconds = stream.PacketTimeMicroseconds,
                            StreamName = stream.StreamName,
                            ChannelLabelsJson = stream.ChannelLabelsJson
                        };
                        context.StreamRoutingIncomingStream.Add(newIncoming);
                        await context.SaveChangesAsync();
                        if (stream.Id.HasValue)
                        {
                            incomingStreamMap[stream.Id.Value] = newIncoming.Id!.Value;
                        }
                    }

                    // Outgoing routing streams are loaded with their destination addresses. Those
                    // addresses are copied under each new stream right after that stream's save.
                    var routingOutgoingStreams = await context.StreamRoutingOutgoingStream.Include(s => s.DestinationAddresses).Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var stream in routingOutgoingStreams)
                    {
                        var newOutgoing = new StreamRoutingOutgoingStreamModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            StreamId = stream.StreamId,
                            NumberOfChannels = stream.NumberOfChannels,
                            SampleRate = stream.SampleRate,
                            Codec = stream.Codec,
                            PacketTimeMicroseconds = stream.PacketTimeMicroseconds,
                            SessionVersion = stream.SessionVersion,
                            StreamName = stream.StreamName,
                            ChannelLabelsJson = stream.ChannelLabelsJson,
                        };
                        context.StreamRoutingOutgoingStream.Add(newOutgoing);
                        await context.SaveChangesAsync();
                        if (stream.Id.HasValue)
                        {
                            outgoingStreamMap[stream.Id.Value] = newOutgoing.Id!.Value;
                        }

                        if (stream.DestinationAddresses != null)
                        {
                            foreach (var dest in stream.DestinationAddresses)
                            {
                                context.StreamRoutingDestinationAddress.Add(new StreamRoutingDestinationAddressModel
                                {
                                    Id = null,
                                    StreamRoutingOutgoingStreamModelId = newOutgoing.Id!.Value,
                                    IpAddress = dest.IpAddress,
                                    Port = dest.Port,
                                    DestinationInterfaceAddress = dest.DestinationInterfaceAddress
                                });
                            }
                            await context.SaveChangesAsync();
                        }
                    }

                    // Channel mappings are copied field for field, with only the row id and
                    // junction link replaced, and are written by one save.
                    var streamMappings = await context.StreamChannelMapping.Where(m => m.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var mapping in streamMappings)
                    {
                        context.StreamChannelMapping.Add(new StreamChannelMappingModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            IncomingStreamId = mapping.IncomingStreamId,
                            IncomingChannelIndex = mapping.IncomingChannelIndex,
                            OutgoingStreamId = mapping.OutgoingStreamId,
                            OutgoingChannelIndex = mapping.OutgoingChannelIndex,
                            Gain = mapping.Gain,
                        });
                    }

                    await context.SaveChangesAsync();

                    // AsNoTracking returns detached instances, so the same objects can be
                    // reinserted. Clearing Id and re-pointing the junction makes Add treat each
                    // one as a new row, and every other column keeps its loaded value.
                    var duplexStreams = await context.DuplexStream.AsNoTracking().Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var stream in duplexStreams)
                    {
                        stream.Id = null;
                        stream.AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId;
                        context.DuplexStream.Add(stream);
                    }
                    await context.SaveChangesAsync();

                    // Packet forwarding streams are loaded with their destination addresses. Each
                    // stream is saved alone so packetForwardingStreamMap and its address rows can
                    // use the new Id.
                    var packetForwardingStreams = await context.PacketForwardingStream.Include(p => p.DestinationAddresses).Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var stream in packetForwardingStreams)
                    {
                        var newForwarding = new PacketForwardingStreamModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            StreamName = stream.StreamName,
                            SourceIpAddress = stream.SourceIpAddress,
                            SourcePort = stream.SourcePort,
                            DestinationInterfaceAddress = stream.DestinationInterfaceAddress,
                            TransportProtocol = stream.TransportProtocol,
                            TcpRole = stream.TcpRole,
                            SrtSettingsJson = stream.SrtSettingsJson,
                            MulticastSenderIp = stream.MulticastSenderIp,
                            ClockReference = stream.ClockReference,
                            JitterMilliseconds = stream.JitterMilliseconds,
                            IdBytesJson = stream.IdBytesJson,
                            UpdateMediaClockOnSend = stream.UpdateMediaClockOnSend,
                            SampleRate = stream.SampleRate,
                            PacketTimeMicroseconds = stream.PacketTimeMicroseconds,
                            SessionId = stream.SessionId,
                            ProvisionedAt = stream.ProvisionedAt,
                            Enabled = stream.Enabled,
                            Kind = stream.Kind,
                            NumberOfChannels = stream.NumberOfChannels,
                            PlcEnabled = stream.PlcEnabled,
                            PlcCodec = stream.PlcCodec,
                            PlcNumberOfChannels = stream.PlcNumberOfChannels,
                            PlcFadeAfterLostPackets = stream.PlcFadeAfterLostPackets,
                            PlcRestoreAfterPackets = stream.PlcRestoreAfterPackets,
                            PlcFadeMilliseconds = stream.PlcFadeMilliseconds,
                            PlcLtcEnabled = stream.PlcLtcEnabled,
                            PlcLtcChannel = stream.PlcLtcChannel,
                        };
                        context.PacketForwardingStream.Add(newForwarding);
                        await context.SaveChangesAsync();
                        if (stream.Id.HasValue)
                        {
                            packetForwardingStreamMap[stream.Id.Value] = newForwarding.Id!.Value;
                        }

                        if (stream.DestinationAddresses != null)
                        {
                            foreach (var dest in stream.DestinationAddresses)
                            {
                                context.PacketForwardingDestinationAddress.Add(new PacketForwardingDestinationAddressModel
                                {
                                    Id = null,
                                    PacketForwardingStreamModelId = newForwarding.Id!.Value,
                                    IpAddress = dest.IpAddress,
                                    Port = dest.Port,
                                    DestinationInterfaceAddress = dest.DestinationInterfaceAddress,
                                    TransportProtocol = dest.TransportProtocol,
                                    TcpRole = dest.TcpRole,
                                    SrtSettingsJson = dest.SrtSettingsJson
                                });
                            }
                            await context.SaveChangesAsync();
                        }
                    }

                    // Party lines are saved one at a time because their channel associations,
                    // queried below by the old party line id, must point at newPl's generated Id.
                    var partyLines = await context.PartyLine.Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var pl in partyLines)
                    {
                        var newPl = new PartyLineModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            Label = pl.Label,
                            Page = pl.Page
                        };
                        // Further fields of the new party line come from
                        // PartyLineTranscriptionMapping.Copy.
                        PartyLineTranscriptionMapping.Copy(pl, newPl);
                        context.PartyLine.Add(newPl);
                        await context.SaveChangesAsync();
                        if (pl.Id.HasValue)
                        {
                            partyLineMap[pl.Id.Value] = newPl.Id!.Value;
                        }

                        var channelAssociations = await context.PartyLineChannelAssociation.Where(ca => ca.PartyLineModelId == pl.Id!.Value).ToListAsync();
                        foreach (var assoc in channelAssociations)
                        {
                            // Talk and listen entities are each remapped through entityIdMap. A
                            // null or unmapped side becomes null, and the association is still
                            // copied with its ListenDbLevel.
                            var newTalk = assoc.TalkAudioEntityModelId.HasValue && entityIdMap.TryGetValue(assoc.TalkAudioEntityModelId.Value, out var newTalkId) ? (long?)newTalkId : null;
                            var newListen = assoc.ListenAudioEntityModelId.HasValue && entityIdMap.TryGetValue(assoc.ListenAudioEntityModelId.Value, out var newListenId) ? (long?)newListenId : null;
                            context.PartyLineChannelAssociation.Add(new PartyLineChannelAssociationModel
                            {
                                Id = null,
                                PartyLineModelId = newPl.Id!.Value,
                                TalkAudioEntityModelId = newTalk,
                                ListenAudioEntityModelId = newListen,
                                ListenDbLevel = assoc.ListenDbLevel
                            });
                        }
                        // Saved only when at least one association was added for this party line.
                        if (channelAssociations.Count > 0)
                        {
                            await context.SaveChangesAsync();
                        }
                    }

                    var automationRules = await context.AutomationRule.Where(a => a.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var rule in automationRules)
                    {
                        // The rule JSON starts as the source text. If WithResetRuleId throws, the
                        // empty catch keeps that text, so the rule is still copied unchanged.
                        var newRuleJson = rule.RuleDefinitionJson;
                        try
                        {
                            newRuleJson = AutomationRuleJsonHelper.WithResetRuleId(rule.RuleDefinitionJson);
                        }
                        catch
                        {
                        }

                        context.AutomationRule.Add(new AutomationRuleModel
                        {
                            Id = null,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            RuleDefinitionJson = newRuleJson
                        });
                    }
                    // Automation rules have no dependants here, so one save writes them all, and
                    // only when there is at least one.
                    if (automationRules.Count > 0)
                    {
                        await context.SaveChangesAsync();
                    }

                    var panelConfigs = await context.PanelConfiguration.Include(pc => pc.KeyConfigurations).ThenInclude(k => k.Channels).Where(pc => pc.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                    foreach (var panelConfig in panelConfigs)
                    {
                        // The Id is set to its type's default and the database assigns the real
                        // value on save. The same default is used below to test whether a source
                        // id is present.
                        var newPanelConfig = new PanelConfigurationModel
                        {
                            Id = default!,
                            AtherInstanceAudioNetworkConfigurationModelId = configurationAtherInstanceId,
                            PanelName = panelConfig.PanelName,
                            TalkCodec = panelConfig.TalkCodec,
                            TalkSampleRate = panelConfig.TalkSampleRate,
                            TalkPacketTimeMicroseconds = panelConfig.TalkPacketTimeMicroseconds,
                            ListenCodec = panelConfig.ListenCodec,
                            ListenSampleRate = panelConfig.ListenSampleRate,
                            ListenPacketTimeMicroseconds = panelConfig.ListenPacketTimeMicroseconds,
                            TalkPort = panelConfig.TalkPort,
                            ListenPort = panelConfig.ListenPort,
                            NumberOfKeys = panelConfig.NumberOfKeys
                        };
                        context.PanelConfiguration.Add(newPanelConfig);
                        // Saved alone so newPanelConfigId is known before the keys are created
                        // under it.
                        await context.SaveChangesAsync();
                        var newPanelConfigId = newPanelConfig.Id;
                        if (panelConfig.Id != default!)
                        {
                            panelConfigMap[panelConfig.Id] = newPanelConfigId;
                        }

                        if (panelConfig.KeyConfigurations != null)
                        {
                            foreach (var key in panelConfig.KeyConfigurations)
                            {
                                var newKey = new PanelKeyModel
                                {
                                    Id = null,
                                    PanelConfigurationModelId = newPanelConfigId,
                                    KeyPosition = key.KeyPosition,
                                    Activation = key.Activation,
                                    Label = key.Label
                                };
                                context.PanelKey.Add(newKey);
                                // Each key is saved alone so its Id exists before its channel rows
                                // are added.
                                await context.SaveChangesAsync();
                                if (key.Id.HasValue)
                                {
                                    panelKeyMap[key.Id.Value] = newKey.Id!.Value;
                                }

                                if (key.Channels != null)
                                {
                                    foreach (var channel in key.Channels)
                                    {
                                        // Each channel's entity is looked up in entityIdMap. When
                                        // it has no copy, the source entity id is kept as it
                                        // stands.
                                        var newEntityId = entityIdMap.TryGetValue(channel.AudioEntityModelId, out var mappedEntityId) ? mappedEntityId : channel.AudioEntityModelId;
                                        context.PanelKeyAudioEntity.Add(new PanelKeyAudioEntityModel
                                        {
                                            Id = null,
                                            PanelKeyModelId = (int)newKey.Id!.Value,
                                            AudioEntityModelId = (int)newEntityId,
                                            Direction = channel.Direction
                                        });
                                    }
                                    await context.SaveChangesAsync();
                                }
                            }
                        }
                    }

                    // All stream channel associations are loaded with both entities, then filtered
                    // in memory to those whose source entity belongs to the old junction. Both
                    // endpoints must be in entityIdMap for an association to be copied.
                    var assocs = (await context.AudioStreamChannelAssociation.Include(a => a.SourceEntity).Include(a => a.DestinationEntity).ToListAsync()).Where(a => a.SourceEntity.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToList();
                    var seenPairs = new HashSet<long>();
                    foreach (var assoc in assocs)
                    {
                        if (entityIdMap.TryGetValue(assoc.SourceEntityId, out var newSourceId) && entityIdMap.TryGetValue(assoc.DestinationEntityId, out var newDestId))
                        {
                            // Packs the new pair into one long key so repeats can be skipped. For
                            // example, source 3 and destination 5 give 3 * 1048576 + 5 = 3145733.
                            // A later association with the same key adds no row, so the first
                            // one's Gain is kept.
                            var key = (newSourceId << 20) + newDestId;

                            if (!seenPairs.Contains(key))
                            {
                                seenPairs.Add(key);
                                context.AudioStreamChannelAssociation.Add(new AudioStreamChannelAssociationModel
                                {
                                    Id = null,
                                    SourceEntityId = newSourceId,
                                    DestinationEntityId = newDestId,
                                    Gain = assoc.Gain,
                                });
                            }
                        }
                    }
                    // One save per junction writes all the stream channel associations added
                    // above.
                    await context.SaveChangesAsync();
                }

                // The cluster copies run once, after every junction has been copied. They receive
                // the old and new configuration ids and the same context while the transaction is
                // still open.
                await IntrameshClusterService.CopyAsync(context, id, configurationModelId);
                await RedundancyClusterService.CopyAsync(context, id, configurationModelId);

                // Commit makes every row permanent together. If anything throws first, disposing
                // the transaction without a commit rolls it back, and the strategy decides whether
                // to rerun the delegate.
                await transaction.CommitAsync();

                // The returned entity is the tracked new configuration, whose Id was filled by the
                // first save.
                return newConfigLocal;
            });

            return newConfig;
        }
    }
}
