using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpDelete("{id:long}")]
        public async Task<ActionResult<SchedulerSetSiteResourcesResultDto>> DeleteGroup(long id, [FromQuery] bool confirmed, CancellationToken cancellationToken)
        {
            // DeleteGroup answers for every outcome; the confirmed flag decides whether the delete
            // goes ahead or only asks for confirmation.
            SchedulerSetSiteResourcesResultDto result = await grn.DeleteGroup(id, confirmed, cancellationToken);
            // A delete that still needs confirmation is answered with 200, not 400, so the caller
            // must check NeedsConfirmation and repeat the call with confirmed=true. Only a result
            // that is neither successful nor awaiting confirmation becomes a 400.
            return result.Success || result.NeedsConfirmation ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<SchedulerScheduleDto>> GetSchedule([FromQuery] long? fromUtcMs, [FromQuery] long? toUtcMs, CancellationToken cancellationToken, [FromQuery] long? partitionId = null)
        {
            // The end bound goes first in this call, ahead of the start bound. A missing toUtcMs
            // becomes long.MaxValue, so the range has no upper limit. A missing fromUtcMs is
            // passed on as null.
            return Ok(await grm.GetSchedule(toUtcMs ?? long.MaxValue, fromUtcMs, partitionId, cancellationToken));
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<SchedulerEventDetailDto>> GetEvent(long id, CancellationToken cancellationToken)
        {
            var detail = await grm.GetEvent(id, cancellationToken);
            // A null detail means no event with this id, which is answered with 404 rather than an
            // empty body.
            return detail == null ? NotFound() : Ok(detail);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost]
        public async Task<ActionResult<SchedulerEventResult>> CreateEvent([FromBody] SchedulerCreateEventDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.CreateEvent(dto, cancellationToken);
            // A failed result is still sent as the body of the 400, so the caller gets the reason
            // rather than a bare status. Every write action below follows this rule.
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AcceptInvite(long id, [FromBody] SchedulerAcceptInviteDto dto, CancellationToken cancellationToken)
        {
            // The site, feed and receive lists from the body are passed on as they arrive; this
            // action does no checking of its own.
            SchedulerEventResult result = await grm.AcceptInvite(id, dto.SiteIds, dto.Feeds, dto.Receives, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AcknowledgeInvite(long id, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.AcknowledgeInvite(id, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> RejectInvite(long id, [FromBody] SchedulerRejectInviteDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.RejectInvite(id, dto.Reason, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> InviteParticipant(long id, [FromBody] SchedulerInviteInputDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.InviteParticipant(id, dto, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> RenameEvent(long id, [FromBody] SchedulerRenameEventDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.Rename(id, dto.Name, dto.Description, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AddPartyLine(long id, [FromBody] SchedulerAddPartyLineDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.CreatePartyLine(id, dto.Label, dto.Page, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetLock(long id, [FromBody] SchedulerSetLockDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.SetLock(id, dto.Locked, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SchedulerActivityDto>>> GetActivity([FromQuery] int? recent, CancellationToken cancellationToken)
        {
            // A missing recent value is passed on as null.
            return Ok(await grm.GetActivity(recent, cancellationToken));
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpPost]
        public async Task<ActionResult> MarkActivityRead([FromQuery] long? eventId, CancellationToken cancellationToken)
        {
            // One timestamp is taken before the loop, so every row marked by this request gets the
            // same ReadAtUtcMs.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Only unread rows are picked, so rows already marked keep their first read time. With
            // no eventId, unread rows of every event are marked.
            var pending = await grl.SchedulerEventChange
                .Where(c => c.ReadAtUtcMs == null && (eventId == null || c.SchedulerEventModelId == eventId))
                .ToListAsync(cancellationToken);

            // The rows are tracked by the context, so setting the property here is enough for
            // SaveChangesAsync to write it.
            foreach (var row in pending)
            {
                row.ReadAtUtcMs = now;
            }
            // All rows are saved in one call. When nothing was pending, this writes nothing and
            // the request still returns 200.
            await grl.SaveChangesAsync(cancellationToken);
            return Ok();
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> ResendInvite(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
        {
            // participantId comes from the query string, not the body. If it is left out, it binds
            // as 0.
            SchedulerEventResult result = await grm.ResendInvite(id, participantId, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SchedulerInviteResponseDto>>> GetInviteResponses(CancellationToken cancellationToken)
        {
            return Ok(await grm.GetInviteResponses(cancellationToken));
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> AdmitParticipant(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.AdmitParticipant(id, participantId, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> DeclineParticipant(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.DeclineParticipant(id, participantId, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> SetMismatchedCorePolicy(long id, [FromBody] SchedulerSetMismatchedCorePolicyDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.SetMismatchedCorePolicy(id, dto.Policy, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> RemoveParticipant(long id, [FromQuery] long participantId, [FromQuery] string? reason, CancellationToken cancellationToken)
        {
            // The reason is optional and may reach RemoveParticipant as null.
            SchedulerEventResult result = await grm.RemoveParticipant(id, participantId, reason, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> LeaveEvent(long id, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.LeaveEvent(id, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> StayInEvent(long id, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.StayInEvent(id, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> Reschedule(long id, [FromBody] SchedulerRescheduleDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.Reschedule(id, dto.StartUtcMs, dto.EndUtcMs, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SchedulerEventResult>> CancelEvent(long id, [FromBody] SchedulerCancelEventDto dto, CancellationToken cancellationToken)
        {
            SchedulerEventResult result = await grm.CancelEvent(id, dto.Reason, cancellationToken);
            return result.Success ? Ok(result) : BadRequest(result);
        }

        // --- site→resources groups ---

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<SchedulerSiteResourcesDto>> GetSiteResources(long id, CancellationToken cancellationToken)
        {
            SchedulerSiteResourcesDto? result = await grn.GetResources(id, cancellationToken);
            // A null result means no resource group was found for this id, which is answered with
            // 404.
            return result == null ? NotFound() : Ok(result);
        }
    }
}
