/*
 * Exposes an HTTP surface through which scheduler participants exchange federation messages: a
 * description of the local participant, then invites, responses, mesh updates, schedules,
 * acknowledgements, invite requests and cancellations. Each POST action hands its bound body and
 * the request's cancellation token to the ingest service and wraps the returned acknowledgement in
 * a 200 response. The controller holds no state beyond the injected service, and every action
 * accepts callers without authentication.
 */
using Microsoft.AspNetCore.Mvc;

using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using Microsoft.AspNetCore.Authorization;
using ValbeLia.Services.Scheduler;


namespace ValbeLia.WebServer.Controllers;

public partial class SchedulerController : ControllerBase
{
}

/// <summary>
/// The [controller] and [Action] tokens give routes such as api/SchedulerFederation/Invite, and
/// ApiController answers 400 on its own when a body fails to bind or validate, so those requests
/// never reach the service.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class SchedulerFederationController : ControllerBase
{
    /// <summary>
    /// Set once by dependency injection; all message handling and lookups live in this service.
    /// </summary>
    private SchedulerFederationIngestService _ingest;

    public SchedulerFederationController(SchedulerFederationIngestService ingest)
    {
        _ingest = ingest;
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<SchedulerFederationParticipantDto>> Describe(CancellationToken cancellationToken)
    {
        SchedulerParticipantModel? local = await _ingest.GetLocalParticipant(cancellationToken);
        // A missing local participant becomes 404 rather than an empty description.
        if (local == null) return NotFound();

        // Converts the model to its wire form through the client's static Describe.
        return Ok(SchedulerFederationClient.Describe(local));
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> Invite([FromBody] SchedulerFederationInviteDto invite, CancellationToken cancellationToken)
    {
        // The acknowledgement is returned with 200 whatever it holds, so any rejection must be
        // expressed inside the DTO, not through the status code.
        SchedulerFederationAckDto ack = await _ingest.ApplyInvite(invite, cancellationToken);
        return Ok(ack);
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> Respond([FromBody] SchedulerFederationResponseDto response, CancellationToken cancellationToken)
    {
        SchedulerFederationAckDto ack = await _ingest.ApplyResponse(response, cancellationToken);
        return Ok(ack);
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> Mesh([FromBody] SchedulerFederationMeshDto mesh, CancellationToken cancellationToken)
    {
        SchedulerFederationAckDto ack = await _ingest.ApplyMesh(mesh, cancellationToken);
        return Ok(ack);
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> Schedule([FromBody] SchedulerFederationScheduleDto schedule, CancellationToken cancellationToken)
    {
        SchedulerFederationAckDto ack = await _ingest.ApplySchedule(schedule, cancellationToken);
        return Ok(ack);
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> Acknowledge([FromBody] SchedulerFederationAcknowledgeDto acknowledge, CancellationToken cancellationToken)
    {
        SchedulerFederationAckDto ack = await _ingest.ApplyAcknowledge(acknowledge, cancellationToken);
        return Ok(ack);
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> RequestInvite([FromBody] SchedulerFederationRequestInviteDto request, CancellationToken cancellationToken)
    {
        SchedulerFederationAckDto ack = await _ingest.ApplyRequestInvite(request, cancellationToken);
        return Ok(ack);
    }

    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<SchedulerFederationAckDto>> Cancel([FromBody] SchedulerFederationCancelDto cancel, CancellationToken cancellationToken)
    {
        // Passing the request token lets an aborted call stop the cancellation work midway.
        SchedulerFederationAckDto ack = await _ingest.ApplyCancel(cancel, cancellationToken);
        return Ok(ack);
    }
}
