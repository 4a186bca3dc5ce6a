/*
 * Finds the port blocks held by other active events on the same instance whose time windows
 * overlap a given event, and lists the web panel roles tied to the instances an event's cores use.
 * Both methods read through the shared context, filter in the database, then shape results in
 * memory.
 */
using ValbeLia.Helpers;
using ValbeLia.Interfaces;
using ValbeLia.Models;
using ValbeLia.Models.Common;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Services.Scheduler;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public partial class SchedulerEventService
{
    private async Task<List<(SchedulerPortBlock Block, string EventName)>> GetConflictingPortBlocksAsync(
        long atherInstanceId,
        SchedulerEventModel forEvent,
        CancellationToken cancellationToken)
    {
        // Each window is widened backwards by the push lead, so an event also blocks ports during
        // the lead time before it starts.
        var lead = (long)SchedulerEventOrchestrator.PushLead.TotalMilliseconds;
        var from = forEvent.StartUtcMs - lead;
        var to = forEvent.EndUtcMs;
        // Overlap test: another event conflicts when its window [start − lead, end) intersects
        // this event's window [start − lead, end). For example, with a lead of 10 and this event
        // running 100–200, an event running 205–300 still conflicts because its window begins at
        // 195. Completed and runtime-abandoned events are ignored, as are the event's own cores.
        var rows = await context.SchedulerEventCore
            .Where(core => core.AtherInstanceModelId == atherInstanceId && core.SchedulerEventModelId != forEvent.Id)
            .Join(
                context.SchedulerEvent,
                core => core.SchedulerEventModelId,
                e => e.Id,
                (core, e) => new {
                    core.PortBase,
                    core.SchedulerEventModelId,
                    e.Name,
                    e.Status,
                    e.StartUtcMs,
                    e.EndUtcMs,
                    e.ReservedPortSlots
                })
            .Where(x =>
                x.Status != SchedulerEventStatus.Completed && x.Status != SchedulerEventStatus.RuntimeAbandoned &&
                x.StartUtcMs - lead < to && x.EndUtcMs > from)
            .ToListAsync(cancellationToken);
        // A non-positive ReservedPortSlots is raised to 1, so every conflicting core still gets a
        // block of at least one slot's size.
        return rows.Select(x => (
            new SchedulerPortBlock(x.PortBase, SchedulerPortMath.BlockSize(Math.Max(1, x.ReservedPortSlots))),
            x.Name)).ToList();
    }

    public async Task<List<SchedulerPanelRoleChoiceDto>> GetSchedulingPanelChoicesForEventAsync(
        long eventId,
        CancellationToken cancellationToken = default)
    {
        // Cores without an instance are dropped, because roles are matched by instance id.
        var cores = await context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
            .Select(c => new { InstanceId = c.AtherInstanceModelId.Value, c.DisplayName })
            .ToListAsync(cancellationToken);
        var instanceIds = cores.Select(c => c.InstanceId).Distinct().ToList();
        // Roles link to an instance only through their audio network configuration, hence the
        // join.
        var rows = await context.WebPanelRole
            .Join(
                context.AtherInstanceAudioNetworkConfiguration,
                r => r.AtherInstanceAudioNetworkConfigurationModelId,
                j => j.Id,
                (r, j) => new { Role = r, j.AtherInstanceModelId })
            .Where(x => instanceIds.Contains(x.AtherInstanceModelId))
            .ToListAsync(cancellationToken);
        // Sorting runs in memory: grouped by instance, admin roles first, then by name.
        return rows
            .OrderBy(x => x.AtherInstanceModelId)
            .ThenByDescending(x => x.Role.IsAdmin)
            .ThenBy(x => x.Role.Name)
            .Select(ChoiceFor)
            .ToList();
    }

    /// <summary>
    /// Takes dynamic because the anonymous row type cannot be named, so every member access and
    /// cast here is bound at runtime. A null ServerAssetModels gives an AssetCount of 0.
    /// </summary>
    private static SchedulerPanelRoleChoiceDto ChoiceFor(dynamic x)
    {
        return new SchedulerPanelRoleChoiceDto
        {
            WebPanelRoleModelId = (long)x.Role.Id,
            Name = x.Role.Name,
            IsAdmin = x.Role.IsAdmin,
            AllowUserCreateQueues = x.Role.AllowUserCreateQueues,
            AssetCount = x.Role.ServerAssetModels?.Count ?? 0,
            AllowUserViewArtists = x.Role.AllowUserViewArtists,
            AtherInstanceModelId = (long)x.AtherInstanceModelId,
            RoleFor = (string)x.Role.RoleFor,
            UserId = x.Role.UserId,
            DeviceId = x.Role.DeviceId,
            AtherInstanceAudioNetworkConfigurationModelId = x.Role.AtherInstanceAudioNetworkConfigurationModelId,
            AllowUserEditOwnQueues = x.Role.AllowUserEditOwnQueues,
        };
    }
}
