/*
 * Serves HTTP endpoints for outbound streams and their destination addresses, which are stored
 * through the EF Core context, plus two actions that open and close a live activator stream on a
 * connected instance. Writes are checked before anything is saved. Stream create and update go
 * through ConcealmentMapping.Problem. Destination addresses sent to PostItem,
 * AddDestinationAddress or UpdateDestinationAddress go through SrtSettingsJsonHelper.IsValid.
 * Updates attach the posted entity as Modified and save, turning a concurrency exception into 404
 * when the row no longer exists. Deleting a stream also removes outbound destination audio
 * entities that share its session id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class OutboundStreamController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly AtherInstanceManager _instances;
    private readonly LiveStreamViewers _liveStreams;
    /// <summary>
    /// Key passed to both StartAsync and StopAsync so the two actions address the same live stream
    /// for an instance.
    /// </summary>
    private const string ActivatorsStream = "outbound-stream-activators";

    public OutboundStreamController(AppDbContext context, AtherInstanceManager atherInstanceManager,
        LiveStreamViewers liveStreamViewers)
    {
        _context = context;
        _instances = atherInstanceManager;
        _liveStreams = liveStreamViewers;
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StartActivatorsStream(long id)
    {
        // Only instances with a client available right now can be streamed; others get 404 before
        // LiveStreamViewers is called.
        if (_instances.GetClient(id) is null)
            return NotFound("Instance not found or offline.");

        // The two lambdas tell LiveStreamViewers how to make the instance client begin and end
        // sending activator data; when each runs is decided there.
        await _liveStreams.StartAsync(HttpContext, id, ActivatorsStream,
            c => c.StartOutboundStreamActivatorsStream(),
            c => c.StopOutboundStreamActivatorsStream());
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StopActivatorsStream(long id)
    {
        // Unlike the start action there is no online check here, so a stop request is passed on
        // even when the instance has no client.
        await _liveStreams.StopAsync(HttpContext, id, ActivatorsStream);
        return NoContent();
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<OutboundStreamModel>>> GetItems()
    {
        return await _context.OutboundStream.ToListAsync();
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<OutboundStreamModel>>> GetItemsByParentId(long id)
    {
        // Only this list action eager-loads DestinationAddresses; GetItems and GetItem query
        // without Include.
        return await _context.OutboundStream
            .Include(stream => stream.DestinationAddresses)
            .Where(stream => stream.AtherInstanceAudioNetworkConfigurationModelId == id)
            .ToListAsync();
    }

    [Authorize(Policy = "OutboundStreams_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<OutboundStreamModel>> GetItem(long id)
    {
        // SingleOrDefaultAsync throws rather than picking one if more than one row has this id.
        var outboundStream = await _context.OutboundStream
            .Where(os => os.Id == id)
            .SingleOrDefaultAsync();

        if (outboundStream is null)
        {
            return NotFound();
        }

        return outboundStream;
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPost]
    public async Task<ActionResult<OutboundStreamModel>> PostItem([FromBody] OutboundStreamModel outboundStreamItem)
    {
        var concealmentProblem = ValbeLia.Services.ConcealmentMapping.Problem(
            outboundStreamItem.PlcEnabled, outboundStreamItem.PlcFadeAfterLostPackets,
            outboundStreamItem.PlcRestoreAfterPackets, outboundStreamItem.PlcFadeMilliseconds,
            outboundStreamItem.PlcLtcEnabled, outboundStreamItem.PlcLtcChannel);
        if (concealmentProblem is not null)
            return BadRequest(concealmentProblem);

        // A null destination list counts as empty; the first destination with invalid SRT settings
        // ends the request with 400 and nothing is added.
        foreach (var destination in outboundStreamItem.DestinationAddresses ?? [])
        {
            if (!SrtSettingsJsonHelper.IsValid(destination.SrtSettingsJson, out var error))
                return BadRequest($"Invalid SRT settings: {error}");
        }

        // The provisioning time is always set here, overwriting any value in the request body.
        outboundStreamItem.ProvisionedAt = Utilities.ProvisionedAtNow();

        _context.OutboundStream.Add(outboundStreamItem);

        await _context.SaveChangesAsync();

        return CreatedAtAction(nameof(PostItem), new { id = outboundStreamItem.Id }, outboundStreamItem);
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPost]
    public async Task<ActionResult<OutboundStreamDestinationAddressModel>> AddDestinationAddress(
        [FromBody] OutboundStreamDestinationAddressModel destinationAddress)
    {
        if (!SrtSettingsJsonHelper.IsValid(destinationAddress.SrtSettingsJson, out var error))
            return BadRequest($"Invalid SRT settings: {error}");

        _context.OutboundStreamDestinationAddress.Add(destinationAddress);

        await _context.SaveChangesAsync();

        return CreatedAtAction(nameof(PostItem), new { id = destinationAddress.Id }, destinationAddress);
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpDelete]
    public async Task<IActionResult> RemoveDestinationAddress(long id)
    {
        var destinationAddress = await _context.OutboundStreamDestinationAddress.FindAsync(id);
        if (destinationAddress is null)
        {
            return NotFound();
        }

        _context.OutboundStreamDestinationAddress.Remove(destinationAddress);

        await _context.SaveChangesAsync();

        return NoContent();
    }

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> UpdateDestinationAddress(long id,
        [FromBody] OutboundStreamDestinationAddressModel destinationAddress)
    {
        // The route id and the body id must agree, otherwise 400 before any validation or database
        // work.
        if (id != destinationAddress.Id)
        {
            return BadRequest();
        }

        if (!SrtSettingsJsonHelper.IsValid(destinationAddress.SrtSettingsJson, out var error))
            return BadRequest($"Invalid SRT settings: {error}");

        // Marking the whole entity Modified writes every scalar column, so fields left out of the
        // body overwrite stored values with defaults.
        _context.Entry(destinationAddress).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure on a row that no longer exists becomes 404; any other
            // concurrency failure is rethrown.
            if (!DestinationAddressExists(id))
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

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] OutboundStreamModel outboundStreamItem)
    {
        if (id != outboundStreamItem.Id)
        {
            return BadRequest();
        }

        var concealmentProblem = ValbeLia.Services.ConcealmentMapping.Problem(
            outboundStreamItem.PlcEnabled, outboundStreamItem.PlcFadeAfterLostPackets,
            outboundStreamItem.PlcRestoreAfterPackets, outboundStreamItem.PlcFadeMilliseconds,
            outboundStreamItem.PlcLtcEnabled, outboundStreamItem.PlcLtcChannel);
        if (concealmentProblem is not null)
            return BadRequest(concealmentProblem);

        // The stored ProvisionedAt is read back without tracking, so clients cannot change it and
        // the read does not track a second instance with the same key. For example, if id 7 has no
        // row, this yields the default value, the update affects no rows, SaveChangesAsync raises
        // DbUpdateConcurrencyException, and OutboundStreamsItemExists(7) is false, so the result
        // is 404.
        outboundStreamItem.ProvisionedAt = await _context.OutboundStream.AsNoTracking().Where(i => i.Id == id)
            .Select(i => i.ProvisionedAt).FirstOrDefaultAsync();

        _context.Entry(outboundStreamItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!OutboundStreamsItemExists(id))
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

    [Authorize(Policy = "OutboundStreams_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var outboundStreamItem = await _context.OutboundStream.FindAsync(id);
        if (outboundStreamItem == null)
        {
            return NotFound();
        }

        _context.OutboundStream.Remove(outboundStreamItem);
        // SessionId is cast to uint to compare with the audio entity's session id; only outbound
        // destination entities of that session are selected, and the following SaveChangesAsync
        // commits the stream removal.
        _context.RemoveAudioEntities(_context.AudioEntity
            .Where(ae => ae.SessionId == (uint)outboundStreamItem.SessionId
                         && ae.AudioDirection == AudioDirection.Outbound
                         && ae.EntityType == AudioEntityType.OutboundDestination));

        await _context.SaveChangesAsync();

        return NoContent();
    }

    /// <summary>
    /// Synchronous existence check, used only after a concurrency exception to choose between 404
    /// and rethrowing.
    /// </summary>
    private bool OutboundStreamsItemExists(long id)
    {
        return _context.OutboundStream.Any(e => e.Id == id);
    }

    private bool DestinationAddressExists(long id)
    {
        return _context.OutboundStreamDestinationAddress.Any(e => e.Id == id);
    }
}
