/*
 * ASP.NET Core actions for one Ather instance's SIP calls, plus two private helpers. The channel
 * actions look up the instance's client, map each association DTO to its proto form, forward the
 * list in one call and return the response as DTOs. ForceHeartbeatRecheck runs a recheck through
 * the gRPC worker. The helpers check whether an instance row exists in the database and post
 * create, update or delete notices to the worker channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Data;
using ValbeLia.Services;
using System.Threading.Channels;
using ValbeLia.ChannelModels;
using ValbeLia.Models.Enums;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/sip-calls/{sessionId:int}/channels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddChannelsToSipCall(long id, int sessionId, [FromBody] List<SipCallChannelAssociationDto> associations)
        {
            // A null client means the manager has no connection for this id, so the action answers
            // 404 without calling anything.
            var client = _atherInstanceManager.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            try
            {
                // The whole list goes out in one call, so an empty body sends an empty list rather
                // than being rejected here; the route's sessionId is used only in the log message
                // below.
                var response = await client.AddChannelsToSipCall(
                    associations.Select(a => a.ToProto()).ToList(), 0);
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                // Any exception, including gRPC transport errors, is logged with the instance and
                // session ids and becomes a plain 500 without exception details.
                _logger.LogError(ex, "Error adding channels to SIP call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error adding channels to SIP call");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}/sip-calls/{sessionId:int}/channels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveChannelsFromSipCall(long id, int sessionId, [FromBody] List<SipCallChannelAssociationDto> associations)
        {
            // The same not-found rule as the add action applies, so an unknown id never reaches
            // the client.
            var client = _atherInstanceManager.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            try
            {
                // The body is read from a DELETE request, so callers must send the association
                // list in the request body.
                var response = await client.RemoveChannelsFromSipCall(
                    associations.Select(a => a.ToProto()).ToList(), 0);
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing channels from SIP call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error removing channels from SIP call");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}/sip-calls/{sessionId:int}/channels/levels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AdjustLevelOfChannelsToSipCall(long id, int sessionId, [FromBody] List<SipCallChannelAssociationDto> associations)
        {
            // An unknown instance id returns 404 before any level change is attempted.
            var client = _atherInstanceManager.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            try
            {
                // Uses the same association DTO as add and remove; the client call is what
                // distinguishes a level change.
                var response = await client.AdjustLevelOfChannelsToSipCall(
                    associations.Select(a => a.ToProto()).ToList(), 0);
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adjusting channel levels for SIP call for instance {Id}, session {SessionId}", id, sessionId);
                return StatusCode(500, "Error adjusting channel levels for SIP call");
            }
        }

        /// <summary>
        /// Forces a heartbeat recheck on all ather instances
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<IActionResult> ForceHeartbeatRecheck()
        {
            // The action has no route template of its own, so it answers POST on the controller's
            // base route and takes no instance id.
            try
            {
                await _grpcWorker.ForceHeartbeatRecheck();
                _logger.LogInformation("Force heartbeat recheck completed successfully");
                return Ok(new { message = "Heartbeat recheck completed successfully" });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during force heartbeat recheck");
                // Unlike the SIP call actions, the error body includes the exception message.
                return StatusCode(500, new { error = "Error during heartbeat recheck", message = ex.Message });
            }
        }

        /// <summary>
        /// Placeholder that exposes the audio db channel levels DTO to clients; always answers with status 401.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/audio-db-channel-levels")]
        public async Task<ActionResult<List<StreamAudioDbLevelsResponseDto>>> GetAudioDbChannelLevels(long id)
        {
            return StatusCode(401, "This is just a mock imeplenentaiton to provide the client with the Dto information");
        }

        private bool AtherInstancesItemExists(long id)
        {
            // Entity Framework turns Any into an existence query, so no instance row is loaded.
            return _context.AtherInstance.Any(e => e.Id == id);
        }

        private async Task NotifyWorkers(CrudOperation changeType, AtherInstanceModel atherInstanceItem)
        {
            // Awaits until the channel writer accepts the item; the worker reading the channel
            // receives the operation type together with the model.
            await _instanceControllerToGrpcWorker.WriteAsync(new AtherInstanceControllerToGrpcWorker
            {
                CrudOperation = changeType,
                AtherInstance = atherInstanceItem
            });
        }
    }
}
