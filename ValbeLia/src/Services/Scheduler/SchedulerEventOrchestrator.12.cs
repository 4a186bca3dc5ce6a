/*
 * Moves each open scheduler event one step forward on every call to RunOnce. RunOnce loads the
 * local participant and every event that is neither completed nor cancelled before start, then
 * hands each event to Advance. Advance chooses a branch by status and time. Cancelling events are
 * forwarded to the other side and withdrawn from cores, and elapsed events are marked completed.
 * Other events go through invitations, removals, the participant's own answer and schedule
 * delivery, and within PushLead of the start through mesh freezing and preparation on local cores.
 * All state lives in the shared AppDbContext, and outgoing packages are queued as
 * SchedulerEventUpdate rows keyed by event, schedule version and host name, so a later pass can
 * see what was already queued.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Advances every scheduler event that is neither completed nor cancelled before its start.
    ///
    /// The participant that holds an event is its <b>publisher</b>: it invites the holders of the
    /// event's cores, delivers removals and the schedule, and freezes the mesh once every core has
    /// acknowledged. Every participant pushes the event to its cores shortly before it starts and
    /// tells them when it is cancelled.
    /// </summary>
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>How far ahead of the event cores are pushed their configuration.</summary>
        public static readonly TimeSpan PushLead = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Shared by every method of the pass. Changes to tracked entities persist only through the
        /// SaveChangesAsync calls that follow each step, so a step that returns before its save
        /// leaves its edits pending in the context.
        /// </summary>
        private AppDbContext dbContext;
        private SchedulerFederationClient federationClient;
        /// <summary>
        /// Maps an instance id to its gRPC client. A null client is how the push and cancel loops
        /// recognise a core that has no connection and must wait for a later pass.
        /// </summary>
        private AtherInstanceManager instances;
        private ILogger<SchedulerEventOrchestrator> log;

        /// <summary>
        /// Built over the same context as the orchestrator, so its participant and locality lookups
        /// read the same tracked data as the rest of the pass.
        /// </summary>
        private readonly SchedulerRouting routing;

        public SchedulerEventOrchestrator(
            AppDbContext context,
            SchedulerFederationClient federation,
            AtherInstanceManager instanceManager,
            ILogger<SchedulerEventOrchestrator> logger)
        {
            dbContext = context;
            federationClient = federation;
            instances = instanceManager;
            log = logger;

            routing = new SchedulerRouting(dbContext);
        }

        /// <summary>
        /// Runs one pass over all open events. If no participant is marked IsLocal, nothing
        /// happens, because every routing decision below compares against the local participant's
        /// id.
        /// </summary>
        public async Task RunOnce(CancellationToken cancellationToken = default)
        {
            SchedulerParticipantModel? localParticipant = await dbContext.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

            if (localParticipant == null)
            {
                return;
            }

            // Taken once per pass, so every event in the pass is judged against the same instant.
            // Each Advance call receives this value, while push timestamps use a fresh Now().
            long now = Now();

            // Materialised before the loop, so status changes made while advancing one event do
            // not change which events this pass visits. An event marked Completed now is simply
            // excluded on the next pass.
            List<SchedulerEventModel> events = await dbContext.SchedulerEvent
                .Where(e => e.Status != SchedulerEventStatus.Completed &&
                            e.Status != SchedulerEventStatus.CancelledBeforeStart)
                .ToListAsync(cancellationToken);

            foreach (SchedulerEventModel schedulerEvent in events)
            {
                try
                {
                    // Each event is isolated: a failure is logged and the loop continues with the
                    // next event. The exception filter lets OperationCanceledException escape, so
                    // cancelling the pass stops it instead of being logged per event.
                    await Advance(schedulerEvent, localParticipant, now, cancellationToken);
                }
                catch (Exception exception) when (exception is not OperationCanceledException)
                {
                    log.LogError(exception, "Scheduler: failed to advance event {Guid}", schedulerEvent.EventGuid);
                }
            }
        }

        /// <summary>
        /// Decides what to do for one event, in a fixed order. The order is cancellation first,
        /// then completion, then federation traffic, then the push window. It returns early at each
        /// gate, so cores are prepared only once the mesh is frozen.
        /// </summary>
        private async Task Advance(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            long now,
            CancellationToken cancellationToken)
        {
            // Checked before the end-time test, so a cancelling event is not turned into Completed
            // here. It stays Cancelling and is revisited on every pass.
            if (schedulerEvent.Status == SchedulerEventStatus.Cancelling)
            {
                // Forwarding the cancellation to the other side only happens while the window is
                // still open. After EndUtcMs only the local cores are still told.
                if (now < schedulerEvent.EndUtcMs)
                {
                    if (!schedulerEvent.IsRemoteOrigin)
                    {
                        // This participant published the event, so it queues the cancellation for
                        // the participant that holds the event's instance.
                        await DeliverCancellation(schedulerEvent, localParticipant, cancellationToken);
                    }
                    else if (schedulerEvent.HostCancelledAtUtcMs == null)
                    {
                        // A received event whose host has not been recorded as cancelling it yet
                        // reports the local cancellation back to its origin.
                        await DeliverOwnAnswer(schedulerEvent, localParticipant, cancellationToken);
                    }
                }

                // Runs on every pass, even after the end time, until each core with an instance
                // has reached the Cancelled push state.
                await TellCoresToCancel(schedulerEvent, cancellationToken);
                return;
            }

            // Example: with StartUtcMs 1000 and EndUtcMs 5000, a pass at now 5000 marks the event
            // Completed. From then on the query in RunOnce no longer loads it.
            if (now >= schedulerEvent.EndUtcMs)
            {
                schedulerEvent.Status = SchedulerEventStatus.Completed;
                AddChange(schedulerEvent, SchedulerEventChangeType.Completed, null, "window elapsed");
                await dbContext.SaveChangesAsync(cancellationToken);
                return;
            }

            // Events not received from another participant are published from here. Only the
            // publisher invites holders, delivers removals and schedules, and freezes the mesh.
            bool weArePublisher = !schedulerEvent.IsRemoteOrigin;

            if (weArePublisher)
            {
                // Invitations run before removals and before the schedule is queued, so holders
                // that do not yet know the event get a full package first.
                await DeliverPendingInvites(schedulerEvent, localParticipant, cancellationToken);
                await DeliverRemovals(schedulerEvent, localParticipant, cancellationToken);
            }
            else if (schedulerEvent.HostCancelledAtUtcMs == null)
            {
                // A receiver whose host has not cancelled keeps querying its origin. This lets it
                // notice a host-side cancellation.
                await DeliverOwnAnswer(schedulerEvent, localParticipant, cancellationToken);
            }

            // Runs on every pass for publisher and receiver alike, before the push-window gate.
            await PushScheduleToLocalCores(schedulerEvent, cancellationToken);

            if (weArePublisher)
            {
                await DeliverSchedule(schedulerEvent, localParticipant, cancellationToken);
            }

            // Example: with StartUtcMs 100000 and PushLead of 10 s, the push is due from now 90000
            // on. Before that, the pass ends after the schedule has been delivered.
            bool pushDue = now >= schedulerEvent.StartUtcMs - (long)PushLead.TotalMilliseconds;

            if (!pushDue)
            {
                return;
            }

            // Only the publisher builds the mesh, and only until MeshFrozenAtUtcMs is set. After
            // the freeze this block is skipped and cores are pushed directly.
            if (weArePublisher && schedulerEvent.MeshFrozenAtUtcMs == null)
            {
                bool distributed = await DistributeMesh(schedulerEvent, localParticipant, now, cancellationToken);

                if (!distributed)
                {
                    // Without a frozen mesh no core may be prepared, so the pass stops here and
                    // retries on the next run.
                    return;
                }
            }

            // A receiver reaches this point before it has the mesh and keeps waiting until
            // MeshFrozenAtUtcMs is set.
            if (schedulerEvent.MeshFrozenAtUtcMs == null)
            {
                log.LogDebug(
                    "Scheduler: event {Guid} is due but has no mesh yet, waiting for the publisher",
                    schedulerEvent.EventGuid);
                return;
            }

            // Prepares local cores on every pass inside the window. Already prepared cores are
            // skipped inside PushToLocalCores.
            await PushToLocalCores(schedulerEvent, cancellationToken);

            // Only a Scheduled event becomes Active, and only once the start has passed. Between
            // start minus PushLead and start, cores are prepared but the status stays Scheduled.
            if (schedulerEvent.Status == SchedulerEventStatus.Scheduled && now >= schedulerEvent.StartUtcMs)
            {
                schedulerEvent.Status = SchedulerEventStatus.Active;
                await dbContext.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Asks every not-local participant holding one of the event's cores whether it already
        /// holds it, inviting those that do not, and records the acknowledgements of those that do.
        /// </summary>
        private async Task DeliverPendingInvites(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            CancellationToken cancellationToken)
        {
            // Loads every core of the event, local ones included. Those cores are filtered out
            // below because they need no invitation.
            List<SchedulerEventCoreModel> eventCores = await dbContext.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id)
                .ToListAsync(cancellationToken);

            // Groups cores by the participant holding their instance, so each holder receives a
            // single query and, if needed, a single invitation.
            Dictionary<long, List<SchedulerEventCoreModel>> coresByParticipant = [];

            foreach (SchedulerEventCoreModel core in eventCores)
            {
                // Cores without an instance have no holder to invite.
                if (core.AtherInstanceModelId == null)
                {
                    continue;
                }

                // An unresolved participant is mapped to 0 and skipped together with the local
                // participant.
                long participantId = await routing.ParticipantIdOf(core.AtherInstanceModelId.Value) ?? 0;

                if (participantId == 0 || participantId == localParticipant.Id)
                {
                    continue;
                }

                if (!coresByParticipant.TryGetValue(participantId, out List<SchedulerEventCoreModel>? group))
                {
                    group = [];
                    coresByParticipant.Add(participantId, group);
                }

                group.Add(core);
            }

            if (coresByParticipant.Count == 0)
            {
                return;
            }

            // Fetches all holders in one query. Ids with no participant row drop out at the
            // TryGetValue below.
            Dictionary<long, SchedulerParticipantModel> participants = (await dbContext.SchedulerParticipant
                .Where(p => coresByParticipant.Keys.Contains(p.Id))
                .ToListAsync(cancellationToken))
                .ToDictionary(p => p.Id);

            foreach (KeyValuePair<long, List<SchedulerEventCoreModel>> pair in coresByParticipant)
            {
                if (!participants.TryGetValue(pair.Key, out SchedulerParticipantModel? holder))
                {
                    continue;
                }

                try
                {
                    // The query names the cores of this group, so the holder answers for exactly
                    // the cores it holds.
                    SchedulerCoreQueryResult query = await federationClient.QueryEvent(
                        holder,
                        new QueryEventRequest
                        {
                            EventGuid = schedulerEvent.EventGuid,
                            FromParticipantGuid = localParticipant.ParticipantGuid,
                            ForCores = { pair.Value.Select(c => c.CoreKey) }
                        },
                        cancellationToken);

                    // A failed query other than UnknownEvent is not acted on here. The same holder
                    // is simply queried again on the next pass.
                    if (!query.Success)
                    {
                        // UnknownEvent means the holder does not have the event yet. It receives a
                        // package with only its own cores, the party lines in OrderIndex order,
                        // the changes, and the resource bindings of those cores ordered by Id.
                        if (query.Status == EventActionStatus.UnknownEvent)
                        {
                            SchedulerEventPackageDto package = SchedulerPackageFactory.Build(
                                schedulerEvent,
                                pair.Value,
                                await dbContext.SchedulerEventPartyLine
                                    .Where(p => p.SchedulerEventModelId == schedulerEvent.Id)
                                    .OrderBy(p => p.OrderIndex)
                                    .ToListAsync(cancellationToken),
                                localParticipant,
                                await ChangesOf(schedulerEvent, cancellationToken),
                                await dbContext.SchedulerResourceBinding
                                    .Where(b => b.SchedulerEventCoreModelId != null &&
                                                pair.Value.Select(c => c.Id).Contains(b.SchedulerEventCoreModelId.Value))
                                    .OrderBy(b => b.Id)
                                    .ToListAsync(cancellationToken));

                            // The invitation itself records no acknowledgement. The
                            // acknowledgement is picked up by the query of a later pass.
                            await federationClient.InviteEvent(holder, package, localParticipant, cancellationToken);
                        }

                        continue;
                    }

                    // The single reply core is applied to every core of the group. Cores that
                    // already carry an acknowledgement time are left as they were.
                    foreach (SchedulerEventCoreModel core in pair.Value)
                    {
                        if (!core.ParticipantAcknowledgedAtUtcMs.HasValue)
                        {
                            GrpcEventHelper.PopulateAck(core, query.Reply.Core);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Caught per holder, so one unreachable participant does not stop the queries
                    // to the others.
                    log.LogWarning(
                        exception,
                        "Scheduler: event {Guid} could not be queried at participant {Participant}, will retry",
                        schedulerEvent.EventGuid,
                        holder.Name);
                }
            }

            // One save covers the acknowledgements of all holders.
            await dbContext.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Once every core of the event has acknowledged and none rejected its invitation, elects
        /// a publisher if there is none yet. When that is this participant, builds the mesh - each
        /// core's address and port block, the party-line definitions and the event's stream
        /// format - freezes it and starts delivering it. A mesh that cannot be built records its
        /// error instead. Returns whether the mesh was frozen.
        /// </summary>
        private async Task<bool> DistributeMesh(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            long now,
            CancellationToken cancellationToken)
        {
            // Freezing needs every core of the event, since the mesh is built from all of them.
            List<SchedulerEventCoreModel> cores = await dbContext.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id)
                .ToListAsync(cancellationToken);

            // An event without cores, or with any core still unacknowledged, is not frozen. For
            // example, with three cores and one null acknowledgement, the publisher waits.
            if (cores.Count == 0 || cores.Any(c => c.ParticipantAcknowledgedAtUtcMs == null))
            {
                return false;
            }

            // A single rejected invitation blocks the mesh. The first rejected core is the one
            // named in the change and the log.
            if (cores.Any(c => c.FailedReason == SchedulerCoreFailedReason.InviteRejected))
            {
                SchedulerEventCoreModel rejected = cores.First(c => c.FailedReason == SchedulerCoreFailedReason.InviteRejected);

                // The stored text is compared first, so the change, the log entry and the save
                // happen only on the first pass that sees the rejection.
                if (schedulerEvent.MeshLastError != "a core did not accept its invitation")
                {
                    schedulerEvent.MeshLastError = "a core did not accept its invitation";

                    AddChange(
                        schedulerEvent,
                        SchedulerEventChangeType.Rejected,
                        null,
                        $"{rejected.DisplayName} did not accept its invitation");

                    log.LogError(
                        "Scheduler: event {Guid} has no mesh because core {Core} did not accept its invitation: {Reason}",
                        schedulerEvent.EventGuid,
                        rejected.DisplayName,
                        rejected.FailedMessage);

                    await dbContext.SaveChangesAsync(cancellationToken);
                }

                return false;
            }

            // A publisher is elected only when none is set, so an election made on an earlier pass
            // stands.
            if (!schedulerEvent.PublisherParticipantModelId.HasValue)
            {
                await ElectPublisher(schedulerEvent, cancellationToken);
            }

            // Another participant elected as publisher builds the mesh itself. This participant
            // returns false and keeps waiting.
            if (schedulerEvent.PublisherParticipantModelId != localParticipant.Id)
            {
                log.LogDebug(
                    "Scheduler: waiting for elected publisher {Publisher} to publish event {Guid}",
                    schedulerEvent.PublisherParticipantModelId,
                    schedulerEvent.EventGuid);

                return false;
            }

            // Peer indices are (re)assigned only when at least one core is bound to a local
            // instance.
            if (cores.Any(c => c.AtherInstanceModelId != null &&
                               routing.IsLocal(c.AtherInstanceModelId, localParticipant.Id)))
            {
                AssignIndices(cores);
            }

            IReadOnlyDictionary<long, string> participantKeys = await ParticipantKeysOf(cores, cancellationToken);

            // A local participant missing from the key map falls back to SchedulerPeers.KeyOf, so
            // the mesh always gets a local peer key.
            if (!participantKeys.TryGetValue(localParticipant.Id, out string? localPeerKey))
            {
                localPeerKey = SchedulerPeers.KeyOf(localParticipant);
            }

            // The mesh is built from cores in the order returned by MostSibsFirst, not in database
            // order.
            List<SchedulerEventCoreModel> orderedCores = SchedulerPeers.MostSibsFirst(cores, participantKeys);

            IReadOnlyList<SchedulerMeshCore> meshCores = orderedCores.Select(ToMeshCore).ToList();

            List<SchedulerEventPartyLineModel> partyLines = await dbContext.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == schedulerEvent.Id)
                .OrderBy(p => p.OrderIndex)
                .ToListAsync(cancellationToken);

            IReadOnlyList<SchedulerMeshPartyLineDefinition> definitions = partyLines.Select(SchedulerMeshPartyLineDefinition.Of).ToList();

            // Returns either an error or a mesh. Its window is the event's start and end, and the
            // build time is the pass's now.
            SchedulerMeshResult mesh = SchedulerMeshBuilder.Build(
                localPeerKey,
                now,
                schedulerEvent.StartUtcMs,
                schedulerEvent.EndUtcMs,
                meshCores,
                definitions,
                null);

            // A build error is recorded like a rejection. MeshLastError is compared first, so a
            // repeated identical error neither adds a second change nor saves again.
            if (mesh.Error != null)
            {
                if (schedulerEvent.MeshLastError != mesh.Error)
                {
                    schedulerEvent.MeshLastError = mesh.Error;

                    AddChange(schedulerEvent, SchedulerEventChangeType.MeshFailed, null, mesh.Error);

                    log.LogWarning(
                        "Scheduler: event {Guid} has no mesh, every core must be the sib of each of its cores: {Error}",
                        schedulerEvent.EventGuid,
                        mesh.Error);

                    await dbContext.SaveChangesAsync(cancellationToken);
                }

                return false;
            }

            // Resources come only from the first core whose instance id equals
            // routing.LocalHolderId. When there is no local holder or no such core, the list is
            // empty.
            IReadOnlyList<SchedulerResourceBindingDefinition> resources = routing.LocalHolderId == null
                ? []
                : cores.FirstOrDefault(core => core.AtherInstanceModelId != null &&
                                               routing.LocalHolderId == (long?)core.AtherInstanceModelId.Value) is { } localHolderCore
                    ? await ResourceBindingsOf(localHolderCore.Id!.Value, cancellationToken)
                    : [];

            IReadOnlyDictionary<string, IReadOnlyList<long>> localPartyLineRoles = routing.LocalHolderId == null
                ? new Dictionary<string, IReadOnlyList<long>>()
                : await PartyLineRolesOf(schedulerEvent.Id!.Value, routing.LocalHolderId.Value, cancellationToken);

            // The founding join describes this participant's own place in the mesh. It supplies
            // the cores, party lines, resources and receive roles of the local join request.
            JoinSchedulerInput founding = mesh.Join(localPeerKey, founding: true, resources, localPartyLineRoles);

            PrepareEventRequest localJoin = GrpcEventHelper.BuildJoinRequest(schedulerEvent, founding.Cores, founding.PartyLines, StreamFormatOf(schedulerEvent), founding.Resources, founding.LocalPartyLineRoles);

            // The exported package is marked stale after the event's start time. It is also stored
            // encoded by peer key.
            schedulerEvent.MeshPackage = mesh.Export(staleAfterMs: schedulerEvent.StartUtcMs);
            schedulerEvent.MeshByPeerKey = SchedulerMeshPackageCodec.Encode(schedulerEvent.MeshPackage);
            // Built and frozen get the same timestamp. From here on, Advance skips DistributeMesh
            // for this event.
            schedulerEvent.MeshBuiltAtUtcMs = now;
            schedulerEvent.MeshFrozenAtUtcMs = now;
            // Both errors are cleared, so a later, different mesh failure is logged and recorded
            // again.
            schedulerEvent.MeshError = null;
            schedulerEvent.MeshLastError = null;

            AddChange(schedulerEvent, SchedulerEventChangeType.MeshFrozen, null, "all cores acknowledged");

            log.LogInformation("Scheduler: publisher {Guid} froze the mesh of event {Event}", localParticipant.ParticipantGuid, schedulerEvent.EventGuid);

            // Cores are signed in before the frozen state is saved.
            await SignInCores(localJoin, founding.PartyLines, cancellationToken);

            // Persists the freeze, the change entry and any newly assigned peer indices together.
            await dbContext.SaveChangesAsync(cancellationToken);

            // The outbox is emptied after the freeze has been saved and before DeliverTheMesh
            // runs.
            schedulerEvent.MeshOutbox = [];

            await DeliverTheMesh(schedulerEvent, localParticipant, cancellationToken);

            return true;
        }

        /// <summary>
        /// Keeps every core's PeerIndex that lies in 0..63 and is not yet taken. Duplicates and
        /// out-of-range values get a new index from the allocator. The first loop reserves every
        /// valid index before any allocation, so a new index cannot collide with a valid one that
        /// appears later in the list. Example: indices 2, 2 and 70 keep the first 2, while the
        /// second core and the core with 70 receive the next free indices.
        /// </summary>
        private static void AssignIndices(List<SchedulerEventCoreModel> cores)
        { 
            HashSet<int> taken = [];
            List<SchedulerEventCoreModel> unindexed = [];

            foreach (SchedulerEventCoreModel core in cores)
            {
                if (core.PeerIndex >= 0 && core.PeerIndex < 64 && taken.Add(core.PeerIndex))
                {
                    continue;
                }

                unindexed.Add(core);
            }

            foreach (SchedulerEventCoreModel core in unindexed)
            {
                int peerIndex = SchedulerPeerIndexAllocator.NextFree(taken);
                taken.Add(peerIndex);
                core.PeerIndex = peerIndex;
            }
        }

        /// <summary>
        /// Prepares the event on each of its cores that has an instance and is not prepared yet.
        /// Cores that share one ather-core with another are marked failed and only the first of
        /// them is pushed; cores that cannot be reached or are not licensed wait for the next pass.
        /// </summary>
        private async Task PushToLocalCores(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            using IDisposable asAdmin = GrpcCaller.AsAdmin();

            // All cores are loaded, not only local ones, because every prepare request carries the
            // whole mesh.
            List<SchedulerEventCoreModel> allCores = await dbContext.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .ToListAsync(cancellationToken);

            // Looked up again here. If no participant is local, the filter below selects no core.
            SchedulerParticipantModel? localParticipant = await dbContext.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

            // Only cores bound to an instance of this participant can be pushed. All other cores
            // stay in the mesh through allCores.
            List<SchedulerEventCoreModel> mine = allCores.Where(c => c.AtherInstanceModelId != null &&
                                                                    localParticipant != null &&
                                                                    routing.IsLocal(c.AtherInstanceModelId, localParticipant.Id)).ToList();

            // Nothing to push when every core lives at other participants.
            if (mine.Count == 0)
            {
                log.LogDebug("Scheduler: event {Guid} has no cores at this participant to push to", schedulerEvent.EventGuid);
                return;
            }

            List<SchedulerEventPartyLineModel> partyLines = await dbContext.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .OrderBy(p => p.OrderIndex)
                .ToListAsync(cancellationToken);

            // Built from all cores, so each prepared core learns every peer of the event.
            IReadOnlyList<SchedulerMeshCore> meshCores = allCores.Select(ToMeshCore).ToList();
            IReadOnlyList<SchedulerMeshPartyLineDefinition> definitions = partyLines.Select(SchedulerMeshPartyLineDefinition.Of).ToList();

            // Integer division truncates. For example, a window of 90500 ms gives a duration of 90
            // seconds.
            long durationSeconds = (schedulerEvent.EndUtcMs - schedulerEvent.StartUtcMs) / 1000;
            SchedulerStreamFormat format = StreamFormatOf(schedulerEvent);
            HashSet<long> sharingACore = [];

            // Several local cores bound to the same instance cannot all be prepared. The core with
            // the lowest Id is kept and the others are set aside.
            foreach (IGrouping<long, SchedulerEventCoreModel> group in mine
                .GroupBy(c => c.AtherInstanceModelId!.Value)
                .Where(g => g.Count() > 1))
            {
                SchedulerEventCoreModel kept = group.OrderBy(c => c.Id).First();

                foreach (SchedulerEventCoreModel rejected in group.Where(c => c.Id != kept.Id))
                {
                    // Recorded on every pass, so the set-aside cores are skipped below even when
                    // they were already marked Failed earlier.
                    sharingACore.Add(rejected.Id!.Value);

                    // The error text and the log entry are written only on the transition to
                    // Failed, not again on later passes.
                    if (rejected.PushState != SchedulerCorePushState.Failed)
                    {
                        rejected.PushState = SchedulerCorePushState.Failed;

                        rejected.LastError =
                            "shares its ather-core with '" + kept.DisplayName + "', which carries the event there; " +
                            "save the event's sites again to merge them";

                        log.LogError(
                            "Scheduler: event {Guid} has cores {Core} and {Kept} on the same ather-core; only the latter is pushed",
                            schedulerEvent.EventGuid,
                            rejected.DisplayName,
                            kept.DisplayName);
                    }
                }
            }

            if (sharingACore.Count > 0)
            {
                await dbContext.SaveChangesAsync(cancellationToken);
            }

            foreach (SchedulerEventCoreModel core in mine)
            {
                // A core is prepared only once. Prepared cores are skipped on every later pass
                // inside the window.
                if (core.PushState == SchedulerCorePushState.Prepared)
                {
                    continue;
                }

                if (sharingACore.Contains(core.Id!.Value))
                {
                    continue;
                }

                IReadOnlyList<SchedulerResourceBindingDefinition> resources = await ResourceBindingsOf(core.Id!.Value, cancellationToken);

                // With no client, the core becomes Waiting and is saved at once, so its state is
                // recorded even if a later core throws.
                AudioEngineGrpcClient? client = instances.GetClient(core.AtherInstanceModelId!.Value);

                if (client == null)
                {
                    core.PushState = SchedulerCorePushState.Waiting;
                    core.LastError = "no connection to this core";

                    log.LogWarning(
                        "Scheduler: event {Guid} cannot reach core {Core} (instance {Instance}); it has no connection, will retry",
                        schedulerEvent.EventGuid,
                        core.DisplayName,
                        core.AtherInstanceModelId.Value);

                    await dbContext.SaveChangesAsync(cancellationToken);
                    continue;
                }

                // Each request carries the core's own PeerKey, the full mesh and party-line
                // definitions, the stream format, the resources of this core, and the receive
                // roles of its instance.
                PrepareEventRequest request = SchedulerPrepareRequestFactory.Build(
                    schedulerEvent.EventGuid,
                    schedulerEvent.Name,
                    schedulerEvent.StartUtcMs,
                    durationSeconds,
                    core.PeerKey,
                    meshCores,
                    definitions,
                    null,
                    format,
                    resources,
                    await PartyLineRolesOf(schedulerEvent.Id!.Value, core.AtherInstanceModelId.Value, cancellationToken));

                // The peer count excludes the core being pushed. For example, four mesh cores are
                // logged as three peer cores.
                log.LogInformation(
                    "Scheduler: pushing event {Guid} to core {Core} as peer {PeerKey}, {PartyLines} party line(s), {Peers} peer core(s), {Resources} resource binding(s)",
                    schedulerEvent.EventGuid,
                    core.DisplayName,
                    core.PeerKey,
                    definitions.Count,
                    meshCores.Count - 1,
                    resources.Count);

                SchedulerCoreCallResult result = await client.PrepareEvent(request, cancellationToken);

                // Stamped after every call, whatever the outcome.
                core.LastPushedAtUtcMs = Now();

                if (result.Success)
                {
                    // Success records the schedule version that was pushed along with the Prepared
                    // state.
                    core.PushState = SchedulerCorePushState.Prepared;
                    core.PushedScheduleVersion = schedulerEvent.ScheduleVersion;
                    core.LastError = null;

                    log.LogInformation("Scheduler: event {Guid} prepared on core {Core}", schedulerEvent.EventGuid, core.DisplayName);
                }
                else if (result.Unreachable)
                {
                    // An unreachable core stays Waiting and is tried again on the next pass.
                    core.PushState = SchedulerCorePushState.Waiting;
                    core.LastError = result.Message;

                    log.LogWarning("Scheduler: event {Guid} did not reach core {Core}, will retry: {Error}", schedulerEvent.EventGuid, core.DisplayName, result.Message);
                }
                else if (result.Status == EventActionStatus.NotLicensed)
                {
                    // A core that is not licensed is treated like an unreachable one and waits for
                    // a later pass.
                    core.PushState = SchedulerCorePushState.Waiting;
                    core.LastError = result.Message;

                    log.LogWarning("Scheduler: core {Core} is not licensed for event scheduling, so event {Guid} waits until it is: {Error}", core.DisplayName, schedulerEvent.EventGuid, result.Message);
                }
                else
                {
                    // Any other refusal marks the core Failed. Only Prepared and shared-instance
                    // cores are skipped above, so a Failed core is pushed again on the next pass.
                    core.PushState = SchedulerCorePushState.Failed;
                    core.LastError = result.Message;

                    log.LogError("Scheduler: core {Core} refused event {Guid}: {Error}", core.DisplayName, schedulerEvent.EventGuid, result.Message);
                }

                // Saved after each core, so results already obtained survive an exception on a
                // later core.
                await dbContext.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Cancels the event on each of its cores that has an instance and has not been cancelled
        /// yet; cores that cannot be reached are tried again on the next pass.
        /// </summary>
        private async Task TellCoresToCancel(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            using IDisposable asAdmin = GrpcCaller.AsAdmin();

            // Every core of the event is considered, local or not. Only the presence of a client
            // decides whether it can be reached.
            List<SchedulerEventCoreModel> cores = await dbContext.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .ToListAsync(cancellationToken);

            foreach (SchedulerEventCoreModel core in cores)
            {
                if (core.AtherInstanceModelId == null)
                {
                    continue;
                }

                // Cores already at Cancelled are not called again.
                if (core.PushState == SchedulerCorePushState.Cancelled)
                {
                    continue;
                }

                AudioEngineGrpcClient? client = instances.GetClient(core.AtherInstanceModelId.Value);

                // No client means no call and no state change. The core is retried on the next
                // pass.
                if (client == null)
                {
                    log.LogWarning(
                        "Scheduler: event {Guid} cannot reach core {Core} (instance {Instance}) to cancel it; it has no connection, will retry",
                        schedulerEvent.EventGuid,
                        core.DisplayName,
                        core.AtherInstanceModelId.Value);

                    continue;
                }

                SchedulerCoreCallResult result = await client.CancelEvent(
                    new CancelEventRequest { EventGuid = schedulerEvent.EventGuid },
                    cancellationToken);

                // An unreachable instance leaves the core as it was for a retry, and nothing is
                // saved for it.
                if (result.Unreachable)
                {
                    log.LogWarning("Scheduler: event {Guid} was not cancelled on core {Core} because the instance is unreachable; will retry", schedulerEvent.EventGuid, core.DisplayName);
                    continue;
                }

                // UnknownEvent also counts as done, since the core no longer holds the event.
                if (result.Status is EventActionStatus.Cancelled or EventActionStatus.UnknownEvent)
                {
                    core.PushState = SchedulerCorePushState.Cancelled;
                    core.LastError = null;
                    log.LogInformation("Scheduler: event {Guid} left core {Core} ({Status})", schedulerEvent.EventGuid, core.DisplayName, result.Status);
                }
                else
                {
                    // A refusal keeps the previous push state, so the cancel is attempted again on
                    // the next pass.
                    log.LogError("Scheduler: core {Core} refused to cancel event {Guid}: {Error}", core.DisplayName, schedulerEvent.EventGuid, result.Message);
                }

                await dbContext.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Queues, for each other participant holding cores of the event, the schedule package
        /// of the current version - its cores, the party lines, the pending changes and the
        /// resource bindings - unless one was already queued for that participant.
        /// </summary>
        private async Task DeliverSchedule(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            CancellationToken cancellationToken)
        {
            // Loads all cores of the event. Local cores drop out below because the local
            // participant needs no package.
            IReadOnlyList<SchedulerEventCoreModel> cores = await dbContext.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id)
                .ToListAsync(cancellationToken);

            // An event without cores has no one to send a schedule to.
            if (cores.Count == 0)
            {
                return;
            }

            Dictionary<long, List<SchedulerEventCoreModel>> coresByParticipant = [];

            foreach (SchedulerEventCoreModel core in cores)
            {
                if (core.AtherInstanceModelId == null)
                {
                    continue;
                }

                // As with invitations, unresolved participants map to 0 and are skipped along with
                // the local participant.
                long participantId = await routing.ParticipantIdOf(core.AtherInstanceModelId.Value) ?? 0;

                if (participantId == 0 || participantId == localParticipant.Id)
                {
                    continue;
                }

                if (!coresByParticipant.TryGetValue(participantId, out List<SchedulerEventCoreModel>? holderCores))
                {
                    // The first core of a participant starts its list, and later cores are
                    // appended to it.
                    coresByParticipant[participantId] = [core];
                }
                else
                {
                    holderCores.Add(core);
                }
            }

            if (coresByParticipant.Count == 0)
            {
                return;
            }

            Dictionary<long, SchedulerParticipantModel> participants = (await dbContext.SchedulerParticipant
                    .Where(p => coresByParticipant.Keys.Contains(p.Id))
                    .ToListAsync(cancellationToken))
                .ToDictionary(p => p.Id);

            List<SchedulerEventPartyLineModel> partyLines = await dbContext.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .OrderBy(p => p.OrderIndex)
                .ToListAsync(cancellationToken);

            // Loads bindings of every core, not only this event's cores. Each package then keeps
            // only the bindings of that participant's cores.
            List<SchedulerResourceBindingModel> resourceBindings = await dbContext.SchedulerResourceBinding
                .Where(b => b.SchedulerEventCoreModelId != null)
                .ToListAsync(cancellationToken);

            // Loaded once and shared by all packages of this pass.
            List<SchedulerEventChangeModel> pendingChanges = await ChangesOf(schedulerEvent, cancellationToken);

            foreach (KeyValuePair<long, List<SchedulerEventCoreModel>> pair in coresByParticipant)
            {
                // Participants without a hostname cannot be addressed and get no package.
                if (!participants.TryGetValue(pair.Key, out SchedulerParticipantModel? participant) || participant.Hostname == null)
                {
                    continue;
                }

                SchedulerEventPackageDto package = SchedulerPackageFactory.Build(
                    schedulerEvent,
                    pair.Value,
                    partyLines,
                    localParticipant,
                    pendingChanges,
                    resourceBindings.Where(b => pair.Value.Select(c => c.Id).Contains(b.SchedulerEventCoreModelId!.Value)).ToList());

                string hostname = GrpcEventHelper.ServerName(participant.Hostname);

                // Deduplicated by event, schedule version and host. A new ScheduleVersion queues a
                // fresh package, while the same version is queued once per host.
                if (!dbContext.SchedulerEventUpdate.Any(c => c.SchedulerEventModelId == schedulerEvent.Id
                        && c.VersionNumber == schedulerEvent.ScheduleVersion
                        && c.HostName == hostname))
                {
                    dbContext.SchedulerEventUpdate.Add(new SchedulerEventUpdateModel
                    {
                        SchedulerEventModelId = schedulerEvent.Id!.Value,
                        VersionNumber = schedulerEvent.ScheduleVersion,
                        HostName = GrpcEventHelper.ServerName(participant.Hostname),
                        Schedule = package.Export(),
                    });
                }
            }

            // One save covers the rows queued for all participants.
            await dbContext.SaveChangesAsync(cancellationToken);
        }


        /// <summary>
        /// Queues, for each other participant whose cores were removed from the event, a removal
        /// package per removed core unless an update of the current version was already queued
        /// for it, then clears the stale remote tags and the pending station removals.
        /// </summary>
        private async Task DeliverRemovals(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            CancellationToken cancellationToken)
        {
            // Every remote tag of the event counts as a removed core that still has to be reported
            // to its participant.
            List<SchedulerEventCoreRemoteTagModel> staleRemoteTags = await dbContext.SchedulerEventCoreRemoteTag
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id)
                .ToListAsync(cancellationToken);

            if (staleRemoteTags.Count == 0)
            {
                return;
            }

            Dictionary<long, List<SchedulerEventCoreRemoteTagModel>> byParticipant = [];

            foreach (SchedulerEventCoreRemoteTagModel remoteTag in staleRemoteTags)
            {
                // Tags whose instance resolves to no participant, or to the local one, are skipped
                // here.
                long participantId = await routing.ParticipantIdOf(remoteTag.AtherInstanceModelId) ?? 0;

                if (participantId == 0 || participantId == localParticipant.Id)
                {
                    continue;
                }

                if (!byParticipant.TryGetValue(participantId, out List<SchedulerEventCoreRemoteTagModel>? group))
                {
                    group = [];
                    byParticipant.Add(participantId, group);
                }

                group.Add(remoteTag);
            }

            if (byParticipant.Count == 0)
            {
                return;
            }

            Dictionary<long, SchedulerParticipantModel> participants = (await dbContext.SchedulerParticipant
                    .Where(p => byParticipant.Keys.Contains(p.Id))
                    .ToListAsync(cancellationToken))
                .ToDictionary(p => p.Id);

            foreach (KeyValuePair<long, List<SchedulerEventCoreRemoteTagModel>> pair in byParticipant)
            {
                if (!participants.TryGetValue(pair.Key, out SchedulerParticipantModel? participant) || participant.Hostname == null)
                {
                    continue;
                }

                // The condition depends only on event, version and host, not on the tag. So a
                // participant gets removal packages for all of its tags or for none. Example: if
                // an update of the current version is already queued for that host, no tag of it
                // is sent.
                List<SchedulerEventCoreRemoteTagModel> forIt = pair.Value.Where(c =>
                        !dbContext.SchedulerEventUpdate.Any(d => d.SchedulerEventModelId == schedulerEvent.Id
                                                               && d.VersionNumber == schedulerEvent.ScheduleVersion
                                                               && d.HostName == GrpcEventHelper.ServerName(participant.Hostname)))
                    .ToList();

                if (forIt.Count <= 0) continue;

                // Stations are loaded once per participant to find the station of each removed
                // core.
                List<SchedulerStationModel> sitesBefore = await dbContext.SchedulerStation
                    .Where(c => c.SchedulerEventModelId == schedulerEvent.Id)
                    .ToListAsync();

                foreach (SchedulerEventCoreRemoteTagModel remoteTag in forIt)
                {
                    // The station may be absent. The package is then built with a null site.
                    SchedulerStationModel? site = sitesBefore.FirstOrDefault(c => c.Id == remoteTag.SchedulerStationModelId);
                    SchedulerEventPackageDto package = SchedulerPackageFactory.BuildRemovedCore(schedulerEvent, localParticipant, remoteTag, site, SchedulerPeers.Alternatives.ToDictionary(c => c.DefaultString));
                    string hostname = GrpcEventHelper.ServerName(participant.Hostname);

                    // One row per removed core. Several rows can share the same event, version and
                    // host.
                    dbContext.SchedulerEventUpdate.Add(new SchedulerEventUpdateModel
                    {
                        SchedulerEventModelId = schedulerEvent.Id!.Value,
                        VersionNumber = schedulerEvent.ScheduleVersion,
                        HostName = hostname,
                        Schedule = package.Export(),
                    });
                }
            }

            // Every loaded tag is removed, including tags skipped above, whether for a local or
            // unknown participant or for an already queued host.
            dbContext.RemoveRange(staleRemoteTags);

            // Pending station removals are cleared in the same save as the tags.
            schedulerEvent.PendingStationRemovals = [];

            await dbContext.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Queues the cancellation package of an event this participant published for the
        /// participant the event is routed to, unless the event is routed locally or an update of
        /// the current version was already queued for that host.
        /// </summary>
        private async Task DeliverCancellation(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            CancellationToken cancellationToken)
        {
            // This method only acts for events published here. Advance calls it only for those, so
            // this guard does not trigger on that path.
            if (schedulerEvent.IsRemoteOrigin)
            {
                log.LogWarning(
                    "Scheduler: event {Guid} was cancelled at the host, but this node holds its origin - there is nobody to forward the cancellation to", schedulerEvent.EventGuid);
                return;
            }

            // An event routed to a local instance has no other participant to tell.
            if (routing.IsLocal(schedulerEvent.AtherInstanceModelId, localParticipant.Id))
            {
                return;
            }

            // A null instance id is looked up as 0. A holder that cannot be found ends the method
            // below.
            long holderId = await routing.ParticipantIdOf(schedulerEvent.AtherInstanceModelId ?? 0) ?? 0;
            SchedulerParticipantModel? holder = await dbContext.SchedulerParticipant
                .FirstOrDefaultAsync(p => p.Id == holderId, cancellationToken);

            if (holder == null || holder.Hostname == null)
            {
                return;
            }

            string hostname = GrpcEventHelper.ServerName(holder.Hostname);

            // An event that stays Cancelling is seen on every pass; its cancellation is queued once.
            if (dbContext.SchedulerEventUpdate.Any(c => c.SchedulerEventModelId == schedulerEvent.Id
                    && c.VersionNumber == schedulerEvent.ScheduleVersion
                    && c.HostName == hostname))
            {
                return;
            }

            // The package is keyed by the current schedule version. A version change after the
            // cancel would queue another row for the same host.
            dbContext.SchedulerEventUpdate.Add(new SchedulerEventUpdateModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                VersionNumber = schedulerEvent.ScheduleVersion,
                HostName = hostname,
                Schedule = SchedulerPackageFactory.BuildCancellation(schedulerEvent, localParticipant).Export(),
            });

            await dbContext.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// For events received from another participant: queries the origin participant, records a
        /// cancellation made at the host, or tells the host about a local cancellation.
        /// </summary>
        private async Task DeliverOwnAnswer(
            SchedulerEventModel schedulerEvent,
            SchedulerParticipantModel localParticipant,
            CancellationToken cancellationToken)
        {
            // Events published here have no origin to answer.
            if (!schedulerEvent.IsRemoteOrigin)
            {
                return;
            }

            // The holder here is the participant the event came from, not the holder of the
            // event's instance.
            SchedulerParticipantModel? holder = await dbContext.SchedulerParticipant
                .FirstOrDefaultAsync(p => p.Id == schedulerEvent.RemoteOriginParticipantModelId, cancellationToken);

            if (holder == null || holder.Hostname == null)
            {
                return;
            }

            // Looks up an already queued update of the current version for the origin host.
            SchedulerEventUpdateModel? update = dbContext.SchedulerEventUpdate.FirstOrDefault(c =>
                c.SchedulerEventModelId == schedulerEvent.Id
                && c.VersionNumber == schedulerEvent.ScheduleVersion
                && c.HostName == GrpcEventHelper.ServerName(holder.Hostname));

            // A cancellation row is queued only for a cancelling event that has none yet. It is
            // added to the context here and saved by a later save on the same context.
            if (update == null && schedulerEvent.Status == SchedulerEventStatus.Cancelling)
            {
                update = new SchedulerEventUpdateModel
                {
                    SchedulerEventModelId = schedulerEvent.Id!.Value,
                    VersionNumber = schedulerEvent.ScheduleVersion,
                    HostName = GrpcEventHelper.ServerName(holder.Hostname),
                    Schedule = SchedulerPackageFactory
                        .BuildCancellation(schedulerEvent, localParticipant).Export(),
                };

                await dbContext.SchedulerEventUpdate.AddAsync(update, cancellationToken);
            }

            // The query names no cores, so it asks only about the event itself.
            SchedulerCoreQueryResult query = await federationClient.QueryEvent(
                holder,
                new QueryEventRequest
                {
                    EventGuid = schedulerEvent.EventGuid,
                    FromParticipantGuid = localParticipant.ParticipantGuid
                },
                cancellationToken);

            // A successful query means the host still knows the event. The cancellation package is
            // sent only when the query fails for a cancelling event.
            if (query.Success)
            {
                // A host-side cancellation is stamped with the time and the name reported by the
                // host. Once HostCancelledAtUtcMs is set, Advance stops calling this method for
                // the event.
                if (query.Reply.Core.Event.Status == EventActionStatus.Cancelled)
                {
                    schedulerEvent.HostCancelledAtUtcMs = Now();
                    schedulerEvent.HostCancelledByName = query.Reply.Core.Event.CancelledByParticipantName;

                    log.LogInformation("Scheduler: event {Guid} was cancelled by its host {Participant}", schedulerEvent.EventGuid, holder.Name);
                    // Local cores leave the event right away instead of waiting for the next pass.
                    await TellCoresToCancel(schedulerEvent, cancellationToken);
                }

                return;
            }

            // A failed query for an event that is not cancelling does nothing, and the query
            // repeats on the next pass.
            if (schedulerEvent.Status != SchedulerEventStatus.Cancelling)
            {
                return;
            }

            // A failed query for a cancelling event sends the cancellation directly through the
            // invite call, in addition to the queued row.
            SchedulerEventPackageDto package = SchedulerPackageFactory.BuildCancellation(
                schedulerEvent,
                localParticipant);

            await federationClient.InviteEvent(holder, package, localParticipant, cancellationToken);

            log.LogInformation("Scheduler: told its host {Participant} that event {Guid} was cancelled", holder.Name, schedulerEvent.EventGuid);
        }

        /// <summary>
        /// UTC Unix milliseconds, the same unit as StartUtcMs and EndUtcMs, which it is compared
        /// with directly.
        /// </summary>
        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Collects the event's codec, sample rate and packet time into the format sent to cores in
        /// prepare and join requests.
        /// </summary>
        public static SchedulerStreamFormat StreamFormatOf(SchedulerEventModel schedulerEvent)
        {
            return new SchedulerStreamFormat
            {
                Codec = schedulerEvent.StreamCodec,
                SampleRate = schedulerEvent.StreamSampleRate,
                PacketTimeMicroseconds = schedulerEvent.StreamPacketTimeMicroseconds
            };
        }

        /// <summary>
        /// Every resource binding of an event core, ordered so that each comes after the
        /// bindings it depends on.
        /// </summary>
        public static async Task<IReadOnlyList<SchedulerResourceBindingDefinition>> ResourceBindingsOf(
            AppDbContext context,
            long eventCoreId,
            CancellationToken cancellationToken)
        {
            // Only bindings of this event core are considered. Without any, the method returns an
            // empty list before any further queries.
            List<SchedulerResourceBindingModel> bindings = await context.SchedulerResourceBinding
                .Where(b => b.SchedulerEventCoreModelId == eventCoreId)
                .ToListAsync(cancellationToken);

            if (bindings.Count == 0)
            {
                return [];
            }

            // Differences in which a binding of this core is the source.
            List<SchedulerResourceDifferenceModel> differences = await context.SchedulerResourceDifference
                .Where(d => d.SchedulerResourceBindingModelId != null && bindings.Select(b => b.Id).Contains(d.SchedulerResourceBindingModelId))
                .ToListAsync(cancellationToken);

            // Differences in which a binding of this core is the result.
            List<SchedulerResourceDifferenceModel> underlying = await context.SchedulerResourceDifference
                .Where(d => d.ResultSchedulerResourceBindingModelId != null
                            && bindings.Select(b => b.Id).Contains(d.ResultSchedulerResourceBindingModelId))
                .ToListAsync(cancellationToken);

            // Assets of this core only, so an asset id belonging to another core resolves to a
            // null AssetGuid.
            Dictionary<long, SchedulerResourceAssetModel> assetsById = (await context.SchedulerResourceAsset
                    .Where(a => a.SchedulerEventCoreModelId == eventCoreId)
                    .ToListAsync(cancellationToken))
                .ToDictionary(a => a.Id!.Value);

            // The join runs in memory against the station set. A binding whose station is not
            // found produces no definition.
            IEnumerable<SchedulerResourceBindingDefinition> resources =
                from binding in bindings
                join station in context.SchedulerStation on binding.SchedulerStationModelId equals station.Id
                select new SchedulerResourceBindingDefinition
                {
                    Guid = binding.BindingGuid,
                    Kind = binding.Kind,
                    Name = binding.Name,
                    StationGuid = station.StationGuid,
                    AssetGuid = assetsById.GetValueOrDefault(binding.SchedulerResourceAssetModelId ?? 0)?.AssetGuid,
                    Source = SchedulerStationFactory.SourceProfileOf(binding.SourceProfile),
                    Bus = binding.Bus,
                    Gain = binding.Gain,
                    FaderMapping = binding.FaderMapping,
                    ChannelMapping = SchedulerEventHelper.Deserialize<List<SchedulerResourceChannelModel>>(binding.ChannelMapping)?.Select(SchedulerMeshResourceBinding.ChannelDefinitionOf).ToList() ?? [],
                    PictureLayout = SchedulerEventHelper.Deserialize<SchedulerPictureLayout>(binding.PictureLayout),
                    UnderlyingBindingGuids = differences
                        .Where(d => d.SchedulerResourceBindingModelId == binding.Id)
                        .Select(d => d.ResultSchedulerResourceBindingModelId)
                        .OfType<long>()
                        .Where(id => bindings.Any(b => b.Id == id))
                        .Select(id => bindings.First(b => b.Id == id).BindingGuid)
                        .ToList(),
                    DifferenceGuids = underlying
                        .Where(d => d.ResultSchedulerResourceBindingModelId == binding.Id)
                        .Select(d => d.DifferenceGuid)
                        .ToList(),
                };

            // The final order comes from OrderByDependency, not from the database order of the
            // bindings.
            return SchedulerEventHelper.OrderByDependency(resources);
        }

        /// <summary>
        /// The party lines in which one instance's cores of the event receive, keyed by the
        /// line's GUID.
        /// </summary>
        public static async Task<IReadOnlyDictionary<string, IReadOnlyList<long>>> PartyLineRolesOf(
            AppDbContext context,
            long eventId,
            long atherInstanceId,
            CancellationToken cancellationToken)
        {
            // Ids of the event's cores bound to this instance. No core means no roles.
            List<long> coreIds = await context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId == atherInstanceId)
                .Select(c => c.Id!.Value)
                .ToListAsync(cancellationToken);

            if (coreIds.Count == 0)
            {
                return new Dictionary<string, IReadOnlyList<long>>();
            }

            List<SchedulerEventPartyLineModel> partyLines = await context.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == eventId)
                .ToListAsync(cancellationToken);

            // Distinct party lines in which any of these cores has the Received role.
            List<long> partyLineIds = await context.SchedulerEventPartyLineParticipant
                .Where(p => p.SchedulerEventModelId == eventId
                            && p.SchedulerEventCoreModelId != null
                            && coreIds.Contains(p.SchedulerEventCoreModelId!.Value)
                            && p.Role == SchedulerPartyLineRole.Received)
                .Select(p => p.SchedulerEventPartyLineModelId)
                .Distinct()
                .ToListAsync(cancellationToken);

            // Keyed by the party line's GUID as a string. Each value is the same fixed one-element
            // list.
            return partyLines
                .Where(line => partyLineIds.Contains(line.Id!.Value))
                .ToDictionary<SchedulerEventPartyLineModel, string, IReadOnlyList<long>>(
                    line => line.PartyLineGuid.ToString(), IReadOnlyList<long> (_) => [3L]);
        }

        /// <summary>
        /// Binds the shared context, so instance methods can call the static query without passing
        /// it.
        /// </summary>
        private Task<IReadOnlyDictionary<string, IReadOnlyList<long>>> PartyLineRolesOf(
            long eventId,
            long atherInstanceId,
            CancellationToken cancellationToken)
        {
            return PartyLineRolesOf(dbContext, eventId, atherInstanceId, cancellationToken);
        }

        private Task<IReadOnlyList<SchedulerResourceBindingDefinition>> ResourceBindingsOf(
            long eventCoreId,
            CancellationToken cancellationToken)
        {
            return ResourceBindingsOf(dbContext, eventCoreId, cancellationToken);
        }

        private static SchedulerFederationParticipantDto Describe(SchedulerParticipantModel participant)
        {
            return SchedulerFederationClient.Describe(participant);
        }

        /// <summary>
        /// Copies the five fields the mesh needs. Both mesh building and prepare requests use this
        /// projection, so they see the same peer data.
        /// </summary>
        private static SchedulerMeshCore ToMeshCore(SchedulerEventCoreModel core)
        {
            return new SchedulerMeshCore
            {
                PeerKey = core.PeerKey,
                DisplayName = core.DisplayName,
                AudioIpAddress = core.AudioIpAddress,
                PortBase = core.PortBase,
                PeerIndex = core.PeerIndex
            };
        }
    }
}
