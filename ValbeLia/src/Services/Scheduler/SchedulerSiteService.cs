/*
 * Replaces the resource set held by one scheduler site, keyed by entity type, session and channel,
 * in two phases. It validates the posted group ids, cleans up the posted list, and works out which
 * held resources disappear and which group memberships of kept resources leave. If scheduled or
 * running events use any of them and the call is not confirmed, it reports those events and writes
 * nothing. Otherwise it drops routing, bindings, memberships and partner links, and updates or
 * adds resources. It then saves, adds new memberships in a second save, rebuilds the affected
 * events and detaches the affected cores.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.Models.Scheduler;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerSiteService
    {

        /// <summary>
        /// Replace a site's resource set. When removing a resource or a group membership would touch events in use and the change
        /// is not confirmed, returns NeedsConfirmation=true with the affected events listed and applies nothing. Otherwise applies
        /// the change, drops the affected routing and bindings and detaches the affected cores.
        /// </summary>
        public async Task<SchedulerSetSiteResourcesResultDto> SetResources(
            long siteId,
            IReadOnlyList<SchedulerSiteResourceDto> resources,
            bool confirmed,
            CancellationToken cancellationToken = default)
        {
            // A missing site fails at once, before anything is queried or changed.
            var site = await context.SchedulerSite.FirstOrDefaultAsync(s => s.Id == siteId, cancellationToken);
            if (site == null)
                return new SchedulerSetSiteResourcesResultDto
                {
                    Success = false,
                    Message = "no such site",
                };

            var held = await context.SchedulerSiteResource.Where(r => r.SchedulerSiteModelId == siteId).ToListAsync(cancellationToken);

            var siteGroups = (await context.SchedulerGroup.Where(g => g.SchedulerSiteModelId == siteId).Select(g => g.Id!.Value).ToListAsync(cancellationToken)).ToHashSet();

            // Every posted group id must belong to this site; a null group list counts as empty,
            // and only the first offending id is reported.
            var invalid = resources.SelectMany(r => r.GroupIds ?? new List<long>()).Where(g => !siteGroups.Contains(g)).ToList();
            if (invalid is not null && invalid.Count >= 1)
                return new SchedulerSetSiteResourcesResultDto
                {
                    Success = false,
                    Message = $"group {invalid[0]} is not at this site",
                };

            // Entries that are neither allowed nor in a group are dropped, so held rows matching
            // them count as removed. For duplicate keys the last entry wins: if (type, session 5,
            // channel 0) is posted first as allowed and then as not allowed with no groups, the
            // filter removes the second entry and the first survives.
            resources = resources.Where(r => r.Allowed || r.GroupIds is {Count: > 0}).GroupBy(r => (r.EntityType, r.SessionId, r.ChannelIndex)).Select(g => g.Last()).ToList();

            //resources are (EntityType, SessionId, ChannelIndex)
            var removed = held.Where(h => !resources.Any(r => r.EntityType == h.EntityType && r.SessionId == h.SessionId && r.ChannelIndex == h.ChannelIndex)).ToList();

            var keptIds = held.Except(removed).Select(h => h.Id!.Value).ToList();

            //a kept resource's membership leaves when a group list is posted for it that no longer holds its group
            var leaving = (await context.SchedulerGroupResource.Where(m => keptIds.Contains(m.SchedulerSiteResourceModelId)).ToListAsync(cancellationToken)).Where(m =>
            {
                // First cannot fail, because every membership here was loaded for an id taken from
                // held.
                var resource = held.First(h => h.Id == m.SchedulerSiteResourceModelId);
                var dto = resources.FirstOrDefault(r => r.EntityType == resource.EntityType && r.SessionId == resource.SessionId && r.ChannelIndex == resource.ChannelIndex);
                // A null group list leaves a kept resource's memberships alone, while an empty
                // list makes all of them leave.
                return dto?.GroupIds is not null && !dto.GroupIds.Contains(m.SchedulerGroupModelId);
            }).ToList();

            //the step-1 listing covers the removed ones and the leaving ones
            var max = removed.Select(r => r.Id!.Value).ToList();
            // Removed resources are checked for usage across all groups, signalled by the null
            // group argument; the result maps each resource id to its uses.
            var usage = await UsageByResource(max, null, cancellationToken);
            foreach (var m in leaving)
            {
                // Leaving memberships are checked only within their own group, and the uses are
                // appended to the same resource's entry.
                foreach (var (resourceId, uses) in await UsageByResource(new List<long> { m.SchedulerSiteResourceModelId }, m.SchedulerGroupModelId, cancellationToken))
                    usage[resourceId] = usage.GetValueOrDefault(resourceId, new()).Concat(uses).ToList();
            }

            // Nothing has been saved at this point, so returning here leaves the database
            // unchanged; affected events are deduplicated by event id and sorted by start time.
            if (usage.Count > 0 && !confirmed)
                return new SchedulerSetSiteResourcesResultDto
                {
                    Success = false,
                    NeedsConfirmation = true,
                    Message = "these resources are used by scheduled or running events",
                    AffectedEvents = usage.Values.SelectMany(u => u).GroupBy(u => u.EventId).Select(g => g.First()).OrderBy(u => u.StartUtcMs).ToList(),
                };

            //drop routing, bindings and memberships for the removed resources and the leaving memberships, then apply the new set
            var removedIds = removed.Select(r => r.Id!.Value).ToList();

            // A null group means the whole resource goes; a group id means only that membership
            // goes.
            var endpoints = removedIds.Select(id => (id, (long?) null)).Concat(leaving.Select(m => (m.SchedulerSiteResourceModelId, (long?) m.SchedulerGroupModelId))).ToList();

            var affectedEvents = await DropRouting(endpoints, cancellationToken);

            var affectedCoreIds = new HashSet<long>();
            // Core ids are collected before the bindings are removed so those cores can be
            // detached at the end.
            var rows = await context.SchedulerEventResourceBinding.Where(b => removedIds.Contains(b.SchedulerSiteResourceModelId)).ToListAsync(cancellationToken);
            foreach (var row in rows)
                affectedCoreIds.Add(row.SchedulerEventCoreModelId);
            context.SchedulerEventResourceBinding.RemoveRange(rows);

            context.SchedulerGroupResource.RemoveRange(leaving);
            // Removed resources lose all their memberships, not only the leaving ones.
            context.SchedulerGroupResource.RemoveRange(await context.SchedulerGroupResource.Where(m => removedIds.Contains(m.SchedulerSiteResourceModelId)).ToListAsync(cancellationToken));

            context.SchedulerSiteResource.RemoveRange(removed);
            // Kept resources paired with a removed resource lose the link, and the events that use
            // them are queued for rebuild.
            var partnered = held.Except(removed).Where(h => h.PartnerResourceId is { } partnerId && removedIds.Contains(partnerId)).ToList();
            foreach (var partner in partnered)
                partner.PartnerResourceId = null;
            affectedEvents.UnionWith(await EventsUsing(partnered.Select(r => r.Id!.Value).ToList(), cancellationToken));

            foreach (var resource in resources)
            {
                // Existing rows keep their id, and only their label changes.
                var existing = held.FirstOrDefault(h => h.EntityType == resource.EntityType && h.SessionId == resource.SessionId && h.ChannelIndex == resource.ChannelIndex);
                if (existing != null)
                    existing.LabelOverride = LabelOverride(resource);
                else
                    context.SchedulerSiteResource.Add(new SchedulerSiteResourceModel
                    {
                        SchedulerSiteModelId = siteId,
                        LabelOverride = LabelOverride(resource),
                        EntityType = resource.EntityType,
                        SessionId = resource.SessionId,
                        ChannelIndex = resource.ChannelIndex,
                    });
            }

            // This first save assigns ids to the added rows, which the membership step below
            // needs.
            await context.SaveChangesAsync(cancellationToken);

            //memberships for the resources being granted, against the rows we now have
            var nowHeld = await context.SchedulerSiteResource.Where(r => r.SchedulerSiteModelId == siteId).ToListAsync(cancellationToken);
            var nowHeldIds = nowHeld.Select(r => r.Id!.Value).ToList();
            var memberships = await context.SchedulerGroupResource.Where(m => nowHeldIds.Contains(m.SchedulerSiteResourceModelId)).ToListAsync(cancellationToken);
            foreach (var posted in resources.Where(r => r.GroupIds is not null))
            {
                // First succeeds because each posted resource either already existed or was added
                // before the save.
                var resource = nowHeld.First(r => r.EntityType == posted.EntityType && r.SessionId == posted.SessionId && r.ChannelIndex == posted.ChannelIndex);
                foreach (var groupId in posted.GroupIds!.Distinct())
                {
                    // Existing memberships are skipped, and Distinct stops a repeated group id
                    // from adding two.
                    if (!memberships.Any(m => m.SchedulerGroupModelId == groupId && m.SchedulerSiteResourceModelId == resource.Id!.Value))
                    {
                        // The new membership goes to the end of its group: if the loaded list
                        // holds three memberships for group 7, it gets order index 3 and the next
                        // one gets 4.
                        var membership = new SchedulerGroupResourceModel
                        {
                            SchedulerGroupModelId = groupId,
                            SchedulerSiteResourceModelId = resource.Id!.Value,
                            OrderIndex = memberships.Count(m => m.SchedulerGroupModelId == groupId),
                        };
                        // Adding to the local list keeps later existence checks and order counts
                        // current before anything is saved.
                        memberships.Add(membership);
                        context.SchedulerGroupResource.Add(membership);
                    }
                }
            }
            await context.SaveChangesAsync(cancellationToken);

            // Cores returned by the rebuild are merged with those found through the deleted
            // bindings.
            affectedCoreIds.UnionWith(await RebuildEvents(affectedEvents, cancellationToken));
            // The result of detaching is returned to the caller as DetachedFromLiveEvents.
            var detached = await DetachFromCores(affectedCoreIds, cancellationToken);

            return new SchedulerSetSiteResourcesResultDto
            {
                Success = true,
                DetachedFromLiveEvents = detached,
            };
        }
    }
}
