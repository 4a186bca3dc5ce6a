using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Database;
using ValbeLia.Services.Federation;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Linq;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Runs the local half of an event's life: keeps the local participant's federation records
/// (cores, participant state, feed scopes, roster, party lines) up to date and answers the
/// federation calls that change them.
/// </summary>
public partial class SchedulerEventOrchestrator
{
    /// <summary>
    /// Sends the local participant's pending acknowledgement or answer for an event to the
    /// participant that started it, and records how that participant responded.
    /// </summary>
    public async Task DriveOpenEventAsync(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
    {
        SchedulerEventParticipantModel? localLink = await _db.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value && s.SchedulerParticipantModelId == localParticipant.Id!.Value, cancellationToken);
        if (localLink == null || localLink.InviteStatus is SchedulerParticipantInviteStatus.Aborted or SchedulerParticipantInviteStatus.Rejected)
            return;    // not a participant, or no longer taking part

        SchedulerParticipantModel? origin = await _db.SchedulerParticipant.FirstOrDefaultAsync(s => s.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);
        if (origin == null || string.IsNullOrWhiteSpace(origin.BaseUrl))
            return;

        if (localLink.InviteStatus == SchedulerParticipantInviteStatus.Invited)
        {
            // The acknowledgement of the invitation is retried until the host answers it.
            if (!localLink.Acknowledged || localLink.AcknowledgeDelivered)
                return;

            SchedulerFederationCallResult result = await _federation.SendAcknowledge(origin.BaseUrl, new SchedulerFederationAcknowledgeDto
            {
                EventGuid = schedulerEvent.EventGuid,
                Participant = Describe(localParticipant)
            }, cancellationToken);

            // When this returns true, nothing is recorded on this link in this call.
            if (await FollowedToNewAdministrator(schedulerEvent, origin, result, cancellationToken))
                return;

            // Answered the acknowledgement or not; stop retrying unless the host could not
            // be reached, in which case it will be tried again.
            localLink.AcknowledgeDelivered = !result.Unreachable;
            localLink.LastError = result.Success ? null : result.Message;
            await _db.SaveChangesAsync(cancellationToken);
            return;
        }

        // Nothing here marks an answer as sent, so it goes out again on each call while the status
        // stays Accepted or Left.
        if (localLink.InviteStatus is not (SchedulerParticipantInviteStatus.Accepted or SchedulerParticipantInviteStatus.Left))
            return;

        // The state and the core are sent together, so they stay in step.
        bool accepted = localLink.InviteStatus == SchedulerParticipantInviteStatus.Accepted;
        // A withdrawal sends no cores and no feeds. Cores are ordered by Id so every send lists
        // them in the same order, and only cores with an instance are sent.
        List<SchedulerFederationCoreDto> cores = accepted
            ? (await _db.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value && c.AtherInstanceModelId != null)
                .OrderBy(c => c.Id)
                .ToListAsync(cancellationToken)).Select(ToFederationCore).ToList()
            : new List<SchedulerFederationCoreDto>();

        SchedulerFederationResponseDto response = new()
        {
            EventGuid = schedulerEvent.EventGuid,
            RespondingParticipant = Describe(localParticipant),
            Accepted = accepted,
            Cores = cores,
            Feeds = accepted
                ? (await routing.FederatedFeeds(schedulerEvent.Id!.Value, cancellationToken)).Where(f => !FeedOfADifferentParticipant(f, localParticipant)).ToList()
                : new List<SchedulerFederationFeedDto>(),
            Reason = accepted ? null : localLink.RejectReason
        };

        SchedulerFederationCallResult result2 = await _federation.SendResponse(origin.BaseUrl, response, cancellationToken);
        if (await FollowedToNewAdministrator(schedulerEvent, origin, result2, cancellationToken))
            return;

        // The host told us the event was already over; there is no taking part in it.
        if (result2.TooLate)
        {
            // Aborted makes the check at the top return on every later call, so nothing more is
            // sent for this event. This is checked before NotAdmitted and applies to a withdrawal
            // as well as an acceptance.
            localLink.InviteStatus = SchedulerParticipantInviteStatus.Aborted;
            localLink.LastError = result2.Message;
            origin.LastSeenAtUtcMs = Now();
            SchedulerActivity.Notify(_db, schedulerEvent, SchedulerEventChangeType.ParticipantUpdated, null, $"accepted here, but {origin.Name} had already ended the event");
            _log.LogWarning("Scheduler: event {Guid} was over at {Participant} before this participant's acceptance arrived, so it is not taking part: {Message}", schedulerEvent.EventGuid, origin.Name, result2.Message);
            await _db.SaveChangesAsync(cancellationToken);
            return;
        }

        // The host refused to let us take part at all (its scheduling forbids it); like a
        // decline by the same administrator, nothing is ever delivered against this link.
        if (result2.NotAdmitted && accepted)
        {
            // Declined also stops all later calls at the top check. A withdrawal that is not
            // admitted skips this and is recorded only as a failure below.
            localLink.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
            localLink.AwaitingHostApproval = false;
            localLink.LastError = result2.Message;
            origin.LastSeenAtUtcMs = Now();
            SchedulerActivity.Notify(_db, schedulerEvent, SchedulerEventChangeType.ParticipantUpdated, origin.Name, $"{origin.Name} did not admit this participant: {result2.Message}");
            _log.LogWarning("Scheduler: {Participant} did not admit this participant to event {Guid}: {Message}", origin.Name, schedulerEvent.EventGuid, result2.Message);
            await _db.SaveChangesAsync(cancellationToken);
            return;
        }

        // An accepted answer says whether the host is still waiting for a decision about it,
        // which to the participant is the difference between being in and still applying.
        if (result2.Success && accepted)
        {
            bool awaitingHostApproval = result2.PendingApproval;
            // The note is added only when waiting first begins, so repeated calls do not add it
            // again.
            if (awaitingHostApproval && !localLink.AwaitingHostApproval)
                SchedulerActivity.Note(_db, schedulerEvent, SchedulerEventChangeType.ParticipantUpdated, origin.Name, $"waiting for {origin.Name} to admit this participant: {result2.Message}");

            // This is set on every successful accepted answer, so a later reply without
            // PendingApproval clears it.
            localLink.AwaitingHostApproval = awaitingHostApproval;
        }

        // LastSeenAtUtcMs moves only on a successful answer or on one of the two refusals above.
        if (result2.Success)
        {
            localLink.LastError = null;
            origin.LastSeenAtUtcMs = Now();
        }
        else
        {
            localLink.LastError = result2.Message;
        }

        await _db.SaveChangesAsync(cancellationToken);
    }
}
