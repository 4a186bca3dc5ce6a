/*
 * Redundancy clusters are served under their audio-network configuration, with read endpoints for
 * a configuration's clusters, Call Agent ownership among chosen cores, one core's role, and the
 * core currently active for its cluster. Create and update share Save, and delete follows the same
 * sequence. That sequence snapshots the cluster's stored members, lets RedundancyClusterService
 * make the change, reloads the gRPC access registry from the context, then restores inherited
 * access for every affected core. A RedundancyClusterException from the service becomes a 400
 * carrying its message. Any other exception propagates.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

// ==========================
// Redundancy clusters
// ==========================

/// <summary>
/// Redundancy clusters nested under their audio-network configuration: list / create / edit /
/// delete, the Call Agent warning, pool usage and the redundancy role of core instances.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class RedundancyClusterController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly RedundancyClusterService _redundancy;

    public RedundancyClusterController(AppDbContext context, RedundancyClusterService redundancy)
    {
        _context = context;
        _redundancy = redundancy;
    }

    /// <summary>The configuration's clusters with their pool usage.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<RedundancyClustersDto>> GetClusters(long configId, CancellationToken cancellationToken)
    {
        // An unknown configuration is a 404, while a known configuration with no clusters returns
        // an empty Clusters list.
        if (!await _context.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId, cancellationToken))
            return NotFound();

        // Read-only, untracked query ordered by name so the list comes back in a stable order.
        var clusters = await _context.RedundancyCluster.AsNoTracking()
            .Where(c => c.AudioNetworkConfigurationModelId == configId).OrderBy(c => c.Name)
            .ToListAsync(cancellationToken);
        return Ok(
            new RedundancyClustersDto
            {
                ConfigurationId = configId,
                Remaining = await _redundancy.PoolRemainingAsync(configId, null, cancellationToken),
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

    /// <summary>
    /// The names of the given cores that currently own Call Agents.
    /// </summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("CaWarning/{configId:long}")]
    public async Task<ActionResult<RedundancyCaWarningDto>> GetCaWarning(
        long configId,
        [FromQuery] long? activeInstanceId, [FromQuery] long? standbyInstanceId,
        [FromQuery] long? witnessInstanceId, CancellationToken cancellationToken)
    {
        if (!await _context.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId, cancellationToken))
            return NotFound();

        // Unset query values are dropped: active 5, standby absent, witness 9 gives cores {5, 9}.
        // With none given, the sequence is empty.
        var cores = new[] { activeInstanceId, standbyInstanceId, witnessInstanceId }.OfType<long>();
        return Ok(new RedundancyCaWarningDto
        {
            OwnCaCores = await RedundancyClusterService.OwnCaNamesAsync(_context, cores, cancellationToken),
        });
    }

    /// <summary>
    /// The redundancy role of one core instance (role/cluster/primary); all nulls when the
    /// core is not part of any cluster.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("Role/{instanceId:long}")]
    public async Task<ActionResult<InstanceRedundancyRoleDto>> GetRole(long instanceId, CancellationToken cancellationToken)
    {
        if (!await _context.AtherInstance.AnyAsync(i => i.Id == instanceId, cancellationToken))
            return NotFound();

        // When the core belongs to no cluster the role is null, and the null-conditional reads
        // leave every field of the response null.
        var role = await RedundancyClusterService.RoleOfAsync(_context, instanceId, cancellationToken);
        return Ok(new InstanceRedundancyRoleDto
        {
            Role = role?.Role,
            ClusterId = role?.ClusterId,
            ClusterName = role?.ClusterName,
            PrimaryInstanceId = role?.PrimaryInstanceId,
            PrimaryName = role?.PrimaryName,
        });
    }

    /// <summary>
    /// The core currently active for the cluster this core belongs to, with its name.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("Active/{instanceId:long}")]
    public async Task<ActionResult<ActiveRedundancyCoreDto>> GetActive(
        long instanceId, [FromServices] ActiveCoreResolver resolver,
        CancellationToken cancellationToken)
    {
        if (!await _context.AtherInstance.AnyAsync(i => i.Id == instanceId, cancellationToken))
            return NotFound();

        var active = await resolver.ResolveAsync(instanceId, cancellationToken);
        // The name lookup yields null when no instance has the resolved id. A missing or
        // whitespace-only name is reported as a null ActiveName below.
        var activeName = await _context.AtherInstance.AsNoTracking()
            .Where(i => i.Id == active.ActiveInstanceId)
            .Select(i => i.Name)
            .FirstOrDefaultAsync(cancellationToken);
        return Ok(new ActiveRedundancyCoreDto
        {
            ClusterId = active.ClusterId,
            ClusterName = active.ClusterName,
            ActiveInstanceId = active.ActiveInstanceId,
            ActiveName = string.IsNullOrWhiteSpace(activeName) ? null : activeName,
            Moved = active.Moved,
        });
    }

    /// <summary>Creates a cluster of the configuration.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{configId:long}")]
    public Task<ActionResult<RedundancyClusterDto>> CreateCluster(long configId, [FromBody] RedundancyClusterDto dto, CancellationToken cancellationToken)
        => Save(configId, null, dto, cancellationToken);

    /// <summary>Updates a cluster of the configuration.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPut("{configId:long}/{clusterId:long}")]
    public Task<ActionResult<RedundancyClusterDto>> UpdateCluster(long configId, long clusterId, [FromBody] RedundancyClusterDto dto, CancellationToken cancellationToken)
        => Save(configId, clusterId, dto, cancellationToken);

    /// <summary>Deletes a cluster of the configuration.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{configId:long}/{clusterId:long}")]
    public async Task<IActionResult> DeleteCluster(long configId, long clusterId, CancellationToken cancellationToken)
    {
        try
        {
            // Members are read before deleting, because afterwards the stored cluster is gone and
            // its former cores could no longer be found.
            var before = await StoredMembersAsync(clusterId, cancellationToken);
            await _redundancy.DeleteAsync(configId, clusterId, cancellationToken);
            // The registry is reloaded only after the service call returned without throwing, and
            // before access is restored.
            await ValbeLia.Security.GrpcAccessRegistry.ReloadAsync(_context, cancellationToken);
            // Only the former members need restoring here, since the cluster no longer has current
            // members.
            await RestoreInheritedAccessAsync(before, cancellationToken);
            return NoContent();
        }
        catch (RedundancyClusterException e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Create passes a null clusterId and update passes the route id. Otherwise both follow the
    /// same snapshot, save, reload and restore order.
    /// </summary>
    private async Task<ActionResult<RedundancyClusterDto>> Save(long configId, long? clusterId, RedundancyClusterDto dto, CancellationToken cancellationToken)
    {
        try
        {
            // Taken before saving so cores that leave the cluster in this edit still get their
            // inherited access revisited.
            var before = await StoredMembersAsync(clusterId, cancellationToken);
            // A missing name is passed on as an empty string. The controller itself checks none of
            // the fields.
            var saved = await _redundancy.SaveAsync(
                configId, clusterId, dto.Name ?? string.Empty,
                dto.ActiveInstanceId, dto.StandbyInstanceId, dto.WitnessInstanceId, dto.VirtualIp, dto.HoldMs,
                cancellationToken);
            await ValbeLia.Security.GrpcAccessRegistry.ReloadAsync(_context, cancellationToken);
            // Old and new members are combined: before [3, 7, 9] and saved [3, 8, 9] become 3, 7,
            // 9, 8 after de-duplication. Core 7, which left, and core 8, which joined, are both
            // revisited.
            await RestoreInheritedAccessAsync(before.Concat(RedundancyClusterService.MembersOf(saved)), cancellationToken);
            // The response is the request body with the stored id added, not a fresh read of the
            // saved cluster.
            dto.Id = saved.Id!.Value;
            return Ok(dto);
        }
        catch (RedundancyClusterException e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>The cores of a stored cluster; none for a new one.</summary>
    private async Task<List<long>> StoredMembersAsync(long? clusterId, CancellationToken cancellationToken)
    {
        // Untracked lookup; when no cluster matches, the result is an empty list, so a create
        // contributes no former members.
        var cluster = await _context.RedundancyCluster.AsNoTracking().FirstOrDefaultAsync(c => c.Id == clusterId, cancellationToken);
        return cluster is null ? [] : RedundancyClusterService.MembersOf(cluster).ToList();
    }

    /// <summary>
    /// Each core, the old members as well as the new, holds its primary's API key and CA in the
    /// trust table while it is a standby or witness, and none once it isn't.
    /// </summary>
    private async Task RestoreInheritedAccessAsync(IEnumerable<long> instanceIds, CancellationToken cancellationToken)
    {
        // Distinct keeps a core in both old and new lists from being processed twice. The awaits
        // run one after another because the calls share one DbContext, which does not allow
        // concurrent operations.
        foreach (var id in instanceIds.Distinct())
            await RedundancyClusterService.RestoreInheritedAccessAsync(_context, id, cancellationToken);
    }
}
