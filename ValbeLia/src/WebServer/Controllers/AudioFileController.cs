/*
 * Exposes create, read, update and delete endpoints over the stored audio file records through
 * Entity Framework Core, with reads under the AudioFiles_Read policy and writes under
 * AudioFiles_Write. Each action works straight on the context's AudioFile set and saves at once.
 * Deleting a record also removes the audio entities of its session in the same save.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[Route("api/[controller]/[Action]")]
[ApiController]
public class AudioFileController(AppDbContext context, AtherInstanceManager atherInstanceManager) : ControllerBase
{
    private readonly AppDbContext _context = context;

    [Authorize(Policy = "AudioFiles_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<AudioFileModel>>> GetItems()
    {
        var items = await _context.AudioFile.ToListAsync();
        return items;
    }

    [Authorize(Policy = "AudioFiles_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<AudioFileModel>>> GetItemsByParentId(long id)
    {
        // Returns every record whose parent configuration id matches; no match gives an empty list
        // with 200, not NotFound.
        var item = await this._context.AudioFile.Where(af => af.AtherInstanceAudioNetworkConfigurationModelId == id).ToListAsync();
        return item;
    }

    [Authorize(Policy = "AudioFiles_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<AudioFileModel>> GetItem(long id)
    {
        // A missing id yields null and so a 404.
        var item = await _context.AudioFile.Where(af => af.Id == id).SingleOrDefaultAsync();

        if (item is null)
        {
            return NotFound();
        }

        return item;
    }

    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPost]
    public async Task<ActionResult<AudioFileModel>> PostItem(AudioFileModel audioFileItem)
    {
        _context.AudioFile.Add(audioFileItem);
        await _context.SaveChangesAsync();

        return CreatedAtAction(nameof(PostItem), new { id = audioFileItem.Id }, audioFileItem);
    }

    [Authorize(Policy = "AudioFiles_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, AudioFileModel audioFileItem)
    {
        // The route id must equal the body's Id, otherwise the update is refused before touching
        // the database.
        if (id != audioFileItem.Id)
            return BadRequest();

        // Attaches the incoming object and marks every property modified, so all columns are
        // written without loading the row first.
        _context.Entry(audioFileItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A save that updates no row raises this exception; re-querying tells a deleted row
            // (404) from a real conflict, which is rethrown.
            if (!AudioFileItemExists(id))
                return NotFound();
            else
                throw;
        }

        return NoContent();
    }

    [Authorize(Policy = "AudioFiles_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var audioFileItem = await _context.AudioFile.FindAsync(id);
        if (audioFileItem is null)
        {
            return NotFound();
        }

        _context.AudioFile.Remove(audioFileItem);
        // Queues removal of the AudioFileChannel entities sharing the file's session id, cast to
        // uint to match that column, so the save below commits them together with the file's
        // removal.
        _context.RemoveAudioEntities(
            _context.AudioEntity.Where(
                ae => ae.SessionId == (uint)audioFileItem.SessionId &&
                ae.EntityType == ValbeLia.Models.Enums.EntityType.AudioFileChannel));
        await _context.SaveChangesAsync();
        return NoContent();
    }

    private bool AudioFileItemExists(long id)
    {
        return _context.AudioFile.Any(e => e.Id == id);
    }
}
