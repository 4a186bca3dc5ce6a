/*
 * Exposes HTTP endpoints that list, create, replace and delete video outbound streams and their
 * destination addresses through the injected database context. Create and replace both run Problem
 * first, which returns the first failed rule's message or null, and any message becomes a 400
 * response. Listing filters by the parent configuration id, loads destinations and sorts by stream
 * name. Replace keeps the stored provisioning time and rebuilds the destination rows rather than
 * editing them in place, and each action is guarded by a read or write authorization policy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Services.Networking;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class VideoOutboundStreamController : ControllerBase
    {
        private readonly AppDbContext _context;

        public VideoOutboundStreamController(AppDbContext context)
        {
            _context = context;
        }

        [Authorize(Policy = "OutboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<VideoOutboundStreamModel>>> GetItemsByParent(long id)
        {
            // Include loads each stream's destination rows so the response carries them alongside
            // the stream.
            var streams = await _context.VideoOutboundStream
                .Include(v => v.DestinationAddresses)
                .Where(v => v.AtherInstanceAudioNetworkConfigurationModelId == id)
                .OrderBy(v => v.StreamName)
                .ToListAsync();

            return streams;
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpPost]
        public async Task<ActionResult<VideoOutboundStreamModel>> PostItem([FromBody] VideoOutboundStreamModel item)
        {
            // Clearing the id means the key comes from the database on save rather than from the
            // client.
            item.Id = null;
            var error = await Problem(item);
            if (error != null)
                return BadRequest(error);

            // With the stream's id cleared above, clearing its destinations' ids makes the database
            // assign new keys to all of them, whatever the client sent.
            item.ProvisionedAt = Utilities.ProvisionedAtNow();
            foreach (var destination in item.DestinationAddresses ?? new List<VideoOutboundDestinationModel>())
                destination.Id = null;

            _context.VideoOutboundStream.Add(item);
            await _context.SaveChangesAsync();

            // SaveChangesAsync has filled item.Id with the generated key, so both the route values
            // and the body carry it.
            return CreatedAtAction(nameof(PostItem), new { id = item.Id }, item);
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] VideoOutboundStreamModel item)
        {
            // The body must name the same stream as the route; for example, route id 5 with a body
            // id of null or 6 gets a 400 before any lookup.
            if (id != item.Id)
                return BadRequest();

            var error = await Problem(item);
            if (error != null)
                return BadRequest(error);

            // Loading the stored destinations lets them be removed below before the new set is
            // added.
            var current = await _context.VideoOutboundStream
                .Include(v => v.DestinationAddresses)
                .FirstOrDefaultAsync(v => v.Id == id);
            if (current == null)
                return NotFound();

            // SetValues copies every scalar property from the body, ProvisionedAt included, so the
            // stored value is saved here and restored after the copy to keep the original
            // provisioning time.
            var provisionedAt = current.ProvisionedAt;
            _context.Entry(current).CurrentValues.SetValues(item);
            current.ProvisionedAt = provisionedAt;

            // SetValues leaves the destination collection alone, so the old rows are deleted and
            // fresh ones are built from the body with null ids and the route id as their stream
            // link, ignoring any ids or links the client sent.
            _context.VideoOutboundDestination.RemoveRange(current.DestinationAddresses ?? new List<VideoOutboundDestinationModel>());
            foreach (var destination in item.DestinationAddresses ?? new List<VideoOutboundDestinationModel>())
            {
                _context.VideoOutboundDestination.Add(new VideoOutboundDestinationModel
                {
                    Id = null,
                    VideoOutboundStreamModelId = id,
                    IpAddress = destination.IpAddress,
                    Port = destination.Port,
                    InterfaceAddress = destination.InterfaceAddress ?? string.Empty,
                    TransportProtocol = destination.TransportProtocol,
                    TcpRole = destination.TcpRole,
                    SrtSettingsJson = destination.SrtSettingsJson,
                    SecurityJson = destination.SecurityJson
                });
            }

            // One SaveChangesAsync commits the stream update, the removals and the inserts
            // together.
            await _context.SaveChangesAsync();
            return NoContent();
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var row = await _context.VideoOutboundStream.FindAsync(id);
            if (row == null)
                return NotFound();

            _context.VideoOutboundStream.Remove(row);
            await _context.SaveChangesAsync();
            return NoContent();
        }

        /// <summary>
        /// Rules run in a fixed order and the first failure wins, so a request with several faults
        /// only reports the earliest one; null means the item passed.
        /// </summary>
        private async Task<string?> Problem(VideoOutboundStreamModel item)
        {
            if (string.IsNullOrWhiteSpace(item.StreamName))
                return "A video stream needs a name.";

            if (!VideoMapping.IsKnownCodec(item.Codec))
                return "Choose VC-2, H.264, H.265 or ST 2110-20.";

            if (VideoMapping.SourceKindToProto(item.SourceKind) == ValbeLia.Protos.VideoSourceKind.VideoSourceUnknown)
                return "Choose where the video comes from.";

            if (item.SourceSessionId <= 0)
                return "Choose the video source.";

            // A null list and an empty list both fail here.
            if ((item.DestinationAddresses?.Count ?? 0) == 0)
                return "A video outbound stream needs a destination.";

            foreach (var destination in item.DestinationAddresses ?? new List<VideoOutboundDestinationModel>())
            {
                // An address can parse as IPv6 and still be turned away by the network policy
                // check that follows.
                if (!IPAddress.TryParse(destination.IpAddress, out _))
                    return "Each destination must be an IP address.";

                string? ipv6Problem = NetworkPolicy.RejectIpv6(destination.IpAddress);
                if (ipv6Problem != null)
                    return ipv6Problem;

                // Port 0 is accepted; only values outside 0 to 65535 fail.
                if (destination.Port < 0 || destination.Port > 65535)
                    return "Ports run from 0 to 65535.";

                if (!SrtSettingsJsonHelper.IsValid(destination.SrtSettingsJson, out var srtProblem))
                    return "Invalid SRT settings: " + srtProblem;

                if (!StreamSecurityJsonHelper.IsValid(destination.SecurityJson, out var tlsProblem))
                    return tlsProblem;
            }

            if (item.BitrateKbps < 0 || item.Gop < 0)
                return "Bitrate and GOP can't be negative.";

            // The Raw flag is matched case-insensitively, so "raw" and "RAW" both count.
            string? formatProblem = VideoMapping.FormatProblem(item.Width, item.Height, item.FpsNum, item.FpsDen,
                item.Sampling, item.BitDepth, string.Equals(item.Codec, "Raw", StringComparison.OrdinalIgnoreCase));
            if (formatProblem != null)
                return formatProblem;

            // Session ids must be unique among streams under the same parent configuration;
            // excluding the item's own id lets an update keep its session, so stream 7 resaved
            // with session 3 passes unless another stream there already uses 3.
            var sibling = await _context.VideoOutboundStream
                .AnyAsync(v => v.AtherInstanceAudioNetworkConfigurationModelId == item.AtherInstanceAudioNetworkConfigurationModelId
                    && v.SessionId == item.SessionId
                    && v.Id != item.Id);
            if (sibling)
                return $"Session id {item.SessionId} is already used by another video outbound stream on this core.";

            return null;
        }
    }
}
