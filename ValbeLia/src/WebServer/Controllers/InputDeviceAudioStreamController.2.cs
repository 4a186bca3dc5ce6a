/*
 * Exposes create, read, update and delete endpoints over the InputDeviceAudioStream set of the
 * injected database context, each guarded by a read or write authorization policy. Reads return
 * every row, the rows under one parent configuration id, or a single row by key. Create stamps
 * ProvisionedAt on the server before inserting. Update keeps the stored ProvisionedAt and
 * overwrites the rest of the row. Delete removes the stream and its matching audio entities in one
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Routes include the action name, so endpoints are told apart by path segment, for example
    /// api/InputDeviceAudioStream/GetItem/5.
    /// </summary>
    [Route("api/[controller]/[Action]")]
    [ApiController]
    public class InputDeviceAudioStreamController : ControllerBase
    {
        /// <summary>
        /// Every action reads and saves through this one context, which the constructor receives.
        /// </summary>
        private readonly AppDbContext _context;

        public InputDeviceAudioStreamController(AppDbContext context)
        {
            this._context = context;
        }


        [Authorize(Policy = "InputDeviceAudioStream_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<InputDeviceAudioStreamModel>>> GetItems()
        {
            return await _context.InputDeviceAudioStream.ToListAsync();
        }

        [Authorize(Policy = "InputDeviceAudioStream_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<InputDeviceAudioStreamModel>>> GetItemByParent(long id) 
        {
            // The query is deferred and runs only at ToListAsync; a parent id with no streams
            // yields an empty list.
            var results = _context.InputDeviceAudioStream.Where(o => o.AtherInstanceAudioNetworkConfigurationModelId == id);
            if (results == null)
            {
                return NotFound();
            }

            return await results.ToListAsync();
        }

        [Authorize(Policy = "InputDeviceAudioStream_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<InputDeviceAudioStreamModel>> GetItem(long id)
        {
            // FindAsync looks up the primary key, checking entities the context already tracks
            // before querying the database.
            var inputDeviceAudioStreamItem = await _context.InputDeviceAudioStream.FindAsync(id);

            if (inputDeviceAudioStreamItem == null)
            {
                return NotFound();
            }

            return inputDeviceAudioStreamItem;
        }
        

        /// <summary>
        /// POST: api/InputDeviceAudioStream/PostItem
        /// Protobuf message is sent as JSON in the request body
        /// and converted to an object by the Asp.NET binding system
        /// https://azuresdkdocs.blob.core.windows.net/$web/dotnet/Google.Protobuf/3.25.2/api/Google.Protobuf.MessageExtensions.ToJson.html
        /// https://learn.microsoft.com/en-us/aspnet/core/web-api/?view=aspnetcore-8.0
        /// 
        /// Returned  as JSON
        /// </summary>
        [Authorize(Policy = "InputDeviceAudioStream_Write")]
        [HttpPost]
        public async Task<ActionResult<InputDeviceAudioStreamModel>> PostItem([FromBody] InputDeviceAudioStreamModel InputDeviceAudioStreamItem)
        {
            // The server sets ProvisionedAt itself, replacing any value the client sent.
            InputDeviceAudioStreamItem.ProvisionedAt = Utilities.ProvisionedAtNow();
            _context.InputDeviceAudioStream.Add(InputDeviceAudioStreamItem);
            await _context.SaveChangesAsync();

            return CreatedAtAction(nameof(PostItem), new { InputDeviceAudioStreamItem.Id }, InputDeviceAudioStreamItem);
        }

        /// <summary>
        /// PUT: api/InputDeviceAudioStream/PutItem/5
        /// Protobuf message is sent as JSON in the request body
        /// and converted to an object by the Asp.NET binding system
        /// https://azuresdkdocs.blob.core.windows.net/$web/dotnet/Google.Protobuf/3.25.2/api/Google.Protobuf.MessageExtensions.ToJson.html
        /// https://learn.microsoft.com/en-us/aspnet/core/web-api/?view=aspnetcore-8.0
        /// </summary>
        /// <returns>No content on success</returns>
        [Authorize(Policy = "InputDeviceAudioStream_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] InputDeviceAudioStreamModel InputDeviceAudioStreamItem)
        {
            // The route id must equal the body's Id; a PUT to PutItem/5 with Id 6 in the body
            // returns 400.
            if (id != InputDeviceAudioStreamItem.Id)
            {
                return BadRequest();
            }

            // The stored ProvisionedAt is read without tracking, so no second tracked instance
            // with the same key conflicts with attaching the incoming object below; if no row has
            // this id, the default value is used.
            InputDeviceAudioStreamItem.ProvisionedAt = await _context.InputDeviceAudioStream.AsNoTracking().Where(i => i.Id == id).Select(i => i.ProvisionedAt).FirstOrDefaultAsync();

            // Marking the entity Modified attaches it and writes every mapped column, so fields
            // the client left out are saved with whatever values the bound object holds.
            _context.Entry(InputDeviceAudioStreamItem).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency exception here is split in two: if the row no longer exists the
                // client gets 404, otherwise the exception is rethrown.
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

        /// <summary>
        /// DELETE: api/InputDeviceAudioStream/DeleteItem/5
        /// </summary>
        [Authorize(Policy = "InputDeviceAudioStream_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var InputDeviceAudioStreamItem = await _context.InputDeviceAudioStream.FindAsync(id);
            if (InputDeviceAudioStreamItem == null)
            {
                return NotFound();
            }

            // The stream removal and the audio entity removal below are only staged here; both are
            // committed by the single SaveChangesAsync that follows.
            _context.InputDeviceAudioStream.Remove(InputDeviceAudioStreamItem);

            // Only outbound entities of the local-input-device type that share this stream's
            // junction and session are removed. Other entities in the same session stay.
            _context.RemoveAudioEntities(
                _context.AudioEntity.Where(ae => ae.AtherInstanceAudioNetworkConfigurationModelId == InputDeviceAudioStreamItem.AtherInstanceAudioNetworkConfigurationModelId && ae.SessionId == InputDeviceAudioStreamItem.SessionId && ae.AudioDirection == AudioDirectionDto.Outbound && ae.EntityType == AudioEntityDto.Streamslocalinputdevice));

            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Runs a synchronous existence query on the database; PutItem's catch block uses it to
        /// decide between 404 and rethrowing.
        /// </summary>
        private bool InputDeviceAudioStreamsItemExists(long id)
        {
            return _context.InputDeviceAudioStream.Any(e => e.Id == id);
        }
    }
}
