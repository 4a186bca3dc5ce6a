/*
 * Builds the scheduler's event list for an HTTP GET, as summary objects ordered newest start
 * first. The events are loaded first, and their ids bound every later query. Each related table is
 * then read in one batch query rather than once per event. The results are grouped back onto each
 * event in memory. The local participant's id and an admin-version snapshot are shared across
 * every summary.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class SchedulerController : ControllerBase
{
    /// <summary>
    /// Returns an empty list without further queries when no events exist. Otherwise it returns one
    /// summary per event, in the loaded order.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<List<SchedulerEventSummaryDto>>> GetEvents(CancellationToken cancellationToken)
    {
        var events = await _db.SchedulerEvent
            .OrderByDescending(e => e.StartedAtUtcMs)
            .ToListAsync(cancellationToken);

        // Stops here because every query below is filtered by these ids, so an empty set would
        // only cost round trips.
        if (events.Count == 0) return new List<SchedulerEventSummaryDto>();

        // Persisted events are assumed to have an id, so the null-forgiving Value is used.
        var ids = events.Select(e => e.Id!.Value).ToList();

        // Loads names for all participants, not only those in these events, so each summary can
        // look up any id.
        var participantNames = await _db.SchedulerParticipant
            .ToDictionaryAsync(s => s.Id!.Value, s => s.Name, cancellationToken);

        // If no participant is marked local, this is null and each summary gets a null local id.
        var localParticipant = await _db.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        var localParticipantId = localParticipant?.Id;

        // Hidden party lines are excluded, so an event with 3 party lines, 1 hidden, counts 2. An
        // event with no rows is absent from the dictionary and gets 0 through GetValueOrDefault
        // below.
        var partyLineCounts = (await _db.SchedulerEventPartyLine
                .Where(p => ids.Contains(p.SchedulerEventModelId) && !p.Hidden)
                .GroupBy(p => p.SchedulerEventModelId)
                .Select(g => new { EventId = g.Key, Count = g.Count() })
                .ToListAsync(cancellationToken))
            .ToDictionary(x => x.EventId, x => x.Count);

        var sites = await _db.SchedulerEventSite
            .Where(r => ids.Contains(r.SchedulerEventModelId))
            .Select(r => new { r.SchedulerEventModelId, r.SchedulerSiteModelId })
            .ToListAsync(cancellationToken);

        var eventParticipants = await _db.SchedulerEventParticipant
            .Where(s => ids.Contains(s.SchedulerEventModelId))
            .Select(s => new
            {
                s.SchedulerEventModelId,
                s.SchedulerParticipantModelId,
                s.InviteStatus,
                s.Acknowledged,
                s.RejectReason,
                s.CanPublishNonPartyLineAudio,
                s.AwaitingHostApproval,
                s.AdmittedDespiteMismatch
            })
            .ToListAsync(cancellationToken);

        // Snapshot each participant's AdminVersion at request time. The local participant
        // reports this service's own version instead of the stored one.
        var adminVersions = await _db.SchedulerParticipant
            .ToDictionaryAsync(s => s.Id!.Value, s => s.IsLocal ? LocalAdminVersion : s.AdminVersion, cancellationToken);

        // Only cores bound to an instance are kept, so the per-event list holds no null ids from
        // this filter.
        var localCores = await _db.SchedulerEventCore
            .Where(c => ids.Contains(c.SchedulerEventModelId) && c.AtherInstanceModelId != null)
            .Select(c => new { c.SchedulerEventModelId, c.AtherInstanceModelId })
            .ToListAsync(cancellationToken);

        // Counts changes never marked read. As with party lines, an event with none defaults to 0.
        var unreadCounts = (await _db.SchedulerEventChange
                .Where(c => ids.Contains(c.SchedulerEventModelId) && c.ReadAtUtcMs == null)
                .GroupBy(c => c.SchedulerEventModelId)
                .Select(g => new { EventId = g.Key, Count = g.Count() })
                .ToListAsync(cancellationToken))
            .ToDictionary(x => x.EventId, x => x.Count);

        var feeds = await _db.SchedulerEventFeed
            .Where(f => ids.Contains(f.SchedulerEventModelId))
            .Select(f => new { f.SchedulerEventModelId, f.SchedulerGroupModelId })
            .ToListAsync(cancellationToken);

        var receives = await _db.SchedulerEventReceive
            .Where(r => ids.Contains(r.SchedulerEventModelId))
            .Select(r => new { r.SchedulerEventModelId, GroupId = r.SchedulerGroupModelId })
            .ToListAsync(cancellationToken);

        // Each per-event Where scans the whole loaded list, so this step's cost grows with events
        // times related rows. A participant missing from the admin-version snapshot gets a null
        // version.
        return events.Select(e => new SchedulerEventSummaryDto(
            e,
            participantNames,
            sites
                .Where(r => r.SchedulerEventModelId == e.Id)
                .Select(r => r.SchedulerSiteModelId)
                .ToList(),
            eventParticipants
                .Where(s => s.SchedulerEventModelId == e.Id)
                .Select(s => new SchedulerEventParticipantSummaryDto(
                    s.SchedulerEventModelId,
                    s.SchedulerParticipantModelId,
                    adminVersions.TryGetValue(s.SchedulerParticipantModelId, out var participantAdminVersion)
                        ? participantAdminVersion
                        : null,
                    s.InviteStatus,
                    s.Acknowledged,
                    s.RejectReason,
                    s.CanPublishNonPartyLineAudio,
                    s.AwaitingHostApproval,
                    s.AdmittedDespiteMismatch))
                .ToList(),
            partyLineCounts.GetValueOrDefault(e.Id!.Value),
            localParticipantId,
            localCores.Where(c => c.SchedulerEventModelId == e.Id).Select(c => c.AtherInstanceModelId).ToList(),
            unreadCounts.GetValueOrDefault(e.Id!.Value),
            feeds.Where(f => f.SchedulerEventModelId == e.Id).Select(f => (long?)f.SchedulerGroupModelId).ToList(),
            receives.Where(r => r.SchedulerEventModelId == e.Id).Select(r => (long?)r.GroupId).ToList()
        )).ToList();
    }
}
