/*
 * Freezes an event's stored cores into a mesh and pushes it to federated peers. Cores are loaded
 * in a fixed order and passed to AssignIndices. They are then checked by
 * SchedulerMeshBuilder.Validate against the event's party lines and reserved port slots. Only then
 * is the freeze time saved. The same ordered core list feeds the outgoing DTO, and per-peer
 * delivery results are saved in one final SaveChangesAsync.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>
        /// Freezes an event's mesh and sends it to every accepted peer participant.
        /// Validation problems are recorded as a log line and a change line and the mesh is left unfrozen.
        /// </summary>
        public async Task<bool> FreezeAndDistributeAsync(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, long now, CancellationToken cancellationToken)
        {
            // Sorting by participant and then Id gives AssignIndices and the DTO core list the
            // same sequence each time the same rows are frozen.
            var cores = await context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value)
                .OrderBy(c => c.SchedulerEventParticipantModelId)
                .ThenBy(c => c.Id)
                .ToListAsync(cancellationToken);

            if (cores.Count == 0)
            {
                logger.LogWarning("Scheduler: event {Guid} has no cores to distribute", schedulerEvent.EventGuid);
                // Unlike the validation failure below, this path records no change line and saves
                // nothing.
                return false;
            }

            // Runs before ToMeshCore and the DTO are built, so whatever it sets on the core models
            // is both validated and sent to peers.
            AssignIndices(cores);

            var partyLines = (await context.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == schedulerEvent.Id.Value)
                .ToListAsync(cancellationToken))
                .Select(SchedulerMeshPartyLineDefinition.Of)
                .ToList();

            var meshCores = cores.Select(ToMeshCore).ToList();
            var problems = SchedulerMeshBuilder.Validate(meshCores, partyLines, schedulerEvent.ReservedPortSlots);
            if (problems.Count > 0)
            {
                foreach (var problem in problems)
                    logger.LogError("Scheduler: event {Guid} cannot be distributed: {Problem}", schedulerEvent.EventGuid, problem);
                AddChange(schedulerEvent, SchedulerEventChangeType.MeshFailed, null, $"could not be started: {string.Join("; ", problems)}");
                // Persists the MeshFailed change while MeshFrozenAtUtcMs stays untouched, so the
                // event is not marked frozen.
                await context.SaveChangesAsync(cancellationToken);
                return false;
            }

            // The freeze time is saved before any peer is contacted, so failed sends below still
            // leave the mesh frozen.
            schedulerEvent.MeshFrozenAtUtcMs = now;
            await context.SaveChangesAsync(cancellationToken);

            var dto = new SchedulerFederationMeshDto
            {
                EventGuid = schedulerEvent.EventGuid,
                OriginParticipant = Describe(localParticipant),
                FrozenAtUtcMs = now,
                StartUtcMs = schedulerEvent.StartUtcMs,
                EndUtcMs = schedulerEvent.EndUtcMs,
                Cores = cores.Select(c => new SchedulerFederationCoreDto
                {
                    PeerKey = c.PeerKey,
                    DisplayName = c.DisplayName,
                    AudioIpAddress = c.AudioIpAddress,
                    PortBase = c.PortBase,
                    PeerIndex = c.PeerIndex
                }).ToList(),
                Participants = await Roster(schedulerEvent, cancellationToken)
            };

            var participants = await context.SchedulerEventParticipant
                .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value)
                .ToListAsync(cancellationToken);

            // Host and Accepted count as taking part, and every other status is listed by name. If
            // now is at or past StartUtcMs, the message notes the event is already running.
            logger.LogInformation("Scheduler: event {Guid} mesh distributed with {Cores} core(s) across {In} participant(s); {Out} participant(s) not taking part ({Statuses}){Live}", schedulerEvent.EventGuid,
                cores.Count,
                participants.Count(s => s.InviteStatus is SchedulerParticipantInviteStatus.Accepted or SchedulerParticipantInviteStatus.Host),
                participants.Count(s => s.InviteStatus is not (SchedulerParticipantInviteStatus.Accepted or SchedulerParticipantInviteStatus.Host)),
                string.Join(", ", participants.Where(s => s.InviteStatus is not (SchedulerParticipantInviteStatus.Accepted or SchedulerParticipantInviteStatus.Host)).Select(s => s.InviteStatus.ToString())),
                now >= schedulerEvent.StartUtcMs ? ", while it runs, so every core changes in place" : "");

            var peers = await AcceptedPeerParticipants(schedulerEvent, cancellationToken);
            foreach (var peer in peers)
            {
                // A failed send is only logged, and the loop moves on to the next peer.
                var result = await federation.SendMesh(peer.BaseUrl, dto, cancellationToken);
                if (!result.Success)
                    logger.LogWarning("Scheduler: event {Guid} mesh did not reach {Participant}: {Error}", schedulerEvent.EventGuid, peer.Name, result.Message);
                else
                    peer.LastSeenAtUtcMs = Now();
            }
            // Saves the LastSeenAtUtcMs updates made in the loop.
            await context.SaveChangesAsync(cancellationToken);
            // Returns true even when some or all peers were not reached.
            return true;
        }
    }
}
