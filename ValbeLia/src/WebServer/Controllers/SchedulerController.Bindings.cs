/*
 * Builds the binding list for one scheduler event by joining the stored bindings to their cores,
 * site resources and sites, then adding live attach state queried from the event's prepared cores.
 * Resource names and party line labels are loaded separately and passed with the joined rows and
 * attach states to BuildEventBindingDtos, which shapes the result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using ValbeLia.Models;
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
    public partial class SchedulerController : ControllerBase
    {
        /// <summary>
        /// The event's scheduler bindings with their resource and site, joined in the database, then
        /// enriched with live attach state read from each pushed site Core via GetSchedulerEventsStatus.
        /// </summary>
        private async Task<List<SchedulerEventBindingDto>> Bindings(long eventId, string eventGuid, CancellationToken cancellationToken)
        {
            // All queries and core calls below run inside the scope returned by
            // GrpcCaller.AsAdmin, which is disposed when the method returns.
            using (GrpcCaller.AsAdmin())
            {
                // Only cores assigned to an instance (AtherInstanceModelId set) are included.
                // The inner joins drop any binding whose resource or site row is gone.
                var rows = await _context.SchedulerEventResourceBinding
                    .Join(_context.SchedulerEventCore, b => b.SchedulerEventCoreModelId, c => c.Id, (b, c) => new { Binding = b, Core = c })
                    .Where(x => x.Core.SchedulerEventModelId == eventId && x.Core.AtherInstanceModelId != null)
                    .Join(_context.SchedulerSiteResource, x => x.Binding.SchedulerSiteResourceModelId, r => r.Id, (x, r) => new { x.Binding, x.Core, Resource = r })
                    .Join(_context.SchedulerSite, x => x.Resource.SchedulerSiteModelId, site => site.Id, (x, site) => new { x.Binding, x.Core, x.Resource, Site = site })
                    .ToListAsync(cancellationToken);
                // Returning early skips the label query and every core call when the event has no
                // joinable bindings.
                if (rows.Count == 0) return new List<SchedulerEventBindingDto>();

                Dictionary<long, string> resourceNames = await SchedulerResourceNames.Of(_context, rows.Select(r => r.Resource), cancellationToken);
                // PartyLine bindings carry only the PartyLineKey; the labels come from the event's party lines.
                Dictionary<string, string> partyLineLabels = await _context.SchedulerEventPartyLine
                    .Where(p => p.SchedulerEventModelId == eventId)
                    .ToDictionaryAsync(p => p.PartyLineKey, p => p.Label, cancellationToken);
                // Each core is queried once even if it holds many bindings, and only if it is
                // Prepared and the instance manager returns a client for its instance.
                var pinged = rows.Select(r => r.Core).DistinctBy(c => c.Id).Where(c => c.PushState == SchedulerCorePushState.Prepared)
                                 .Select(c => (Core: c, Client: _instanceManager.GetClient(c.AtherInstanceModelId!.Value))).Where(x => x.Client != null).ToArray();

                using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // One deadline covers all core queries together; it also ends if the request's own
                // token is cancelled.
                timeout.CancelAfter(CoreCallTimeout);
                // Task.WhenAll keeps input order, so statuses[i] belongs to pinged[i] in the loop
                // below.
                SchedulerCoreEventsResult[] statuses = await Task.WhenAll(pinged.Select(x =>
                    x.Client!.QueryEvents(new[] { eventGuid }, timeout.Token)));

                // (State, Message) per "coreId|partyLineKey|resourceKey"
                Dictionary<string, (string State, string Message)> attachStates = new Dictionary<string, (string, string)>();
                // Cores that were not reached add no entries; a core 7 reporting party line A and
                // resource R1 stores under "7|A|R1", and a repeated key keeps the last value.
                for (int i = 0; i < pinged.Length; i++)
                    if (statuses[i].Reached)
                        foreach (EventStatusInfo evt in statuses[i].Events.Where(e => e.EventId == eventGuid))
                            foreach (ResourceAttachStatus r in evt.Resources)
                                attachStates[$"{pinged[i].Core.Id}|{r.PartyLineKey}|{r.ResourceKey}"] = (r.State.ToString(), r.Message);

                // Resource ids with no entry in resourceNames are labelled "Removed resource".
                List<SchedulerEventBindingDto> env = BuildEventBindingDtos(
                    rows.Select(r => (r.Binding, r.Core, r.Resource, r.Site)).ToList(), eventId, eventGuid,
                    rows.Select(r => r.Resource.Id!.Value).Distinct().ToDictionary(id => id, id => resourceNames.GetValueOrDefault(id, "Removed resource")),
                    partyLineLabels, attachStates);
                return env;
            }
        }
    }
}
