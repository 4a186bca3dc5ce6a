using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using ValbeLia.Application.Interfaces.Scheduler;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler {
    /// <summary>
    /// The federation ("possible mesh") intake — acting as the event *participant*.
    ///
    /// When the admin announces the full topology the payload lands here, and this service
    /// reconciles it into the participant's own copy of the event — the roster it now sees
    /// and the cores (peers) it can now negotiate with.
    /// </summary>
    public partial class SchedulerFederationIngestService {
        /// <summary>
        /// Records the announced mesh against the local copy of the event it names, and
        /// reconciles the participant cores to match. Refused (<c>Ok = false</c>) when this
        /// deployment has no such event, when this deployment is itself that event's admin,
        /// when the sender isn't that event's administrator, when no local scheduler
        /// participant is configured, or when that participant is not part of the event.
        /// </summary>
        public async Task<SchedulerFederationAckDto> AcceptAsync(SchedulerFederationMeshDto mesh, CancellationToken cancellationToken) {
            SchedulerEventModel schedulerEvent = await Db.SchedulerEvent
                .Include(e => e.Cores)
                .FirstOrDefaultAsync(e => e.EventGuid == mesh.EventGuid, cancellationToken);
            if (schedulerEvent is null)
                return SchedulerFederationAckDto.Refused("no such event");
            if (!schedulerEvent.IsRemoteOrigin)
                return SchedulerFederationAckDto.Refused("this participant is the event admin");

            SchedulerFederationAckDto rejection = await NotFromAdministrator(schedulerEvent, mesh.OriginParticipant, cancellationToken);
            if (rejection is not null)
                return rejection;

            SchedulerParticipantModel localParticipant = await GetLocalParticipant(cancellationToken);
            if (localParticipant is null)
                return SchedulerFederationAckDto.Refused("this admin has no local scheduler participant configured");

            SchedulerEventParticipantModel localLink = await Db.SchedulerEventParticipant.FirstOrDefaultAsync(s =>
                s.SchedulerEventModelId == schedulerEvent.Id!.Value &&
                s.SchedulerParticipantModelId == localParticipant.Id!.Value,
                cancellationToken);
            if (localLink is null)
                return SchedulerFederationAckDto.Refused("this participant is not part of that event");

            List<string> previousPeerKeys = await Db.SchedulerEventCore
                .Where(core => core.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .Select(core => core.PeerKey + "#" + core.PeerIndex + "@" + core.AudioIpAddress + ":" + core.PortBase)
                .ToListAsync(cancellationToken);
            // Both lists are sorted ordinally so announcement order does not matter. Duplicates
            // still count, because SequenceEqual compares element by element.
            previousPeerKeys.Sort(StringComparer.Ordinal);
            List<string> newPeerKeys = mesh.Cores
                .Select(core => core.PeerKey + "#" + core.PeerIndex + "@" + core.AudioIpAddress + ":" + core.PortBase)
                .ToList();
            newPeerKeys.Sort(StringComparer.Ordinal);
            bool coresChanged = !previousPeerKeys.SequenceEqual(newPeerKeys, StringComparer.Ordinal);

            List<SchedulerEventCoreModel> coreRows = await Db.SchedulerEventCore
                .Where(core => core.SchedulerEventModelId == schedulerEvent.Id!.Value && core.AtherInstanceModelId != null)
                .ToListAsync(cancellationToken);
            // Only locally owned cores are keyed here. ToDictionary throws if two of them share a
            // PeerKey.
            Dictionary<string, SchedulerEventCoreModel> coresByKey = coreRows.ToDictionary(core => core.PeerKey, StringComparer.Ordinal);

            List<SchedulerEventCoreModel> mirroredRows = await Db.SchedulerEventCore
                .Where(core => core.SchedulerEventModelId == schedulerEvent.Id!.Value && core.AtherInstanceModelId == null)
                .ToListAsync(cancellationToken);
            // Mirrored rows are dropped and rebuilt from the announcement every time. The removal
            // is only queued until SaveChangesAsync, along with the adds below.
            Db.SchedulerEventCore.RemoveRange(mirroredRows);

            foreach (SchedulerFederationCoreDto mirroredCore in mesh.Cores) {
                // An announced core that matches a local core updates that row in place, keeping
                // its push state and local links, instead of adding a mirror of it.
                if (coresByKey.TryGetValue(mirroredCore.PeerKey, out SchedulerEventCoreModel core)) {
                    core.PeerIndex = mirroredCore.PeerIndex;
                    core.DisplayName = mirroredCore.DisplayName;
                    core.AudioIpAddress = mirroredCore.AudioIpAddress;
                    core.PublicIpAddress = mirroredCore.PublicIpAddress;
                    core.PortBase = mirroredCore.PortBase;
                } else {
                    Db.SchedulerEventCore.Add(new SchedulerEventCoreModel {
                        Id = null,
                        SchedulerEventModelId = schedulerEvent.Id!.Value,
                        SchedulerEventParticipantModelId = localLink.Id!.Value,
                        SchedulerSiteModelId = null,  // remote peer — no local parish row
                        AtherInstanceModelId = null,  // remote peer — no local parish row
                        PeerKey = mirroredCore.PeerKey,
                        DisplayName = mirroredCore.DisplayName,
                        AudioIpAddress = mirroredCore.AudioIpAddress,
                        PublicIpAddress = mirroredCore.PublicIpAddress,
                        PortBase = mirroredCore.PortBase,
                        PeerIndex = mirroredCore.PeerIndex,
                        PushState = SchedulerCorePushState.NotLive,
                        CoreVersion = SchedulerCoreVersions.Normalize(mirroredCore.CoreVersion),  // absent on an ancient admin
                    });
                }
            }

            schedulerEvent.MeshFrozenAtUtcMs = mesh.FrozenAtUtcMs;
            bool windowMoved = MoveWindow(schedulerEvent, mesh.StartUtcMs, mesh.EndUtcMs);

            bool rosterChanged = await ApplyRoster(schedulerEvent, localParticipant, mesh.Participants, cancellationToken);

            // Only local cores that were already pushed go back to NotLive, so the worker
            // re-pushes them with the new peer set. New mirrored rows already start NotLive.
            if (coresChanged) {
                foreach (SchedulerEventCoreModel core in coreRows.Where(c => c.PushState == SchedulerCorePushState.Pushed))
                    core.PushState = SchedulerCorePushState.NotLive;
            }

            // The removals, adds, window move and roster edits are all written in this one call.
            await Db.SaveChangesAsync(cancellationToken);

            Logger.LogInformation("Scheduler: event {Guid} mesh recorded with {Count} core(s){Changed}",
                schedulerEvent.EventGuid, mesh.Cores.Count, coresChanged ? ", participants changed so local cores will be re-pushed" : " (unchanged)");
            // The worker is woken only when cores, window or roster changed. With a null Daemon
            // nothing is woken.
            if (coresChanged || windowMoved || rosterChanged)
                Daemon?.Nudge();

            return SchedulerFederationAckDto.Ok("mesh recorded");
        }
    }
}
