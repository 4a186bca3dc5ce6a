/*
 * Exposes REST endpoints that read, create, replace and delete InboundStream rows through the
 * injected AppDbContext. Reads require the InboundStreams_Read policy and writes require
 * InboundStreams_Write. Create and replace check SrtSettingsJson with SrtSettingsJsonHelper before
 * saving, and neither takes ProvisionedAt from the client. Delete also removes the matching
 * AudioEntity rows in the same save.
 */
using ValbeLia.Models;
using System.Net;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class InboundStreamController : ControllerBase
    {
        AppDbContext AppDbContext;
        public InboundStreamController(AppDbContext context)
        {
            AppDbContext = context;
        }


        [Authorize(Policy = "InboundStreams_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<InboundStreamModel>>> GetItems()
        {
            var items = await AppDbContext.InboundStream.ToListAsync();
            return items;
        }
        
        
        /// <summary>
        /// The [Action] route token makes this api/InboundStream/GetItemsByParent/{id}, so it does
        /// not clash with GetItem's identical id template; it filters on the parent configuration
        /// id, not the row's own Id.
        /// </summary>
        [Authorize(Policy = "InboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<InboundStreamModel>>> GetItemsByParent(long id)
        {
            var items = await AppDbContext.InboundStream
                .Where(i => i.AtherInstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();
            if (items is null)
            {
                return NotFound();
            }
            return items;
        }
        
        
        

        [Authorize(Policy = "InboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<InboundStreamModel>> GetItem(long id)
        {
            // FindAsync looks up by primary key and returns an instance the context already tracks
            // without querying, if there is one.
            var item = await AppDbContext.InboundStream.FindAsync(id);

            if (item == null)
            {
                return NotFound();
            }
            
            return item;
        }
        
        
        

        [Authorize(Policy = "InboundStreams_Write")]
        [HttpPost]
        public async Task<ActionResult<InboundStreamModel>> PostItem([FromBody] InboundStreamModel inboundStreamItem)
        {
            if (!SrtSettingsJsonHelper.IsValid(inboundStreamItem.SrtSettingsJson, out var schemaError))
            {
                return BadRequest($"Invalid SRT settings: {schemaError}");
            }

            // Only new rows get a fresh timestamp; PutItem restores the stored one instead.
            inboundStreamItem.ProvisionedAt = Utilities.ProvisionedAtNow();  // overrides web client input.
            AppDbContext.InboundStream.Add(inboundStreamItem);
          
            // A malformed or null address returns 400, so SaveChangesAsync is never reached
            // and nothing is written.
            if (!IPAddress.TryParse(inboundStreamItem.RemoteAddress, out _))
            {
                return BadRequest("Invalid remote address");
            }

            await AppDbContext.SaveChangesAsync();
            
            return CreatedAtAction(nameof(PostItem), new { id = inboundStreamItem.Id }, inboundStreamItem);
        }
        
        
        

        [Authorize(Policy = "InboundStreams_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] InboundStreamModel inboundStreamItem)
        {
            // The route id and body Id must agree, so PUT .../5 with a body Id of 6 returns 400
            // before anything is read.
            if (id != inboundStreamItem.Id)
            {
                return BadRequest();
            }
            
            
            if (!SrtSettingsJsonHelper.IsValid(inboundStreamItem.SrtSettingsJson, out var schemaError))
            {
                return BadRequest($"Invalid SRT settings: {schemaError}");
            }

            // AsNoTracking stops this read from tracking a second instance with the same key,
            // which would make the attach below throw. If the row is gone, this yields the default
            // value and the save below updates zero rows.
            inboundStreamItem.ProvisionedAt = await AppDbContext.InboundStream.AsNoTracking().Where(i => i.Id == id).Select(i => i.ProvisionedAt).FirstOrDefaultAsync();  // overrides web client input.
            // Marking the whole entity Modified writes every column from the body, so fields the
            // client leaves out overwrite stored values with their defaults.
            AppDbContext.Entry(inboundStreamItem).State = EntityState.Modified;

            try
            {
                await AppDbContext.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                if (!InboundStreamsItemExists(id))
                {
                    return NotFound();
                }
                throw;
            }

            return NoContent();
        }

        
        
        
        [Authorize(Policy = "InboundStreams_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var inboundStreamItem = await AppDbContext.InboundStream.FindAsync(id);
            if (inboundStreamItem == null)
            {
                return NotFound();
            }

            // Both removals are only staged here; the single SaveChangesAsync below commits them
            // together.
            AppDbContext.InboundStream.Remove(inboundStreamItem);
            // Clean up the AudioEntity rows that represented this provisioned
            // hub input, matched by its junction and SessionId.
            AppDbContext.RemoveAudioEntities(AppDbContext.AudioEntity
                .Where(ae => ae.AtherInstanceAudioNetworkConfigurationModelId == inboundStreamItem.AtherInstanceAudioNetworkConfigurationModelId
                             && ae.SessionId == inboundStreamItem.SessionId
                             && ae.AudioDirection == AudioEntityModel.Direction.Input
                             && ae.EntityType == AudioEntityModel.EntityTypeEnum.HostSrtInput));
            await AppDbContext.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Runs synchronously and is used only after a failed save in PutItem.
        /// </summary>
        private bool InboundStreamsItemExists(long id)
        {
            return AppDbContext.InboundStream.Any(e => e.Id == id);
        }
    }
}
