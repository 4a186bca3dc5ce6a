/*
 * These are HTTP endpoints for scheduler events, site resource groups and invite responses. Most
 * write actions pass route, query or body values to the `_events` or `_sites` service and turn its
 * result into 200 when it succeeds or 400 with the same result body when it fails. The read
 * endpoints for activity, the schedule snapshot and invite responses query `_context` directly.
 * `MarkActivityRead` also changes rows itself. Every action carrying an `id` takes it from a route
 * segment constrained to `long`, so a non-numeric id does not match the route.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
        /// <summary>
        /// The `confirmed` query flag goes to the service unchanged. A first call without it can
        /// come back asking for confirmation instead of deleting.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpDelete("{id:long}")]
        public async Task<ActionResult<SchedulerSetSiteResourcesResultDto>> DeleteGroup(long id, [FromQuery] bool confirmed, CancellationToken cancellationToken)
        {
            SchedulerSetSiteResourcesResultDto result = await _sites.DeleteGroup(id, confirmed, cancellationToken);
            // A result that needs confirmation is returned as 200, not 400. The client can then
            // show the prompt and call again with `confirmed=true`; only a result that neither
            // succeeded nor asks for confirmation is a 400.
            return result.Success || result.NeedsConfirmation ? Ok(result) : BadRequest(result);
        }



        /// <summary>
        /// The whole body DTO is handed to the service. Any validation of its fields happens there,
        /// and a failed result comes back as 400 with that result as the body.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost]
        public async Task<ActionResult<SchedulerEventResult>> CreateEvent([FromBody] SchedulerCreateEventDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.CreateEvent(dto, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// The accept body is split into its site, feed and receive selections, which go to the
        /// service as separate arguments alongside the event id.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AcceptInvite(long id, [FromBody] SchedulerAcceptInviteDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.AcceptInvite(id, dto.SiteIds, dto.Feeds, dto.Receives, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// There is no body; the event id alone identifies the invite being acknowledged.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AcknowledgeInvite(long id, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.AcknowledgeInvite(id, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// The rejection reason from the body is forwarded so the service can store it with the
        /// rejected invite.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> RejectInvite(long id, [FromBody] SchedulerRejectInviteDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.RejectInvite(id, dto.Reason, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> InviteParticipant(long id, [FromBody] SchedulerInviteInputDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.InviteParticipant(id, dto, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// The caller's identity name is passed along with the new name and description. It is null
        /// when the principal has no identity or no name, so the service must accept a null author.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> RenameEvent(long id, [FromBody] SchedulerRenameEventDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.Rename(id, dto.Name, dto.Description, User.Identity?.Name, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// The new party line is described only by the label and page from the body; the event id
        /// comes from the route.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AddPartyLine(long id, [FromBody] SchedulerAddPartyLineDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.CreatePartyLine(id, dto.Label, dto.Page, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetLock(long id, [FromBody] SchedulerSetLockDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.SetLock(id, dto.Locked, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// `recent` is forwarded as-is, including null. This action always answers 200 with
        /// whatever the service returns.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SchedulerActivityDto>>> GetActivity([FromQuery] int? recent, CancellationToken cancellationToken)
        {
            return Ok(await _events.GetActivity(recent, cancellationToken));
        }

        /// <summary>
        /// This action sets a read timestamp on unread event-change rows. It covers one event when
        /// `eventId` is given, or every event when it is omitted.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpPost]
        public async Task<ActionResult> MarkActivityRead([FromQuery] long? eventId, CancellationToken cancellationToken)
        {
            // A single timestamp is taken before the loop, so every row marked in this call gets
            // an identical `ReadAtUtcMs`.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // When `eventId` is null the second clause is always true, so all unread rows match.
            // With `eventId=5`, only unread rows of event 5 are loaded. Rows already read are
            // never touched, so repeating the call does not move their timestamp.
            var pending = await _context.SchedulerEventChange
                .Where(c => c.ReadAtUtcMs == null && (eventId == null || c.SchedulerEventModelId == eventId))
                .ToListAsync(cancellationToken);

            // The rows were loaded with change tracking, so plain assignments are enough. One
            // `SaveChangesAsync` then writes all of them. When nothing is pending the save has
            // nothing to write and the action still returns 200.
            foreach (var row in pending)
            {
                row.ReadAtUtcMs = now;
            }
            await _context.SaveChangesAsync(cancellationToken);
            return Ok();
        }

        /// <summary>
        /// The participant to re-invite comes from the query string, not the body. The route id
        /// names the event.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> ResendInvite(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.ResendInvite(id, participantId, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }


        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AdmitParticipant(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.AdmitParticipant(id, participantId, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> DeclineParticipant(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.DeclineParticipant(id, participantId, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetMismatchedCorePolicy(long id, [FromBody] SchedulerSetMismatchedCorePolicyDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.SetMismatchedCorePolicy(id, dto.Policy, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// `reason` is optional; a missing query value arrives as null and is passed on unchanged.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> RemoveParticipant(long id, [FromQuery] long participantId, [FromQuery] string? reason, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.RemoveParticipant(id, participantId, reason, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> LeaveEvent(long id, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.LeaveEvent(id, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> StayInEvent(long id, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.StayInEvent(id, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        /// <summary>
        /// The start and end milliseconds are forwarded without any check here. Ordering or range
        /// rules are left to the service and show up as a 400 when it fails.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> Reschedule(long id, [FromBody] SchedulerRescheduleDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await _events.Reschedule(id, dto.StartUtcMs, dto.EndUtcMs, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> CancelEvent(long id, [FromBody] SchedulerCancelEventDto dto, CancellationToken cancellationToken)
        {
            // The cancellation reason is read from the body and forwarded with the event id.
            SchedulerEventResult result = await _events.CancelEvent(id, dto.Reason, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        // --- site→resources groups ---

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<SchedulerSiteResourcesDto>> GetSiteResources(long id, CancellationToken cancellationToken)
        {
            // A null result from the service means the group was not found and becomes 404 rather
            // than 400.
            SchedulerSiteResourcesDto? result = await _sites.GetResources(id, cancellationToken);
            return result == null ? NotFound() : Ok(result);
        }

        // -------------------------------------------------------
        // GET /api/Scheduler/GetSchedule — participants, licensed sites, groups, and event
        // summaries in one action. `fromUtcMs`/`toUtcMs` window defaults to [now-1d, now+7d].
        // -------------------------------------------------------
        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<SchedulerScheduleDto>> GetSchedule(
            long? fromUtcMs, long? toUtcMs, CancellationToken cancellationToken)
        {
            // `now` is captured once and used both for the default window and for
            // `ServerNowUtcMs`. The reply therefore reports the same instant the window was built
            // from.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Each bound defaults on its own. For example, with `now = 1,000,000,000`, a missing
            // `fromUtcMs` gives `1,000,000,000 − 86,400,000 = 913,600,000`, and a missing
            // `toUtcMs` gives `1,000,000,000 + 604,800,000 = 1,604,800,000`.
            long from = fromUtcMs ?? now - (long)TimeSpan.FromDays(1).TotalMilliseconds;
            long to = toUtcMs ?? now + (long)TimeSpan.FromDays(7).TotalMilliseconds;

            // This is an overlap test with strict bounds. For a window of 100–200, an event
            // running 50–100 is excluded and one running 150–250 is included. An event starting
            // exactly at `to` is also left out. Results are ordered by start time before being
            // summarised.
            List<SchedulerEventModel> events = await _context.SchedulerEvent
                .Where(e => e.StartUtcMs < to && e.EndUtcMs > from)
                .OrderBy(e => e.StartUtcMs)
                .ToListAsync(cancellationToken);

            // The initializer's awaits run one after another, so the queries never run
            // concurrently on the same `DbContext`. Participants are sorted local first, because
            // descending on a bool puts true first, then by name. Sites are the site query's rows
            // filtered through `Licensed`. Groups are fetched with a null argument, and only the
            // windowed events are summarised.
            return Ok(new SchedulerScheduleDto
            {
                Participants = await _context.SchedulerParticipant
                    .OrderByDescending(s => s.IsLocal)
                    .ThenBy(s => s.Name)
                    .Select(s => new SchedulerParticipantDto
                    {
                        Id = s.Id.Value,
                        Name = s.Name,
                        Abbreviation = s.Abbreviation,
                        IsLocal = s.IsLocal,
                        BaseUrl = s.BaseUrl,
                        LastSeenAtUtcMs = s.LastSeenAtUtcMs,
                        NameConfirmedAtUtcMs = s.NameConfirmedAtUtcMs,
                        AdminId = s.AdminId,
                        CaFingerprint = s.CaFingerprint,
                    })
                    .ToListAsync(cancellationToken),
                Sites = await Licensed(await SiteQuery().ToListAsync(cancellationToken), cancellationToken),
                Groups = await _sites.Groups(null, cancellationToken),
                Events = await ProjectSummariesAsync(events, cancellationToken),
                ServerNowUtcMs = now,
            });
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SchedulerInviteResponseDto>>> GetInviteResponses(CancellationToken cancellationToken)
        {
            // The local participant is the first row flagged `IsLocal`. Without one, no invite can
            // be addressed to this server, so an empty list is returned with 200.
            SchedulerParticipantModel? local = await this._context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
            if (local == null) return this.Ok(Array.Empty<SchedulerInviteResponseDto>());

            // Acknowledged rows are kept whatever their status; other statuses count only if rejected,
            // unreachable or invited. The inner joins drop rows whose event is not remote or whose host
            // participant is not found.
            var rows =
                await this._context.SchedulerEventParticipant
                    .Where(s =>
                        s.SchedulerParticipantModelId == local.Id &&
                        (
                            s.InviteStatus == SchedulerParticipantInviteStatus.Rejected ||
                            s.InviteStatus == SchedulerParticipantInviteStatus.Unreachable ||
                            s.InviteStatus == SchedulerParticipantInviteStatus.Invited ||
                            s.Acknowledged
                        )
                    )
                    .Join(this._context.SchedulerEvent,
                        s => s.SchedulerEventModelId,
                        e => e.Id,
                        (s, e) => new { s, e })
                    .Where(x => x.e.IsRemoteOrigin)
                    .Join(this._context.SchedulerParticipant,
                        x => x.e.OriginSchedulerParticipantModelId,
                        host => host.Id,
                        (x, host) => new
                        {
                            x.s,
                            x.e,
                            HostName = host.Name
                        }
                    )
                    .ToListAsync(cancellationToken);

            // The projection runs in memory on the already loaded rows. `AtUtcMs` takes the
            // response time, else the acknowledgement time, else the event's creation time. For
            // example, a null response time with an acknowledgement at 500 gives 500. Rows are
            // then ordered newest first by that value.
            IEnumerable<SchedulerInviteResponseDto> dto = rows
                .Select(x => new SchedulerInviteResponseDto
                {
                    EventId = x.e.Id!.Value,
                    EventName = x.e.Name,
                    HostName = x.HostName,
                    StartUtcMs = x.e.StartUtcMs,
                    EndUtcMs = x.e.EndUtcMs,
                    Status = x.s.InviteStatus,
                    Acknowledged = x.s.Acknowledged,
                    AtUtcMs = x.s.RespondedAtUtcMs ?? x.s.AcknowledgedAtUtcMs ?? x.e.CreatedAtUtcMs,
                    Reason = x.s.RejectReason,
                    LastError = x.s.LastError
                })
                .OrderByDescending(r => r.AtUtcMs)
                .ToList();

            return this.Ok(dto);
        }
    }
}
