/*
 * Serves create, read, update and delete endpoints for automation rules stored through
 * AppDbContext, each guarded by a read or a write authorization policy. Create and update first
 * run the submitted rule JSON through AutomationRuleJsonHelper.ParseRule. Any exception from that
 * parse becomes a 400 response carrying its message, and nothing is saved. Each write is committed
 * with a single SaveChangesAsync call per request.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class AutomationRuleController : ControllerBase
{
    private readonly AppDbContext _context;

    public AutomationRuleController(AppDbContext context)
    {
        _context = context;
    }

    // GET: api/AutomationRule/GetItems
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<AutomationRuleModel>>> GetItems()
    {
        return await _context.AutomationRule.ToListAsync();
    }

    // GET: api/AutomationRule/GetItemsByParentId/5
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<IEnumerable<AutomationRuleModel>>> GetItemsByParentId(long id)
    {
        // Only filters by parent id, so an unknown parent gives an empty list rather than 404.
        return await _context.AutomationRule
            .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == id)
            .ToListAsync();
    }

    // GET: api/AutomationRule/GetItem/5
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<AutomationRuleModel>> GetItem(long id)
    {
        // FindAsync looks the rule up by primary key and can return an entity this context already
        // tracks without querying.
        var item = await _context.AutomationRule.FindAsync(id);
        return item is null ? NotFound() : item;
    }

    // POST: api/AutomationRule/PostItem
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<AutomationRuleModel>> PostItem([FromBody] AutomationRuleCreateDto dto)
    {
        try
        {
            // The parsed result is discarded, so the call acts only as validation and any
            // exception rejects the body.
            AutomationRuleJsonHelper.ParseRule(dto.RuleDefinitionJson);
        }
        catch (Exception ex)
        {
            return BadRequest("Invalid rule JSON: " + ex.Message);
        }

        // Id is left null so the database assigns it on save, and an omitted Enabled means the
        // rule starts enabled.
        var entity = new AutomationRuleModel
        {
            Id = null,
            AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId,
            RuleDefinitionJson = dto.RuleDefinitionJson,
            Enabled = dto.Enabled ?? true,
        };

        _context.AutomationRule.Add(entity);
        await _context.SaveChangesAsync();

        // After SaveChangesAsync, entity.Id holds the generated key, which CreatedAtAction uses to
        // build the Location header pointing at GetItem.
        return CreatedAtAction(nameof(GetItem), new { id = entity.Id }, entity);
    }

    // PUT: api/AutomationRule/PutItem/5
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPut("{id:long}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] AutomationRuleUpdateDto dto)
    {
        var entity = await _context.AutomationRule.FindAsync(id);
        if (entity is null)
        {
            return NotFound();
        }

        // Existence is checked first, so a missing rule gives 404 even when the JSON is also
        // invalid.
        try
        {
            AutomationRuleJsonHelper.ParseRule(dto.RuleDefinitionJson);
        }
        catch (Exception ex)
        {
            return BadRequest("Invalid rule JSON: " + ex.Message);
        }

        entity.RuleDefinitionJson = dto.RuleDefinitionJson;
        // A null Enabled keeps the stored value, so a client can change only the JSON.
        entity.Enabled = dto.Enabled ?? entity.Enabled;

        await _context.SaveChangesAsync();

        return NoContent();
    }

    // DELETE: api/AutomationRule/DeleteItem/5
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteItem(long id)
    {
        var item = await _context.AutomationRule.FindAsync(id);
        if (item is null)
        {
            return NotFound();
        }

        _context.AutomationRule.Remove(item);
        await _context.SaveChangesAsync();

        return NoContent();
    }
}

/// <summary>
/// Body for PostItem; Enabled is nullable so that leaving it out can be told apart from sending
/// false.
/// </summary>
public class AutomationRuleCreateDto
{
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public required string RuleDefinitionJson { get; set; }
    public bool? Enabled { get; set; }
}

/// <summary>
/// Body for PutItem; it has no parent id, so a rule stays under the configuration it was created
/// for.
/// </summary>
public class AutomationRuleUpdateDto
{
    public required string RuleDefinitionJson { get; set; }
    public bool? Enabled { get; set; }
}
