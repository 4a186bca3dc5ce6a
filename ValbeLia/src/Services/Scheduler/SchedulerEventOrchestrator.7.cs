/*
 * Sends an event's current schedule to each remote accepted participant that lacks its latest
 * version, then records the outcome per participant. The shared payload parts are built once, each
 * recipient gets its own list of unheard changes, and all tracked updates are saved together at
 * the end.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventOrchestrator(AppDbContext dbContext, SchedulerFederationClient federationClient, SchedulerRouting routing) {

    public async Task PushPending(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken) {
        // Picks accepted, non-local participants with a base URL whose delivered version trails
        // the event's; for example, delivered 3 against ScheduleVersion 5 is sent, while 5 against
        // 5 is skipped.
        var heards = await dbContext.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
                        && s.InviteStatus == InviteStatus.Accepted
                        && s.DeliveredScheduleVersion < schedulerEvent.ScheduleVersion)
            .Join(dbContext.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id, (eventParticipant, participant) => new { EventParticipant = eventParticipant, Participant = participant })
            .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
            .ToListAsync(cancellationToken);

        // With nobody pending, this returns before any payload queries or the save.
        if (heards.Count == 0) {
            return;
        }

        // Feeds, roster, party lines and core versions are the same for every recipient, so they
        // are loaded once outside the loop.
        var feeds = await routing.FederatedFeeds(schedulerEvent.Id!.Value, cancellationToken);
        var roster = await Roster(schedulerEvent, cancellationToken);
        var partyLines = await VisiblePartyLines(schedulerEvent, cancellationToken);
        var localCoreVersions = await LocalCoreVersions(schedulerEvent, cancellationToken);

        foreach (var heard in heards) {
            // Only Changes differs per recipient, because it starts from that participant's
            // delivered version and response time.
            var schedule = new SchedulerFederationScheduleDto {
                EventGuid = schedulerEvent.EventGuid,
                OriginParticipant = Describe(localParticipant),
                StartUtcMs = schedulerEvent.StartUtcMs,
                EndUtcMs = schedulerEvent.EndUtcMs,
                Feeds = feeds,
                Participants = roster,
                Name = schedulerEvent.Name,
                Description = schedulerEvent.Description,
                IsLocked = schedulerEvent.IsLocked,
                PartyLines = partyLines,
                CoreVersions = localCoreVersions,
                MismatchedCorePolicy = schedulerEvent.MismatchedCorePolicy.ToString(),
                Changes = await SchedulerActivity.Unheard(dbContext, schedulerEvent.Id!.Value, heard.EventParticipant.DeliveredScheduleVersion, heard.EventParticipant.RespondedAtUtcMs, cancellationToken),
            };

            var result = await federationClient.SendSchedule(heard.Participant.BaseUrl!, schedule, cancellationToken);

            // The delivered version stays unchanged here, so the next push sends this version
            // again.
            if (result.Unreachable || NotHeardOfUs(result, localParticipant)) {
                heard.EventParticipant.LastError = result.Message;
                continue;
            }

            // A refusal still counts as delivered, so it is not resent; only LastError records the
            // refusal.
            heard.EventParticipant.DeliveredScheduleVersion = schedulerEvent.ScheduleVersion;
            heard.EventParticipant.LastError = result.Success ? null : $"refused the new schedule: {result.Message}";

            if (result.Success) {
                heard.Participant.LastSeenAtUtcMs = Now();
            }
        }

        // One save covers every participant's updates from the loop.
        await dbContext.SaveChangesAsync(cancellationToken);
    }
}
