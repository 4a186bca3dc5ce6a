/*
 * Exposes HTTP endpoints that read and change the audio streams, devices, master volumes and
 * stream statistics of a running instance. Each action looks up a client for the instance,
 * converts the request DTOs to protobuf with the statically imported extension methods, awaits the
 * remote call and converts the reply back to DTOs. Four actions first pass the id through the
 * active-core lookup so a standby id reaches the core now serving it; the rest hand the id to the
 * instance manager unchanged. Reads need the read policy and changes need the write policy; any
 * action returns 404 when no client is found.
 */
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using System.Linq;

using static ValbeLia.WebServer.DataTransferObjects.AudioActionStatusDtoExtensions;
using static ValbeLia.WebServer.DataTransferObjects.DuplexStreamDtoExtensions;
using static ValbeLia.WebServer.DataTransferObjects.InboundStreamDtoExtensions;
using static ValbeLia.WebServer.DataTransferObjects.InputDeviceDtoExtensions;
using static ValbeLia.WebServer.DataTransferObjects.OutputDeviceDtoExtensions;
using static ValbeLia.WebServer.DataTransferObjects.PacketForwardingDtoExtensions;
using static ValbeLia.WebServer.DataTransferObjects.RemoteAddressDtoExtensions;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    // ========== DELETE OUTPUT DEVICE STREAM ==========
    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpDelete("{id:long}/output-device-streams/remote-channels")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> RemoveRemoteChannelFromOutputDeviceAudioStreams(
        long id,
        [FromBody] List<RemoveRemoteChannelFromOutputDeviceDto> channelAssociations)
    {
        // id is the instance ID the UI asked about. If the client was put
        // in Standby, resolve it to what the Core is writing the instance
        // as now.
        var client = _instanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        // A null client means no client exists for the resolved id, and the action returns 404
        // without contacting anything. The lookup above receives the request-aborted token, so a
        // client that disconnects can cancel that wait.
        if (client == null)
            return NotFound();

        // Only the remote call and the conversion of its reply are guarded. A failure is logged
        // with the requested id and the exception, but the 500 response carries just a fixed
        // message.
        try
        {
            // The whole list of channel associations goes to the instance as one batch. The reply
            // is a list of per-item action statuses that is converted to DTOs for the caller.
            var actionStatus = await client.RemoveRemoteChannelFromOutputDeviceAudioStreams(channelAssociations.ToProto());
            return Ok(actionStatus.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing remote channels from output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error removing remote channels from output device audio streams");
        }
    }

    /// <summary>
    /// The body is a bare integer decibel level, and the GainDb attribute is applied to it during
    /// model binding.
    /// </summary>
    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpPut("{id:long}/output-master-volume")]
    public async Task<ActionResult<int>> AdjustOutputMasterVolume(long id, [FromBody][GainDb] int dbLevel)
    {
        // The id goes straight to the instance manager here, with no active-core lookup, so a
        // standby id is not redirected.
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // The response carries the level the instance reports back, not the dbLevel that was
            // sent, so the caller sees the value actually applied.
            int setGainDbLevel = await client.AdjustOutputMasterVolume(dbLevel);
            return Ok(setGainDbLevel);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adjusting output master volume for instance {Id}", id);
            return StatusCode(500, "Error adjusting output master volume");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Read))]
    [HttpGet("{id:long}/input-devices")]
    public async Task<ActionResult<List<InputAudioDeviceDto>>> GetInputAudioDevices(long id)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // The instance returns the input devices it has available; they are mapped to DTOs
            // unchanged, with no filtering.
            var devices = await client.GetInputAudioDevices();
            return Ok(devices.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting input audio devices for instance {Id}", id);
            return StatusCode(500, "Error retrieving input audio devices");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Read))]
    [HttpGet("{id:long}/input-device-streams")]
    public async Task<ActionResult<List<InputDeviceDto>>> GetInputDeviceAudioStreams(long id)
    {
        // id is the instance ID the UI asked about. If the client was put
        // in Standby, resolve it to what the Core is writing the instance
        // as now.
        var client = _instanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // The current input-device streams are fetched from the resolved active client, so the
            // list reflects the core now serving the instance.
            var streams = await client.GetInputDeviceAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting input device audio streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving input device audio streams");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpPost("{id:long}/input-device-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddInputDeviceAudioStreams(long id, [FromBody] List<InputDeviceDto> inputStreams)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // All requested input streams are sent in one call. The outcome of each comes back in
            // the returned status list, and a partial failure still yields 200.
            var actionStatus = await client.AddInputDeviceAudioStreams(inputStreams.ToProto());
            return Ok(actionStatus.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding input device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adding input device audio streams");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpDelete("{id:long}/input-device-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveInputDeviceAudioStreams(long id, [FromBody] List<int> sessionIds)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Session ids are passed as plain integers with no conversion. Streams are removed by
            // session id and not by device.
            var actionStatus = await client.RemoveInputDeviceAudioStreams(sessionIds);
            return Ok(actionStatus.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing input device audio streams for instance {Id}", id);
            return StatusCode(500, "Error removing input device audio streams");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpPut("{id:long}/input-master-volume")]
    public async Task<ActionResult<int>> AdjustInputMasterVolume(long id, [FromBody][GainDb] int dbLevel)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            int setGainDbLevel = await client.AdjustInputMasterVolume(dbLevel);
            return Ok(setGainDbLevel);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adjusting input master volume for instance {Id}", id);
            return StatusCode(500, "Error adjusting input master volume");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Read))]
    [HttpGet("{id:long}/duplex-streams")]
    public async Task<ActionResult<List<DuplexStreamDto>>> GetDuplexStreams(long id)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // When the instance answers with gRPC status Unimplemented, the filtered catch below
            // turns that into 200 with an empty list. Any other RpcException status falls through
            // to the general handler and gives 500.
            var streams = await client.GetDuplexStreams();
            // Each stream is converted one at a time with Select, unlike the other endpoints,
            // which convert the whole collection in a single call.
            return Ok(streams.Select(s => s.ToDto()).ToList());
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            return Ok(new List<DuplexStreamDto>()); // not supported on the pipeline — no duplex streams
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting duplex streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving duplex streams");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Read))]
    [HttpGet("{id:long}/inbound-streams")]
    public async Task<ActionResult<List<InboundStreamDto>>> GetInboundStreams(long id)
    {
        // id is the instance ID the UI asked about. If the client was put
        // in Standby, resolve it to what the Core is writing the instance
        // as now.
        var client = _instanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // Inbound streams are read from the active client resolved above, matching the other
            // stream listings that follow standby.
            var streams = await client.GetInboundAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting inbound streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving inbound streams");
        }

    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpPost("{id:long}/inbound-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> AddInboundStreams(long id, [FromBody] List<InboundStreamDto> streams)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Inbound streams are added in one batch, and the per-stream statuses are returned as
            // they come back.
            var actionStatus = await client.AddInboundAudioStreams(streams.ToProto());
            return Ok(actionStatus.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding inbound streams for instance {Id}", id);
            return StatusCode(500, "Error adding inbound streams");
        }

    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpDelete("{id:long}/inbound-streams")]
    public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveInboundStreams(long id, [FromBody] List<RemoteAddressDto> remoteAddresses)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Inbound streams are identified by remote address, not by session id, and the whole
            // list is sent in one call.
            var actionStatus = await client.RemoveInboundAudioStream(remoteAddresses.ToProto());
            return Ok(actionStatus.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing inbound streams for instance {Id}", id);
            return StatusCode(500, "Error removing inbound streams");
        }

    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Read))]
    [HttpGet("{id:long}/outbound-streams")]
    public async Task<ActionResult<List<OutboundStreamDto>>> GetOutboundStreams(long id)
    {
        // id is the instance ID the UI asked about. If the client was put
        // in Standby, resolve it to what the Core is writing the instance
        // as now.
        var client = _instanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // The outbound list comes from the resolved active client and is converted as a whole
            // to DTOs.
            var streams = await client.GetOutboundAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting outbound streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving outbound streams");
        }

    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Write))]
    [HttpPost("{id:long}/stream-statistics/reset")]
    public async Task<ActionResult<StreamStatisticsResetResultDto>> ResetStreamStatistics(
        long id, [FromBody] StreamStatisticsResetDto body)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Kind and SessionId come from the body as given and are passed on unchanged to the
            // instance.
            var response = await client.ResetStreamStatistics(body.Kind, body.SessionId);
            // Any status other than Success fails the whole reset with 502. For example, a reply
            // of [Success, Failed] returns 502. An empty status list makes Any false, so it counts
            // as success.
            if (response.Status.Any(s => s != AudioActionStatus.Success))
                return StatusCode(502, "The instance could not reset the stream's statistics");

            // Only the reset time in Unix milliseconds reaches the caller, and the status list is
            // dropped.
            return Ok(new StreamStatisticsResetResultDto { ResetUnixMs = response.ResetUnixMs });
        }
        catch (Exception ex)
        {
            // Kind and session id are logged with the id, so a failure can be traced to the exact
            // stream.
            _logger.LogError(ex, "Error resetting statistics of {Kind} stream {SessionId} on instance {Id}",
                body.Kind, body.SessionId, id);
            // Unlike the other endpoints, an exception here yields 502, and its message says the
            // instance could not be reached whatever the cause.
            return StatusCode(502, "Could not reach the instance");
        }
    }

    [Authorize(Policy = nameof(AppPermission.AtherInstances_Read))]
    [HttpGet("{id:long}/packet-forwarding-streams")]
    public async Task<ActionResult<List<PacketForwardingStreamDto>>> GetPacketForwardingStreams(long id)
    {
        var client = _instanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Packet-forwarding streams are read from the client found by the id as given, without
            // the active-core lookup.
            var streams = await client.GetPacketForwardingStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            // A failed read is logged with the id, and the caller gets 500 with a fixed message.
            _logger.LogError(ex, "Error getting packet forwarding streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving packet forwarding streams");
        }
    }
}
