using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The authoritative Scheduler's side of a meeting: it federates the event's schedule to every
/// federated participant, and re-syncs when the schedule changes after acceptors have already been told.
///
/// A participant that won't answer right now is marked and left for the next push — it's never
/// surfaced to the organiser as "the meeting failed".
/// </summary>
public partial class SchedulerEventOrchestrator
{
    /// <summary>
    /// Push the current schedule to every federated participant on the event's roster who has accepted
    /// and hasn't been told the current schedule yet. A node that is already on the right window is
    /// never re-sent it.
    /// </summary>
    public async Task PushRosterAsync(SchedulerEventModel schedulerEvent,
        SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
    {
        // Only accepted, remote rows with a base URL and a delivered version below the event's
        // current one are selected; a node already on the current version never matches.
        var eventParticipants = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value &&
                        s.InviteStatus == SchedulerParticipantInviteStatus.Accepted &&
                        s.DeliveredScheduleVersion < schedulerEvent.ScheduleVersion)
            .Join(context.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id,
                (s, participant) => new { EventParticipant = s, Participant = participant })
            .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
            .ToListAsync(cancellationToken);

        // With no recipients, the feeds and roster are never loaded.
        if (eventParticipants.Count == 0) return;

        // Built once and reused for every recipient.
        var schedule = new SchedulerFederationScheduleDto
        {
            EventGuid = schedulerEvent.EventGuid,
            OriginParticipant = Describe(localParticipant),
            StartUtcMs = schedulerEvent.StartUtcMs,
            EndUtcMs = schedulerEvent.EndUtcMs,
        };
        schedule.Feeds = await routing.FederatedFeeds(schedulerEvent.Id!.Value, cancellationToken);
        schedule.Participants = await Roster(schedulerEvent, cancellationToken);

        foreach (var row in eventParticipants)
        {
            SchedulerFederationCallResult result = await federation.SendSchedule(row.Participant.BaseUrl!, schedule,
                cancellationToken);

            // An unreachable node keeps its old delivered version, so the version filter above
            // picks it up again on the next push.
            if (result.Unreachable)
            {
                // Left on the old version so the next push retries once the node is reachable.
                row.EventParticipant.LastError = result.Message;
                continue;
            }

            // A refusal still advances the delivered version, so a node that refused is not
            // re-sent this schedule; only unreachable nodes stay behind for retry.
            row.EventParticipant.DeliveredScheduleVersion = schedulerEvent.ScheduleVersion;
            row.EventParticipant.LastError = result.Success ? null : $"refused the new window: {result.Message}";

            // The last-seen time moves only on success, not on a refusal.
            if (result.Success) row.Participant.LastSeenAtUtcMs = Now();
        }

        // One save after the loop records every outcome together; if cancellation stops a send
        // partway, none of this pass's updates are saved.
        await context.SaveChangesAsync(cancellationToken);
    }
}
