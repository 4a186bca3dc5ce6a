/*
 * Exposes configuration drift for instances: one action returns the drift service's current
 * summaries, the other checks that the instance exists and then asks the service to compute its
 * diff.
 */
using System.Threading;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Drift;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class ConfigurationDriftController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly ConfigurationDriftService _drift;

    public ConfigurationDriftController(AppDbContext context, ConfigurationDriftService drift)
    {
        _context = context;
        _drift = drift;
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet]
    public IEnumerable<InstanceDriftSummary> GetSummaries()
    {
        return _drift.Summaries;
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{instanceId:long}")]
    public async Task<ActionResult<InstanceDriftResult>> GetDiff(long instanceId, [FromQuery] long? configurationId, CancellationToken cancellationToken)
    {
        // Checking first turns an unknown id into a 404 before any drift work starts.
        var exists = await _context.AtherInstance.AnyAsync(i => i.Id == instanceId, cancellationToken);
        if (!exists)
        {
            return NotFound();
        }

        // The request's cancellation token is passed through so an aborted request can stop the
        // computation, and forceRefresh is set on every call.
        var result = await _drift.ComputeAsync(_context, instanceId, configurationId, forceRefresh: true, cancellationToken);
        return result;
    }
}
