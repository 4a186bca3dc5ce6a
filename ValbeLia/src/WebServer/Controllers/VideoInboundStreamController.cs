/*
 * Exposes authorized REST endpoints to list, create, replace and delete video inbound stream
 * records, keyed by a long id and grouped under a parent configuration id. Create and replace both
 * run the private Problem check first and answer BadRequest with its message when it finds one.
 * Reads need the read policy; writes need the write policy. All database access goes through the
 * injected AppDbContext.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Services.Networking;
using System.Net;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class VideoInboundStreamController : ControllerBase
    {
        private AppDbContext _context;

        public VideoInboundStreamController(AppDbContext context)
        {
            _context = context;
        }

        [Authorize(Policy = "InboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<VideoInboundStreamModel>>> GetItemsByParent(long id)
        {
            // Returns every stream whose parent configuration id matches the route id, sorted by
            // stream name; an unknown parent yields an empty list rather than NotFound.
            return await _context.VideoInboundStream.Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == id).OrderBy(v => v.StreamName).ToListAsync();
        }

        [Authorize(Policy = "InboundStreams_Write")]
        [HttpPost]
        public async Task<ActionResult<VideoInboundStreamModel>> PostItem([FromBody] VideoInboundStreamModel item)
        {
            // Clearing the id lets the database assign the key. It also makes the session-id check
            // in Problem compare against every existing row.
            item.Id = null;
            var problem = await Problem(item);
            if (problem is not null) return BadRequest(problem);

            // The server sets the provisioning time, so any value the client sent is replaced.
            item.ProvisionedAt = Utilities.ProvisionedAtNow();

            _context.VideoInboundStream.Add(item);

            await _context.SaveChangesAsync();

            return CreatedAtAction("PostItem", new { id = item.Id }, item);
        }

        [Authorize(Policy = "InboundStreams_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] VideoInboundStreamModel item)
        {
            // The route id and the body id must agree; a mismatch is rejected before any
            // validation or database work.
            if (id != item.Id) return BadRequest();

            var problem = await Problem(item);
            if (problem is not null) return BadRequest(problem);

            VideoInboundStreamModel video_model = item;
            // Copies the stored provisioning time onto the incoming item so a replace cannot
            // change it. AsNoTracking keeps the stored row out of the context, so the next line
            // can attach the item under the same key without a tracking conflict.
            video_model.ProvisionedAt = await _context.VideoInboundStream.AsNoTracking().Where(v => v.Id == id).Select(v => v.ProvisionedAt).FirstOrDefaultAsync();
            _context.Entry(item).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A missing row makes the update affect nothing, which surfaces here as a
                // concurrency exception; it becomes NotFound only when the row is truly gone, and
                // is rethrown otherwise.
                if (!await _context.VideoInboundStream.AnyAsync(v => v.Id == id)) return NotFound();

                throw;
            }

            return NoContent();
        }

        [Authorize(Policy = "InboundStreams_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // FindAsync looks the row up by primary key; null means no such stream.
            var video_model = await _context.VideoInboundStream.FindAsync(id);

            if (video_model is null) return NotFound();

            _context.VideoInboundStream.Remove(video_model);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Returns what is wrong with the item, or null when it can be saved.
        /// </summary>
        private async Task<string?> Problem(VideoInboundStreamModel item)
        {
            if (string.IsNullOrWhiteSpace(item.StreamName)) return "A video stream needs a name.";

            if (!VideoMapping.IsKnownCodec(item.Codec)) return $"Choose VC-2, H.264, H.265 or ST 2110-20.";

            if (!IPAddress.TryParse(item.RemoteAddress, out _)) return "The source address must be an IP address.";

            // The source address is checked before the multicast sender, and the first non-null
            // message is returned.
            var addressProblem = NetworkPolicy.RejectIpv6(item.RemoteAddress) ?? NetworkPolicy.RejectIpv6(item.MulticastSenderIp);
            if (addressProblem is not null) return addressProblem;

            if (item.RemoteAddressPort is < 0 or > 65535) return "Ports run from 0 to 65535.";

            if (!SrtSettingsJsonHelper.IsValid(item.SrtSettingsJson, out var srtProblem)) return $"Invalid SRT settings: {srtProblem}";

            if (!StreamSecurityJsonHelper.IsValid(item.SecurityJson, out var securityProblem)) return securityProblem;

            var formatProblem = VideoMapping.FormatProblem(item.Width, item.Height, item.FpsNum, item.FpsDen, item.Sampling, item.BitDepth, string.Equals(item.Codec, "Raw", StringComparison.OrdinalIgnoreCase));
            if (formatProblem is not null) return formatProblem;

            // Session ids must be unique per parent configuration. Excluding the item's own id
            // lets a replace keep its session id. For example, stream 5 may keep session 7, but
            // another stream under the same parent that also uses session 7 is rejected.
            var taken = await _context.VideoInboundStream.AnyAsync(v => v.AtherInstanceAudioNetworkConfigurationModelId == item.AtherInstanceAudioNetworkConfigurationModelId
                                                                        && v.SessionId == item.SessionId
                                                                        && v.Id != item.Id);
            return taken ? $"Session id {item.SessionId} is already used by another video inbound stream on this core." : null;
        }
    }
}
