/*
 * Exposes HTTP endpoints for scheduling events across sites, handling invites and participants,
 * and configuring per-site resources, resource partners and firewall port ranges, each guarded by
 * a read or write authorization policy. Most actions pass their input to the shared _events,
 * _sites or _firewall service and map the returned result to 200 on success or 400 otherwise, with
 * the result as the body either way. Site deletion and resource changes use a two-step flow: a
 * result that needs confirmation also returns 200, so the client can ask the user and resend with
 * the confirmed flag set. InviteParticipant is the one action that queries the database context
 * itself, choosing between handling the invite locally and forwarding it to the station that hosts
 * a remote event.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
    // -------------------------------------------------------------------
    // Sites
    // -------------------------------------------------------------------
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<ActionResult<SchedulerSetSiteResourcesResultDto>> DeleteGroup(long id, [FromQuery] bool confirmed, CancellationToken cancellationToken)
    {
        // With confirmed false the service can answer with NeedsConfirmation instead of deleting,
        // and the caller then repeats the request with confirmed=true.
        var res = await _sites.DeleteGroup(id, confirmed, cancellationToken);
        // A pending confirmation counts as 200, not as an error, so clients must read the flags
        // rather than the status code; only a result with neither flag set becomes 400.
        return res.Success || res.NeedsConfirmation ? Ok(res) : BadRequest(res);
    }

    // -------------------------------------------------------------------
    // Schedule
    // -------------------------------------------------------------------
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<SchedulerScheduleDto>> GetSchedule([FromQuery] long? fromUtcMs, [FromQuery] long? toUtcMs, CancellationToken cancellationToken)
    {
        // Either bound may be null; both are passed on unchanged, so the service decides what an
        // open bound means.
        return await _events.GetSchedule(fromUtcMs, toUtcMs, cancellationToken);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<SchedulerEventDetailDto>> GetEvent(long id, CancellationToken cancellationToken)
    {
        // The service's DTO is returned directly and converted implicitly to the ActionResult.
        return await _events.GetEvent(id, cancellationToken);
    }

    // -------------------------------------------------------------------
    // Actions
    // -------------------------------------------------------------------
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerEventResult>> CreateEvent([FromBody] SchedulerCreateEventDto dto, CancellationToken cancellationToken)
    {
        var res = await _events.CreateEvent(dto, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> AcceptInvite(long id, [FromBody] SchedulerAcceptInviteDto dto, CancellationToken cancellationToken)
    {
        // The body's site ids, feeds and receives reach the service as separate arguments,
        // together with the event id from the route.
        var res = await _events.AcceptInvite(id, dto.SiteIds, dto.Feeds, dto.Receives, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> AcknowledgeInvite(long id, CancellationToken cancellationToken)
    {
        var res = await _events.AcknowledgeInvite(id, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> RejectInvite(long id, [FromBody] SchedulerRejectInviteDto dto, CancellationToken cancellationToken)
    {
        var res = await _events.RejectInvite(id, dto.Reason, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> InviteParticipant(long id, [FromBody] SchedulerInviteInputDto dto, CancellationToken cancellationToken)
    {
        // The event is loaded first because its origin decides where the invite goes; an unknown
        // id gives a bare 404, unlike the service-backed actions, which answer with a result body.
        SchedulerEventModel? schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == id, cancellationToken);
        if (schedulerEvent == null)
        {
            return NotFound();
        }

        if (!schedulerEvent.IsRemoteOrigin)
        {
            // Locally hosted events are handled entirely by the event service.
            var local = await _events.InviteParticipant(id, dto, cancellationToken);
            return local.Success ? Ok(local) : BadRequest(local);
        }

        // We act on a remote event through federation. Forward the request to the hosting station.
        SchedulerParticipantModel? localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        // This station's membership row is looked up only if a local participant exists; otherwise
        // it stays null and the check below rejects the request.
        SchedulerEventParticipantModel? ours = localParticipant == null ? null :
            await _context.SchedulerEventParticipant.FirstOrDefaultAsync(s => s.SchedulerEventModelId == id && s.SchedulerParticipantModelId == localParticipant.Id, cancellationToken);
        // The host is the participant that the event records as its origin.
        SchedulerParticipantModel? host = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);

        // Several cases share one message: no local participant, no membership row or
        // CanInviteOthers not true (null counts as false through != true), or a host that is
        // missing or has a blank BaseUrl.
        if (localParticipant == null || ours?.CanInviteOthers != true || string.IsNullOrWhiteSpace(host?.BaseUrl))
        {
            return BadRequest(SchedulerEventResult.Fail("the host does not allow this participant to invite others"));
        }

        // The null-forgiving operators are backed by the check above, since IsNullOrWhiteSpace
        // returns true for a null host or URL. The host receives the event's EventGuid rather than
        // the local numeric id, this station's name, abbreviation and base URL (empty if unset),
        // and the target's base URL from the body.
        var federationResult = await _federation.SendRequestInvite(host!.BaseUrl!, new SchedulerFederationRequestInviteDto
        {
            EventGuid = schedulerEvent.EventGuid,
            RequestingParticipant = new SchedulerFederationParticipantDto
            {
                Name = localParticipant.Name,
                Abbreviation = localParticipant.Abbreviation,
                BaseUrl = localParticipant.BaseUrl ?? String.Empty
            },
            TargetBaseUrl = dto.BaseUrl
        }, cancellationToken);

        // On success the local event id is returned and nothing is written locally. On failure an
        // unreachable host gets a prefix: a message "timeout" becomes "the host could not be
        // reached: timeout", while other failures pass the host's message unchanged.
        return federationResult.Success
            ? Ok(SchedulerEventResult.Ok(id))
            : BadRequest(SchedulerEventResult.Fail(federationResult.Unreachable ? "the host could not be reached: " + federationResult.Message : federationResult.Message));
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> ResendInvite(long id, [FromQuery] long participantId, CancellationToken cancellationToken)
    {
        // The event comes from the route and the participant to re-invite from the query string.
        var res = await _events.ResendInvite(id, participantId, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerInviteResponseDto>>> GetInviteResponses(CancellationToken cancellationToken)
    {
        // Always answers 200; an empty list means no invite responses.
        return Ok(await _events.GetLocalInviteResponses(cancellationToken));
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> RemoveParticipant(long id, [FromQuery] long participantId, [FromQuery] String reason, CancellationToken cancellationToken)
    {
        // Participant id and reason both come from the query string, not the body.
        var res = await _events.RemoveParticipant(id, participantId, reason, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> LeaveEvent(long id, CancellationToken cancellationToken)
    {
        var res = await _events.LeaveEvent(id, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> StayInEvent(long id, CancellationToken cancellationToken)
    {
        var res = await _events.StayInEvent(id, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> Reschedule(long id, [FromBody] SchedulerRescheduleDto dto, CancellationToken cancellationToken)
    {
        // Only the new start and end times are forwarded; the service decides whether they are
        // valid.
        var res = await _events.Reschedule(id, dto.StartUtcMs, dto.EndUtcMs, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerEventResult>> CancelEvent(long id, [FromBody] SchedulerCancelEventDto dto, CancellationToken cancellationToken)
    {
        // The cancellation reason from the body is passed on to the service.
        var res = await _events.CancelEvent(id, dto.Reason, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }

    // -------------------------------------------------------------------
    // Site resources and firewall
    // -------------------------------------------------------------------
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<SchedulerSiteResourcesDto>> GetSiteResources(long id, CancellationToken cancellationToken)
    {
        var res = await _sites.GetResources(id, cancellationToken);
        // A null result means no such site and becomes 404.
        return res == null ? NotFound() : Ok(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerSetSiteResourcesResultDto>> SetSiteResources(long id, [FromBody] SchedulerSetSiteResourcesDto dto, CancellationToken cancellationToken)
    {
        // Same two-step confirmation as DeleteGroup, except that the confirmed flag travels in the
        // body together with the resource list.
        var res = await _sites.SetResources(id, dto.Resources, dto.Confirmed, cancellationToken);
        return res.Success || res.NeedsConfirmation ? Ok(res) : BadRequest(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPut("{id:long}")]
    public async Task<IActionResult> SetResourcePartner(long id, [FromBody] SchedulerResourcePartnerSetDto dto, CancellationToken cancellationToken)
    {
        // A null return means success; any other string is the error text and becomes the 400
        // body.
        String? error = await _sites.SetPartner(id, dto.PartnerResourceId, cancellationToken);
        return error == null ? Ok() : BadRequest(error);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<SchedulerFirewallDto>> GetSiteFirewall(long id, CancellationToken cancellationToken)
    {
        var res = await _firewall.ForSite(id, cancellationToken);
        // A null firewall description means the site was not found and becomes 404.
        return res == null ? NotFound() : Ok(res);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerPortRangeDto>> SetSitePortRange(long id, [FromBody] SchedulerPortRangeDto dto, CancellationToken cancellationToken)
    {
        // Start and end of the range are forwarded as given; any checks on them happen in the
        // firewall service, whose result decides between 200 and 400.
        var res = await _firewall.SetSitePortRange(id, dto.RangeStart, dto.RangeEnd, cancellationToken);
        return res.Success ? Ok(res) : BadRequest(res);
    }
}
