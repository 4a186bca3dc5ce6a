/*
 * Serves HTTP endpoints that list, read, create, replace and delete tone channel records through
 * the Entity Framework context. Each action works directly on the ToneChannel set and saves within
 * the same request, so the injected context is the only shared state. Read actions require the
 * read policy and changing actions require the write policy. Deleting a channel also hands the
 * matching tone-channel audio entities in its session to the context before the save.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using System.Collections.Generic;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The route includes the action name, so GetItemsByParentId and GetItem can share the
    /// "{id:long}" template and still get distinct URLs, for example api/ToneChannel/GetItem/5.
    /// </summary>
    [Route("api/[controller]/[Action]")]
    [ApiController]
    public class ToneChannelController : ControllerBase
    {
        readonly AppDbContext _context;

        public ToneChannelController(AppDbContext context, AtherInstanceManager atherInstanceManager)
        {
            _context = context;
        }

        [Authorize(Policy = nameof(AppPermission.ToneChannels_Read))]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<ToneChannelModel>>> GetItems()
        {
            var items = await _context.ToneChannel.ToListAsync();
            return items;
        }

        [Authorize(Policy = nameof(AppPermission.ToneChannels_Read))]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<ToneChannelModel>>> GetItemsByParentId(long id)
        {
            // Filters by the parent audio network configuration id, so an unknown id returns an
            // empty list instead of 404.
            var items = await _context.ToneChannel.Where(tc => tc.AtherInstanceAudioNetworkConfigurationModelId == id).ToListAsync() ;
            return items;
        }

        [Authorize(Policy = nameof(AppPermission.ToneChannels_Read))]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<ToneChannelModel>> GetItem(long id)
        {
            // SingleOrDefaultAsync returns null when no row matches, and the check below turns
            // that into 404.
            var item = await _context.ToneChannel.Where(tc => tc.Id == id).SingleOrDefaultAsync();

            if (item == null)
            {
                return NotFound();
            }

            return item;
        }

        [Authorize(Policy = nameof(AppPermission.ToneChannels_Write))]
        [HttpPost]
        public async Task<ActionResult<ToneChannelModel>> PostItem([FromBody] ToneChannelModel toneChannelItem)
        {
            _context.ToneChannel.Add(toneChannelItem);
            await _context.SaveChangesAsync();

            return CreatedAtAction(nameof(PostItem), new { id = toneChannelItem.Id }, toneChannelItem);
        }

        [Authorize(Policy = nameof(AppPermission.ToneChannels_Write))]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] ToneChannelModel toneChannelItem)
        {
            // Rejects the request when the route id and the body id differ, before anything is
            // attached to the context.
            if (id != toneChannelItem.Id)
            {
                return BadRequest();
            }

            // Attach the entity to the context and mark it as modified
            _context.Entry(toneChannelItem).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure becomes 404 only when the row no longer exists, and any
                // other failure is rethrown.
                if (!ToneChannelItemExists(id))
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

        [Authorize(Policy = nameof(AppPermission.ToneChannels_Write))]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var toneChannelItem = await _context.ToneChannel.FindAsync(id);
            if (toneChannelItem == null)
            {
                return NotFound();
            }

            _context.ToneChannel.Remove(toneChannelItem);
            //remove audio entity
            //removeAudioEntity for tone channel
            _context.RemoveAudioEntities(_context.AudioEntity.Where(ae => ae.SessionId == (uint)toneChannelItem.SessionId && ae.EntityType == ValbeLia.Models.Enums.EntityType.ToneChannel));
            await _context.SaveChangesAsync();

            return NoContent();
        }

        private bool ToneChannelItemExists(long id)
        {
            // Synchronous existence check, used after a failed save to tell a missing row from a
            // real conflict.
            return _context.ToneChannel.Any(e => e.Id == id);
        }
    }
}
