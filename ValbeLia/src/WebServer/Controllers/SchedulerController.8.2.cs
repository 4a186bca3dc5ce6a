/*
 * Serves the local participant's view of events that came from a remote origin, reading and
 * writing through the shared _context. Both actions first find the participant flagged IsLocal,
 * then join that participant's invite rows to events, and to the origin participant to get a host
 * name. GetEventDetail returns one event with its invite state and attendee list, and sets the
 * invite status to 4 once the event has ended. GetEventParticipantResponses lists the matching
 * invites without that end-time check.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {


        [HttpGet]
        public async Task<ActionResult<SchedulerEventDetailDto>> GetEventDetail(long id)
        {
            // The request-abort token is taken from the HTTP context, so the queries stop if the
            // client disconnects.
            var cancellationToken = HttpContext.RequestAborted;

            // Without a local participant no invite can belong to the caller, so the detail view
            // answers 404.
            var local = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
            if (local == null) return NotFound();

            // The joined "host" is the participant row for the event's origin, and HostName is
            // taken from that record. Only
            // invites in status 2, 3 or 4, or ones already acknowledged, make the event visible.
            var participant = await (from part in _context.SchedulerEventParticipant
                                     join ev in _context.SchedulerEvent on part.SchedulerEventModelId equals ev.Id
                                     join host in _context.SchedulerParticipant on ev.OriginSchedulerParticipantModelId equals host.Id
                                     where part.SchedulerEventModelId == id && part.SchedulerParticipantModelId == local.Id
                                      && (part.InviteStatus == 2 || part.InviteStatus == 3 || part.InviteStatus == 4 || part.Acknowledged)
                                     select new
                                     {
                                         // The invite is returned as an entity inside the
                                         // projection, so EF Core tracks it and the status change
                                         // below is saved by SaveChangesAsync.
                                         Invite = part,
                                         HostName = host.Name
                                     }).FirstOrDefaultAsync(cancellationToken);

            if (participant == null) return NotFound();

            // The invite alone is not enough: the event must also be of remote origin, or the
            // result is 404.
            var evt = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == id);
            if (evt == null || !evt.IsRemoteOrigin) return NotFound();

            var dtUtc = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // Ended events are never returned. With EndUtcMs 1000 and now 1001, the status becomes
            // 4, is saved, and the answer is 404.
            if (dtUtc > evt.EndUtcMs)
            {
                // The write happens only when the status differs, so repeated requests for an
                // ended event cause no further saves.
                if (participant.Invite.InviteStatus != 4)
                {
                    participant.Invite.InviteStatus = 4;
                    await _context.SaveChangesAsync(cancellationToken);
                }
                return NotFound();
            }


            // Attendees are every participant with any invite row for this event, whatever its
            // status, so the local participant is included.
            var participants = await _context.SchedulerParticipant
                .Where(p => p.SchedulerEventParticipantModels.Any(sep => sep.SchedulerEventModelId == id))
                .Select(p => new SchedulerParticipantDto
                {
                    Id = p.Id,
                    Name = p.Name
                })
                .ToListAsync(cancellationToken);

            // Event fields and the caller's own invite fields are combined into one object, with
            // the host id taken from the event's origin.
            var dto = new SchedulerEventDetailDto
            {
                Id = evt.Id,
                Name = evt.Name,
                Description = evt.Description,
                StartUtcMs = evt.StartUtcMs,
                EndUtcMs = evt.EndUtcMs,
                HostName = participant.HostName,
                HostSchedulerParticipantId = evt.OriginSchedulerParticipantModelId,

                InviteStatus = participant.Invite.InviteStatus,
                Acknowledged = participant.Invite.Acknowledged,
                RespondedAtUtcMs = participant.Invite.RespondedAtUtcMs,
                AcknowledgedAtUtcMs = participant.Invite.AcknowledgedAtUtcMs,
                RejectReason = participant.Invite.RejectReason,
                Price = evt.Price,
                SupportsTextChat = evt.SupportsTextChat,
                SupportsRsvp = evt.SupportsRsvp,
                SupportsVoice = evt.SupportsVoice,
                SupportsVideo = evt.SupportsVideo,
                SupportsCallRecording = evt.SupportsCallRecording,
                EnforceDmOnly = evt.EnforceDmOnly,
                AttendanceMode = evt.AttendanceMode,
                NodeId = evt.NodeId,
                EventGuid = evt.EventGuid,
                Participants = participants.ToList()
            };

            return Ok(dto);
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<SchedulerInviteResponseDto>>> GetEventParticipantResponses(CancellationToken cancellationToken)
        {
            // Me'in katilimci kimligini bul
            var local = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
            // Unlike the detail action, a missing local participant gives 200 with an empty list
            // rather than 404.
            if (local == null)
                return Ok(Array.Empty<SchedulerInviteResponseDto>());

            // Because these are inner joins, an invite whose event or host participant row is
            // missing is left out.
            var raws = await (from p in _context.SchedulerEventParticipant
                              join e in _context.SchedulerEvent on p.SchedulerEventModelId equals e.Id
                              where p.SchedulerParticipantModelId == local.Id &&
                              (p.InviteStatus == 2 || p.InviteStatus == 3 || p.InviteStatus == 4 || p.Acknowledged)
                              where e.IsRemoteOrigin
                              join host in _context.SchedulerParticipant on e.OriginSchedulerParticipantModelId equals host.Id
                              select new
                              {
                                  s = p,
                                  e = e,
                                  HostName = host.Name
                              }).ToListAsync(cancellationToken);

            // The mapping runs in memory after ToListAsync, and it reads Id.Value from the event's
            // nullable Id.
            var dtoList = raws.Select(x => new SchedulerInviteResponseDto
            {
                EventId = x.e.Id.Value,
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
            ;
            return Ok(dtoList);
        }
    }
}
