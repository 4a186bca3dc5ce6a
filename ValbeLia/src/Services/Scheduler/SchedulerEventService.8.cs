/*
 * Checks whether any of an event's instance-assigned cores would use ports already held on that
 * instance, and returns a message naming the first clash or null when none is found. Each core's
 * block starts at its PortBase and spans the size derived from the event's reserved slots.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventService
{
    public async Task<string> FindCorePortCollision(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken = default)
    {
        var portBlockSize = SchedulerPortMath.BlockSize(schedulerEvent.ReservedPortSlots);
        // Cores with no instance are skipped, since held blocks are looked up per instance.
        var cores = await _kernelSyncDb.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == schedulerEvent.Id && c.AtherInstanceModelId != null)
            .ToListAsync(cancellationToken);

        foreach (var core in cores)
        {
            var occupied = await HeldPortBlocks(core.AtherInstanceModelId!.Value, schedulerEvent, cancellationToken);
            foreach (var heldBlock in occupied)
            {
                if (SchedulerPortMath.BlocksOverlap(core.PortBase, portBlockSize, heldBlock.Item1.PortBase, heldBlock.Item1.Size))
                {
                    // The range end is inclusive: base 8000 with block size 4 gives 8000-8003.
                    return $"core '{core.DisplayName}' would need ports {core.PortBase}-{core.PortBase + portBlockSize - 1} while '{heldBlock.Item2}' is using them";
                }
            }
        }

        // Null is also returned when no core has an instance.
        return null;
    }
}
