/*
 * Exposes HTTP endpoints that forward audio clock, channel, device and remote-mic-kill requests to
 * a running engine instance through a per-instance client. Almost every action follows the same
 * path: look up the client for the route id, answer 404 when there is none, and convert request
 * DTOs with ToProto. It then awaits the client call, maps the reply back with ToDto, and turns any
 * exception into a logged 500. Reading endpoints require the AtherInstances_Read policy and
 * changing endpoints AtherInstances_Write. RemoteMicKill differs: it validates the request first,
 * resolves which instance is currently serving, catches only RpcException, and both logs and
 * audits the outcome.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Protos;
using ValbeLia.Services.PanelUsers;
using EntityType = ValbeLia.Models.Enums.EntityType;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    /// <summary>
    /// The route is just "{id:long}" under the controller's prefix, so a GET there lands here while
    /// a POST to the same path reaches RemoteMicKill; the :long constraint stops non-numeric ids
    /// from matching at all.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<List<MediaClockDto>>> GetCurrentMediaClocks(long id)
    {
        // GetClient yields null when the manager holds no client for this id, and that check
        // happens before the try so a missing instance is a 404, not a 500.
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            // The catch below covers both the remote call and the ToDto mapping, so a failure in
            // either is reported the same way.
            var clocks = await client.GetCurrentMediaClocks();
            return Ok(clocks.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting media clocks for instance {Id}", id);
            return StatusCode(500, "Error retrieving media clocks");
        }
    }

    /// <summary>
    /// channelId comes from the route while sessionId and entityType come from the query string,
    /// and together they identify the channel the buffer is read from.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/channel/{channelId:int}")]
    public async Task<ActionResult<byte[]>> GetAudioChannelBuffer(long id, int channelId, [FromQuery] uint sessionId, [FromQuery] EntityType entityType)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }
        
        // The API's EntityType (aliased at the top of the file) and the proto EntityType are
        // separate enums; a value with no proto counterpart is rejected with 400 before any remote
        // call is made.
        if(!Utilities.TryEntityTypeToProtoEntityType(entityType, out ValbeLia.Protos.EntityType protoEntityType))
        {
            return BadRequest($"Entity type {entityType} has no audio engine equivalent.");
        }

        try
        {
            // Building the message inside the try means any failure while constructing it is also
            // answered with a 500.
            var channel = new Protos.AudioChannel()
            {
                ChannelIndex = channelId,
                SessionId = sessionId,
                EntityType = protoEntityType
            };
            
            // The buffer is returned as received, with no DTO mapping in between.
            var buffer = await client.GetAudioChannelBuffer(channel);
            return Ok(buffer);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting audio channel buffer for instance {Id}, channel {ChannelId}", id, channelId);
            return StatusCode(500, "Error retrieving audio channel buffer");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/channels")]
    public async Task<ActionResult<List<AudioChannelParametersDto>>> GetAudioChannels(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var channels = await client.GetAudioChannels();
            return Ok(channels.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting audio channels for instance {Id}", id);
            // A failure here is logged and answered with a 500, so a caller can tell an
            // unreachable instance from one that has no channels.
            return StatusCode(500, "Error retrieving audio channels");
        }
    }
    
    /// <summary>
    /// The body list is converted with ToProto and sent in one call, and the reply is a list of
    /// status entries rather than the labels themselves.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/channels/labels")]
    public async Task<ActionResult<List<ChannelActionStatusDto>>> SetChannelLabels(long id, [FromBody] List<LabeledAudioChannelDto> channels)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var action = await client.SetChannelLabels(channels.ToProto());
            return Ok(action.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error setting channel labels for instance {Id}", id);
            return StatusCode(500, "Error setting channel labels");
        }
    }
    
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/channels/labels")]
    public async Task<ActionResult<List<LabeledAudioChannelDto>>> GetChannelLabels(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var channels = await client.GetChannelLabels();
            return Ok(channels.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting channel labels for instance {Id}", id);
            // As with the channel list, a failure yields a 500, so callers see an error rather
            // than "no labels".
            return StatusCode(500, "Error retrieving channel labels");
        }
    }

    /// <summary>
    /// Lists the instance's output devices, while the output-device-streams routes below deal with
    /// the audio streams opened on those devices.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-devices")]
    public async Task<ActionResult<List<OutputAudioDeviceDto>>> GetOutputAudioDevices(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var devices = await client.GetOutputAudioDevices();
            return Ok(devices.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting output audio devices for instance {Id}", id);
            return StatusCode(500, "Error retrieving output audio devices");
        }
    }
    
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams")]
    public async Task<ActionResult<List<OutputDeviceDto>>> GetOutputDeviceAudioStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var devices = await client.GetOutputDeviceAudioStreams();
            return Ok(devices.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving output device audio streams");
        }
    }
    
    /// <summary>
    /// Returns the remote-channel mapping for every output device stream at once; the route below
    /// with a deviceId returns a single device's entry as one DTO instead of a list.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams/remote-channels")]
    public async Task<ActionResult<List<OutputDeviceAudioStreamsDto>>> GetRemoteChannelsToOutputDeviceAudioStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var devices = await client.GetRemoteChannelsToOutputDeviceAudioStreams();
            return Ok(devices.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting remote channels to output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error retrieving remote channels to output device audio streams");
        }
    }
    
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/output-device-streams/{deviceId:int}/remote-channels")]
    public async Task<ActionResult<OutputDeviceAudioStreamsDto>> GetRemoteChannelsToOutputDeviceAudioStream(long id, int deviceId)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client == null)
        {
            return NotFound();
        }

        try
        {
            // deviceId is passed straight from the route, and the route's :int constraint already
            // rejects non-integer values.
            var devices = await client.GetRemoteChannelsToOutputDeviceAudioStream(deviceId);
            return Ok(devices.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting remote channels to output device audio stream for instance {Id}, device {DeviceId}", id, deviceId);
            return StatusCode(500, "Error retrieving remote channels to output device audio stream");
        }
    }
    
    /// <summary>
    /// No body is read, so the only input sent to the instance is the call itself; the result is a
    /// list of per-device action statuses.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/output-device-streams")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> AddOutputDeviceAudioStreams(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var actions = await client.AddOutputDeviceAudioStreams();
            return Ok(actions.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error adding output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adding output device audio streams");
        }
    }
    
    /// <summary>
    /// The add and level-adjust endpoints share the RemoteChannelToOutputDeviceDto body type and
    /// differ only in which client call receives the converted list.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}/output-device-streams/remote-channels")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> AddRemoteChannelsToOutputDeviceAudioStreams(long id, [FromBody] List<RemoteChannelToOutputDeviceDto> channelAssociations)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var actions = await client.AddRemoteChannelsToOutputDeviceAudioStreams(channelAssociations.ToProto());
            return Ok(actions.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error adding remote channels to output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adding remote channels to output device audio streams");
        }
    }
    
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}/output-device-streams/remote-channels/level")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(long id, [FromBody] List<RemoteChannelToOutputDeviceDto> levelAdjust)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var actions = await client.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(levelAdjust.ToProto());
            return Ok(actions.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error adjusting level of remote channels to output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error adjusting level of remote channels to output device audio streams");
        }
    }
    
    /// <summary>
    /// This DELETE takes its associations from the request body and uses its own
    /// RemoveRemoteChannelFromOutputDeviceDto type instead of the add/adjust DTO.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/output-device-streams/remote-channels")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> RemoveRemoteChannelFromOutputDeviceAudioStreams(long id, [FromBody] List<RemoveRemoteChannelFromOutputDeviceDto> channelAssociations)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var actions = await client.RemoveRemoteChannelFromOutputDeviceAudioStreams(channelAssociations.ToProto());
            return Ok(actions.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error removing remote channels from output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error removing remote channels from output device audio streams");
        }
    }
    
    /// <summary>
    /// The level arrives as a bare integer in the body and is checked by the GainDb attribute; the
    /// response carries the level the instance returns, not an echo of dbLevel.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}/output-master-volume")]
    public async Task<ActionResult<int>> AdjustOutputMasterVolume(long id, [FromBody] [GainDb] int dbLevel)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var level = await client.AdjustOutputMasterVolume(dbLevel);
            return Ok(level);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error adjusting output master volume for instance {Id}", id);
            return StatusCode(500, "Error adjusting output master volume");
        }
    }
    
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/input-devices")]
    public async Task<ActionResult<List<InputAudioDeviceDto>>> GetInputAudioDevices(long id)
    {
        var client = _atherInstanceManager.GetClient(id);

        if (client== null)
        {
            return NotFound();
        }

        try
        {
            var devices = await client.GetInputAudioDevices();
            return Ok(devices.ToDto());
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error getting input audio devices for instance {Id}", id);
            return StatusCode(500, "Error retrieving input audio devices");
        }
    }

    /// <summary>
    /// Disconnect a mic by its slot, or disconnect a whole user (user PID) from every key.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<RemoteMicKillResultDto>> RemoteMicKill(long id, [FromBody] RemoteMicKillRequestDto dto)
    {
        // The operator name is taken from the authenticated user up front, because validation,
        // both log messages and the audit record all use it.
        var operatorName = RemoteMicKillCommand.OperatorName(User);
        // BuildAsync returns a null target together with an error text when the request is
        // invalid, so a bad request is refused before any instance is contacted.
        var (target, error) = await RemoteMicKillCommand.BuildAsync(_context, dto, operatorName, HttpContext.RequestAborted);
        if (target is null)
        {
            return BadRequest(error);
        }

        // The route id is not used directly: it is mapped to the instance currently serving it,
        // and every later lookup, log and audit entry uses servingId.
        var servingId = await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted);
        var client = _atherInstanceManager.GetClient(servingId);
        if (client is null)
        {
            return NotFound();
        }
        // The core's name is only for messages; when no row matches, it falls back to a generated
        // label, e.g. servingId 7 gives "Core 7".
        var coreName = await _context.AtherInstance
            .Where(i => i.Id == servingId)
            .Select(i => i.Name)
            .FirstOrDefaultAsync(HttpContext.RequestAborted) ?? $"Core {servingId}";

        // Declared outside the try so that only the remote call itself is guarded and the later
        // steps see the assigned response.
        RemoteMicKillResponse response;
        try
        {
            // The request-aborted token is passed through, so the call can be cancelled when the
            // HTTP client goes away.
            response = await client.WebUsers.RemoteMicKill(target.Request, HttpContext.RequestAborted);
        }
        catch (RpcException ex)
        {
            _logger.LogWarning(ex, "Remote mic kill of {Target} by {Operator} failed on instance {Id}",
                target.Description, operatorName, servingId);
            // RpcError turns the gRPC failure into the HTTP result, using the core name so the
            // caller sees which instance refused.
            return RemoteMicKillCommand.RpcError(ex, coreName);
        }

        // The response is mapped first so that the log line can report the killed user and key
        // counts.
        var result = RemoteMicKillCommand.ToDto(response, coreName);
        _logger.LogWarning("{Operator} mic killed {Target} via {Core}: {Users} user(s), {Keys} key(s)",
            operatorName, target.Description, coreName, result.KilledUsers, result.KilledKeys);
        // Auditing happens only on success, since a failed RPC has already returned above, and it
        // records the operator, the core, the target and the counts.
        await RemoteMicKillCommand.AuditAsync(HttpContext, operatorName, coreName, target, result,
            HttpContext.RequestAborted);

        return Ok(result);
    }

    /// <summary>
    /// Remove output device audio streams via grpc call to python backend
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}/output-device-streams")]
    public async Task<ActionResult<List<OutputDeviceActionStatusDto>>> RemoveOutputDeviceAudioStreams(long id,
        [FromBody] List<int> deviceIds)
    {
        // Same null-client check as the other actions, written without braces.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound();

        try
        {
            // Each id becomes one RemoveOutputDeviceAudio message in the same order; for example
            // [3, 5] sends DeviceId 3 then DeviceId 5, duplicates are passed along unchanged, and
            // an empty list sends an empty request.
            var removeProtoList = deviceIds.Select(deviceId => new RemoveOutputDeviceAudio { DeviceId = deviceId })
                .ToList();
            // If deviceIds were null, the Select above would throw inside the try, so the caller
            // would get the 500 response instead of a 400.
            var response = await client.RemoveOutputDeviceAudioStreams(removeProtoList);
            return Ok(response.ToDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error removing output device audio streams for instance {Id}", id);
            return StatusCode(500, "Error removing output device audio streams");
        }
    }
}
