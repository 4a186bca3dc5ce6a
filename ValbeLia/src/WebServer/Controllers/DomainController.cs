/*
 * Exposes create, read, update and delete endpoints over the Domain set of AppDbContext. Listing
 * every entry is open to anyone, reading one needs UserSettings_Read, and creating, replacing or
 * deleting needs UserSettings_Write. Each write calls SaveChangesAsync before responding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class DomainController : ControllerBase
{
    /// <summary>
    /// The request's database context; every endpoint reads and writes through its Domain set.
    /// </summary>
    private AppDbContext _item;

    public DomainController(AppDbContext context, ILogger<DomainController> logger)
    {
        _item = context;
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<DomainModel>>> GetItems()
    {
        return await _item.Domain.ToListAsync();
    }

    [Authorize(Policy = "UserSettings_Read")] [HttpGet("{id:long}")]
    public async Task<ActionResult<DomainModel>> GetItem(long id)
    {
        // FindAsync looks up by primary key and gives null when no row matches, which becomes 404.
        DomainModel? domainItem = await _item.Domain.FindAsync(id);
        if (domainItem is null) return NotFound();
        return domainItem;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<DomainModel>> PostItem(DomainModel domainItem)
    {
        _item.Domain.Add(domainItem);
        await _item.SaveChangesAsync();
        // The response points at PostItem with the Id as it stands after saving.
        return CreatedAtAction(nameof(PostItem), new { id = domainItem.Id }, domainItem);
    }

    [Authorize(Policy = "UserSettings_Write")] [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, DomainModel domainItem)
    {
        // The route id must equal the body's Id, otherwise 400 is returned before anything is
        // attached.
        if (id != domainItem.Id) return BadRequest();

        // Marking the whole entity Modified writes every property, so fields left out of the body
        // are saved with their default values.
        _item.Entry(domainItem).State = EntityState.Modified;

        try
        {
            await _item.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // After a concurrency conflict, a row that no longer exists gives 404; any other
            // conflict is rethrown.
            if (!DomainsItemExists(id))
                return NotFound();
            throw;
        }

        return NoContent();
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        DomainModel? domainItem = await _item.Domain.FindAsync(id);
        if (domainItem == null) return NotFound();
        _item.Domain.Remove(domainItem);
        await _item.SaveChangesAsync();
        return NoContent();
    }

    private bool DomainsItemExists(long id)
    {
        return _item.Domain.Any(e => e.Id == id);
    }
}
