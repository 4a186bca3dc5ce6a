using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Drives the lifecycle of a federated event after its owner creates it: extends, cancels, hands
    /// over administratorship, and (via the housekeeping timer) promotes the default participant once
    /// the administrator has gone missing.
    ///
    /// <para>
    /// Every mutation that the administrator makes is a system transaction: the orchestrator applies it
    /// to its own core, records a SchedulerEventChange, and fans that change out to the other
    /// participants over the signed federation channel.
    /// </para>
    /// </summary>
    public partial class SchedulerEventOrchestrator
    {
        private readonly AppDbContext _db;
        private readonly SchedulerFederationClient _federation;
        private readonly ILogger<SchedulerEventOrchestrator> _logger;

        public SchedulerEventOrchestrator(
            AppDbContext db,
            SchedulerFederationClient federation,
            ILogger<SchedulerEventOrchestrator> logger
        )
        {
            _db = db;
            _federation = federation;
            _logger = logger;
        }

        // ---- Extend / cancel -------------------------------------------------------------

        public async Task ExtendAsync(
            SchedulerEventModel schedulerEvent,
            long durationSeconds,
            CancellationToken cancellationToken
        )
        {
            // The event's existing start is sent unchanged together with the new duration.
            await RunAdministratorTransactionAsync(
                schedulerEvent,
                client => client.ExtendEvent(schedulerEvent.EventGuid, schedulerEvent.StartUtcMs, durationSeconds, cancellationToken),
                new SchedulerFederationExtendedDto
                {
                    EventGuid = schedulerEvent.EventGuid,
                    StartUtcMs = schedulerEvent.StartUtcMs,
                    DurationSeconds = durationSeconds
                },
                cancellationToken
            );
        }

        public async Task CancelAsync(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            await RunAdministratorTransactionAsync(
                schedulerEvent,
                client => client.CancelEvent(schedulerEvent.EventGuid, cancellationToken),
                new SchedulerFederationCancelledDto { EventGuid = schedulerEvent.EventGuid },
                cancellationToken
            );
        }

        /// <summary>
        /// Re-sends the change a participant missed, for one participant that can now be reached again.
        /// Called when a participant reports in with ReportAlive.
        /// </summary>
        public async Task ResendChangeAsync(SchedulerEventModel schedulerEvent, Guid participantGuid, CancellationToken cancellationToken)
        {
            // Only events whose administrator has changed have anything to resend.
            if (schedulerEvent.AdministratorChangedGuid == null)
                return;

            SchedulerEventParticipantModel? entry = await _db
                .SchedulerEventParticipant.Where(s =>
                    s.SchedulerEventModelId == schedulerEvent.Id && s.InviteStatus == SchedulerInviteStatus.Accepted
                )
                .Join(_db.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id,
                    (s, participant) => new { EventParticipant = s, Participant = participant })
                .Where(x => x.Participant.Guid == participantGuid)
                .Select(x => x.EventParticipant)
                .FirstOrDefaultAsync(cancellationToken);

            // A participant already told, or one with no address to reach it at, gets nothing.
            if (entry == null || entry.AdministratorChangeDeliveredAtUtcMs != null || entry.Participant.BaseUrl == null)
                return;

            // The former administrator is looked up only when one is recorded. Otherwise it is
            // described as null.
            await DeliverAdministratorChangedAsync(
                schedulerEvent,
                entry,
                schedulerEvent.HandedOverFromSchedulerParticipantModelId != null
                    ? await _db.SchedulerParticipant.FindAsync(schedulerEvent.HandedOverFromSchedulerParticipantModelId)
                    : null,
                await _db.SchedulerParticipant.FindAsync(schedulerEvent.HandedOverToSchedulerParticipantModelId),
                cancellationToken
            );

            // LastSeen is stamped whatever the delivery outcome, because the participant has just
            // reported in.
            entry.Participant.LastSeenAtUtcMs = Now();
            await _db.SaveChangesAsync(cancellationToken);
        }

        private async Task RunAdministratorTransactionAsync(
            SchedulerEventModel schedulerEvent,
            Func<AudioEngineGrpcClient, Task<SchedulerCoreCallResult>> apply,
            SchedulerFederationChangeRequestDto changeRequest,
            CancellationToken cancellationToken
        )
        {
            // A fresh audio-engine client is built for every transaction.
            SchedulerCoreCallResult callResult = await apply(new AudioEngineGrpcClient());

            // The core is unreachable: nothing happened locally and nothing is broadcast. The
            // administrator keeps its change request and tries again later.
            if (callResult.Unreachable)
                throw new SchedulerEventUnavailableException(callResult.Message);

            // Booked once the core has answered. THIS participant is the owner, so its booking is the
            // SchedulerActivity's single writer; the remote acceptors record theirs only when they
            // receive the change.
            SchedulerEventChangeModel change = SchedulerActivity.RecordApplied(_db, schedulerEvent, changeRequest);

            // The booked change is attached only after recording, so recipients receive the same
            // entry this participant stored.
            changeRequest.Change = SchedulerActivity.ToDto(change);

            // The transaction is not offered to the event's own administrator: it already applied the
            // mutation to its own core above.
            await BroadcastChangeAsync(schedulerEvent, changeRequest, excludeParticipantGuid: schedulerEvent.SchedulerEventAdminGuid, cancellationToken);
        }

        // ---- Administratorship hand-over -------------------------------------------------

        public async Task HandOverAsync(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel? localParticipant,
            CancellationToken cancellationToken
        )
        {
            // Callers must set the hand-over target first. A null here throws
            // InvalidOperationException before anything is queried.
            long newAdministratorId = schedulerEvent.HandedOverToSchedulerParticipantModelId!.Value;

            // Everyone that still has to learn about the new administrator. The new administrator
            // itself is left out.
            var pending = await _db
                .SchedulerEventParticipant.Where(s =>
                    s.SchedulerEventModelId == schedulerEvent.Id.Value
                    && s.SchedulerParticipantModelId != newAdministratorId
                    && s.AdministratorChangeDeliveredAtUtcMs == null
                    && (s.InviteStatus == SchedulerInviteStatus.Accepted || s.InviteStatus == SchedulerInviteStatus.Tentative || s.InviteStatus == SchedulerInviteStatus.Delegated || s.InviteStatus == SchedulerInviteStatus.Invited)
                )
                .Join(_db.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id,
                    (s, participant) => new { EventParticipant = s, Participant = participant })
                .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
                .ToListAsync(cancellationToken);

            // When everyone already knows of the new administrator, no further lookups or sends
            // are made.
            if (pending.Count == 0)
                return;

            SchedulerParticipantModel? newAdministrator = await _db.SchedulerParticipant.FirstOrDefaultAsync(
                p => p.Id == newAdministratorId,
                cancellationToken
            );

            // If the new administrator's row is gone, nothing is sent and every pending link stays
            // undelivered.
            if (newAdministrator == null)
                return;

            // This picks the most recent AdministratorChanged entry by AtUtcMs. If none was ever
            // recorded, the DTO goes out with a null Change.
            SchedulerEventChangeModel? change = await _db.SchedulerEventChange
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value && c.ChangeType == SchedulerEventChangeKind.AdministratorChanged)
                .OrderByDescending(c => c.AtUtcMs)
                .FirstOrDefaultAsync(cancellationToken);

            var dto = new SchedulerFederationAdministratorChangedDto
            {
                EventGuid = schedulerEvent.EventGuid,
                FormerAdministrator = Describe(localParticipant),
                NewAdministrator = Describe(newAdministrator),
                Change = change == null ? null : SchedulerActivity.ToDto(change)
            };

            foreach (var d in pending)
            {
                SchedulerFederationCallResult result = await _federation.SendAdministratorChanged(
                    d.Participant.BaseUrl!,
                    dto,
                    cancellationToken
                );

                // An unreachable participant keeps a null delivery stamp, so a later hand-over or
                // its next ReportAlive tries again. LastSeen is left alone.
                if (result.Unreachable)
                {
                    d.EventParticipant.LastError = $"not told of the new event admin yet: {result.Message}";
                    continue;
                }

                // A refusal still counts as delivered, so the participant is not asked again. The
                // refusal text stays in LastError.
                d.EventParticipant.AdministratorChangeDeliveredAtUtcMs = Now();
                d.EventParticipant.LastError = result.Success ? null : $"refused the new event admin: {result.Message}";
                d.Participant.LastSeenAtUtcMs = Now();
            }

            // One save covers the delivery stamps, errors and LastSeen values of every participant
            // in the loop.
            await _db.SaveChangesAsync(cancellationToken);
        }

        // ---- Applying the events other participants send us -------------------------------

        /// <summary>Applies a change another participant broadcast, when a participant has no core of its own.</summary>
        public async Task ApplyReceivedChangeAsync(
            SchedulerEventModel schedulerEvent,
            SchedulerFederationChangeRequestDto request,
            CancellationToken cancellationToken
        )
        {
            // No local core (the core is disabled or absent): this participant still has its own
            // transaction record, so it books what it learned as it learns it.
            SchedulerActivity.RecordReceived(_db, schedulerEvent, request);

            // Party-line recipes are applied before the status changes and before the single save
            // below.
            foreach (SchedulerPartyLineRecipe recipient in await LocalPartyLineRecipesAsync(schedulerEvent, cancellationToken))
            {
                await RosterReconciler.ApplyRecipeAsync(_db, schedulerEvent, recipient, Now(), cancellationToken);
            }

            // Only an EventCancelled change alters the status. Every other kind leaves it as it
            // was.
            schedulerEvent.Status = changeRequestIsCancellation(request)
                ? (long)SchedulerEventStatus.Cancelled
                : schedulerEvent.Status;

            // Any received change, cancellation or not, refreshes ModifiedAtUtcMs. That stamp
            // feeds the administrator's proof-of-life reckoning elsewhere.
            schedulerEvent.ModifiedAtUtcMs = Now();

            await _db.SaveChangesAsync(cancellationToken);
        }

        private static bool changeRequestIsCancellation(SchedulerFederationChangeRequestDto request)
        {
            return request.Kind == SchedulerEventChangeKind.EventCancelled;
        }

        public async Task ApplyReleaseResumptionAsync(
            SchedulerEventModel schedulerEvent,
            Guid recipientGuid,
            CancellationToken cancellationToken
        )
        {
            SchedulerEventParticipantModel? entry = await _db
                .SchedulerEventParticipant.Where(s =>
                    s.SchedulerEventModelId == schedulerEvent.Id && s.InviteStatus == SchedulerInviteStatus.Accepted
                )
                .Join(_db.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id,
                    (s, participant) => new { EventParticipant = s, Participant = participant })
                .Where(x => x.Participant.Guid == recipientGuid)
                .Select(x => x.EventParticipant)
                .FirstOrDefaultAsync(cancellationToken);

            // An unknown or not-accepted recipient does not stop the local resumption and release
            // below. Only the link bookkeeping is skipped.
            if (entry != null)
            {
                RosterReconciler.MarkResumptionSortedOut(entry);
            }

            await RosterReconciler.ApplyLocalResumptionAndReleaseAsync(
                _db,
                schedulerEvent,
                new SchedulerPairing.EventResource(
                    EntityType.Endpoint,
                    schedulerEvent.SourceEntityId,
                    schedulerEvent.SourceSessionId,
                    schedulerEvent.SourceChannelIndex
                ),
                Now(),
                cancellationToken
            );

            if (entry != null)
            {
                entry.Participant.LastSeenAtUtcMs = Now();
            }

            await _db.SaveChangesAsync(cancellationToken);
        }

        // ---- Housekeeping actions (driven by the timer) ----------------------------------

        /// <summary>Promotes the default participant to event administrator after the configured grace period has elapsed without contact with the current one.</summary>
        public async Task<bool> PromoteDefaultParticipantIfGoneAsync(
            SchedulerEventModel schedulerEvent,
            SchedulerAdministratorTimingDefaults timing,
            CancellationToken cancellationToken
        )
        {
            // A false result means nothing was changed or sent.
            if (!schedulerEvent.NeedsEventAdmin || schedulerEvent.DefaultParticipantModelId == null)
                return false;

            // A default participant that already holds the hand-over needs nothing more. This also
            // keeps every later timer tick from promoting it again.
            if (schedulerEvent.DefaultParticipantModelId == schedulerEvent.HandedOverToSchedulerParticipantModelId)
                return false;

            // Never hand administrator rights to a participant that could not be told: it would hold
            // exclusive party-line keys (and, once it stops, be the promoted successor) while thinking
            // it is just a member. Waiting for the gone deadline is the lesser harm.
            SchedulerEventParticipantModel? candidateLink = await _db.SchedulerEventParticipant.FirstOrDefaultAsync(
                s => s.SchedulerEventModelId == schedulerEvent.Id
                    && s.SchedulerParticipantModelId == schedulerEvent.DefaultParticipantModelId,
                cancellationToken
            );

            // This only holds back a candidate that accepted the event and was never told of an
            // earlier administrator change. A candidate with no link row, or one that never
            // accepted, passes this check.
            if (candidateLink?.AcceptedAtUtcMs != null && candidateLink.AdministratorChangeDeliveredAtUtcMs == null)
                return false;

            // One instant is used both as the fallback last-heard time and for the expiry check.
            long now = Now();

            long administratorLastHeard;

            if (schedulerEvent.HandedOverToSchedulerParticipantModelId == null)
            {
                // Before any hand-over, the clock starts at the event start.
                // With start 10_000 it is 10_000, whatever now is.
                administratorLastHeard = schedulerEvent.StartUtcMs;
            }
            else
            {
                SchedulerParticipantModel? administrator = await _db.SchedulerParticipant.FirstOrDefaultAsync(
                    p => p.Id == schedulerEvent.HandedOverToSchedulerParticipantModelId,
                    cancellationToken
                );

                // After a hand-over, the last proof of life comes from the event's last
                // modification and the new administrator's LastSeenAtUtcMs. That row may be
                // missing, in which case null is passed.
                administratorLastHeard = SchedulerTimingMath.InstantOfLastProofOfLife(
                    schedulerEvent.ModifiedAtUtcMs,
                    administrator?.LastSeenAtUtcMs
                );
            }

            // The per-event override, when set, is passed alongside the timing defaults to decide
            // the grace period.
            if (!SchedulerTimingMath.AdministratorGoneExpired(
                    administratorLastHeard,
                    now,
                    schedulerEvent.AdministratorGoneAfterOverrideSeconds,
                    timing
                ))
            {
                return false;
            }

            var changeRequest = new SchedulerFederationChangeRequestDto
            {
                EventGuid = schedulerEvent.EventGuid,
                Kind = SchedulerEventChangeKind.AdministratorChanged,
                NewAdministratorModelId = schedulerEvent.DefaultParticipantModelId
            };

            // The promotion is saved before anything is sent. A failed broadcast does not undo it,
            // and the next tick returns early at the hand-over check.
            schedulerEvent.HandedOverToSchedulerParticipantModelId = schedulerEvent.DefaultParticipantModelId;

            await _db.SaveChangesAsync(cancellationToken);

            // No core here to carry the change out, so every other participant has to be reached over
            // the federation channel.
            await BroadcastChangeAsync(
                schedulerEvent,
                changeRequest,
                excludeParticipantGuid: schedulerEvent.SchedulerEventAdminGuid,
                cancellationToken
            );

            SchedulerParticipantModel? localParticipant = await _db.SchedulerParticipant.FirstOrDefaultAsync(
                p => p.IsLocal,
                cancellationToken
            );

            // This must come after HandedOverToSchedulerParticipantModelId is set and saved.
            // HandOverAsync reads it with a null-forgiving Value.
            await HandOverAsync(schedulerEvent, localParticipant, cancellationToken);

            return true;
        }

        // ---- Shared plumbing --------------------------------------------------------------

        private async Task BroadcastChangeAsync(
            SchedulerEventModel schedulerEvent,
            SchedulerFederationChangeRequestDto change,
            Guid? excludeParticipantGuid,
            CancellationToken cancellationToken
        )
        {
            // Missed changes are replayed in order, so decisions derived from the change register (a
            // freshly freed party-line key, say) are taken against the same state everywhere.
            var recipients = await _db
                .SchedulerEventParticipant.Where(s =>
                    s.SchedulerEventModelId == schedulerEvent.Id && s.InviteStatus == SchedulerInviteStatus.Accepted
                )
                .Join(_db.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id,
                    (s, participant) => new { EventParticipant = s, Participant = participant })
                .Where(x => !x.Participant.IsLocal
                            && x.Participant.BaseUrl != null
                            && (excludeParticipantGuid == null || x.Participant.Guid != excludeParticipantGuid))
                .Select(x => new { x.EventParticipant, x.Participant })
                .ToListAsync(cancellationToken);

            // A participant counts as seen only if it answered. An unreachable one does not stop
            // delivery to the others.
            foreach (var recipient in recipients)
            {
                bool delivered = await DeliverChangeWithPendingReplayAsync(
                    schedulerEvent,
                    recipient.EventParticipant,
                    change,
                    recipient.Participant.BaseUrl!,
                    cancellationToken
                );

                if (delivered)
                    recipient.Participant.LastSeenAtUtcMs = Now();
            }

            // A single save persists the confirmed markers, errors and LastSeen values for all
            // recipients.
            await _db.SaveChangesAsync(cancellationToken);
        }

        private async Task DeliverAdministratorChangedAsync(
            SchedulerEventModel schedulerEvent,
            SchedulerEventParticipantModel entry,
            SchedulerParticipantModel? formerAdministrator,
            SchedulerParticipantModel? newAdministrator,
            CancellationToken cancellationToken
        )
        {
            SchedulerEventChangeModel? change = await _db.SchedulerEventChange
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id && c.ChangeType == SchedulerEventChangeKind.AdministratorChanged)
                .OrderByDescending(c => c.AtUtcMs)
                .FirstOrDefaultAsync(cancellationToken);

            var dto = new SchedulerFederationAdministratorChangedDto
            {
                EventGuid = schedulerEvent.EventGuid,
                FormerAdministrator = Describe(formerAdministrator),
                NewAdministrator = Describe(newAdministrator),
                Change = change == null ? null : SchedulerActivity.ToDto(change)
            };

            SchedulerFederationCallResult outcome = await _federation.SendAdministratorChanged(
                entry.Participant.BaseUrl!,
                dto,
                cancellationToken
            );

            // An unreachable participant keeps a null stamp so ResendChangeAsync can retry it. Any
            // answer, a refusal included, marks it delivered and stores the reply message.
            entry.AdministratorChangeDeliveredAtUtcMs = outcome.Unreachable ? (long?)null : Now();
            entry.LastError = outcome.Unreachable ? $"told of the new event admin when it reports in: {outcome.Message}" : outcome.Message;
        }

        private async Task<bool> DeliverChangeWithPendingReplayAsync(
            SchedulerEventModel schedulerEvent,
            SchedulerEventParticipantModel entry,
            SchedulerFederationChangeRequestDto change,
            string baseUrl,
            CancellationToken cancellationToken
        )
        {
            // A participant that missed earlier changes is brought up to date first, in order.
            List<SchedulerEventChangeModel> missed = await _db
                .SchedulerEventChange.Where(c =>
                    c.SchedulerEventModelId == schedulerEvent.Id && c.AtUtcMs > entry.LastConfirmedChangeAtUtcMs
                )
                .OrderBy(c => c.AtUtcMs)
                .ToListAsync(cancellationToken);

            // Only changes strictly later than the last confirmed one are replayed, oldest first.
            foreach (SchedulerEventChangeModel missedChange in missed)
            {
                SchedulerFederationChangeRequestDto replay = new SchedulerFederationChangeRequestDto
                    {
                        EventGuid = schedulerEvent.EventGuid,
                        Kind = missedChange.ChangeType,
                        Change = SchedulerActivity.ToDto(missedChange)
                    };

                SchedulerRemoteChangeResult outcome = await _federation.SendChange(baseUrl, replay, cancellationToken);

                // Replay stops at the first unreachable answer. LastConfirmedChangeAtUtcMs keeps
                // the last confirmed change, so the next attempt resumes from there.
                if (outcome.Status == SchedulerRemoteChangeStatus.Unreachable)
                    return false;

                // A change the participant would not accept (a changed routing rule, to take one) is
                // skipped: recording it confirmed would go on skipping it forever. It is flagged on the
                // participant link for the administrator to see, and replay moves on.
                if (outcome.Status == SchedulerRemoteChangeStatus.Declined)
                {
                    entry.LastError = $"declined a past change: {outcome.Message}";
                    continue;
                }

                // The confirmed marker advances only for accepted changes, and a success clears
                // any earlier error.
                entry.LastConfirmedChangeAtUtcMs = missedChange.AtUtcMs;
                entry.LastError = null;
            }

            // The result is true whenever the participant answered, even if every change was
            // declined or nothing was missed.
            return true;
        }

        private async Task<List<SchedulerPartyLineRecipe>> LocalPartyLineRecipesAsync(
            SchedulerEventModel schedulerEvent,
            CancellationToken cancellationToken
        )
        {
            // An administrator that is also a participant of its own event seats its own keys. An
            // administrator that is not one still has to drop the ones it granted away from keys that
            // are no longer exclusive, or it would keep them forever.
            var resources = await _db
                .SchedulerEventResourceBinding.Where(b => b.SchedulerEventModelId == schedulerEvent.Id)
                .Join(_db.SchedulerSiteResource, b => b.SchedulerSiteResourceModelId, r => r.Id,
                    (b, r) => new { Binding = b, Resource = r })
                .Where(j => j.Resource.Id != null)
                .ToListAsync(cancellationToken);

            // Each distinct resource is named once, however many bindings refer to it.
            var names = new Dictionary<long, string>();
            foreach (var j in resources)
            {
                long id = j.Resource.Id!.Value;
                if (!names.ContainsKey(id))
                {
                    names[id] = await LocalMemberNaming.ResolveAsync(_db, schedulerEvent.Id, j.Resource.EntityType, id);
                }
            }

            long eventCoreId = SchedulerPairing.EventCoreId(schedulerEvent);

            return resources
                .SelectMany(j => SchedulerPairing
                    .ExpandDuplex(j.Resource.EntityType, j.Binding.Inbound, j.Binding.Outbound)
                    .Select(half => new
                    {
                        j.Binding.PartyLineKey,
                        MemberName = names[j.Resource.Id!.Value],
                        half.Kind,
                        j.Resource.SessionId,
                        j.Resource.ChannelIndex,
                        half.Inbound,
                        half.Outbound,
                        j.Binding.ExclusionKeys
                    }))
                .Select(r => new SchedulerPartyLineRecipe(
                    r.PartyLineKey,
                    r.MemberName,
                    r.Kind,
                    r.SessionId,
                    r.ChannelIndex,
                    r.Inbound,
                    r.Outbound,
                    r.ExclusionKeys
                ))
                .ToList();
        }

        private static SchedulerFederationParticipantDescriptionDto? Describe(SchedulerParticipantModel? participant)
        {
            return participant == null
                ? null
                : new SchedulerFederationParticipantDescriptionDto
                {
                    Guid = participant.Guid,
                    DisplayName = participant.DisplayName,
                    BaseUrl = participant.BaseUrl
                };
        }

        /// <summary>
        /// These are Unix epoch milliseconds in UTC, the unit used by every AtUtcMs field here.
        /// </summary>
        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
