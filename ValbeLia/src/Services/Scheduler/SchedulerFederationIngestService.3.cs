using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.BitFabric.Scheduler;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Keeps the local scheduler event in step with what every peer announces: cores, ATHERNOW instances
    /// and rosters (the single source of truth is each participant itself). Also issues the signed ack for
    /// liveness-only announces, and — while this participant may relocate — redistributes the cores as peers
    /// re-address themselves in the middle of a show.
    /// </summary>
    public partial class SchedulerFederationIngestService
    {
        private void ApplyStreamFormat(SchedulerEventModel schedulerEvent, SchedulerFederationInviteDto invite)
        {
            // A field missing from the invite falls back to the default individually; the combined
            // result is validated below.
            schedulerEvent.StreamCodec = invite.StreamCodec ?? SchedulerStreamFormat.Default.Codec;
            schedulerEvent.StreamSampleRate = invite.StreamSampleRate ?? SchedulerStreamFormat.Default.SampleRate;
            schedulerEvent.StreamPacketTimeMicroseconds = invite.StreamPacketTimeMicroseconds ?? SchedulerStreamFormat.Default.PacketTimeMicroseconds;

            string? problem = SchedulerEventService.ValidateStreamFormat(schedulerEvent);
            if (problem == null)
            {
                return;
            }

            // Validity is judged on the combination, so all three fields are reset together rather
            // than only the faulty one, which could leave another unusable mix.
            schedulerEvent.StreamCodec = SchedulerStreamFormat.Default.Codec;
            schedulerEvent.StreamSampleRate = SchedulerStreamFormat.Default.SampleRate;
            schedulerEvent.StreamPacketTimeMicroseconds = SchedulerStreamFormat.Default.PacketTimeMicroseconds;
            _logger.LogWarning("Scheduler: event {Guid} was invited with a stream format this participant cannot use ({Problem}); falling back to the default",
                invite.EventGuid, problem);
        }

        /// <summary>
        /// Applies a peer's roster (global feeds, party lines, bindings and feed groups) through the shared
        /// apply pass — identical, by construction, to how the host applies its own preview rows. Returns
        /// whether the roster differs from what was applied before.
        /// </summary>
        private Task<bool> ApplyRoster(SchedulerEventModel schedulerEvent,
                                       SchedulerParticipantModel localParticipant,
                                       List<SchedulerFederationRosterEntryDto> roster,
                                       CancellationToken cancellationToken)
        {
            return _eventService.ApplyRosterAsync(schedulerEvent, localParticipant, roster, null, cancellationToken);
        }

        private SchedulerEventParticipantModel NewEventParticipant(SchedulerEventModel schedulerEvent, SchedulerParticipantModel participant, SchedulerParticipantInviteStatus status)
        {
            return new SchedulerEventParticipantModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                SchedulerParticipantModelId = participant.Id!.Value,
                InviteStatus = status,
                RespondedAtUtcMs = status != SchedulerParticipantInviteStatus.Contributed ? null : Now()
            };
        }

        private void AddPartyLines(SchedulerEventModel schedulerEvent, IEnumerable<SchedulerFederationPartyLineDto> partyLines)
        {
            foreach (SchedulerFederationPartyLineDto partyLine in partyLines)
            {
                _dbContext.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel
                {
                    SchedulerEventModelId = schedulerEvent.Id!.Value,
                    PartyLineKey = partyLine.PartyLineKey,
                    Label = partyLine.Label,
                    Page = partyLine.Page,
                    OrderIndex = partyLine.OrderIndex,
                    PortSlot = partyLine.PortSlot ?? partyLine.OrderIndex
                });
            }
        }

        /// <summary>
        /// Replaces the party lines with the host's, but only when they changed — the slots feeds bind to
        /// must be identical on every peer, so the whole mesh has to be reshuffled whenever they differ.
        /// Each announce carries the slots too, so two peers with broken persistence still agree on where
        /// every line lands.
        /// </summary>
        private bool SyncPartyLines(SchedulerEventModel schedulerEvent, List<SchedulerFederationPartyLineDto> partyLines)
        {
            bool partyLinesChanged = false;

            // Hidden lines are left out of the comparison, so they are never updated or removed
            // here.
            List<SchedulerEventPartyLineModel> existingPartyLines = schedulerEvent.PartyLines?.Where(p => !p.Hidden).ToList()
                                                                    ?? new List<SchedulerEventPartyLineModel>();

            // Keys compare ordinally, so keys differing only in case are distinct. A repeated key
            // makes ToDictionary throw.
            Dictionary<string, SchedulerFederationPartyLineDto> incoming = partyLines.ToDictionary(p => p.PartyLineKey, StringComparer.Ordinal);

            foreach (SchedulerEventPartyLineModel existing in existingPartyLines)
            {
                if (incoming.TryGetValue(existing.PartyLineKey, out SchedulerFederationPartyLineDto? dto))
                {
                    // The slot is compared against the same OrderIndex fallback used when storing
                    // it. An announce without a slot therefore doesn't count as a change when the
                    // stored slot equals the order index.
                    partyLinesChanged |= existing.Label != dto.Label || existing.Page != dto.Page || existing.OrderIndex != dto.OrderIndex
                                                                      || existing.PortSlot != (dto.PortSlot ?? dto.OrderIndex);
                    existing.Label = dto.Label;
                    existing.Page = dto.Page;
                    existing.OrderIndex = dto.OrderIndex;
                    existing.PortSlot = dto.PortSlot ?? dto.OrderIndex;
                    // Matched keys are dropped so that only lines new to this event remain for
                    // AddPartyLines.
                    incoming.Remove(existing.PartyLineKey);
                }
                else
                {
                    // Bindings are matched by key, but the join limits the deletion to cores of
                    // this event, so other events using the same key keep theirs.
                    _dbContext.SchedulerEventResourceBinding.RemoveRange(_dbContext.SchedulerEventResourceBinding
                        .Where(b => b.PartyLineKey == existing.PartyLineKey)
                        .Join(_dbContext.SchedulerEventCore, b => b.SchedulerEventCoreModelId, c => c.Id, (Binding, Core) => new { Binding, Core })
                        .Where(x => x.Core.SchedulerEventModelId == schedulerEvent.Id!.Value)
                        .Select(x => x.Binding));
                    _dbContext.SchedulerEventPartyLine.Remove(existing);
                    partyLinesChanged = true;
                }
            }

            AddPartyLines(schedulerEvent, incoming.Values);

            // Any remaining incoming line was just added, which counts as a change.
            return partyLinesChanged || incoming.Count > 0;
        }

        private static int ReservedPortSlotsOf(SchedulerFederationInviteDto invite)
        {
            // Only a positive announced value is taken. Null, zero or negative falls back to a
            // reserve computed from party lines plus feeds, for example 4 lines and 6 feeds
            // reserve for 10.
            return invite.ReservedPortSlots is > 0
                ? invite.ReservedPortSlots.Value
                : SchedulerPortMath.ReserveSlots(invite.PartyLines.Count + invite.Feeds.Count);
        }

        /// <summary>
        /// Settles a core set that doesn't match the event's: every peer decides for itself, off the same
        /// event data, so the whole participant ends up stopped together — it never part-transmits.
        /// </summary>
        private async Task<SchedulerFederationAckDto> DecideMismatchedCores(SchedulerEventModel schedulerEvent, SchedulerEventParticipantModel eventParticipant, SchedulerParticipantModel peerParticipant, SchedulerFederationResponseDto response, SchedulerParticipantInviteStatus previous, string contributedBefore, CancellationToken cancellationToken)
        {
            string participant = peerParticipant.CallSign;
            // The host's versions are expected to be set before a mismatch can be decided.
            string expected = Readable(schedulerEvent.HostCoreVersions!);

            if (schedulerEvent.MismatchedCorePolicy == SchedulerMismatchedCorePolicy.Block)
            {
                SchedulerParticipantInviteStatus wasBefore = previous;
                // The removal is only marked here and is written by the SaveChanges below,
                // together with the status change.
                await RemoveCoresOf(eventParticipant, cancellationToken);
                // This follows the rule in NewEventParticipant: only a Contributed appointment
                // carries a response time.
                eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Pending;
                eventParticipant.RespondedAtUtcMs = null;
                eventParticipant.RejectReason = $"core version {Readable(response.CoreVersions)} is not the required {expected}";

                // Only a peer that was Contributed was being fed. Blocking a pending one changes
                // nothing in the mesh.
                if (wasBefore == SchedulerParticipantInviteStatus.Contributed)
                {
                    // The peer's streams no longer match the event until it restarts on what the event
                    // requires, so it is no longer fed.
                    RedistributeMesh(schedulerEvent, $"{participant} no longer runs a required core version");
                }

                await _dbContext.SaveChangesAsync(cancellationToken);

                _peerAnnounceDebug.RecordAck($"{participant}: core version {Readable(response.CoreVersions)} does not match the required {expected} — asked to install it");

                return new SchedulerFederationAckDto
                {
                    AckCode = "core-version-mismatch",
                    Reason = $"Core version {Readable(response.CoreVersions)} is not the {expected} the event requires"
                           + ". Install the required core version and save the event again to reconnect you"
                };
            }

            // Warn: the peer stays in, its cores replace the local copies one-for-one (core index), so its
            // names, addresses and versions follow what it announces. The RESOURCE layout never changes
            // mid-event, so streams untouched by peers using the warned core keep flowing — and when the
            // peer later moves, only the feeds addressed to it re-point.
            await RefreshCoreVersions(eventParticipant, response.Cores, cancellationToken);
            // DescribeCoresOf reads the database rather than the change tracker, so pending
            // changes are saved before the comparison.
            await _dbContext.SaveChangesAsync(cancellationToken);

            // The description holds key, address, port base and name but no version. A
            // version-only change therefore never redistributes, and only a Contributed peer is
            // fed at all.
            if (contributedBefore != await DescribeCoresOf(eventParticipant, cancellationToken)
                && eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Contributed)
            {
                RedistributeMesh(schedulerEvent, $"warned core mismatch from {participant}");
            }

            _peerAnnounceDebug.RecordAck($"{participant}: core version {Readable(response.CoreVersions)} differs from the required {expected} — joined anyway (event mismatch policy, Warn)");

            return new SchedulerFederationAckDto
            {
                AckCode = "core-version-mismatch-warned",
                Reason = $"Joined with core version {Readable(response.CoreVersions)}; the event requires {expected} (mismatch policy: warn, the local copies now follow this participant's cores)"
            };
        }

        private static string Readable(string joinedVersions)
        {
            // For example, "1.2,1.3" reads as "1.2, 1.3".
            return joinedVersions.Replace(",", ", ");
        }

        private async Task RefreshCoreVersions(SchedulerEventParticipantModel eventParticipant, IEnumerable<SchedulerFederationCoreDto> cores, CancellationToken cancellationToken)
        {
            // If a peer key appears more than once, the first announced version wins.
            Dictionary<string, string> stated = cores.GroupBy(c => c.PeerKey, StringComparer.Ordinal)
                                                     .ToDictionary(g => g.Key, g => SchedulerCoreVersions.Normalize(g.First().CoreVersion), StringComparer.Ordinal);

            List<SchedulerEventCoreModel> localCores = await _dbContext.SchedulerEventCore
                .Where(c => c.SchedulerEventParticipantModelId == eventParticipant.Id!.Value).ToListAsync(cancellationToken);
            foreach (SchedulerEventCoreModel core in localCores)
            {
                // Local cores not mentioned in the announce, or whose version normalizes to null,
                // keep their current version.
                if (stated.TryGetValue(core.PeerKey, out string? version) && version != null)
                {
                    core.CoreVersion = version;
                }
            }
        }

        /// <summary>
        /// Applies the host's core versions and policy to the local event copy when they changed.
        /// </summary>
        private static bool ApplyHostCoreVersions(SchedulerEventModel schedulerEvent, List<string>? coreVersions, string? policyName)
        {
            bool changed = false;

            // A null list means the host stated no versions, so the stored ones stay.
            if (coreVersions != null)
            {
                string joined = SchedulerCoreVersions.Join(coreVersions);
                changed |= joined != schedulerEvent.HostCoreVersions;
                schedulerEvent.HostCoreVersions = joined;
            }

            // A policy name that parses to null leaves the current policy unchanged.
            if (SchedulerCoreVersions.ParsePolicy(policyName) is SchedulerMismatchedCorePolicy policy && policy != schedulerEvent.MismatchedCorePolicy)
            {
                schedulerEvent.MismatchedCorePolicy = policy;
                changed = true;
            }

            return changed;
        }

        private async Task RemoveCoresOf(SchedulerEventParticipantModel eventParticipant, CancellationToken cancellationToken)
        {
            List<SchedulerEventCoreModel> cores = await _dbContext.SchedulerEventCore
                .Where(core => core.SchedulerEventParticipantModelId == eventParticipant.Id!.Value).ToListAsync(cancellationToken);
            _dbContext.SchedulerEventCore.RemoveRange(cores);
        }

        /// <summary>
        /// The current core set of an appointment, canonical and order-insensitive — "pk@ip:p1|name", sorted.
        /// Only changes to it prompt a re-distribution.
        /// </summary>
        private async Task<string> DescribeCoresOf(SchedulerEventParticipantModel eventParticipant, CancellationToken cancellationToken)
        {
            List<string> cores = await _dbContext.SchedulerEventCore
                .Where(core => core.SchedulerEventParticipantModelId == eventParticipant.Id!.Value)
                .Select(core => core.PeerKey + "@" + core.AudioIpAddress + ":" + core.PortBase + "|" + core.DisplayName)
                .ToListAsync(cancellationToken);
            // Ordinal sorting makes the string independent of row order, so it can be compared
            // with DescribeCores, which must build the same format in the same order.
            cores.Sort(StringComparer.Ordinal);
            return string.Join(",", cores);
        }

        private static string DescribeCores(IEnumerable<SchedulerFederationCoreDto> cores)
        {
            // This must match DescribeCoresOf character for character, for example
            // "A@h:5004|Desk", or every comparison reports a change.
            return string.Join(",", cores.Select(core => core.PeerKey + "@" + core.AudioIpAddress + ":" + core.PortBase + "|" + core.DisplayName).OrderBy(c => c, StringComparer.Ordinal));
        }

        /// <summary>
        /// A participant appeared, moved or left mid-event while this one may relocate its cores: the active
        /// incarnation is dissolved, so every already pushed local core re-pushes its fresh addresses at the
        /// next directory refresh, the unchanged peers' feeds keep flowing, and the peers that changed follow —
        /// the feeds of audio heard by somebody else elsewhere never get touched.
        /// </summary>
        private void RedistributeMesh(SchedulerEventModel schedulerEvent, string reason)
        {
            // Only a frozen mesh is dissolved. If nothing was frozen, there is nothing to
            // redistribute and push states are left alone.
            long? wasFrozenAt = schedulerEvent.MeshFrozenAtUtcMs;
            if (wasFrozenAt == null)
            {
                return;
            }

            schedulerEvent.MeshFrozenAtUtcMs = null;

            // Only cores already pushed to an ATHERNOW instance are reset to Pending. Pending
            // cores will push anyway, and cores without an instance have no engine to push from.
            IQueryable<SchedulerEventCoreModel> cores = _dbContext.SchedulerEventCore.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value && c.AtherInstanceModelId != null
                                                                                               && c.PushState == SchedulerCorePushState.Pushed);
            // Enumerating the query loads tracked entities, so the state change is only marked
            // here and persists on the next SaveChanges.
            foreach (SchedulerEventCoreModel core in cores)
            {
                core.PushState = SchedulerCorePushState.Pending;
            }

            _logger.LogInformation("Scheduler: event {Guid} participants changed ({Reason}), the mesh will be distributed again and local cores re-pushed", schedulerEvent.EventGuid, reason);
        }
    }
}
