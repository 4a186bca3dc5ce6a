/*
 * Serves two read-only GET endpoints over the scheduler's EF Core context. GetEvent loads one
 * event by id along with its participant rows, then maps them into a detail DTO that lists the
 * event's origin participant first. GetPendingInvites finds the local participant and joins its
 * participation rows to remote-origin events and their hosts, producing an inbox list sorted by
 * latest activity. Both endpoints use the controller's shared _context and pass the request's
 * cancellation token to every query.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.WebServer.DatabaseContexts;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class SchedulerController : ControllerBase
{
    [HttpGet]
    public async Task<ActionResult<SchedulerEventDetailDto>> GetEvent(long eventId, CancellationToken cancellationToken)
    {
        SchedulerDbContext db = this._context;

        SchedulerEventModel? evt = await db.SchedulerEvent.FirstOrDefaultAsync(x => x.Id == eventId, cancellationToken);
        // An unknown event id yields 404 before any participant query runs.
        if (evt == null) return this.NotFound();

        // Sorting descending on a boolean puts true first, so the origin participant's row leads
        // and the rest follow by ascending participant id; with origin 7 and participants 3, 7, 9
        // the order is 7, 3, 9.
        List<SchedulerEventParticipantModel> attendees = await db.SchedulerEventParticipant
            .Where(x => x.SchedulerEventModelId == eventId)
            .OrderByDescending(x => x.SchedulerParticipantModelId == evt.OriginSchedulerParticipantModelId)
            .ThenBy(x => x.SchedulerParticipantModelId)
            .ToListAsync(cancellationToken);

        // A null event or participant id is mapped to 0, and a null event link on an attendee
        // falls back to the requested eventId.
        SchedulerEventDetailDto dto = new()
        {
            Id = evt.Id ?? 0,

            Name = evt.Name,
            Location = evt.Location,
            Description = evt.Description,

            TimeZoneOffsetInMinutes = evt.TimeZoneOffsetInMinutes,
            RepeatType = evt.RepeatType,
            RepeatIteration = evt.RepeatIteration,

            StartUtcMs = evt.StartUtcMs,
            EndUtcMs = evt.EndUtcMs,
            AllDay = evt.AllDay,
            AttachmentCount = evt.AttachmentCount,

            IsRemoteOrigin = evt.IsRemoteOrigin,

            CreatedAtUtcMs = evt.CreatedAtUtcMs,
            UpdatedAtUtcMs = evt.UpdatedAtUtcMs,

            Attendees = attendees.Select(x => new SchedulerEventAttendeeDto
            {
                Id = x.Id ?? 0,
                SchedulerEventId = x.SchedulerEventModelId ?? eventId,
                ParticipantId = x.SchedulerParticipantModelId ?? 0,

                InviteStatus = x.InviteStatus,
                Reason = x.RejectReason,

                Acknowledged = x.Acknowledged,
                AcknowledgedAtUtcMs = x.AcknowledgedAtUtcMs,
                RespondedAtUtcMs = x.RespondedAtUtcMs,

                LastSyncError = x.LastError,

                CreatedAtUtcMs = x.CreatedAtUtcMs,
                UpdatedAtUtcMs = x.UpdatedAtUtcMs
            }).ToList()
        };

        return this.Ok(dto);
    }

    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerInviteResponseDto>>> GetPendingInvites(CancellationToken cancellationToken)
    {
        SchedulerParticipantModel? local = await this._context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        // With no local participant the endpoint returns 200 with an empty list, not 404.
        if (local == null) return this.Ok(Array.Empty<SchedulerInviteResponseDto>());

        // A row qualifies if its status is Declined, Failed or Pending, or if it is acknowledged
        // whatever its status. The inner joins drop rows whose event is not remote-origin or whose
        // host participant row is absent.
        var rows =
            await this._context.SchedulerEventParticipant
                .Where(s =>
                    s.SchedulerParticipantModelId == local.Id &&
                    (
                        s.InviteStatus == SchedulerInviteStatus.Declined ||
                        s.InviteStatus == SchedulerInviteStatus.Failed ||
                        s.InviteStatus == SchedulerInviteStatus.Pending ||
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

        // The query is materialized first, so this projection and sort run in memory. AtUtcMs
        // takes the response time, then the acknowledgement time, then the event's creation time,
        // so the most recent activity sorts first.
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
