/*
 * Exposes HTTP endpoints that forward automation-rule, SDP, outbound-stream, output-device, SIP
 * and gRPC-describe operations to a per-instance client and turn its results into DTOs. Every
 * action follows the same path: look up the client for the route id through _atherInstanceManager,
 * return 404 if there is none, then await one client call inside a try block. Any exception from
 * that call is logged with the instance id and becomes a 500 with a fixed message. Mutating routes
 * require the AtherInstances_Write policy and queries require AtherInstances_Read. The describe
 * endpoint adds a parse step before forwarding, so malformed input returns 400 instead of 500.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController: ControllerBase
{
    /// <summary>
    /// Forwards only body.RuleId to the worker and wraps the status the client returns in
    /// AutomationActionStatusDto.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation-rules/trigger")]
    public async Task<ActionResult<AutomationActionStatusDto>> TriggerAutomationRuleOnWorker(
        long id,
        [FromBody] AutomationTriggerRuleDto body
    )
    {
        // GetClient yields null for an id it does not know; checking before the try makes an
        // unknown instance a 404 rather than a logged 500.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        // Only the worker call and DTO building sit in the try, so any failure there reaches the
        // caller as a generic 500, with details only in the log.
        try
        {
            var status = await client.TriggerAutomationRuleOnWorker(body.RuleId);
            return Ok(new AutomationActionStatusDto { Status = status });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error triggering automation rule for instance {Id}", id);
            return StatusCode(500, "Error triggering automation rule");
        }
    }

    /// <summary>
    /// Starts an SDP scan and answers 204 with no body, since the client call returns nothing to
    /// relay.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sdp/scan/start")]
    public async Task<IActionResult> StartSdpScan(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            await client.StartSdpScanOnWorker();
            return NoContent();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error starting SDP scan for instance {Id}", id);
            return StatusCode(500, "Error starting SDP scan");
        }
    }

    /// <summary>
    /// Counterpart of StartSdpScan with the same 404, 204 and 500 outcomes.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sdp/scan/stop")]
    public async Task<IActionResult> StopSdpScan(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            await client.StopSdpScanOnWorker();
            return NoContent();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error stopping SDP scan for instance {Id}", id);
            return StatusCode(500, "Error stopping SDP scan");
        }
    }

    /// <summary>
    /// Returns every SDP record the worker reports, as opposed to the "mine" route below.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sdp/records")]
    public async Task<ActionResult<SdpRecordsResponseDto>> GetSdpRecords(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var result = await client.GetSdpRecordsFromWorker();
            // Each record arrives as bytes and is Base64-encoded in the same order for JSON
            // transport, e.g. bytes 0x01 0x02 0x03 become "AQID"; an empty result gives an empty
            // list.
            return Ok(new SdpRecordsResponseDto { SdpRecordsBase64 = result.Select(Convert.ToBase64String).ToList() });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting SDP records for instance {Id}", id);
            return StatusCode(500, "Error retrieving SDP records");
        }
    }

    /// <summary>
    /// Same response shape as GetSdpRecords, but the records come from GetMySdpRecordsFromWorker.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sdp/records/mine")]
    public async Task<ActionResult<SdpRecordsResponseDto>> GetMySdpRecords(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var result = await client.GetMySdpRecordsFromWorker();
            return Ok(new SdpRecordsResponseDto { SdpRecordsBase64 = result.Select(Convert.ToBase64String).ToList() });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting my SDP records for instance {Id}", id);
            return StatusCode(500, "Error retrieving SDP records");
        }
    }

    /// <summary>
    /// The whole activator list is converted by a single list-level ToDto call.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/outbound-streams/activators")]
    public async Task<ActionResult<List<OutboundStreamActivatorDto>>> GetOutboundStreamAudioActivators(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var result = await client.GetOutboundStreamAudioActivators();
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting outbound stream audio activators for instance {Id}", id);
            return StatusCode(500, "Error retrieving outbound stream audio activators");
        }
    }

    /// <summary>
    /// The :int constraint on streamId means a non-numeric segment does not match this route; the
    /// value is passed to the client unchanged.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/outbound-streams/channel-associations/{streamId:int}")]
    public async Task<ActionResult<List<AudioStreamChannelAssociationDto>>> GetOutboundStreamChannelAssociations(
        long id, int streamId)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var result = await client.GetOutboundStreamChannelAssociations(streamId);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting outbound stream channel associations for instance {Id}", id);
            return StatusCode(500, "Error retrieving outbound stream channel associations");
        }
    }

    /// <summary>
    /// Mirrors the outbound-stream activator endpoint, but for output devices.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams/activators")]
    public async Task<ActionResult<List<OutputDeviceAudioActivatorDto>>> GetOutputDeviceAudioActivators(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var result = await client.GetOutputDeviceAudioActivators();
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting output-device audio activators for instance {Id}", id);
            return StatusCode(500, "Error retrieving output-device audio activators");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sip-accounts")]
    public async Task<ActionResult<List<SipAccountDto>>> GetSipAccounts(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // Passes the constant 0 as the client's extra argument, as every SIP call in this
            // controller does.
            var result = await client.GetSipAccounts(0);
            // Accounts are converted one by one with a per-item ToDto, unlike the list-level
            // conversions used elsewhere.
            return Ok(result.Select(a => a.ToDto()).ToList());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting SIP accounts for instance {Id}", id);
            return StatusCode(500, "Error retrieving SIP accounts");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sip-accounts")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddSipAccounts(
        long id, [FromBody] List<SipAccountDto> accounts)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // Each incoming SipAccountDto is mapped to its proto form before the batch is sent;
            // the per-account statuses come back as one list.
            var result = await client.AddSipAccounts(accounts.Select(a => a.ToProto()).ToList(), 0);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding SIP accounts for instance {Id}", id);
            return StatusCode(500, "Error adding SIP accounts");
        }
    }

    /// <summary>
    /// Uses a DELETE whose JSON body is the list of session ids to remove.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/sip-accounts")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveSipAccounts(
        long id, [FromBody] List<uint> sessionIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // The session ids are forwarded as received, with no filtering of duplicates or empty
            // lists here.
            var result = await client.RemoveSipAccounts(sessionIds, 0);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing SIP accounts for instance {Id}", id);
            return StatusCode(500, "Error removing SIP accounts");
        }
    }

    /// <summary>
    /// Places a call from the session named in the route; the destination URI is the raw JSON
    /// string body.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sip-accounts/{sessionId:int}/make-call")]
    public async Task<ActionResult<AudioActionStatusDto>> MakeCall(
        long id, int sessionId, [FromBody] string destinationUri)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // The int route value is cast to uint, so in an unchecked context a session id of -1
            // is sent as 4294967295.
            var result = await client.MakeCall((uint)sessionId, destinationUri, 0);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error making call for instance {Id}, session {SessionId}", id, sessionId);
            return StatusCode(500, "Error making call");
        }
    }

    /// <summary>
    /// Ends the call on the given session; it needs no request body.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sip-accounts/{sessionId:int}/end-call")]
    public async Task<ActionResult<AudioActionStatusDto>> EndCall(long id, int sessionId)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // Uses the same int-to-uint cast as MakeCall.
            var result = await client.EndCall((uint)sessionId, 0);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error ending call for instance {Id}, session {SessionId}", id, sessionId);
            return StatusCode(500, "Error ending call");
        }
    }

    /// <summary>
    /// The DTMF key is read from the JSON string body and forwarded without validation.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sip-accounts/{sessionId:int}/send-dtmf")]
    public async Task<ActionResult<AudioActionStatusDto>> SendDTMF(
        long id, int sessionId, [FromBody] string dtmfKey)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // The result is converted to a single AudioActionStatusDto.
            var result = await client.SendDTMF((uint)sessionId, dtmfKey, 0);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending DTMF for instance {Id}, session {SessionId}", id, sessionId);
            return StatusCode(500, "Error sending DTMF");
        }
    }

    /// <summary>
    /// Answers the call whose id is given in the JSON string body, on the session named in the
    /// route.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/sip-accounts/{sessionId:int}/answer-call")]
    public async Task<ActionResult<AudioActionStatusDto>> AnswerCall(
        long id, int sessionId, [FromBody] string callId)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
        {
            return NotFound();
        }

        try
        {
            var result = await client.AnswerCall((uint)sessionId, callId, 0);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error answering call for instance {Id}, session {SessionId}", id, sessionId);
            return StatusCode(500, "Error answering call");
        }
    }

    /// <summary>
    /// Runs in two stages: the JSON request is parsed locally, then the parsed proto is sent
    /// through the worker and its response is rendered back to JSON.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/automation/describe-grpc-server")]
    public async Task<ActionResult<DescribeGrpcServerResultDto>> DescribeGrpcServerFromWorker(
        long id,
        [FromBody] DescribeGrpcServerDto body
    ) {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();
        // Declared outside the first try so the parsed request is still in scope for the
        // forwarding step.
        ValbeLia.Protos.DescribeGrpcServerRequest request;
        try {
            // Only ArgumentException, InvalidProtocolBufferException and InvalidJsonException are
            // filtered into a 400; any other exception from parsing is not caught in this action.
            request = AutomationRuleJsonHelper.ParseDescribeRequest(body.RequestJson);
        } catch (Exception ex) when (ex is ArgumentException or Google.Protobuf.InvalidProtocolBufferException or Google.Protobuf.InvalidJsonException) {
            // The 400 message omits the parser's details.
            return BadRequest("The describe request is not valid");
        }
        try {
            // Both the worker call and FormatDescribeResponse are inside this try, so a failure in
            // either one produces the logged 500.
            var response = await client.DescribeGrpcServerFromWorker(request);
            return Ok(new DescribeGrpcServerResultDto {
                ResponseJson = AutomationRuleJsonHelper.FormatDescribeResponse(response)
            });
        } catch (Exception ex) {
            _logger.LogError(ex, "Error describing gRPC server through instance {Id}", id);
            return StatusCode(500, "Error describing gRPC server");
        }
    }
}
