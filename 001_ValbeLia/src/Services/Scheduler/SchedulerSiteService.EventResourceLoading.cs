using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerSiteService
{
    private async Task<Dictionary<long, List<SchedulerResourceUsageDto>>> UsageByResource(
        List<long> resourceIds,
        long? groupId = null,
        CancellationToken cancellationToken = default)
    {
        // An empty id list returns an empty dictionary without querying the database.
        if (resourceIds.Count == 0)
            return new();

        // Feeds without a resource are skipped. A null groupId turns off the group filter, and
        // cancelled or completed events are excluded.
        var feeds = await context.SchedulerEventFeed
            .Where(f => f.SchedulerSiteResourceModelId != null
                        && resourceIds.Contains(f.SchedulerSiteResourceModelId!.Value)
                        && (groupId == null || f.SchedulerGroupModelId == groupId))
            .Join(
                context.SchedulerEvent,
                f => f.SchedulerEventModelId,
                e => e.Id,
                (f, e) => new
                {
                    ResourceId = f.SchedulerSiteResourceModelId!.Value,
                    Usage = "publishes '" + f.Label + "'",
                    Event = e
                })
            .Where(x => x.Event.Status != SchedulerEventStatus.Cancelled
                        && x.Event.Status != SchedulerEventStatus.Completed)
            .ToListAsync(cancellationToken);

        // A receive row appears only when a feed with the same event id and feed key exists, and
        // its usage text takes that feed's label.
        var receives = await context.SchedulerEventReceive
            .Where(r => resourceIds.Contains(r.SchedulerSiteResourceModelId)
                        && (groupId == null || (long?)r.SchedulerGroupModelId == groupId))
            .Join(
                context.SchedulerEventFeed,
                r => new { r.SchedulerEventModelId, r.FeedKey },
                f => new { f.SchedulerEventModelId, FeedKey = f.FeedKey },
                (r, f) => new
                {
                    ResourceId = r.SchedulerSiteResourceModelId,
                    Usage = "receives '" + f.Label + "'",
                    EventId = r.SchedulerEventModelId
                })
            .Join(
                context.SchedulerEvent,
                x => x.EventId,
                e => e.Id,
                (x, e) => new
                {
                    x.ResourceId,
                    x.Usage,
                    Event = e
                })
            .Where(x => x.Event.Status != SchedulerEventStatus.Cancelled
                        && x.Event.Status != SchedulerEventStatus.Completed)
            .ToListAsync(cancellationToken);

        var result = new Dictionary<long, List<SchedulerResourceUsageDto>>();
        // Both queries project to the same anonymous shape, so they can be concatenated; each
        // resource's publishing entries come before its receiving ones.
        foreach (var item in feeds.Concat(receives))
        {
            // Only resources with at least one active event get a key; callers must treat a
            // missing key as an empty list.
            if (!result.TryGetValue(item.ResourceId, out var list))
            {
                list = [];
                result[item.ResourceId] = list;
            }

            list.Add(new SchedulerResourceUsageDto
            {
                EventId = item.Event.Id!.Value,
                EventName = item.Event.Name,
                StartUtcMs = item.Event.StartUtcMs,
                EndUtcMs = item.Event.EndUtcMs,
                Running = item.Event.Status != SchedulerEventStatus.Completed &&
                          Now() >= item.Event.StartUtcMs &&
                          Now() < item.Event.EndUtcMs,
                Usage = item.Usage
            });
        }

        return result;
    }
}
