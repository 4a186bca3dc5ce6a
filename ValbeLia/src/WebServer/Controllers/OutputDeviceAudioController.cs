/*
 * ASP.NET Core API controller that serves create, read, update and delete requests for
 * OutputDeviceAudio records through the EF Core context, and starts or stops an instance's
 * output-device activators live stream. Create and update first check the Plc settings with
 * ConcealmentMapping.Problem and reject the request before anything is saved. Create stamps
 * ProvisionedAt on the server, while update keeps the stored value. Delete also queues removal of
 * the matching outbound output-device audio entities, so one SaveChanges commits both.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.WebServer.Services;
using Grpc.Core;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class OutputDeviceAudioController : ControllerBase
    {
        private readonly AppDbContext _context;
        private readonly AtherInstanceManager _atherInstanceManager;
        private readonly LiveStreamViewers _liveStreamViewers;

        /// <summary>
        /// Stream key shared by start and stop, so both calls address the same viewer registration
        /// for an instance.
        /// </summary>
        private const string ActivatorsStream = "output-device-activators";

        public OutputDeviceAudioController(
            AppDbContext context,
            AtherInstanceManager atherInstanceManager,
            LiveStreamViewers liveStreamViewers)
        {
            _context = context;
            _atherInstanceManager = atherInstanceManager;
            _liveStreamViewers = liveStreamViewers;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult> StartActivatorsStream(long id)
        {
            // Only an instance with a client from the manager can have its stream started;
            // otherwise the caller gets 404.
            if (_atherInstanceManager.GetClient(id) == null)
                return NotFound("Instance not found or offline.");
            // The start and stop delegates are handed to LiveStreamViewers with the caller's
            // HttpContext, and that class decides when each one runs.
            await _liveStreamViewers.StartAsync(HttpContext, id, ActivatorsStream,
                c => c.StartOutputDeviceActivatorsStream(),
                c => c.StopOutputDeviceActivatorsStream());
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult> StopActivatorsStream(long id)
        {
            // Unlike start, this does not check whether the instance still has a client.
            await _liveStreamViewers.StopAsync(HttpContext, id, ActivatorsStream);
            return NoContent();
        }

        [Authorize(Policy = "OutputDeviceAudio_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<OutputDeviceAudioModel>>> GetItems()
            => await _context.OutputDeviceAudio.ToListAsync();

        [Authorize(Policy = "OutputDeviceAudio_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<OutputDeviceAudioModel>>> GetItemByParent(long id)
        {
            // Returns every row whose parent configuration id equals id; an id with no matching
            // rows gives an empty list with status 200.
            var item = await _context.OutputDeviceAudio
                .Where(o => o.AtherInstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();

            return item is null ? NotFound() : item;
        }

        [Authorize(Policy = "OutputDeviceAudio_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<OutputDeviceAudioModel>> GetItem(long id)
        {
            // FindAsync looks up by primary key, and a missing key yields null and so 404.
            var item = await _context.OutputDeviceAudio.FindAsync(id);

            return item is null ? NotFound() : item;
        }

        [Authorize(Policy = "OutputDeviceAudio_Write")]
        [HttpPost]
        public async Task<ActionResult<OutputDeviceAudioModel>> PostItem([FromBody] OutputDeviceAudioModel OutputDeviceAudioItem)
        {
            // A non-null result describes what is wrong with the Plc fields and becomes the 400
            // body; null means the settings passed.
            string? plcProblem = ConcealmentMapping.Problem(OutputDeviceAudioItem.PlcEnabled,
                OutputDeviceAudioItem.PlcFadeAfterLostPackets, OutputDeviceAudioItem.PlcRestoreAfterPackets,
                OutputDeviceAudioItem.PlcFadeMilliseconds, OutputDeviceAudioItem.PlcLtcEnabled,
                OutputDeviceAudioItem.PlcLtcChannel);
            if (plcProblem != null) return BadRequest(plcProblem);
            // Any ProvisionedAt sent by the client is replaced by the server's time.
            OutputDeviceAudioItem.ProvisionedAt = Utilities.ProvisionedAtNow();
            _context.OutputDeviceAudio.Add(OutputDeviceAudioItem);
            await _context.SaveChangesAsync();

            return CreatedAtAction(nameof(PostItem), new { id = OutputDeviceAudioItem.Id }, OutputDeviceAudioItem);
        }

        [Authorize(Policy = "OutputDeviceAudio_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] OutputDeviceAudioModel OutputDeviceAudioItem)
        {
            // The route id must equal the body's Id, so one request cannot update a different row
            // than the URL names.
            if (id != OutputDeviceAudioItem.Id)
            {
                return BadRequest();
            }
            string? plcProblem = ConcealmentMapping.Problem(OutputDeviceAudioItem.PlcEnabled,
                OutputDeviceAudioItem.PlcFadeAfterLostPackets, OutputDeviceAudioItem.PlcRestoreAfterPackets,
                OutputDeviceAudioItem.PlcFadeMilliseconds, OutputDeviceAudioItem.PlcLtcEnabled,
                OutputDeviceAudioItem.PlcLtcChannel);
            if (plcProblem != null) return BadRequest(plcProblem);
            var OutputDeviceAudio = OutputDeviceAudioItem;
            // Copies the stored ProvisionedAt so an update cannot change it; AsNoTracking leaves
            // no tracked entity with this key, which lets the body object be attached below. If
            // the row is gone this yields the default, and the save then updates zero rows and
            // throws.
            OutputDeviceAudio.ProvisionedAt = await _context.OutputDeviceAudio
                .AsNoTracking().Where(i => i.Id == id).Select(i => i.ProvisionedAt).FirstOrDefaultAsync();

            // Marking the whole entity Modified overwrites every column with the body's values,
            // not only the changed ones.
            _context.Entry(OutputDeviceAudioItem).State = EntityState.Modified;

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure on a row that no longer exists becomes 404; any other
                // cause is rethrown.
                if (!OutputDeviceAudiosItemExists(id))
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

        [Authorize(Policy = "OutputDeviceAudio_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var OutputDeviceAudioItem = await _context.OutputDeviceAudio.FindAsync(id);
            if (OutputDeviceAudioItem == null)
            {
                return NotFound();
            }

            _context.OutputDeviceAudio.Remove(OutputDeviceAudioItem);
            // SessionId is cast to uint to match AudioEntity.SessionId; these removals stay
            // pending until the save below.
            _context.RemoveAudioEntities(_context.AudioEntity
                .Where(ae => ae.SessionId == (uint)OutputDeviceAudioItem.SessionId &&
                             ae.AudioDirection == ValbeLia.Models.Enums.AudioDirection.Outbound &&
                             ae.EntityType == ValbeLia.Models.Enums.EntityType.OutputDevice));
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Synchronous query used only after a failed save in PutItem.
        /// </summary>
        private bool OutputDeviceAudiosItemExists(long id)
        {
            return _context.OutputDeviceAudio.Any(e => e.Id == id);
        }
    }
}
