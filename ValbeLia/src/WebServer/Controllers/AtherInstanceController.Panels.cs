/*
 * Exposes HTTP endpoints for one instance, picked by the route id, that read and change its
 * panels, party lines and automation rules, and that start or stop live feeds. Most endpoints get
 * the instance's client from _atherInstanceManager.GetClient and answer 404 when none is found,
 * before any remote call is made. Request bodies are converted with ToProto or parsed from JSON
 * and sent to the client. Results are mapped back to DTOs, and any exception is logged and turned
 * into a 500 with a short fixed message. Each live-feed start endpoint gives _liveStreamViewers
 * the HttpContext, the id, a stream key, and start/stop callbacks on _grpcWorker; the matching
 * stop endpoint calls StopAsync with the same three values.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    /// <summary>
    /// Reads the instance's panel configurations through its client and maps the result to PanelDto
    /// with ToDto; it needs only the read policy.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/panels")]
    public async Task<ActionResult<List<PanelDto>>> GetPanels(long id)
    {
        // A null client means no client is known for this id, so the request ends with 404 and
        // nothing is sent anywhere.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        // The try covers the remote call and the mapping. A failure in either is logged with the
        // exception and the id, and the caller gets only a generic 500 text.
        try
        {
            var configs = await client.GetPanelConfigurations();
            return Ok(configs.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting panels for instance {Id}", id);
            return StatusCode(500, "Error retrieving panels");
        }
    }

    /// <summary>
    /// The whole body list is converted with ToProto and sent in one SetPanelConfigurations call.
    /// The statuses the client returns are mapped to AudioActionStatusDto.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/panels")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddPanels(
        long id, [FromBody] List<PanelDto> panels)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var statuses = await client.SetPanelConfigurations(panels.ToProto());
            return Ok(statuses.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding panels for instance {Id}", id);
            return StatusCode(500, "Error adding panels");
        }
    }

    /// <summary>
    /// Panel ids come from the DELETE body as int. The party-line and automation-rule removals
    /// below take uint ids.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/panels")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemovePanels(
        long id, [FromBody] List<int> panelIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // The id list goes to the client as received: no check for empty or duplicate ids is
            // made here.
            var statuses = await client.RemovePanelConfigurations(panelIds);
            return Ok(statuses.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing panels for instance {Id}", id);
            return StatusCode(500, "Error removing panels");
        }
    }

    /// <summary>
    /// Reads the instance's party lines and maps them with ToDto, handling errors in the same way
    /// as the panel endpoints.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/party-lines")]
    public async Task<ActionResult<List<PartyLineDto>>> GetPartyLines(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var lines = await client.GetPartyLines();
            return Ok(lines.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting party lines for instance {Id}", id);
            return StatusCode(500, "Error retrieving party lines");
        }
    }
    /// <summary>
    /// Signs this caller up for the party-line-members stream of the instance. The worker's start
    /// and stop actions are handed over as callbacks, and _liveStreamViewers decides when each one
    /// runs.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StartPartyLineMembersLive(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        await _liveStreamViewers.StartAsync(
            HttpContext,
            id,
            PartyLineMembersStream,
            start: () =>
            {
                // The worker's start call returns nothing to await here. It is wrapped with
                // Task.CompletedTask so it fits the Task-returning delegate, while the stop
                // callback returns the worker's own task.
                _grpcWorker.StartPartyLineMembersLive(id);
                return Task.CompletedTask;
            },
            stop: () =>
            {
                return _grpcWorker.StopPartyLineMembersLiveAsync(id);
            });
        // Answers 204 with no body once StartAsync has completed.
        return NoContent();
    }

    /// <summary>
    /// No client lookup is done, so this runs even when the id has no client. It passes the same
    /// stream key as the start endpoint so that both refer to the same feed.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StopPartyLineMembersLive(long id)
    {
        await _liveStreamViewers.StopAsync(HttpContext, id, PartyLineMembersStream);
        return NoContent();
    }

    /// <summary>
    /// Same pattern as the party-line-members start, for the network-interfaces feed under
    /// NetworkInterfacesStream.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StartNetworkInterfacesLive(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        await _liveStreamViewers.StartAsync(
            HttpContext,
            id,
            NetworkInterfacesStream,
            start: () =>
            {
                // Started without awaiting, like the other start callbacks; the stop side awaits
                // StopNetworkInterfacesLiveAsync.
                _grpcWorker.StartNetworkInterfacesLive(id);
                return Task.CompletedTask;
            },
            stop: () =>
            {
                return _grpcWorker.StopNetworkInterfacesLiveAsync(id);
            });
        return NoContent();
    }

    /// <summary>
    /// Counterpart of StartNetworkInterfacesLive, using the same stream key and no client lookup.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StopNetworkInterfacesLive(long id)
    {
        await _liveStreamViewers.StopAsync(HttpContext, id, NetworkInterfacesStream);
        return NoContent();
    }

    /// <summary>
    /// Same start pattern for the SIP status feed, keyed by SipStatusStream.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StartSipStatusLive(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        await _liveStreamViewers.StartAsync(
            HttpContext,
            id,
            SipStatusStream,
            start: () =>
            {
                _grpcWorker.StartSipStatusLive(id);
                return Task.CompletedTask;
            },
            stop: () =>
            {
                return _grpcWorker.StopSipStatusLiveAsync(id);
            });
        return NoContent();
    }

    /// <summary>
    /// Counterpart of StartSipStatusLive, using the same key and no client lookup.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StopSipStatusLive(long id)
    {
        await _liveStreamViewers.StopAsync(HttpContext, id, SipStatusStream);
        return NoContent();
    }

    /// <summary>
    /// Same start pattern for the incoming-calls feed, keyed by IncomingCallsStream.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StartIncomingCallsLive(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        await _liveStreamViewers.StartAsync(
            HttpContext,
            id,
            IncomingCallsStream,
            start: () =>
            {
                _grpcWorker.StartIncomingCallsLive(id);
                return Task.CompletedTask;
            },
            stop: () =>
            {
                return _grpcWorker.StopIncomingCallsLiveAsync(id);
            });
        return NoContent();
    }

    /// <summary>
    /// Counterpart of StartIncomingCallsLive, using the same key and no client lookup.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StopIncomingCallsLive(long id)
    {
        await _liveStreamViewers.StopAsync(HttpContext, id, IncomingCallsStream);
        return NoContent();
    }

    /// <summary>
    /// Same start pattern for the DTMF feed, keyed by DtmfStream.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StartDtmfLive(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        await _liveStreamViewers.StartAsync(
            HttpContext,
            id,
            DtmfStream,
            start: () =>
            {
                _grpcWorker.StartDtmfLive(id);
                return Task.CompletedTask;
            },
            stop: () =>
            {
                return _grpcWorker.StopDtmfLiveAsync(id);
            });
        return NoContent();
    }

    /// <summary>
    /// Counterpart of StartDtmfLive, using the same key and no client lookup.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> StopDtmfLive(long id)
    {
        await _liveStreamViewers.StopAsync(HttpContext, id, DtmfStream);
        return NoContent();
    }


    /// <summary>
    /// Converts the body's party lines with ToProto and sends them in one AddPartyLines call. The
    /// statuses that come back are mapped to AudioActionStatusDto.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/party-lines")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddPartyLines(
        long id, [FromBody] List<PartyLineDto> partyLines)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var statuses = await client.AddPartyLines(partyLines.ToProto());
            return Ok(statuses.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding party lines for instance {Id}", id);
            return StatusCode(500, "Error adding party lines");
        }
    }

    /// <summary>
    /// Party-line ids arrive as uint and are forwarded unchanged, with no check for an empty or
    /// duplicate list.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/party-lines")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemovePartyLines(
        long id, [FromBody] List<uint> partyLineIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var statuses = await client.RemovePartyLines(partyLineIds);
            return Ok(statuses.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing party lines for instance {Id}", id);
            return StatusCode(500, "Error removing party lines");
        }
    }

    /// <summary>
    /// Retrieves the current automation rules from the running AudioEngine.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/automation-rules")]
    public async Task<ActionResult<List<AutomationRuleWireDto>>> GetAutomationRulesFromWorker(long id)
    {
        // Looks up the client the same way as the other endpoints.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // Each rule message is turned into a JSON string by protobuf's default JsonFormatter,
            // which uses the JSON mapping's lowerCamelCase names and leaves out fields at default
            // values. The string is wrapped in AutomationRuleWireDto, so callers get raw rule JSON
            // rather than typed fields.
            var rules = await client.GetAutomationRulesFromWorker();
            var result = rules
                .Select(r => new AutomationRuleWireDto
                {
                    RuleJson = Google.Protobuf.JsonFormatter.Default.Format(r)
                })
                .ToList();
            return Ok(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting automation rules for instance {Id}", id);
            return StatusCode(500, "Error retrieving automation rules");
        }
    }
    
    /// <summary>
    /// Adds new automation rules to the running AudioEngine.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation-rules")]
    public async Task<ActionResult<AddAutomationRulesResponseDto>> AddAutomationRulesToWorker(
        long id, [FromBody] List<AutomationRuleWireDto> rules)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // Every RuleJson is parsed before the client is called. One entry that fails to parse
            // throws inside the try, so the request becomes a 500 and no rules are sent.
            var parsedRules = new List<AutomationRule>();
            foreach (var wire in rules)
            {
                parsedRules.Add(AutomationRuleJsonHelper.ParseRule(wire.RuleJson));
            }
            // The client returns a pair: statuses and the rule ids it assigned. Both are passed
            // straight into the response without checking that their counts match.
            var (statuses, assignedIds) = await client.AddAutomationRulesToWorker(parsedRules);
            return Ok(new AddAutomationRulesResponseDto
            {
                Statuses = statuses.ToDto(),
                AssignedRuleIds = assignedIds
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding automation rules for instance {Id}", id);
            return StatusCode(500, "Error adding automation rules");
        }
    }
    
    /// <summary>
    /// Updates existing automation rules on the running AudioEngine.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}/automation-rules")]
    public async Task<ActionResult<List<AutomationActionStatusDto>>> UpdateAutomationRulesOnWorker(
        long id, [FromBody] List<AutomationRuleWireDto> rules)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // ToList forces all parsing before the update call. As with adding, a bad entry stops
            // the whole batch before anything reaches the client.
            var parsedRules = rules.Select(w => AutomationRuleJsonHelper.ParseRule(w.RuleJson)).ToList();
            var statuses = await client.UpdateAutomationRulesOnWorker(parsedRules);
            return Ok(statuses.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating automation rules for instance {Id}", id);
            return StatusCode(500, "Error updating automation rules");
        }
    }
    
    /// <summary>
    /// Removes automation rules from the running AudioEngine by their IDs.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/automation-rules")]
    public async Task<ActionResult<List<AutomationActionStatusDto>>> RemoveAutomationRulesFromWorker(
        long id, [FromBody] List<uint> ruleIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // Rule ids are forwarded as given. The statuses are mapped with ToDto, as for the
            // other rule batches.
            var statuses = await client.RemoveAutomationRulesFromWorker(ruleIds);
            return Ok(statuses.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing automation rules for instance {Id}", id);
            return StatusCode(500, "Error removing automation rules");
        }
    }
    /// <summary>
    /// Sets the enabled state of a specific automation rule on the running AudioEngine.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation-rules/set-enabled")]
    public async Task<ActionResult<AutomationActionStatusDto>> SetAutomationRuleEnabledOnWorker(
        long id, [FromBody] AutomationSetRuleEnabledDto body)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // RuleId and Enabled are read from the body and sent as one call. Only the single
            // status that comes back is wrapped in AutomationActionStatusDto.
            var status = await client.SetAutomationRuleEnabledOnWorker(body.RuleId, body.Enabled);
            return Ok(new AutomationActionStatusDto { Status = status });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error setting automation rule enabled for instance {Id}", id);
            return StatusCode(500, "Error updating automation rule");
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
            // Returns 404 when no client is found for the id that the active-core lookup produced.
            if (client == null) return NotFound();

            try
            {
                // The cast relies on the range check above. For example, 4294967295 passes through
                // unchanged, while 4294967296 or 0 never get here. includeMesh and the abort token
                // are passed along with the id.
                var response = await client.PartyLines.GetPartyLineMembersWithMesh(
                    (uint)partyLineId, includeMesh, HttpContext.RequestAborted);
                // The same uint id is given to the mapping, so the DTO reports the party line that
                // was asked for.
                return Ok(PartyLineMembersMapping.ToDto((uint)partyLineId, response));
            }
            catch (Exception ex)
            {
                // Logs both the party-line id and the instance id. An exception thrown because the
                // caller disconnected is also caught here and logged as an error.
                _logger.LogError(ex, "Error getting the members of party line {PartyLineId} on instance {Id}", partyLineId, id);
                return StatusCode(500, "Error retrieving party line members");
            }
        }
}
