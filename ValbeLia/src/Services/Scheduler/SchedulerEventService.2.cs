using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerEventService
    {
        private AppDbContext _db;
        private ILogger<SchedulerEventService> _logger;
        private SchedulerWorkerSignal? _signal;
        private SchedulerFederationClient? _federationClient;

        /// <summary>
        /// Adds a local or remote participant to an event and records their invitation
        /// as pending. A host, who holds the event, does this itself; anyone else asks
        /// the admin to, which is the same rule as <see cref="EditProblem"/>. The new
        /// invitation is Pending, so the outbox speaks it, and the nudge gets there now.
        /// </summary>
        public async Task<SchedulerEventResult> InviteParticipant(long eventId, SchedulerInviteInputDto invite, string? actor, CancellationToken cancellationToken)
        {
            SchedulerEventModel? schedulerEvent = await _db.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
            if (schedulerEvent == null)
            {
                return SchedulerEventResult.Fail("no such event");
            }

            // The outbox stops chasing an event past its end, so an invitation added then
            // would sit Pending for ever.
            if (schedulerEvent.Status == SchedulerEventStatus.Cancelled || schedulerEvent.Status == SchedulerEventStatus.Ended
                || Now() >= schedulerEvent.EndUtcMs)
            {
                return SchedulerEventResult.Fail("this event can no longer take new participants");
            }

            // The address is checked before any lookup, since AddInvitee and the relay both depend
            // on it.
            if (string.IsNullOrWhiteSpace(invite.BaseUrl))
            {
                return SchedulerEventResult.Fail("an invitation needs the participant's address");
            }

            SchedulerParticipantModel? localParticipant = await _db.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
            if (localParticipant == null)
            {
                return SchedulerEventResult.Fail("this admin has no scheduler participant configured");
            }

            // A non-administrator never touches the local roster here; the change is only relayed
            // to the admin.
            if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            {
                string? problem = await EditProblem(schedulerEvent, "invite others", cancellationToken);
                if (problem != null)
                {
                    return SchedulerEventResult.Fail(problem);
                }

                // The relay's result is returned as it stands, and nothing is saved locally on
                // this path.
                return await RelayToAdministrator(schedulerEvent, localParticipant, new SchedulerFederationRequestChangeDto
                {
                    EventGuid = schedulerEvent.EventGuid,
                    RequestingParticipant = SchedulerFederationClient.Describe(localParticipant),
                    Kind = SchedulerFederationChangeKind.Invite,
                    TargetBaseUrl = invite.BaseUrl
                }, cancellationToken);
            }

            (SchedulerParticipantModel? peer, bool added) = await AddInvitee(schedulerEvent, localParticipant, invite, cancellationToken);
            if (peer != null && added)
            {
                // The activity names the actor everywhere the event travels, so a peer can
                // say who did the inviting rather than only that something was added.
                string inviter = actor ?? localParticipant.Name;
                // Without an actor, the local participant's name stands in as the inviter.
                SchedulerActivity.Share(_db, schedulerEvent, SchedulerEventChangeType.Invite, inviter, inviter + " invited " + peer.Name, actor == null, null);
            }
            else
            {
                // This path covers a self-invite and a repeat invite. No activity is shared for
                // these, but the audio flag may still have changed above.
                SchedulerFederationIngestService.RosterChanged(schedulerEvent);
            }
            // One save covers a re-invited row's reset fields and the shared activity.
            await _db.SaveChangesAsync(cancellationToken);
            // The nudge comes only after the save, so the outbox finds the Pending row when it
            // looks.
            _signal?.Nudge();

            return SchedulerEventResult.Ok(eventId);
        }

        /// <summary>
        /// Puts a participant's invitation back to Pending, so the outbox delivers it
        /// again. An invitation that has already been answered has no business being
        /// resent.
        /// </summary>
        public async Task<SchedulerEventResult> ResendInvite(long eventId, long participantId, CancellationToken cancellationToken = default)
        {
            SchedulerEventModel? schedulerEvent = await _db.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
            // This pattern fails both when the event is missing and when it came from elsewhere,
            // with the same message.
            if (schedulerEvent is not { IsRemoteOrigin: false })
            {
                return SchedulerEventResult.Fail("only the host sends invitations");
            }

            SchedulerEventParticipantModel? eventParticipant = await _db.SchedulerEventParticipant
                .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == participantId, cancellationToken);
            if (eventParticipant == null)
            {
                return SchedulerEventResult.Fail("that participant was not invited to this event");
            }

            switch (eventParticipant.InviteStatus)
            {
                // Failed is reset the same way as Pending, and the old error is cleared. Accepted,
                // Rejected and Left fall to the default and are refused.
                case SchedulerParticipantInviteStatus.Pending:
                case SchedulerParticipantInviteStatus.Failed:
                    eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Pending;
                    eventParticipant.LastError = null;
                    await _db.SaveChangesAsync(cancellationToken);
                    _signal?.Nudge();
                    return SchedulerEventResult.Ok(eventId);

                default:
                    return SchedulerEventResult.Fail("that participant has already answered");
            }
        }

        /// <summary>
        /// Records one invitation for the organisation found at the invited address.
        /// </summary>
        private async Task<(SchedulerParticipantModel? peer, bool added)> AddInvitee(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, SchedulerInviteInputDto invite, CancellationToken cancellationToken)
        {
            SchedulerParticipantModel peer = await ResolvePeerByAddress(invite.BaseUrl, cancellationToken);
            // Resolving the address to ourselves adds nothing and returns no peer.
            if (peer.Id == localParticipant.Id)
            {
                // You are already on your own event.
                return (null, false);
            }

            SchedulerEventParticipantModel? existing = await _db.SchedulerEventParticipant
                .FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id && s.SchedulerParticipantModelId == peer.Id, cancellationToken);
            if (existing != null)
            {
                // Inviting an organisation that has been asked off again brings it back,
                // rather than leaving it Left for ever. An invitation that is still
                // pending, or that was accepted, is already as asked.
                existing.CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio;
                switch (existing.InviteStatus)
                {
                    case SchedulerParticipantInviteStatus.Left:
                    case SchedulerParticipantInviteStatus.Rejected:
                        existing.InviteStatus = SchedulerParticipantInviteStatus.Pending;
                        // A brought-back invitation gets an order above every current one, rather
                        // than keeping its old place.
                        existing.InviteOrder = await NextInviteOrder(schedulerEvent, cancellationToken);
                        existing.CancelDeliveredAtUtcMs = null;
                        existing.RejectReason = null;
                        existing.LastError = null;
                        existing.Acknowledged = false;
                        existing.AcknowledgeDelivered = false;
                        return (peer, true);

                    default:
                        return (peer, false);
                }
            }

            _db.SchedulerEventParticipant.Add(new SchedulerEventParticipantModel {
                SchedulerEventModelId = schedulerEvent.Id.Value,
                SchedulerParticipantModelId = peer.Id.Value,
                InviteStatus = SchedulerParticipantInviteStatus.Pending,
                CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio,
                InviteOrder = await NextInviteOrder(schedulerEvent, cancellationToken)
            });
            // A database query does not see an Add that has not been saved yet, so saving here
            // lets the next NextInviteOrder count this row. It also means a new invitation stays
            // stored even if the caller's later save fails.
            await _db.SaveChangesAsync(cancellationToken);

            return (peer, true);
        }

        private async Task<int> NextInviteOrder(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            // The int? cast makes MaxAsync return null instead of throwing when the event has no
            // participants yet, so the first invitation gets order 1. With orders 1, 2 and 5 the
            // next is 6.
            int highest = await _db.SchedulerEventParticipant
                .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .MaxAsync(s => (int?)s.InviteOrder, cancellationToken) ?? 0;

            return highest + 1;
        }

        /// <summary>
        /// The one rule for what an organisation may change about an event: every
        /// organisation may do it while the administrator leaves the event unlocked,
        /// and once it locks, only its own administrator may. The two things a guest
        /// could have locked out, the lock button and the remove button, both come back
        /// to this.
        /// </summary>
        private async Task<string?> EditProblem(SchedulerEventModel schedulerEvent, string what, CancellationToken cancellationToken)
        {
            // A missing local entry passes a null status to CanEdit.
            SchedulerEventParticipantModel? localEventParticipant = await LocalEventParticipant(schedulerEvent.Id!.Value, cancellationToken);
            if (SchedulerAdministration.CanEdit(schedulerEvent, localEventParticipant?.InviteStatus))
            {
                return null;
            }

            // When editing is refused, the message depends on whether the lock caused it.
            return schedulerEvent.IsLocked
                ? "the event admin has locked this event, so only it can " + what
                : "accept the invitation before you " + what;
        }

        /// <summary>
        /// Sends one change to the organisation that administrates the event. If it has
        /// moved, the answer carries who is administrating now, and the question is asked
        /// again at that address, so a change made against a host that has left does not
        /// simply fail.
        /// </summary>
        private async Task<SchedulerEventResult> RelayToAdministrator(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, SchedulerFederationRequestChangeDto request, CancellationToken cancellationToken)
        {
            if (_federationClient == null)
            {
                return SchedulerEventResult.Fail("this admin cannot reach the event admin right now");
            }

            SchedulerParticipantModel? administrator = await _db.SchedulerParticipant.FirstOrDefaultAsync(p => p.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);
            // This also fails when the origin participant is missing altogether.
            if (string.IsNullOrWhiteSpace(administrator?.BaseUrl))
            {
                return SchedulerEventResult.Fail("the event admin has no address to reach it on");
            }

            SchedulerFederationCallResult result = await _federationClient.SendRequestChange(administrator.BaseUrl, request, cancellationToken);
            // The new admin is retried only once, and only if Adopt accepts it. The adoption is
            // saved before the retry, so it persists even when the second request fails.
            if (!result.Success && result.CurrentAdministrator != null && await SchedulerAdministration.Adopt(_db, schedulerEvent, result.CurrentAdministrator, cancellationToken))
            {
                await _db.SaveChangesAsync(cancellationToken);
                _logger.LogInformation("Scheduler: event {Guid} has a new admin, {Admin}; asking it instead", schedulerEvent.EventGuid, result.CurrentAdministrator.Name);
                result = await _federationClient.SendRequestChange(result.CurrentAdministrator.BaseUrl, request, cancellationToken);
            }

            if (result.Success)
            {
                return SchedulerEventResult.Ok(schedulerEvent.Id);
            }

            // The "could not be reached" prefix is added only when the call never got an answer.
            // Otherwise the admin's own message is passed on unchanged.
            return SchedulerEventResult.Fail(result.Unreachable
                ? "the event admin could not be reached: " + result.Message
                : result.Message);
        }

        /// <summary>Our own entry in an event's participant list, whichever role it holds.</summary>
        private async Task<SchedulerEventParticipantModel?> LocalEventParticipant(long eventId, CancellationToken cancellationToken)
        {
            SchedulerParticipantModel? localParticipant = await _db.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

            return localParticipant == null
                ? null
                : await _db.SchedulerEventParticipant.FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value, cancellationToken);
        }

        /// <summary>
        /// Our published feeds, rendered as one string: a change to the shape shows as a
        /// changed string, and nobody has to add a column for it.
        /// </summary>
        private async Task<string> DescribeLocalFeeds(long eventId, long localParticipantId, CancellationToken cancellationToken)
        {
            var lines = await _db.SchedulerEventFeed
                .Where(f => f.SchedulerEventModelId == eventId && f.PublisherSchedulerParticipantModelId == localParticipantId)
                .Select(f => f.FeedKey + "|" + f.Label + "|" + f.PartyLineKey)
                .ToListAsync(cancellationToken);

            // Ordinal sorting makes the string independent of the order the database returns rows
            // in, so the same feeds always give the same string. For example, rows "b|..." and
            // "a|..." give "a|...;b|...".
            lines.Sort(StringComparer.Ordinal);

            return string.Join(";", lines);
        }

        // Builds a sanitized, canonical string of tags for the database, trimming leading "#" and joining words inside a tag with "-".

        public static string? JoinTags(IEnumerable<string>? tags)
        {
            if (tags == null)
            {
                return null;
            }

            // Leading "#" is trimmed after the spaces, so "# live" becomes "-live", not "live".
            // Example: [" #Live Show", "live-show", "##"] gives "Live-Show": the repeat differs
            // only in case, so the first spelling is kept, and "##" trims to nothing and is
            // dropped.
            string joined = string.Join(" ", tags.Select(t => t.Trim().TrimStart('#').Replace(" ", "-")).Where(t => t.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));

            // No usable tags are stored as null, never as an empty string.
            return joined.Length == 0 ? null : joined;
        }

        /// <summary>
        /// Splitting on single spaces reverses JoinTags, which turned every space inside a tag into
        /// "-". A null or blank value gives an empty list, never null.
        /// </summary>
        public static List<string> SplitTags(string? tags)
        {
            return string.IsNullOrWhiteSpace(tags)
                ? new List<string>()
                : tags.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>Called by a guest on its own admin, telling it not to take part in the event its admin invited it to.</summary>
        public async Task<SchedulerEventResult> RejectInvite(long eventId, string? reason = null, CancellationToken cancellationToken = default)
        {
            SchedulerParticipantModel? localParticipant = await _db.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
            SchedulerEventParticipantModel? eventParticipant = localParticipant == null
                ? null
                : await _db.SchedulerEventParticipant.FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value, cancellationToken);
            if (eventParticipant == null)
            {
                return SchedulerEventResult.Fail("this participant was not invited to that event");
            }

            // Carried back to the host alongside the rejection, so the event shows what
            // turned the invitation down rather than only that it did.
            eventParticipant.RejectReason = string.IsNullOrWhiteSpace(reason)
                ? null
                : reason.Trim()[..Math.Min(256, reason.Trim().Length)];

            // RejectReason is already set on the tracked row before an accepted invitation is
            // handed to LeaveEvent instead of being rejected.
            if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Accepted)
            {
                return await LeaveEvent(eventId, cancellationToken);
            }

            // Only core rows that carry a AtherInstanceModelId are removed; the others stay.
            List<SchedulerEventCoreModel> remoteConfigurations = await _db.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
                .ToListAsync(cancellationToken);
            _db.SchedulerEventCore.RemoveRange(remoteConfigurations);

            List<SchedulerEventSiteModel> remoteEndpoints = await _db.SchedulerEventSite
                .Where(r => r.SchedulerEventModelId == eventId)
                .ToListAsync(cancellationToken);
            _db.SchedulerEventSite.RemoveRange(remoteEndpoints);

            // Only feeds published by this organisation are removed. Sites and receive bindings go
            // for the whole event.
            List<SchedulerEventFeedModel> remoteFeeds = await _db.SchedulerEventFeed
                .Where(f => f.SchedulerEventModelId == eventId && f.PublisherSchedulerParticipantModelId == eventParticipant.SchedulerParticipantModelId)
                .ToListAsync(cancellationToken);
            _db.SchedulerEventFeed.RemoveRange(remoteFeeds);

            List<SchedulerEventReceiveModel> receiveBindings = await _db.SchedulerEventReceive
                .Where(r => r.SchedulerEventModelId == eventId)
                .ToListAsync(cancellationToken);
            _db.SchedulerEventReceive.RemoveRange(receiveBindings);

            // The removals and the status change are written by the one save below, so they land
            // together.
            eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
            eventParticipant.RespondedAtUtcMs = Now();
            await _db.SaveChangesAsync(cancellationToken);
            _signal?.Nudge();

            return SchedulerEventResult.Ok(eventId);
        }
    }
}
