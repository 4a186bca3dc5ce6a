/*
 * Exposes REST endpoints over the AudioRecordingSourceChannelAssociation table, where each row
 * routes a source audio entity onto one channel index of an audio recording. Reads require the
 * AudioRecordings_Read policy and writes require AudioRecordings_Write. Create and update run the
 * same validation chain: the recording exists, the source exists, the source is not a recording
 * output, the recording has channels, and the index is in range. Every action works through the
 * injected AppDbContext and saves immediately.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AudioRecordingSourceChannelAssociationController(AppDbContext context) : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// The only state the controller keeps; every action reads and writes through this context.
        /// </summary>
        private AppDbContext _context = context;

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AudioRecordingSourceChannelAssociationModel>>> GetItems()
        {
            // Returns every association row with its source entity loaded, with no filtering or
            // paging.
            return await _context.AudioRecordingSourceChannelAssociation.Include(a => a.SourceAudioEntity).ToListAsync();
        }

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<AudioRecordingSourceChannelAssociationModel>>> GetItemsByParentId(long id)
        {
            // The id is a network configuration id, not a recording id. For example, id 5 returns
            // associations whose recording has AtherInstanceAudioNetworkConfigurationModelId 5. If
            // nothing matches, the result is an empty list rather than 404.
            return await _context.AudioRecordingSourceChannelAssociation.Include(a => a.SourceAudioEntity).Where(a => _context.AudioRecording.Any(r => r.Id == a.AudioRecordingModelId && r.AtherInstanceAudioNetworkConfigurationModelId == id)).ToListAsync();
        }

        [Authorize(Policy = "AudioRecordings_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<AudioRecordingSourceChannelAssociationModel?>> GetItem(long id)
        {
            // SingleOrDefaultAsync throws if more than one row matches, so this relies on Id being
            // unique.
            var item = await _context.AudioRecordingSourceChannelAssociation.Include(a => a.SourceAudioEntity).SingleOrDefaultAsync(a => a.Id == id);
            if (item == null)
            {
                return NotFound();
            }
            return item;
        }

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPost]
        public async Task<ActionResult<AudioRecordingSourceChannelAssociationModel>> PostItem([FromBody] AudioRecordingSourceChannelAssociationModel item)
        {
            // Clearing the navigation properties leaves only the foreign key ids in play, so Add
            // does not also start tracking nested objects sent in the body.
            item.AudioRecording = null;
            item.SourceAudioEntity = null;
            var recording = await _context.AudioRecording.FindAsync(item.AudioRecordingModelId);
            if (recording is null)
            {
                return BadRequest("Audio recording not found");
            }
            var sourceEntity = await _context.AudioEntity.FindAsync(item.SourceAudioEntityModelId);
            if (sourceEntity is null)
            {
                return BadRequest("Source audio entity not found");
            }
            // A recording's own output channels are rejected as sources, so one recording's output
            // cannot be routed in as a source.
            if (sourceEntity.EntityType == ValbeLia.Models.Enums.EntityType.AudioRecording)
            {
                return BadRequest("Recording output channels cannot be used as sources.");
            }
            var channelCount = await AudioRecordingChannelCounter.GetChannelCountAsync(_context, recording.AtherInstanceAudioNetworkConfigurationModelId, recording.RecordingId);
            if (channelCount == 0)
            {
                return BadRequest("Add recording output channels before adding source routes.");
            }
            // Accepts indexes from 0 to channelCount - 1. For example, a count of 4 accepts 0
            // through 3; an index of 4 is rejected with "between 0 and 3".
            if (item.RecordingChannelIndex < 0 || item.RecordingChannelIndex >= channelCount)
            {
                return BadRequest($"RecordingChannelIndex must be between 0 and {channelCount - 1}.");
            }
            _context.AudioRecordingSourceChannelAssociation.Add(item);
            await _context.SaveChangesAsync();
            // Item.Id is populated by the save above, and the Location header points at GetItem
            // for that id.
            return CreatedAtAction(nameof(GetItem), new
            {
                id = item.Id
            }, item);
        }

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] AudioRecordingSourceChannelAssociationModel item)
        {
            // The route id and the body id must agree before anything is looked up.
            if (id != item.Id)
            {
                return BadRequest();
            }
            item.AudioRecording = null;
            item.SourceAudioEntity = null;
            var recording = await _context.AudioRecording.FindAsync(item.AudioRecordingModelId);
            if (recording is null)
            {
                return BadRequest("Audio recording not found");
            }
            var sourceEntity = await _context.AudioEntity.FindAsync(item.SourceAudioEntityModelId);
            if (sourceEntity is null)
            {
                return BadRequest("Source audio entity not found");
            }
            if (sourceEntity.EntityType == ValbeLia.Models.Enums.EntityType.AudioRecording)
            {
                return BadRequest("Recording output channels cannot be used as sources.");
            }
            var channelCount = await AudioRecordingChannelCounter.GetChannelCountAsync(_context, recording.AtherInstanceAudioNetworkConfigurationModelId, recording.RecordingId);
            if (channelCount == 0)
            {
                return BadRequest("Add recording output channels before editing source routes.");
            }
            if (item.RecordingChannelIndex < 0 || item.RecordingChannelIndex >= channelCount)
            {
                return BadRequest($"RecordingChannelIndex must be between 0 and {channelCount - 1}.");
            }
            // Marks every column as modified without loading the stored row, so the body
            // overwrites it entirely. A row that no longer exists surfaces as a concurrency
            // exception.
            _context.Entry(item).State = EntityState.Modified;
            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A missing row becomes 404; any other concurrency conflict is rethrown unchanged.
                var exists = await _context.AudioRecordingSourceChannelAssociation.AnyAsync(e => e.Id == id);
                if (!exists)
                {
                    return NotFound();
                }
                throw;
            }
            return NoContent();
        }

        [Authorize(Policy = "AudioRecordings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // Looks up by primary key; an unknown id yields 404, otherwise the row is removed and
            // 204 returned.
            var item = await _context.AudioRecordingSourceChannelAssociation.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }
            _context.AudioRecordingSourceChannelAssociation.Remove(item);
            await _context.SaveChangesAsync();
            return NoContent();
        }
    }
}
