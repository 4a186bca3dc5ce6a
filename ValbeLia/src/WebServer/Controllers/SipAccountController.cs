/*
 * Exposes HTTP endpoints to list, count, read, create, update and delete SIP account rows through
 * the injected database context. Each route includes the action name, so actions sharing the
 * "{id:long}" template stay distinct. Create and update pass the Enabled flag through
 * LicenseCapabilityEnforcer.OnSave and store the returned Enabled and DisabledByLicense values.
 * Delete also clears SIP-channel audio entities and call-channel associations that share the
 * account's session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The [Action] token puts the method name in every path, e.g. GET api/SipAccount/GetItem/5.
    /// </summary>
    [Route("api/[controller]/[Action]")]
    [ApiController]
    public class SipAccountController : ControllerBase
    {
        private readonly AppDbContext _context;

        public SipAccountController(AppDbContext context, AtherInstanceManager atherInstanceManager)
        {
            _context = context;
        }

        [Authorize(Policy = "SipAccounts_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SipAccountModel>>> GetItems()
        {
            return await _context.SipAccount.ToListAsync();

        }

        [Authorize(Policy = "SipAccounts_Read")]
        [HttpGet("{configId:long}")]
        public async Task<ActionResult<IEnumerable<SipAccountModel>>> GetItemsByConfigId(long configId)
        {
            // Returns an empty list, not 404, when no account belongs to the configuration.
            return await _context.SipAccount.Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == configId).ToListAsync();
        }

        /// <summary>
        /// Unlike the other actions, this count needs no authorization policy.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{id:long}")]
        public async Task<int> GetCountByParentId(long id)
        {

            var count = await _context.SipAccount.Where(sa => sa.AtherInstanceAudioNetworkConfigurationModelId == id).CountAsync();

            return count;

        }

        [Authorize(Policy = "SipAccounts_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<SipAccountModel>>> GetItemsByParentId(long id)
        {
            return await _context.SipAccount.Where(sa => sa.AtherInstanceAudioNetworkConfigurationModelId == id).ToListAsync();
        }

        [Authorize(Policy = "SipAccounts_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<SipAccountModel>> GetItem(long id)
        {
            var item = await _context.SipAccount.FindAsync(id);

            if (item == null)
            {
                return NotFound();
            }
            return item;
        }


        [Authorize(Policy = "SipAccounts_Write")]
        [HttpPost]
        public async Task<ActionResult<SipAccountModel>> PostItem([FromBody] SipAccountModel item)
        {
            (item.Enabled, item.DisabledByLicense) = LicenseCapabilityEnforcer.OnSave(item.Enabled, wasDisabledByLicense: false);
            // By this point Enabled and DisabledByLicense already hold the values returned by
            // OnSave, not the raw request values.
            _context.SipAccount.Add(item);
            await _context.SaveChangesAsync();
            // Produces a 201 response whose Location header points at GetItem for the new Id.
            return CreatedAtAction("GetItem", new { id = item.Id }, item);
        }

        [Authorize(Policy = "SipAccounts_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] SipAccountModel item)
        {
            if (id != item.Id)
            {
                return BadRequest();
            }

            // The read is untracked so the context holds no second instance with this key when
            // item is attached as Modified below. If the row is missing, the default value is
            // passed to OnSave and the missing row surfaces later as a concurrency failure.
            var priorDisabled = await _context.SipAccount.AsNoTracking()
                .Where(s => s.Id == id).Select(s => s.DisabledByLicense).FirstOrDefaultAsync();
            (item.Enabled, item.DisabledByLicense) = LicenseCapabilityEnforcer.OnSave(item.Enabled, priorDisabled);

            // Marks every column as changed, so the whole row is overwritten with the request
            // body.
            _context.Entry(item).State = EntityState.Modified;

            try
            {

                await _context.SaveChangesAsync();

            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure on a row that no longer exists becomes 404. Any other
                // failure is rethrown.
                if (!await _context.SipAccount.AnyAsync(e => e.Id == id))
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
            var item = await _context.SipAccount.FindAsync(id);

            if (item == null)
            {
                return NotFound();
            }

            // Only SipChannel audio entities with both the account's session and its configuration
            // are handed to RemoveAudioEntities.
            _context.RemoveAudioEntities(
            _context.AudioEntity.Where(ae => ae.SessionId == item.SessionId && ae.EntityType == ValbeLia.Models.Enums.EntityType.SipChannel && ae.AtherInstanceAudioNetworkConfigurationModelId == item.AtherInstanceAudioNetworkConfigurationModelId));

            // Associations are matched by session alone, with no configuration filter.
            _context.SipCallChannelAssociation.RemoveRange(
                _context.SipCallChannelAssociation.Where(sca => sca.SessionId == item.SessionId));

            _context.SipAccount.Remove(item);
            // One save applies all three removals together.
            await _context.SaveChangesAsync();
            
            return NoContent();
        }

    }
}
