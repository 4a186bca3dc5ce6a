/*
 * Drives scheduled events forward one pass at a time. RunOnce loads the local participant and
 * every event not yet Completed, and Advance takes each event through cancellation, completion,
 * federation traffic and, once the event is due, the push to this host's cores. The whole pass
 * does nothing when no local participant exists. IsRemoteOrigin decides whether this host acts as
 * publisher, sending invites and the roster, or answers the origin. PushToLocalCores builds one
 * PrepareEvent request per local core from the stored cores and party lines, records each outcome
 * as that core's push state, and saves after each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// The scheduler's main loop: advances every open event once per pass. Invites, removals,
    /// answers, cancellations and the schedule go to the other participants, and this host's
    /// cores are prepared for an event once it is due.
    /// </summary>
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>
        /// routing is built on this same instance in the constructor, so every SaveChangesAsync
        /// here writes whatever this context is tracking.
        /// </summary>
        private AppDbContext context;
        private SchedulerFederationClient federation;
        private AtherInstanceManager instanceManager;
        private ILogger<SchedulerEventOrchestrator> logger;
        private readonly SchedulerRouting routing;
        private readonly SchedulerCoreConnections cores;

        public SchedulerEventOrchestrator(
            AppDbContext context,
            SchedulerFederationClient federation,
            AtherInstanceManager instanceManager,
            ActiveCoreResolver activeCores,
            ILogger<SchedulerEventOrchestrator> logger)
        {
            this.context = context;
            this.federation = federation;
            this.instanceManager = instanceManager;
            this.logger = logger;
            routing = new SchedulerRouting(this.context);
            // activeCores is not kept as a field; only the connection helper holds it.
            cores = new SchedulerCoreConnections(this.instanceManager, activeCores);
        }

        /// <summary>
        /// One pass: advance every event that has not ended.
        /// </summary>
        public async Task RunOnce(CancellationToken cancellationToken = default)
        {
            // With no row flagged IsLocal the pass ends before any event is read; with several,
            // the first one the query returns is used.
            SchedulerParticipantModel localParticipant = await context.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
            if (localParticipant == null)
            {
                return;
            }

            // Taken once, so every event in this pass is judged against the same instant, however
            // long earlier events take.
            long now = Now();

            // Only Completed is filtered out and Advance never marks a cancelled event Completed,
            // so cancelled events come back on every pass.
            List<SchedulerEventModel> events = await context.SchedulerEvent
                .Where(e => e.Status != SchedulerEventStatus.Completed)
                .ToListAsync(cancellationToken);

            foreach (SchedulerEventModel schedulerEvent in events)
            {
                // A failure on one event is logged and the loop moves on to the next; cancellation
                // is rethrown and ends the whole pass.
                try
                {
                    await Advance(schedulerEvent, localParticipant, now, cancellationToken);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    logger.LogError(ex, "Scheduler: failed to advance event {Guid}", schedulerEvent.EventGuid);
                }
            }
        }

        /// <summary>
        /// Handles one event in a fixed order: cancellation, then completion, then federation
        /// traffic and rescheduling, then the due-time push and the switch from Planned to Active.
        /// Cancelled is checked before the end time, so a cancelled event keeps its status and is
        /// revisited on every pass.
        /// </summary>
        private async Task Advance(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, long now, CancellationToken cancellationToken)
        {
            if (schedulerEvent.Status == SchedulerEventStatus.Cancelled)
            {
                // Messages about the cancellation go out only while the window is open; once
                // EndUtcMs has passed, only the local cascade below still runs.
                if (now < schedulerEvent.EndUtcMs)
                {
                    if (schedulerEvent.HandedOverToSchedulerParticipantModelId != null)
                    {
                        await DeliverAdministratorChanged(schedulerEvent, localParticipant, cancellationToken);
                    }

                    bool weRepublishedIt = schedulerEvent.IsRemoteOrigin;
                    if (!weRepublishedIt)
                    {
                        await CancelSentEvent(schedulerEvent, localParticipant, cancellationToken);
                    }
                    else if (schedulerEvent.HostCancelledAtUtcMs == null)
                    {
                        // When HostCancelledAtUtcMs is set, no answer goes to the origin.
                        await RespondToOrigin(schedulerEvent, localParticipant, cancellationToken);
                    }
                }

                // this host's cores are told of the cancellation whether or not the event has ended
                await CascadeCancelAsync(schedulerEvent, cancellationToken);

                return;
            }

            // Reached only for events that are not Cancelled. A pass at exactly EndUtcMs already
            // counts as elapsed, so an event ending at 5 000 ms is Completed by a pass at 5 000
            // ms.
            if (now >= schedulerEvent.EndUtcMs)
            {
                schedulerEvent.Status = SchedulerEventStatus.Completed;
                SchedulerActivity.Note(context, schedulerEvent, SchedulerEventChangeType.Completed, null, "window elapsed");
                await context.SaveChangesAsync(cancellationToken);
                return;
            }

            // Both roles call RescheduleAsync; only the publisher calls PushRosterAsync, and it
            // does so after rescheduling.
            bool weArePublisher = !schedulerEvent.IsRemoteOrigin;

            if (weArePublisher)
            {
                await FanOutAsync(schedulerEvent, localParticipant, cancellationToken);

                await DeliverPendingRemovalsAsync(schedulerEvent, localParticipant, cancellationToken);
            }
            else if (schedulerEvent.HostCancelledAtUtcMs == null)
            {
                await RespondToOrigin(schedulerEvent, localParticipant, cancellationToken);
            }

            await RescheduleAsync(schedulerEvent, cancellationToken);

            if (weArePublisher)
            {
                await PushRosterAsync(schedulerEvent, localParticipant, cancellationToken);
            }

            // The event is due once now reaches its start minus PushLead. With a 120 000 ms lead
            // and a start of 1 000 000 ms, pushing begins at 880 000 ms. Before that, only
            // invites, removals, answers and the schedule go out.
            bool deatExtra = now >= schedulerEvent.StartUtcMs - (long)PushLead.TotalMilliseconds;
            if (!deatExtra)
            {
                return;
            }

            if (!schedulerEvent.MeshFrozenAtUtcMs.HasValue)
            {
                if (weArePublisher)
                {
                    // When FreezeAndDistributeAsync returns false, nothing is pushed to this host's cores on
                    // this pass.
                    if (!await FreezeAndDistributeAsync(schedulerEvent, localParticipant, now, cancellationToken))
                    {
                        return;
                    }
                }
                else
                {
                    // the publisher agrees the mesh; until it has, there is nothing to push
                    logger.LogDebug("Scheduler: event {Guid} is due but has no mesh yet, waiting for the publisher", schedulerEvent.EventGuid);
                    return;
                }
            }

            // Reached only when MeshFrozenAtUtcMs was already set or, for the publisher,
            // FreezeAndDistributeAsync returned true on this pass.
            await PushToLocalCores(schedulerEvent, cancellationToken);

            // The switch to Active waits for the real start, not the lead: with a start at 1 000
            // 000 ms, a pass at 950 000 ms pushes but leaves the event Planned. The switch does
            // not depend on what the cores answered.
            if (schedulerEvent.Status == SchedulerEventStatus.Planned && now >= schedulerEvent.StartUtcMs)
            {
                schedulerEvent.Status = SchedulerEventStatus.Active;

                await context.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Keeps each core's PeerIndex when it lies in 0..63 and no earlier core in the list holds
        /// it; every other core gets an index from SchedulerPeerIndexAllocator.NextFree. For
        /// indices 3, 3, 80, the first core keeps 3 and the other two are given new ones, so list
        /// order decides which duplicate keeps its index.
        /// </summary>
        private static void AssignIndices(List<SchedulerEventCoreModel> cores)
        {
            var taken = new HashSet<int>();
            var unassigned = new List<SchedulerEventCoreModel>();
            foreach (SchedulerEventCoreModel core in cores)
            {
                bool valid = core.PeerIndex >= 0 && core.PeerIndex < 64 && taken.Add(core.PeerIndex);
                if (!valid)
                {
                    unassigned.Add(core);
                }
            }

            foreach (SchedulerEventCoreModel core in unassigned)
            {
                int index = SchedulerPeerIndexAllocator.NextFree(taken);
                // Added before the next call so the allocator counts indices handed out in this
                // loop as taken.
                taken.Add(index);
                core.PeerIndex = index;
            }
        }

        /// <summary>
        /// Runs under the identity from GrpcCaller.AsAdmin, which the finally block releases even
        /// when a call or a save throws.
        /// </summary>
        private async Task PushToLocalCores(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            IDisposable administratorIdentity = GrpcCaller.AsAdmin();
            try
            {
                List<SchedulerEventCoreModel> allCores = await context.SchedulerEventCore
                    .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value)
                    .ToListAsync(cancellationToken);
                // A core with an AtherInstanceModelId is hosted here; the others belong to other
                // participants but still take part in the mesh built below.
                List<SchedulerEventCoreModel> mine = allCores.Where(c => c.AtherInstanceModelId != null).ToList();
                if (mine.Count == 0)
                {
                    logger.LogDebug("Scheduler: event {Guid} has no cores at this participant to push to", schedulerEvent.EventGuid);
                    return;
                }

                List<SchedulerEventPartyLineModel> partyLines = await context.SchedulerEventPartyLine
                    .Where(p => p.SchedulerEventModelId == schedulerEvent.Id.Value)
                    .OrderBy(p => p.OrderIndex)
                    .ToListAsync(cancellationToken);
                // Built from all cores, not only local ones, so each request carries the whole
                // mesh; the log below counts peers as meshCores.Count - 1, leaving out the core
                // itself.
                IReadOnlyList<SchedulerMeshCore> meshCores = allCores.Select(ToMeshCore).ToList();
                IReadOnlyList<SchedulerMeshPartyLineDefinition> definitions = partyLines.Select(SchedulerMeshPartyLineDefinition.Of).ToList();
                // Integer division drops the remainder: a window of 90 500 ms becomes 90 seconds.
                long durationSeconds = (schedulerEvent.EndUtcMs - schedulerEvent.StartUtcMs) / 1000;
                SchedulerStreamFormat format = StreamFormatOf(schedulerEvent);

                // several cores of the event on the same quamenia-core: only the first is pushed, the others are marked failed
                var sharingACore = new System.Collections.Generic.HashSet<long>();
                // The core with the lowest Id keeps the quamenia-core. The others are marked and
                // logged only when they are not already Failed, so the error is not repeated on
                // every pass.
                foreach (var instance in mine.GroupBy(c => c.AtherInstanceModelId.Value).Where(g => g.Count() > 1))
                {
                    // For cores with Id 4 and 7 on the same AtherInstanceModelId, 4 is kept and 7
                    // goes into sharingACore.
                    SchedulerEventCoreModel kept = instance.OrderBy(c => c.Id).First();
                    foreach (SchedulerEventCoreModel shared in instance.Where(c => c.Id != kept.Id))
                    {
                        sharingACore.Add(shared.Id.Value);

                        if (shared.PushState != SchedulerCorePushState.Failed)
                        {
                            shared.PushState = SchedulerCorePushState.Failed;
                            shared.LastError = $"shares its quamenia-core with '{kept.DisplayName}', which carries the event there; save the event's sites again to merge them";
                            logger.LogError("Scheduler: event {Guid} has cores {Core} and {Kept} on the same quamenia-core; only the latter is pushed",
                                schedulerEvent.EventGuid, shared.DisplayName, kept.DisplayName);
                        }
                    }
                }

                // Saved only when some cores share an AtherInstanceModelId, so the Failed marks
                // persist even if a push below throws.
                if (sharingACore.Count > 0)
                {
                    await context.SaveChangesAsync(cancellationToken);
                }

                foreach (SchedulerEventCoreModel core in mine)
                {
                    // Only Prepared cores are skipped, so Pending and Failed cores are both pushed
                    // again on every pass. Cores that share a quamenia-core are left out even when
                    // they were already Failed.
                    if (core.PushState != SchedulerCorePushState.Prepared && !sharingACore.Contains(core.Id.Value))
                    {
                        IReadOnlyList<SchedulerResourceBindingDefinition> resources =
                            await ResourceBindingsOf(core.Id.Value, cancellationToken);

                        // Every request carries the same event-wide data plus the core's own
                        // PeerKey, bind address, resource bindings and the party-line roles for
                        // its instance.
                        PrepareEventRequest request = SchedulerPrepareRequestFactory.Build(
                            schedulerEvent.EventGuid,
                            schedulerEvent.Name,
                            schedulerEvent.StartUtcMs,
                            durationSeconds,
                            core.PeerKey,
                            meshCores,
                            definitions,
                            SchedulerAudioAddress.Of(core).BindAddress,
                            format,
                            resources,
                            await PartyLineRolesOf(schedulerEvent.Id.Value, core.AtherInstanceModelId.Value, cancellationToken));

                        logger.LogInformation(
                            "Scheduler: pushing event {Guid} to core {Core} as peer {PeerKey}, {PartyLines} party line(s), {Peers} peer core(s), {Resources} resource binding(s)",
                            schedulerEvent.EventGuid, core.DisplayName, core.PeerKey, partyLines.Count, meshCores.Count - 1, resources.Count);

                        SchedulerCoreCallResult result = await cores.CallAsync(
                            core.AtherInstanceModelId.Value, client => client.PrepareEvent(request, cancellationToken), cancellationToken);

                        // Set after the call returns, whatever the outcome, so it records the last
                        // attempt rather than the last success.
                        core.LastPushedAtUtcMs = Now();

                        if (result.Success)
                        {
                            core.PushState = SchedulerCorePushState.Prepared;
                            // Recorded only on success, so it holds the schedule version this core
                            // last accepted.
                            core.PushedScheduleVersion = schedulerEvent.ScheduleVersion;
                            core.LastError = null;
                            logger.LogInformation("Scheduler: event {Guid} prepared on core {Core}", schedulerEvent.EventGuid, core.DisplayName);
                        }
                        else if (result.Unreachable)
                        {
                            // retry next pass
                            core.PushState = SchedulerCorePushState.Pending;
                            core.LastError = result.Message;
                            logger.LogWarning("Scheduler: event {Guid} did not reach core {Core}, will retry: {Error}", schedulerEvent.EventGuid, core.DisplayName, result.Message);
                        }
                        else if (result.Status == EventActionStatus.NotLicensed)
                        {
                            // A licensing refusal is treated like an unreachable core: the core
                            // stays Pending and is pushed again on later passes, with the reason
                            // kept in LastError.
                            core.PushState = SchedulerCorePushState.Pending;
                            core.LastError = result.Message;
                            logger.LogWarning("Scheduler: core {Core} is not licensed for event scheduling, so event {Guid} waits until it is: {Error}",
                                core.DisplayName, schedulerEvent.EventGuid, result.Message);
                        }
                        else if (result.Status == EventActionStatus.NotServing)
                        {
                            core.PushState = SchedulerCorePushState.Pending;
                            core.LastError = result.Message;
                            logger.LogWarning("Scheduler: no instance of core {Core} serves it right now, so event {Guid} waits: {Error}",
                                core.DisplayName, schedulerEvent.EventGuid, result.Message);
                        }
                        else
                        {
                            // Any status not handled above, including ones this method does not
                            // name, marks the core Failed.
                            core.PushState = SchedulerCorePushState.Failed;
                            core.LastError = result.Message;
                            logger.LogError("Scheduler: core {Core} refused event {Guid}: {Error}", core.DisplayName, schedulerEvent.EventGuid, result.Message);
                        }

                        // Saved after each core, so outcomes already recorded survive an exception
                        // from a later core.
                        await context.SaveChangesAsync(cancellationToken);
                    }
                }
            }
            finally
            {
                // The null-conditional call covers AsAdmin returning null.
                administratorIdentity?.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when a failed call names a current administrator whose normalized
        /// BaseUrl differs from the one called and SchedulerAdministration.Adopt accepts it; the
        /// adoption is then saved. A successful call, no named administrator, the same URL or a
        /// refused adoption all return false, and nothing is saved here.
        /// </summary>
        private async Task<bool> FollowedToNewAdministrator(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel administrator,
            SchedulerFederationCallResult result,
            CancellationToken cancellationToken)
        {
            SchedulerFederationParticipantDto moved = result.Success ? null : result.CurrentAdministrator;
            if (moved == null
                || SchedulerAdministration.Normalize(moved.BaseUrl) == SchedulerAdministration.Normalize(administrator.BaseUrl))
            {
                return false;
            }

            if (!await SchedulerAdministration.Adopt(context, schedulerEvent, moved, cancellationToken))
            {
                return false;
            }

            logger.LogInformation("Scheduler: event {Guid}: {Former} handed the event to {New}; answering it instead",
                schedulerEvent.EventGuid, administrator.Name, moved.Name);
            await context.SaveChangesAsync(cancellationToken);
            return true;
        }

        /// <summary>
        /// True only when a failed call's reply names an administrator other than this participant,
        /// comparing normalized base URLs. A successful call, or a reply that names no
        /// administrator, gives false.
        /// </summary>
        private static bool NotHeardOfUs(SchedulerFederationCallResult result, SchedulerParticipantModel localParticipant)
        {
            if (!result.Success)
            {
                SchedulerFederationParticipantDto administrator = result.CurrentAdministrator;
                if (administrator != null)
                {
                    return SchedulerAdministration.Normalize(administrator.BaseUrl) != SchedulerAdministration.Normalize(localParticipant.BaseUrl);
                }
            }

            return false;
        }

        /// <summary>
        /// Unix milliseconds in UTC, the same unit as StartUtcMs, EndUtcMs and the other UtcMs
        /// fields it is compared with or stored in.
        /// </summary>
        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
