/*
 * Loads a scheduler event's federation data and pushes the event to remote parties. One method
 * projects the event's visible party lines, ordered by OrderIndex, into transport DTOs. The other
 * notifies each remote core on the event that is not yet delivered, records each outcome on the
 * tracked rows, and saves them in one batch.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Models.Jsons;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Text.Json;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Orchestrates scheduler event lifecycle operations across federation parties.
    /// </summary>
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>
        /// Converts a persisted scheduler event to federation DTO transport shape.
        /// </summary>
        public async Task<List<SchedulerFederationPartyLineDto>> ToPartyLinesDtoAsync(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            // Hidden lines are filtered out in the query, and an event with no visible lines
            // yields an empty list.
            return await this.db.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == schedulerEvent.Id.Value && !p.Hidden)
                .OrderBy(p => p.OrderIndex)
                .Select(p => new SchedulerFederationPartyLineDto
                {
                    PartyLineKey = p.PartyLineKey,
                    Label = p.Label,
                    Page = p.Page,
                    OrderIndex = p.OrderIndex,
                    PortSlot = p.PortSlot
                })
                .ToListAsync(cancellationToken);
        }
        /// <summary>
        /// Pushes one locally created event to all remote federation parties with push-state retry tracking.
        /// </summary>
        public async Task PushLocalEventToRemotePartiesAsync(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            // All remote calls and the final save run inside the scope returned by
            // GrpcCaller.AsAdmin, which ends when this block exits.
            using (GrpcCaller.AsAdmin())
            {
                // Only cores bound to a remote instance and not yet Delivered are selected, so a
                // rerun retries just the pending and failed ones.
                var submissions = await this.db.SchedulerEventCore
                    .Where(c => c.SchedulerEventModelId == schedulerEvent.Id.Value &&
                                c.AtherInstanceModelId != null &&
                                c.PushState != SchedulerCorePushState.Delivered)
                    .ToListAsync(cancellationToken);

                foreach (var submission in submissions)
                {
                    // Cores are notified one after another, each awaited before the next.
                    var pushResult = await cores.CallAsync(
                        submission.AtherInstanceModelId!.Value,
                        (client) => client.NotifySchedulerEventCore(schedulerEvent),
                        cancellationToken);

                    if (pushResult.Success)
                    {
                        submission.PushState = SchedulerCorePushState.Delivered;
                        submission.LastError = null;
                    }
                    else
                    {
                        // PushState is left as it was on failure, so the row stays eligible for
                        // the next push with its latest error kept.
                        submission.LastError = pushResult.Message;
                    }
                }

                // A single save commits every outcome after the loop, so if a call throws partway,
                // none of the earlier outcomes are persisted.
                await this.db.SaveChangesAsync(cancellationToken);
            }
        }
    }
}
