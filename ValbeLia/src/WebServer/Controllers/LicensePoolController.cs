/*
 * Maps HTTP calls about license pools onto LicensePoolService, which lists, saves and deletes
 * pools by configuration and cluster, and onto LicensePoolWorker, which rebalances allocations.
 * Saving a pool nudges the worker, while Rebalance runs a pass at once and reports its pool and
 * change figures along with the delivered and failed push results. Service results are copied into
 * DTOs here, and LicensePoolException is turned into a 404 or a 400 depending on the action.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.Authorization;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// API for inspecting and editing the license pool of audio network configurations.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class LicensePoolController(LicensePoolService pools, LicensePoolWorker worker): ControllerBase {

    /// <summary>
    /// Lists the pools of a configuration with their pressure and stated members.
    /// </summary>
    [Authorize(Policy = Permissions.AudioNetworkConfigurations.Read)]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<List<LicensePoolDto>>> GetPools(long configId, [FromQuery] bool probe = true, CancellationToken cancellationToken = default) {
        try {
            // probe comes from the query string, defaults to true when absent, and is passed
            // through to StatusAsync unchanged.
            var status = await pools.StatusAsync(configId, probe, cancellationToken);
            return status.Select(ToDto).ToList();
        }
        catch (LicensePoolException ex) {
            // Here a LicensePoolException is reported as 404, whereas SavePool maps the same
            // exception to 400.
            return NotFound(ex.Message);
        }
    }

    /// <summary>
    /// Saves one pool's quantities and headroom, then rebalances so the change reaches the
    /// instances without waiting for the next tick.
    /// </summary>
    [Authorize(Policy = Permissions.AudioNetworkConfigurations.Write)]
    [HttpPut("{configId:long}/{clusterId:long}")]
    public async Task<IActionResult> SavePool(long configId, long clusterId, [FromBody] SaveLicensePoolDto dto, CancellationToken cancellationToken) {
        try {
            // A body without Quantities is saved as an empty map rather than null, and Headroom is
            // passed on as sent.
            await pools.SaveAsync(
                configId,
                clusterId,
                dto.Quantities ?? new Dictionary<string, int>(),
                dto.Headroom,
                cancellationToken
            );
            // Nudge runs only after a successful save, so a rejected save does not trigger a
            // rebalance.
            worker.Nudge();
            return NoContent();
        }
        catch (LicensePoolException ex) {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// Removes a pool.
    /// </summary>
    [Authorize(Policy = Permissions.AudioNetworkConfigurations.Write)]
    [HttpDelete("{configId:long}/{clusterId:long}")]
    public async Task<IActionResult> DeletePool(long configId, long clusterId, CancellationToken cancellationToken) {
        // No exception is caught here, so anything DeleteAsync throws leaves the action. Otherwise
        // the result is always 204.
        await pools.DeleteAsync(configId, clusterId, cancellationToken);
        return NoContent();
    }

    /// <summary>
    /// Recomputes every allocation from current pressure and pushes the changes.
    /// </summary>
    [Authorize(Policy = Permissions.AudioNetworkConfigurations.Write)]
    [HttpPost("Rebalance")]
    public async Task<ActionResult<LicensePoolRebalanceDto>> Rebalance(CancellationToken cancellationToken) {
        // The whole pass is awaited, so the response reflects the rebalance and push that just
        // ran.
        var result = await worker.RebalanceNowAsync(cancellationToken);
        return new LicensePoolRebalanceDto {
            Pools = result.Pools,
            Changed = result.Changed,
            Delivered = result.Push.Delivered,
            Failed = result.Push.Failed
        };
    }

    /// <summary>
    /// Each dictionary is copied into a new one, so the DTO shares no maps with the status. A
    /// member with no Usage gets an empty InUse map, and only the InUse value of each PoolItemUse
    /// is kept.
    /// </summary>
    private static LicensePoolDto ToDto(LicensePoolStatus status) => new() {
        ClusterId = status.ClusterId,
        ClusterName = status.ClusterName,
        ConfigurationId = status.ConfigurationId,
        IsRunning = status.IsRunning,
        Quantities = status.Quantities.ToDictionary(q => q.Key, q => q.Value),
        Headroom = status.Headroom.ToDictionary(q => q.Key, q => q.Value),
        Items = status.Items.Select(i => new LicensePoolItemDto {
            Item = i.Item,
            Pool = i.Pool,
            Allocated = i.Allocated,
            InUse = i.InUse,
            Free = i.Free,
            Pressure = i.Pressure,
            Shortfall = i.Shortfall
        }).ToList(),
        Members = status.Members.Select(m => new LicensePoolMemberDto {
            InstanceId = m.InstanceId,
            Name = m.Name,
            Reported = m.Reported,
            Allocated = m.Allocated.ToDictionary(q => q.Key, q => q.Value),
            InUse = (m.Usage ?? new Dictionary<string, PoolItemUse>()).ToDictionary(u => u.Key, u => u.Value.InUse)
        }).ToList()
    };
}
