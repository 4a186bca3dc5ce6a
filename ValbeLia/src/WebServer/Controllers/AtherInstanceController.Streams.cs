/*
 * Exposes one instance's audio streams over HTTP by forwarding each request to the client that
 * _atherInstanceManager.GetClient(id) returns for that instance. Each action runs the same steps:
 * look up the client, answer 404 if it is null, await one client call, and convert data with
 * ToProto on the way in and ToDto on the way out. Exceptions are logged with the instance id and
 * become a plain-text 500, or a 502 for the statistics reset. The one exception to this is an
 * Unimplemented gRPC status on the duplex listing, which yields an empty list. Read actions need
 * the AtherInstances_Read policy, and every action that changes state needs AtherInstances_Write.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Data;
using ValbeLia.WebServer.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    /// <summary>
    /// Lists the input-device streams of the instance. When GetClient returns null for the id, the
    /// action answers 404 without making any remote call.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/input-device-streams")]
    public async Task<ActionResult<List<InputDeviceDto>>> GetInputDeviceAudioStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        // Any exception, from the client call or from the ToDto mapping, ends in the catch below.
        // The caller then sees a generic 500 whose text does not reveal the cause.
        try
        {
            var streams = await client.GetInputDeviceAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting input device audio streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving input device audio streams");
        }
    }

    /// <summary>
    /// Converts the body with ToProto and sends the whole list in one call. The reply is a list of
    /// per-item action statuses mapped back with ToDto. A 200 response can therefore still contain
    /// items whose status is not a success, so callers must check each entry.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/input-device-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddInputDeviceAudioStreams(long id,
        [FromBody] List<InputDeviceDto> inputStreams)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var result = await client.AddInputDeviceAudioStreams(inputStreams.ToProto());
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding input device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adding input device audio streams");
        }
    }

    /// <summary>
    /// Session ids arrive as ints in the DELETE body. Outbound removal below takes uint ids
    /// instead, so the two endpoints do not accept exactly the same JSON.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/input-device-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveInputDeviceAudioStreams(long id,
        [FromBody] List<int> sessionIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var result = await client.RemoveInputDeviceAudioStreams(sessionIds);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing input device audio streams for instance {Id}", id);
            return StatusCode(500, "Error removing input device audio streams");
        }
    }

    /// <summary>
    /// dbLevel is bound from the raw JSON body as a bare number, such as -6, and carries the GainDb
    /// attribute.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}/input-master-volume")]
    public async Task<ActionResult<int>> AdjustInputMasterVolume(long id,
        [FromBody] [GainDb] int dbLevel)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            // Returns the int the client reports rather than echoing dbLevel, so the response may
            // differ from the requested level.
            var result = await client.AdjustInputMasterVolume(dbLevel);
            return Ok(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adjusting input master volume for instance {Id}", id);
            return StatusCode(500, "Error adjusting input master volume");
        }
    }

    /// <summary>
    /// Duplex streams are mapped one item at a time with Select, whereas the other listings call
    /// ToDto on the whole collection.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/duplex-streams")]
    public async Task<ActionResult<List<DuplexStreamDto>>> GetDuplexStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var streams = await client.GetDuplexStreams();
            return Ok(streams.Select(s => s.ToDto()).ToList());
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // Server doesn't implement this endpoint — treat as empty list.
            return Ok(new List<DuplexStreamDto>());
        }
        catch (Exception ex)
        {
            // Only exceptions other than an RpcException with status Unimplemented reach this
            // point, and they become a 500.
            _logger.LogError(ex, "Error getting duplex streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving duplex streams");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/inbound-streams")]
    public async Task<ActionResult<List<InboundStreamDto>>> GetInboundStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var streams = await client.GetInboundAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting inbound streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving inbound streams");
        }
    }

    /// <summary>
    /// Adds inbound streams in a single client call. Per-item statuses are returned even when some
    /// entries fail.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/inbound-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddInboundStreams(long id,
        [FromBody] List<InboundStreamDto> streams)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var result = await client.AddInboundAudioStreams(streams.ToProto());
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding inbound streams for instance {Id}", id);
            return StatusCode(500, "Error adding inbound streams");
        }
    }

    /// <summary>
    /// Inbound streams are removed by remote address rather than by session id. The whole list goes
    /// to RemoveInboundAudioStream in one call, despite the singular name.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/inbound-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveInboundStreams(long id,
        [FromBody] List<RemoteAddressDto> remoteAddresses)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var result = await client.RemoveInboundAudioStream(remoteAddresses.ToProto());
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing inbound streams for instance {Id}", id);
            return StatusCode(500, "Error removing inbound streams");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/outbound-streams")]
    public async Task<ActionResult<List<OutboundStreamDto>>> GetOutboundStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var streams = await client.GetOutboundAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting outbound streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving outbound streams");
        }
    }

    /// <summary>
    /// Takes Kind and SessionId from the body and passes them straight through. The action returns
    /// the instance's reset timestamp only when every status entry it reports is Success.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/stream-statistics/reset")]
    public async Task<ActionResult<StreamStatisticsResetResultDto>> ResetStreamStatistics(long id,
        [FromBody] StreamStatisticsResetDto body)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var response = await client.ResetStreamStatistics(body.Kind, body.SessionId);
            // Any returns true as soon as one entry is not Success. For example, [Success, another
            // value] gives 502, while [Success, Success] gives 200. An empty Status list also
            // passes, because Any is false, so ResetUnixMs is returned even when no status was
            // reported.
            if (response.Status.Any(s => s != ValbeLia.Protos.AudioActionStatus.Success))
                return StatusCode(StatusCodes.Status502BadGateway, "The instance could not reset the stream's statistics");
            return Ok(new StreamStatisticsResetResultDto { ResetUnixMs = response.ResetUnixMs });
        }
        catch (Exception ex)
        {
            // Unlike the other actions, this one reports transport or client failures as 502
            // rather than 500. The log entry also records the stream kind and session id.
            _logger.LogError(ex, "Error resetting statistics of {Kind} stream {SessionId} on instance {Id}",
                body.Kind, body.SessionId, id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

    /// <summary>
    /// The packet-forwarding response is mapped as a whole with a single ToDto call.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/packet-forwarding-streams")]
    public async Task<ActionResult<List<PacketForwardingStreamDto>>> GetPacketForwardingStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var response = await client.GetPacketForwardingStreams();
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting packet forwarding streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving packet forwarding streams");
        }
    }

    /// <summary>
    /// Outgoing routing streams are mapped per item. This action has no Unimplemented fallback, so
    /// an instance lacking the RPC produces a 500 here rather than an empty list.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/stream-routing/outgoing-streams")]
    public async Task<ActionResult<List<StreamRoutingOutgoingStreamDto>>> GetStreamRoutingOutgoingStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var streams = await client.GetStreamRoutingOutgoingStreams();
            return Ok(streams.Select(s => s.ToDto()).ToList());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting stream routing outgoing streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving stream routing outgoing streams");
        }
    }

    /// <summary>
    /// Adds outbound streams with the same pattern as inbound: ToProto on the list, one call, and
    /// per-item statuses returned with 200.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/outbound-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddOutboundStreams(long id,
        [FromBody] List<OutboundStreamDto> streams)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var result = await client.AddOutboundAudioStreams(streams.ToProto());
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding outbound streams for instance {Id}", id);
            return StatusCode(500, "Error adding outbound streams");
        }
    }

    /// <summary>
    /// Outbound session ids are uint, so a negative number in the JSON array cannot be deserialized
    /// into this list.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/outbound-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveOutboundStreams(long id,
        [FromBody] List<uint> sessionIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null) return NotFound();

        try
        {
            var result = await client.RemoveOutboundAudioStreams(sessionIds);
            return Ok(result.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing outbound streams for instance {Id}", id);
            return StatusCode(500, "Error removing outbound streams");
        }
    }
}
