/*
 * Sends the local participant's answer about a scheduler event back to the instance the event came
 * from, and records how delivery went. RespondToOrigin reads the participant's row for the event
 * and the origin participant from the shared context. It then either forwards an outstanding
 * acknowledgement or, for an accepted or rejected invitation, sends a full response through the
 * federation client. Each outcome updates LastError, delivery flags or the origin's last-seen
 * time, and each branch that changes these ends with SaveChangesAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerEventOrchestrator
    {
        #region Answering the instance the event came from

        /// <summary>
        /// Tells the instance that sent the event what the local participant has made of it. A pending invitation
        /// only passes on an acknowledgement that has not been delivered yet. An accepted invitation answers with
        /// the local cores and feeds, and a declined one with the reason it was declined.
        /// </summary>
        private async Task RespondToOrigin(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
        {
            var participant = await context.SchedulerEventParticipant.FirstOrDefaultAsync(
                s => s.SchedulerEventModelId == schedulerEvent.Id.Value
                    && s.SchedulerParticipantModelId == localParticipant.Id.Value, cancellationToken);
            // AcceptedTooLate is final here: once the origin has reported the event over, later
            // calls send nothing more.
            if (participant == null || participant.InviteStatus == SchedulerParticipantInviteStatus.AcceptedTooLate)
                return;

            var origin = await context.SchedulerParticipant.FirstOrDefaultAsync(
                s => s.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);
            // Without an origin row or a usable BaseUrl there is nowhere to send to, so the call
            // returns without saving anything.
            if (origin == null || string.IsNullOrWhiteSpace(origin.BaseUrl))
                return;

            if (participant.InviteStatus == SchedulerParticipantInviteStatus.Invited)
            {
                // The acknowledgement is sent at most until AcknowledgeDelivered is set, so
                // repeated calls don't resend one that already arrived.
                if (participant.Acknowledged && !participant.AcknowledgeDelivered)
                {
                    var acknowledged = await federation.SendAcknowledge(origin.BaseUrl, new SchedulerFederationAcknowledgeDto
                    {
                        EventGuid = schedulerEvent.EventGuid,
                        Participant = Describe(localParticipant),
                    }, cancellationToken);
                    // Only an unreachable origin leaves the flag false and gets a retry on a later
                    // call; a reachable origin that reports failure still counts as delivered,
                    // with its message kept in LastError.
                    participant.AcknowledgeDelivered = !acknowledged.Unreachable;
                    participant.LastError = acknowledged.Success ? null : acknowledged.Message;
                    await context.SaveChangesAsync(cancellationToken);
                }
                return;
            }

            var accepted = participant.InviteStatus == SchedulerParticipantInviteStatus.Accepted;
            // Any other status returns without contacting the origin.
            if (!accepted && participant.InviteStatus != SchedulerParticipantInviteStatus.Rejected)
                return;

            // Only cores with an AtherInstanceModelId set are sent, ordered by Id so the list
            // comes out in the same order on every call; a rejection carries no cores.
            var cores = accepted
                ? await context.SchedulerEventCore
                    .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value && c.AtherInstanceModelId != null)
                    .OrderBy(c => c.Id)
                    .Select(c => new SchedulerFederationCoreDto
                    {
                        PeerKey = c.PeerKey,
                        DisplayName = c.DisplayName,
                        AudioIpAddress = c.AudioIpAddress,
                        PortBase = c.PortBase,
                        PeerIndex = c.PeerIndex,
                    })
                    .ToListAsync(cancellationToken)
                : new List<SchedulerFederationCoreDto>();

            var response = new SchedulerFederationResponseDto
            {
                EventGuid = schedulerEvent.EventGuid,
                RespondingParticipant = Describe(localParticipant),
                Accepted = accepted,
                Cores = cores,
            };
            // Keeps only the feeds where SchedulerRouting.IsSameAdmin matches the publisher's
            // BaseUrl with the local participant's BaseUrl.
            response.Feeds = accepted
                ? (await routing.FederatedFeeds(schedulerEvent.Id.Value, cancellationToken))
                    .Where(f => SchedulerRouting.IsSameAdmin(f.Publisher.BaseUrl, localParticipant.BaseUrl))
                    .ToList()
                : new List<SchedulerFederationFeedDto>();
            response.Reason = accepted ? null : participant.RejectReason;

            var result = await federation.SendResponse(origin.BaseUrl, response, cancellationToken);

            // The other instance had already finished with the event by the time the answer got there.
            if (result.TooLate)
            {
                // Setting this status makes the check at the top skip every later call for this
                // participant.
                participant.InviteStatus = SchedulerParticipantInviteStatus.AcceptedTooLate;
                participant.LastError = result.Message;
                // The origin did answer, so it counts as seen even though the acceptance came too
                // late.
                origin.LastSeenAtUtcMs = Now();
                AddChange(schedulerEvent, SchedulerEventChangeType.InviteAnswered, null,
                    "accepted here, but " + origin.Name + " had already ended the event");
                logger.LogWarning(
                    "Scheduler: event {Guid} was over at {Participant} before this participant's acceptance arrived, so it is not taking part: {Message}",
                    schedulerEvent.EventGuid, origin.Name, result.Message);
                await context.SaveChangesAsync(cancellationToken);
                return;
            }

            if (result.Success)
            {
                participant.LastError = null;
                origin.LastSeenAtUtcMs = Now();
            }
            else
            {
                // A failed send leaves the status unchanged, so a later call builds and sends the
                // response again, and the origin's last-seen time is not updated.
                participant.LastError = result.Message;
            }
            await context.SaveChangesAsync(cancellationToken);
        }

        #endregion
    }
}
