/*
 * Exposes HTTP endpoints for the output audio device records kept per instance. Reads and CRUD go
 * straight to the database context, while RefreshFromInstance asks the live instance over gRPC for
 * its devices and hands the database update to the inventory refresher. Reads need the read
 * policy, and every write, refresh included, needs the write policy. Refresh first checks that the
 * instance row exists and that the manager reports it operable, so a disabled core gets a 409
 * without any gRPC attempt.
 */
using System;
using System.Collections.Generic;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;
using Google.Protobuf.WellKnownTypes;
using System.Linq;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AtherInstanceOutputAudioDeviceController : ControllerBase
    {
        private readonly AppDbContext _context;
        private readonly ILogger<AtherInstanceOutputAudioDeviceController> _logger;
        private readonly AtherInstanceManager _atherInstanceManager;
        private readonly InstanceInventoryRefresher _inventoryRefresher;

        public AtherInstanceOutputAudioDeviceController(
            AppDbContext context,
            ILogger<AtherInstanceOutputAudioDeviceController> logger,
            AtherInstanceManager atherInstanceManager,
            InstanceInventoryRefresher inventoryRefresher)
        {
            _context = context;
            _logger = logger;
            _atherInstanceManager = atherInstanceManager;
            _inventoryRefresher = inventoryRefresher;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{atherInstanceId:long}")]
        public async Task<ActionResult<IEnumerable<AtherInstanceOutputAudioDeviceModel>>> GetByAtherInstanceId(long atherInstanceId)
        {
            // Filters by owning instance and orders by DeviceId so the list comes back in a stable
            // order; an unknown instance id gives 200 with an empty list, not 404.
            var devices = await _context.AtherInstanceOutputAudioDevice
                .Where(x => x.AtherInstanceModelId == atherInstanceId)
                .OrderBy(x => x.DeviceId)
                .ToListAsync();

            return Ok(devices);
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<AtherInstanceOutputAudioDeviceModel>> Get(long id)
        {
            // FindAsync looks up by primary key and checks entities the context already tracks
            // before querying.
            var item = await _context.AtherInstanceOutputAudioDevice.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }
            return item;
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<AtherInstanceOutputAudioDeviceModel>> Post([FromBody] AtherInstanceOutputAudioDeviceModel item)
        {
            // The parent instance must exist, otherwise the request fails with 400 before anything
            // is tracked or saved.
            var instance = await _context.AtherInstance.FindAsync(item.AtherInstanceModelId);
            if (instance == null)
            {
                return BadRequest("AtherInstance not found.");
            }
            
            // Clearing Id lets the key be assigned on insert instead of being taken from the
            // request body.
            item.Id = null;
            _context.AtherInstanceOutputAudioDevice.Add(item);
            await _context.SaveChangesAsync();
            
            // Answers 201 with a Location that points at Get for the new Id, which
            // SaveChangesAsync has filled in.
            return CreatedAtAction(nameof(Get), new { id = item.Id }, item);
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> Put(long id, [FromBody] AtherInstanceOutputAudioDeviceModel item)
        {
            // Route id and body Id must match; a body with a null Id never equals the long route
            // id, so it also gets 400.
            if (id != item.Id)
            {
                return BadRequest();
            }

            // Attaches the body as a whole and marks every property modified, so all columns are
            // overwritten with the body's values, including ones the client left at defaults.
            _context.Entry(item).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency exception where no row with this id exists is reported as 404; if
                // the row is still there the exception is rethrown unchanged.
                if (!await _context.AtherInstanceOutputAudioDevice.AnyAsync(e => e.Id == id))
                {
                    return NotFound();
                }
                else
                {
                    throw;
                }
            }

            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> Delete(long id)
        {
            var item = await _context.AtherInstanceOutputAudioDevice.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }

            _context.AtherInstanceOutputAudioDevice.Remove(item);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{atherInstanceId:long}")]
        public async Task<ActionResult<IEnumerable<AtherInstanceOutputAudioDeviceModel>>> RefreshFromInstance(long atherInstanceId)
        {
            var atherInstance = await _context.AtherInstance.FindAsync(atherInstanceId);
            if (atherInstance == null)
            {
                return NotFound();
            }

            // An existing but inoperable instance gets 409 with code core_disabled and the
            // manager's reason, or the fixed fallback text when there is no assessment.
            if (!_atherInstanceManager.IsOperable(atherInstanceId))
            {
                var reason = _atherInstanceManager.GetAssessment(atherInstanceId)?.Reason ?? "This core is disabled due to a version mismatch with Admin.";
                return Conflict(new { code = "core_disabled", message = reason });
            }

            try
            {
                // The channel is disposed when the method exits, after the refresher has finished
                // with it.
                using var channel = Utilities.CreateGrpcChannel(atherInstance.GrpcUri);
                // The refresher gets this request's context, the instance id and the open channel,
                // and RequestAborted lets a client disconnect cancel the work; its returned list
                // is sent back as 200.
                var devices = await _inventoryRefresher.RefreshOutputAudioDevicesAsync(_context, atherInstanceId, channel, preserveOnEmpty: false, HttpContext.RequestAborted);
                return Ok(devices);
            }
            catch (Exception ex)
            {
                // Every exception, including cancellation from RequestAborted, is logged with the
                // instance id and turned into a 500 with a generic message.
                _logger.LogError(ex, "Failed to refresh output audio devices from instance {AtherInstanceId}", atherInstanceId);
                return StatusCode(500, "Failed to retrieve output audio devices from Ather instance.");
            }
        }
    }
}
