/*
 * Serves a GET request for one scheduler event by id and returns its full detail DTO, or 404 when
 * the event row does not exist. It loads the event first, then reuses the summary projection for
 * the header fields. It then runs one query per child table (participants, visible party lines,
 * feeds, receives, party-line roles, cores and the change log), each filtered by the event id.
 * Bindings and firewall data come from helpers. Every query is awaited before the next starts,
 * which EF Core requires because they all share the one `_context`. The cancellation token is
 * passed to each call.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Collections.Concurrent;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
        // GET: /api/Scheduler/GetEvent/5
        [HttpGet("{id}")]
        public async Task<ActionResult<SchedulerEventDetailDto>> GetEvent(long id, CancellationToken cancellationToken)
        {
            // `FirstOrDefaultAsync` yields null when no event has this id, and that null is the
            // only not-found signal.
            SchedulerEventModel? evt = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == id, cancellationToken);
            // Returning here means no child query runs for an unknown id; child rows are never
            // consulted on their own.
            if (evt is null) return NotFound();

            // ProjectSummariesAsync works on a list and returns one summary per input event, so index 0 is
            // this event's summary. Reusing it keeps the header fields the same as the ones the
            // list view shows for this event.
            SchedulerEventSummaryDto summary = (await ProjectSummariesAsync(new List<SchedulerEventModel> { evt }, cancellationToken))[0];

            // `LocalAdminVersion` is read once so the participant projection and
            // `BuildEventCoreDtos` both use the same value. Inside the LINQ query it is a captured
            // local, which EF Core sends as a parameter.
            string localAdminVersion = LocalAdminVersion;

            // This is an inner join, so an event-participant row whose participant record is
            // missing is dropped rather than returned with blank fields. For the local
            // participant, `AdminVersion` shows this server's own version instead of the stored
            // column. Rows are sorted by `InviteOrder` after projection.
            List<SchedulerEventParticipantStatusDto> participants = await _context.SchedulerEventParticipant
                .Where(s => s.SchedulerEventModelId == id)
                .Join(_context.SchedulerParticipant,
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
                        InviteOrder = s.InviteOrder,
                        LastError = s.LastError,
                        AdminVersion = participant.IsLocal ? localAdminVersion : participant.AdminVersion,
                        MismatchedCoreVersions = s.MismatchedCoreVersions,
                        AdmittedDespiteMismatch = s.AdmittedDespiteMismatch
                    })
                .OrderBy(p => p.InviteOrder)
                .ToListAsync(cancellationToken);

            // Hidden party lines are excluded and the rest follow `OrderIndex`. The feed query
            // below also inner-joins its publisher, so a feed whose publisher row is absent is
            // left out. Its `ShownInPanel` test scans this event's party lines without the
            // `Hidden` filter, so a hidden line sourced from the feed with `ShowInPanel` set still
            // marks the feed as shown. `LineKey` example: with no `PartyLineKey`, a set `PortSlot`
            // and `FeedKey` "a", the key is "feed-a".
            List<SchedulerEventPartyLineDto> partyLines = await _context.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == id && !p.Hidden)
                .OrderBy(p => p.OrderIndex)
                .Select(p => new SchedulerEventPartyLineDto
                {
                    PartyLineKey = p.PartyLineKey,
                    Label = p.Label,
                    Page = p.Page,
                    OrderIndex = p.OrderIndex
                })
                .ToListAsync(cancellationToken);

            // LineKey: explicit partyline key when set, otherwise the
            // port-map line for port-map feeds (PortSlot != null),
            // otherwise null.
            List<SchedulerEventFeedDto> feeds = await _context.SchedulerEventFeed
                .Where(f => f.SchedulerEventModelId == id)
                .OrderBy(f => f.OrderIndex)
                .Join(_context.SchedulerParticipant,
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
                        LineKey = f.PartyLineKey ?? (f.PortSlot != null ? "feed-" + f.FeedKey : null),
                        ShownInPanel = _context.SchedulerEventPartyLine.Any(line =>
                            line.SchedulerEventModelId == id
                            && line.SourceFeedKey == f.FeedKey
                            && line.ShowInPanel),
                        SiteId = f.SchedulerSiteModelId,
                        GroupId = f.SchedulerGroupModelId,
                        ResourceId = f.SchedulerSiteResourceModelId
                    })
                .ToListAsync(cancellationToken);

            // Receives have no `OrderBy`, so their order is whatever the database returns. The
            // role query after this fetches flat (key, role) pairs, then groups them in memory.
            // Each party-line key appears once with its role ids sorted ascending; for example,
            // rows (A,3), (A,1), (B,2) become A:[1,3] and B:[2]. A party line with no role rows
            // gets no entry at all.
            List<SchedulerEventReceiveDto> receives = await _context.SchedulerEventReceive
                .Where(r => r.SchedulerEventModelId == id)
                .Select(r => new SchedulerEventReceiveDto
                {
                    FeedKey = r.FeedKey,
                    GroupId = r.SchedulerGroupModelId,
                    ResourceId = r.SchedulerSiteResourceModelId
                })
                .ToListAsync(cancellationToken);

            // PartyLineKey -> WebPanelRoleModelIds.
            List<SchedulerPartyLineRolesDto> partyLineRoles = (await _context.SchedulerEventPartyLineRole
                    .Where(r => r.SchedulerEventModelId == id)
                    .Select(r => new { r.PartyLineKey, r.WebPanelRoleModelId })
                    .ToListAsync(cancellationToken))
                .GroupBy(r => r.PartyLineKey)
                .Select(g => new SchedulerPartyLineRolesDto
                {
                    PartyLineKey = g.Key,
                    RoleIds = g.Select(r => r.WebPanelRoleModelId).OrderBy(r => r).ToList()
                })
                .ToList();

            // Cores are loaded as entities ordered by `PeerIndex`. They are only turned into DTOs
            // in the initializer below, where `BuildEventCoreDtos` also receives the local admin
            // version.
            List<SchedulerEventCoreModel> cores = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == id)
                .OrderBy(c => c.PeerIndex)
                .ToListAsync(cancellationToken);

            // The change log is newest first. `Read` is derived from whether `ReadAtUtcMs` has a
            // value; the timestamp itself is not sent.
            List<SchedulerEventChangeDto> changes = await _context.SchedulerEventChange
                .Where(c => c.SchedulerEventModelId == id)
                .OrderByDescending(c => c.AtUtcMs)
                .Select(c => new SchedulerEventChangeDto
                {
                    Id = c.Id!.Value,
                    ChangeType = c.ChangeType,
                    UserName = c.UserName,
                    AtUtcMs = c.AtUtcMs,
                    Note = c.Note,
                    Read = c.ReadAtUtcMs != null
                })
                .ToListAsync(cancellationToken);

            // `Bindings` takes both the numeric id and the event's `EventGuid`, so it can only run
            // after the event row has been loaded.
            List<SchedulerEventBindingDto> bindings = await Bindings(id, evt.EventGuid, cancellationToken);

            // Most header fields are copied from the summary so detail and list stay consistent.
            // `Description` and the three `Stream*` settings are read from the loaded entity
            // instead. `Firewall` is awaited inside the initializer, making it the last lookup to
            // run before the response is built.
            SchedulerEventDetailDto detail = new()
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
                Description = evt.Description,
                IsRemoteOrigin = summary.IsRemoteOrigin,
                OriginParticipantName = summary.OriginParticipantName,
                IsAdministrator = summary.IsAdministrator,
                IsLocked = summary.IsLocked,
                CanEdit = summary.CanEdit,
                HandedOverToName = summary.HandedOverToName,
                UnreadChangeCount = summary.UnreadChangeCount,
                LocalInviteStatus = summary.LocalInviteStatus,
                LocalAcknowledged = summary.LocalAcknowledged,
                LocalRejectReason = summary.LocalRejectReason,
                LocalCanPublishNonPartyLineAudio = summary.LocalCanPublishNonPartyLineAudio,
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
                MismatchedCorePolicy = summary.MismatchedCorePolicy,
                HostCoreVersions = summary.HostCoreVersions,
                HostAdminVersion = summary.HostAdminVersion,
                LocalAwaitingHostApproval = summary.LocalAwaitingHostApproval,
                AwaitingApprovalCount = summary.AwaitingApprovalCount,
                PartyLines = partyLines,
                Feeds = feeds,
                Receives = receives,
                PartyLineRoles = partyLineRoles,
                Participants = participants,
                Cores = BuildEventCoreDtos(cores, localAdminVersion),
                Changes = changes,
                Bindings = bindings,
                StreamCodec = evt.StreamCodec,
                StreamSampleRate = evt.StreamSampleRate,
                StreamPacketTimeMicroseconds = evt.StreamPacketTimeMicroseconds,
                Firewall = await _firewall.ForEvent(id, cancellationToken)
            };

            // `Ok` wraps the assembled detail in a 200 response; a missing event already returned
            // 404 above.
            return Ok(detail);
        }

    }
}
