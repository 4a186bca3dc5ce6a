/*
 * Sends a removal notice to each remote participant taken off an event whose notice has not yet
 * been delivered, then records the outcome on the loaded rows. Unreachable targets keep no
 * delivery time, so a later call picks them up again. Targets that answer are stamped as
 * delivered, whether they accepted or refused. All changes are saved together at the end.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Carries scheduler event changes from this site to the remote participants of an event.
/// </summary>
public partial class SchedulerEventOrchestrator
{
    public async Task BroadcastCancel(SchedulerEventModel schedulerEvent,
        SchedulerParticipantModel localParticipant, CancellationToken cancellationToken = default)
    {
        // The join brings in each participant row, so the filter can drop local participants and
        // those without a base URL, and the loop can update both rows.
        var participants = await _dbContext.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value
                && s.InviteStatus == SchedulerInviteStatus.Removed
                && s.CancelDeliveredAtUtcMs == null)
            .Join(_dbContext.SchedulerParticipant, s => s.SchedulerParticipantModelId,
                participant => participant.Id,
                (eventParticipant, participant) => new { EventParticipant = eventParticipant, Participant = participant })
            .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
            .ToListAsync(cancellationToken);

        foreach (var target in participants)
        {
            var result = await _federationClient.SendCancel(target.Participant.BaseUrl!, new SchedulerFederationCancelDto
            {
                EventGuid = schedulerEvent.EventGuid,
                OriginParticipant = Describe(localParticipant),
                Reason = target.EventParticipant.RejectReason,
                // Removal, not cancellation.
                Removed = true
            }, cancellationToken);

            if (result.Unreachable)
            {
                // CancelDeliveredAtUtcMs stays unset, so the next broadcast tries again.
                target.EventParticipant.LastError = "removal not delivered yet: " + result.Message;
            }
            else
            {
                // A refusal still counts as delivered, so it is not retried; only LastError keeps
                // the refusal message.
                target.EventParticipant.CancelDeliveredAtUtcMs = Now();
                target.EventParticipant.LastError = result.Success ? null : "refused the removal: " + result.Message;
                // Any reply, even a refusal, shows the remote site answered.
                target.Participant.LastSeenAtUtcMs = Now();
            }
        }

        // Nothing was loaded or changed when the list is empty, so the save is skipped.
        if (participants.Count > 0)
        {
            await _dbContext.SaveChangesAsync(cancellationToken);
        }
    }
}
