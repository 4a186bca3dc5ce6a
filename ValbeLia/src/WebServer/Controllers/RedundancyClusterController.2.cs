/*
 * Serves the redundancy clusters of one audio network configuration over REST. Reads query
 * AppDbContext without tracking and add the pool's remaining count from RedundancyClusterService.
 * Create and update both pass through Save into the service, and delete goes to the service
 * directly. RedundancyClusterException from the service becomes a 400 response carrying the
 * exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

// CRUD for the A/B redundancy clusters within each audio network
// configuration. Membership for each cluster — which instances are
// Active, Standby, and Witness — rides on the cluster itself.
[ApiController]
[Route("api/[controller]")]
public class RedundancyClusterController(AppDbContext context, RedundancyClusterService redundancy) : ControllerBase
{
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<RedundancyClustersDto>> GetClusters(long configId, CancellationToken cancellationToken)
    {
        // The existence check comes first, so an unknown configuration gives 404 rather than an
        // empty cluster list.
        if (!await context.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId, cancellationToken))
        {
            return NotFound();
        }

        // Ordering by name keeps the list order the same between calls.
        List<RedundancyClusterModel> clusters = await context.RedundancyCluster.AsNoTracking()
           .Where(c => c.AudioNetworkConfigurationModelId == configId)
           .OrderBy(c => c.Name)
           .ToListAsync(cancellationToken);

        return Ok(new RedundancyClustersDto
        {
            ConfigurationId = configId,
            Remaining = await redundancy.PoolRemainingAsync(configId, cancellationToken: cancellationToken),
            Clusters = clusters.Select(c => new RedundancyClusterDto
            {
                Id = c.Id!.Value,
                Name = c.Name,
                ActiveInstanceId = c.ActiveInstanceId,
                StandbyInstanceId = c.StandbyInstanceId,
                WitnessInstanceId = c.WitnessInstanceId,
                VirtualIp = c.VirtualIp,
                HoldMs = c.HoldMs,
            }).ToList(),
        });
    }

    // Creates a cluster in the configuration. Membership (Active /
    // Standby / Witness) rides on the request body.
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{configId:long}")]
    public Task<ActionResult<RedundancyClusterDto>> CreateCluster(
        long configId, [FromBody] RedundancyClusterDto dto, CancellationToken cancellationToken)
    {
        // Passes a null cluster id, while UpdateCluster passes the route id; that is the only
        // difference between the two paths.
        return Save(configId, null, dto, cancellationToken);
    }

    // Updates a cluster's name and membership.
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPut("{configId:long}/{clusterId:long}")]
    public Task<ActionResult<RedundancyClusterDto>> UpdateCluster(
        long configId, long clusterId, [FromBody] RedundancyClusterDto dto, CancellationToken cancellationToken)
    {
        return Save(configId, clusterId, dto, cancellationToken);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{configId:long}/{clusterId:long}")]
    public async Task<IActionResult> DeleteCluster(long configId, long clusterId, CancellationToken cancellationToken)
    {
        try
        {
            // Only RedundancyClusterException is mapped to 400; any other exception propagates out
            // of the action.
            await redundancy.DeleteAsync(configId, clusterId, cancellationToken);
            return NoContent();
        }
        catch (RedundancyClusterException ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// Shared by create and update. It hands the DTO's fields to the service, writes the saved id
    /// back into the DTO and returns it. Service rule failures become 400 with the message.
    /// </summary>
    private async Task<ActionResult<RedundancyClusterDto>> Save(
        long configId, long? clusterId, RedundancyClusterDto dto, CancellationToken cancellationToken)
    {
        try
        {
            // A missing name is sent as an empty string, so this call never passes null for it.
            RedundancyClusterModel cluster = await redundancy.SaveAsync(
                configId, clusterId, dto.Name ?? string.Empty,
                dto.ActiveInstanceId, dto.StandbyInstanceId, dto.WitnessInstanceId,
                dto.VirtualIp, dto.HoldMs, cancellationToken);

            // Only Id is copied from the saved model; every other field is echoed as the client
            // sent it.
            dto.Id = cluster.Id!.Value;
            return Ok(dto);
        }
        catch (RedundancyClusterException ex)
        {
            return BadRequest(ex.Message);
        }
    }
}
