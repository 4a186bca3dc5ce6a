using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The groups at this partner's sites and the resources in them. A resource here is a line, not a
/// radio: each end of a phone call is a resource, so one room usually has two of them.
/// </summary>
public partial class SchedulerSiteService
{
    /// <summary>
    /// How long a call to an audio core may take before it is given up on.
    /// </summary>
    private static readonly TimeSpan CoreCallTimeout = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Removes the feed and receive rows that the cut resources have, in one group or in all of
    /// them, and returns the events those rows belonged to.
    /// </summary>
    private async Task<HashSet<long>> DropRouting(List<(long ResourceId, long? GroupId)> cut, CancellationToken cancellationToken)
    {
        // A set, because one event often holds several rows for the same resource; each event is
        // returned once.
        HashSet<long> affected = [];

        foreach ((long resourceId, long? groupId) in cut)
        {
            // A null groupId matches every group, so the resource's rows are removed from all of
            // them; otherwise only from that group.
            var feeds = await context.SchedulerEventFeed
                .Where(f => f.SchedulerSiteResourceModelId == resourceId
                         && (groupId == null || f.SchedulerGroupModelId == groupId))
                .ToListAsync(cancellationToken);

            var receives = await context.SchedulerEventReceive
                .Where(r => r.SchedulerSiteResourceModelId == resourceId
                         && (groupId == null || r.SchedulerGroupModelId == groupId))
                .ToListAsync(cancellationToken);

            affected.UnionWith(feeds.Select(f => f.SchedulerEventModelId));
            affected.UnionWith(receives.Select(r => r.SchedulerEventModelId));

            context.SchedulerEventFeed.RemoveRange(feeds);
            context.SchedulerEventReceive.RemoveRange(receives);

            // The event goes out again as it now reads.
            foreach (long eventId in feeds.Select(f => f.SchedulerEventModelId).Distinct())
            {
                SchedulerEventModel? schedulerEvent = await context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);

                if (schedulerEvent != null && !schedulerEvent.IsRemoteOrigin)
                {
                    // The version goes up once per event for each cut entry that removed one of
                    // its feeds, so the same event can rise by more than one in a single call.
                    schedulerEvent.ScheduleVersion++;
                }
            }
        }

        // One save for all cut entries, so the removals and version bumps are written together.
        await context.SaveChangesAsync(cancellationToken);

        return affected;
    }

    /// <summary>
    /// Names the resource this one is paired with, or clears it (<paramref name="partnerId"/> null).
    /// The two are one call on two pieces of kit.
    ///
    /// The partner has to be another resource at the same site, neither of the two may talk and
    /// listen at once, and one of them has to be able to talk while the other can listen.
    /// </summary>
    public async Task<string?> SetPartner(long resourceId, long? partnerId, CancellationToken cancellationToken = default)
    {
        SchedulerSiteResourceModel? resource = await context.SchedulerSiteResource.FirstOrDefaultAsync(r => r.Id == resourceId, cancellationToken);

        if (resource == null)
        {
            return "no such resource";
        }

        if (partnerId != null)
        {
            SchedulerSiteResourceModel? partner = await context.SchedulerSiteResource.FirstOrDefaultAsync(r => r.Id == partnerId, cancellationToken);

            // Pairing a resource with itself is refused here as well as a missing partner or one
            // at another site.
            if (partner == null || partnerId == resourceId || partner.SchedulerSiteModelId != resource.SchedulerSiteModelId)
            {
                return "pair it with another resource at the same site";
            }

            // BothWays is checked before the talk/listen rule, so a resource that does both gets
            // this message rather than the one below.
            if (SchedulerSiteResourceModel.BothWays(resource.EntityType) || SchedulerSiteResourceModel.BothWays(partner.EntityType))
            {
                return "a resource that talks and listens already keeps its own audio apart";
            }

            // One must be able to talk and the other to hear; either of the two can be the one that talks.
            if (!(resource.CanFeed && partner.CanTake) && !(resource.CanTake && partner.CanFeed))
            {
                return "pair a resource that talks with one that listens";
            }
        }

        // The pairing runs both ways, so every end of the old and the new pair is let go first.
        List<SchedulerSiteResourceModel> touched = await context.SchedulerSiteResource
            .Where(r => r.Id == resourceId
                     || r.PartnerResourceId == resourceId
                     || (partnerId != null && (r.Id == partnerId || r.PartnerResourceId == partnerId))
                     || (resource.PartnerResourceId != null && r.Id == resource.PartnerResourceId))
            .ToListAsync(cancellationToken);

        // The old partner, anyone pointing at either end, and the new partner's own partner are
        // all cleared here, so no resource is left pointing at one that no longer points back.
        foreach (SchedulerSiteResourceModel other in touched)
        {
            other.PartnerResourceId = null;
        }

        resource.PartnerResourceId = partnerId;

        if (partnerId != null)
        {
            // The partner was loaded by the query above whenever partnerId is set, so this finds
            // it; the null check only guards the lookup.
            SchedulerSiteResourceModel? other = touched.FirstOrDefault(r => r.Id == partnerId);

            if (other != null)
            {
                other.PartnerResourceId = resourceId;
            }
        }

        await context.SaveChangesAsync(cancellationToken);

        // Every event that one of the resources of the old or the new pair is wired into is
        // rebound against the pairing as it now reads.
        List<long> changed = [.. touched.Select(r => r.Id!.Value)];

        // touched holds both ends of the old pair and of the new one, so events wired to a
        // resource that just lost its partner are rebuilt as well as those of the new pair.
        HashSet<long> executing = await EventsUsing(changed, cancellationToken);

        HashSet<long> rebuilt = await RebuildEvents(executing, cancellationToken);

        // The cores holding those events are told what they now carry.
        await DetachFromCores(rebuilt, cancellationToken);

        return null;
    }

    /// <summary>
    /// Every event that one of these resources is wired into, by a feed or by a receive.
    /// </summary>
    private async Task<HashSet<long>> EventsUsing(List<long> resourceIds, CancellationToken cancellationToken)
    {
        // Skips both queries when there is nothing to look up.
        if (resourceIds.Count == 0)
        {
            return [];
        }

        var events = (await context.SchedulerEventFeed
            .Where(f => f.SchedulerSiteResourceModelId != null && resourceIds.Contains(f.SchedulerSiteResourceModelId.Value))
            .Select(f => f.SchedulerEventModelId)
            .ToListAsync(cancellationToken)).ToHashSet();

        events.UnionWith(await context.SchedulerEventReceive
            .Where(r => resourceIds.Contains(r.SchedulerSiteResourceModelId))
            .Select(r => r.SchedulerEventModelId)
            .ToListAsync(cancellationToken));

        return events;
    }

    /// <summary>
    /// Rebuilds the bindings of each of these events against the resources as they are now, and
    /// returns every core row that the rebuild touched.
    /// </summary>
    private async Task<HashSet<long>> RebuildEvents(HashSet<long> eventIds, CancellationToken cancellationToken)
    {
        HashSet<long> affectedCoreIds = [];

        foreach (long eventId in eventIds)
        {
            SchedulerEventModel? schedulerEvent = await context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);

            if (schedulerEvent != null)
            {
                // The true argument is passed for every event alike; the returned core ids from
                // all events are merged so each core is told only once.
                affectedCoreIds.UnionWith(await routing.RebuildBindings(schedulerEvent, true, cancellationToken));
            }
        }

        return affectedCoreIds;
    }

    /// <summary>Creates a group at one of this participant's own sites, or renames a group.</summary>
    public async Task<(SchedulerGroupDto? Site, string? Error)> SaveGroup(long? id, SchedulerGroupDto dto, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(dto.Name))
        {
            return (null, "a group needs a name");
        }

        // The prefix is kept trimmed and upper-case, and a blank one is stored as null; the length
        // limit applies after trimming, so " abc " counts as 3.
        string? prefix = string.IsNullOrWhiteSpace(dto.Prefix) ? null : dto.Prefix.Trim().ToUpperInvariant();

        if (prefix?.Length > 7)
        {
            return (null, "a group's prefix is at most 7 characters");
        }

        SchedulerGroupModel group;

        if (id == null)
        {
            SchedulerSiteModel? site = await context.SchedulerSite
                .Include(s => s.Participant)
                .FirstOrDefaultAsync(s => s.Id == dto.SiteId, cancellationToken);

            if (site == null)
            {
                return (null, "no such site");
            }

            // A site with no participant loaded is refused too, since IsLocal != true covers null.
            if (site.Participant?.IsLocal != true)
            {
                return (null, "groups can only be made at this participant's own sites");
            }

            group = new SchedulerGroupModel
            {
                SchedulerSiteModelId = site.Id!.Value,
                Name = dto.Name.Trim(),
                OrderIndex = await context.SchedulerGroup.CountAsync(g => g.SchedulerSiteModelId == site.Id, cancellationToken),
            };

            context.SchedulerGroup.Add(group);
        }
        else
        {
            SchedulerGroupModel? existing = await context.SchedulerGroup.FirstOrDefaultAsync(g => g.Id == id, cancellationToken);

            if (existing == null)
            {
                return (null, "no such group");
            }

            group = existing;
        }

        // Set for both branches, so a rename trims the name and replaces description and prefix;
        // an empty description or prefix clears it.
        group.Name = dto.Name.Trim();
        group.Description = string.IsNullOrWhiteSpace(dto.Description) ? null : dto.Description.Trim();
        group.Prefix = prefix;

        await context.SaveChangesAsync(cancellationToken);

        // The shape the client keeps, rather than the entity.
        List<SchedulerGroupDto> sites = await Groups(group.SchedulerSiteModelId, cancellationToken);

        // Re-read through Groups so the caller gets the same shape the list view returns.
        return (sites.First(g => g.Id == group.Id), null);
    }

    /// <summary>The name a resource answers to, where one is given but differs from the configuration's own.</summary>
    private static string? LabelOverride(SchedulerSiteResourceDto resource)
    {
        string? label = resource.Label?.Trim();

        // A label equal to the configuration's own, after trimming both, counts as no override, so
        // only a real difference is stored.
        if (string.IsNullOrEmpty(label) || label == resource.ConfigurationLabel?.Trim())
        {
            return null;
        }

        return label;
    }

    /// <summary>
    /// Tells each core that holds a pushed event which resources that event still has there.
    /// A core that could not be told is set back to pending so it is pushed again. Returns how
    /// many cores were told.
    /// </summary>
    private async Task<int> DetachFromCores(HashSet<long> coreIds, CancellationToken cancellationToken)
    {
        using IDisposable _ = GrpcCaller.AsAdmin();

        int told = 0;

        foreach (long coreId in coreIds)
        {
            SchedulerEventCoreModel? core = await context.SchedulerEventCore.FirstOrDefaultAsync(c => c.Id == coreId, cancellationToken);

            // Only cores that were pushed and sit on an instance are told; a pending core gets the
            // new state when it is pushed again.
            if (core?.AtherInstanceModelId is not long instanceId || core.PushState != SchedulerCorePushState.Prepared)
            {
                continue;
            }

            SchedulerEventModel? schedulerEvent = await context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == core.SchedulerEventModelId, cancellationToken);

            AudioEngineGrpcClient? client = instanceManager.GetClient(instanceId);

            if (schedulerEvent == null || client == null)
            {
                continue;
            }

            // What this core still carries for the event.
            IReadOnlyList<SchedulerResourceBindingDefinition> remaining = await SchedulerEventOrchestrator.ResourceBindingsOf(context, coreId, cancellationToken);

            // The party-line keys are sent with the bindings, so the core receives the event's
            // full current list.
            List<string> keys = await context.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == schedulerEvent.Id)
                .Select(p => p.PartyLineKey)
                .ToListAsync(cancellationToken);

            using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // Each core gets its own timeout, linked to the caller's token, so one slow core
            // cannot hold up the rest past the timeout.
            timeout.CancelAfter(CoreCallTimeout);

            SchedulerCoreCallResult result = await client.SetEventResources(schedulerEvent.EventGuid, keys, remaining, timeout.Token);

            if (result.Success)
            {
                told++;
            }
            else
            {
                // Marking the core Pending, rather than failing the whole call, hands the retry to
                // the next push; the other cores are still told.
                core.PushState = SchedulerCorePushState.Pending;
                core.LastError = result.Message;

                logger.LogWarning(
                    "Scheduler: core {Core} was not told about the resources event {Guid} lost: {Error}. It will be pushed again.",
                    core.DisplayName, schedulerEvent.EventGuid, result.Message);
            }
        }

        // Saves the Pending marks and errors for every core that failed, after the loop.
        await context.SaveChangesAsync(cancellationToken);

        return told;
    }

    private static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
