/*
 * Exposes create, read, update and delete endpoints for input device audio streams stored in
 * AppDbContext, each gated by a read or write authorization policy. Before anything is saved,
 * PostItem and PutItem run DirectOutProblem, which rejects direct out settings that lack a session
 * ID or destinations, or whose session ID collides with an outbound stream or another input's
 * direct out on the same junction. PutItem and DeleteItem also pass the stream's ownership key,
 * built by ChannelsOf, to AudioEntityOwnership before saving.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class InputDeviceAudioStreamController : ControllerBase
    {
        /// <summary>
        /// Injected by the constructor; every endpoint reads and stages its changes through this
        /// context, and each write endpoint commits them with its own SaveChangesAsync call.
        /// </summary>
        private AppDbContext _context;

        public InputDeviceAudioStreamController(AppDbContext context)
        {
            _context = context;
        }

        [Authorize(Policy = "InputDeviceAudioStream_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<InputDeviceAudioStreamModel>>> GetItems()
        {
            var items = await _context.InputDeviceAudioStream.ToListAsync();

            return items;
        }

        /// <summary>
        /// Lists every stream whose parent configuration id equals the route value, rather than
        /// looking up a stream by its own id as GetItem does.
        /// </summary>
        [Authorize(Policy = "InputDeviceAudioStream_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<InputDeviceAudioStreamModel>>> GetItemByParent(long id)
        {
            var item = await _context.InputDeviceAudioStream
                .Where(o => o.AtherInstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();

            if (item is null)
            {
                return NotFound();
            }

            return item;
        }

        [Authorize(Policy = "InputDeviceAudioStream_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<InputDeviceAudioStreamModel>> GetItem(long id)
        {
            // FindAsync looks up by primary key and returns an entity already tracked by this
            // context without querying the database.
            var item = await _context.InputDeviceAudioStream.FindAsync(id);

            if (item is null)
            {
                return NotFound();
            }

            return item;
        }

        // Returns the reason the item can't be kept as it is, or null when
        // the direct out settings are sound.
        private async Task<string?> DirectOutProblem(InputDeviceAudioStreamModel item)
        {
            // The checks run in order and the first failure is returned: for example, an enabled
            // item with session 0 and no destinations reports the missing session ID, not the
            // missing destinations.
            if (!item.DirectOutEnabled)
            {
                return null;
            }

            if (item.DirectOutSessionId <= 0)
            {
                return "Direct out needs a session ID.";
            }

            if (DirectOutDestination.Parse(item.DirectOutDestinationsJson).Count == 0)
            {
                return "Direct out needs at least one destination.";
            }

            // Session IDs only need to be unique within one junction, so both queries below filter
            // on the parent configuration id.
            var junction = item.AtherInstanceAudioNetworkConfigurationModelId;
            var session = item.DirectOutSessionId;

            var outboundUsesIt = await _context.OutboundStream.AnyAsync(
                o => o.AtherInstanceAudioNetworkConfigurationModelId == junction
                     && o.SessionId == session);

            if (outboundUsesIt)
            {
                return $"Session ID {session} is already used by an outbound stream.";
            }

            // Excludes the item's own Id, so an update that keeps its stored session doesn't
            // collide with itself; only inputs with direct out enabled count.
            var inputuIsUsed = await _context.InputDeviceAudioStream.AnyAsync(
                i => i.AtherInstanceAudioNetworkConfigurationModelId == junction
                     && i.Id != item.Id
                     && i.DirectOutEnabled
                     && i.DirectOutSessionId == session);

            if (inputuIsUsed)
            {
                return $"Session ID {session} is already used by another input's direct out.";
            }

            return null;
        }

        [Authorize(Policy = "InputDeviceAudioStream_Write")]
        [HttpPost]
        public async Task<ActionResult<InputDeviceAudioStreamModel>> PostItem([FromBody] InputDeviceAudioStreamModel InputDeviceAudioStreamItem)
        {
            // Validation runs before anything is staged, so a rejected item leaves the context
            // unchanged.
            if (await DirectOutProblem(InputDeviceAudioStreamItem) is {} problem)
            {
                return BadRequest(problem);
            }

            // Stamped before the insert so the stored row is already complete.
            InputDeviceAudioStreamItem.ProvisionedAt = Utilities.ProvisionedAtNow();

            _context.InputDeviceAudioStream.Add(InputDeviceAudioStreamItem);
            await _context.SaveChangesAsync();

            return CreatedAtAction("PostItem", new { id = InputDeviceAudioStreamItem.Id }, InputDeviceAudioStreamItem);
        }

        [Authorize(Policy = "InputDeviceAudioStream_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] InputDeviceAudioStreamModel InputDeviceAudioStreamItem)
        {
            // The route id must match the body's Id, because the body is what gets attached and
            // saved.
            if (id != InputDeviceAudioStreamItem.Id)
            {
                return BadRequest();
            }

            if (await DirectOutProblem(InputDeviceAudioStreamItem) is {} problem)
            {
                return BadRequest(problem);
            }

            // Keep the stored stamp instead of overwriting it with the
            // model binder's default.
            var current = await _context.InputDeviceAudioStream
                .AsNoTracking()
                .FirstOrDefaultAsync(i => i.Id == id);

            if (current is null)
            {
                return NotFound();
            }

            InputDeviceAudioStreamItem.ProvisionedAt = current.ProvisionedAt;

            // Gives AudioEntityOwnership the key of the stored row and the key of the incoming
            // item; the two differ only when the junction id or SessionId changed.
            await AudioEntityOwnership.FollowAsync(
                _context,
                ChannelsOf(current), ChannelsOf(InputDeviceAudioStreamItem));

            // Marking the body Modified writes every column from it; the earlier read used
            // AsNoTracking, so no second tracked instance with the same key blocks this attach.
            _context.Entry(InputDeviceAudioStreamItem).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure for a row that no longer exists becomes 404; any other
                // failure is rethrown.
                if (!InputDeviceAudioStreamsItemExists(id))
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

        [Authorize(Policy = "InputDeviceAudioStream_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var item = await _context.InputDeviceAudioStream.FindAsync(id);

            if (item is null)
            {
                return NotFound();
            }

            // Removal is only staged here; the SaveChangesAsync below persists it after the
            // ownership release for the same key has been awaited.
            _context.InputDeviceAudioStream.Remove(item);

            await AudioEntityOwnership.ReleaseAsync(_context, ChannelsOf(item));

            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Builds the ownership key from the junction id, the InputDevice entity type and
        /// SessionId, not DirectOutSessionId.
        /// </summary>
        private static AudioEntityOwnerKey ChannelsOf(InputDeviceAudioStreamModel s) =>
            new(s.AtherInstanceAudioNetworkConfigurationModelId,
                EntityType.InputDevice, (uint)s.SessionId);

        /// <summary>
        /// A synchronous existence check, used only by PutItem's concurrency handler.
        /// </summary>
        private bool InputDeviceAudioStreamsItemExists(long id)
        {
            return _context.InputDeviceAudioStream.Any(e => e.Id == id);
        }
    }
}
