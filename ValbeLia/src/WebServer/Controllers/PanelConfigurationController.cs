/*
 * Exposes REST endpoints that read, create, update and delete panel configurations through the EF
 * Core context, each guarded by a read or write authorization policy. Creating a panel also adds
 * one outbound panel audio entity whose SessionId is the panel's Id. Deleting a panel removes the
 * audio entities matched on that same SessionId, direction and type, so the create and delete
 * methods must keep these three fields in step. Create and update both pass the requested Enabled
 * flag through LicenseCapabilityEnforcer.OnSave, which returns the Enabled and DisabledByLicense
 * values to store. Update also feeds it the DisabledByLicense value already stored for the panel.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Licensing;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class PanelConfigurationController : ControllerBase
{
    private AppDbContext _context;

    public PanelConfigurationController(AppDbContext context)
    {
        this._context = context;
    }

    [Authorize(Policy = "PanelConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<PanelConfigurationModel>>> GetItems()
    {
        // Returns every row, with no filter or paging.
        return await _context.PanelConfiguration.ToListAsync();
    }

    [Authorize(Policy = "PanelConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<PanelConfigurationModel>> GetItem(long id)
    {
        // FindAsync looks up by primary key and checks entities the context already tracks before
        // querying.
        var item = await _context.PanelConfiguration.FindAsync(id);
        if (item == null)
        {
            return this.NotFound();
        }

        return item;
    }

    [Authorize(Policy = "PanelConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<PanelConfigurationModel>>> GetItemByParent(long id)
    {
        // Matches panels whose AtherInstanceAudioNetworkConfigurationModelId equals id; when none
        // match, ToListAsync yields an empty list.
        var items = await _context.PanelConfiguration.Where(o =>
                o.AtherInstanceAudioNetworkConfigurationModelId == id)
            .ToListAsync();
        if (items == null)
        {
            return this.NotFound();
        }

        return items;
    }

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<PanelConfigurationModel>> PostItem(PanelConfigurationModel panelItem)
    {
        if (!ModelState.IsValid)
        {
            return this.BadRequest(ModelState);
        }

        (panelItem.Enabled, panelItem.DisabledByLicense) = LicenseCapabilityEnforcer.OnSave(panelItem.Enabled, false);

        // The panel is saved before the audio entity is built, so panelItem.Id holds its stored
        // value when it is copied into SessionId.
        _context.PanelConfiguration.Add(panelItem);
        await _context.SaveChangesAsync();

        _context.AudioEntity.Add(new AudioEntityModel()
        {
            Label = panelItem.PanelName,
            AtherInstanceAudioNetworkConfigurationModelId = panelItem.AtherInstanceAudioNetworkConfigurationModelId,
            AudioDirection = AudioDirection.Outbound,
            EntityType = EntityType.Panel,
            ChannelIndex = 0,
            SessionId = (uint)panelItem.Id,
        });

        await _context.SaveChangesAsync();

        return CreatedAtAction("PostItem", new { id = panelItem.Id }, panelItem);
    }

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, PanelConfigurationModel panelItem)
    {
        if (id != panelItem.Id)
        {
            return BadRequest();
        }

        // The nullable cast makes a missing row read as null, and comparing with true turns that
        // into false. An unknown id therefore enters OnSave as not previously disabled by license.
        var wasDisabledByLicense = (bool?)await _context.PanelConfiguration
            .AsNoTracking()
            .Where(p => p.Id == id)
            .Select(p => p.DisabledByLicense)
            .FirstOrDefaultAsync() == true;
        (panelItem.Enabled, panelItem.DisabledByLicense) =
            LicenseCapabilityEnforcer.OnSave(panelItem.Enabled, wasDisabledByLicense);

        // Marking the entry Modified sends every property, so the posted object overwrites the
        // whole stored row rather than only the changed fields.
        _context.Entry(panelItem).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure on a row that no longer exists becomes 404; any other failure
            // is rethrown.
            if (!PanelConfigurationItemExists(id))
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

    [Authorize(Policy = "PanelConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var panelItem = await _context.PanelConfiguration.FindAsync(id);
        if (panelItem == null)
        {
            return NotFound();
        }

        _context.PanelConfiguration.Remove(panelItem);
        // PanelConfigurationModel deletion does not cascade to ATs
        _context.RemoveAudioEntities(_context.AudioEntity.Where(ae =>
            ae.SessionId == (uint)panelItem.Id && ae.AudioDirection == AudioDirection.Outbound &&
            ae.EntityType == EntityType.Panel));
        // The panel and its matching audio entities are removed in the same save.
        await _context.SaveChangesAsync();

        return NoContent();
    }

    private bool PanelConfigurationItemExists(long id)
    {
        return _context.PanelConfiguration.Any(e => e.Id == id);
    }
}
