/*
 * Serves the partition endpoints. Each action first checks the caller through the access object
 * from this.Access(_context), either for administrator status or for write rights on one
 * partition, and then hands the work to PartitionService. Every write action reads the partition
 * back through One, so it answers in the same shape that GetItems lists. Run and DeleteItem turn
 * PartitionException and DbUpdateException into 409, 400 or 404 responses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The route includes the action name, so PutItem and SetInstances share the PUT template
    /// "{id:long}" but still resolve to different URLs.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class PartitionController : ControllerBase
    {
        private AppDbContext _context;

        private PartitionService _partitions;

        /// <summary>
        /// The section name passed to every CanWritePartitionAsync check in this controller.
        /// </summary>
        private const string Section = "AtherInstances";

        public PartitionController(AppDbContext context, PartitionService partitions)
        {
            _context = context;
            _partitions = partitions;
        }

        [Authorize]
        [HttpGet]
        public async Task<ActionResult<List<PartitionDto>>> GetItems(CancellationToken ct)
        {
            var access = this.Access(_context);
            var visible = await access.VisiblePartitionIdsAsync(ct);
            var writable = new HashSet<long>();
            // Write rights are checked one visible partition at a time. Each check is awaited
            // before the next one starts. For example, with visible {1, 2, 3} and write access
            // only on 2, writable ends up as {2}.
            foreach (var id in visible) if (await access.CanWritePartitionAsync(id, Section, ct)) writable.Add(id);
            // writable.Contains is passed as a predicate, so ListAsync can ask about write access
            // per partition id.
            var rows = await _partitions.ListAsync(visible, writable.Contains, ct);
            return Ok(rows);
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        [ProducesResponseType(409)]
        public async Task<ActionResult<PartitionDto>> PostItem([FromBody] PartitionSaveDto dto, CancellationToken ct)
        {
            // The policy alone is not enough here: creating a partition also requires an
            // administrator.
            if (!this.Access(_context).IsAdministrator) return Forbid();
            // Once created, the partition's new id is used to read it back through One.
            return await Run(async () => { var p = await _partitions.CreateAsync(dto, ct); return await One(p.Id!.Value, ct); });
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}")]
        [ProducesResponseType(409)]
        public async Task<ActionResult<PartitionDto>> PutItem(long id, [FromBody] PartitionSaveDto dto, CancellationToken ct)
        {
            // Updating needs write access to this particular partition rather than administrator
            // status.
            if (!await this.Access(_context).CanWritePartitionAsync(id, Section, ct)) return Forbid();
            return await Run(async () => { await _partitions.UpdateAsync(id, dto, ct); return await One(id, ct); });
        }

        // Replace the partition's membership.
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}")]
        [ProducesResponseType(409)]
        public async Task<ActionResult<PartitionDto>> SetInstances(long id, [FromBody] PartitionInstancesDto dto, CancellationToken ct)
        {
            if (!await this.Access(_context).CanWritePartitionAsync(id, Section, ct)) return Forbid();
            return await Run(async () => { await _partitions.SetInstancesAsync(id, dto.InstanceIds, ct); return await One(id, ct); });
        }

        // Administrator only: moves a single instance into the partition.
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}/{instanceId:long}")]
        [ProducesResponseType(409)]
        public async Task<ActionResult<PartitionDto>> AssignInstance(long id, long instanceId, CancellationToken ct)
        {
            // Assigning an instance is limited to administrators, even though SetInstances only
            // needs write access to the partition.
            if (!this.Access(_context).IsAdministrator) return Forbid();
            return await Run(async () => { await _partitions.AssignAsync(id, instanceId, ct); return await One(id, ct); });
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        [ProducesResponseType(409)]
        public async Task<IActionResult> DeleteItem(long id, CancellationToken ct)
        {
            if (!this.Access(_context).IsAdministrator) return Forbid();
            // Delete does not go through Run, because it returns NoContent instead of a partition.
            // A PartitionException that is not a conflict becomes 404 here, not the 400 that Run
            // gives.
            try { await _partitions.DeleteAsync(id, ct); return NoContent(); }
            catch (PartitionException e) when (e.Conflict) { return Conflict(new PartitionConflictDto { Message = e.Message, Blockers = e.Blockers }); }
            catch (PartitionException e) { return NotFound(new { message = e.Message }); }
        }

        // Instances that belong to no partition; only administrators get a non-empty list.
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<List<OrphanInstanceDto>>> GetOrphans(CancellationToken ct)
        {
            // Non-administrators get an empty 200 list rather than a Forbid.
            if (!this.Access(_context).IsAdministrator) return Ok(new List<OrphanInstanceDto>());
            return Ok(await _partitions.OrphansAsync(ct));
        }

        // Reports the conflicts that activating this configuration would cause.
        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{configurationId:long}")]
        public async Task<ActionResult<List<ActivationConflictDto>>> GetActivationConflicts(long configurationId, CancellationToken ct)
        {
            // Every PartitionException thrown by the conflict check is reported as 404.
            try { return Ok(await _partitions.ActivationConflictsAsync(configurationId, ct)); }
            catch (PartitionException e) { return NotFound(new { message = e.Message }); }
        }

        /// <summary>
        /// Lists just this id with a predicate that always returns true, so the row is built as
        /// writable, and takes the first element.
        /// </summary>
        private async Task<PartitionDto> One(long id, CancellationToken ct)
            => (await _partitions.ListAsync(new HashSet<long> { id }, _ => true, ct))[0];

        // Maps conflicts to 409 with the blocker list and other rejected saves to 400.
        private async Task<ActionResult<PartitionDto>> Run(Func<Task<PartitionDto>> action)
        {
            // The filtered conflict catch comes first. Without it, conflicts would fall into the
            // general catch and return 400. A DbUpdateException becomes a 409 with a message and
            // no blockers.
            try { return Ok(await action()); }
            catch (PartitionException e) when (e.Conflict)
            { return Conflict(new PartitionConflictDto { Message = e.Message, Blockers = e.Blockers }); }
            catch (PartitionException e) { return BadRequest(new { message = e.Message }); }
            catch (DbUpdateException) { return Conflict(new PartitionConflictDto { Message = "The partition changed while saving. Reload and try again." }); }
        }
    }
}
