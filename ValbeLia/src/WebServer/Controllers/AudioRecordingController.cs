/*
 * Provides authorized HTTP endpoints to list, fetch, create, update and delete audio recording
 * records through an EF Core context. Every record returned has NumberOfChannels recomputed by
 * AudioRecordingChannelCounter from its network configuration id and RecordingId. Writes check the
 * Plc settings with ConcealmentMapping.Problem before any database change. Updates move channel
 * ownership from the old key to the new key, and deletes release it, through AudioEntityOwnership
 * using the key built by ChannelsOf.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AudioRecordingController : ControllerBase
    {
        /// <summary>
        /// One context serves every action and helper in a request, so helpers see the same tracked
        /// entities.
        /// </summary>
        private readonly AppDbContext dbContext;

        public AudioRecordingController(AppDbContext context)
        {
            dbContext = context;
        }

        [HttpGet, Authorize(Policy = "AudioRecordings_Read")]
        public async Task<ActionResult<IEnumerable<AudioRecordingModel>>> GetItems()
        {
            // Records are loaded untracked, so the computed NumberOfChannels set on them is
            // returned but never saved.
            var recordings = await dbContext.AudioRecording.AsNoTracking().ToListAsync();
            // Each record gets its own channel count lookup, so a list of N records makes N
            // lookups.
            await ApplyComputedNumberOfChannelsAsync(recordings);
            return recordings;
        }

        [HttpGet("{id:long}"), Authorize(Policy = "AudioRecordings_Read")]
        public async Task<ActionResult<IEnumerable<AudioRecordingModel>>> GetItemsByParentId(long id)
        {
            // When no record belongs to the given configuration id, an empty list is returned
            // rather than 404.
            var recordings = await dbContext.AudioRecording
                .AsNoTracking()
                .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();
            await ApplyComputedNumberOfChannelsAsync(recordings);
            return recordings;
        }

        [HttpGet("{id:long}"), Authorize(Policy = "AudioRecordings_Read")]
        public async Task<ActionResult<AudioRecordingModel>> GetItem(long id)
        {
            // SingleOrDefaultAsync throws if more than one row has this id; no match gives null
            // and then 404.
            var audioRecordingItem = await dbContext.AudioRecording.AsNoTracking().Where(ar => ar.Id == id).SingleOrDefaultAsync();
            if (audioRecordingItem == null)
            {
                return NotFound();
            }
            await ApplyComputedNumberOfChannelsAsync(audioRecordingItem);
            return audioRecordingItem;
        }

        [HttpPost, Authorize(Policy = "AudioRecordings_Write")]
        public async Task<ActionResult<AudioRecordingModel>> PostItem([FromBody] AudioRecordingModel audioRecordingItem)
        {
            // Validation runs before Add, so a record with invalid Plc settings is never stored.
            var problem = ConcealmentMapping.Problem(
                audioRecordingItem.PlcEnabled, audioRecordingItem.PlcFadeAfterLostPackets,
                audioRecordingItem.PlcRestoreAfterPackets, audioRecordingItem.PlcFadeMilliseconds,
                audioRecordingItem.PlcLtcEnabled, audioRecordingItem.PlcLtcChannel);
            if (problem != null) return BadRequest(problem);

            dbContext.AudioRecording.Add(audioRecordingItem);
            await dbContext.SaveChangesAsync();
            // The count is computed on the entity the context is tracking, so the second save
            // writes NumberOfChannels to the stored row.
            await ApplyComputedNumberOfChannelsAsync(audioRecordingItem);
            await dbContext.SaveChangesAsync();
            return CreatedAtAction("PostItem", new { id = audioRecordingItem.Id }, audioRecordingItem);
        }

        [HttpPut("{id}"), Authorize(Policy = "AudioRecordings_Write")]
        public async Task<IActionResult> PutItem(long id, [FromBody] AudioRecordingModel incoming)
        {
            // The route id must equal the body's Id; a mismatch is rejected before any validation
            // or lookup.
            if (id != incoming.Id)
            {
                return BadRequest();
            }

            var problem = ConcealmentMapping.Problem(
                incoming.PlcEnabled, incoming.PlcFadeAfterLostPackets,
                incoming.PlcRestoreAfterPackets, incoming.PlcFadeMilliseconds,
                incoming.PlcLtcEnabled, incoming.PlcLtcChannel);
            if (problem != null) return BadRequest(problem);

            // FindAsync returns a tracked entity, so the field assignments below are written by
            // the later SaveChangesAsync.
            var existing = await dbContext.AudioRecording.FindAsync(id);
            if (existing == null)
            {
                return NotFound();
            }

            // This must run before the fields are copied, because ChannelsOf(existing) still reads
            // the old configuration id and RecordingId at this point.
            await AudioEntityOwnership.FollowAsync(dbContext, ChannelsOf(existing), ChannelsOf(incoming));

            // Only the fields listed here come from the request; Id stays as stored and
            // NumberOfChannels is recomputed below.
            existing.RecordingId = incoming.RecordingId;
            existing.FilePath = incoming.FilePath;
            existing.SampleRate = incoming.SampleRate;
            existing.Format = incoming.Format;
            existing.RecordingName = incoming.RecordingName;
            existing.Enabled = incoming.Enabled;
            existing.PlcEnabled = incoming.PlcEnabled;
            existing.PlcFadeAfterLostPackets = incoming.PlcFadeAfterLostPackets;
            existing.PlcRestoreAfterPackets = incoming.PlcRestoreAfterPackets;
            existing.PlcFadeMilliseconds = incoming.PlcFadeMilliseconds;
            existing.PlcLtcEnabled = incoming.PlcLtcEnabled;
            existing.PlcLtcChannel = incoming.PlcLtcChannel;
            existing.AutoStart = incoming.AutoStart;
            existing.MaxDurationSeconds = incoming.MaxDurationSeconds;
            existing.MaxFileSizeBytes = incoming.MaxFileSizeBytes;
            existing.SplitFiles = incoming.SplitFiles;
            existing.SplitDurationSeconds = incoming.SplitDurationSeconds;
            existing.StartImmediately = incoming.StartImmediately;
            existing.WriteTimeReference = incoming.WriteTimeReference;
            existing.AtherInstanceAudioNetworkConfigurationModelId = incoming.AtherInstanceAudioNetworkConfigurationModelId;
            // Recomputed after the new configuration id and RecordingId are assigned, so the count
            // matches the updated key.
            await ApplyComputedNumberOfChannelsAsync(existing);

            try
            {
                await dbContext.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // On a concurrency conflict, a row deleted meanwhile gives 404; any other conflict
                // propagates to the caller.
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

        [HttpDelete("{id:long}"), Authorize(Policy = "AudioRecordings_Write")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var audioRecordingItem = await dbContext.AudioRecording.FindAsync(id);
            if (audioRecordingItem == null)
            {
                return NotFound();
            }

            // Remove only stages the deletion; it is committed together with the ownership release
            // at the following SaveChangesAsync.
            dbContext.AudioRecording.Remove(audioRecordingItem);
            await AudioEntityOwnership.ReleaseAsync(dbContext, ChannelsOf(audioRecordingItem));
            await dbContext.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Builds the ownership key from the configuration id, the AudioRecording entity type and
        /// RecordingId cast to uint.
        /// </summary>
        private static AudioEntityOwnerKey ChannelsOf(AudioRecordingModel s)
        {
            return new AudioEntityOwnerKey(
                s.AtherInstanceAudioNetworkConfigurationModelId,
                ValbeLia.Models.Enums.EntityType.AudioRecording,
                (uint)s.RecordingId);
        }

        /// <summary>
        /// Synchronous query, used only in the concurrency handler of PutItem.
        /// </summary>
        private bool AudioRecordingItemExists(long id)
        {
            return dbContext.AudioRecording.Any(e => e.Id == id);
        }

        private async Task ApplyComputedNumberOfChannelsAsync(AudioRecordingModel item)
        {
            item.NumberOfChannels = await AudioRecordingChannelCounter.GetChannelCountAsync(dbContext, item.AtherInstanceAudioNetworkConfigurationModelId, item.RecordingId);
        }

        /// <summary>
        /// Items are awaited one after another because a single EF Core context does not allow
        /// concurrent operations.
        /// </summary>
        private async Task ApplyComputedNumberOfChannelsAsync(List<AudioRecordingModel> items)
        {
            foreach (var item in items)
            {
                await ApplyComputedNumberOfChannelsAsync(item);
            }
        }
    }
}
