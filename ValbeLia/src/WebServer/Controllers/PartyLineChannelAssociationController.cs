/*
 * Serves the REST endpoints for party line membership rows, each linking a party line to an
 * optional Talk and an optional Listen audio entity. The read actions eager-load the party line
 * and both audio entities so that responses carry them. PostItem and PutItem validate in a fixed
 * order: at least one channel is set, each set channel exists and has an allowed type, the party
 * line exists, and finally CheckMemberJunction runs. CheckMemberJunction requires both channels to
 * be on one core and asks PartyLineScope whether that core may join the line. Every action works
 * through the one AppDbContext given to the constructor.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The controller route has an action-name segment, so each method's own template is appended
    /// after its action name, as in the existing GetItem and DeleteItem comments.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class PartyLineChannelAssociationController : ControllerBase
    {
        /// <summary>
        /// The database context
        /// </summary>
        private AppDbContext _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartyLineChannelAssociationController"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public PartyLineChannelAssociationController(AppDbContext context)
        {
            // Every action reads and writes through this context. Entities fetched during
            // validation are tracked by it, so later FindAsync calls for the same key may be
            // answered without another query.
            _context = context;
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns></returns>
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PartyLineChannelAssociationModel>>> GetItems()
        {
            // Returns every membership row without filtering. The Include calls fill the PartyLine
            // and both audio entity navigations; a side whose foreign key is null stays null.
            List<PartyLineChannelAssociationModel> memeberItems = await _context.PartyLineChannelAssociation
                .Include(a => a.PartyLine)
                .Include(a => a.TalkAudioEntity)
                .Include(a => a.ListenAudioEntity)
                .ToListAsync();

            return memeberItems;
        }

        /// <summary>
        /// Returns the members of the party line, optionally scoped to a
        /// single junction: only members whose Talk or Listen channel is
        /// on that junction are returned.
        /// </summary>
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{partyLineId:long}")]
        public async Task<ActionResult<IEnumerable<PartyLineChannelAssociationModel>>> GetItemsByPartyLineId(long partyLineId, [FromQuery] long? junctionId = null)
        {
            // The query is only composed here. Nothing runs against the database until
            // ToListAsync, so the optional junction filter below becomes part of the same SQL.
            IQueryable<PartyLineChannelAssociationModel> query = _context.PartyLineChannelAssociation
                .Include(a => a.PartyLine)
                .Include(a => a.TalkAudioEntity)
                .Include(a => a.ListenAudioEntity)
                .Where(a => a.PartyLineModelId == partyLineId);

            if (junctionId != null)
            {
                // The nullable is copied into a plain long so the filter below compares against a
                // non-nullable value.
                long junction = junctionId.Value;
                // A member matches if either side is on the junction. For example, a member with
                // no Talk and a Listen on junction 7 is returned for junctionId=7. The null checks
                // make a missing side fail only its own half of the test.
                query = query.Where(a => (a.TalkAudioEntity != null && a.TalkAudioEntity.AtherInstanceAudioNetworkConfigurationModelId == junction) ||
                                         (a.ListenAudioEntity != null && a.ListenAudioEntity.AtherInstanceAudioNetworkConfigurationModelId == junction));
            }

            // An unknown party line id gives an empty list with a success status, not NotFound.
            return await query.ToListAsync();
        }

        // GET: api/PartyLineChannelAssociation/GetItem/5
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<PartyLineChannelAssociationModel>> GetItem(long id)
        {
            // FirstOrDefaultAsync is used instead of FindAsync because the navigations must be
            // included in the same query.
            PartyLineChannelAssociationModel? memberItem = await _context.PartyLineChannelAssociation
                .Include(a => a.PartyLine)
                .Include(a => a.TalkAudioEntity)
                .Include(a => a.ListenAudioEntity)
                .FirstOrDefaultAsync(a => a.Id == id);

            if (memberItem == null)
            {
                return NotFound();
            }

            return memberItem;
        }

        /// <summary>
        /// Creates the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [Authorize(Policy = "PartyLines_Write")]
        [HttpPost]
        public async Task<ActionResult<PartyLineChannelAssociationModel>> PostItem([FromBody] PartyLineChannelAssociationModel item)
        {
            // A member with neither channel is rejected before any database lookup is made.
            if (item.TalkAudioEntityModelId == null && item.ListenAudioEntityModelId == null)
            {
                return BadRequest("At least one of Talk or Listen channel must be set.");
            }

            if (item.TalkAudioEntityModelId != null)
            {
                var talk = await _context.AudioEntity.FindAsync(item.TalkAudioEntityModelId.Value);
                if (talk == null)
                {
                    return BadRequest("Talk AudioEntity not found.");
                }

                // The error text repeats the allowed names by hand, so it must be edited whenever
                // AllowedEntityTypes changes.
                if (!AllowedEntityTypes.Contains(talk.EntityType))
                {
                    return BadRequest($"Talk entity type {talk.EntityType} is not allowed. Allowed: InboundChannel, OutboundChannel, InputDevice, OutputDevice, AudioFileChannel, ToneChannel, SipChannel.");
                }
            }

            if (item.ListenAudioEntityModelId != null)
            {
                var listen = await _context.AudioEntity.FindAsync(item.ListenAudioEntityModelId.Value);
                if (listen == null)
                {
                    return BadRequest("Listen AudioEntity not found.");
                }

                if (!AllowedEntityTypes.Contains(listen.EntityType))
                {
                    return BadRequest($"Listen entity type {listen.EntityType} is not allowed. Allowed: InboundChannel, OutboundChannel, InputDevice, OutputDevice, AudioFileChannel, ToneChannel, SipChannel.");
                }
            }

            // The party line is checked only after both entities pass. When both the entity and
            // the line are bad, the entity error is the one reported.
            PartyLineModel? line = await _context.PartyLine.FindAsync(item.PartyLineModelId);
            if (line == null)
            {
                return BadRequest("PartyLine not found.");
            }

            // This runs last because it needs the loaded line to judge scope, and it relies on the
            // entity checks above having passed.
            string? error = await CheckMemberJunction(line, item);
            if (error != null)
            {
                return BadRequest(error);
            }

            _context.PartyLineChannelAssociation.Add(item);
            await _context.SaveChangesAsync();

            // item.Id is read after saving, so a key generated by the database appears in the
            // Location header that points at GetItem.
            return CreatedAtAction(nameof(GetItem), new { id = item.Id }, item);
        }

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        [Authorize(Policy = "PartyLines_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] PartyLineChannelAssociationModel item)
        {
            // A route id that differs from the body id is rejected before any database work.
            if (id != item.Id)
            {
                return BadRequest();
            }

            if (item.TalkAudioEntityModelId == null && item.ListenAudioEntityModelId == null)
            {
                return BadRequest("At least one of Talk or Listen channel must be set.");
            }

            if (item.TalkAudioEntityModelId != null)
            {
                AudioEntityModel? talk = await _context.AudioEntity.FindAsync(item.TalkAudioEntityModelId.Value);
                if (talk == null)
                {
                    return BadRequest("Talk AudioEntity not found.");
                }

                if (!AllowedEntityTypes.Contains(talk.EntityType))
                {
                    // This message omits the list of allowed types that PostItem includes.
                    return BadRequest($"Talk entity type {talk.EntityType} is not allowed.");
                }
            }

            if (item.ListenAudioEntityModelId != null)
            {
                AudioEntityModel? listen = await _context.AudioEntity.FindAsync(item.ListenAudioEntityModelId.Value);
                if (listen == null)
                {
                    return BadRequest("Listen AudioEntity not found.");
                }

                if (!AllowedEntityTypes.Contains(listen.EntityType))
                {
                    return BadRequest($"Listen entity type {listen.EntityType} is not allowed.");
                }
            }

            // The existing row is looked up only after channel validation. An invalid channel on a
            // missing id therefore yields BadRequest, not NotFound.
            PartyLineChannelAssociationModel? existing = await _context.PartyLineChannelAssociation.FindAsync(id);
            if (existing == null)
            {
                return NotFound();
            }

            PartyLineModel? line = await _context.PartyLine.FindAsync(item.PartyLineModelId);
            if (line == null)
            {
                return BadRequest("PartyLine not found.");
            }

            // The check uses the incoming values, including a possibly changed PartyLineModelId,
            // not the stored row.
            string? error = await CheckMemberJunction(line, item);
            if (error != null)
            {
                return BadRequest(error);
            }

            // Only these four fields are copied onto the tracked row; any other property in the
            // body is ignored. SaveChangesAsync then writes the changes because existing is
            // tracked.
            existing.PartyLineModelId = item.PartyLineModelId;
            existing.TalkAudioEntityModelId = item.TalkAudioEntityModelId;
            existing.ListenAudioEntityModelId = item.ListenAudioEntityModelId;
            existing.ListenDbLevel = item.ListenDbLevel;
            await _context.SaveChangesAsync();

            return NoContent();
        }

        // DELETE: api/PartyLineChannelAssociation/DeleteItem/5
        /// <summary>
        /// Deletes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        [Authorize(Policy = "PartyLines_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // Looked up by key alone, since the navigations are not needed for removal.
            PartyLineChannelAssociationModel? memberItem = await _context.PartyLineChannelAssociation.FindAsync(id);
            if (memberItem == null)
            {
                return NotFound();
            }

            _context.PartyLineChannelAssociation.Remove(memberItem);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Which entity types may be the Talk or Listen channel of a
        /// member.
        /// </summary>
        private static readonly HashSet<EntityType> AllowedEntityTypes = new HashSet<EntityType>
        {
            EntityType.InboundChannel,
            EntityType.OutboundChannel,
            EntityType.InputDevice,
            EntityType.OutputDevice,
            EntityType.AudioFileChannel,
            EntityType.ToneChannel,
            EntityType.SipChannel
        };

        /// <summary>
        /// Ensures the member's Talk and Listen channels live on one
        /// audio core, and that this core may join the line given the
        /// line's scope (local or Intramesh). Returns a user facing reason
        /// when the pairing is off, null when it's fine.
        /// </summary>
        private async Task<string?> CheckMemberJunction(PartyLineModel line, PartyLineChannelAssociationModel item)
        {
            // Ids that resolve to no entity are skipped. The callers have already rejected those,
            // so normally every set id yields an entity.
            List<AudioEntityModel> entities = new List<AudioEntityModel>();
            long?[] ids = { item.TalkAudioEntityModelId, item.ListenAudioEntityModelId };

            foreach (long? id in ids)
            {
                if (id != null)
                {
                    AudioEntityModel? entity = await _context.AudioEntity.FindAsync(id.Value);
                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
            }

            // With no entities there is nothing to place on a core, so no objection is raised.
            if (entities.Count == 0)
            {
                return null;
            }

            // The first entity's core is the reference. With Talk on core 2 and Listen on core 5,
            // the Any test below finds the mismatch and returns the same-core message.
            long junction = entities[0].AtherInstanceAudioNetworkConfigurationModelId;

            if (entities.Any(e => e.AtherInstanceAudioNetworkConfigurationModelId != junction))
            {
                return $"The talk and listen channels of one member of {line.Label} must be on the same core.";
            }

            // Scope (local vs Intramesh) is judged by the shared helper.
            bool isMember = await PartyLineScope.IsMemberJunctionAsync(_context, line, junction);

            // Null tells the caller that the pairing is acceptable.
            if (isMember)
            {
                return null;
            }

            // The wording depends on the line's IntrameshGlobal flag. It names entities[0], which
            // is the Talk entity when one is set and otherwise the Listen entity.
            return line.IntrameshGlobal
                ? $"{entities[0].Label} can't join {line.Label}: its core isn't in the line's Intramesh cluster."
                : $"{entities[0].Label} can't join {line.Label}: it is on another core and the line is local to its core.";
        }
    }
}
