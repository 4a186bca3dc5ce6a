/*
 * Exposes packet forwarding streams and their destination addresses as an HTTP API over the EF
 * Core database context, with separate read and write authorization policies. Reads load each
 * stream together with its destination addresses. Writes first check any SRT settings JSON through
 * InvalidSrtSettings, then check the codec and loss-concealment combination, then apply license
 * enforcement, and only then save. Creating a stream takes two saves: the stream goes first to
 * obtain its Id, then its destinations are saved against that Id. Updates attach the body as a
 * modified entity and turn a concurrency failure into 404 when the row no longer exists.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class PacketForwardingController : ControllerBase
{
    /// <summary>
    /// Database context shared by every action; changes stay tracked between steps and are written
    /// only when SaveChangesAsync runs.
    /// </summary>
    private readonly AppDbContext context;

    public PacketForwardingController(AppDbContext context, AtherInstanceManager atherInstanceManager)
    {
        this.context = context;
    }

    [HttpGet]
    [Authorize(Policy = "PacketForwarding_Read")]
    public async Task<ActionResult<IEnumerable<PacketForwardingStreamModel>>> GetItems()
    {
        // Include loads the destination addresses, so each returned stream carries its addresses
        // rather than an unloaded collection.
        return await context.PacketForwardingStream
            .Include(p => p.DestinationAddresses)
            .ToListAsync();
    }

    [HttpGet("{configId:long}")]
    [Authorize(Policy = "PacketForwarding_Read")]
    public async Task<ActionResult<IEnumerable<PacketForwardingStreamModel>>> GetItemsByConfigId(long configId)
    {
        // Keeps only the streams that belong to the given audio network configuration; an unknown
        // id yields an empty list, not 404.
        return await context.PacketForwardingStream
            .Include(p => p.DestinationAddresses)
            .Where(p => p.AtherInstanceAudioNetworkConfigurationModelId == configId)
            .ToListAsync();
    }

    // GET api/packetforwarding/GetItem/5
    [HttpGet("{id:long}")]
    [Authorize(Policy = "PacketForwarding_Read")]
    public async Task<ActionResult<PacketForwardingStreamModel>> GetItem(long id)
    {
        var item = await context.PacketForwardingStream
            .Include(p => p.DestinationAddresses)
            .FirstOrDefaultAsync(p => p.Id == id);

        // A missing id gives 404 rather than a 200 with an empty body.
        if (item == null) return NotFound();

        return item;
    }

    // POST api/packetforwarding/PostItem
    /// <summary>
    /// Creates a new packet forwarding stream.
    /// </summary>
    [HttpPost]
    [Authorize(Policy = "PacketForwarding_Write")]
    public async Task<ActionResult<PacketForwardingStreamModel>> PostItem([FromBody] PacketForwardingStreamDto dto)
    {
        // The source SRT JSON is checked first, then each destination's in order; the first
        // invalid one returns 400 before anything is built or saved.
        var sourceSrt = InvalidSrtSettings(dto.SourceAddress.SrtSettingsJson);
        if (sourceSrt != null) return sourceSrt;
        // A null destination list is treated as empty, so only the source is checked.
        foreach (var destination in dto.DestinationAddresses ?? new List<RemoteAddressDto>())
        {
            var destinationSrt = InvalidSrtSettings(destination.SrtSettingsJson);
            if (destinationSrt != null) return destinationSrt;
        }

        var item = dto.ToModel();

        // Reject contradictory codec/loss-concealment combinations.
        var plcProblem = item.PacketLossConcealmentProblem();
        if (plcProblem != null) return BadRequest(plcProblem);

        // The provision timestamp is always set by the server on create, whatever the client sent.
        item.ProvisionedAt = Utilities.ProvisionedAtNow();

        // License: enforce the cap on save.
        (item.Enabled, item.DisabledByLicense) = LicenseCapabilityEnforcer.OnSave(item.Enabled, false);

        // The stream is saved alone first so that the database assigns item.Id, which the
        // destination rows below need as their foreign key.
        context.PacketForwardingStream.Add(item);
        await context.SaveChangesAsync();

        // If destination addresses provided, persist them using typed properties
        if (dto.DestinationAddresses != null && dto.DestinationAddresses.Count > 0 && item.Id.HasValue)
        {
            foreach (var destination in dto.DestinationAddresses)
            {
                // Protocol and TCP role are stored as strings, converted from the DTO's typed
                // values.
                context.PacketForwardingDestinationAddress.Add(new PacketForwardingDestinationAddressModel
                {
                    Id = null,
                    PacketForwardingStreamModelId = item.Id!.Value,
                    IpAddress = destination.IpAddress,
                    Port = destination.Port,
                    DestinationInterfaceAddress = destination.DestinationInterfaceAddress,
                    TransportProtocol = Utilities.TransportProtocolToString(destination.TransportProtocol),
                    TcpRole = Utilities.TcpRoleToString(destination.TcpRole),
                    SrtSettingsJson = destination.SrtSettingsJson
                });
            }
            await context.SaveChangesAsync();
        }

        // Returns 201 with a Location that points at GetItem for the new stream id.
        return CreatedAtAction("GetItem", new { id = item.Id }, item);
    }

    /// <summary>
    /// Updates a packet forwarding stream (PUT).
    /// </summary>
    [Authorize(Policy = "PacketForwarding_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] PacketForwardingStreamModel item)
    {
        // The route id must match the body id, or the request is rejected with 400 before any
        // database access.
        if (id != item.Id) return BadRequest();
        var sourceSrt = InvalidSrtSettings(item.SrtSettingsJson);
        if (sourceSrt != null) return sourceSrt;

        // Reject contradictory codec/loss-concealment combinations up front.
        var plcProblem = item.PacketLossConcealmentProblem();
        if (plcProblem != null) return BadRequest(plcProblem);

        // Never clobber the provision timestamp or the license-enforcement flag from the
        // client: read them off the stored original and copy them onto the update, then
        // re-run license enforcement.
        var original = await context.PacketForwardingStream
            .AsNoTracking()
            .Where(i => i.Id == item.Id)
            .Select(i => new { i.ProvisionedAt, i.DisabledByLicense })
            .FirstOrDefaultAsync();
        // If no stored row exists, ProvisionedAt becomes 0 and the prior license flag false; the
        // save below then updates zero rows, throws a concurrency exception, and ends in 404.
        item.ProvisionedAt = original?.ProvisionedAt ?? 0;
        (item.Enabled, item.DisabledByLicense) = LicenseCapabilityEnforcer.OnSave(item.Enabled, original?.DisabledByLicense ?? false);

        // Only this entity is marked, so every scalar column is overwritten from the body while
        // its DestinationAddresses are not written by this call.
        context.Entry(item).State = EntityState.Modified;

        try
        {
            await context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await context.PacketForwardingStream.AnyAsync(e => e.Id == id))
            {
                return NotFound();
            }
            else
            {
                // The row still exists, so the conflict is real and the exception propagates.
                throw;
            }
        }

        return NoContent();
    }

    /// <summary>
    /// Returns null when the JSON passes the helper, or else a 400 carrying the helper's error
    /// text, which callers return unchanged.
    /// </summary>
    private BadRequestObjectResult? InvalidSrtSettings(string? srtSettingsJson)
    {
        return SrtSettingsJsonHelper.IsValid(srtSettingsJson, out var error)
            ? null
            : BadRequest($"Invalid SRT settings: {error}");
    }

    [HttpPost]
    [Authorize(Policy = "PacketForwarding_Write")]
    public async Task<ActionResult<PacketForwardingDestinationAddressModel>> AddDestinationAddress([FromBody] PacketForwardingDestinationAddressModel destinationAddress)
    {
        var srtError = InvalidSrtSettings(destinationAddress.SrtSettingsJson);
        if (srtError != null) return srtError;

        // The address is stored as sent, including the stream id it names.
        context.PacketForwardingDestinationAddress.Add(destinationAddress);
        await context.SaveChangesAsync();

        return CreatedAtAction("GetItem", new { id = destinationAddress.Id }, destinationAddress);
    }

    [HttpDelete]
    [Authorize(Policy = "PacketForwarding_Write")]
    public async Task<IActionResult> RemoveDestinationAddress(long id)
    {
        // The id arrives from the query string, since this route has no template; FindAsync checks
        // tracked entities before querying.
        var destinationAddress = await context.PacketForwardingDestinationAddress.FindAsync(id);

        if (destinationAddress == null)
        {
            return NotFound();
        }

        context.PacketForwardingDestinationAddress.Remove(destinationAddress);
        await context.SaveChangesAsync();

        return NoContent();
    }

    [Authorize(Policy = "PacketForwarding_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> UpdateDestinationAddress(long id, [FromBody] PacketForwardingDestinationAddressModel destinationAddress)
    {
        if (id != destinationAddress.Id)
        {
            return BadRequest();
        }

        var srtError = InvalidSrtSettings(destinationAddress.SrtSettingsJson);
        if (srtError != null) return srtError;

        // Same attach-as-modified pattern as PutItem: every column is overwritten, and a missing
        // row surfaces as a concurrency exception.
        context.Entry(destinationAddress).State = EntityState.Modified;

        try
        {
            await context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!await context.PacketForwardingDestinationAddress.AnyAsync(e => e.Id == id))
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

    /// <summary>
    /// Deletes a packet forwarding stream and its destination addresses.
    /// </summary>
    [HttpDelete("{id:long}")]
    [Authorize(Policy = "PacketForwarding_Write")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        // Including the destinations is what lets them be removed below together with the stream.
        var item = await context.PacketForwardingStream
            .Include(p => p.DestinationAddresses)
            .FirstOrDefaultAsync(p => p.Id == id);

        if (item == null)
        {
            return NotFound();
        }

        if (item.DestinationAddresses != null)
        {
            // Destinations are marked for removal alongside the stream, and one SaveChangesAsync
            // deletes them together with it.
            context.PacketForwardingDestinationAddress.RemoveRange(item.DestinationAddresses);
        }

        context.PacketForwardingStream.Remove(item);
        await context.SaveChangesAsync();

        return NoContent();
    }
}
