/*
 * Exposes REST endpoints for the network interfaces recorded for each Ather instance. Single-row
 * reads, instance listings, creation, replacement and deletion go straight through AppDbContext.
 * RefreshFromInstance runs in a fixed order: it looks up the instance row, checks operability with
 * AtherInstanceManager, opens a gRPC channel to the stored address, and lets
 * InstanceInventoryRefresher fetch the interfaces using the request's context. Reading requires
 * AtherInstances_Read, and each modifying action requires AtherInstances_Write.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Because the action name is in the route, deleting row 7 is DELETE
    /// api/AtherInstanceNetworkInterface/Delete/7.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AtherInstanceNetworkInterfaceController : ControllerBase
    {
        /// <summary>
        /// Shared by all actions and passed to the refresher, so both use a single unit of work per
        /// request.
        /// </summary>
        private readonly AppDbContext context;
        private readonly ILogger<AtherInstanceNetworkInterfaceController> _logger;
        /// <summary>
        /// Consulted only before a refresh, so stored rows stay readable and editable even while
        /// the instance is not operable.
        /// </summary>
        private readonly AtherInstanceManager atherInstanceManager;

        private readonly InstanceInventoryRefresher inventoryRefresher;

        public AtherInstanceNetworkInterfaceController(
            AppDbContext context,
            ILogger<AtherInstanceNetworkInterfaceController> logger,
            AtherInstanceManager atherInstanceManager,
            InstanceInventoryRefresher inventoryRefresher)
        {
            this.context = context;
            this._logger = logger;
            this.atherInstanceManager = atherInstanceManager;
            this.inventoryRefresher = inventoryRefresher;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{atherInstanceId:long}")]
        public async Task<ActionResult<IEnumerable<AtherInstanceNetworkInterfaceModel>>> GetByAtherInstanceId(long atherInstanceId)
        {
            // Returns 200 with an empty list when nothing matches, including for an instance id
            // that does not exist. Rows are sorted by IpAddress.
            var result = await context.AtherInstanceNetworkInterface
                .Where(x => x.AtherInstanceModelId == atherInstanceId)
                .OrderBy(x => x.IpAddress)
                .ToListAsync();
            return Ok(result);
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<AtherInstanceNetworkInterfaceModel>> Get(long id)
        {
            // A missing key yields 404, otherwise the entity itself is returned with 200.
            var item = await context.AtherInstanceNetworkInterface.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }
            return item;
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<AtherInstanceNetworkInterfaceModel>> Post([FromBody] AtherInstanceNetworkInterfaceModel item)
        {
            // Rejects the body with 400 when its AtherInstanceModelId names no stored instance.
            var atherInstance = await context.AtherInstance.FindAsync(item.AtherInstanceModelId);
            if (atherInstance == null)
            {
                return BadRequest("AtherInstance not found.");
            }
            // The key is reset so the database assigns it, whatever id the client sent.
            item.Id = null;
            context.AtherInstanceNetworkInterface.Add(item);
            await context.SaveChangesAsync();
            // Responds 201 with a Location that points at Get for the newly generated id.
            return CreatedAtAction(nameof(Get), new { id = item.Id }, item);
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> Put(long id, [FromBody] AtherInstanceNetworkInterfaceModel item)
        {
            // Both the route id and the body Id must be present and equal. A null body Id fails
            // this check.
            if (id != item.Id)
            {
                return BadRequest();
            }
            // Attaching as Modified updates all columns from the body without loading the existing
            // row first.
            context.Entry(item).State = EntityState.Modified;
            try
            {
                await context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // Turns an update that matched no row into 404 when the id is absent, and rethrows
                // when the row still exists.
                if (!await context.AtherInstanceNetworkInterface.AnyAsync(e => e.Id == id))
                {
                    return NotFound();
                }
                throw;
            }
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> Delete(long id)
        {
            var item = await context.AtherInstanceNetworkInterface.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }
            context.AtherInstanceNetworkInterface.Remove(item);
            await context.SaveChangesAsync();
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{atherInstanceId:long}")]
        public async Task<ActionResult<IEnumerable<AtherInstanceNetworkInterfaceModel>>> RefreshFromInstance(long atherInstanceId)
        {
            var instance = await context.AtherInstance.FindAsync(atherInstanceId);
            if (instance == null)
            {
                return NotFound();
            }

            // Version-mismatch gate
            if (!atherInstanceManager.IsOperable(atherInstanceId))
            {
                // Falls back to fixed text when there is no assessment or it has no Reason, and
                // responds with 409 and the code core_disabled.
                var cuMsg = atherInstanceManager.GetAssessment(atherInstanceId)?.Reason
                    ?? "This core is disabled due to a version mismatch with Admin.";
                return Conflict(new { error = "core_disabled", message = cuMsg });
            }

            try
            {
                using GrpcChannel channel = Utilities.CreateGrpcChannel(instance.GrpcUri);
                // The channel is disposed at the end of the try, and the call is cancelled if the
                // HTTP request is aborted.
                var refreshed = await inventoryRefresher.RefreshNetworkInterfacesAsync(
                    context, atherInstanceId, channel, false, HttpContext.RequestAborted);
                return Ok(refreshed);
            }
            catch (Exception ex)
            {
                // Any exception from connecting or refreshing becomes a generic 500. The log entry
                // keeps the instance id and the exception.
                _logger.LogError(ex, "Failed to refresh network interfaces from instance {AtherInstanceId}", atherInstanceId);
                return StatusCode(StatusCodes.Status500InternalServerError, "Failed to retrieve network interfaces from Ather instance.");
            }
        }
    }
}
