/*
 * Starts a scheduler event by freezing its core mesh and sending it to federated peers.
 * StartIfDueAsync loads the event's cores, numbers them and expires undecided requests. It then
 * validates the cores against the party lines and reserved port slots. On any validation problem
 * it records a MeshFailed notice and returns false without freezing. Otherwise it stamps the
 * freeze time, saves, builds one package and sends it to each accepted peer. If NotHeardOfUs flags
 * any failed delivery, the freeze is cleared again before the final save, yet the method still
 * returns true.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventOrchestrator {
    public async Task<bool> StartIfDueAsync(SchedulerEventModel schedulerEvent, long now, SchedulerParticipantModel localParticipant, CancellationToken cancellationToken) {
        // Ordering by participant id and then core id hands AssignIndices the cores in a
        // repeatable order.
        var cores = await dbContext.SchedulerEventCore.Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value).OrderBy(c => c.SchedulerEventParticipantModelId).ThenBy(c => c.Id).ToListAsync(cancellationToken);
        // With no cores the method returns false without saving or notifying anyone.
        if (cores.Count == 0) {
            logger.LogWarning("Scheduler: event {Guid} has no cores to distribute", schedulerEvent.EventGuid);
            return false;
        }
        AssignIndices(cores);
        await ExpireUndecidedRequests(schedulerEvent, cancellationToken);
        var partyLines = await dbContext.SchedulerEventPartyLine.Where(p => p.SchedulerEventModelId == schedulerEvent.Id.Value).ToListAsync(cancellationToken);
        var lineDefinitions = partyLines.Select(SchedulerMeshPartyLineDefinition.Of).ToList();
        var blocks = cores.Select(ToMeshCore).ToList();
        var problems = SchedulerMeshBuilder.Validate(blocks, lineDefinitions, schedulerEvent.ReservedPortSlots);
        if (problems.Count > 0) {
            foreach (string problem in problems) {
                logger.LogError("Scheduler: event {Guid} cannot be distributed: {Problem}", schedulerEvent.EventGuid, problem);
            }
            // All problems are joined with "; " into one notice, and the following save persists
            // it even though the event stays unfrozen.
            SchedulerActivity.Notify(dbContext, schedulerEvent, SchedulerEventChangeType.MeshFailed, null, "could not be started: " + string.Join("; ", problems));
            await dbContext.SaveChangesAsync(cancellationToken);
            return false;
        }
        // The freeze time is saved before any send, so the package's FrozenAtUtcMs matches the
        // stored value.
        schedulerEvent.MeshFrozenAtUtcMs = now;
        await dbContext.SaveChangesAsync(cancellationToken);
        var package = new SchedulerFederationMeshDto {
            EventGuid = schedulerEvent.EventGuid,
            OriginParticipant = Describe(localParticipant),
            FrozenAtUtcMs = now,
            StartUtcMs = schedulerEvent.StartUtcMs,
            EndUtcMs = schedulerEvent.EndUtcMs,
            Cores = cores.Select(ToFederationCore).ToList(),
            Participants = await Roster(schedulerEvent, cancellationToken)
        };
        var participants = await dbContext.SchedulerEventParticipant.Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value).ToListAsync(cancellationToken);
        // Only InvitationSent and Accepted count as taking part. The trailing text is added only
        // once now has reached StartUtcMs.
        logger.LogInformation("Scheduler: event {Guid} mesh distributed with {Cores} core(s) across {In} participant(s); {Out} participant(s) not taking part ({Statuses}){Live}", schedulerEvent.EventGuid, cores.Count, participants.Count(s => s.InviteStatus is SchedulerParticipantInviteStatus.InvitationSent or SchedulerParticipantInviteStatus.Accepted), participants.Count(s => s.InviteStatus is not (SchedulerParticipantInviteStatus.InvitationSent or SchedulerParticipantInviteStatus.Accepted)), string.Join(", ", participants.Where(s => s.InviteStatus is not (SchedulerParticipantInviteStatus.InvitationSent or SchedulerParticipantInviteStatus.Accepted)).Select(s => s.InviteStatus.ToString())), now < schedulerEvent.StartUtcMs ? "" : ", while it runs, so every core changes in place");
        bool refusedUndeliverable = false;
        foreach (SchedulerParticipantModel peer in await AcceptedPeerParticipants(schedulerEvent, cancellationToken)) {
            SchedulerFederationCallResult result = await federationClient.SendMesh(peer.BaseUrl, package, cancellationToken);
            if (!result.Success) {
                // Because of the `|=`, the flag stays set once any peer triggers it; other
                // failures are only logged.
                refusedUndeliverable |= NotHeardOfUs(result, localParticipant);
                logger.LogWarning("Scheduler: event {Guid} mesh did not reach {Participant}: {Error}", schedulerEvent.EventGuid, peer.Name, result.Message);
            } else {
                // Only peers that accepted the mesh get a new LastSeenAtUtcMs, which the final
                // save stores.
                peer.LastSeenAtUtcMs = Now();
            }
        }
        if (refusedUndeliverable) {
            // Resetting the freeze to null leaves the event unfrozen after the final save.
            schedulerEvent.MeshFrozenAtUtcMs = null;
        }
        await dbContext.SaveChangesAsync(cancellationToken);
		return true;
    }
}
