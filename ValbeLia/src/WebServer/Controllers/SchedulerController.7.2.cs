/*
 * Builds the full detail view of one scheduler event for an HTTP GET. It loads the event row and
 * runs it through the shared Summarize helper for the summary fields. It then runs separate
 * queries for participants, visible party lines, feeds, receives, party-line roles, cores and the
 * change log. Bindings, stream settings and firewall rules are added last from other helpers. The
 * only early exit is a 404 when the event row is missing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.Authorization;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.WebServer.Services.Scheduler;

namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
    /// <summary>
    /// Gets one event's full detail: the summary plus party lines, feeds, party line
    /// roles, participants, and the audio mesh inputs.
    /// </summary>
    /// <param name="id">Event Id.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    [HttpGet("{id:long}")]
    [Authorize(Policy = AuthorizationPolicies.SchedulerEvents)]
    [ProducesResponseType(typeof(SchedulerEventDetailDto), StatusCodes.Status200OK)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status403Forbidden)]
    [ProducesResponseType(typeof(ProblemDetails), StatusCodes.Status404NotFound)]
    public async Task<ActionResult<SchedulerEventDetailDto>> GetEvent(
        long id, CancellationToken cancellationToken)
    {
        // FirstOrDefaultAsync yields null when no event has this Id, and that is the only path to
        // 404. The child queries below do not check again whether the event exists.
        var model = await dbContext.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == id, cancellationToken);

        if (model == null)
            return NotFound();

        // Summarize is handed a one-element list, so element 0 is this event's summary. The detail
        // therefore carries the same computed counts, local invite fields and ongoing flag as the
        // summary path.
        var summary = (await Summarize([model], cancellationToken))[0];

        // This is an inner join, so a link row whose participant row can't be found is dropped
        // rather than returned with empty participant fields.
        var participants = await dbContext.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == id)
            .Join(dbContext.SchedulerParticipant,
                s => s.SchedulerParticipantModelId,
                participant => participant.Id,
                (s, participant) => new SchedulerEventParticipantStatusDto
                {
                    SchedulerParticipantModelId = participant.Id!.Value,
                    Name = participant.Name,
                    Abbreviation = participant.Abbreviation,
                    BaseUrl = participant.BaseUrl,
                    IsLocal = participant.IsLocal,
                    NameConfirmedAtUtcMs = participant.NameConfirmedAtUtcMs,
                    InviteStatus = s.InviteStatus,
                    RespondedAtUtcMs = s.RespondedAtUtcMs,
                    Acknowledged = s.Acknowledged,
                    AcknowledgedAtUtcMs = s.AcknowledgedAtUtcMs,
                    RejectReason = s.RejectReason,
                    CanPublishNonPartyLineAudio = s.CanPublishNonPartyLineAudio,
                    CanInviteOthers = s.CanInviteOthers,
                    LastError = s.LastError,
                })
            .ToListAsync(cancellationToken);

        // Summary fields are copied one by one, and Description is taken from the loaded model.
        // The collection properties are set further down, once their queries have run.
        var detail = new SchedulerEventDetailDto
        {
            Id = summary.Id,
            EventGuid = summary.EventGuid,
            Name = summary.Name,
            OwnerName = summary.OwnerName,
            Status = summary.Status,
            StartUtcMs = summary.StartUtcMs,
            EndUtcMs = summary.EndUtcMs,
            Timezone = summary.Timezone,
            IsRecurring = summary.IsRecurring,
            IsOngoing = summary.IsOngoing,
            Tags = summary.Tags,
            IsRemoteOrigin = summary.IsRemoteOrigin,
            OriginParticipantName = summary.OriginParticipantName,
            LocalInviteStatus = summary.LocalInviteStatus,
            LocalAcknowledged = summary.LocalAcknowledged,
            LocalRejectReason = summary.LocalRejectReason,
            LocalCanPublishNonPartyLineAudio = summary.LocalCanPublishNonPartyLineAudio,
            LocalCanInviteOthers = summary.LocalCanInviteOthers,
            MeshFrozen = summary.MeshFrozen,
            PartyLineCount = summary.PartyLineCount,
            SiteIds = summary.SiteIds,
            GroupIds = summary.GroupIds,
            FeedCount = summary.FeedCount,
            AcceptedParticipantCount = summary.AcceptedParticipantCount,
            InvitedParticipantCount = summary.InvitedParticipantCount,
            HostCancelledAtUtcMs = summary.HostCancelledAtUtcMs,
            HostCancelReason = summary.HostCancelReason,
            HostCancelResolution = summary.HostCancelResolution,
            Description = model.Description,
        };

        // Party lines flagged Hidden are left out, and the rest come back in OrderIndex order.
        var partyLines = await dbContext.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == id && !p.Hidden)
            .OrderBy(p => p.OrderIndex)
            .Select(p => new SchedulerEventPartyLineDto
            {
                PartyLineKey = p.PartyLineKey,
                Label = p.Label,
                Page = p.Page,
                OrderIndex = p.OrderIndex,
            })
            .ToListAsync(cancellationToken);

        // The join on the publisher participant is also inner, so a feed whose publisher row is
        // missing does not appear. LineKey example: with PartyLineKey null, PortSlot set and
        // FeedKey "a", it becomes "feed-a"; with PortSlot null as well, it stays null.
        // ShownInPanel is a per-feed subquery that checks every party line of this event, hidden
        // ones included, for SourceFeedKey equal to this feed with ShowInPanel set.
        var feeds = await dbContext.SchedulerEventFeed
            .Where(f => f.SchedulerEventModelId == id)
            .OrderBy(f => f.OrderIndex)
            .Join(dbContext.SchedulerParticipant,
                f => f.PublisherSchedulerParticipantModelId,
                p => p.Id,
                (f, p) => new SchedulerEventFeedDto
                {
                    FeedKey = f.FeedKey,
                    Label = f.Label,
                    PublisherParticipantId = p.Id!.Value,
                    PublisherName = p.Name,
                    IsLocal = p.IsLocal,
                    PartyLineKey = f.PartyLineKey,
                    OrderIndex = f.OrderIndex,
                    // Fall back to feed-{FeedKey} for a slotted feed whose
                    // PartyLineKey wasn't set.
                    LineKey = f.PartyLineKey
                        ?? (f.PortSlot != null ? "feed-" + f.FeedKey : null),
                    ShownInPanel = dbContext.SchedulerEventPartyLine.Any(pl =>
                        pl.SchedulerEventModelId == id
                        && pl.SourceFeedKey == f.FeedKey
                        && pl.ShowInPanel),
                    SiteId = f.SchedulerSiteModelId,
                    GroupId = f.SchedulerGroupModelId,
                    ResourceId = f.SchedulerSiteResourceModelId,
                })
            .ToListAsync(cancellationToken);

        // No OrderBy is applied, so receives come back in whatever order the database returns
        // them.
        var receives = await dbContext.SchedulerEventReceive
            .Where(r => r.SchedulerEventModelId == id)
            .Select(r => new SchedulerEventReceiveDto
            {
                FeedKey = r.FeedKey,
                GroupId = r.SchedulerGroupModelId,
                ResourceId = r.SchedulerSiteResourceModelId,
            })
            .ToListAsync(cancellationToken);

        // Only the key and role Id pairs are fetched here; the grouping by party line happens in
        // memory below.
        var roleRows = await dbContext.SchedulerEventPartyLineRole
            .Where(r => r.SchedulerEventModelId == id)
            .Select(r => new { r.PartyLineKey, r.WebPanelRoleModelId })
            .ToListAsync(cancellationToken);

        detail.Participants = participants;
        // Produces one entry per distinct PartyLineKey, with its role Ids sorted ascending. For
        // example, rows (A,5), (A,2), (B,7) give A:[2,5] and B:[7]. A party line with no role rows
        // gets no entry at all.
        detail.PartyLineRoles = roleRows
            .GroupBy(r => r.PartyLineKey)
            .Select(g => new SchedulerPartyLineRolesDto
            {
                PartyLineKey = g.Key,
                RoleIds = g.Select(r => r.WebPanelRoleModelId).OrderBy(r => r).ToList(),
            })
            .ToList();

        // Cores are ordered by PeerIndex. IsLocal is true exactly when AtherInstanceModelId is
        // non-null. The stored PushState is cast to a nullable SchedulerCorePushState, so a null
        // column stays null.
        var cores = await dbContext.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == id)
            .OrderBy(c => c.PeerIndex)
            .Select(c => new SchedulerEventCoreDto
            {
                PeerKey = c.PeerKey,
                DisplayName = c.DisplayName,
                AudioIpAddress = c.AudioIpAddress,
                PortBase = c.PortBase,
                PeerIndex = c.PeerIndex,
                IsLocal = c.AtherInstanceModelId != null,
                PushState = (SchedulerCorePushState?)c.PushState,
                LastError = c.LastError,
                LastPushedAtUtcMs = c.LastPushedAtUtcMs,
            })
            .ToListAsync(cancellationToken);

        // The change log is sorted by AtUtcMs descending, so the newest change comes first.
        var changes = await dbContext.SchedulerEventChange
            .Where(c => c.SchedulerEventModelId == id)
            .OrderByDescending(c => c.AtUtcMs)
            .Select(c => new SchedulerEventChangeDto
            {
                ChangeType = c.ChangeType,
                UserName = c.UserName,
                AtUtcMs = c.AtUtcMs,
                Note = c.Note,
            })
            .ToListAsync(cancellationToken);

        detail.PartyLines = partyLines;
        detail.Feeds = feeds;
        detail.Receives = receives;
        detail.Cores = cores;
        detail.Changes = changes;

        // Bindings is given both the numeric Id and the model's EventGuid, so it can match rows
        // keyed by either.
        var bindings = await Bindings(id, model.EventGuid, cancellationToken);
        detail.Bindings = bindings;

        // The three stream settings are copied straight from the event row and do not pass through
        // the summary.
        detail.StreamCodec = model.StreamCodec;
        detail.StreamSampleRate = model.StreamSampleRate;
        detail.StreamPacketTimeMicroseconds = model.StreamPacketTimeMicroseconds;
        // Firewall rules come from the injected firewallRules service, keyed on the event Id, and
        // are awaited last before the 200 response is built.
        detail.Firewall = await firewallRules.ForEvent(id, cancellationToken);

        return Ok(detail);
    }
}
