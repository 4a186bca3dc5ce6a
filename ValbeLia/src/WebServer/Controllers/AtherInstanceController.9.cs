/*
 * Exposes HTTP endpoints that forward SIP account, call and call-channel operations to an
 * instance's gRPC client. It also exposes a heartbeat recheck trigger and two helpers for the rest
 * of the controller. Each instance handler first resolves a client through
 * atherInstanceManager.GetClient and returns 404 when none exists. It then awaits one client call,
 * maps the result with ToDto, and turns any exception into a logged 500. Account add and remove
 * look up the client by the route id directly; call and channel handlers first pass the id through
 * _activeCoreResolver.CurrentActiveAsync, so they reach whichever instance that resolver reports
 * as active. NotifyWorkers hands create, update and delete changes to a channel as
 * AtherInstanceControllerToGrpcWorker messages.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.ChannelModels;
using ValbeLia.Common.Configuration;
using ValbeLia.Common.Helpers;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Channels;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        #region Sip Account Operations

        /// <summary>
        /// Adds SIP accounts on the instance named by the route id itself, without consulting the
        /// active-core resolver used by the call endpoints below.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-accounts")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddSipAccounts(long id, [FromBody] List<SipAccountDto> accounts)
        {
            // A null client means the manager holds no client for this id, which is reported as
            // 404 before any gRPC work starts.
            var client = atherInstanceManager.GetClient(id);
            if (client == null)
                return NotFound();

            try
            {
                // Each DTO is converted with ToProto and collected in request order, so an empty
                // body becomes an empty proto list that is still sent.
                var result = await client.AddSipAccounts(
                    accounts.Select(a => a.ToProto()).ToList());
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                // The exception is kept only in the log; the caller receives a fixed message with
                // no exception details.
                logger.LogError(ex, "Error adding SIP accounts for instance {Id}", id);
                return StatusCode(500, "Error adding SIP accounts");
            }
        }

        /// <summary>
        /// Removes accounts by session id, again addressed by the route id directly rather than
        /// through the resolver.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}/sip-accounts")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveSipAccounts(long id, [FromBody] List<uint> sessionIds)
        {
            var client = atherInstanceManager.GetClient(id);
            if (client == null)
                return NotFound();

            try
            {
                // The session ids from the body are passed through unchanged; no check for
                // duplicates or emptiness happens here.
                var result = await client.RemoveSipAccounts(sessionIds);
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error removing SIP accounts for instance {Id}", id);
                return StatusCode(500, "Error removing SIP accounts");
            }
        }

        /// <summary>
        /// The route id is first mapped to the currently active core, so the call may be placed on
        /// a different instance than the one in the URL.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-accounts/{sessionId:int}/make-call")]
        public async Task<ActionResult<AudioActionStatusDto>> MakeCall(long id, int sessionId, [FromBody] string destinationUri)
        {
            // RequestAborted is passed so the resolver lookup can be cancelled if the HTTP client
            // disconnects; a cancellation exception here escapes the try block below.
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                // The route constraint admits negative ints, and the unchecked cast wraps them,
                // for example -1 becomes 4294967295 before reaching the client.
                var result = await client.MakeCall((uint)sessionId, destinationUri);
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                // The log records the route id, not the resolved active id, so it may not name the
                // instance that actually failed.
                logger.LogError(ex, "Error making call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error making call");
            }
        }

        /// <summary>
        /// Ends the call on the given session using the same resolve, cast and error pattern as
        /// MakeCall.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-accounts/{sessionId:int}/end-call")]
        public async Task<ActionResult<AudioActionStatusDto>> EndCall(long id, int sessionId)
        {
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                // There is no request body; the session id alone selects the call to end.
                var result = await client.EndCall((uint)sessionId);
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error ending call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error ending call");
            }
        }

        /// <summary>
        /// The DTMF key arrives as a raw JSON string body and is forwarded unvalidated.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-accounts/{sessionId:int}/send-dtmf")]
        public async Task<ActionResult<AudioActionStatusDto>> SendDTMF(long id, int sessionId, [FromBody] string dtmfKey)
        {
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                var result = await client.SendDTMF((uint)sessionId, dtmfKey);
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error sending DTMF for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error sending DTMF");
            }
        }

        /// <summary>
        /// The call id from the body selects which incoming call on the session is answered.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-accounts/{sessionId:int}/answer-call")]
        public async Task<ActionResult<AudioActionStatusDto>> AnswerCall(long id, int sessionId, [FromBody] string callId)
        {
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                var result = await client.AnswerCall((uint)sessionId, callId);
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error answering call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error answering call");
            }
        }

        #endregion

        #region SIP Call Channel Management

        /// <summary>
        /// The route sessionId is not sent to the client; it appears only in the log message, so
        /// each association in the body must carry its own targets.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-calls/{sessionId:int}/channels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddChannelsToSipCall(long id, int sessionId, [FromBody] List<SipCallChannelAssociationDto> associations)
        {
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                // Associations are converted one-to-one with ToProto and sent as a single batch.
                var result = await client.AddChannelsToSipCall(
                    associations.Select(a => a.ToProto()).ToList());
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error adding channels to SIP call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error adding channels to SIP call");
            }
        }

        /// <summary>
        /// Uses the same association shape as the add endpoint, sent as a DELETE body, to detach
        /// channels from the call.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}/sip-calls/{sessionId:int}/channels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveChannelsFromSipCall(long id, int sessionId, [FromBody] List<SipCallChannelAssociationDto> associations)
        {
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                var result = await client.RemoveChannelsFromSipCall(
                    associations.Select(a => a.ToProto()).ToList());
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error removing channels from SIP call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error removing channels from SIP call");
            }
        }

        /// <summary>
        /// Level changes reuse the association DTO, so the level values are taken from each
        /// association entry rather than from the route.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}/sip-calls/{sessionId:int}/channels/levels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AdjustLevelOfChannelsToSipCall(long id, int sessionId, [FromBody] List<SipCallChannelAssociationDto> associations)
        {
            var client = atherInstanceManager.GetClient(await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client == null)
                return NotFound();

            try
            {
                var result = await client.AdjustLevelOfChannelsToSipCall(
                    associations.Select(a => a.ToProto()).ToList());
                return Ok(result.ToDto());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error adjusting channel levels for SIP call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error adjusting channel levels for SIP call");
            }
        }

        /// <summary>
        /// This action takes no id and acts through grpcWorker rather than a per-instance client;
        /// [HttpPost] without a template binds to the controller's route prefix.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<IActionResult> ForceHeartbeatRecheck()
        {
            try
            {
                await grpcWorker.ForceHeartbeatRecheck();
                logger.LogInformation("Force heartbeat recheck completed successfully");
                return Ok(new { message = "Heartbeat recheck completed successfully" });
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during force heartbeat recheck");
                // Unlike the instance handlers, this error response includes ex.Message in the
                // body.
                return StatusCode(500, new { error = "Error during heartbeat recheck", details = ex.Message });
            }
        }

        #endregion

        #region Audio DB Level Operations

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/audio-db-channel-levels")]
        public async Task<ActionResult<List<StreamAudioDbLevelsResponseDto>>> GetAudioDbChannelLevels(long id)
        {
            return StatusCode(401, "This is just a mock imeplenentaiton to provide the client with the Dto information");
        }

        #endregion

        /// <summary>
        /// Runs a synchronous EF Core existence query that is true when any row has the given Id.
        /// </summary>
        private bool AtherInstancesItemExists(long id) =>
            dbcontext.AtherInstance.Any(e => e.Id == id);

        /// <summary>
        /// Wraps the operation and the model in one message and awaits WriteAsync, which may wait
        /// if the channel is bounded and full, so callers should await it before returning.
        /// </summary>
        private async Task NotifyWorkers(CrudOperation changeType, AtherInstanceModel atherInstanceItem)
        {
            await channelWriter.WriteAsync(new AtherInstanceControllerToGrpcWorker
            {
                CrudOperation = changeType,
                AtherInstance = atherInstanceItem
            });
        }
    }
}
