/*
 * Exposes REST endpoints under api/PanelKey/{action} for reading and editing panel keys and the
 * rows that link a key to an audio entity. Every action goes through the injected AppDbContext and
 * saves straight away, with no state kept between requests. Reads are open to anonymous callers,
 * while each write needs the PanelConfigurations_Write policy. Missing rows are answered with 404.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class PanelKeyController : ControllerBase
{
    /// <summary>
    /// Context injected by the framework; every action reads and saves through this one instance.
    /// </summary>
    AppDbContext _context;
    public PanelKeyController(AppDbContext context)
    {
        _context = context;
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<PanelKeyModel>>> GetItems()
    {
        // Loads every key with its Channels collection filled in, so callers get the channels
        // without a second request.
        return await _context.PanelKey
                .Include(key => key.Channels)
                .ToListAsync();
    }

    [AllowAnonymous]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<PanelKeyModel>>> GetItemByParent(long id)
    {
        // Filters keys by their owning configuration id; a configuration with no keys yields an
        // empty list.
        var configurationModel = await (from key in _context.PanelKey
                                        where  key.PanelConfigurationModelId == id
                                        select key)
                .Include(str => str.Channels) // Eagerly load the channels
                .ToListAsync();
            
            if (configurationModel == null)
            {
                return NotFound();
            }
            
            return configurationModel;
    }

    [AllowAnonymous]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<PanelKeyModel>> GetItem(long id)
    {
        // FindAsync looks up by primary key, and Channels is not loaded in this result.
        var Panel = await _context.PanelKey.FindAsync(id);

        if (Panel == null)
        {
            return NotFound();
        }

        return Panel;
    }

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<PanelKeyModel>> PostItem([FromBody] PanelKeyModel PanelKeyItem)
    {
        _context.PanelKey.Add(PanelKeyItem);
        await _context.SaveChangesAsync();

        // SaveChangesAsync has filled in the generated Id, so the 201 response carries the stored
        // key.
        return CreatedAtAction(nameof(PostItem), new { id = PanelKeyItem.Id }, PanelKeyItem);
    }

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] PanelKeyModel PanelKeyItem)
    {
        // The route id and the body Id must agree; for example, PUT .../5 with Id 6 returns 400.
        if (id != PanelKeyItem.Id)
        {
            return BadRequest();
        }

        // Marking the whole entity Modified makes EF write every property taken from the body, not
        // only the changed ones.
        _context.Entry(PanelKeyItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency error on a row that no longer exists is answered with 404; any other
            // cause is rethrown.
            if (!PanelKeyItemExists(id))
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

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var Panel = await _context.PanelKey.FindAsync(id);
        if (Panel == null)
        {
            return NotFound();
        }

        _context.PanelKey.Remove(Panel);
        await _context.SaveChangesAsync();

        return NoContent();
    }

    #region AudioEntity

    [AllowAnonymous]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<PanelKeyAudioEntityModel>>> GetAssociatedAudioEntity(long id)
    {
        // Returns the link rows for one panel key, each with its AudioEntity loaded.
        return await (from key in _context.PanelKeyAudioEntity
                      where key.PanelKeyModelId == id
                      select key)
                .Include(str => str.AudioEntity)
                .ToListAsync();
    }

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<bool>> AssociatedAudioEntity([FromBody] PanelKeyAudioEntityModel PanelKeyAudioEntityItem)
    {
        this._context.PanelKeyAudioEntity.Add(PanelKeyAudioEntityItem);
        await this._context.SaveChangesAsync();

        return true;
    }

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<ActionResult<bool>> RemoveAssociatedAudioEntity(long id)
    {
        // The id is the link row's own key, not the panel key's.
        var Panel = await _context.PanelKeyAudioEntity.FindAsync(id);

        if (Panel == null)
        {
            return NotFound();
        }

        _context.PanelKeyAudioEntity.Remove(Panel);
        await _context.SaveChangesAsync();

        return NoContent();
    }

    #endregion

    private bool PanelKeyItemExists(long id)
    {
        // Synchronous query, called only from the concurrency handler in PutItem.
        return _context.PanelKey.Any(e => e.Id == id);
    }
}
