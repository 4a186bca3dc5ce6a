/*
 * Sends federation notices about one scheduler event to remote participants and stamps each
 * participant's event row when a notice lands. A later call therefore only reaches rows whose
 * stamp is still null. CancelSentEvent picks remote rows with no cancel stamp in the listed invite
 * statuses and builds one cancel payload. It sends that payload to each row and writes all stamps
 * and errors in a single save at the end. DeliverAdministratorChanged follows the same pattern for
 * a handover and leaves out the new administrator.
 */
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
        // The join yields both the per-event row, which is updated below, and the participant
        // record, which carries the address and is also updated below.
        var unacknowledged = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value
                        && s.CancelDeliveredAtUtcMs == null
                        && (s.InviteStatus == SchedulerParticipantInviteStatus.Invited || s.InviteStatus == SchedulerParticipantInviteStatus.Accepted || s.InviteStatus == SchedulerParticipantInviteStatus.Rejected || s.InviteStatus == SchedulerParticipantInviteStatus.AwaitingApproval))
            .Join(context.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id, (s, participant) => new { EventParticipant = s, Participant = participant })
            .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
            .ToListAsync(cancellationToken);

        // With no one to tell, the method returns before reading the note or saving anything.
        if (unacknowledged.Count == 0)
            return;

        // The newest Cancelled change's note becomes the reason. It is null when there is no such
        // change.
        string? cancellationNote = await context.SchedulerEventChange
            .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value && c.ChangeType == SchedulerEventChangeType.Cancelled)
            .OrderByDescending(c => c.AtUtcMs)
            .Select(c => c.Note)
            .FirstOrDefaultAsync(cancellationToken);

        // One payload is shared by every recipient, and ForceEnd mirrors CancelledForEveryone.
        SchedulerFederationCancelDto cancel = new SchedulerFederationCancelDto
        {
            EventGuid = schedulerEvent.EventGuid,
            OriginParticipant = Describe(localParticipant),
            Reason = cancellationNote,
            ForceEnd = schedulerEvent.CancelledForEveryone
        };

        foreach (var item in unacknowledged)
        {
            SchedulerFederationCallResult result = await federation.SendCancel(item.Participant.BaseUrl!, cancel, cancellationToken);

            // Here the stamp stays null and only LastError is written, so this recipient is picked
            // up again on a later call.
            if (result.Unreachable || NotHeardOfUs(result, localParticipant))
            {
                item.EventParticipant.LastError = $"cancellation not delivered yet: {result.Message}";
                logger.LogWarning("Scheduler: cancellation of event {Guid} did not reach {Participant}, will retry: {Error}", schedulerEvent.EventGuid, item.Participant.Name, result.Message);
                continue;
            }

            // Any other answer, refusals included, counts as delivered and is never resent. A
            // refusal is kept in LastError, and LastSeenAtUtcMs advances only on success.
            item.EventParticipant.CancelDeliveredAtUtcMs = Now();
            item.EventParticipant.LastError = result.Success ? null : $"refused the cancellation: {result.Message}";
            if (result.Success)
                item.Participant.LastSeenAtUtcMs = Now();

            logger.LogInformation("Scheduler: cancellation of event {Guid} delivered to {Participant}", schedulerEvent.EventGuid, item.Participant.Name);
        }

        // All rows are saved together. If a send throws, none of this pass's stamps are written
        // and every recipient is tried again.
        await context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Tells every remote participant not yet told that this participant handed the event to
    /// another administrator. An unreachable one keeps a null stamp and is told on a later pass.
    /// </summary>
    private async Task DeliverAdministratorChanged(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
    {
        // When the handover target is unset or not found, nothing is sent and no stamp changes.
        SchedulerParticipantModel? newAdministrator = await context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.Id == schedulerEvent.HandedOverToSchedulerParticipantModelId, cancellationToken);
        if (newAdministrator == null)
            return;

        var untold = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value && s.AdministratorChangeDeliveredAtUtcMs == null)
            .Join(context.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id, (s, participant) => new { EventParticipant = s, Participant = participant })
            .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null && x.Participant.Id != newAdministrator.Id)
            .ToListAsync(cancellationToken);
        if (untold.Count == 0)
            return;

        // The newest AdministratorChanged entry is attached when one exists. Otherwise Change is
        // null.
        SchedulerEventChangeModel? change = await context.SchedulerEventChange
            .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value && c.ChangeType == SchedulerEventChangeType.AdministratorChanged)
            .OrderByDescending(c => c.AtUtcMs)
            .FirstOrDefaultAsync(cancellationToken);

        var dto = new SchedulerFederationAdministratorChangedDto
        {
            EventGuid = schedulerEvent.EventGuid,
            FormerAdministrator = Describe(localParticipant),
            NewAdministrator = Describe(newAdministrator),
            Change = change == null ? null : SchedulerActivity.ToDto(change)
        };

        foreach (var item in untold)
        {
            SchedulerFederationCallResult outcome = await federation.SendAdministratorChanged(item.Participant.BaseUrl!, dto, cancellationToken);
            // Any reachable answer, successful or not, stamps delivery, and the call's message is
            // stored as LastError as is.
            item.EventParticipant.AdministratorChangeDeliveredAtUtcMs = outcome.Unreachable ? null : Now();
            item.EventParticipant.LastError = outcome.Unreachable ? $"told of the new event admin when it reports in: {outcome.Message}" : outcome.Message;
        }

        await context.SaveChangesAsync(cancellationToken);
    }
}
