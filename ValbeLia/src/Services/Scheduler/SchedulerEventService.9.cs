/*
 * Takes a non-admin participant out of an event that has not ended. Checks run in order: the event
 * exists, the administrator check passes, the event is not over, the participant is in the event,
 * and the participant is not the admin. Participants who already rejected or left return success
 * with nothing changed. Otherwise their cores are deleted, their status becomes Left and the
 * change is saved before routing and federation react. A frozen mesh is then unfrozen, the removal
 * is logged as activity, and a second save follows.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventService
{
    public async Task<SchedulerEventResult> RemoveParticipantAsync(long eventId, long participantId, string? reason, CancellationToken cancellationToken)
    {
        var eventModel = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (eventModel == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        if (!SchedulerAdministration.IsAdministrator(eventModel))
        {
            return SchedulerEventResult.Fail("only the event admin can take a participant out of the event");
        }
        // Either a terminal status or the clock reaching EndUtcMs counts as over, so an event
        // whose status is still active but whose end time has passed is also refused.
        if (eventModel.Status is SchedulerEventStatus.Dead or SchedulerEventStatus.Completed || Now() >= eventModel.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var eventParticipant = await _context.SchedulerEventParticipant
            .Include(s => s.Participant)
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == participantId, cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("that participant is not in this event");
        }
        if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Admin)
        {
            return SchedulerEventResult.Fail("the event admin cannot remove itself; leave or cancel the event instead");
        }
        // Repeated removal is idempotent: nothing is changed or logged for a participant who is
        // already out.
        if (eventParticipant.InviteStatus is SchedulerParticipantInviteStatus.Rejected or SchedulerParticipantInviteStatus.Left)
        {
            return SchedulerEventResult.Ok(eventId);
        }

        // The cores are loaded rather than bulk-deleted so that their count can later decide
        // whether the mesh freeze must be lifted.
        var cores = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventParticipantModelId == eventParticipant.Id!.Value)
            .ToListAsync(cancellationToken);
        _context.SchedulerEventCore.RemoveRange(cores);

        eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Left;
        // The reason is trimmed and capped at 256 characters, so 300 characters of text keep only
        // the first 256; a null or blank reason is stored as null.
        eventParticipant.RejectReason = string.IsNullOrWhiteSpace(reason) ? null : reason.Trim()[..Math.Min(256, reason.Trim().Length)];
        eventParticipant.CancelDeliveredAtUtcMs = null;
        eventParticipant.LastError = null;

        // The removal is committed before the routing and federation calls below run.
        await _context.SaveChangesAsync(cancellationToken);

        await routing.RemoveFeedsOf(eventId, participantId, cancellationToken);
        SchedulerFederationIngestService.RosterChanged(eventModel);
        await routing.RebuildBindings(eventModel, false, cancellationToken);

        // Unfreezing happens only when cores were actually deleted; cores pushed to instances go
        // back to Pending so that they are pushed again against the changed mesh.
        if (cores.Count > 0 && eventModel.MeshFrozenAtUtcMs != null)
        {
            eventModel.MeshFrozenAtUtcMs = null;
            var instanceCores = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null && c.PushState == SchedulerCorePushState.Pushed)
                .ToListAsync(cancellationToken);
            foreach (var core in instanceCores)
            {
                core.PushState = SchedulerCorePushState.Pending;
            }
        }

        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        // The message falls back to generic names when the local participant or the removed
        // participant's record is missing, and it appends the reason only when one was stored.
        SchedulerActivity.Share(_context, eventModel, SchedulerEventChangeType.MemberRemoved, localParticipant?.Name
            , string.Concat(
                localParticipant?.Name ?? "The event admin", " removed ",
                eventParticipant.Participant?.Name ?? "a participant", " from the event",
                eventParticipant.RejectReason != null ? $": {eventParticipant.RejectReason}" : ""
            ), true, null);
        // The second save persists the cleared freeze, the Pending states and the activity entry
        // together.
        await _context.SaveChangesAsync(cancellationToken);
        hjk?.Nudge();

        return SchedulerEventResult.Ok(eventId);
    }
}
