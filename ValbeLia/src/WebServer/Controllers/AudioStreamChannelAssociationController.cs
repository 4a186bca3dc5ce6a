/*
 * Exposes REST endpoints that list, read, create, update and delete audio stream channel
 * association records held in AppDbContext, each gated by a read or write authorization policy.
 * Reads query the AudioStreamChannelAssociation set directly, either whole, filtered by the
 * session id of the destination or source entity, or by primary key. Create and update first
 * replace any source and destination entities sent in the body with ones loaded by their ids,
 * reject ids that match nothing, and then run CheckCrossCore. That check consults IntrameshScope
 * only when the two entities belong to different network configurations, and the record is saved
 * only after every check passes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Serilog;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// The route includes the action name, so the two session lookups sharing the same template stay
/// distinct, e.g. api/AudioStreamChannelAssociation/GetItemBySourceSession/5.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class AudioStreamChannelAssociationController(AppDbContext context, ILogger<AudioStreamChannelAssociationController> logger) : ControllerBase
{
    /// <summary>
    /// Holds the primary-constructor context, which every action and both private helpers use for
    /// queries and saves.
    /// </summary>
    private AppDbContext _context = context;

    [Authorize(Policy = "AudioStreamChannelAssociation_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<AudioStreamChannelAssociationModel>>> GetItems()
    {
        // Returns every association without any filtering or paging.
        return await _context.AudioStreamChannelAssociation.ToListAsync();
    }

    [Authorize(Policy = "AudioStreamChannelAssociation_Read")]
    [HttpGet("{sessionId:long}")]
    public async Task<ActionResult<IEnumerable<AudioStreamChannelAssociationModel>>> GetItemByDestinationSessionId(long sessionId)
    {
        // Matches rows whose destination entity exists and carries this session id; the query runs
        // only at ToListAsync, and no match yields an empty list.
        var audioStreamChannelAssociationItem = _context.AudioStreamChannelAssociation.Where(o => o.DestinationEntity != null && o.DestinationEntity.SessionId == sessionId);

        if (audioStreamChannelAssociationItem == null)
        {
            return NotFound();
        }

        return await audioStreamChannelAssociationItem.ToListAsync();
    }

    [Authorize(Policy = "AudioStreamChannelAssociation_Read")]
    [HttpGet("{sessionId:long}")]
    public async Task<ActionResult<IEnumerable<AudioStreamChannelAssociationModel>>> GetItemBySourceSession(long sessionId)
    {
        // Same as the destination lookup, but matches on the source entity's session id.
        var audioStreamChannelAssociationItem = _context.AudioStreamChannelAssociation.Where(o => o.SourceEntity != null && o.SourceEntity.SessionId == sessionId);

        if (audioStreamChannelAssociationItem == null)
        {
            return NotFound();
        }

        return await audioStreamChannelAssociationItem.ToListAsync();
    }

    [Authorize(Policy = "AudioStreamChannelAssociation_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<AudioStreamChannelAssociationModel?>> GetItem(long id)
    {
        // FindAsync looks up by primary key, checking entities already tracked by the context
        // before querying.
        var audioStreamChannelAssociationItem = await _context.AudioStreamChannelAssociation.FindAsync(id);

        if (audioStreamChannelAssociationItem == null)
        {
            return NotFound();
        }

        return audioStreamChannelAssociationItem;
    }

    [Authorize(Policy = "AudioStreamChannelAssociation_Write")]
    [HttpPost]
    public async Task<ActionResult<AudioStreamChannelAssociationModel>> PostItem([FromBody] AudioStreamChannelAssociationModel audioStreamChannelAssociationItem)
    {
        // Discards navigation objects from the request body so the related entities always come
        // from the database via SourceEntityId and DestinationEntityId.
        audioStreamChannelAssociationItem.SourceEntity = null;
        audioStreamChannelAssociationItem.DestinationEntity = null;

        if (audioStreamChannelAssociationItem.SourceEntity == null)
        {
            audioStreamChannelAssociationItem.SourceEntity = await _context.AudioEntity.FindAsync(audioStreamChannelAssociationItem.SourceEntityId);

            if (audioStreamChannelAssociationItem.SourceEntity == null)
            {
                return BadRequest("Source entity not found");
            }
        }

        if (audioStreamChannelAssociationItem.DestinationEntity == null)
        {
            audioStreamChannelAssociationItem.DestinationEntity = await _context.AudioEntity.FindAsync(audioStreamChannelAssociationItem.DestinationEntityId);

            if (audioStreamChannelAssociationItem.DestinationEntity == null)
            {
                return BadRequest("Destination entity not found");
            }
        }

        // Runs only after both entities are loaded, since CheckCrossCore reads their configuration
        // ids and the source label.
        var error = await CheckCrossCore(audioStreamChannelAssociationItem.SourceEntity, audioStreamChannelAssociationItem.DestinationEntity);
        if (error != null)
        {
            return BadRequest(error);
        }

        _context.AudioStreamChannelAssociation.Add(audioStreamChannelAssociationItem);
        await _context.SaveChangesAsync();

        // The response carries the database-generated Id, which SaveChangesAsync fills in.
        return CreatedAtAction(nameof(PostItem), new { id = audioStreamChannelAssociationItem.Id }, audioStreamChannelAssociationItem);
    }

    [Authorize(Policy = "AudioStreamChannelAssociation_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] AudioStreamChannelAssociationModel audioStreamChannelAssociationItem)
    {
        // The id in the URL must match the body, otherwise a different row could be overwritten.
        if (id != audioStreamChannelAssociationItem.Id)
        {
            return BadRequest();
        }

        audioStreamChannelAssociationItem.SourceEntity = null;
        audioStreamChannelAssociationItem.DestinationEntity = null;

        if (audioStreamChannelAssociationItem.SourceEntity == null)
        {
            audioStreamChannelAssociationItem.SourceEntity = await _context.AudioEntity.FindAsync(audioStreamChannelAssociationItem.SourceEntityId);

            if (audioStreamChannelAssociationItem.SourceEntity == null)
            {
                return BadRequest("Source entity not found");
            }
        }

        if (audioStreamChannelAssociationItem.DestinationEntity == null)
        {
            audioStreamChannelAssociationItem.DestinationEntity = await _context.AudioEntity.FindAsync(audioStreamChannelAssociationItem.DestinationEntityId);

            if (audioStreamChannelAssociationItem.DestinationEntity == null)
            {
                return BadRequest("Destination entity not found");
            }
        }

        var error = await CheckCrossCore(audioStreamChannelAssociationItem.SourceEntity, audioStreamChannelAssociationItem.DestinationEntity);
        if (error != null)
        {
            return BadRequest(error);
        }

        // Attaching as Modified makes SaveChangesAsync update every column of the row from the
        // body, not only changed ones.
        _context.Entry(audioStreamChannelAssociationItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure caused by the row no longer existing becomes 404; any other
            // concurrency failure propagates.
            if (!AudioStreamChannelAssociationsItemExists(id))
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

    [Authorize(Policy = "AudioStreamChannelAssociation_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var audioStreamChannelAssociationItem = await _context.AudioStreamChannelAssociation.FindAsync(id);

        if (audioStreamChannelAssociationItem == null)
        {
            return NotFound();
        }

        // The row is loaded first so a missing id returns 404 rather than failing on save.
        _context.AudioStreamChannelAssociation.Remove(audioStreamChannelAssociationItem);
        await _context.SaveChangesAsync();

        return NoContent();
    }

    private bool AudioStreamChannelAssociationsItemExists(long id)
    {
        // Runs synchronously against the database; used only from the concurrency handler in
        // PutItem.
        return _context.AudioStreamChannelAssociation.Any(e => e.Id == id);
    }

    /// <summary>
    /// Returns null when the route is allowed, otherwise a message for a 400 response.
    /// </summary>
    private async Task<string?> CheckCrossCore(AudioEntityModel source, AudioEntityModel destination)
    {
        // Entities under the same configuration id need no further check, e.g. both with id 3
        // return null immediately.
        if (source.AtherInstanceAudioNetworkConfigurationModelId == destination.AtherInstanceAudioNetworkConfigurationModelId) return null; // not Cross Core

        // The scope is loaded for the destination's configuration, because it decides whether a
        // source from another configuration may be saved there.
        var scope = await IntrameshScope.LoadAsync(_context, destination.AtherInstanceAudioNetworkConfigurationModelId);
        return scope.CanSaveRemoteSource(source, out var msg) ? null : source.Label + " can't be routed here: " + msg + ".";
    }
}
