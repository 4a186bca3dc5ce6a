/*
 * Exposes create, read, update and delete endpoints for duplex streams stored through
 * AppDbContext, each guarded by a read or write authorization policy. Every write first passes
 * through Problem, which returns the first validation message or null, and only a null result lets
 * the stream be saved. A stream's session id ties it to audio entity rows on the same
 * configuration, which Channels finds. An update that changes the session id renumbers those rows,
 * and a delete removes them, in the same SaveChangesAsync call as the stream itself.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using System.Net;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class DuplexStreamController : ControllerBase
{
    /// <summary>
    /// Upper bound checked in Problem, so NumberOfChannels must be 1 through MaxChannels; 3 is
    /// rejected.
    /// </summary>
    public const int MaxChannels = 2;

    private AppDbContext _context;

    public DuplexStreamController(AppDbContext context)
    {
        _context = context;
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<DuplexStreamModel>>> GetItemsByParent(long id)
    {
        // Returns every stream whose configuration id equals id, so an unknown id gives an empty
        // list rather than NotFound.
        return await _context.DuplexStream
            .Where(d => d.AtherInstanceAudioNetworkConfigurationModelId == id)
            .ToListAsync();
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<DuplexStreamModel>> GetItem(long id)
    {
        DuplexStreamModel? item = await _context.DuplexStream.FindAsync(id);
        return item == null ? NotFound() : item;
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPost]
    public async Task<ActionResult<DuplexStreamModel>> PostItem([FromBody] DuplexStreamModel item)
    {
        string? problem = await Problem(item);
        if (problem != null)
        {
            return BadRequest(problem);
        }

        // The creation stamp is always set here, overwriting any value the client sent.
        item.ProvisionedAt = Utilities.ProvisionedAtNow();

        _context.DuplexStream.Add(item);
        await _context.SaveChangesAsync();
        return CreatedAtAction("PostItem", new { id = item.Id }, item);
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPut("{id:long}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] DuplexStreamModel item)
    {
        // The body entity is attached by its own key below, so the route id and the body id must
        // agree.
        if (id != item.Id)
        {
            return BadRequest();
        }

        // Read without tracking so that the context holds no instance with this key when item is
        // attached as Modified below, since EF Core refuses to track two instances with one key.
        DuplexStreamModel? stored = await _context.DuplexStream
            .AsNoTracking()
            .FirstOrDefaultAsync(d => d.Id == id);
        if (stored == null)
        {
            return NotFound();
        }

        string? problem = await Problem(item);
        if (problem != null)
        {
            return BadRequest(problem);
        }

        // Marking the whole entity Modified writes every property, so the stored creation stamp is
        // copied back in to keep it unchanged.
        item.ProvisionedAt = stored.ProvisionedAt;

        _context.Entry(item).State = EntityState.Modified;

        // Entities are looked up by the stored configuration and the old session id. For example,
        // changing session 5 to 7 moves entities with SessionId 5 to 7, and they are saved in the
        // same call as the stream.
        if (stored.SessionId != item.SessionId)
        {
            // The shared audio channels follow the stream to its new id.
            List<AudioEntityModel> channels = await Channels(stored.AtherInstanceAudioNetworkConfigurationModelId, stored.SessionId).ToListAsync();
            foreach (AudioEntityModel channel in channels)
            {
                channel.SessionId = (uint)item.SessionId;
            }
        }

        await _context.SaveChangesAsync();

        return NoContent();
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        DuplexStreamModel? item = await _context.DuplexStream.FindAsync(id);
        if (item == null)
        {
            return NotFound();
        }

        _context.DuplexStream.Remove(item);
        // The query for the stream's channels, matched on its configuration and session id, goes
        // to RemoveAudioEntities before the single save.
        _context.RemoveAudioEntities(Channels(item.AtherInstanceAudioNetworkConfigurationModelId, item.SessionId));
        await _context.SaveChangesAsync();

        return NoContent();
    }

    /// <summary>
    /// Builds a query without running it, for entities on configuration junctionId with this
    /// session id whose type and direction agree: input entities must be Input, output entities
    /// Output. The session id is cast to uint to compare with the entity column.
    /// </summary>
    private IQueryable<AudioEntityModel> Channels(long junctionId, long sessionId)
    {
        return _context.AudioEntity
            .Where(ae =>
                ae.AtherInstanceAudioNetworkConfigurationModelId == junctionId && ae.SessionId == (uint)sessionId &&
                ((ae.EntityType == AudioEntityTypes.DuplexStreamInput && ae.AudioDirection == AudioEntityDirection.Input) ||
                 (ae.EntityType == AudioEntityTypes.DuplexStreamOutput && ae.AudioDirection == AudioEntityDirection.Output)));
    }

    /// <summary>
    /// The checks run in order and return the first failure's message, and null means the item is
    /// valid. The port ranges include both ends, so 0 and 65535 pass and 65536 fails.
    /// </summary>
    private async Task<string?> Problem(DuplexStreamModel item)
    {
        if (string.IsNullOrWhiteSpace(item.StreamName))
        {
            return "A duplex stream needs a name.";
        }

        if (item.NumberOfChannels < 1 || item.NumberOfChannels > MaxChannels)
        {
            return "A duplex stream is mono or stereo: 1 or 2 channel pairs.";
        }

        if (!IPAddress.TryParse(item.ReceiveAddress, out _))
        {
            return "The receive address must be an IP address.";
        }

        if (!IPAddress.TryParse(item.SendAddress, out _))
        {
            return "The send destination must be an IP address.";
        }

        if (item.ReceivePort is < 0 or > 65535 || item.SendPort is < 0 or > 65535)
        {
            return "Ports run from 0 to 65535.";
        }

        if (!SrtSettingsJsonHelper.IsValid(item.ReceiveSrtSettingsJson, out string receiveError))
        {
            return "Invalid SRT settings on the receive side: " + receiveError;
        }

        if (!SrtSettingsJsonHelper.IsValid(item.SendSrtSettingsJson, out string sendError))
        {
            return "Invalid SRT settings on the send side: " + sendError;
        }

        long junction = item.AtherInstanceAudioNetworkConfigurationModelId;
        long session = item.SessionId;

        // A session id must be unique across duplex, inbound and outbound streams on one
        // configuration. Only the duplex check excludes item.Id, so an update that keeps its own
        // session id does not count as a clash.
        bool sessionTaken = await _context.DuplexStream.AnyAsync(d =>
            d.AtherInstanceAudioNetworkConfigurationModelId == junction &&
            d.SessionId == session &&
            d.Id != item.Id) ||
            await _context.InboundStream.AnyAsync(s => s.AtherInstanceAudioNetworkConfigurationModelId == junction && s.SessionId == session) ||
            await _context.OutboundStream.AnyAsync(s => s.AtherInstanceAudioNetworkConfigurationModelId == junction && s.SessionId == session);

        return sessionTaken
            ? $"Session id {session} is already used by another stream on this core."
            : null;
    }
}
