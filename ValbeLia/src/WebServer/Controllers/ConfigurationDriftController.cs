/*
 * Reports configuration drift for instances, using ConfigurationDriftService. GetSummaries returns
 * the service's Summaries. GetDiff first checks that the instance exists, then asks the service to
 * compute that instance's result with refresh set, passing the optional configurationId through.
 */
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
    private AppDbContext _context;
    private ConfigurationDriftService _drift;

    public ConfigurationDriftController(AppDbContext context, ConfigurationDriftService drift)
    {
        _context = context;
        _drift = drift;
    }

    [Authorize(Policy = PermissionGroups.QuameniaInstances + Access.ReadSuffix)]
    [HttpGet]
    public IEnumerable<InstanceDriftSummary> GetSummaries()
    {
        // No database query is made here; the service's current Summaries are returned as they
        // are.
        return _drift.Summaries;
    }

    [Authorize(Policy = PermissionGroups.AudioNetworkConfigurations + Access.ReadSuffix)]
    [HttpGet("{instanceId:long}")]
    public async Task<ActionResult<InstanceDriftResult>> GetDiff(
        long instanceId,
        [FromQuery] long? configurationId,
        CancellationToken cancellationToken)
    {
        var exists = await _context.QuameniaInstance.AnyAsync(i => i.Id == instanceId, cancellationToken);
        if (exists == false)
        {
            return NotFound();
        }

        // The request's own context is handed to the service, and a missing configurationId is
        // passed on as null.
        return await _drift.ComputeAsync(_context, instanceId, configurationId, refresh: true, cancellationToken);
    }
}
