using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Service layer for the scheduler site hierarchy and resource usage.
/// </summary>
public partial class SchedulerSiteService
{
    /// <summary>
    /// Returns every <c>SchedulerGroupModel</c> for a site (or every record in
    /// the table when <paramref name="siteId"/> is null). Each group carries its
    /// joined <c>SchedulerGroupResourceModel + SchedulerSiteResourceModel</c> rows,
    /// loaded in one batched query, with their display names.
    /// </summary>
    public async Task<List<SchedulerGroupDto>> Groups(long? siteId, CancellationToken cancellationToken)
    {
        // 1) Load the site's group rows in their canonical sort order.
        var groups = await context.SchedulerGroup
            .Where(g => siteId == null || g.SchedulerSiteModelId == siteId)
            .OrderBy(g => g.SchedulerSiteModelId).ThenBy(g => g.OrderIndex).ThenBy(g => g.Name)
            .ToListAsync(cancellationToken);

        // 2) Batch-load the join rows for those groups in one query.
        var ids = groups.Select(g => g.Id!.Value).ToList();
        // Inner join: a membership row whose site resource no longer exists is dropped, so the
        // group simply lists fewer resources. The ordering by OrderIndex then Id is applied before
        // the join and is what each group's list keeps, since the later per-group filter preserves
        // sequence.
        var members = await context.SchedulerGroupResource
            .Where(m => ids.Contains(m.SchedulerGroupModelId))
            .OrderBy(m => m.OrderIndex).ThenBy(m => m.Id)
            .Join(context.SchedulerSiteResource,
                m => m.SchedulerSiteResourceModelId,
                r => r.Id,
                (m, r) => new
                {
                    m.SchedulerGroupModelId,
                    Resource = r,
                })
            .ToListAsync(cancellationToken);
        // Bulk-resolve every joined SchedulerSiteResourceModel to its display label.
        var names = await SchedulerResourceNames.Of(context, members.Select(m => m.Resource), cancellationToken);

        // Groups with no members still appear, with an empty Resources list. An empty site yields
        // an empty list and the membership query matches nothing.
        return groups.Select(ToGroupDto).ToList();

        // Local functions capture names and members, so they can only run after both awaits above
        // have completed.
        SchedulerGroupResourceDto ToMemberDto(SchedulerSiteResourceModel resource)
        {
            // ResourceId here is the site resource's id, not the membership row's. A resource the
            // name lookup has no entry for is labelled by its fallback name.
            return new SchedulerGroupResourceDto
            {
                ResourceId = resource.Id!.Value,
                Label = names.TryGetValue(resource.Id!.Value, out var n) ? n : SchedulerResourceNames.Fallback(resource.EntityType, resource.SessionId, resource.ChannelIndex),
                EntityType = resource.EntityType,
                CanFeed = resource.CanFeed,
                CanTake = resource.CanTake,
            };
        }

        // Filters all members for every group, so cost grows with groups times members.
        SchedulerGroupDto ToGroupDto(SchedulerGroupModel g) => new()
        {
            Id = g.Id!.Value,
            SiteId = g.SchedulerSiteModelId,
            Name = g.Name,
            Description = g.Description,
            Prefix = g.Prefix,
            OrderIndex = g.OrderIndex,
            Resources = members
                .Where(m => m.SchedulerGroupModelId == g.Id!.Value)
                .Select(m => ToMemberDto(m.Resource))
                .ToList(),
        };
    }
}
