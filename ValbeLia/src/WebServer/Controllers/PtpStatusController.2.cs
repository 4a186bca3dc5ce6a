/*
 * Exposes PTP status over HTTP: a read of the injected PtpModel, plus start and stop of a push
 * stream for one instance. Streaming is handed to LiveStreamViewers, keyed by the HttpContext, the
 * instance id and a fixed stream name. The start call also supplies callbacks that start or stop
 * PTP streaming on that instance's client.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class PtpStatusController(
    AtherInstanceManager atherInstanceManager,
    LiveStreamViewers liveStreamViewers,
    PtpModel ptpModel): ControllerBase
{
    /// <summary>
    /// The same name is passed to StartAsync and StopAsync, so both calls refer to one stream.
    /// </summary>
    private const string PtpStream = "ptp-status";

    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public PtpModel GetStatus() => ptpModel;

    // Subscribes the calling connection to the engine's PTP status
    // push stream. Requires AtherInstances_Read because the stream
    // itself is labeled with an instance.
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StartPtpStream(long id)
    {
        // An unknown or offline instance returns 404 before anything is registered with
        // LiveStreamViewers.
        if (atherInstanceManager.GetClient(id) == null) return NotFound("Instance not found or offline.");
        await liveStreamViewers.StartAsync(
            HttpContext, id, PtpStream,
            c => c.StartPtpStream(),
            c => c.StopPtpStream());
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StopPtpStream(long id)
    {
        // Unlike start, no instance lookup happens here; the call returns NoContent whatever
        // StopAsync does.
        await liveStreamViewers.StopAsync(HttpContext, id, PtpStream);
        return NoContent();
    }
}
