/*
 * Lets an admin change the scheduler port range on the instance linked to a scheduler site. The
 * request is resolved from site to instance, and the range is checked for bounds and minimum
 * width. It is refused if any live event's core on that instance has a port base outside the new
 * range. Only then is the range saved and sent to the core, with the push result returned in the
 * DTO.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
        [HttpPost(Name = "SetSchedulerPortRange")]
        [Authorize(Policy = IdentityPolicies.Admin)]
        public async Task<ActionResult<SchedulerPortRangeDto>> SetSchedulerPortRange(long id, SchedulerPortRangeDto dto, CancellationToken cancellationToken)
        {
            var site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
            // The null-conditional sends both a missing site and a site with no linked instance to
            // the same 404.
            if (site?.AtherInstanceModelId == null)
            {
                return NotFound();
            }
            var instanceId = site.AtherInstanceModelId.Value;

            const int MinSlots = 32;
            // The span counts both ends: 40000 to 40031 is 32 ports and passes, while 40000 to
            // 40030 is 31 and is rejected. A start above the end gives a negative span, so it
            // fails too.
            if (dto.SchedulerPortRangeStart < 1024 || dto.SchedulerPortRangeEnd > 65535
                || dto.SchedulerPortRangeEnd - dto.SchedulerPortRangeStart + 1 < MinSlots)
            {
                return BadRequest($"the scheduler port range must lie within 1024-65535 and span at least {MinSlots} ports, enough for one event");
            }

            // The site can name an instance id whose row no longer exists, which also returns 404.
            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
            if (instance == null)
            {
                return NotFound();
            }

            // Every live event's core on this instance must stay inside the range.
            var liveCores = await _context.SchedulerEventCore
                .Where(c => c.AtherInstanceModelId == instanceId)
                .Join(_context.SchedulerEvent, c => c.SchedulerEventModelId, e => e.Id, (c, e) => new { Core = c, Event = e })
                .Where(x => x.Event.Status != SchedulerEventStatus.Completed
                    && x.Event.Status != SchedulerEventStatus.Cancelled
                    && x.Event.EndUtcMs > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
                .Select(x => x.Core)
                .ToListAsync(cancellationToken);

            var outOfRange = liveCores
                .Any(c => c.PortBase < dto.SchedulerPortRangeStart || c.PortBase > dto.SchedulerPortRangeEnd);

            // Only the live cores loaded above are checked, by their port base. Narrowing is refused rather than moving cores, so events
            // already running keep their ports.
            if (outOfRange)
            {
                return BadRequest("an event on this core already holds ports outside that range; cancel or let it finish before narrowing the range");
            }

            instance.SchedulerPortRangeStart = dto.SchedulerPortRangeStart;
            instance.SchedulerPortRangeEnd = dto.SchedulerPortRangeEnd;
            // The new range is committed before PushPortRangeToCore runs, and its result is
            // returned to the caller in CorePushed.
            await _context.SaveChangesAsync(cancellationToken);

            dto.CorePushed = await PushPortRangeToCore(instance, cancellationToken);
            return Ok(dto);
        }
    }
}
