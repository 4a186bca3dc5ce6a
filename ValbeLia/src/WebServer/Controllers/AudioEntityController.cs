/*
 * Serves HTTP endpoints for reading and editing audio channel entities held in the database
 * context. Reads allow anonymous callers and pass each result list through
 * DisabledConfigurationItems.MarkAsync before returning it. Writes need a signed-in user and check
 * a write policy taken from the entity's owner, which AudioEntityOwnership finds from the
 * configuration id, entity type and session id. SetChannels hands an owner's label list to
 * AudioEntityOwnership.SetChannelsAsync, while PutItem changes only one stored label.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class AudioEntityController : ControllerBase
{
    private AppDbContext _context;
    private IAuthorizationService _authorization;
    private ILogger<AudioEntityController> _logger;

    public AudioEntityController(AppDbContext context, IAuthorizationService authorization,
        ILogger<AudioEntityController> logger)
    {
        _context = context;
        _authorization = authorization;
        _logger = logger;
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<AudioEntityModel>>> GetItems()
    {
        var items = await _context.AudioEntity.ToListAsync();
        await DisabledConfigurationItems.MarkAsync(_context, items);

        return items;
    }

    [AllowAnonymous]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<AudioEntityModel>>> GetItemByParent(long id)
    {
        // Returns every channel whose parent configuration id matches the route id; no match
        // yields an empty list, not NotFound.
        var items = await _context.AudioEntity
            .Where(o => o.AtherInstanceAudioNetworkConfigurationModelId == id)
            .ToListAsync();
        await DisabledConfigurationItems.MarkAsync(_context, items);

        return items;
    }

    [AllowAnonymous]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<AudioEntityModel>> GetItem(long id)
    {
        var AudioEntityItem = await _context.AudioEntity.FindAsync(id);

        if (AudioEntityItem == null)
        {
            return NotFound();
        }

        await DisabledConfigurationItems.MarkAsync(_context, new List<AudioEntityModel> { AudioEntityItem });

        return AudioEntityItem;
    }

    [Authorize]
    [HttpPut]
    public async Task<ActionResult<IEnumerable<AudioEntityModel>>> SetChannels([FromBody] ChannelSetRequest request)
    {
        // Only entity types listed in ChannelDirections can have channels set here; other types
        // are rejected with a message that they come and go with their owning item.
        if (!AudioEntityOwnership.ChannelDirections.ContainsKey(request.EntityType))
        {
            return BadRequest($"{request.EntityType} entities are made and removed with the item they belong to.");
        }

        // Null labels skip this check, and length is measured after trimming, so 198 characters
        // padded with two spaces each side still pass.
        if (request.Labels.Any(l => l != null && l.Trim().Length > 200))
        {
            return BadRequest("A channel label can be at most 200 characters.");
        }

        var key = new AudioEntityOwnerKey(request.AtherInstanceAudioNetworkConfigurationModelId, request.EntityType,
            (uint)request.SessionId);
        var owner = await AudioEntityOwnership.FindAsync(_context, key);

        if (owner == null)
        {
            return NotFound($"Nothing on this core owns {request.EntityType} session {request.SessionId}. " +
                            "Save the item first.");
        }

        // The policy comes from the owner found above, so the permission needed depends on what
        // kind of item owns the session.
        var authorization = await _authorization.AuthorizeAsync(User, owner.WritePolicy);

        if (!authorization.Succeeded)
        {
            return Forbid();
        }

        var channels = await AudioEntityOwnership.SetChannelsAsync(_context, owner, request.Labels);
        _logger.LogInformation("{Owner} now has {Count} {Type} channel(s)", owner.Name, channels.Count,
            request.EntityType);

        return channels;
    }

    [Authorize]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] AudioEntityModel AudioEntityItem)
    {
        // The route id and body id must agree, so the body cannot redirect the update to another
        // row.
        if (id != AudioEntityItem.Id)
        {
            return BadRequest();
        }

        // Trimming first means a whitespace-only label becomes empty and is rejected, and the
        // trimmed form is what gets stored.
        var label = AudioEntityItem.Label?.Trim();

        if (string.IsNullOrEmpty(label) || label.Length > 200)
        {
            return BadRequest(
                "A channel needs a label of at most 200 characters.");
        }

        var stored = await _context.AudioEntity.FindAsync(id);

        if (stored == null)
        {
            return NotFound();
        }

        var owner = await AudioEntityOwnership.FindAsync(_context, AudioEntityOwnerKey.Of(stored));
        // If no owner is found for the stored entity, the general configuration write policy is
        // required instead.
        var policy =  owner?.WritePolicy ?? "AudioNetworkConfigurations_Write";

        var authorization = await _authorization.AuthorizeAsync(User, policy);

        if (!authorization.Succeeded)
        {
            return Forbid();
        }

        // Only Label is copied from the body; its other fields are ignored.
        stored.Label = label;

        // The entity returned by FindAsync is tracked, so this saves the label change without an
        // explicit Update.
        await _context.SaveChangesAsync();

        return NoContent();
    }
}
