/*
 * Exposes HTTP endpoints that read and change the streams, panels, party lines, live views and
 * automation rules of one Ather instance chosen by the route id. Most endpoints look up a client
 * with _atherInstanceManager.GetClient(id) and return 404 when there is none. They then await one
 * client call, mapping request DTOs to protobuf with ToProto and results back with ToDto, and log
 * any exception before answering 500. The party-line members snapshot is different: it first
 * resolves the id through _activeCores and passes the request's abort token along. The Start/Stop
 * live pairs hand _grpcWorker delegates to _liveStreamViewers, keyed by the id and a stream value,
 * instead of calling a client.
 */
using Google.Protobuf;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Services;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/stream-routing/outgoing-streams")]
        public async Task<ActionResult<List<StreamRoutingOutgoingStreamDto>>> GetStreamRoutingOutgoingStreams(long id)
        {
            // GetClient sits outside the try block, so an exception thrown by the lookup itself is
            // not turned into the logged 500 below. A null result returns 404 before any remote
            // call is made.
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                var outgoingStreams = await client.GetStreamRoutingOutgoingStreams();
                // Each outgoing stream is mapped with its own ToDto call. The other read endpoints
                // call ToDto once on the whole collection. An empty result still yields 200 with
                // an empty list.
                return Ok(outgoingStreams.Select(s => s.ToDto()).ToList());
            }
            catch (Exception ex)
            {
                // The exception goes only to the log, with the id as a structured property. The
                // response body is a fixed text that carries no exception details.
                _logger.LogError(ex, "Error getting stream routing outgoing streams for instance {Id}", id);
                return StatusCode(500, "Error retrieving stream routing outgoing streams");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/outbound-streams")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddOutboundStreams(long id, [FromBody] List<OutboundStreamDto> streams)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // The request list is converted to protobuf in one ToProto call and sent in a
                // single client call. The per-item statuses come back as one list of
                // AudioActionStatusDto.
                var statuses = await client.AddOutboundAudioStreams(streams.ToProto());
                return Ok(statuses.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding outbound streams for instance {Id}", id);
                return StatusCode(500, "Error adding outbound streams");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}/outbound-streams")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveOutboundStreams(long id, [FromBody] List<uint> sessionIds)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // The session ids from the DELETE body are passed to the client as they arrive,
                // with no conversion or range check, since they are already uint.
                var statuses = await client.RemoveOutboundAudioStreams(sessionIds);
                return Ok(statuses.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing outbound streams for instance {Id}", id);
                return StatusCode(500, "Error removing outbound streams");
            }
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/panels")]
        public async Task<ActionResult<List<PanelDto>>> GetPanels(long id)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // The panel configurations are mapped in one ToDto call on the whole collection.
                var panels = await client.GetPanelConfigurations();
                return Ok(panels.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting panels for instance {Id}", id);
                return StatusCode(500, "Error retrieving panels");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/panels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddPanels(long id, [FromBody] List<PanelDto> panels)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // Although the route is a POST named AddPanels, the converted list is handed to
                // SetPanelConfigurations.
                var statuses = await client.SetPanelConfigurations(panels.ToProto());
                return Ok(statuses.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding panels for instance {Id}", id);
                return StatusCode(500, "Error adding panels");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}/panels")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemovePanels(long id, [FromBody] List<int> panelIds)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // Panel ids arrive as int, whereas the session and party-line ids taken by the
                // other DELETE endpoints are uint.
                var statuses = await client.RemovePanelConfigurations(panelIds);
                return Ok(statuses.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing panels for instance {Id}", id);
                return StatusCode(500, "Error removing panels");
            }
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/party-lines")]
        public async Task<ActionResult<List<PartyLineDto>>> GetPartyLines(long id)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // The party lines are returned in one ToDto call; GetPartyLineMembers below reads
                // the members of a single line.
                var partyLines = await client.GetPartyLines();
                return Ok(partyLines.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting party lines for instance {Id}", id);
                return StatusCode(500, "Error retrieving party lines");
            }
        }

        /// <summary>
        /// A one-time snapshot of the members of a single party line and - when
        /// <paramref name="includeMesh"/> is set - the party line's mesh.
        /// </summary>
        /// <remarks>
        /// Returns <c>400</c> when <paramref name="partyLineId"/> is missing (i.e. 0) or out of range.
        /// </remarks>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/party-lines/{partyLineId:long}/members")]
        public async Task<ActionResult<PartyLineMembersDto>> GetPartyLineMembers(
            long id, long partyLineId, [FromQuery] bool includeMesh = false)
        {
            // Ids are carried as uint32; validating here gives a clean 400.
            if (partyLineId <= 0 || partyLineId > uint.MaxValue)
                return BadRequest("Choose a party line.");

            // Unlike the other endpoints, the client is looked up by the result of
            // _activeCores.CurrentActiveAsync for id, not by id itself. The request's abort token is passed
            // so that lookup can stop when the caller disconnects.
            var client = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
            // A 404 here means no client exists for the id that CurrentActiveAsync returned, which
            // need not be the route id itself.
            if (client == null) return NotFound();

            try
            {
                var response = await client.PartyLines.GetPartyLineMembersWithMesh(
                    (uint)partyLineId, includeMesh, HttpContext.RequestAborted);
                // The requested party-line id is passed to the mapper alongside the response, so
                // the DTO carries the id that was asked for.
                return Ok(PartyLineMembersMapping.ToDto((uint)partyLineId, response));
            }
            catch (Exception ex)
            {
                // Both the party-line id and the instance id are logged, so a failure can be tied
                // to one line on one instance.
                _logger.LogError(ex, "Error getting the members of party line {PartyLineId} on instance {Id}", partyLineId, id);
                return StatusCode(500, "Error retrieving party line members");
            }
        }

        // The start/stop endpoints below toggle one live view each.
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StartPartyLineMembersLive(long id)
        {
            // The client is only checked for existence here. Streaming itself goes through
            // _grpcWorker by id, not through this client object.
            if (_atherInstanceManager.GetClient(id) == null) return NotFound();
            // StartAsync receives both how to start the live view and how to stop it. The start
            // delegate wraps a synchronous _grpcWorker call in a completed task so both delegates share
            // one asynchronous shape.
            await _liveStreamViewers.StartAsync(HttpContext, id, PartyLineMembersStream,
                () => { _grpcWorker.StartPartyLineMembersLive(id); return Task.CompletedTask; },
                () => _grpcWorker.StopPartyLineMembersLiveAsync(id), false);
            // The 204 is sent only after StartAsync has finished, so a failure inside it surfaces
            // as an exception rather than NoContent.
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StopPartyLineMembersLive(long id)
        {
            // Stop does not check for a client first, so it still reaches StopAsync when _atherInstanceManager has
            // no client for id.
            await _liveStreamViewers.StopAsync(HttpContext, id, PartyLineMembersStream);
            // The answer is 204 whatever StopAsync did, with no 404 path in this endpoint.
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StartNetworkInterfacesLive(long id)
        {
            if (_atherInstanceManager.GetClient(id) == null) return NotFound();
            // This is the same start pattern as the party-line members view, with
            // NetworkInterfacesStream as the key. StopNetworkInterfacesLive must pass that same
            // key to StopAsync to reach this view.
            await _liveStreamViewers.StartAsync(HttpContext, id, NetworkInterfacesStream,
                () => { _grpcWorker.StartNetworkInterfacesLive(id); return Task.CompletedTask; },
                () => _grpcWorker.StopNetworkInterfacesLiveAsync(id), false);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StopNetworkInterfacesLive(long id)
        {
            // The stop delegate given at start, StopNetworkInterfacesLiveAsync, is what
            // _grpcWorker can run from here. Whether it runs is decided inside StopAsync.
            await _liveStreamViewers.StopAsync(HttpContext, id, NetworkInterfacesStream);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StartSipStatusLive(long id)
        {
            if (_atherInstanceManager.GetClient(id) == null) return NotFound();
            // SipStatusStream keys this view. The start delegate calls the synchronous
            // StartSipStatusLive, and the stop delegate returns the worker's own task.
            await _liveStreamViewers.StartAsync(HttpContext, id, SipStatusStream,
                () => { _grpcWorker.StartSipStatusLive(id); return Task.CompletedTask; },
                () => _grpcWorker.StopSipStatusLiveAsync(id), false);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StopSipStatusLive(long id)
        {
            // Like the other stop endpoints, this one reaches StopAsync even when GetClient would
            // return null for the id.
            await _liveStreamViewers.StopAsync(HttpContext, id, SipStatusStream);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StartIncomingCallsLive(long id)
        {
            if (_atherInstanceManager.GetClient(id) == null) return NotFound();
            // IncomingCallsStream is the key shared with StopIncomingCallsLive. Using a different
            // key in either method would leave the two unpaired.
            await _liveStreamViewers.StartAsync(HttpContext, id, IncomingCallsStream,
                () => { _grpcWorker.StartIncomingCallsLive(id); return Task.CompletedTask; },
                () => _grpcWorker.StopIncomingCallsLiveAsync(id), false);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StopIncomingCallsLive(long id)
        {
            // This stops the incoming-calls view registered under IncomingCallsStream for this id.
            await _liveStreamViewers.StopAsync(HttpContext, id, IncomingCallsStream);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StartDtmfLive(long id)
        {
            if (_atherInstanceManager.GetClient(id) == null) return NotFound();
            // DtmfStream keys this view. As in the other Start endpoints, false is passed as the
            // last argument to StartAsync.
            await _liveStreamViewers.StartAsync(HttpContext, id, DtmfStream,
                () => { _grpcWorker.StartDtmfLive(id); return Task.CompletedTask; },
                () => _grpcWorker.StopDtmfLiveAsync(id), false);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> StopDtmfLive(long id)
        {
            // This stops the DTMF view registered under DtmfStream, again without a client check.
            await _liveStreamViewers.StopAsync(HttpContext, id, DtmfStream);
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/party-lines")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddPartyLines(long id, [FromBody] List<PartyLineDto> partyLines)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // The whole list is sent in one call. The result is a status list, not the created
                // party lines.
                var statuses = await client.AddPartyLines(partyLines.ToProto());
                return Ok(statuses.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding party lines for instance {Id}", id);
                return StatusCode(500, "Error adding party lines");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}/party-lines")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemovePartyLines(long id, [FromBody] List<uint> partyLineIds)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                // The party-line ids are uint here, matching the uint32 that GetPartyLineMembers
                // casts to. These ids are not range-checked before the call.
                var statuses = await client.RemovePartyLines(partyLineIds);
                return Ok(statuses.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing party lines for instance {Id}", id);
                return StatusCode(500, "Error removing party lines");
            }
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/automation-rules")]
        public async Task<ActionResult<List<AutomationRuleWireDto>>> GetAutomationRulesFromWorker(long id)
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound();

            try
            {
                var rules = await client.GetAutomationRulesFromWorker();
                // JsonFormatter.Default turns each protobuf rule into a JSON string with default
                // formatting settings. Each string is wrapped in RuleJson, so the caller receives
                // a list of objects that each hold a JSON text, not nested rule objects. An empty
                // rule set gives 200 with an empty list.
                var json = rules.Select(r => new AutomationRuleWireDto { RuleJson = JsonFormatter.Default.Format(r) }).ToList();
                return Ok(json);
            }
            catch (Exception ex)
            {
                // The log and response messages follow the same pattern as the other endpoints,
                // with the instance id as the only structured value.
                _logger.LogError(ex, "Error getting automation rules for instance {Id}", id);
                return StatusCode(500, "Error retrieving automation rules");
            }
        }
    }
}
