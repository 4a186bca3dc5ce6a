using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventOrchestrator
{
    /// <summary>
    /// Re-sends the event invite to every remote participant that has accepted or failed
    /// before, and records the outcome on each participant row.
    /// </summary>
    /// <param name="schedulerEvent">The federated event this orchestration was started for.</param>
    public async Task FanOutAsync(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
    {
        var eventParticipant = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value &&
                        (s.InviteStatus == SchedulerParticipantInviteStatus.Accepted ||
                         s.InviteStatus == SchedulerParticipantInviteStatus.Unreachable))
            .ToListAsync(cancellationToken);

        // Nothing to re-send, so the party-line, feed and roster lookups below are skipped.
        if (eventParticipant.Count == 0)
            return;

        var partyLines = await context.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == schedulerEvent.Id!.Value && !p.Hidden)
            .OrderBy(p => p.OrderIndex)
            .ToListAsync(cancellationToken);

        // Resolved once, not per peer.
        var feeds = await routing.FederatedFeeds(schedulerEvent.Id!.Value, cancellationToken);
        var roster = await Roster(schedulerEvent, cancellationToken);

        foreach (var eventParticipantModel in eventParticipant)
        {
            var participant = await context.SchedulerParticipant
                .FirstOrDefaultAsync(s => s.Id == eventParticipantModel.SchedulerParticipantModelId, cancellationToken);

            // Local participants and rows whose participant no longer exists are skipped and keep
            // their current status and error.
            if (participant == null || participant.IsLocal)
                continue;

            // Without a BaseUrl there is nowhere to send, so the row is left untouched rather than
            // marked Failed.
            if (string.IsNullOrWhiteSpace(participant.BaseUrl))
                continue;

            // A failed send is recorded on the row rather than thrown, so one unreachable peer
            // does not stop the remaining peers from being tried.
            var result = await federation.SendInvite(participant.BaseUrl, BuildInvite(eventParticipantModel), cancellationToken);

            if (result.Success)
            {
                eventParticipantModel.InviteStatus = SchedulerParticipantInviteStatus.Accepted;
                eventParticipantModel.LastError = null;
                // Only a successful send refreshes LastSeenAtUtcMs; a failure leaves the previous
                // value in place.
                participant.LastSeenAtUtcMs = Now();
            }
            else
            {
                eventParticipantModel.InviteStatus = SchedulerParticipantInviteStatus.Unreachable;
                eventParticipantModel.LastError = result.Message;
            }
        }

        // Saved once after the loop, so every status change and LastSeenAtUtcMs update lands
        // together; a cancellation or exception before this point persists none of them.
        await context.SaveChangesAsync(cancellationToken);
    }
}
