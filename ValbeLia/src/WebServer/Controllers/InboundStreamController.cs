/*
 * Exposes inbound stream rows over HTTP: reads need the InboundStreams_Read policy and writes need
 * InboundStreams_Write. All actions share one injected database context, so entities they add,
 * modify or remove are written by SaveChangesAsync. Updates run validation, an existence check and
 * a redundancy check in that order. Only then do they keep the stored ProvisionedAt, move channel
 * ownership from the old owner key to the new one, and save. Deletes treat a redundant leg and a
 * primary stream differently. A primary's legs are removed with it and its channel ownership
 * released, while ChannelsOf yields the owner key only for primaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    [Route("api/[controller]/[Action]")]
    [ApiController]
    public class InboundStreamController : ControllerBase
    {
        private readonly AppDbContext _context;

        public InboundStreamController(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Gets all the Inbound Stream Items
        /// </summary>
        [Authorize(Policy = "InboundStreams_Read" )]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<InboundStreamModel>>> GetItems()
        {
            // Returns every row without filtering or paging.
            return await _context.InboundStream.ToListAsync();
        }

        // GET: api/InboundStream/2
        /// <summary>
        /// All the Inbound Streams of one Audio Network Configuration.
        /// </summary>
        [Authorize(Policy = "InboundStreams_Read" )]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<InboundStreamModel>>> GetItemsByParent(long id)
        {
            // The query is deferred until ToListAsync, and a parent id with no matching rows
            // returns an empty list.
            IQueryable<InboundStreamModel>? item = _context.InboundStream.Where(i => i.AtherInstanceAudioNetworkConfigurationModelId == id);
            if (item == null) { return NotFound(); }

            return await item.ToListAsync();
        }

        // GET: api/InboundStream/5
        /// <summary>
        /// One Inbound Stream - by its own id, which is the row's Primary Key.
        /// </summary>
        [Authorize(Policy = "InboundStreams_Read" )]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<InboundStreamModel>> GetItem(long id)
        {
            // FindAsync looks the row up by primary key and returns null when none exists.
            InboundStreamModel? item = await _context.InboundStream.FindAsync(id);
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
            // The SRT settings JSON is checked before anything is added to the context, so an
            // invalid body leaves nothing pending.
            if (!SrtSettingsJsonHelper.IsValid(inboundStreamItem.SrtSettingsJson, out var schemaError))
            {
                return BadRequest($"Invalid SRT settings: {schemaError}");
            }

            inboundStreamItem.ProvisionedAt = Utilities.ProvisionedAtNow();  // overrides web client input.
            _context.InboundStream.Add(inboundStreamItem);

            // IPAddress.Parse throws on a string that is not an IP address, so such input ends the
            // request before SaveChangesAsync writes the row.
            IPAddress.Parse(inboundStreamItem.RemoteAddress);

            await _context.SaveChangesAsync();

            // Id is filled in by SaveChangesAsync, so the response carries the key the database
            // assigned.
            return CreatedAtAction(nameof(PostItem), new { id = inboundStreamItem.Id }, inboundStreamItem);
        }

        // PUT: api/InboundStream/5
        // To protect from overposting attacks, see https://go.microsoft.com/fwlink/?linkid=2123754
        /// <summary>
        /// Put the Inbound Stream Item
        /// </summary>
        [Authorize(Policy = "InboundStreams_Write" )]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] InboundStreamModel inboundStreamItem)
        {
            // The route id must equal the body's Id, otherwise the request is rejected with 400.
            if (id != inboundStreamItem.Id)
            {
                return BadRequest();
            }

            string? settingsProblem;
            if (!SrtSettingsJsonHelper.IsValid(inboundStreamItem.SrtSettingsJson, out settingsProblem))
            {
                return BadRequest("Invalid SRT settings: " + settingsProblem);
            }

            string? securityProblem;
            if (!StreamSecurityJsonHelper.IsValid(inboundStreamItem.SecurityJson, out securityProblem))
            {
                return BadRequest(securityProblem);
            }

            string? avbProblem;
            // AVB settings are checked only when the media transport is AVB, and in that case a
            // stream id is required.
            if (AvbSettingsJsonHelper.IsAvb(inboundStreamItem.MediaTransport) &&
                !AvbSettingsJsonHelper.IsValid(inboundStreamItem.AvbSettingsJson, requireStreamId: true, out avbProblem))
            {
                return BadRequest(avbProblem);
            }

            // Existence is checked after the body validations, so an invalid body for a missing id
            // gets 400 rather than 404.
            if (!InboundStreamsItemExists(id))
            {
                return NotFound();
            }

            string? redundancyProblem = await RedundantLegs.ProblemAsync(_context, inboundStreamItem);
            if (redundancyProblem != null)
            {
                return BadRequest(redundancyProblem);
            }

            // AsNoTracking keeps this loaded copy out of the context, so attaching
            // inboundStreamItem as Modified below does not clash with a second tracked instance of
            // the same key.
            InboundStreamModel existing = await _context.InboundStream.AsNoTracking().FirstAsync(i => i.Id == id);
            inboundStreamItem.ProvisionedAt = existing.ProvisionedAt;

            // Either key can be null, for example when the old or new row is a redundant leg.
            await AudioEntityOwnership.FollowAsync(_context, ChannelsOf(existing), ChannelsOf(inboundStreamItem));

            _context.Entry(inboundStreamItem).State = EntityState.Modified;

            // Only a primary stream, one with no RedundantOfInboundStreamId, has its legs brought
            // in line with it.
            if (inboundStreamItem.RedundantOfInboundStreamId == null)
            {
                await RedundantLegs.FollowPrimaryAsync(_context, inboundStreamItem);
            }
            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // If the row vanished between the checks and the save, the conflict is reported as
                // 404; any other conflict is rethrown.
                if (!InboundStreamsItemExists(id))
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

        // DELETE: api/InboundStream/5
        /// <summary>
        /// Deletes the Inbound Stream Item with the given ID
        /// </summary>
        [Authorize(Policy = "InboundStreams_Write" )]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            InboundStreamModel? inboundStreamItem = await _context.InboundStream.FindAsync(id);
            if (inboundStreamItem == null)
            {
                return NotFound();
            }

            // A redundant leg is removed on its own, with no legs beneath it and no channel
            // ownership to release.
            if (inboundStreamItem.RedundantOfInboundStreamId != null)
            {
                _context.InboundStream.Remove(inboundStreamItem);

                await _context.SaveChangesAsync();

                return NoContent();
            }

            // The primary's legs are loaded and removed so they go in the same SaveChangesAsync as
            // the primary.
            _context.InboundStream.RemoveRange(await _context.InboundStream.Where(s => s.RedundantOfInboundStreamId == id).ToListAsync());

            _context.InboundStream.Remove(inboundStreamItem);

            // ChannelsOf is not null here because this branch is only reached when
            // RedundantOfInboundStreamId is null.
            await AudioEntityOwnership.ReleaseAsync(_context, ChannelsOf(inboundStreamItem)!.Value);

            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// What a stream's channels are held against - null for a redundant leg, which has no owner
        /// of its own to keep or release.
        /// </summary>
        private static AudioEntityOwnerKey? ChannelsOf(InboundStreamModel stream) =>
            stream.RedundantOfInboundStreamId == null
                ? new(stream.AtherInstanceAudioNetworkConfigurationModelId, EntityType.InboundChannel, (uint)stream.SessionId)
                : null;

        /// <summary>
        /// Runs a synchronous existence query against the database.
        /// </summary>
        private bool InboundStreamsItemExists(long id)
        {
            return _context.InboundStream.Any(e => e.Id == id);
        }

    }
}
