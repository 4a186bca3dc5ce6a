/*
 * Serves create, read, update and delete endpoints for audio entity rows held in AppDbContext.
 * Read results pass through DisabledConfigurationItems.MarkAsync before they are returned. Single
 * post, bulk post and delete each save first and then call ReindexChannelIndices. That call
 * renumbers ChannelIndex for every row sharing the same configuration id, session id, entity type
 * and audio direction. Saving must come first, because the reindex query reads the database and
 * would otherwise miss new rows or still count deleted ones.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AudioEntityController : ControllerBase
    {
        /// <summary>
        /// All queries and saves share this one context, so the instances a write has just added
        /// are the same tracked objects the reindex later updates.
        /// </summary>
        private AppDbContext _context;
        public AudioEntityController(AppDbContext context, ILogger<AudioEntityController> logger)
        {
            _context = context;
        }

        [AllowAnonymous]
        [HttpGet()]
        public async Task<ActionResult<IEnumerable<AudioEntityModel>>> GetItems()
        {
            return await DisabledConfigurationItems.MarkAsync(_context, await _context.AudioEntity
                .ToListAsync());
        }

        [AllowAnonymous]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<AudioEntityModel>>> GetItemByParent(long id)
        {
            if (_context.AudioEntity.Where(o => o.AtherInstanceAudioNetworkConfigurationModelId == id) is { } result)
            {
                // The query runs here, and the whole list is marked before it is returned.
                return await DisabledConfigurationItems.MarkAsync(_context, await result
                    .ToListAsync());
            }
            return NotFound();
        }

        [AllowAnonymous]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<AudioEntityModel>> GetItem(long id)
        {
            // FindAsync looks up by primary key and checks entities the context already tracks
            // before querying the database.
            AudioEntityModel? AudioEntityItem = await _context.AudioEntity.FindAsync(id);

            if (AudioEntityItem == null)
            {
                return NotFound();
            }

            // The collection expression wraps the single item so that it goes through the same
            // list-based marking as the other read endpoints.
            await DisabledConfigurationItems.MarkAsync(_context, [AudioEntityItem]);

            return AudioEntityItem;
        }

        /// <summary>
        /// WARNING: ChannelIndex gets overwritten with the list position of the input "AudioEntityItem".
        /// E.g.:
        ///     1. Post Sporadic-Local Item
        ///     2. Post Sporadic-Local Item
        ///     3. Post Sporadic-Playback Item
        ///     4. Post Sporadic-Local Item
        ///     Then the ChannelIndexes of those 4 entries will become
        ///     1 - 0
        ///     2 - 1
        ///     3 - 0
        ///     4 - 2
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult<AudioEntityModel>> PostItem(
            [FromBody] AudioEntityModel AudioEntityItem)
        {
            _context.AudioEntity.Add(AudioEntityItem);
            // This save must come before the reindex, which orders rows by Id and reads them from
            // the database.
            await _context.SaveChangesAsync();
            // Any ChannelIndex sent in the body is replaced; for example, if the group holds ids 3
            // and 5 at indices 0 and 1, a new row with id 8 gets index 2.
            await ReindexChannelIndices(AudioEntityItem.AtherInstanceAudioNetworkConfigurationModelId, AudioEntityItem.SessionId, AudioEntityItem.EntityType, AudioEntityItem.AudioDirection);

            // The returned instance is tracked, so it carries the ChannelIndex that the reindex
            // just set.
            return CreatedAtAction(nameof(PostItem), new { id = AudioEntityItem.Id }, AudioEntityItem);
        }

        /// <summary>
        /// ChannelIndex gets overwritten with the list position of the input "AudioEntityItem".
        /// E.g.:
        ///     1. Post Sporadic-Local Item
        ///     2. Post Sporadic-Local Item
        ///     3. Post Sporadic-Playback Item
        ///     4. Post Sporadic-Local Item
        ///     Then the ChannelIndexes of those 4 entries will become
        ///     1 - 0
        ///     2 - 1
        ///     3 - 0
        ///     4 - 2
        /// </summary>
        [AllowAnonymous]
        [HttpPost("bulk")]
        public async Task<ActionResult<IEnumerable<AudioEntityModel>>> PostItems(
            [FromBody] List<AudioEntityModel> audioEntityItems)
        {
            // A null or empty body is rejected before anything is added or saved.
            if (audioEntityItems is null || !audioEntityItems.Any())
            {
                return BadRequest("No items provided");
            }

            // Grouping uses anonymous-type value equality, so items sharing all four key fields
            // fall into one group and are reindexed once. For example, two items of one type and
            // one of another give two reindex calls.
            var groups = audioEntityItems
                .GroupBy(e => new { e.AtherInstanceAudioNetworkConfigurationModelId, e.SessionId, e.EntityType, e.AudioDirection })
                .ToList();
            _context.AudioEntity.AddRange(audioEntityItems);
            await _context.SaveChangesAsync();
            foreach (var group in groups)
            {
                await ReindexChannelIndices(group.Key.AtherInstanceAudioNetworkConfigurationModelId, group.Key.SessionId, group.Key.EntityType, group.Key.AudioDirection);
            }

            return CreatedAtAction("GetItems", audioEntityItems);
        }

        [Authorize]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id,
            [FromBody] AudioEntityModel AudioEntityItem)
        {
            // The route id must match the body id, or nothing is saved.
            if (id != AudioEntityItem.Id)
            {
                return BadRequest();
            }

            // Marking the entity Modified overwrites every column with the body values, including
            // ChannelIndex, and no reindex follows.
            _context.Entry(AudioEntityItem).State = EntityState.Modified;
            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // On a concurrency failure, a row that no longer exists gives 404, and any other
                // case rethrows the exception.
                if (!AudioEntityItemExists(id))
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

        [Authorize]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            AudioEntityModel? AudioEntityItem = await _context.AudioEntity.FindAsync(id);
            if (AudioEntityItem == null)
            {
                return NotFound();
            }
            // The four grouping values are copied before removal, so the reindex can still target
            // the group once the row is gone.
            long configurationId = AudioEntityItem.AtherInstanceAudioNetworkConfigurationModelId;
            uint sessionId = AudioEntityItem.SessionId;
            EntityType entityType = AudioEntityItem.EntityType;
            AudioDirection audioDirection = AudioEntityItem.AudioDirection;

            // Channel associations for this id are handled before the row is removed and the
            // changes are saved.
            _context.RemoveAudioStreamChannelAssociationsForEntities([id]);
            _context.AudioEntity.Remove(AudioEntityItem);
            await _context.SaveChangesAsync();
            // The remaining rows are renumbered to close the gap; for example, deleting the middle
            // of indices 0, 1, 2 leaves 0, 1.
            await ReindexChannelIndices(configurationId, sessionId, entityType, audioDirection);

            return NoContent();
        }

        private async Task ReindexChannelIndices(
            long configurationId,
            uint sessionId,
            EntityType entityType,
            AudioDirection audioDirection)
        {
            // Ordering by Id makes each row's position its index, so older rows keep lower
            // indices. An empty group changes nothing.
            var entities = await _context.AudioEntity.Where(e =>
                e.AtherInstanceAudioNetworkConfigurationModelId == configurationId
                && e.SessionId == sessionId
                && e.EntityType == entityType
                && e.AudioDirection == audioDirection)
            .OrderBy(e => e.Id)
            .ToListAsync();

            for (int i = 0; i < entities.Count; i++)
            {
                entities[i].ChannelIndex = (uint)i;
            }
            await _context.SaveChangesAsync();
        }

        private bool AudioEntityItemExists(long id)
        {
            // This queries the database directly and is used only to tell a missing row apart from
            // other concurrency failures.
            return _context.AudioEntity.Any(e => e.Id == id);
        }
    }
}
