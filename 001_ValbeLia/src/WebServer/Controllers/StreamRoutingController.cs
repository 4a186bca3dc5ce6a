using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class StreamRoutingController : ControllerBase
{
    private AppDbContext epc;
    public StreamRoutingController(AppDbContext context, AtherInstanceManager atherInstanceManager)
    {
        epc = context;
    }

    #region IncomingStream
    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<StreamRoutingIncomingStreamModel>>> GetIncomingStreams()
    {
        return await epc.StreamRoutingIncomingStream.ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<StreamRoutingIncomingStreamModel>>> GetIncomingStreamsByConfigId(long configId)
    {
        return await epc.StreamRoutingIncomingStream
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<StreamRoutingIncomingStreamModel>> GetIncomingStream(long id)
    {
        var streamRoutingIncomingStreamModel = await epc.StreamRoutingIncomingStream.FindAsync(id);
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
        epc.StreamRoutingIncomingStream.Add(item);
        await epc.SaveChangesAsync();

        return CreatedAtAction("GetIncomingStream", new { id = item.Id }, item);
    }


    [Authorize(Policy = "StreamRouting_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutIncomingStream(long id, StreamRoutingIncomingStreamModel item)
    {
        if (id != item.Id)
        {
            return BadRequest();
        }

        epc.Entry(item).State = EntityState.Modified;

        try
        {
            await epc.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await epc.StreamRoutingIncomingStream.AnyAsync(e => e.Id == id))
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
        var streamRoutingIncomingStreamModel = await epc.StreamRoutingIncomingStream.FindAsync(id);
        if (streamRoutingIncomingStreamModel == null)
        {
            return NotFound();
        }

        epc.StreamRoutingIncomingStream.Remove(streamRoutingIncomingStreamModel);
        await epc.SaveChangesAsync();

        return NoContent();
    }
    #endregion

    #region OutgoingStream
    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<StreamRoutingOutgoingStreamModel>>> GetOutgoingStreams()
    {
        return await epc.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<StreamRoutingOutgoingStreamModel>>> GetOutgoingStreamsByConfigId(long configId)
    {
        return await epc.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<StreamRoutingOutgoingStreamModel>> GetOutgoingStream(long id)
    {
        var outgoingStream = await epc.StreamRoutingOutgoingStream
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
        var model = dto.ToModel();

        epc.StreamRoutingOutgoingStream.Add(model);
        await epc.SaveChangesAsync();

        if (dto.DestinationAddresses != null && dto.DestinationAddresses.Count > 0 && model.Id.HasValue)
        {
            foreach (var a in dto.DestinationAddresses)
            {
                epc.StreamRoutingDestinationAddress.Add(new StreamRoutingDestinationAddressModel
                {
                    Id = null,
                    StreamRoutingOutgoingStreamModelId = model.Id.Value,
                    IpAddress = a.IpAddress,
                    Port = a.Port,
                    DestinationInterfaceAddress = a.DestinationInterfaceAddress
                });
            }
            await epc.SaveChangesAsync();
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

        epc.Entry(item).State = EntityState.Modified;

        try
        {
            await epc.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await epc.StreamRoutingOutgoingStream.AnyAsync(e => e.Id == id))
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
        epc.StreamRoutingDestinationAddress.Add(destinationAddress);
        await epc.SaveChangesAsync();
        return CreatedAtAction("GetOutgoingStream", new { id = destinationAddress.Id }, destinationAddress);
    }

    [Authorize(Policy = "StreamRouting_Write")]
    [HttpDelete]
    public async Task<IActionResult> RemoveDestinationAddress(long id)
    {
        var outgoingStreamDestinationModel = await epc.StreamRoutingDestinationAddress.FindAsync(id);
        if (outgoingStreamDestinationModel == null)
        {
            return NotFound();
        }

        epc.StreamRoutingDestinationAddress.Remove(outgoingStreamDestinationModel);
        await epc.SaveChangesAsync();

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

        epc.Entry(destinationAddress).State = EntityState.Modified;

        try
        {
            await epc.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await epc.StreamRoutingDestinationAddress.AnyAsync(e => e.Id == id))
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
        var s = await epc.StreamRoutingOutgoingStream
            .Include(s => s.DestinationAddresses)
            .FirstOrDefaultAsync(s => s.Id == id);

        if (s == null)
        {
            return NotFound();
        }

        if (s.DestinationAddresses != null)
        {
            epc.StreamRoutingDestinationAddress.RemoveRange(s.DestinationAddresses);
        }
        epc.StreamRoutingOutgoingStream.Remove(s);
        await epc.SaveChangesAsync();

        return NoContent();
    }
    #endregion

    #region Stream Mappings
    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<StreamChannelMappingModel>>> GetMappings()
    {
        return await epc.StreamChannelMapping.ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<StreamChannelMappingModel>>> GetMappingsByConfigId(long configId)
    {
        return await epc.StreamChannelMapping
            .Where(m => m.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    [Authorize(Policy = "StreamRouting_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<StreamChannelMappingModel>> GetMapping(long id)
    {
        var streamChannelMappingModel = await epc.StreamChannelMapping.FindAsync(id);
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
        epc.StreamChannelMapping.Add(item);
        await epc.SaveChangesAsync();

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

        epc.Entry(item).State = EntityState.Modified;

        try
        {
            await epc.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await epc.StreamChannelMapping.AnyAsync(e => e.Id == id))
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
        var streamChannelMappingModel = await epc.StreamChannelMapping.FindAsync(id);
        if (streamChannelMappingModel == null)
        {
            return NotFound();
        }

        epc.StreamChannelMapping.Remove(streamChannelMappingModel);
        await epc.SaveChangesAsync();

        return NoContent();
    }
    #endregion
}
