/*
 * Exposes HTTP endpoints under api/OutboundStream/{action} that read and change outbound stream
 * records and their destination addresses in the database through AppDbContext. They also let a
 * viewer subscribe to or unsubscribe from an instance's live activators stream. Writes are
 * validated before anything is saved: concealment settings on streams, and SRT, security and AVB
 * JSON on each destination address. Any failure returns 400 with the helper's message. Updating or
 * deleting a stream also passes its channel ownership key to AudioEntityOwnership, so ownership
 * records follow the stream's instance configuration and session.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class OutboundStreamController : ControllerBase
    {
        private readonly AppDbContext _context;
        private readonly AtherInstanceManager _atherInstanceManager;
        private readonly LiveStreamViewers _liveStreamViewers;
        /// <summary>
        /// Start and stop both use this key, so a stop pairs with the start made for the same
        /// instance id.
        /// </summary>
        private const string ActivatorsStream = "outbound-stream-activators";

        public OutboundStreamController(AppDbContext context, AtherInstanceManager atherInstanceManager, LiveStreamViewers liveStreamViewers)
        {
            _context = context;
            _atherInstanceManager = atherInstanceManager;
            _liveStreamViewers = liveStreamViewers;
        }

        /// <summary>
        /// Subscribes this viewer to the outbound stream activators stream of an instance.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult> StartActivatorsStream(long id)
        {
            // An instance without a client yields 404 before any subscription is made.
            var client = _atherInstanceManager.GetClient(id);
            if (client == null) return NotFound("Instance not found or offline.");
            // The static lambdas capture nothing; LiveStreamViewers receives them as the actions
            // that start and stop the activators stream on the instance client.
            await _liveStreamViewers.StartAsync(HttpContext, id, ActivatorsStream,
                static c => c.StartOutboundStreamActivatorsStream(),
                static c => c.StopOutboundStreamActivatorsStream());
            return NoContent();
        }

        /// <summary>Unsubscribes this viewer from the activators stream.</summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult> StopActivatorsStream(long id)
        {
            // The client is not looked up here, so the call is made whether or not the instance
            // currently has one.
            await _liveStreamViewers.StopAsync(HttpContext, id, ActivatorsStream);
            return NoContent();
        }

        [Authorize(Policy = "OutboundStreams_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<OutboundStreamModel>>> GetItems()
        {
            return await _context.OutboundStream.ToListAsync();
        }

        [Authorize(Policy = "OutboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<OutboundStreamModel>>> GetItemsByParentId(long id)
        {
            // Include loads each stream's destination addresses with it, and the filter keeps
            // streams whose audio network configuration id equals the route id.
            List<OutboundStreamModel> outboundStreamItems = await _context.OutboundStream.Include(os => os.DestinationAddresses)
                .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == id).ToListAsync();

            return outboundStreamItems;
        }

        [Authorize(Policy = "OutboundStreams_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<OutboundStreamModel>> GetItem(long id)
        {
            // Unlike GetItemsByParentId, there is no Include, so destination addresses are not
            // loaded into the returned item.
            var outboundStreamItem = await _context.OutboundStream.Where(os => os.Id == id).SingleOrDefaultAsync();

            if (outboundStreamItem == null)
            {
                return NotFound();
            }

            return outboundStreamItem;
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpPost]
        public async Task<ActionResult<OutboundStreamModel>> PostItem([FromBody] OutboundStreamModel outboundStreamItem)
        {
            // Problem returns null when the packet loss concealment settings are acceptable;
            // otherwise it returns a message, which becomes the 400 body.
            var concealmentProblem = ValbeLia.Services.ConcealmentMapping.Problem(
                outboundStreamItem.PlcEnabled, outboundStreamItem.PlcFadeAfterLostPackets,
                outboundStreamItem.PlcRestoreAfterPackets, outboundStreamItem.PlcFadeMilliseconds,
                outboundStreamItem.PlcLtcEnabled, outboundStreamItem.PlcLtcChannel);
            if (concealmentProblem != null) return BadRequest(concealmentProblem);

            // A null address list is treated as empty. The first invalid address ends the request
            // before anything is added, so no partial stream is stored.
            foreach (OutboundStreamDestinationAddressModel d in outboundStreamItem.DestinationAddresses ?? new List<OutboundStreamDestinationAddressModel>())
            {
                if (!SrtSettingsJsonHelper.IsValid(d.SrtSettingsJson, out var srtProblem))
                    return BadRequest($"Invalid SRT settings: {srtProblem}");
                if (!StreamSecurityJsonHelper.IsValid(d.SecurityJson, out var securityProblem))
                    return BadRequest(securityProblem);
                // AVB settings are checked only when the address's media transport is AVB; other
                // transports skip this check.
                if (AvbSettingsJsonHelper.IsAvb(d.MediaTransport) &&
                    !AvbSettingsJsonHelper.IsValid(d.AvbSettingsJson, false, out var avbProblem))
                    return BadRequest(avbProblem);
            }
            // The server sets the provisioning time, overwriting any value in the request body.
            outboundStreamItem.ProvisionedAt = Utilities.ProvisionedAtNow();
            _context.OutboundStream.Add(outboundStreamItem);
            await _context.SaveChangesAsync();

            return CreatedAtAction(nameof(PostItem), new { id = outboundStreamItem.Id }, outboundStreamItem);
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpPost]
        public async Task<ActionResult<OutboundStreamDestinationAddressModel>> AddDestinationAddress([FromBody] OutboundStreamDestinationAddressModel destinationAddress)
        {
            // These checks are the same as the per-address checks in PostItem, applied to a single
            // address added on its own.
            if (!SrtSettingsJsonHelper.IsValid(destinationAddress.SrtSettingsJson, out var srtProblem))
                return BadRequest($"Invalid SRT settings: {srtProblem}");
            if (!StreamSecurityJsonHelper.IsValid(destinationAddress.SecurityJson, out var securityProblem))
                return BadRequest(securityProblem);
            if (AvbSettingsJsonHelper.IsAvb(destinationAddress.MediaTransport) &&
                !AvbSettingsJsonHelper.IsValid(destinationAddress.AvbSettingsJson, false, out var avbProblem))
                return BadRequest(avbProblem);
            _context.OutboundStreamDestinationAddress.Add(destinationAddress);
            await _context.SaveChangesAsync();

            return CreatedAtAction(nameof(PostItem), new { id = destinationAddress.Id }, destinationAddress);
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpDelete]
        public async Task<IActionResult> RemoveDestinationAddress(long id)
        {
            var destinationAddressItem = await _context.OutboundStreamDestinationAddress.FindAsync(id);

            if (destinationAddressItem == null)
            {
                return NotFound();
            }

            _context.OutboundStreamDestinationAddress.Remove(destinationAddressItem);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateDestinationAddress(long id, [FromBody] OutboundStreamDestinationAddressModel destinationAddress)
        {
            // The route id must match the body id; otherwise the request is rejected before any
            // validation or database work.
            if (id != destinationAddress.Id)
            {
                return BadRequest();
            }

            if (!SrtSettingsJsonHelper.IsValid(destinationAddress.SrtSettingsJson, out var srtProblem))
                return BadRequest($"Invalid SRT settings: {srtProblem}");
            if (!StreamSecurityJsonHelper.IsValid(destinationAddress.SecurityJson, out var securityProblem))
                return BadRequest(securityProblem);
            if (AvbSettingsJsonHelper.IsAvb(destinationAddress.MediaTransport) &&
                !AvbSettingsJsonHelper.IsValid(destinationAddress.AvbSettingsJson, false, out var avbProblem))
                return BadRequest(avbProblem);
            // Marking the detached entity as Modified makes SaveChangesAsync write every column
            // from the request body, not just the changed ones.
            _context.Entry(destinationAddress).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure becomes 404 when the row is gone; any other cause is
                // rethrown.
                if (!OutboundStreamsItemExists(id))
                {
                    return NotFound();
                }

                throw;
            }

            return NoContent();
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] OutboundStreamModel outboundStreamItem)
        {
            if (id != outboundStreamItem.Id)
            {
                return BadRequest();
            }

            var concealmentProblem = ValbeLia.Services.ConcealmentMapping.Problem(
                outboundStreamItem.PlcEnabled, outboundStreamItem.PlcFadeAfterLostPackets,
                outboundStreamItem.PlcRestoreAfterPackets, outboundStreamItem.PlcFadeMilliseconds,
                outboundStreamItem.PlcLtcEnabled, outboundStreamItem.PlcLtcChannel);
            if (concealmentProblem != null) return BadRequest(concealmentProblem);

            // AsNoTracking keeps this copy out of the change tracker. Attaching outboundStreamItem
            // below with the same key would otherwise clash with a tracked instance.
            var existing = await _context.OutboundStream.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id);
            if (existing == null) return NotFound();
            // ProvisionedAt keeps its stored value, so a client cannot change it through PUT.
            outboundStreamItem.ProvisionedAt = existing.ProvisionedAt;

            // Both the old and the new ownership keys are passed in. Changing, for example,
            // SessionId from 5 to 7, or moving the stream to another configuration id, yields two
            // different keys.
            await ValbeLia.Services.AudioEntityOwnership.FollowAsync(_context,
                ChannelsOf(existing), ChannelsOf(outboundStreamItem));

            // This runs after FollowAsync, so any changes it queued are saved together with the
            // stream in the single SaveChangesAsync below.
            _context.Entry(outboundStreamItem).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                if (!OutboundStreamsItemExists(id))
                {
                    return NotFound();
                }

                throw;
            }

            return NoContent();
        }

        [Authorize(Policy = "OutboundStreams_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var keyItem = await _context.OutboundStream.FindAsync(id);
            if (keyItem == null)
            {
                return NotFound();
            }

            // The removal is only marked here. It is persisted together with any ownership changes
            // from ReleaseAsync by the SaveChangesAsync that follows.
            _context.OutboundStream.Remove(keyItem);
            await ValbeLia.Services.AudioEntityOwnership.ReleaseAsync(_context, ChannelsOf(keyItem));
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Builds the ownership key from the stream's configuration id, the OutboundChannel entity
        /// type and the session id cast to uint. PutItem and DeleteItem use it for the old and new
        /// values.
        /// </summary>
        private static ValbeLia.Services.AudioEntityOwnerKey ChannelsOf(OutboundStreamModel s) =>
            new ValbeLia.Services.AudioEntityOwnerKey(s.AtherInstanceAudioNetworkConfigurationModelId, ValbeLia.Models.Enums.EntityType.OutboundChannel, (uint)s.SessionId);

        private bool OutboundStreamsItemExists(long id)
        {
            // Runs a synchronous existence query; it is used only in the concurrency catch blocks.
            return _context.OutboundStream.Any(e => e.Id == id);
        }
    }
}
