/*
 * Exposes HTTP endpoints that relay automation-rule, SDP scan, audio-activator and SIP account
 * operations to a per-instance worker client. Each action fetches the client from
 * `_instanceManager.GetClient`, returns 404 when it is null, awaits one client call, maps the
 * result to a DTO, and turns any exception from that call into a logged 500. Several actions first
 * pass the route id through `_activeCoreResolver.CurrentActiveAsync` and then address the instance
 * it returns, while their log messages still record the requested id. Rule and describe payloads
 * arrive as JSON strings and are converted to protobuf messages by `AutomationRuleJsonHelper`.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Data.Entities;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Options;
using ValbeLia.WebServer.Services;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    // ── Automation rules ──

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation-rules")]
    public async Task<ActionResult<AddAutomationRulesResponseDto>> AddAutomationRulesToWorker(
        long id,
        [FromBody] List<AutomationRuleWireDto> rules
    ) {
        // The lookup sits outside the try, so an unknown or unconnected instance yields a plain
        // 404 with nothing logged.
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            var requestRules = new List<ValbeLia.Protos.AutomationRule>();
            foreach (var dto in rules) {
                // Parsing runs inside the try, so one rule with invalid JSON aborts the whole
                // batch before anything reaches the worker, and it surfaces through the catch
                // below as a 500, not a 400.
                requestRules.Add(AutomationRuleJsonHelper.ParseRule(dto.RuleJson));
            }
            (var statuses, var ids) = await client.AddAutomationRulesToWorker(requestRules);
            // The assigned ids are what the update, delete, set-enabled and trigger endpoints
            // later take to address individual rules.
            return Ok(new AddAutomationRulesResponseDto {
                Statuses = statuses.ToDto(),
                AssignedRuleIds = ids
            });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error adding automation rules for instance {Id}", id);
            return StatusCode(500, "Error adding automation rules");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}/automation-rules")]
    public async Task<ActionResult<List<AutomationActionStatusDto>>> UpdateAutomationRulesOnWorker(
        long id,
        [FromBody] List<AutomationRuleWireDto> rules
    ) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            // `ToList` forces every rule to be parsed before the worker call starts, so a parse
            // error stops the update before any rule is sent.
            var requestRules = rules.Select(w => AutomationRuleJsonHelper.ParseRule(w.RuleJson)).ToList();
            var statuses = await client.UpdateAutomationRulesOnWorker(requestRules);
            // The statuses are returned as a list; the client is not asked to pair them with rules
            // here.
            return Ok(statuses.ToDto());
        } catch (Exception ex) {
            _logger.LogError(ex, "Error updating automation rules for instance {Id}", id);
            return StatusCode(500, "Error updating automation rules");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/automation-rules")]
    public async Task<ActionResult<List<AutomationActionStatusDto>>> RemoveAutomationRulesFromWorker(
        long id,
        [FromBody] List<uint> ruleIds
    ) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            // The rule ids come from the DELETE request body, not the query string, so callers
            // must send a JSON array such as [3, 7].
            var statuses = await client.RemoveAutomationRulesFromWorker(ruleIds);
            return Ok(statuses.ToDto());
        } catch (Exception ex) {
            _logger.LogError(ex, "Error removing automation rules for instance {Id}", id);
            return StatusCode(500, "Error removing automation rules");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation-rules/set-enabled")]
    public async Task<ActionResult<AutomationActionStatusDto>> SetAutomationRuleEnabledOnWorker(
        long id,
        [FromBody] AutomationSetRuleEnabledDto body
    ) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            // Set-enabled returns one status for one rule, so it is wrapped in a single DTO
            // instead of a list.
            var status = await client.SetAutomationRuleEnabledOnWorker(body.RuleId, body.Enabled);
            return Ok(new AutomationActionStatusDto { Status = status });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error setting automation rule enabled for instance {Id}", id);
            return StatusCode(500, "Error updating automation rule");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation-rules/trigger")]
    public async Task<ActionResult<AutomationActionStatusDto>> TriggerAutomationRuleOnWorker(
        long id,
        [FromBody] AutomationTriggerRuleDto body
    ) {
        // The request's abort token is passed on, so resolving the active instance stops if the
        // caller disconnects. This call sits outside the try, so resolver failures are not turned
        // into the 500 below.
        var resolvedId = await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = _instanceManager.GetClient(resolvedId);
        // Lookup and the 404 use the resolved id, but the error log below reports the id from the
        // route.
        if (client == null) return NotFound();
        try {
            var status = await client.TriggerAutomationRuleOnWorker(body.RuleId);
            return Ok(new AutomationActionStatusDto { Status = status });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error triggering automation rule for instance {Id}", id);
            return StatusCode(500, "Error triggering automation rule");
        }
    }

    /// <summary>
    /// The endpoint is guarded by the write policy, like the rule mutations, even though it only
    /// asks the worker to describe a server.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation/describe-grpc-server")]
    public async Task<ActionResult<DescribeGrpcServerResultDto>> DescribeGrpcServerFromWorker(
        long id,
        [FromBody] DescribeGrpcServerDto body
    ) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        // The request is declared outside the try so it is definitely assigned when the second try
        // uses it.
        ValbeLia.Protos.DescribeGrpcServerRequest request;
        try {
            // Only argument and protobuf parse or JSON exceptions are caught by the filter and
            // turned into a 400. Any other exception thrown while parsing leaves the action,
            // because the generic catch only wraps the worker call.
            request = AutomationRuleJsonHelper.ParseDescribeRequest(body.RequestJson);
        } catch (Exception ex) when (ex is ArgumentException or Google.Protobuf.InvalidProtocolBufferException or Google.Protobuf.InvalidJsonException) {
            return BadRequest("The describe request is not valid");
        }
        try {
            // Failures in the worker call or in formatting its response become a logged 500, kept
            // apart from the 400 for a malformed request.
            var response = await client.DescribeGrpcServerFromWorker(request);
            return Ok(new DescribeGrpcServerResultDto {
                ResponseJson = AutomationRuleJsonHelper.FormatDescribeResponse(response)
            });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error describing gRPC server through instance {Id}", id);
            return StatusCode(500, "Error describing gRPC server");
        }
    }

    // ── SDP scan ──

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sdp/scan/start")]
    public async Task<IActionResult> StartSdpScan(long id) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            // Start and stop send no body either way and answer 204 on success.
            await client.StartSdpScanOnWorker();
            return NoContent();
        } catch (Exception ex) {
            _logger.LogError(ex, "Error starting SDP scan for instance {Id}", id);
            return StatusCode(500, "Error starting SDP scan");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sdp/scan/stop")]
    public async Task<IActionResult> StopSdpScan(long id) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            await client.StopSdpScanOnWorker();
            return NoContent();
        } catch (Exception ex) {
            _logger.LogError(ex, "Error stopping SDP scan for instance {Id}", id);
            return StatusCode(500, "Error stopping SDP scan");
        }
    }

    /// <summary>
    /// Reading records needs only the read policy, while starting and stopping a scan need write.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sdp/records")]
    public async Task<ActionResult<SdpRecordsResponseDto>> GetSdpRecords(long id) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            // Each record comes back as raw bytes and is Base64-encoded for JSON, keeping the
            // worker's order.
            var records = await client.GetSdpRecordsFromWorker();
            return Ok(new SdpRecordsResponseDto {
                SdpRecordsBase64 = records.ConvertAll(Convert.ToBase64String)
            });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error getting SDP records for instance {Id}", id);
            return StatusCode(500, "Error retrieving SDP records");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sdp/records/mine")]
    public async Task<ActionResult<SdpRecordsResponseDto>> GetMySdpRecords(long id) {
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            // Same shape as the full record list but from the worker's own-records call. The 500
            // message is shared with `GetSdpRecords`, so only the log tells the two apart.
            var records = await client.GetMySdpRecordsFromWorker();
            return Ok(new SdpRecordsResponseDto {
                SdpRecordsBase64 = records.ConvertAll(Convert.ToBase64String)
            });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error getting my SDP records for instance {Id}", id);
            return StatusCode(500, "Error retrieving SDP records");
        }
    }

    // ── Outbound stream activators ──

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/outbound-streams/activators")]
    public async Task<ActionResult<List<OutboundStreamActivatorDto>>> GetOutboundStreamAudioActivators(long id) {
        // The activator and association reads go through the active-instance resolver, so a
        // request for one id may be answered by another instance.
        var resolvedId = await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = _instanceManager.GetClient(resolvedId);
        if (client == null) return NotFound();
        try {
            var activators = await client.GetOutboundStreamAudioActivators();
            return Ok(activators.ToDto());
        } catch (Exception ex) {
            _logger.LogError(ex, "Error getting outbound stream audio activators for instance {Id}", id);
            return StatusCode(500, "Error retrieving outbound stream audio activators");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/outbound-streams/channel-associations/{streamId:int}")]
    public async Task<ActionResult<List<AudioStreamChannelAssociationDto>>> GetOutboundStreamChannelAssociations(long id, int streamId) {
        var resolvedId = await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = _instanceManager.GetClient(resolvedId);
        if (client == null) return NotFound();
        try {
            // The association lookup is scoped to the single outbound stream named in the route.
            var associations = await client.GetOutboundStreamChannelAssociations(streamId);
            return Ok(associations.ToDto());
        } catch (Exception ex) {
            _logger.LogError(ex, "Error getting outbound stream channel associations for instance {Id}", id);
            return StatusCode(500, "Error retrieving outbound stream channel associations");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams/activators")]
    public async Task<ActionResult<List<OutputDeviceAudioActivatorDto>>> GetOutputDeviceAudioActivators(long id) {
        var resolvedId = await _activeCoreResolver.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = _instanceManager.GetClient(resolvedId);
        if (client == null) return NotFound();
        try {
            // Output-device activators follow the same pattern as outbound-stream activators, but
            // through a separate client call and DTO type.
            var activators = await client.GetOutputDeviceAudioActivators();
            return Ok(activators.ToDto());
        } catch (Exception ex) {
            _logger.LogError(ex, "Error getting output-device audio activators for instance {Id}", id);
            return StatusCode(500, "Error retrieving output-device audio activators");
        }
    }
    // ── SIP accounts ──

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sip-accounts")]
    public async Task<ActionResult<List<SipAccountDto>>> GetSipAccounts(long id) {
        // SIP accounts use the route id directly, without the active-instance resolver.
        var client = _instanceManager.GetClient(id);
        if (client == null) return NotFound();
        try {
            var accounts = await client.GetSipAccounts();
            // Unlike the other actions, each account is mapped with its own `ToDto` and the
            // results gathered into a new list.
            return Ok(accounts.Select(a => a.ToDto()).ToList());
        } catch (Exception ex) {
            _logger.LogError(ex, "Error getting SIP accounts for instance {Id}", id);
            return StatusCode(500, "Error retrieving SIP accounts");
        }
    }

}
