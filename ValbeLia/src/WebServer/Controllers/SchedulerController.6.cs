/*
 * GetEvents builds the binding list for one scheduler event by joining each resource binding to
 * its core, site resource and site, then adding resource names, party-line labels and live attach
 * state. Attach state comes from querying each core in the Active push state over gRPC, one call
 * after another, under one shared deadline. Results are merged into the rows through a
 * "coreId|partyLineKey|resourceKey" string key.
 */
using Google.Protobuf;
using Grpc.Core;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public partial class SchedulerController : ControllerBase
    {
        [HttpGet]
        public async Task<ActionResult<List<SchedulerEventBindingDto>>> GetEvents(long eventId, string eventGuid, CancellationToken cancellationToken)
        {
            // The scope is disposed only when the method returns, so it covers the database reads
            // and every core query below.
            using var _ = GrpcCaller.AsAdmin();
            // These are inner joins, so a binding whose resource or site row is absent is dropped.
            // Filtering out cores with no AtherInstanceModelId is what makes the `!.Value` in the
            // query loop valid.
            var rows = await _db.SchedulerEventResourceBinding
                .Join(_db.SchedulerEventCore,
                    b => b.SchedulerEventCoreModelId,
                    c => c.Id,
                    (b, c) => new { Binding = b, Core = c })
                .Where(x => x.Core.SchedulerEventModelId == eventId && x.Core.AtherInstanceModelId != null)
                .Join(_db.SchedulerSiteResource,
                    x => x.Binding.SchedulerSiteResourceModelId,
                    r => r.Id,
                    (x, r) => new { x.Binding, x.Core, Resource = r })
                .Join(_db.SchedulerSite,
                    x => x.Resource.SchedulerSiteModelId,
                    site => site.Id,
                    (x, site) => new { x.Binding, x.Core, x.Resource, Site = site })
                .ToListAsync(cancellationToken);
            // Returning early skips the name lookup, the label query and all gRPC work.
            if (rows.Count == 0) return new List<SchedulerEventBindingDto>();

            var resourceNames = await SchedulerResourceNames.Of(_db, rows.Select(r => r.Resource), cancellationToken);
            // ToDictionaryAsync throws if two party lines of this event share a PartyLineKey.
            var partyLineLabels = await _db.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == eventId)
                .ToDictionaryAsync(p => p.PartyLineKey, p => p.Label, cancellationToken);

            // Live attach status, fetched per event in admin scope, with one shared
            // deadline so these calls resolve before the HTTP-level abort.
            var activeCores = rows.Select(r => r.Core).DistinctBy(c => c.Id)
                .Where(c => c.PushState == SchedulerCorePushState.Active).ToArray();
            // Linking to the request token means a client abort or the CoreCallTimeout cancels
            // whichever call is in flight.
            using var coreCallCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            coreCallCts.CancelAfter(CoreCallTimeout);
            var connections = new SchedulerCoreConnections(_grpcClientProvider, _grpcRouteProvider);
            var coreResults = new SchedulerCoreEventsResult[activeCores.Length];
            // The calls run in sequence, so CoreCallTimeout bounds their total time, not each
            // call.
            for (int idx = 0; idx < activeCores.Length; idx++)
            {
                coreResults[idx] = await connections.QueryAsync(
                    activeCores[idx].AtherInstanceModelId!.Value,
                    new { Guid = eventGuid }, coreCallCts.Token);
            }
            // For example, core 7, party line "A" and resource "cam1" give the key "7|A|cam1". A
            // later entry with the same key overwrites an earlier one.
            var attachStates = new Dictionary<string, (string State, string Message)>();
            for (int c = 0; c < activeCores.Length; c++)
            {
                // A core that was not reached adds no entries, so its bindings get the default
                // attach state.
                if (!coreResults[c].Reached) continue;
                foreach (var coreEvent in coreResults[c].Events.Where(e => e.EventGuid == eventGuid))
                    foreach (var s in coreEvent.Resources)
                        attachStates[$"{activeCores[c].Id}|{s.PartyLineKey}|{s.ResourceKey}"] = (s.State.ToString(), s.Message);
            }

            // Each row becomes one DTO. A missing label, name or attach state is passed as its
            // type's default.
            return rows.Select(r => new SchedulerEventBindingDto(r.Core, r.Resource, r.Site,
                partyLineLabels.GetValueOrDefault(r.Resource.PartyLineKey),
                resourceNames.GetValueOrDefault(r.Resource.Id),
                attachStates.GetValueOrDefault($"{r.Core.Id}|{r.Resource.PartyLineKey}|{r.Resource.ResourceKey}")))
                .ToList();
        }
    }
}
