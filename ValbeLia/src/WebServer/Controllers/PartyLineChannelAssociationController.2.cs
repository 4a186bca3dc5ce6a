/*
 * Serves REST endpoints that list, read, create, update and delete associations linking a party
 * line to a talk and/or listen audio entity. Reads eagerly load the party line and both audio
 * entities. Writes check four things before anything is saved: at least one entity id is set, each
 * referenced entity exists and has an allowed type, and the party line exists. CheckCrossCore then
 * compares each entity's network configuration id with the line's and, on a mismatch, asks an
 * IntrameshScope, loaded at most once per call, whether that remote member may be saved.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class PartyLineChannelAssociationController : ControllerBase
{
    /// <summary>
    /// These entity types are accepted on either side of an association; any other type is rejected
    /// on write. The PostItem error messages list these names by hand, so they must be changed
    /// together with this set.
    /// </summary>
    private static readonly HashSet<EntityType> AllowedEntityTypes = new()
    {
        EntityType.InboundChannel,
        EntityType.OutboundChannel,
        EntityType.InputDevice,
        EntityType.OutputDevice,
        EntityType.AudioFileChannel,
        EntityType.ToneChannel,
        EntityType.SipChannel
    };

    private readonly AppDbContext _context;

    public PartyLineChannelAssociationController(AppDbContext context)
    {
        _context = context;
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<PartyLineChannelAssociationModel>>> GetItems()
    {
        // Loads the party line and both audio entities so the response carries them; a side whose
        // id is null has a null navigation.
        var list = await _context.PartyLineChannelAssociation
            .Include(a => a.PartyLine)
            .Include(a => a.TalkAudioEntity)
            .Include(a => a.ListenAudioEntity)
            .ToListAsync();
        return list;
    }

    /// <summary>
    /// The action name is part of the route, so this endpoint and GetItem can both take a long
    /// segment without clashing.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("{partyLineId:long}")]
    public async Task<ActionResult<IEnumerable<PartyLineChannelAssociationModel>>> GetItemsByPartyLineId(long partyLineId)
    {
        var list = await _context.PartyLineChannelAssociation
            .Include(a => a.PartyLine)
            .Include(a => a.TalkAudioEntity)
            .Include(a => a.ListenAudioEntity)
            .Where(a => a.PartyLineModelId == partyLineId)
            .ToListAsync();
        return list;
    }

    [Authorize(Policy = "PartyLines_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<PartyLineChannelAssociationModel>> GetItem(long id)
    {
        var item = await _context.PartyLineChannelAssociation
            .Include(a => a.PartyLine)
            .Include(a => a.TalkAudioEntity)
            .Include(a => a.ListenAudioEntity)
            .FirstOrDefaultAsync(a => a.Id == id);
        if (item == null)
            return NotFound();
        return item;
    }

    [Authorize(Policy = "PartyLines_Write")]
    [HttpPost]
    public async Task<ActionResult<PartyLineChannelAssociationModel>> PostItem([FromBody] PartyLineChannelAssociationModel item)
    {
        // Either side may be set alone, or both together; an association with neither is rejected.
        if (item.TalkAudioEntityModelId == null && item.ListenAudioEntityModelId == null)
            return BadRequest("At least one of Talk or Listen channel must be set.");

        if (item.TalkAudioEntityModelId.HasValue)
        {
            var talk = await _context.AudioEntity.FindAsync(item.TalkAudioEntityModelId.Value);
            if (talk == null)
                return BadRequest("Talk AudioEntity not found.");
            if (!AllowedEntityTypes.Contains(talk.EntityType))
                return BadRequest($"Talk entity type {talk.EntityType} is not allowed. Allowed: InboundChannel, OutboundChannel, InputDevice, OutputDevice, AudioFileChannel, ToneChannel, SipChannel.");
        }

        if (item.ListenAudioEntityModelId.HasValue)
        {
            var listen = await _context.AudioEntity.FindAsync(item.ListenAudioEntityModelId.Value);
            if (listen == null)
                return BadRequest("Listen AudioEntity not found.");
            if (!AllowedEntityTypes.Contains(listen.EntityType))
                return BadRequest($"Listen entity type {listen.EntityType} is not allowed. Allowed: InboundChannel, OutboundChannel, InputDevice, OutputDevice, AudioFileChannel, ToneChannel, SipChannel.");
        }

        // The party line is checked after the entities, so a request with both a bad entity and a
        // bad line reports the entity error.
        var line = await _context.PartyLine.FindAsync(item.PartyLineModelId);
        if (line == null)
            return BadRequest("PartyLine not found.");

        // FindAsync returns entities the context already tracks without a new query, so
        // CheckCrossCore reusing FindAsync does not repeat the lookups above.
        var crossCoreError = await CheckCrossCore(line, item);
        if (crossCoreError != null)
            return BadRequest(crossCoreError);

        _context.PartyLineChannelAssociation.Add(item);
        await _context.SaveChangesAsync();

        // Returns 201 with a Location pointing at GetItem for the id as it stands after
        // SaveChangesAsync.
        return CreatedAtAction(nameof(GetItem), new { id = item.Id }, item);
    }

    [Authorize(Policy = "PartyLines_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] PartyLineChannelAssociationModel item)
    {
        // A route id that differs from the body id gives a bare 400.
        if (id != item.Id)
            return BadRequest();
        if (item.TalkAudioEntityModelId == null && item.ListenAudioEntityModelId == null)
            return BadRequest("At least one of Talk or Listen channel must be set.");
        if (item.TalkAudioEntityModelId.HasValue)
        {
            var talk = await _context.AudioEntity.FindAsync(item.TalkAudioEntityModelId.Value);
            if (talk == null) return BadRequest("Talk AudioEntity not found.");
            if (!AllowedEntityTypes.Contains(talk.EntityType))
                return BadRequest($"Talk entity type {talk.EntityType} is not allowed.");
        }
        if (item.ListenAudioEntityModelId.HasValue)
        {
            var listen = await _context.AudioEntity.FindAsync(item.ListenAudioEntityModelId.Value);
            if (listen == null) return BadRequest("Listen AudioEntity not found.");
            if (!AllowedEntityTypes.Contains(listen.EntityType))
                return BadRequest($"Listen entity type {listen.EntityType} is not allowed.");
        }
        // Existence is checked only after entity validation, so an unknown id with invalid
        // entities gets 400 rather than 404.
        var existing = await _context.PartyLineChannelAssociation.FindAsync(id);
        if (existing == null)
            return NotFound();
        var line = await _context.PartyLine.FindAsync(item.PartyLineModelId);
        if (line == null) return BadRequest("PartyLine not found.");

        var crossCoreError = await CheckCrossCore(line, item);
        if (crossCoreError != null)
            return BadRequest(crossCoreError);

        // Only these four fields are copied onto the tracked row; any other property in the body
        // is ignored.
        existing.PartyLineModelId = item.PartyLineModelId;
        existing.TalkAudioEntityModelId = item.TalkAudioEntityModelId;
        existing.ListenAudioEntityModelId = item.ListenAudioEntityModelId;
        existing.ListenDbLevel = item.ListenDbLevel;
        await _context.SaveChangesAsync();
        return NoContent();
    }

    [Authorize(Policy = "PartyLines_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var item = await _context.PartyLineChannelAssociation.FindAsync(id);
        if (item == null)
            return NotFound();
        _context.PartyLineChannelAssociation.Remove(item);
        await _context.SaveChangesAsync();
        return NoContent();
    }

    /// <summary>
    /// Returns null when every set entity shares the line's network configuration or the scope
    /// allows it; otherwise it returns the first refusal. Example: with the line on configuration
    /// 3, talk on 3 and listen on 5, talk is skipped, and listen loads the scope for 3 and is
    /// judged by CanSaveRemoteMember.
    /// </summary>
    private async Task<string?> CheckCrossCore(PartyLineModel line, PartyLineChannelAssociationModel item)
    {
        var lineJunction = line.AtherInstanceAudioNetworkConfigurationModelId;
        IntrameshScope? mesh = null;
        foreach (var entityId in new[] { item.TalkAudioEntityModelId, item.ListenAudioEntityModelId })
        {
            if (entityId == null) continue;
            var entity = await _context.AudioEntity.FindAsync(entityId.Value);
            // A missing entity is skipped here because both callers have already rejected unknown
            // ids.
            if (entity == null || entity.AtherInstanceAudioNetworkConfigurationModelId == lineJunction) continue;
            // The scope is loaded only once some entity is on another configuration, and then
            // reused for the second entity.
            mesh ??= await IntrameshScope.LoadAsync(_context, lineJunction);
            if (!mesh.CanSaveRemoteMember(line, entity, out var why))
                return $"{entity.Label} can't join {line.Label}: {why}.";
        }
        return null;
    }
}
