using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// PTP/IEEE-1588 grandmaster status of the instances: the cached status model, and the
/// per-instance status stream (StartPtpStream / StopPtpStream) through the shared
/// <see cref="LiveStreamViewers"/> registry.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class PtpStatusController : ControllerBase
{
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly LiveStreamViewers _liveStreamViewers;
    private readonly PtpModel _ptpModel;

    /// <summary>
    /// One key shared by Start and Stop, so Stop addresses the viewer entry that Start registered.
    /// </summary>
    private const string PtpStream = "ptp-status";

    public PtpStatusController(AtherInstanceManager atherInstanceManager, LiveStreamViewers liveStreamViewers, PtpModel ptpModel)
    {
        _atherInstanceManager = atherInstanceManager;
        _liveStreamViewers = liveStreamViewers;
        _ptpModel = ptpModel;
    }

    /// <summary>
    /// The cached PTP status model.
    /// </summary>
    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public PtpModel GetStatus() => _ptpModel;

    /// <summary>Start the per-instance status push for this viewer.</summary>
    /// <param name="id">The AtherInstance id.</param>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StartPtpStream(long id)
    {
        // A null client means the instance is unknown or offline, so no viewer is registered for
        // it.
        if (_atherInstanceManager.GetClient(id) is null)
            return NotFound("Instance not found or offline.");

        // The registry receives both the start and the stop call for the instance's client.
        await _liveStreamViewers.StartAsync(HttpContext, id, PtpStream,
            client => client.StartPtpStream(),
            client => client.StopPtpStream());

        return NoContent();
    }

    /// <summary>Stop the per-instance status push for this viewer.</summary>
    /// <param name="id">The AtherInstance id.</param>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StopPtpStream(long id)
    {
        // There is no client lookup here, so this returns 204 even for an unknown or offline id.
        await _liveStreamViewers.StopAsync(HttpContext, id, PtpStream);

        return NoContent();
    }
}
