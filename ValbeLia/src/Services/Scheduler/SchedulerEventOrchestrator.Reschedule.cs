/*
 * Pushes a scheduler event's changed time window to the cores that already hold it, and separately
 * looks up which roles of the event's party lines are bound to one instance. RescheduleAsync picks
 * core rows whose pushed schedule version lags the event's, calls ExtendEvent on each core's
 * client and records the outcome on that row. Success or refusal advances the pushed version, a
 * missing client or an unreachable core leaves it behind, and a core that no longer knows the
 * event goes back to Pending.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Security;
using System.Text.Json;
using System.Threading.Channels;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Scheduler event/core orchestrator.
/// </summary>
public partial class SchedulerEventOrchestrator
{
    /// <summary>
    /// Role ids of the event's party lines whose audio network configuration belongs to the given instance, keyed by party-line key.
    /// </summary>
    private static async Task<IReadOnlyDictionary<string, IReadOnlyList<long>>> GetRolesByPartyLineKeyAsync(long eventId, long atherInstanceId, AppDbContext context, CancellationToken cancellationToken)
    {
        // Inner joins drop party-line roles with no audio network binding, because a null binding
        // id matches no configuration id; only bindings on the given instance remain.
        var rows = await context.SchedulerEventPartyLineRole.Where(r => r.SchedulerEventModelId == eventId)
            .Join(context.WebPanelRole, r => r.WebPanelRoleModelId, role => role.Id,
                (r, role) => new { r.PartyLineKey, role.Id, BindingId = role.AtherInstanceAudioNetworkConfigurationModelId })
            .Join(context.AtherInstanceAudioNetworkConfiguration, x => x.BindingId, j => (long?)j.Id, (x, j) => new { x.PartyLineKey, x.Id, j.AtherInstanceModelId })
            .Where(x => x.AtherInstanceModelId == atherInstanceId)
            .ToListAsync(cancellationToken);
        // Keys compare ordinally, so keys that differ only by case stay separate.
        return rows.GroupBy(x => x.PartyLineKey, StringComparer.Ordinal)
            .ToDictionary(g => g.Key, g => (IReadOnlyList<long>)g.Select(x => x.Id).ToList(), StringComparer.Ordinal);
    }

    /// <summary>
    /// Sends the event's current window to every core that holds the event with an older schedule version.
    /// </summary>
    private async Task RescheduleAsync(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
    {
        using var caller = GrpcCaller.AsAdmin();
        var eventCores = await context.SchedulerEventCore.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value
                && c.AtherInstanceModelId != null
                && c.PushState == SchedulerCorePushState.Prepared
                && c.PushedScheduleVersion < schedulerEvent.ScheduleVersion)
            .ToListAsync(cancellationToken);
        if (eventCores.Count == 0) return;
        // Whole seconds, truncated: a window from 1000 to 91500 ms gives 90500 / 1000 = 90.
        var durationSeconds = (schedulerEvent.EndUtcMs - schedulerEvent.StartUtcMs) / 1000L;
        foreach (var core in eventCores)
        {
            var client = instanceManager.GetClient(core.AtherInstanceModelId!.Value);
            // The version is left unchanged, so the row still matches the query on a later call.
            if (client == null)
            {
                core.LastError = "no connection to this core to give it the new window";
                continue;
            }
            var result = await client.ExtendEvent(schedulerEvent.EventGuid, schedulerEvent.StartUtcMs, durationSeconds, cancellationToken);
            if (result.Success)
            {
                core.PushedScheduleVersion = schedulerEvent.ScheduleVersion;
                core.LastError = null;
                logger.LogInformation("Scheduler: event {Guid} window moved on core {Core}", schedulerEvent.EventGuid, core.DisplayName);
            }
            else if (result.Status.GetValueOrDefault() == EventActionStatus.UnknownEvent)
            {
                // Pending takes the row out of this query, which selects only Prepared cores; the
                // version is not advanced.
                core.PushState = SchedulerCorePushState.Pending;
                core.LastError = "the core no longer held the event, so it is being prepared again";
            }
            else if (result.Unreachable)
            {
                // The version stays behind, so the row still qualifies on a later call.
                core.LastError = result.Message;
            }
            else
            {
                // A refusal still counts as pushed, so the same version is not sent again; only
                // the error text keeps the refusal.
                core.PushedScheduleVersion = schedulerEvent.ScheduleVersion;
                core.LastError = "the core refused the new window: " + result.Message;
                logger.LogError("Scheduler: core {Core} refused the new window of event {Guid}: {Error}",
                    core.DisplayName, schedulerEvent.EventGuid, result.Message);
            }
            // Saving inside the loop keeps each core's outcome even if a later call throws or is
            // cancelled.
            _ = await context.SaveChangesAsync(cancellationToken);
        }
    }
}
