/*
 * Clones a stored audio network configuration into a new configuration row with a caller-chosen
 * name and license profile. It then clones each junction row that links the source configuration
 * to an instance, along with that junction's child records of many kinds. The junctions are
 * processed one at a time. For each one, the new junction is inserted first, and then its audio
 * entities are copied. The old-to-new entity id map built from them re-points the recordings,
 * transcribers, party-line channels, panel keys and stream associations that refer to entities.
 * Rows whose generated ids are needed by later rows are saved before those rows are built. After
 * every junction is done, cluster data is copied at configuration level, and lines are cloned
 * across the new junctions using the collected maps.
 */
using System.Data;
using System.IO.Compression;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using MySqlConnector;
using ValbeLia.Services;
using System.Collections.Generic;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        /// <summary>
        /// Static, and works only through the passed context: it reads the source's child rows from
        /// the database and writes the copies through the same context. sourceConfig.Id must have a
        /// value, because calling .Value on an empty nullable throws InvalidOperationException
        /// before anything is written. Nothing here opens a transaction. Each SaveChangesAsync
        /// therefore commits on its own, and a failure part-way leaves the rows saved earlier in
        /// place unless the caller wraps the call in one. The method returns the new configuration
        /// with its generated Id filled in.
        /// </summary>
        public static async Task<AudioNetworkConfigurationModel> CopyConfigurationAsync(AppDbContext context, AudioNetworkConfigurationModel sourceConfig, string name, long? profileId)
        {
            // newConfigId holds the source configuration's id. It selects the source junctions
            // below and is passed ahead of newConfig.Id to both cluster copy calls at the end.
            var newConfigId = sourceConfig.Id.Value;

            // Only Name and LicenseProfileModelId come from the arguments; IntrameshEnabled and
            // PartitionId are taken from the source. A null Id leaves key generation to the
            // database.
            AudioNetworkConfigurationModel newConfig = new AudioNetworkConfigurationModel()
            {
                Id = null,
                Name = name,
                IntrameshEnabled = sourceConfig.IntrameshEnabled,
                LicenseProfileModelId = profileId,
                PartitionId = sourceConfig.PartitionId
            };

            context.AudioNetworkConfiguration.Add(newConfig);
            // Saved at once so newConfig.Id has its generated value, which each new junction needs
            // as its foreign key.
            await context.SaveChangesAsync();

            // Each junction found here becomes one pass of the loop below and one new junction row
            // that points at the same instance.
            var junctions = await context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.AudioNetworkConfigurationModelId == newConfigId)
                .ToListAsync();

            // profileMap is declared outside the loop, so it gathers old-to-new audio entity ids
            // from every junction. It is the entity map handed to CloneLinesIntoAsync at the end.
            var profileMap = new Dictionary<long, long>();
            // Records each new junction id in loop order for CloneLinesIntoAsync.
            var newJunctionIds = new List<long>();

            foreach (var junction in junctions)
            {
                // The new junction keeps the source junction's AtherInstanceModelId but points at
                // the new configuration.
                var newJunction = new AtherInstanceAudioNetworkConfigurationModel
                {
                    Id = null,
                    AudioNetworkConfigurationModelId = newConfig.Id.Value,
                    AtherInstanceModelId = junction.AtherInstanceModelId
                };

                context.AtherInstanceAudioNetworkConfiguration.Add(newJunction);
                // Saved immediately because every child record copied below takes newJunctionId as
                // its foreign key.
                await context.SaveChangesAsync();

                var newJunctionId = newJunction.Id.Value;
                var oldJunctionId = junction.Id.Value;

                newJunctionIds.Add(newJunctionId);

                // These maps are rebuilt for each junction. Each entry is added only after the new
                // row is saved, so a lookup succeeds only for rows already copied in this pass.
                // audioEntityMap is read by the recording associations, transcribers, party-line
                // channels, panel key channels and stream associations; inboundStreamMap is read
                // by redundant inbound streams and by outbound streams.
                var audioEntityMap = new Dictionary<long, long>();
                var inboundStreamMap = new Dictionary<long, long>();
                var outboundStreamMap = new Dictionary<long, long>();
                var streamRoutingIncomingStreamMap = new Dictionary<long, long>();
                var streamRoutingOutgoingStreamMap = new Dictionary<long, long>();
                var packetForwardingStreamMap = new Dictionary<long, long>();
                var partyLineMap = new Dictionary<long, long>();
                var panelConfigurationMap = new Dictionary<long, long>();
                var panelKeyMap = new Dictionary<long, long>();

                // Entities are copied before everything else because most later sections translate
                // their entity references through audioEntityMap.
                var entities = await context.AudioEntity.Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var entity in entities)
                {
                    var newEntity = new AudioEntityModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        Label = entity.Label,
                        EntityType = entity.EntityType,
                        SessionId = entity.SessionId,
                        ChannelIndex = entity.ChannelIndex,
                        AudioDirection = entity.AudioDirection
                    };
                    context.AudioEntity.Add(newEntity);
                    // Saved per entity so newEntity.Id is known before mapping. For example, old
                    // entity 12 saved as 340 gives audioEntityMap[12] = 340, and the same entry in
                    // profileMap.
                    await context.SaveChangesAsync();
                    // An entity without an Id is still copied but gets no map entry, so later
                    // references to it resolve to null or are dropped.
                    if (entity.Id.HasValue)
                    {
                        audioEntityMap[entity.Id.Value] = newEntity.Id.Value;
                        profileMap[entity.Id.Value] = newEntity.Id.Value;
                    }
                }

                // SIP accounts are only added here. They are written by the save after the audio
                // files, together with the tone channels, recordings and files.
                var sipAccounts = await context.SipAccount.Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var sip in sipAccounts)
                {
                    // A null Password or OutboundProxy becomes an empty string. AllowList is
                    // copied into a fresh list, or an empty one when null, so the new row does not
                    // share the source's list instance.
                    context.SipAccount.Add(new SipAccountModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        DisplayName = sip.DisplayName,
                        Domain = sip.Domain,
                        Username = sip.Username,
                        Password = sip.Password ?? string.Empty,
                        OutboundProxy = sip.OutboundProxy ?? string.Empty,
                        Port = sip.Port,
                        TransportProtocol = sip.TransportProtocol,
                        SessionId = sip.SessionId,
                        AutoAnswer = sip.AutoAnswer,
                        AllowList = sip.AllowList != null ? sip.AllowList.ToList() : new List<string>(),
                        StrictAllowList = sip.StrictAllowList
                    });
                }

                // Tone channels carry no references to other copied rows and are copied field by
                // field.
                var toneChannels = await context.ToneChannel.Where(t => t.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var tone in toneChannels)
                {
                    context.ToneChannel.Add(new ToneChannelModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        StreamName = tone.StreamName,
                        SessionId = tone.SessionId,
                        Frequency = tone.Frequency,
                        Gain = tone.Gain,
                        SampleRate = tone.SampleRate,
                        Shape = tone.Shape
                    });
                }

                // recordingMap can only be filled after the batch save below, because recordings
                // are not saved one at a time.
                var recordingMap = new Dictionary<long, long>();
                var recordings = await context.AudioRecording.Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                // newRecordings holds each new row at the same index as its source in recordings;
                // the pairing loop after the save depends on that order.
                var newRecordings = new List<AudioRecordingModel>();
                foreach (var rec in recordings)
                {
                    var newRec = new AudioRecordingModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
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

                // Audio files are copied the same way and go into the same batch save.
                var audioFiles = await context.AudioFile.Where(f => f.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var file in audioFiles)
                {
                    context.AudioFile.Add(new AudioFileModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        StreamName = file.StreamName,
                        SessionId = file.SessionId,
                        FileLocation = file.FileLocation,
                        Repeat = file.Repeat,
                        AutoPlay = file.AutoPlay,
                        Gain = file.Gain,
                        Duration = file.Duration,
                        StartTime = file.StartTime,
                        ChannelCount = file.ChannelCount
                    });
                }

                // One save writes the SIP accounts, tone channels, recordings and audio files
                // added above, and fills in the recordings' generated ids.
                await context.SaveChangesAsync();

                // Pairs by index, since recordings[i] is the source of newRecordings[i]. For
                // example, old recording 5 at index 0 and new recording 88 at index 0 give
                // recordingMap[5] = 88.
                for (var i = 0; i < recordings.Count; i++)
                {
                    if (recordings[i].Id.HasValue && newRecordings[i].Id.HasValue)
                    {
                        recordingMap[recordings[i].Id.Value] = newRecordings[i].Id.Value;
                    }
                }

                // Associations are found by the old recording ids. EF Core translates Contains on
                // this list into an IN filter, and an empty list matches no rows.
                var oldRecordingIds = recordings.Where(r => r.Id.HasValue).Select(r => r.Id.Value).ToList();
                var recordingChannelAssociations = await context.AudioRecordingSourceChannelAssociation
                    .Where(a => oldRecordingIds.Contains(a.AudioRecordingModelId))
                    .ToListAsync();

                foreach (var assoc in recordingChannelAssociations)
                {
                    // An association is copied only when both its recording and its source entity
                    // were copied in this junction. Otherwise it is dropped rather than left
                    // pointing at rows of the old junction.
                    if (recordingMap.TryGetValue(assoc.AudioRecordingModelId, out var newRecordingId)
                        && audioEntityMap.TryGetValue(assoc.SourceAudioEntityModelId, out var newSourceEntityId))
                    {
                        context.AudioRecordingSourceChannelAssociation.Add(new AudioRecordingSourceChannelAssociationModel
                        {
                            Id = null,
                            AudioRecordingModelId = newRecordingId,
                            SourceAudioEntityModelId = newSourceEntityId,
                            RecordingChannelIndex = assoc.RecordingChannelIndex,
                            Gain = assoc.Gain
                        });
                    }
                }

                await context.SaveChangesAsync();

                // Keywords are loaded with each transcriber so they are present on the source
                // object when it is passed to CopySettings.
                var transcribers = await context.Transcriber
                    .Include(tr => tr.Keywords)
                    .Where(tr => tr.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                    .ToListAsync();

                foreach (var t in transcribers)
                {
                    var newT = new TranscriberModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        SessionId = t.SessionId,
                        Name = t.Name
                    };
                    // CopySettings runs before the source entity is assigned, so the next line
                    // alone decides SourceAudioEntityModelId.
                    ValbeLia.Services.TranscriberMapping.CopySettings(t, newT);
                    // A missing or unmapped source entity yields null, leaving the new transcriber
                    // without a source rather than pointing at an entity of the old junction.
                    newT.SourceAudioEntityModelId = t.SourceAudioEntityModelId.HasValue && audioEntityMap.TryGetValue(t.SourceAudioEntityModelId.Value, out var src) ? src : null;
                    context.Transcriber.Add(newT);
                }

                await context.SaveChangesAsync();

                // Both helpers receive the old and new junction ids. They run after the
                // transcribers are saved and before the inbound streams are copied.
                await CopyInputDeviceAudioStreams(context, oldJunctionId, newJunctionId);
                await CopyOutputDeviceAudio(context, oldJunctionId, newJunctionId);

                // OrderBy on a bool sorts false first, so streams with no
                // RedundantOfInboundStreamId come before redundant ones, then by Id. A primary's
                // new id therefore reaches inboundStreamMap before any stream redundant of it. For
                // example, primary 7 is copied as 50, and then redundant stream 9 of 7 is saved
                // with RedundantOfInboundStreamId 50.
                var inboundStreams = await context.InboundStream.Include(s => s.ChannelConfiguration).Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).OrderBy(s => s.RedundantOfInboundStreamId != null).ThenBy(s => s.Id).ToListAsync();

                foreach (var inboundStream in inboundStreams)
                {
                    long? mappedRedundantId = null;
                    if (inboundStream.RedundantOfInboundStreamId.HasValue)
                    {
                        // The referenced stream may be missing from the map: it may lie outside
                        // this junction, have been skipped itself, or be a redundant stream with a
                        // higher Id that is not yet copied. In those cases this stream and its
                        // channel configuration are not copied at all.
                        if (!inboundStreamMap.TryGetValue(inboundStream.RedundantOfInboundStreamId.Value, out var mappedInboundStreamId))
                        {
                            continue;
                        }

                        mappedRedundantId = mappedInboundStreamId;
                    }

                    // A null DestinationInterfaceAddress becomes an empty string; the redundancy
                    // link uses the mapped id, and the other fields carry over unchanged.
                    var newInboundStream = new InboundStreamModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        RemoteAddress = inboundStream.RemoteAddress,
                        RemoteAddressPort = inboundStream.RemoteAddressPort,
                        DestinationInterfaceAddress = inboundStream.DestinationInterfaceAddress ?? string.Empty,
                        MulticastSenderIp = inboundStream.MulticastSenderIp,
                        ClockReference = inboundStream.ClockReference,
                        TransportProtocol = inboundStream.TransportProtocol,
                        TcpRole = inboundStream.TcpRole,
                        SrtSettingsJson = inboundStream.SrtSettingsJson,
                        SecurityJson = inboundStream.SecurityJson,
                        MediaTransport = inboundStream.MediaTransport,
                        AvbSettingsJson = inboundStream.AvbSettingsJson,
                        SampleRate = inboundStream.SampleRate,
                        PacketTimeMicroseconds = inboundStream.PacketTimeMicroseconds,
                        Codec = inboundStream.Codec,
                        StreamName = inboundStream.StreamName,
                        SessionId = inboundStream.SessionId,
                        SessionVersion = inboundStream.SessionVersion,
                        RedundantOfInboundStreamId = mappedRedundantId,
                        ProvisionedAt = inboundStream.ProvisionedAt
                    };

                    context.InboundStream.Add(newInboundStream);
                    // Saved before the map entry and the channel configurations, because both need
                    // the new stream's id.
                    await context.SaveChangesAsync();

                    if (inboundStream.Id.HasValue)
                    {
                        inboundStreamMap[inboundStream.Id.Value] = newInboundStream.Id.Value;
                    }

                    // The channel configurations of one stream are saved as a single batch.
                    if (inboundStream.ChannelConfiguration != null)
                    {
                        foreach (var cfg in inboundStream.ChannelConfiguration)
                        {
                            var newCfg = new InboundChannelConfigurationModel
                            {
                                Id = null,
                                InboundStreamModelId = newInboundStream.Id.Value,
                                Label = cfg.Label
                            };

                            context.Set<InboundChannelConfigurationModel>().Add(newCfg);
                        }

                        await context.SaveChangesAsync();
                    }
                }

                // DestinationAddresses are included so each outbound stream's destinations can be
                // copied as its children.
                var outboundStreams = await context.OutboundStream.Include(s => s.DestinationAddresses).Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var outboundStream in outboundStreams)
                {
                    // InboundStreamModelId is read by name from the change tracker rather than
                    // from a model property. When the old stream has no link, or its inbound
                    // stream was not copied, the new stream is saved with no link.
                    var oldInboundStreamId = context.Entry(outboundStream).Property<long?>("InboundStreamModelId").CurrentValue;
                    long? mappedInboundStreamId = null;
                    if (oldInboundStreamId.HasValue && inboundStreamMap.TryGetValue(oldInboundStreamId.Value, out var mappedOutboundInboundId))
                    {
                        mappedInboundStreamId = mappedOutboundInboundId;
                    }

                    var newOutboundStream = new OutboundStreamModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        SampleRate = outboundStream.SampleRate,
                        PacketTimeMicroseconds = outboundStream.PacketTimeMicroseconds,
                        Codec = outboundStream.Codec,
                        StreamName = outboundStream.StreamName,
                        SessionId = outboundStream.SessionId,
                        SessionVersion = outboundStream.SessionVersion,
                        ProvisionedAt = outboundStream.ProvisionedAt
                    };

                    context.OutboundStream.Add(newOutboundStream);

                    if (mappedInboundStreamId.HasValue)
                    {
                        // Set by name on the new entry after Add, so the value is written with the
                        // insert.
                        context.Entry(newOutboundStream).Property("InboundStreamModelId").CurrentValue = mappedInboundStreamId.Value;
                    }

                    // Saved per stream so the new id is available for the map and for the
                    // destination addresses.
                    await context.SaveChangesAsync();

                    if (outboundStream.Id.HasValue)
                    {
                        outboundStreamMap[outboundStream.Id.Value] = newOutboundStream.Id.Value;
                    }

                    if (outboundStream.DestinationAddresses != null)
                    {
                        foreach (var addr in outboundStream.DestinationAddresses)
                        {
                            var newAddr = new OutboundStreamDestinationAddressModel
                            {
                                Id = null,
                                OutboundStreamModelId = newOutboundStream.Id.Value,
                                IpAddress = addr.IpAddress,
                                Port = addr.Port,
                                InterfaceAddress = addr.InterfaceAddress,
                                TransportProtocol = addr.TransportProtocol,
                                TcpRole = addr.TcpRole,
                                SrtSettingsJson = addr.SrtSettingsJson,
                                SecurityJson = addr.SecurityJson,
                                MediaTransport = addr.MediaTransport,
                                AvbSettingsJson = addr.AvbSettingsJson
                            };

                            context.OutboundStreamDestinationAddress.Add(newAddr);
                        }

                        await context.SaveChangesAsync();
                    }
                }

                // Incoming routing streams are saved one at a time so each old-to-new id pair can
                // be recorded.
                var incomingStreams = await context.StreamRoutingIncomingStream.Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var incomingStream in incomingStreams)
                {
                    var newIncomingStream = new StreamRoutingIncomingStreamModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        StreamId = incomingStream.StreamId,
                        SourceIpAddress = incomingStream.SourceIpAddress,
                        SourcePort = incomingStream.SourcePort,
                        DestinationInterfaceAddress = incomingStream.DestinationInterfaceAddress,
                        TransportProtocol = incomingStream.TransportProtocol,
                        NumberOfChannels = incomingStream.NumberOfChannels,
                        SampleRate = incomingStream.SampleRate,
                        Codec = incomingStream.Codec,
                        PacketTimeMicroseconds = incomingStream.PacketTimeMicroseconds,
                        StreamName = incomingStream.StreamName,
                        ChannelLabelsJson = incomingStream.ChannelLabelsJson
                    };
                    context.StreamRoutingIncomingStream.Add(newIncomingStream);
                    await context.SaveChangesAsync();
                    if (incomingStream.Id.HasValue)
                    {
                        streamRoutingIncomingStreamMap[incomingStream.Id.Value] = newIncomingStream.Id.Value;
                    }
                }

                // Outgoing routing streams follow the same per-row save, and then their
                // destination addresses are copied under the new id.
                var outgoingStreams = await context.StreamRoutingOutgoingStream.Include(s => s.DestinationAddresses).Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var outgoingStream in outgoingStreams)
                {
                    var newOutgoingStream = new StreamRoutingOutgoingStreamModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        StreamId = outgoingStream.StreamId,
                        NumberOfChannels = outgoingStream.NumberOfChannels,
                        SampleRate = outgoingStream.SampleRate,
                        Codec = outgoingStream.Codec,
                        PacketTimeMicroseconds = outgoingStream.PacketTimeMicroseconds,
                        SessionVersion = outgoingStream.SessionVersion,
                        StreamName = outgoingStream.StreamName,
                        ChannelLabelsJson = outgoingStream.ChannelLabelsJson
                    };
                    context.StreamRoutingOutgoingStream.Add(newOutgoingStream);
                    await context.SaveChangesAsync();
                    if (outgoingStream.Id.HasValue)
                    {
                        streamRoutingOutgoingStreamMap[outgoingStream.Id.Value] = newOutgoingStream.Id.Value;
                    }

                    if (outgoingStream.DestinationAddresses != null)
                    {
                        foreach (var addr in outgoingStream.DestinationAddresses)
                        {
                            var newAddr = new StreamRoutingDestinationAddressModel
                            {
                                Id = null,
                                StreamRoutingOutgoingStreamModelId = newOutgoingStream.Id.Value,
                                IpAddress = addr.IpAddress,
                                Port = addr.Port,
                                DestinationInterfaceAddress = addr.DestinationInterfaceAddress
                            };

                            context.StreamRoutingDestinationAddress.Add(newAddr);
                        }

                        await context.SaveChangesAsync();
                    }
                }

                // IncomingStreamId and OutgoingStreamId are copied unchanged, not looked up in the
                // routing maps. The routing streams' own StreamId values above are also copied
                // unchanged.
                var streamChannelMappings = await context.StreamChannelMapping.Where(m => m.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var mapping in streamChannelMappings)
                {
                    context.StreamChannelMapping.Add(new StreamChannelMappingModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        IncomingStreamId = mapping.IncomingStreamId,
                        IncomingChannelIndex = mapping.IncomingChannelIndex,
                        OutgoingStreamId = mapping.OutgoingStreamId,
                        OutgoingChannelIndex = mapping.OutgoingChannelIndex,
                        Gain = mapping.Gain
                    });
                }

                // Writes the stream channel mappings in one batch.
                await context.SaveChangesAsync();

                // AsNoTracking returns instances the context does not track. Once Id is cleared
                // and the junction id is replaced, Add inserts each one as a new row instead of
                // updating the source. Every other column goes across as loaded.
                var duplexStreams = await context.DuplexStream.AsNoTracking().Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var duplex in duplexStreams)
                {
                    duplex.Id = null;
                    duplex.AtherInstanceAudioNetworkConfigurationModelId = newJunctionId;
                    context.DuplexStream.Add(duplex);
                }

                // Same reuse-the-loaded-object pattern as the duplex streams.
                var videoInboundStreams = await context.VideoInboundStream.AsNoTracking().Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var videoInbound in videoInboundStreams)
                {
                    videoInbound.Id = null;
                    videoInbound.AtherInstanceAudioNetworkConfigurationModelId = newJunctionId;
                    context.VideoInboundStream.Add(videoInbound);
                }

                // Destination addresses are loaded with each video outbound stream. Add on the
                // parent also tracks these reachable children as new rows.
                var videoOutboundStreams = await context.VideoOutboundStream.AsNoTracking().Include(v => v.DestinationAddresses).Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var videoOutbound in videoOutboundStreams)
                {
                    videoOutbound.Id = null;
                    videoOutbound.AtherInstanceAudioNetworkConfigurationModelId = newJunctionId;
                    foreach (var destination in videoOutbound.DestinationAddresses ?? new List<VideoOutboundDestinationModel>())
                    {
                        // Id is cleared so each destination is inserted. The parent foreign key
                        // set to 0 is replaced by EF Core fixup with the parent's generated key
                        // during the save.
                        destination.Id = null;
                        destination.VideoOutboundStreamModelId = 0;
                    }

                    context.VideoOutboundStream.Add(videoOutbound);
                }

                // Video files are handled like the video outbound streams, including their
                // destinations.
                var videoFiles = await context.VideoFile.AsNoTracking().Include(v => v.DestinationAddresses).Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var videoFile in videoFiles)
                {
                    videoFile.Id = null;
                    videoFile.AtherInstanceAudioNetworkConfigurationModelId = newJunctionId;
                    foreach (var destination in videoFile.DestinationAddresses ?? new List<VideoFileDestinationModel>())
                    {
                        destination.Id = null;
                        destination.VideoFileModelId = 0;
                    }

                    context.VideoFile.Add(videoFile);
                }

                // Video recordings use the same pattern, without children.
                var videoRecordings = await context.VideoRecording.AsNoTracking().Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var videoRecording in videoRecordings)
                {
                    videoRecording.Id = null;
                    videoRecording.AtherInstanceAudioNetworkConfigurationModelId = newJunctionId;
                    context.VideoRecording.Add(videoRecording);
                }

                // Webcams use the same pattern.
                var webcams = await context.Webcam.AsNoTracking().Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var webcam in webcams)
                {
                    webcam.Id = null;
                    webcam.AtherInstanceAudioNetworkConfigurationModelId = newJunctionId;
                    context.Webcam.Add(webcam);
                }

                // One save inserts the duplex, video, video recording and webcam rows together
                // with their destinations; none of them is entered into a map.
                await context.SaveChangesAsync();

                // Packet forwarding streams are saved one by one, mapped, and then have their
                // destination addresses copied under the new id.
                var packetForwardingStreams = await context.PacketForwardingStream.Include(p => p.DestinationAddresses).Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var packetForwardingStream in packetForwardingStreams)
                {
                    var newPacketForwarding = new PacketForwardingStreamModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        StreamName = packetForwardingStream.StreamName,
                        SourceIpAddress = packetForwardingStream.SourceIpAddress,
                        SourcePort = packetForwardingStream.SourcePort,
                        DestinationInterfaceAddress = packetForwardingStream.DestinationInterfaceAddress,
                        TransportProtocol = packetForwardingStream.TransportProtocol,
                        TcpRole = packetForwardingStream.TcpRole,
                        SrtSettingsJson = packetForwardingStream.SrtSettingsJson,
                        SecurityJson = packetForwardingStream.SecurityJson,
                        MediaTransport = packetForwardingStream.MediaTransport,
                        AvbSettingsJson = packetForwardingStream.AvbSettingsJson,
                        MulticastSenderIp = packetForwardingStream.MulticastSenderIp,
                        ClockReference = packetForwardingStream.ClockReference,
                        JitterMilliseconds = packetForwardingStream.JitterMilliseconds,
                        IdBytesJson = packetForwardingStream.IdBytesJson,
                        UpdateMediaClockOnSend = packetForwardingStream.UpdateMediaClockOnSend,
                        SampleRate = packetForwardingStream.SampleRate,
                        PacketTimeMicroseconds = packetForwardingStream.PacketTimeMicroseconds,
                        SessionId = packetForwardingStream.SessionId,
                        ProvisionedAt = packetForwardingStream.ProvisionedAt,
                        Enabled = packetForwardingStream.Enabled,
                        Kind = packetForwardingStream.Kind,
                        NumberOfChannels = packetForwardingStream.NumberOfChannels,
                        ReceiveVideoCodec = packetForwardingStream.ReceiveVideoCodec,
                        SendVideoCodec = packetForwardingStream.SendVideoCodec,
                        ReceiveVideoFormatJson = packetForwardingStream.ReceiveVideoFormatJson,
                        SendVideoFormatJson = packetForwardingStream.SendVideoFormatJson,
                        PlcEnabled = packetForwardingStream.PlcEnabled,
                        PlcCodec = packetForwardingStream.PlcCodec,
                        PlcNumberOfChannels = packetForwardingStream.PlcNumberOfChannels,
                        PlcFadeAfterLostPackets = packetForwardingStream.PlcFadeAfterLostPackets,
                        PlcRestoreAfterPackets = packetForwardingStream.PlcRestoreAfterPackets,
                        PlcFadeMilliseconds = packetForwardingStream.PlcFadeMilliseconds,
                        PlcLtcEnabled = packetForwardingStream.PlcLtcEnabled,
                        PlcLtcChannel = packetForwardingStream.PlcLtcChannel
                    };

                    context.PacketForwardingStream.Add(newPacketForwarding);
                    await context.SaveChangesAsync();

                    if (packetForwardingStream.Id.HasValue)
                    {
                        packetForwardingStreamMap[packetForwardingStream.Id.Value] = newPacketForwarding.Id.Value;
                    }

                    // The destinations of one packet forwarding stream are saved as a single
                    // batch.
                    if (packetForwardingStream.DestinationAddresses != null)
                    {
                        foreach (var addr in packetForwardingStream.DestinationAddresses)
                        {
                            var newAddr = new PacketForwardingDestinationAddressModel
                            {
                                Id = null,
                                PacketForwardingStreamModelId = newPacketForwarding.Id.Value,
                                IpAddress = addr.IpAddress,
                                Port = addr.Port,
                                DestinationInterfaceAddress = addr.DestinationInterfaceAddress,
                                TransportProtocol = addr.TransportProtocol,
                                TcpRole = addr.TcpRole,
                                SrtSettingsJson = addr.SrtSettingsJson,
                                SecurityJson = addr.SecurityJson,
                                MediaTransport = addr.MediaTransport,
                                AvbSettingsJson = addr.AvbSettingsJson
                            };

                            context.PacketForwardingDestinationAddress.Add(newAddr);
                        }

                        await context.SaveChangesAsync();
                    }
                }

                // The junction id is cast to long? to compare it with the nullable junction column
                // on PartyLine.
                var partyLines = await context.PartyLine.Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == (long?)oldJunctionId).ToListAsync();
                foreach (var partyLine in partyLines)
                {
                    var newPartyLine = new PartyLineModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        Label = partyLine.Label,
                        Page = partyLine.Page,
                        Enabled = partyLine.Enabled
                    };

                    // PartyLineTranscriptionMapping.Copy receives the source line and the new line
                    // before the new line is added.
                    ValbeLia.Services.PartyLineTranscriptionMapping.Copy(partyLine, newPartyLine);

                    context.PartyLine.Add(newPartyLine);
                    // This save is needed because both RenumberLineEntitiesAsync and the channel
                    // associations use newPartyLine.Id.
                    await context.SaveChangesAsync();
                    if (partyLine.Id.HasValue)
                    {
                        partyLineMap[partyLine.Id.Value] = newPartyLine.Id.Value;
                    }

                    // partyLine.Id.Value throws if the source line has no Id. The call receives
                    // only this junction's new id, plus the old and new line ids.
                    await RenumberLineEntitiesAsync(context, new List<long> { newJunctionId }, partyLine.Id.Value, newPartyLine.Id.Value);

                    // Channel associations are found by the old party line id.
                    var channelAssociations = await context.PartyLineChannelAssociation.Where(ca => ca.PartyLineModelId == partyLine.Id!.Value).ToListAsync();
                    foreach (var channelAssociation in channelAssociations)
                    {
                        // listenEntityId carries the remapped talk entity and
                        // listenDestinationEntityId the remapped listen entity. Each falls back to
                        // null when the old entity is missing or was not copied in this junction.
                        var listenEntityId = channelAssociation.TalkAudioEntityModelId.HasValue && audioEntityMap.TryGetValue(channelAssociation.TalkAudioEntityModelId.Value, out var talkMapped) ? (long?)talkMapped : null;
                        var listenDestinationEntityId = channelAssociation.ListenAudioEntityModelId.HasValue && audioEntityMap.TryGetValue(channelAssociation.ListenAudioEntityModelId.Value, out var listenMapped) ? (long?)listenMapped : null;

                        context.PartyLineChannelAssociation.Add(new PartyLineChannelAssociationModel
                        {
                            Id = null,
                            PartyLineModelId = newPartyLine.Id.Value,
                            TalkAudioEntityModelId = listenEntityId,
                            ListenAudioEntityModelId = listenDestinationEntityId,
                            ListenDbLevel = channelAssociation.ListenDbLevel
                        });
                    }

                    // The save is skipped when the line had no associations.
                    if (channelAssociations.Count > 0)
                    {
                        await context.SaveChangesAsync();
                    }
                }

                var automationRules = await context.AutomationRule.Where(a => a.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId).ToListAsync();
                foreach (var automationRule in automationRules)
                {
                    var ruleJson = automationRule.RuleDefinitionJson;
                    try
                    {
                        // If WithResetRuleId throws for any reason, the empty catch keeps the
                        // original RuleDefinitionJson, so the rule is still copied.
                        ruleJson = AutomationRuleJsonHelper.WithResetRuleId(automationRule.RuleDefinitionJson);
                    }
                    catch
                    {
                    }

                    context.AutomationRule.Add(new AutomationRuleModel
                    {
                        Id = null,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        RuleDefinitionJson = ruleJson
                    });
                }

                if (automationRules.Count > 0)
                {
                    await context.SaveChangesAsync();
                }

                // Panels are loaded with their keys and each key's channels in one query, so the
                // nested copy needs no further reads.
                var panelConfigurations = await context.PanelConfiguration
                    .Include(pc => pc.KeyConfigurations)
                    .ThenInclude(k => k.Channels)
                    .Where(pc => pc.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                    .ToListAsync();

                foreach (var panelConfiguration in panelConfigurations)
                {
                    // Id is 0 rather than null here because the panel's Id is used as a plain
                    // value below. EF Core treats the default 0 as unset and lets the database
                    // generate the key.
                    var newPanelConfiguration = new PanelConfigurationModel
                    {
                        Id = 0,
                        AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                        PanelName = panelConfiguration.PanelName,
                        TalkCodec = panelConfiguration.TalkCodec,
                        TalkSampleRate = panelConfiguration.TalkSampleRate,
                        TalkPacketTimeMicroseconds = panelConfiguration.TalkPacketTimeMicroseconds,
                        ListenCodec = panelConfiguration.ListenCodec,
                        ListenSampleRate = panelConfiguration.ListenSampleRate,
                        ListenPacketTimeMicroseconds = panelConfiguration.ListenPacketTimeMicroseconds,
                        TalkPort = panelConfiguration.TalkPort,
                        ListenPort = panelConfiguration.ListenPort,
                        NumberOfKeys = panelConfiguration.NumberOfKeys
                    };

                    context.PanelConfiguration.Add(newPanelConfiguration);
                    await context.SaveChangesAsync();

                    var newPanelConfigurationId = newPanelConfiguration.Id;
                    // Runs after the save, with the new junction id and the old and new panel ids.
                    await RenumberPanelEntityAsync(context, newJunctionId, panelConfiguration.Id, newPanelConfigurationId);

                    // A source panel whose Id is 0 gets no map entry.
                    if (panelConfiguration.Id != 0)
                    {
                        panelConfigurationMap[panelConfiguration.Id] = newPanelConfigurationId;
                    }

                    if (panelConfiguration.KeyConfigurations != null)
                    {
                        foreach (var keyConfiguration in panelConfiguration.KeyConfigurations)
                        {
                            var newKeyConfiguration = new PanelKeyModel
                            {
                                Id = null,
                                PanelConfigurationModelId = newPanelConfigurationId,
                                KeyPosition = keyConfiguration.KeyPosition,
                                Activation = keyConfiguration.Activation,
                                Label = keyConfiguration.Label
                            };

                            context.PanelKey.Add(newKeyConfiguration);
                            // Each key is saved on its own so its id is known for the
                            // PanelKeyModelId of its channels.
                            await context.SaveChangesAsync();

                            if (keyConfiguration.Id.HasValue)
                            {
                                panelKeyMap[keyConfiguration.Id.Value] = newKeyConfiguration.Id.Value;
                            }

                            if (keyConfiguration.Channels != null)
                            {
                                foreach (var channelConfiguration in keyConfiguration.Channels)
                                {
                                    // Unlike the other entity references, an unmapped entity keeps
                                    // its old id instead of becoming null.
                                    var mappedAudioEntityId = audioEntityMap.TryGetValue(channelConfiguration.AudioEntityModelId, out var mappedEntityId)
                                        ? mappedEntityId
                                        : channelConfiguration.AudioEntityModelId;

                                    // Both ids are cast to int for these two columns.
                                    context.PanelKeyAudioEntity.Add(new PanelKeyAudioEntityModel
                                    {
                                        Id = null,
                                        PanelKeyModelId = (int)newKeyConfiguration.Id.Value,
                                        AudioEntityModelId = (int)mappedAudioEntityId,
                                        Direction = channelConfiguration.Direction
                                    });
                                }

                                // The channels of one key are saved as a single batch.
                                await context.SaveChangesAsync();
                            }
                        }
                    }
                }

                // Loads every association row in the table with both its entities, not only this
                // junction's rows. The filter runs in memory on the next statement, and this load
                // repeats once per junction.
                var streamAssociations = await context.AudioStreamChannelAssociation
                    .Include(a => a.SourceEntity)
                    .Include(a => a.DestinationEntity)
                    .ToListAsync();

                // Keeps an association if either of its ends belongs to the old junction.
                var relevantStreamAssociations = streamAssociations
                    .Where(a =>
                        (a.SourceEntity != null && a.SourceEntity.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                        || (a.DestinationEntity != null && a.DestinationEntity.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId))
                    .ToList();

                var channelPairOrder = new HashSet<long>();
                foreach (var assoc in relevantStreamAssociations)
                {
                    // An association is copied only when both ends map. audioEntityMap holds only
                    // this junction's entities, so associations that reach into another junction
                    // are not copied.
                    if (audioEntityMap.TryGetValue(assoc.SourceEntityId, out var newSourceId) &&
                        audioEntityMap.TryGetValue(assoc.DestinationEntityId, out var newDestinationId))
                    {
                        // Packs both new ids into one key. For example, source 3 and destination 7
                        // give 3 << 20 = 3,145,728, plus 7 = 3,145,735. The HashSet keeps the
                        // first association for each pair, and later ones with their own Gain are
                        // skipped.
                        long pairKey = (newSourceId << 20) + newDestinationId;
                        if (!channelPairOrder.Contains(pairKey))
                        {
                            channelPairOrder.Add(pairKey);
                            context.AudioStreamChannelAssociation.Add(new AudioStreamChannelAssociationModel
                            {
                                Id = null,
                                SourceEntityId = newSourceId,
                                DestinationEntityId = newDestinationId,
                                Gain = assoc.Gain
                            });
                        }
                    }
                }

                // Saves the copied stream associations before the next junction begins.
                await context.SaveChangesAsync();
            }

            // Runs once after all junctions, with the source configuration id and then the new
            // one. Its returned map is passed to the intramesh copy, so the two calls must stay in
            // this order.
            var globalPartyLineMap = await ValbeLia.Services.RedundancyClusterService.CopyAsync(context, newConfigId, newConfig.Id.Value);
            var intrameshMap = await ValbeLia.Services.IntrameshClusterService.CopyAsync(context, newConfigId, newConfig.Id.Value, globalPartyLineMap);

            // Receives every new junction id, the intramesh map, and profileMap with entity ids
            // from all junctions.
            await CloneLinesIntoAsync(context, newJunctionIds, intrameshMap, profileMap);

            // Returns the new configuration, whose Id was filled by the first save.
            return newConfig;
        }
    }
}
