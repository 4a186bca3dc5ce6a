/*
 * Create, read, update and delete endpoints for audio recordings. Every response and every write
 * recomputes NumberOfChannels through AudioRecordingChannelCounter from the recording's
 * configuration id and RecordingId, so the value never comes from the client. Post and put check
 * the Plc settings with ConcealmentMapping.Problem before the database is touched. Delete also
 * clears the audio entities that control the recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Agents;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Services;
using static ValbeLia.DataExchange.ColouredFormatted;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Reads need the AudioRecordings_Read policy and writes need AudioRecordings_Write. Routes
    /// carry the action name, e.g. GET api/AudioRecording/GetItem/5.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AudioRecordingController : ControllerBase
    {
        private readonly AppDbContext _context;

        public AudioRecordingController(AppDbContext context)
        {
            _context = context;
        }

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AudioRecordingModel>>> GetItems()
        {
            // Rows are untracked, so the channel counts set afterwards only change the returned
            // objects and are not saved here.
            var list = await _context.AudioRecording.AsNoTracking().ToListAsync();
            await ApplyComputedNumberOfChannelsAsync(list);
            return list;
        }

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<AudioRecordingModel>>> GetItemsByParentId(long id)
        {
            // Filters by parent configuration id; an id with no recordings gives an empty list,
            // not 404.
            var list = await _context.AudioRecording.AsNoTracking()
                .Where(ar => ar.AtherInstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();
            await ApplyComputedNumberOfChannelsAsync(list);
            return list;
        }

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<AudioRecordingModel>> GetItem(long id)
        {
            // Gives null when no row has the id, which becomes 404 below.
            var audioRecordingItem = await _context.AudioRecording.AsNoTracking()
                .Where(ar => ar.Id == id)
                .SingleOrDefaultAsync();

            if (audioRecordingItem == null)
            {
                return NotFound();
            }

            await ApplyComputedNumberOfChannelsAsync(audioRecordingItem);
            return audioRecordingItem;
        }

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPost]
        public async Task<ActionResult<AudioRecordingModel>> PostItem([FromBody] AudioRecordingModel audioRecordingItem)
        {
            // Problem yields null when the Plc settings are acceptable, otherwise a value returned
            // as the 400 body, before anything is added to the context.
            var plcProblem = ConcealmentMapping.Problem(audioRecordingItem.PlcEnabled, audioRecordingItem.PlcFadeAfterLostPackets, audioRecordingItem.PlcRestoreAfterPackets, audioRecordingItem.PlcFadeMilliseconds, audioRecordingItem.PlcLtcEnabled, audioRecordingItem.PlcLtcChannel);
            if (plcProblem != null) return BadRequest(plcProblem);

            // The first save writes the new row. The entity stays tracked, so the count computed
            // next is persisted by the second save.
            _context.AudioRecording.Add(audioRecordingItem);
            await _context.SaveChangesAsync();

            await ApplyComputedNumberOfChannelsAsync(audioRecordingItem);
            await _context.SaveChangesAsync();

            // The Location header is built from PostItem and the saved entity's Id.
            return CreatedAtAction(nameof(PostItem), new { id = audioRecordingItem.Id }, audioRecordingItem);
        }

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] AudioRecordingModel incoming)
        {
            // The route id must equal the body's Id; PUT .../5 with Id 6 gets 400 before
            // validation or lookup.
            if (id != incoming.Id)
            {
                return BadRequest();
            }

            var plcProblem = ConcealmentMapping.Problem(incoming.PlcEnabled, incoming.PlcFadeAfterLostPackets, incoming.PlcRestoreAfterPackets, incoming.PlcFadeMilliseconds, incoming.PlcLtcEnabled, incoming.PlcLtcChannel);
            if (plcProblem != null) return BadRequest(plcProblem);

            // FindAsync returns a tracked entity, so the copies below are what the save writes. Id
            // and NumberOfChannels are not taken from the body.
            var item = await _context.AudioRecording.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }

            item.RecordingId = incoming.RecordingId;
            item.FilePath = incoming.FilePath;
            item.SampleRate = incoming.SampleRate;
            item.Format = incoming.Format;
            item.RecordingName = incoming.RecordingName;
            item.Enabled = incoming.Enabled;
            item.PlcEnabled = incoming.PlcEnabled;
            item.PlcFadeAfterLostPackets = incoming.PlcFadeAfterLostPackets;
            item.PlcRestoreAfterPackets = incoming.PlcRestoreAfterPackets;
            item.PlcFadeMilliseconds = incoming.PlcFadeMilliseconds;
            item.PlcLtcEnabled = incoming.PlcLtcEnabled;
            item.PlcLtcChannel = incoming.PlcLtcChannel;
            item.AutoStart = incoming.AutoStart;
            item.MaxDurationSeconds = incoming.MaxDurationSeconds;
            item.MaxFileSizeBytes = incoming.MaxFileSizeBytes;
            item.SplitFiles = incoming.SplitFiles;
            item.SplitDurationSeconds = incoming.SplitDurationSeconds;
            item.StartImmediately = incoming.StartImmediately;
            item.WriteTimeReference = incoming.WriteTimeReference;
            item.AtherInstanceAudioNetworkConfigurationModelId = incoming.AtherInstanceAudioNetworkConfigurationModelId;

            // Runs after the configuration id and RecordingId are copied, so a recording moved to
            // another configuration gets that configuration's count.
            await ApplyComputedNumberOfChannelsAsync(item);

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure for a row that no longer exists maps to 404; any other is
                // rethrown.
                if (!AudioRecordingItemExists(id))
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

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var audioRecordingItem = await _context.AudioRecording.FindAsync(id);
            if (audioRecordingItem == null)
            {
                return NotFound();
            }

            _context.AudioRecording.Remove(audioRecordingItem);
            // Also targets AudioRecordingControl entities whose configuration id matches and whose
            // SessionId equals RecordingId cast to uint. Both removals are written by the single
            // save below.
            _context.RemoveAudioEntities(_context.AudioEntity.Where(ae =>
                ae.AtherInstanceAudioNetworkConfigurationModelId == audioRecordingItem.AtherInstanceAudioNetworkConfigurationModelId &&
                ae.SessionId == (uint)audioRecordingItem.RecordingId && ae.EntityType == ATEntityType.AudioRecordingControl));
            await _context.SaveChangesAsync();

            return NoContent();
        }

        private bool AudioRecordingItemExists(long id)
        {
            // Synchronous query, used only from the concurrency handler in PutItem.
            return _context.AudioRecording.Any(e => e.Id == id);
        }

        private async Task ApplyComputedNumberOfChannelsAsync(AudioRecordingModel item)
        {
            // The count depends on both the configuration id and RecordingId; any NumberOfChannels
            // sent by a client is overwritten.
            item.NumberOfChannels = await AudioRecordingChannelCounter.GetChannelCountAsync(_context, item.AtherInstanceAudioNetworkConfigurationModelId, item.RecordingId);
        }

        private async Task ApplyComputedNumberOfChannelsAsync(List<AudioRecordingModel> items)
        {
            // Awaits each lookup in turn, one per item, so the shared context never runs two
            // operations at once.
            foreach (var item in items)
            {
                await ApplyComputedNumberOfChannelsAsync(item);
            }
        }
    }
}
