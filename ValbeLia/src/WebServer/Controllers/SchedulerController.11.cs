/*
 * Admin endpoint that changes the scheduler port range stored on the instance linked to a site. It
 * checks the bounds, refuses the change if any live event's ports would fall outside the new
 * range, saves it, then pushes it to the core and reports the push result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Utils;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.WebServer.Utils;

namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
    // Sets the scheduler port range of the instance behind a site.
    // Validated before touching anything, and no unfinished event may be
    // left holding ports outside the new range.
    [HttpPost]
    [Authorize(Policy = IdentityPolicies.Admin)]
    public async Task<ActionResult<SchedulerPortRangeDto>> SetPortRange(
        [FromQuery] long id, [FromBody] SchedulerPortRangeDto dto, CancellationToken cancellationToken)
    {
        var core = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
        // A site that exists but has no linked instance id gets the same NotFound as a missing
        // site.
        if (core?.AtherInstanceModelId is not { } instanceId)
            return NotFound();

        // The span check also rejects a start above the end: start 5000 with end 5031 spans 32
        // ports and passes, while end 5030 spans 31 and fails.
        if (dto.SchedulerPortRangeStart < 1024 || dto.SchedulerPortRangeEnd > 65535
            || dto.SchedulerPortRangeEnd - dto.SchedulerPortRangeStart + 1 < 32)
            return BadRequest($"the scheduler port range must lie within 1024-65535 and span at least {32} ports, enough for one event");

        var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
        if (instance is null)
            return NotFound();

        // Only events that are neither Failed nor Downloaded and whose end time is still in the
        // future count as holding ports.
        var allocatedPorts = await _context.SchedulerEventCore
            .Where(c => c.AtherInstanceModelId == instanceId)
            .Join(_context.SchedulerEvent, c => c.SchedulerEventModelId, e => e.Id, (c, e) => new { Core = c, Event = e })
            .Where(x => x.Event.Status != SchedulerEventStatus.Failed && x.Event.Status != SchedulerEventStatus.Downloaded && x.Event.EndUtcMs > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
            .Select(x => x.Core)
            .ToListAsync(cancellationToken);

        // Each event uses its start port plus EngineCountForQualityTier ports, so start 6000 with
        // 4 engines uses 6000-6003 and needs a new end of at least 6003.
        if (allocatedPorts.Any(c => c.SchedulerPortRangeStart < dto.SchedulerPortRangeStart
            || c.SchedulerPortRangeStart + SchedulerEngine.EngineCountForQualityTier(c.SchedulerQualityTier) - 1 > dto.SchedulerPortRangeEnd))
            return BadRequest("an event on this core already holds ports outside that range; cancel or let it finish before narrowing the range");

        instance.SchedulerPortRangeStart = dto.SchedulerPortRangeStart;
        instance.SchedulerPortRangeEnd = dto.SchedulerPortRangeEnd;
        await _context.SaveChangesAsync(cancellationToken);

        // The new range is already saved before this push, and CorePushed returns the push result
        // to the caller.
        dto.CorePushed = await PushPortRangeToCore(instance, cancellationToken);

        return Ok(dto);
    }
}
