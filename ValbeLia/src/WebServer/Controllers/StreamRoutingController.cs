/*
 * Exposes authenticated HTTP endpoints that read and write three kinds of stream routing records
 * through the injected database context: incoming streams, outgoing streams with their destination
 * addresses, and stream-to-channel mappings. Every read action needs the StreamRouting_Read policy
 * and every write action needs StreamRouting_Write. Each group follows the same pattern: list all,
 * list by configuration id, get one, create, replace and delete. Outgoing streams are the only
 * records loaded together with a child collection, so their create and delete paths handle the
 * destination address rows explicitly.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// The action name is part of the route, so GetIncomingStream and GetIncomingStreamsByConfigId,
/// whose templates are both a single long, still resolve to different URLs such as
/// api/StreamRouting/GetIncomingStream/5.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class StreamRoutingController : ControllerBase
{
    /// <summary>
    /// Request-scoped context shared by every action; each write action saves its own changes
    /// before returning.
    /// </summary>
    private AppDbContext _context;
    public StreamRoutingController(AppDbContext context, AtherInstanceManager atherInstanceManager)
    {
        _context = context;
    }

    #region IncomingStream
    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<StreamRoutingIncomingStreamModel>>> GetIncomingStreams()
    {
        // Returns every incoming stream with no filter or paging, so the response grows with the
        // table.
        return await _context.StreamRoutingIncomingStream.ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<StreamRoutingIncomingStreamModel>>> GetIncomingStreamsByConfigId(long configId)
    {
        // Filters on the foreign key to an audio network configuration; an unknown configId yields
        // an empty list rather than 404.
        return await _context.StreamRoutingIncomingStream
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<StreamRoutingIncomingStreamModel>> GetIncomingStream(long id)
    {
        // FindAsync looks up by primary key, returning an entity already tracked by the context
        // first, and null when no row matches.
        var streamRoutingIncomingStreamModel = await _context.StreamRoutingIncomingStream.FindAsync(id);
        if (streamRoutingIncomingStreamModel == null)
        {
            return NotFound();
        }
        return streamRoutingIncomingStreamModel;
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPost]
    public async Task<ActionResult<StreamRoutingIncomingStreamModel>> PostIncomingStream(StreamRoutingIncomingStreamModel item)
    {
        // The generated key is assigned during SaveChangesAsync, so item.Id is only usable after
        // the save; the 201 response points its Location header at GetIncomingStream with that id.
        _context.StreamRoutingIncomingStream.Add(item);
        await _context.SaveChangesAsync();

        return CreatedAtAction("GetIncomingStream", new { id = item.Id }, item);
    }


    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutIncomingStream(long id, StreamRoutingIncomingStreamModel item)
    {
        // Rejects a body whose Id differs from the route id, so a request cannot overwrite a
        // different row than its URL names.
        if (id != item.Id)
        {
            return BadRequest();
        }

        // Marking the detached body Modified makes SaveChangesAsync issue an UPDATE of every
        // column from the body, so fields the client omits are written as their defaults.
        _context.Entry(item).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency exception is raised when the UPDATE affects no rows; if the row no
            // longer exists that becomes 404, otherwise the error is rethrown to the caller.
            if (!await _context.StreamRoutingIncomingStream.AnyAsync(e => e.Id == id))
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

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteIncomingStream(long id)
    {
        var streamRoutingIncomingStreamModel = await _context.StreamRoutingIncomingStream.FindAsync(id);
        if (streamRoutingIncomingStreamModel == null)
        {
            return NotFound();
        }

        // Remove only marks the row as deleted; the DELETE is sent by the following save.
        _context.StreamRoutingIncomingStream.Remove(streamRoutingIncomingStreamModel);
        await _context.SaveChangesAsync();

        return NoContent();
    }
    #endregion

    #region OutgoingStream
    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<StreamRoutingOutgoingStreamModel>>> GetOutgoingStreams()
    {
        // Include loads each stream's DestinationAddresses in the same query, so the response
        // carries them.
        return await _context.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<StreamRoutingOutgoingStreamModel>>> GetOutgoingStreamsByConfigId(long configId)
    {
        return await _context.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<StreamRoutingOutgoingStreamModel>> GetOutgoingStream(long id)
    {
        // FirstOrDefaultAsync is used here because FindAsync cannot be combined with Include.
        var outgoingStream = await _context.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .FirstOrDefaultAsync(s => s.Id == id);

        if (outgoingStream == null)
        {
            return NotFound();
        }

        return outgoingStream;
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPost]
    public async Task<ActionResult<StreamRoutingOutgoingStreamModel>> PostOutgoingStream([FromBody] StreamRoutingOutgoingStreamDto dto)
    {
        // ToModel builds the stream entity from the request DTO; the DTO's DestinationAddresses
        // are added below as separate rows.
        var model = dto.ToModel();

        _context.StreamRoutingOutgoingStream.Add(model);
        // This first save gives model.Id its value, which the address rows need as their foreign
        // key.
        await _context.SaveChangesAsync();

        // Addresses are added only when the list is non-empty and the stream received an id; a
        // null or empty list leaves the stream with no destinations.
        if (dto.DestinationAddresses != null && dto.DestinationAddresses.Count > 0 && model.Id.HasValue)
        {
            foreach (var a in dto.DestinationAddresses)
            {
                // Id is null so the database generates each address key; all new rows are written
                // by one second save, after the stream row is already stored.
                _context.StreamRoutingDestinationAddress.Add(new StreamRoutingDestinationAddressModel
                {
                    Id = null,
                    StreamRoutingOutgoingStreamModelId = model.Id.Value,
                    IpAddress = a.IpAddress,
                    Port = a.Port,
                    DestinationInterfaceAddress = a.DestinationInterfaceAddress
                });
            }
            await _context.SaveChangesAsync();
        }

        return CreatedAtAction("GetOutgoingStream", new { id = model.Id }, model);
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutOutgoingStream(long id, StreamRoutingOutgoingStreamModel item)
    {
        if (id != item.Id)
        {
            return BadRequest();
        }

        // Only the stream row is marked Modified; setting the state on one entry does not attach
        // its DestinationAddresses, so address changes in the body are not saved here and go
        // through the address endpoints instead.
        _context.Entry(item).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // Same rule as the incoming stream update: a missing row gives 404, any other
            // concurrency failure is rethrown.
            if (!await _context.StreamRoutingOutgoingStream.AnyAsync(e => e.Id == id))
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

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPost]
    public async Task<ActionResult<StreamRoutingDestinationAddressModel>> AddDestinationAddress(StreamRoutingDestinationAddressModel destinationAddress)
    {
        // The body's StreamRoutingOutgoingStreamModelId is what links the new row to its outgoing
        // stream, as PostOutgoingStream sets it.
        _context.StreamRoutingDestinationAddress.Add(destinationAddress);
        await _context.SaveChangesAsync();
        return CreatedAtAction("GetOutgoingStream", new { id = destinationAddress.Id }, destinationAddress);
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpDelete]
    public async Task<IActionResult> RemoveDestinationAddress(long id)
    {
        var outgoingStreamDestinationModel = await _context.StreamRoutingDestinationAddress.FindAsync(id);
        if (outgoingStreamDestinationModel == null)
        {
            return NotFound();
        }

        _context.StreamRoutingDestinationAddress.Remove(outgoingStreamDestinationModel);
        await _context.SaveChangesAsync();

        return NoContent();
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> UpdateDestinationAddress(long id, StreamRoutingDestinationAddressModel destinationAddress)
    {
        if (id != destinationAddress.Id)
        {
            return BadRequest();
        }

        // Replaces every column of the address row with the body values, including its stream
        // foreign key, so an address can be moved to another stream this way.
        _context.Entry(destinationAddress).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await _context.StreamRoutingDestinationAddress.AnyAsync(e => e.Id == id))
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

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteOutgoingStream(long id)
    {
        // The addresses are loaded with the stream so they can be removed in the same save.
        var s = await _context.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .FirstOrDefaultAsync(s => s.Id == id);

        if (s == null)
        {
            return NotFound();
        }

        if (s.DestinationAddresses != null)
        {
            // Deleting the child rows explicitly before the parent lets one SaveChangesAsync
            // remove both, without relying on a cascade rule in the database.
            _context.StreamRoutingDestinationAddress.RemoveRange(s.DestinationAddresses);
        }
        _context.StreamRoutingOutgoingStream.Remove(s);
        await _context.SaveChangesAsync();

        return NoContent();
    }
    #endregion

    #region Stream Mappings
    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<StreamChannelMappingModel>>> GetMappings()
    {
        return await _context.StreamChannelMapping.ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<StreamChannelMappingModel>>> GetMappingsByConfigId(long configId)
    {
        // As with streams, a configuration with no mappings returns an empty list.
        return await _context.StreamChannelMapping
            .Where(m => m.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<StreamChannelMappingModel>> GetMapping(long id)
    {
        // Same primary-key lookup as GetIncomingStream; null becomes 404.
        var streamChannelMappingModel = await _context.StreamChannelMapping.FindAsync(id);
        if (streamChannelMappingModel == null)
        {
            return NotFound();
        }
        return streamChannelMappingModel;
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPost]
    public async Task<ActionResult<StreamChannelMappingModel>> PostMapping(StreamChannelMappingModel item)
    {
        // The mapping is stored as sent; the 201 response links to GetMapping with the newly
        // generated id.
        _context.StreamChannelMapping.Add(item);
        await _context.SaveChangesAsync();

        return CreatedAtAction("GetMapping", new { id = item.Id }, item);
    }


    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutMapping(long id, StreamChannelMappingModel item)
    {
        if (id != item.Id)
        {
            return BadRequest();
        }

        // Full overwrite of the mapping row, with the same route-id check before it and the same
        // 404-or-rethrow handling after.
        _context.Entry(item).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await _context.StreamChannelMapping.AnyAsync(e => e.Id == id))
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

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteMapping(long id)
    {
        var streamChannelMappingModel = await _context.StreamChannelMapping.FindAsync(id);
        if (streamChannelMappingModel == null)
        {
            return NotFound();
        }

        // The row is fetched first so that a missing id gives 404 instead of a failed delete.
        _context.StreamChannelMapping.Remove(streamChannelMappingModel);
        await _context.SaveChangesAsync();

        return NoContent();
    }
    #endregion
}
