/*
 * Reads and updates the scheduler's per-core records for one stored event through the given
 * AppDbContext. GetHeldCoreIdsAsync maps the event's party line keys to the web panel role ids
 * bound to them, keeping only roles whose audio network configuration belongs to the requested
 * ather instance. PushEventAsync sends the event's current window to each registered core that is
 * behind the event's schedule version, then records the outcome on that core's row. Each row is
 * saved straight after its own call.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Security;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Turns stored scheduler operations into commands on the connected ather cores, and
    /// keeps each stored event in step with the core that holds it.
    /// </summary>
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>
        /// The web panel roles bound to the party lines of an event on one ather instance,
        /// given as party line key → role ids.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, IReadOnlyList<long>>> GetHeldCoreIdsAsync(
            long eventId,
            long atherInstanceId,
            AppDbContext context,
            CancellationToken cancellationToken)
        {
            // Two inner joins link each binding to its role and then to the role's audio network
            // configuration. A role whose configuration id is null matches no configuration, so it
            // drops out. The instance filter then keeps only roles configured on the requested
            // instance.
            var roleBindings = await context.SchedulerEventPartyLineRole
                .Where(r => r.SchedulerEventModelId == eventId)
                .Join(
                      context.WebPanelRole,
                      r => r.WebPanelRoleModelId,
                      role => role.Id,
                      (r, role) => new
                                   {
                                       r.PartyLineKey,
                                       RoleId = role.Id,
                                       role.AtherInstanceAudioNetworkConfigurationModelId
                                   })
                .Join(
                      context.AtherInstanceAudioNetworkConfiguration,
                      x => x.AtherInstanceAudioNetworkConfigurationModelId,
                      j => (long?)j.Id,
                      (x, j) => new
                                {
                                    x.PartyLineKey,
                                    x.RoleId,
                                    j.AtherInstanceModelId
                                })
                .Where(x => x.AtherInstanceModelId == atherInstanceId)
                .ToListAsync(cancellationToken);

            // Grouping runs in memory after the query. Keys appear only for party lines with at
            // least one matching role, so the dictionary is empty when none match. Keys compare
            // ordinally, so "A" and "a" are separate party lines, and role ids are not
            // de-duplicated.
            return roleBindings
                   .GroupBy(x => x.PartyLineKey, StringComparer.Ordinal)
                   .ToDictionary(g => g.Key,
                                 g => (IReadOnlyList<long>)g.Select(x => x.RoleId).ToList(),
                                 StringComparer.Ordinal);
        }

        /// <summary>
        /// Pushes the latest window of a stored event to every core that has it registered
        /// with an older schedule version.
        /// </summary>
        public async Task PushEventAsync(SchedulerEventModel schedulerEvent, AppDbContext context, CancellationToken cancellationToken)
        {
            using IDisposable _ = GrpcCaller.AsAdmin();
            {
                // Id.Value requires a saved event. Only cores attached to an instance, in
                // Registered state and holding an older ScheduleVersion are selected. For example,
                // a core that has pushed version 3 is picked up for an event at version 4, but not
                // for one at version 3.
                List<SchedulerEventCoreModel> cores = await context.SchedulerEventCore
                                                                   .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value
                                                                            && c.AtherInstanceModelId != null
                                                                            && c.PushState == SchedulerCorePushState.Registered
                                                                            && c.PushedScheduleVersion < schedulerEvent.ScheduleVersion)
                                                                   .ToListAsync(cancellationToken);
                // With no core behind, nothing is called and nothing is saved.
                if (cores.Count == 0)
                    return;

                // Integer division truncates to whole seconds, so a start of 0 and an end of 90500
                // ms give 90.
                long durationSeconds = (schedulerEvent.EndUtcMs - schedulerEvent.StartUtcMs) / 1000;
                foreach (SchedulerEventCoreModel core in cores)
                {
                    // The non-null assertion relies on the query's AtherInstanceModelId filter.
                    // GUIDs go out in the hyphenated "D" form, and a missing linked GUID is passed
                    // as null.
                    SchedulerCoreCallResult result = await this.cores.CallAsync(
                                                                           core.AtherInstanceModelId!.Value,
                                                                           c => c.RegisterSchedulerEventAsync(
                                                                                                              schedulerEvent.EventGuid.ToString(
                                                                                                               "D"),
                                                                                                              schedulerEvent.StartUtcMs,
                                                                                                              durationSeconds,
                                                                                                              schedulerEvent.EndUtcMs,
                                                                                                              schedulerEvent
                                                                                                                 .LinkedScheduleEventGuid
                                                                                                                 ?.ToString("D"),
                                                                                                              cancellationToken),
                                                                           cancellationToken: cancellationToken);

                    // Only success and refusal advance the pushed version. A response served
                    // elsewhere sets LastError but leaves version and state as they are, so the
                    // core is selected again by the next push.
                    if (result.Success)
                    {
                        // Once the core's version matches the event's, later calls skip this core
                        // until ScheduleVersion increases.
                        core.PushedScheduleVersion = schedulerEvent.ScheduleVersion;
                        core.LastError = null;
                        logger.LogInformation("Scheduler: event {Guid} window moved on core {Core}",
                                              schedulerEvent.EventGuid,
                                              core.DisplayName);
                    }
                    else if (result.Status == EventActionStatus.UnknownEvent)
                    {
                        // the core no longer holds the event; mark it to be pushed again
                        core.PushState = SchedulerCorePushState.NotPushed;
                        // The version is left unchanged, and with PushState no longer Registered
                        // this method's query stops selecting the core.
                        core.LastError = "the core no longer held the event, so it is being prepared again";
                    }
                    else if (SchedulerCoreConnections.ServedElsewhere(result))
                    {
                        // not that core's to serve; not an error to anybody
                        core.LastError = result.Message;
                    }
                    else
                    {
                        // A refused window still counts as pushed, so the same version is not
                        // offered again; only a higher ScheduleVersion brings the core back.
                        core.PushedScheduleVersion = schedulerEvent.ScheduleVersion;
                        core.LastError = "the core refused the new window: " + result.Message;
                        logger.LogError("Scheduler: core {Core} refused the new window of event {Guid}: {Error}",
                                        core.DisplayName,
                                        schedulerEvent.EventGuid,
                                        result.Message);
                    }

                    // Saving after every core keeps the outcomes already recorded if a later call
                    // throws or the token is cancelled.
                    await context.SaveChangesAsync(cancellationToken);
                }
            }
        }
    }
}
