using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Core;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Core;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Conductor of scheduled events across participants. An event is created on its
    /// initiator, lists the other participating servers, and this orchestrator moves it
    /// through states: offering it to each participant as an invitation, collecting their
    /// accept/decline answers, and telling everyone the outcome.
    /// </summary>
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>
        /// Re-sends the cancellation of an event to every remote participant (invited, accepted,
        /// declined or skipped) whose delivery of it was never stamped
        /// (SchedulerEventParticipantModel.CancelDeliveredAtUtcMs is still null). It re-runs the
        /// same POST the normal path used - SchedulerFederationSender.SendCancel - and leaves the
        /// stamp unset while the remote is unreachable, so the next pass asks again. A remote that
        /// answers, whether it accepts or refuses the cancellation, gets the stamp.
        /// </summary>
        public async Task DeliverPendingFederationCancels(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
        {
            // Local participants and those without a BaseUrl are filtered out, which is what lets
            // BaseUrl be used with the null-forgiving operator below.
            var missing =
                await dbContext.SchedulerEventParticipant
                    .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value
                        && s.CancelDeliveredAtUtcMs == null
                        && (s.InviteStatus == INVITE_STATUS_INVITED
                            || s.InviteStatus == INVITE_STATUS_ACCEPTED
                            || s.InviteStatus == INVITE_STATUS_DECLINED
                            || s.InviteStatus == INVITE_STATUS_SKIPPED))
                    .Join(dbContext.SchedulerParticipant,
                        s => s.SchedulerParticipantModelId,
                        participant => participant.Id,
                        (s, participant) => new { EventParticipant = s, Participant = participant })
                    .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
                    .ToListAsync(cancellationToken);
            // Nothing pending means no ledger query and no save.
            if (missing.Count == 0)
                return;

            // The reason is the admin's own note (change ledger), the same one every
            // outbound-cancel POST carries.
            string reason = await dbContext.SchedulerEventChange
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value && c.ChangeType == CHANGE_TYPE_CANCELLED)
                .OrderByDescending(c => c.AtUtcMs)
                .Select(c => c.Note)
                .FirstOrDefaultAsync(cancellationToken);
            // One DTO is built once and shared by every send, so all participants receive the same
            // reason, taken from the newest cancellation entry; the reason is null if no such
            // entry exists.
            SchedulerFederationCancelDto cancelDto = new SchedulerFederationCancelDto
            {
                EventGuid = schedulerEvent.EventGuid,
                OriginParticipant = Describe(localParticipant),
                Reason = reason,
            };
            foreach (var m in missing)
            {
                SchedulerFederationCallResult result = await schedulerFederationSender.SendCancel(m.Participant.BaseUrl!, cancelDto, cancellationToken);
                // Unreachable is checked before Success, so a call that fails without being
                // unreachable falls through and is stamped as a refusal.
                if (result.Unreachable)
                {
                    // Still not there - leave the stamp unset so the next pass asks again.
                    m.EventParticipant.LastError = $"cancellation not delivered yet: {result.Message}";
                    // Logged as a warning on every pass until the participant answers.
                    logger.LogWarning("Scheduler: cancellation of event {Guid} did not reach {Participant}, will retry: {Error}",
                        schedulerEvent.EventGuid, m.Participant.Name, result.Message);
                    continue;
                }
                // Any answer counts as delivered, refusals included, so a refusing participant is
                // never asked again; only an unreachable one stays pending.
                m.EventParticipant.CancelDeliveredAtUtcMs = Now();
                m.EventParticipant.LastError = result.Success ? null : $"refused the cancellation: {result.Message}";
                // LastSeenAtUtcMs moves only on success; a refusal proves the server answered but
                // leaves it unchanged.
                if (result.Success)
                    m.Participant.LastSeenAtUtcMs = Now();
                logger.LogInformation("Scheduler: cancellation of event {Guid} delivered to {Participant}",
                    schedulerEvent.EventGuid, m.Participant.Name);
            }
            // One save after the loop commits every stamp and error together; if a later send
            // throws or is cancelled, stamps set earlier in this pass are lost and those
            // participants are sent the cancellation again.
            await dbContext.SaveChangesAsync(cancellationToken);
        }
    }
}
