/*
 * Lets API clients start and stop live diagnostic streams from a connected Ather instance,
 * covering logs, audio dB levels, automation events, SDP records and system info, and ask whether
 * the first four are active. Start actions first check that AtherInstanceManager has a client for
 * the id. They then hand LiveStreamViewers the current HttpContext, the instance id, a stream name
 * and a pair of start/stop callbacks. Stop actions pass the same name so the matching registration
 * is found, and state queries read the activity flag straight from the instance client. All
 * actions require the AtherInstances_Read policy and sit behind the RequiresOperableCore filter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]")]
[RequiresOperableCore]
public class AtherDiagnosticController(
    AtherInstanceManager atherInstanceManager,
    GrpcWorker grpcWorker,
    LiveStreamViewers liveStreamViewers,
    ILogger<AtherDiagnosticController> logger)
    : ControllerBase
{
    /// <summary>
    /// These names key the viewer registrations in LiveStreamViewers, so a stream's start and stop
    /// actions must use the same constant.
    /// </summary>
    private const string LogStream = "logs";
    private const string AudioDbLevelsStream = "audio-db-levels";
    private const string AutomationEventsStream = "automation-events";
    private const string SdpRecordsStream = "sdp-records";
    private const string SystemInfoStream = "system-info";

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/logs/start")]
    public async Task<ActionResult> StartLogStream(long id, [FromBody] StartLogStreamRequest request)
    {
        var client = atherInstanceManager.GetClient(id);
        // A missing client yields 404 before anything is registered with LiveStreamViewers.
        if (client == null) return NotFound("Instance not found or offline.");

        // The body may be absent, so a null request falls back to Warning, the same default
        // StartLogStreamRequest uses. The severity is converted once here and captured by the
        // start callback.
        var minSeverity = request?.MinSeverity ?? LogSeverity.Warning;
        var protoSeverity = Utilities.LogSeverityToProtoLogSeverity(minSeverity);

        // The callbacks take their client as the parameter c supplied by LiveStreamViewers; the
        // client fetched above serves only the existence check.
        await liveStreamViewers.StartAsync(HttpContext, id, LogStream,
            c => c.StartLogStream(protoSeverity),
            c => c.StopLogStream());
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/logs/stop")]
    public async Task<ActionResult> StopLogStream(long id)
    {
        // Stopping does not look up the client, so the request reaches LiveStreamViewers even when
        // the instance is unknown or offline.
        await liveStreamViewers.StopAsync(HttpContext, id, LogStream);
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/system-version")]
    public async Task<ActionResult<SystemVersionDto>> GetSystemVersion(long id)
    {
        var client = atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound("Instance not found or offline.");

        // The version reply is copied into the DTO field by field, and only major, minor and patch
        // are returned.
        var response = await client.GetSystemVersion();
        return Ok(new SystemVersionDto
        {
            Major = response.Major,
            Minor = response.Minor,
            Patch = response.Patch
        });
    }

    // ----- State queries -----

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/logs/state")]
    public ActionResult<StreamStateDto> GetLogStreamState(long id)
    {
        var client = atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound("Instance not found or offline.");

        // Active reflects the client's own stream flag, not whether the calling context has a
        // viewer registered.
        return Ok(new StreamStateDto { Active = client.IsLogStreamActive });
    }

    // ----- Audio DB Levels -----

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/audio-db-levels/start")]
    public async Task<ActionResult> StartAudioDbLevelsStream(long id)
    {
        // Only existence is checked here, since the callbacks receive their client from
        // LiveStreamViewers.
        if (atherInstanceManager.GetClient(id) == null)
            return NotFound("Instance not found or offline.");

        await liveStreamViewers.StartAsync(HttpContext, id, AudioDbLevelsStream,
            c => c.StartDbLevelsStream(),
            c => c.StopDbLevelsStream());
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/audio-db-levels/stop")]
    public async Task<ActionResult> StopAudioDbLevelsStream(long id)
    {
        await liveStreamViewers.StopAsync(HttpContext, id, AudioDbLevelsStream);
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/audio-db-levels/state")]
    public ActionResult<StreamStateDto> GetAudioDbLevelsStreamState(long id)
    {
        var client = atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound("Instance not found or offline.");

        return Ok(new StreamStateDto { Active = client.IsDbLevelsStreamActive });
    }

    // ----- Automation Events -----

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/automation-events/start")]
    public async Task<ActionResult> StartAutomationEventsStream(long id)
    {
        if (atherInstanceManager.GetClient(id) == null)
            return NotFound("Instance not found or offline.");

        await liveStreamViewers.StartAsync(HttpContext, id, AutomationEventsStream,
            c => c.StartAutomationEventsStream(),
            c => c.StopAutomationEventsStream());
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/automation-events/stop")]
    public async Task<ActionResult> StopAutomationEventsStream(long id)
    {
        await liveStreamViewers.StopAsync(HttpContext, id, AutomationEventsStream);
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/automation-events/state")]
    public ActionResult<StreamStateDto> GetAutomationEventsStreamState(long id)
    {
        var client = atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound("Instance not found or offline.");

        return Ok(new StreamStateDto { Active = client.IsAutomationEventsStreamActive });
    }

    // ----- SDP Records -----

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/sdp-records/start")]
    public async Task<ActionResult> StartSdpRecordsStream(long id)
    {
        if (atherInstanceManager.GetClient(id) == null)
            return NotFound("Instance not found or offline.");

        await liveStreamViewers.StartAsync(HttpContext, id, SdpRecordsStream,
            c => c.StartSdpRecordsStream(),
            c => c.StopSdpRecordsStream());
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/sdp-records/stop")]
    public async Task<ActionResult> StopSdpRecordsStream(long id)
    {
        await liveStreamViewers.StopAsync(HttpContext, id, SdpRecordsStream);
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}/sdp-records/state")]
    public ActionResult<StreamStateDto> GetSdpRecordsStreamState(long id)
    {
        var client = atherInstanceManager.GetClient(id);
        if (client == null)
            return NotFound("Instance not found or offline.");

        return Ok(new StreamStateDto { Active = client.IsSdpRecordsStreamActive });
    }

    // ----- System Info -----

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/system-info/start")]
    public async Task<ActionResult> StartSystemInfoStream(long id)
    {
        if (atherInstanceManager.GetClient(id) == null)
            return NotFound("Instance not found or offline.");

        // System info is driven by GrpcWorker per instance id rather than by the client, so these
        // callbacks take no parameter. The synchronous StartSystemInfoLive call is wrapped to
        // return a completed Task, which is what the start callback must produce.
        await liveStreamViewers.StartAsync(HttpContext, id, SystemInfoStream,
            () => { grpcWorker.StartSystemInfoLive(id); return Task.CompletedTask; },
            () => grpcWorker.StopSystemInfoLiveAsync(id),
            false);
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}/system-info/stop")]
    public async Task<ActionResult> StopSystemInfoStream(long id)
    {
        await liveStreamViewers.StopAsync(HttpContext, id, SystemInfoStream);
        return NoContent();
    }
}

public class StartLogStreamRequest
{
    /// <summary>
    /// Applies when a body is sent without MinSeverity; a missing body is handled separately in
    /// StartLogStream.
    /// </summary>
    public LogSeverity MinSeverity { get; set; } = LogSeverity.Warning;
}
