/*
 * Validates and stores speech transcriber records for an audio network configuration, reading and
 * writing them through the injected database context. Read endpoints use no-tracking queries and
 * load each transcriber's Keywords. Create and update both run the private Problem check before
 * anything is saved, and a null result means the input passed. That check runs in order:
 * TranscriberMapping.Problem on the settings, then the configuration, the source audio entity, and
 * session id uniqueness. Update first rejects an id mismatch, a missing record or a change of
 * configuration.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
	/// <summary>
	/// REST endpoints that manage the speech transcribers of an audio network configuration.
	/// </summary>
    [Route("api/[controller]/[Action]")]
	[ApiController]
    public class TranscriberController(AppDbContext context) : ControllerBase
    {
        private AppDbContext db = context;

		[Authorize(Policy = "Transcribers_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<IEnumerable<TranscriberModel>>> GetItemsByParentId(long id)
		{
			// Filters by configuration id, so an unknown configuration yields an empty list rather
			// than NotFound.
			return await db.Transcriber
			               .AsNoTracking()
			               .Include(t => t.Keywords)
			               .Where(t => t.AtherInstanceAudioNetworkConfigurationModelId == id)
			               .OrderBy(t => t.SessionId)
			               .ToListAsync();
		}

		[Authorize(Policy = "Transcribers_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<TranscriberModel>> GetItem(long id)
		{
			var item = await db.Transcriber
			                   .AsNoTracking()
			                   .Include(t => t.Keywords)
			                   .SingleOrDefaultAsync(t => t.Id == id);

			// A null result becomes a 404; SingleOrDefaultAsync throws if more than one row
			// matches the id.
			return item ?? (ActionResult<TranscriberModel>)NotFound();
		}

		/// <summary>
		/// Returns one more than the highest session id used on a configuration, or 1 if
		/// the configuration has no transcriber yet.
		/// </summary>
		[Authorize(Policy = "Transcribers_Read")]
		[HttpGet("{id:long}")]
		public async Task<ActionResult<long>> GetNextSessionId(long id)
		{
			var used = await db.Transcriber
			                   .Where(t => t.AtherInstanceAudioNetworkConfigurationModelId == id)
			                   .Select(t => t.SessionId)
			                   .ToListAsync();

			// Gaps are not reused: with session ids 1, 2 and 5 in use, the result is 6.
			return used.Count == 0 ? 1L : used.Max() + 1;
		}

        [Authorize(Policy = "Transcribers_Write")]
		[HttpPost]
		public async Task<ActionResult<TranscriberModel>> PostItem([FromBody] TranscriberModel incoming)
		{
			// A null id means every existing transcriber on the configuration counts when checking
			// for a session id conflict.
			var problem = await Problem(incoming, null);

			if (problem != null)
			{
				return BadRequest(problem);
			}

			// Only the configuration, session id and name are taken directly from the body, so a
			// client-supplied Id is not copied here.
			var item = new TranscriberModel
			           {
				           AtherInstanceAudioNetworkConfigurationModelId = incoming.AtherInstanceAudioNetworkConfigurationModelId,
				           SessionId                                     = incoming.SessionId,
				           Name                                          = incoming.Name
			           };

			TranscriberMapping.CopySettings(incoming, item);

            db.Transcriber.Add(item);
            await db.SaveChangesAsync();

			// The Location header points at GetItem with the id the entity holds after saving.
			return CreatedAtAction(nameof(GetItem), new {item.Id}, item);
		}

        [Authorize(Policy = "Transcribers_Write")]
		[HttpPut("{id:long}")]
		public async Task<IActionResult> PutItem(long id, [FromBody] TranscriberModel incoming)
		{
			if (incoming.Id != id)
			{
				return BadRequest("The id in the address and the body don't match.");
			}

			// This query tracks the entity, so the changes CopySettings makes to it are what
			// SaveChangesAsync writes.
			var existing = await db.Transcriber
			                       .Include(t => t.Keywords)
			                       .SingleOrDefaultAsync(t => t.Id == id);

			if (existing == null)
			{
				return NotFound();
			}

			// Checked before validation, so a move is refused even when the target configuration
			// would pass.
			if (incoming.AtherInstanceAudioNetworkConfigurationModelId != existing.AtherInstanceAudioNetworkConfigurationModelId)
			{
				return BadRequest("A transcriber can't move to another configuration.");
			}

			// Passing this id excludes the record itself from the uniqueness check. For example,
			// record 7 keeps session 3 without conflict, but a new transcriber using session 3 is
			// rejected.
			var problem = await Problem(incoming, id);

			if (problem != null)
			{
				return BadRequest(problem);
			}

			TranscriberMapping.CopySettings(incoming, existing);

			await db.SaveChangesAsync();

			return NoContent();
		}

        [Authorize(Policy = "Transcribers_Write")]
		[HttpDelete("{id:long}")]
		public async Task<IActionResult> DeleteItem(long id)
		{
			// FindAsync looks the entity up by primary key.
			var item = await db.Transcriber.FindAsync(id);

			if (item == null)
			{
				return NotFound();
			}

			db.Transcriber.Remove(item);

			await db.SaveChangesAsync();

			return NoContent();
		}

		/// <summary>
		/// A transcriber has to live on the configuration the transcribed channel belongs to,
		/// and its session id must be unique on that configuration.
		/// </summary>
		private async Task<string?> Problem(TranscriberModel t, long? id)
		{
			// The first failing check returns its message, and later checks are skipped.
			var settingsProblem = TranscriberMapping.Problem(t);

			if (settingsProblem != null)
			{
				return settingsProblem;
			}

			var configurationExists = await db.AtherInstanceAudioNetworkConfiguration
			                                  .AnyAsync(j => j.Id == t.AtherInstanceAudioNetworkConfigurationModelId);

			if (!configurationExists)
			{
				return "This configuration doesn't exist on that core.";
			}

			AudioEntityModel? source = await db.AudioEntity
			                                  .AsNoTracking()
			                                  .SingleOrDefaultAsync(e => e.Id == t.SourceAudioEntityModelId);

			// A missing source and a source on another configuration return the same message.
			if (source == null || source.AtherInstanceAudioNetworkConfigurationModelId != t.AtherInstanceAudioNetworkConfigurationModelId)
			{
				return "The channel to transcribe must be on the same core and configuration.";
			}

			// Only entity types that convert to a proto entity type can be transcribed, and the
			// converted value is discarded.
			if (!Utilities.TryEntityTypeToProtoEntityType(source.EntityType, out _))
			{
				return "That channel can't be transcribed.";
			}

			// On create the id is null, so o.Id != id holds for every row and any transcriber with
			// the same session id on the configuration is a conflict.
			var sessionInUse = await db.Transcriber
			                           .AnyAsync(o => o.AtherInstanceAudioNetworkConfigurationModelId == t.AtherInstanceAudioNetworkConfigurationModelId &&
			                                          o.SessionId == t.SessionId && o.Id != id);

			if (sessionInUse)
			{
				return $"Another transcriber already uses session id {t.SessionId}.";
			}

			return null;
        }
    }
}
