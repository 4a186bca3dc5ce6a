/*
 * REST endpoints for reading, counting, creating, replacing and deleting SipCallChannelAssociation
 * rows through the injected EF Core context. Reads load the SourceEntity navigation with each row
 * and need the SipAccounts_Read policy, while writes need SipAccounts_Write and the count endpoint
 * allows anonymous callers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class SipCallChannelAssociationController : ControllerBase
{
    private AppDbContext _context;
    
    public SipCallChannelAssociationController(AppDbContext context)
    {
        _context = context;
    }

    // GET: api/SipCallChannelAssociation/GetItems
    [Authorize(Policy = "SipAccounts_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SipCallChannelAssociationModel>>> GetItems()
    {
        return await _context.SipCallChannelAssociation.Include(sca => sca.SourceEntity).ToListAsync();
    }
    
    [AllowAnonymous]
    [HttpGet]
    public async Task<int> GetCount()
    {
        return await _context.SipCallChannelAssociation.CountAsync();
    }
    
    [Authorize(Policy = "SipAccounts_Read")]
    [HttpGet("{sessionId:int}")]
    public async Task<ActionResult<IEnumerable<SipCallChannelAssociationModel>>> GetItemsBySessionId(int sessionId)
    {
        // The int route value is cast to uint, so a negative id such as -1 becomes 4294967295 and
        // is compared as that value.
        return await _context.SipCallChannelAssociation.Where(sca => sca.SessionId == (uint)sessionId).Include(sca => sca.SourceEntity).ToListAsync();
    }

    // GET: api/SipCallChannelAssociation/GetItem/5
    [Authorize(Policy = "SipAccounts_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<SipCallChannelAssociationModel>> GetItem(long id)
    {
        // SingleOrDefaultAsync yields null when no row has this Id, which becomes a 404, and
        // throws if more than one matches.
        var itemModel = await _context.SipCallChannelAssociation.Where(sca => sca.Id == id)
            .Include(sca => sca.SourceEntity).SingleOrDefaultAsync();

        if (itemModel == null)
        {
            return NotFound();
        }

        return itemModel;
    }
    
    // POST: api/SipCallChannelAssociation/PostItem
    [Authorize(Policy = "SipAccounts_Write")]
    [HttpPost]
    public async Task<ActionResult<SipCallChannelAssociationModel>> PostItem([FromBody] SipCallChannelAssociationModel associationItem)
    {
        _context.SipCallChannelAssociation.Add(associationItem);
        await _context.SaveChangesAsync();

        // The Id is read after SaveChangesAsync, so a database-generated key is already set on the
        // entity.
        return CreatedAtAction(nameof(PostItem), new { id = associationItem.Id }, associationItem);
    }
    
    // PUT: api/SipCallChannelAssociation/PutItem/5
    [Authorize(Policy = "SipAccounts_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] SipCallChannelAssociationModel associationItem)
    {
        // The route id and the body Id must agree, otherwise the request gets a 400 before
        // anything is attached.
        if (id != associationItem.Id)
        {
            return BadRequest();
        }

        // Marking the detached entity Modified makes the save update all its columns without
        // loading the row first.
        _context.Entry(associationItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // After a concurrency failure, a missing row is reported as 404, while any other cause
            // is rethrown.
            if (!SipCallChannelAssociationItemExists(id))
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
    
    [Authorize(Policy = "SipAccounts_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        // FindAsync looks up by primary key and does not load SourceEntity, which removal does not
        // need.
        var itemModel = await _context.SipCallChannelAssociation.FindAsync(id);
        if (itemModel == null)
        {
            return NotFound();
        }

        _context.SipCallChannelAssociation.Remove(itemModel);
        await _context.SaveChangesAsync();

        return NoContent();
    }
    
    /// <summary>
    /// Runs a synchronous query and is called only from the concurrency handler in PutItem.
    /// </summary>
    private bool SipCallChannelAssociationItemExists(long id) =>
        _context.SipCallChannelAssociation.Any(e => e.Id == id);
}
