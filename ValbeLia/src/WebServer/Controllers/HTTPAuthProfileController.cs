/*
 * Exposes create, read, update and delete endpoints for HTTP auth profile records stored through
 * the Entity Framework Core context. Read actions require the read policy and write actions
 * require the write policy. Create and update first parse the submitted profile JSON with the
 * helper, and they return 400 with the exception message before touching the database if parsing
 * fails. Because the route includes the action name, each method is reached at its own path
 * segment.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class HttpAuthProfileController : ControllerBase
    {
        private readonly AppDbContext _context;

        public HttpAuthProfileController(AppDbContext context)
        {
            _context = context;
        }

        // GET: api/HttpAuthProfile/GetItems
        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<HttpAuthProfileModel>>> GetItems()
        {
            return await _context.HttpAuthProfile.ToListAsync();
        }

        // GET: api/HttpAuthProfile/GetItemsByParentId/5
        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<HttpAuthProfileModel>>> GetItemsByParentId(long id)
        {
            // Returns an empty list, not 404, when no profile belongs to the given parent id.
            return await _context.HttpAuthProfile
                .Where(p => p.InstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<HttpAuthProfileModel>> GetItem(long id)
        {
            // FindAsync looks up by primary key and can return an already tracked entity without
            // querying the database.
            var item = await _context.HttpAuthProfile.FindAsync(id);
            return item == null ? NotFound() : item;
        }

        // POST: api/HttpAuthProfile/PostItem
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost]
        public async Task<ActionResult<HttpAuthProfileModel>> PostItem(
            [FromBody] HttpAuthProfileCreateDto dto)
        {
            try
            {
                // The parse result is discarded; the call serves only as validation, and any
                // exception type counts as invalid input.
                HttpAuthProfileJsonHelper.ParseProfile(dto.ProfileDefinitionJson);
            }
            catch (Exception ex)
            {
                return BadRequest($"Invalid profile JSON: {ex.Message}");
            }

            // A null Id leaves key generation to the database, and a missing Enabled value
            // defaults to true.
            var entity = new HttpAuthProfileModel
            {
                Id = null,
                InstanceAudioNetworkConfigurationModelId = dto.InstanceAudioNetworkConfigurationModelId,
                ProfileDefinitionJson = dto.ProfileDefinitionJson,
                Enabled = dto.Enabled ?? true
            };

            _context.HttpAuthProfile.Add(entity);
            await _context.SaveChangesAsync();

            // The generated Id is available only after SaveChangesAsync, so the Location header
            // pointing at GetItem must be built afterward.
            return CreatedAtAction(nameof(GetItem), new { id = entity.Id }, entity);
        }

        // PUT: api/HttpAuthProfile/PutItem/3
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id,
            [FromBody] HttpAuthProfileUpdateDto  dto)
        {
            HttpAuthProfileModel?  entity = await _context.HttpAuthProfile.FindAsync(id);
            if (entity == null) { return NotFound(); }

            try { HttpAuthProfileJsonHelper.ParseProfile(dto.ProfileDefinitionJson); }
            catch (Exception ex)
            {
                return BadRequest($"Invalid profile JSON: {ex.Message}");
            }

            // Only the JSON and Enabled fields are updated; the parent id cannot be changed
            // through this endpoint.
            entity.ProfileDefinitionJson = dto.ProfileDefinitionJson;
            // A null Enabled keeps the stored value.
            entity.Enabled = dto.Enabled ?? entity.Enabled;

            // The entity is tracked from FindAsync, so the property changes alone are written
            // here.
            await _context.SaveChangesAsync();
            return NoContent();
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var entity = await _context.HttpAuthProfile.FindAsync(id);
            if (entity == null)
            {
                return NotFound();
            }

            _context.HttpAuthProfile.Remove(entity); 
            await _context.SaveChangesAsync();

            return NoContent();
        }
    }
}
