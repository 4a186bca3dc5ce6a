/*
 * Gathers the active events that use given site resources from the database, and lists the events
 * a site's core reports live. UsageByResource reads publish rows (feeds) and receive rows for the
 * resources, joins each to its event, drops cancelled and completed events, and groups the results
 * by resource id. EventsOnCore queries the core client under an admin caller scope and a time
 * limit, then maps each core event guid to a local event id where one exists.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerSiteService
{
    /// <summary>
    /// Returns resource id to usage list; a resource with no active event gets no key at all, so
    /// callers must read a missing key as empty. A null groupId matches every group.
    /// </summary>
    private async Task<Dictionary<long, List<SchedulerResourceUsageDto>>> UsageByResource(
        List<long> resourceIds,
        long? groupId = null,
        CancellationToken cancellationToken = default)
    {
        // With no ids, both queries are skipped and an empty map is returned.
        if (resourceIds.Count == 0)
            return new();

        // Feed rows with no resource are excluded; each usage reads like "publishes 'X'" from the
        // feed label.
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

        // A receive joins the feed of the same event with the same feed key, and its usage text
        // takes that feed's label.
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
        // Feeds come first, so in each list publish entries precede receive entries; one event can
        // appear several times for a resource.
        foreach (var item in feeds.Concat(receives))
        {
            if (!result.TryGetValue(item.ResourceId, out var list))
            {
                list = [];
                result[item.ResourceId] = list;
            }

            // Running uses the local clock and holds only when start <= now < end; with start
            // 1000, end 2000 and now 2000 it is false.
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

    /// <summary>
    /// The events the site's core holds, as the core reports them. A site without a core, or a
    /// core that cannot be reached, gives an empty list.
    /// </summary>
    public async Task<List<SchedulerResourceUsageDto>> EventsOnCore(long siteId, CancellationToken cancellationToken = default)
    {
        var site = await context.SchedulerSite.FirstOrDefaultAsync(s => s.Id == siteId, cancellationToken);
        // An unknown site, a site with no instance id, or an instance with no client gives an
        // empty list without calling the core.
        if (site?.AtherInstanceModelId is not long instanceId || instanceManager.GetClient(instanceId) is not { } client)
            return [];

        using IDisposable _ = ValbeLia.Security.GrpcCaller.AsAdmin();
        using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // The linked source is cancelled either by the caller's token or after CoreCallTimeout,
        // whichever comes first.
        timeout.CancelAfter(CoreCallTimeout);
        SchedulerCoreEventsResult result = await client.QueryEvents(null, timeout.Token);
        if (!result.Reached)
            return [];

        // Core events with no local row get the default id from GetValueOrDefault but keep their
        // guid.
        var guids = result.Events.Select(e => e.EventId).ToList();
        var known = await context.SchedulerEvent.Where(e => guids.Contains(e.EventGuid))
            .ToDictionaryAsync(e => e.EventGuid, e => e.Id!.Value, cancellationToken);
        // Running here is judged by the core's clock, not the local one: with start 1000, end 2000
        // and core time 1500 it is true. Usage carries the core's state name.
        return result.Events.Select(e => new SchedulerResourceUsageDto
        {
            EventId = known.GetValueOrDefault(e.EventId),
            EventGuid = e.EventId,
            EventName = e.EventName,
            StartUtcMs = e.EffectiveStartUnixMs,
            EndUtcMs = e.EffectiveEndUnixMs,
            Running = e.EffectiveStartUnixMs <= result.CoreNowUnixMs && result.CoreNowUnixMs < e.EffectiveEndUnixMs,
            Usage = e.State.ToString()
        }).ToList();
    }
}
