using Google.Protobuf;
using Grpc.Core;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Linq;
using System.Security.Claims;
using static System.Net.Mime.MediaTypeNames;
using static ValbeLia.Models.Scheduler.SchedulerEventModel;
using Grpc.Net.Client;

namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerSiteService
    {
        /// <summary>
        /// Deletes group id. When live or scheduled events use its resources, nothing is changed
        /// unless confirmed is true; the caller gets the affected events, one per EventId, ordered
        /// by start time.
        /// </summary>
        public async Task<SchedulerSetSiteResourcesResultDto> DeleteGroup(
    long id, bool confirmed, CancellationToken cancellationToken)
        {
            // 1. load the group and all its current mappings
            var group = await this.context.SchedulerGroup.FirstOrDefaultAsync(g => g.Id == id, cancellationToken);
            // A missing group is reported as a failure, not as a confirmation request.
            if (group == null)
                return new SchedulerSetSiteResourcesResultDto { Success = false, Message = "no such group" };

            // Mappings are loaded before anything is removed, because their resource ids feed the
            // usage check and their resource ids with this group feed DropRouting too.
            var mappings = await this.context.SchedulerGroupResource
                .Where(m => m.SchedulerGroupModelId == id).ToListAsync(cancellationToken);

            // 2. find live usage
            var usage = await this.UsageByResource(mappings.Select(m => m.SchedulerSiteResourceModelId).ToList(), id, cancellationToken);
            // With no usage at all, confirmed is ignored and the delete goes ahead.
            if (usage.Count > 0 && !confirmed)
                return new SchedulerSetSiteResourcesResultDto
                {
                    Success = false,
                    NeedsConfirmation = true,
                    Message = "this group is used by scheduled or running events",
                    AffectedEvents = usage.Values.SelectMany(u => u).GroupBy(u => u.EventId).Select(g => g.First()).OrderBy(u => u.StartUtcMs).ToList()
                };

            // 3.5. dissociate cores that still point to this group
            var touchedCoreIds = await this.DropRouting(
                mappings.Select(m => ValueTuple.Create(m.SchedulerSiteResourceModelId, (long?)id)).ToList(), cancellationToken);

            // 3.6 clear history
            var eventfeeds = await this.context.SchedulerEventFeed.Where(f => f.SchedulerGroupModelId == id).ToListAsync(cancellationToken);
            // Feed rows are kept and only lose their group link, while receive rows below are
            // removed.
            foreach (var ef in eventfeeds)
            {
                ef.SchedulerGroupModelId = null;
            }
            var eventreceives = this.context.SchedulerEventReceive;
            eventreceives.RemoveRange(await this.context.SchedulerEventReceive
                .Where(r => r.SchedulerGroupModelId == id).ToListAsync(cancellationToken));

            // 4. remove the mappings and the group
            this.context.SchedulerGroupResource.RemoveRange(mappings);
            // Mappings and group are removed together, so no mapping is left pointing at a deleted
            // group.
            this.context.SchedulerGroup.Remove(group);

            // All the unlinking and removal above is saved in one call, so RebuildEvents
            // afterwards only sees the state with the group already gone.
            await this.context.SaveChangesAsync(cancellationToken);
            // 5. rebuild events on the touched cores
            var affected = await this.RebuildEvents(touchedCoreIds, cancellationToken);

            // 6. detach running events from the affected cores
            return new SchedulerSetSiteResourcesResultDto { Success = true, DetachedFromLiveEvents = await this.DetachFromCores(affected, cancellationToken) };
        }
    }
}
