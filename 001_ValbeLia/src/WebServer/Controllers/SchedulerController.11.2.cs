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
            .Select(r => new { r.SchedulerEventModelId, r.SchedulerSiteModelId })
            .ToListAsync(cancellationToken);

        // These rows feed both the participant list and the Coordinator check. With no local
        // participant, the comparison against a null id never matches, so the role falls through
        // to Observer.
        var eventParticipants = await _context.SchedulerEventParticipant
            .Where(s => ids.Contains(s.SchedulerEventModelId))
            .Select(s => new { s.SchedulerEventModelId, s.SchedulerParticipantModelId, s.InviteStatus, s.Acknowledged, s.RejectReason, s.CanPublishNonPartyLineAudio, s.CanInviteOthers })
            .ToListAsync(cancellationToken);

        var feeds = await _context.SchedulerEventFeed
            .Where(f => ids.Contains(f.SchedulerEventModelId))
            .Select(f => new { f.SchedulerEventModelId, f.SchedulerGroupModelId })
            .ToListAsync(cancellationToken);

        var receives = await _context.SchedulerEventReceive
            .Where(r => ids.Contains(r.SchedulerEventModelId))
            .Select(r => new { r.SchedulerEventModelId, GroupId = r.SchedulerGroupModelId })
            .ToListAsync(cancellationToken);

        // Matching children to events is a linear scan per event, so cost grows as events times
        // child rows. Access is Edit only when the local participant is both the access id and the
        // creator, View when only the access id matches, and None otherwise or when no participant
        // is local. Names missing from the lookup come out null rather than failing.
        return events.Select(n => new SchedulerEventSummaryDto
        {
            Id = n.Id!.Value,
            SeriesId = n.SeriesId,
            OccurrenceDate = n.OccurrenceDate,
            Title = n.Title,
            Description = n.Description,
            StartTime = n.ScheduledStart,
            EndTime = n.ScheduledEnd,
            State = n.State,
            SourceType = n.SourceType,
            HostParticipantId = n.HostParticipantId,
            HostParticipantName = participantNames.TryGetValue(n.HostParticipantId, out var hostName) ? hostName : null,
            CreatedBySettingParticipantId = n.CreatedBySettingParticipantId,
            CreatedBySettingParticipantName = participantNames.TryGetValue(n.CreatedBySettingParticipantId, out var createdByName) ? createdByName : null,
            CreatedAt = n.CreatedAt,
            StartedAt = n.StartedAt,
            EndedAt = n.EndedAt,
            LastObservedAt = n.LastObservedAt,
            LastRescheduledAt = n.LastRescheduledAt,
            CancelReason = n.CancelReason,
            RetentionDays = n.RetentionDays,
            ExpiresAt = n.ExpiresAt,
            AccessLevel = localParticipantId.HasValue
                ? ((n.SchedulerAccessModelId == localParticipantId.Value && n.CreatedBySettingParticipantId == localParticipantId.Value)
                    ? "Edit"
                    : (n.SchedulerAccessModelId == localParticipantId.Value)
                        ? "View"
                        : "None")
                : "None",
            CurrentUserRole = n.CreatedBySettingParticipantId == localParticipantId ? "Host"
                : eventParticipants.Any(s => s.SchedulerEventModelId == n.Id && s.SchedulerParticipantModelId == localParticipantId && s.CanInviteOthers) ? "Coordinator"
                : "Observer",
            Sites = sites.Where(r => r.SchedulerEventModelId == n.Id).Select(r => new SchedulerEventSiteDto
            {
                SiteId = r.SchedulerSiteModelId
            }).ToList(),
            Participants = eventParticipants.Where(s => s.SchedulerEventModelId == n.Id).Select(s => new SchedulerEventParticipantDto
            {
                ParticipantId = s.SchedulerParticipantModelId,
                ParticipantName = participantNames.TryGetValue(s.SchedulerParticipantModelId, out var pName) ? pName : null,
                CanPublishNonPartyLineAudio = s.CanPublishNonPartyLineAudio
            }).ToList(),
            FeedGroupIds = feeds.Where(f => f.SchedulerEventModelId == n.Id).Select(f => f.SchedulerGroupModelId).ToList(),
            ReceiveGroupIds = receives.Where(r => r.SchedulerEventModelId == n.Id).Select(r => r.GroupId).ToList(),
            PartyLineCount = partyLineCounts.TryGetValue(n.Id!.Value, out var plCount) ? plCount : 0
        }).ToList();
    }
}
