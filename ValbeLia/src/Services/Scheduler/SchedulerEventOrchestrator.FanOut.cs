/*
 * Delivers a federated event's invite to each remote participant linked to it and records each
 * delivery outcome on the link row. Links in the Invited, Accepted or Unreachable state are loaded
 * first. The visible party lines, feeds and roster are then gathered once and shared by every
 * invite that the local BuildInvite function builds. Each remote peer with a base URL is sent its
 * invite in turn, and all status, error and last-seen edits are saved together at the end.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventOrchestrator
{
    /// <summary>
    /// Sends the event invite to every remote participant that is invited, has accepted or failed
    /// before, and records the outcome on each participant row.
    /// </summary>
    /// <param name="schedulerEvent">The federated event this orchestration was started for.</param>
    public async Task FanOutAsync(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken)
    {
        var eventParticipant = await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value &&
                        (s.InviteStatus == SchedulerParticipantInviteStatus.Invited ||
                         s.InviteStatus == SchedulerParticipantInviteStatus.Accepted ||
                         s.InviteStatus == SchedulerParticipantInviteStatus.Unreachable))
            .ToListAsync(cancellationToken);

        // With no matching links the method returns before any further queries, so nothing is
        // saved.
        if (eventParticipant.Count == 0)
            return;

        // Hidden party lines are left out of every invite, and peers receive the rest in
        // OrderIndex order.
        var partyLines = await context.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == schedulerEvent.Id!.Value && !p.Hidden)
            .OrderBy(p => p.OrderIndex)
            .ToListAsync(cancellationToken);

        // Resolved once, not per peer.
        var feeds = await routing.FederatedFeeds(schedulerEvent.Id!.Value, cancellationToken);
        // Like the feeds, the roster is built once and placed unchanged into every peer's invite.
        var roster = await Roster(schedulerEvent, cancellationToken);

        foreach (var eventParticipantModel in eventParticipant)
        {
            // Each link costs one participant lookup inside the loop.
            var participant = await context.SchedulerParticipant
                .FirstOrDefaultAsync(s => s.Id == eventParticipantModel.SchedulerParticipantModelId, cancellationToken);

            // Missing or local participants are skipped, and their link status and LastError stay
            // as they were.
            if (participant == null || participant.IsLocal)
                continue;

            if (string.IsNullOrWhiteSpace(participant.BaseUrl))
                continue;

            // Sends run one after another, and each is awaited before the next peer is tried.
            var result = await federation.SendInvite(participant.BaseUrl, BuildInvite(eventParticipantModel), cancellationToken);

            // On success an Unreachable or Accepted link ends as Accepted, while an Invited link
            // stays Invited.
            if (result.Success)
            {
                // A delivered invitation still waits for its answer.
                if (eventParticipantModel.InviteStatus != SchedulerParticipantInviteStatus.Invited)
                    eventParticipantModel.InviteStatus = SchedulerParticipantInviteStatus.Accepted;
                eventParticipantModel.LastError = null;
                // LastSeenAtUtcMs is stamped only after a successful send, never after a failure.
                participant.LastSeenAtUtcMs = Now();
            }
            else
            {
                // On failure an Accepted link becomes Unreachable, while an Invited link stays
                // Invited but still records the error below.
                if (eventParticipantModel.InviteStatus != SchedulerParticipantInviteStatus.Invited)
                    eventParticipantModel.InviteStatus = SchedulerParticipantInviteStatus.Unreachable;
                eventParticipantModel.LastError = result.Message;
            }
        }

        // The invite as this participant publishes it; only the invited participant's own caps differ.
        SchedulerFederationInviteDto BuildInvite(SchedulerEventParticipantModel invited) => new()
        {
            EventGuid = schedulerEvent.EventGuid,
            Name = schedulerEvent.Name,
            Description = schedulerEvent.Description,
            OwnerName = schedulerEvent.OwnerName,
            StartUtcMs = schedulerEvent.StartUtcMs,
            EndUtcMs = schedulerEvent.EndUtcMs,
            Timezone = schedulerEvent.Timezone,
            IsRecurring = schedulerEvent.IsRecurring,
            RecurringEvery = schedulerEvent.RecurringEvery,
            RecurringUnit = schedulerEvent.RecurringUnit,
            IsOngoing = schedulerEvent.IsOngoing,
            OriginParticipant = Describe(localParticipant),
            Tags = SchedulerEventService.SplitTags(schedulerEvent.Tags),
            PartyLines = partyLines.Select(p => new SchedulerFederationPartyLineDto { PartyLineKey = p.PartyLineKey, Label = p.Label, Page = p.Page, OrderIndex = p.OrderIndex, PortSlot = p.PortSlot }).ToList(),
            Feeds = feeds,
            ReservedPortSlots = schedulerEvent.ReservedPortSlots,
            CanPublishNonPartyLineAudio = invited.CanPublishNonPartyLineAudio,
            CanInviteOthers = invited.CanInviteOthers,
            IsLocked = schedulerEvent.IsLocked,
            StreamCodec = schedulerEvent.StreamCodec,
            StreamSampleRate = schedulerEvent.StreamSampleRate,
            StreamPacketTimeMicroseconds = schedulerEvent.StreamPacketTimeMicroseconds,
            Participants = roster,
            MismatchedCorePolicy = schedulerEvent.MismatchedCorePolicy.ToString()
        };

        // The edits made in the loop are only tracked until this single save. If an exception
        // escapes the loop, this line is never reached, so none of those edits are saved by this
        // method.
        await context.SaveChangesAsync(cancellationToken);
    }
}
