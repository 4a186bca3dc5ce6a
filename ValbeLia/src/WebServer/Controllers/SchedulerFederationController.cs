/*
 * Exposes the federation endpoints that other scheduler participants call over HTTP. Each POST
 * action hands its JSON body and the request's cancellation token straight to the shared ingest
 * service and returns that service's acknowledgement with status 200. The controller keeps no
 * state of its own and checks nothing beyond model binding. The one GET action returns this
 * server's own participant description, or 404 when the service has none. No call order is
 * enforced here; any sequencing between invites, responses and schedules is left to the ingest
 * service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Threading;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// With ApiController, a body that fails binding or validation gets a 400 before the action
    /// runs; the route makes each method reachable as api/SchedulerFederation/ followed by the
    /// method name.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class SchedulerFederationController : ControllerBase
    {
        /// <summary>
        /// Supplied once through the constructor by dependency injection and used by every action
        /// of this controller instance.
        /// </summary>
        SchedulerFederationIngestService ingestService;
        public SchedulerFederationController(SchedulerFederationIngestService ingest)
        {
            ingestService = ingest;
        }

        /// <summary>
        /// Anonymous access lets a remote participant read this server's description without
        /// holding credentials here.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public async Task<ActionResult<SchedulerFederationParticipantDto>> Describe(
            CancellationToken cancellationToken)
        {
            var local = await ingestService.GetLocalParticipant(cancellationToken);
            // A null result means no local participant is available, so callers get 404 rather
            // than an empty description.
            if (local == null)
            {
                return NotFound();
            }

            // The stored participant is turned into its outgoing DTO form by the static Describe
            // before it is returned.
            return Ok(SchedulerFederationClient.Describe(local));
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Invite(
            [FromBody] SchedulerFederationInviteDto invite,
            CancellationToken cancellationToken)
        {
            // The token is bound to the request's abort signal, so a caller that disconnects can
            // cancel the ingest work.
            var ack = await ingestService.ApplyInvite(invite, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Respond(
            [FromBody] SchedulerFederationResponseDto response,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplyResponse(response, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Mesh(
            [FromBody] SchedulerFederationMeshDto mesh,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplyMesh(mesh, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Schedule(
            [FromBody] SchedulerFederationScheduleDto schedule,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplySchedule(schedule, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Acknowledge(
            [FromBody] SchedulerFederationAcknowledgeDto acknowledge,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplyAcknowledge(acknowledge, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> RequestInvite(
            [FromBody] SchedulerFederationRequestInviteDto request,
            CancellationToken cancellationToken)
        {
            // As in every POST action here, the service's ack is returned unchanged with 200,
            // whatever it reports.
            var ack = await ingestService.ApplyRequestInvite(request, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> RequestChange(
            [FromBody] SchedulerFederationRequestChangeDto request,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplyRequestChange(request, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Handover(
            [FromBody] SchedulerFederationHandoverDto handover,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplyHandover(handover, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> AdministratorChanged(
            [FromBody] SchedulerFederationAdministratorChangedDto changed,
            CancellationToken cancellationToken)
        {
            var ack = await ingestService.ApplyAdministratorChanged(changed, cancellationToken);
            return Ok(ack);
        }

        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<SchedulerFederationAckDto>> Cancel(
            [FromBody] SchedulerFederationCancelDto cancel,
            CancellationToken cancellationToken)
        {
            // Exceptions from the service are not caught in any action and propagate to the
            // framework's error handling.
            var ack = await ingestService.ApplyCancel(cancel, cancellationToken);
            return Ok(ack);
        }
    }
}
