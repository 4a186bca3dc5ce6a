using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
    // Loads the related rows for the given events with one query per table,
    // then builds the summaries in memory.
    private async Task<List<SchedulerEventSummaryDto>> ProjectSummariesAsync(
        List<SchedulerEventModel> events,
        CancellationToken cancellationToken)
    {
        // An empty list returns before any query runs, so no database round trips are made for an
        // empty page.
        if (events.Count == 0)
            return new();

        // Every event must already have an Id; the null-forgiving access throws for an unsaved
        // event. These ids become an IN filter in each query below, so each table is read once
        // rather than once per event.
        var ids = events.Select(e => e.Id!.Value).ToList();

        // Load participant names first so we can resolve IDs to names in-memory.
        var participantNames = await _context.SchedulerParticipant
            .ToDictionaryAsync(s => s.Id!.Value, s => s.Name, cancellationToken);

        // Load the local (host) participant's ID so we can compute CurrentUserRole in-memory.
        var localParticipantId = (await _context.SchedulerParticipant
            .FirstOrDefaultAsync(s => s.IsLocal, cancellationToken))?.Id;

        // Hidden party lines are excluded from the count; events with no visible party lines are
        // absent from this dictionary and fall back to 0 in the summary.
        var partyLineCounts = (await _context.SchedulerEventPartyLine
            .Where(p => ids.Contains(p.SchedulerEventModelId) && !p.Hidden)
            .GroupBy(p => p.SchedulerEventModelId)
            .Select(g => new { EventId = g.Key, Count = g.Count() })
            .ToListAsync(cancellationToken))
            .ToDictionary(x => x.EventId, x => x.Count);

        // Each child query projects only the columns the summary uses, which keeps the loaded rows
        // small.
        var sites = await _context.SchedulerEventSite
            .Where(r => ids.Contains(r.SchedulerEventModelId))
            .ToListAsync(cancellationToken);

        // These rows feed both the participant list and the Coordinator check. With no local
        // participant, the comparison against a null id never matches, so the role falls through
        // to Observer.
        var eventParticipants = await _context.SchedulerEventParticipant
            .Where(s => ids.Contains(s.SchedulerEventModelId))
            .ToListAsync(cancellationToken);

        var feeds = await _context.SchedulerEventFeed
            .Where(f => ids.Contains(f.SchedulerEventModelId))
            .ToListAsync(cancellationToken);

        var receives = await _context.SchedulerEventReceive
            .Where(r => ids.Contains(r.SchedulerEventModelId))
            .ToListAsync(cancellationToken);

        // A change counts as unread while ReadAtUtcMs is null; events without one fall back to 0.
        var unreadCounts = (await _context.SchedulerEventChange
                .Where(c => ids.Contains(c.SchedulerEventModelId) && c.ReadAtUtcMs == null)
                .GroupBy(c => c.SchedulerEventModelId)
                .Select(g => new { EventId = g.Key, Count = g.Count() })
                .ToListAsync(cancellationToken))
            .ToDictionary(x => x.EventId, x => x.Count);

        // Only cores linked to an instance are this participant's own.
        var localCores = await _context.SchedulerEventCore
            .Where(c => ids.Contains(c.SchedulerEventModelId) && c.AtherInstanceModelId != null)
            .ToListAsync(cancellationToken);

        // The local participant reports this service's own version instead of the stored one.
        var adminVersions = await _context.SchedulerParticipant
            .ToDictionaryAsync(s => s.Id!.Value, s => s.IsLocal ? LocalAdminVersion : s.AdminVersion ?? string.Empty, cancellationToken);

        return BuildEventSummaries(events, participantNames, eventParticipants, localParticipantId,
            unreadCounts, partyLineCounts, sites, feeds, receives, localCores, adminVersions);
    }
}
