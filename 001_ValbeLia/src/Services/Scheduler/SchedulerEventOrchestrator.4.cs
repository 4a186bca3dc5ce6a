using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventOrchestrator
{
    public async Task CancelSentEvent(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
    {
        var unacknowledged = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value
                        && s.CancelDeliveredAtUtcMs == null
                        && (s.InviteStatus == SchedulerParticipantInviteStatus.Invited || s.InviteStatus == SchedulerParticipantInviteStatus.Accepted || s.InviteStatus == SchedulerParticipantInviteStatus.Rejected || s.InviteStatus == SchedulerParticipantInviteStatus.Proposed))
            .Join(context.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id, (s, participant) => new { EventParticipant = s, Participant = participant })
            .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
            .ToListAsync(cancellationToken);

        // With nothing pending, the note lookup and save are skipped.
        if (unacknowledged.Count == 0)
            return;

        // Latest cancellation change wins; with none recorded, Reason is sent as null.
        string? cancellationNote = await context.SchedulerEventChange
            .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value && c.ChangeType == SchedulerEventChangeType.Cancelled)
            .OrderByDescending(c => c.AtUtcMs)
            .Select(c => c.Note)
            .FirstOrDefaultAsync(cancellationToken);

        SchedulerFederationCancelDto cancel = new SchedulerFederationCancelDto
        {
            EventGuid = schedulerEvent.EventGuid,
            OriginParticipant = Describe(localParticipant),
            Reason = cancellationNote,
            ForceEnd = schedulerEvent.CancelledForEveryone
        };

        foreach (var item in unacknowledged)
        {
            // The query only returns participants with a non-null BaseUrl.
            SchedulerFederationCallResult result = await federation.SendCancel(item.Participant.BaseUrl!, cancel, cancellationToken);

            // Unreachable targets and replies from NotHeardOfUs keep CancelDeliveredAtUtcMs null,
            // so the query above selects them again on a later run.
            if (result.Unreachable || NotHeardOfUs(result, localParticipant))
            {
                item.EventParticipant.LastError = $"cancellation not delivered yet: {result.Message}";
                logger.LogWarning("Scheduler: cancellation of event {Guid} did not reach {Participant}, will retry: {Error}", schedulerEvent.EventGuid, item.Participant.Name, result.Message);
                continue;
            }

            // A refusal still counts as delivered and is not retried; LastError is the only trace
            // of it.
            item.EventParticipant.CancelDeliveredAtUtcMs = Now();
            item.EventParticipant.LastError = result.Success ? null : $"refused the cancellation: {result.Message}";
            if (result.Success)
                item.Participant.LastSeenAtUtcMs = Now();

            logger.LogInformation("Scheduler: cancellation of event {Guid} delivered to {Participant}", schedulerEvent.EventGuid, item.Participant.Name);
        }

        // Saved once after the loop, so an exception before this point stores no delivery marks
        // and those participants are sent the cancellation again.
        await context.SaveChangesAsync(cancellationToken);
    }
}
