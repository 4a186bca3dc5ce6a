/*
 * Exposes HTTP endpoints that send a remote mic-kill command and audio channel and output-device
 * operations to a core instance through a client from _atherInstanceManager. Most endpoints first
 * map the route id to the currently active instance with _activeCores.CurrentActiveAsync.
 * SetChannelLabels, GetOutputAudioDevices, AddOutputDeviceAudioStreams and
 * RemoveOutputDeviceAudioStreams pass the route id straight to GetClient instead. Every endpoint
 * returns 404 when no client exists for the chosen id, converts DTOs and responses with ToProto
 * and ToDto, and turns a failed call into a logged error. RemoteMicKill also validates its
 * request, resolves a display name for the core and writes an audit entry after a successful call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Extensions;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.PanelUsers;
using ValbeLia.WebServer.DataTransferObjects;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    /// <summary>
    /// Disconnect a mic by its slot, or disconnect a whole user (user PID) from every key.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<RemoteMicKillResultDto>> RemoteMicKill(long id, [FromBody] RemoteMicKillRequestDto dto)
    {
        // The operator name is taken from the request's user once and reused in BuildAsync, both
        // log messages and the audit entry, so all of them name the same operator.
        var operatorName = RemoteMicKillCommand.OperatorName(User);
        // BuildAsync returns a target and an error together. A null target means the request was
        // rejected, and the error becomes the 400 body before any instance is resolved or
        // contacted.
        var (target, error) = await RemoteMicKillCommand.BuildAsync(_context, dto, operatorName, HttpContext.RequestAborted);
        if (target is null)
        {
            return BadRequest(error);
        }

        // From here on, servingId rather than the route id picks the client, the core name, the
        // log entries and the audit entry.
        var servingId = await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = _atherInstanceManager.GetClient(servingId);
        // A null client means no client is registered for the resolved instance, so the call
        // cannot be sent.
        if (client is null)
        {
            return NotFound();
        }
        // The display name is read from the database for the serving instance. If no row matches,
        // it falls back to a generated label: for servingId 7 this gives "Core 7". The same name
        // is used in error results, the result DTO, the log entries and the audit.
        var coreName = await _context.AtherInstance
            .Where(i => i.Id == servingId)
            .Select(i => i.Name)
            .FirstOrDefaultAsync(HttpContext.RequestAborted) ?? $"Core {servingId}";

        RemoteMicKillResponse response;
        try
        {
            // This call passes the request's abort token, so the gRPC call is cancelled if the
            // HTTP client disconnects. The other calls in this file pass no token.
            response = await client.WebUsers.RemoteMicKill(target.Request, HttpContext.RequestAborted);
        }
        catch (RpcException ex)
        {
            // Only RpcException is caught here. Other exceptions leave the action uncaught, which
            // differs from the catch-all handlers in the endpoints below.
            _logger.LogWarning(ex, "Remote mic kill of {Target} by {Operator} failed on instance {Id}",
                target.Description, operatorName, servingId);
            // RemoteMicKillCommand.RpcError chooses the HTTP result for the failed call and
            // receives coreName for it. A failed kill is logged but not audited.
            return RemoteMicKillCommand.RpcError(ex, coreName);
        }

        // The killed-user and killed-key counts come from the converted DTO, so the log entry
        // reports the same numbers the caller receives.
        var result = RemoteMicKillCommand.ToDto(response, coreName);
        _logger.LogWarning("{Operator} mic killed {Target} via {Core}: {Users} user(s), {Keys} key(s)",
            operatorName, target.Description, coreName, result.KilledUsers, result.KilledKeys);
        // The audit is written only after a successful RPC and is awaited before the 200 response
        // is returned.
        await RemoteMicKillCommand.AuditAsync(HttpContext, operatorName, coreName, target, result,
            HttpContext.RequestAborted);

        return Ok(result);
    }

    /// <summary>
    /// Get available audio channels with full parameters from python audio engine
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/channels")]
    public async Task<ActionResult<List<AudioChannelParametersDto>>> GetAudioChannels(long id)
    {
        // The active-instance lookup is awaited inline, and its result is passed straight to
        // GetClient.
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // No cancellation token is passed, so this call runs on even if the HTTP request is
            // aborted.
            var response = await client.GetAudioChannels();
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            // The log entry records the route id, not the resolved active instance id that was
            // actually contacted.
            _logger.LogError(ex, "Error getting audio channels for instance {Id}", id);
            return StatusCode(500, "Error retrieving audio channels");
        }
    }

    /// <summary>
    /// Set labels for audio channels via grpc call to python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/channels/labels")]
    public async Task<ActionResult<List<ChannelActionStatusDto>>> SetChannelLabels(long id,
        [FromBody] List<LabeledAudioChannelDto> channels)
    {
        // The client is looked up by the route id itself, without resolving the active instance
        // through _activeCores.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // The labels are converted to proto inside the try block, so a conversion failure also
            // becomes a logged 500. The response lists a status for each channel.
            var response = await client.SetChannelLabels(channels.ToProto());
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error setting channel labels for instance {Id}", id);
            return StatusCode(500, "Error setting channel labels");
        }
    }

    /// <summary>
    /// Get labels for audio channels from python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/channels/labels")]
    public async Task<ActionResult<List<LabeledAudioChannelDto>>> GetChannelLabels(long id)
    {
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // This read resolves the active instance, while the matching write above targets the
            // route id directly. The two can therefore reach different instances.
            var response = await client.GetChannelLabels();
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting channel labels for instance {Id}", id);
            return StatusCode(500, "Error retrieving channel labels");
        }
    }

    /// <summary>
    /// Get available output audio devices from python audio engine
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-devices")]
    public async Task<ActionResult<List<OutputAudioDeviceDto>>> GetOutputAudioDevices(long id)
    {
        // This endpoint looks up the client by the route id directly and does not resolve the
        // active instance.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            var outputDevices = await client.GetOutputAudioDevices();
            return Ok(outputDevices.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting output audio devices for instance {Id}", id);
            return StatusCode(500, "Error retrieving output audio devices");
        }
    }

    /// <summary>
    /// Get output device audio streams from python audio engine
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams")]
    public async Task<ActionResult<List<OutputDeviceDto>>> GetOutputDeviceAudioStreams(long id)
    {
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // The stream list comes from the resolved active instance, and its proto response is
            // converted to DTOs before it is returned.
            var outputDeviceStreams = await client.GetOutputDeviceAudioStreams();
            return Ok(outputDeviceStreams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving output device audio streams");
        }
    }

    /// <summary>
    /// Get remote channels to output device audio streams from python audio engine
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams/remote-channels")]
    public async Task<ActionResult<List<OutputDeviceAudioStreamsDto>>> GetRemoteChannelsToOutputDeviceAudioStreams(
        long id)
    {
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // This returns the remote-channel assignments for every output device, while the next
            // endpoint narrows the query to a single device.
            var streams = await client.GetRemoteChannelsToOutputDeviceAudioStreams();
            return Ok(streams.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting remote channels to output device audio streams for instance {Id}",
                id);
            return StatusCode(500, "Error retrieving remote channels to output device audio streams");
        }
    }

    /// <summary>
    /// Get remote channels to output device audio stream from python audio engine
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams/{deviceId:int}/remote-channels")]
    public async Task<ActionResult<OutputDeviceAudioStreamsDto>> GetRemoteChannelsToOutputDeviceAudioStream(long id,
        int deviceId)
    {
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // deviceId is bound from the route segment, whose int constraint means non-integer
            // values never match this action.
            var stream = await client.GetRemoteChannelsToOutputDeviceAudioStream(deviceId);
            return Ok(stream.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Error getting remote channels to output device audio stream for instance {Id}, device {DeviceId}",
                id, deviceId);
            return StatusCode(500, "Error retrieving remote channels to output device audio stream");
        }
    }

    /// <summary>
    /// Add output device audio streams via grpc call to python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/output-device-streams")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> AddOutputDeviceAudioStreams(long id,
        [FromBody] List<OutputDeviceDto> devices)
    {
        // Streams are added on the client for the route id itself, while the list endpoint reads
        // from the active instance.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // The conversion runs inside the try block, so a malformed device list is reported as
            // a logged 500 rather than a 400.
            var proto = devices.ToProto();
            var response = await client.AddOutputDeviceAudioStreams(proto);
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adding output device audio streams");
        }
    }

    /// <summary>
    /// Remove output device audio streams via grpc call to python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/output-device-streams")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> RemoveOutputDeviceAudioStreams(long id,
        [FromBody] List<int> deviceIds)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Each device id in the DELETE body becomes its own message. For example, [3, 5] gives
            // two RemoveOutputDeviceAudio entries with DeviceId 3 and 5, in that order.
            var removeProtoList = deviceIds.Select(deviceId => new RemoveOutputDeviceAudio { DeviceId = deviceId })
                .ToList();
            // The response is a list of action statuses, converted to OutputDeviceActionStatusDto
            // in the same way as the add endpoint.
            var response = await client.RemoveOutputDeviceAudioStreams(removeProtoList);
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error removing output device audio streams");
        }
    }

    /// <summary>
    /// Add remote channels to output device audio streams via grpc call to python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/output-device-streams/remote-channels")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> AddRemoteChannelsToOutputDeviceAudioStreams(
        long id, [FromBody] List<RemoteChannelToOutputDeviceDto> channelAssociations)
    {
        // Unlike adding or removing output device streams, channel associations are sent to the
        // resolved active instance.
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // Both the conversion and the call sit inside the try block, so any failure in either
            // becomes a logged 500 with a fixed message.
            var proto = channelAssociations.ToProto();
            var response = await client.AddRemoteChannelsToOutputDeviceAudioStreams(proto);
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error adding remote channels to output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adding remote channels to output device audio streams");
        }
    }

    /// <summary>
    /// Adjust level of remote channels to output device audio streams via grpc call to python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}/output-device-streams/remote-channels/level")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>>
        AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(long id,
            [FromBody] List<RemoteChannelToOutputDeviceDto> levelAdjust)
    {
        var client =
            _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
        if (client == null)
            return NotFound();

        try
        {
            // The same RemoteChannelToOutputDeviceDto type as in the add endpoint is used here.
            // Its entries are sent to the level-adjust call, not the association call.
            var proto = levelAdjust.ToProto();
            var response = await client.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(proto);
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            // As in the other audio endpoints, the log entry carries the route id, and the caller
            // gets only the fixed message without exception details.
            _logger.LogError(ex,
                "Error adjusting level of remote channels to output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adjusting level of remote channels to output device audio streams");
        }
    }
}
