/*
 * Serves the HTTP API for party lines: reading them, creating, updating and deleting them, and
 * listing the pages and categories already in use. A line is either local, stored with a core id,
 * or global, stored with an Intramesh cluster id and a null core id. Every read hands its loaded
 * rows to PartyLineTags.FillAsync before returning them. Writes first settle the line's scope,
 * then have PartyLineScope.EnsureEntitiesAsync build the line's audio structures on the junctions
 * that scope reaches, and apply categories last through EntityTagService. The structures are found
 * again by EntityType.PartyLine and a SessionId equal to the line id cast to uint, which is how
 * rename and delete reach them.
 */
using ValbeLia;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.WebServer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The party lines of a junction's configuration. Changes require
    /// <c>PartyLines_Write</c>.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class PartyLineController : ControllerBase
    {
        /// <summary>
        /// Every action reads and writes through this one context, so changes tracked across
        /// several steps are committed together by each SaveChangesAsync.
        /// </summary>
        private AppDbContext _context;
        public PartyLineController(AppDbContext context)
        {
            _context = context;
        }

        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PartyLineModel>>> GetItems()
        {
            // No filter is applied, so this returns the lines of every configuration, local and
            // global alike.
            var items = await _context.PartyLine.ToListAsync();
            await PartyLineTags.FillAsync(_context, items);
            return items;
        }

        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<PartyLineModel>>> GetItemsByParentId(long id)
        {
            // Uses the same PartyLineScope.ForJunction query that GetSpecifiers uses, here fed the
            // route id.
            var items = await PartyLineScope.ForJunction(_context, id).ToListAsync();
            await PartyLineTags.FillAsync(_context, items);
            return items;
        }

        /// <summary>
        /// Every party line that belongs to an Intramesh cluster.
        /// </summary>
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{clusterId:long}")]
        public async Task<ActionResult<IEnumerable<PartyLineModel>>> GetItemsByClusterId(long clusterId)
        {
            // Only cluster-scoped lines match, because local lines are stored with a null cluster
            // id; an unknown cluster id gives an empty list, not 404.
            var items = await _context.PartyLine
                .Where(pl => pl.IntrameshClusterModelId == clusterId)
                .ToListAsync();
            await PartyLineTags.FillAsync(_context, items);
            return items;
        }

        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<PartyLineModel>> GetItem(long id)
        {
            // SingleOrDefaultAsync yields null when no row matches, and that becomes the 404
            // below.
            var PartyLineItem = await _context.PartyLine
                .Where(os => os.Id == id)
                .SingleOrDefaultAsync();

            if (PartyLineItem == null)
            {
                return NotFound();
            }

            await PartyLineTags.FillAsync(_context, new[] { PartyLineItem });
            return PartyLineItem;
        }

        /// <summary>
        /// Create a party line. Send <c>intrameshGlobal = true</c> instead of
        /// <c>atherInstanceAudioNetworkConfigurationModelId</c> to make a
        /// cluster-wide line: it belongs to the cluster and lands on every
        /// member junction.
        /// </summary>
        [Authorize(Policy = "PartyLines_Write")]
        [HttpPost]
        public async Task<ActionResult<PartyLineModel>> PostItem([FromBody] PartyLineCreateDto dto)
        {
            // Transcription is checked before any database read, so a bad value gets a 400
            // whatever the scope fields say; a non-null result is the message returned.
            var transcriptionProblem = PartyLineTranscriptionMapping.Problem(dto.Transcription);
            if (transcriptionProblem != null) return BadRequest(transcriptionProblem);

            // Scope cases: core only gives a local line; core plus intrameshGlobal derives the
            // cluster from the core; cluster only gives a global line; core plus cluster needs the
            // core to be a member. For example, core 5 with intrameshGlobal true, in cluster 2, is
            // stored with cluster 2 and a null core.
            long? junction = dto.AtherInstanceAudioNetworkConfigurationModelId;
            long? cluster = dto.IntrameshClusterModelId;
            if (junction == null && cluster == null)
                return BadRequest("Choose the core for a local party line, or the Intramesh cluster for a global one.");

            if (junction != null)
            {
                // The given core has to exist before its cluster is looked up or it is tested for
                // membership.
                var exists = await _context.AtherInstanceAudioNetworkConfiguration.AnyAsync(j => j.Id == junction);
                if (!exists) return BadRequest("The core isn't in this configuration.");

                if (cluster == null && dto.IntrameshGlobal)
                {
                    cluster = await PartyLineScope.ClusterOfJunctionAsync(_context, (long)junction);
                    if (cluster == null)
                        return BadRequest("This core isn't in an Intramesh cluster, so its party lines can't be global.");
                }
            }

            if (cluster != null)
            {
                // Only the cluster's configuration id is projected; a null result is rejected as a
                // missing cluster.
                var clusterRow = await _context.IntrameshCluster
                    .Where(c => c.Id == cluster)
                    .Select(c => c.AudioNetworkConfigurationModelId)
                    .FirstOrDefaultAsync();
                if (clusterRow == null) return BadRequest("Intramesh cluster not found.");

                if (junction != null)
                {
                    // Reached only when both ids were sent, so a cluster chosen explicitly has to
                    // contain the given core.
                    var member = await PartyLineScope.JunctionsOfCluster(_context, (long)cluster)
                        .AnyAsync(id => id == junction);
                    if (!member) return BadRequest("This core isn't in that Intramesh cluster of its configuration.");
                }
            }

            // Enabled defaults to true when the DTO leaves it out; Label and Page are copied as
            // sent.
            var item = new PartyLineModel
            {
                Label = dto.Label,
                // Global lines live on the cluster; local ones on the core.
                AtherInstanceAudioNetworkConfigurationModelId = cluster == null ? junction : null,
                IntrameshClusterModelId = cluster,
                Page = dto.Page,
                Enabled = dto.Enabled ?? true
            };
            if (dto.Transcription != null)
                PartyLineTranscriptionMapping.Apply(dto.Transcription, item);
            _context.PartyLine.Add(item);
            await _context.SaveChangesAsync();

            // JunctionsOfAsync gives the junctions the line reaches under its stored scope, and
            // the second save persists the structures built for them.
            await PartyLineScope.EnsureEntitiesAsync(
                _context,
                item,
                await PartyLineScope.JunctionsOfAsync(_context, item));
            await _context.SaveChangesAsync();

            // Set categories last, once the line actually exists.
            if (dto.Categories != null && dto.Categories.Count > 0)
            {
                // Both saves have already run here, so a category error returns 400 while the line
                // and its structures stay stored.
                var problem = await SetCategoriesAsync(item.Id!.Value, dto.Categories);
                if (problem != null) return BadRequest(problem);
            }

            await PartyLineTags.FillAsync(_context, new[] { item });
            // Responds with 201 and the tag-filled line.
            return CreatedAtAction("PostItem", new { item.Id }, item);
        }

        [Authorize(Policy = "PartyLines_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] PartyLineUpdateDto dto)
        {
            var partyLineItem = await _context.PartyLine
                .Where(pl => pl.Id == id)
                .FirstOrDefaultAsync();
            if (partyLineItem == null)
            {
                return NotFound();
            }

            var transcriptionProblem = PartyLineTranscriptionMapping.Problem(dto.Transcription);
            if (transcriptionProblem != null) return BadRequest(transcriptionProblem);

            // Scope moves. Going global lands the line on every member junction
            // of its cluster; going back to local needs to know which core the
            // line stays on, and refuses while members sit on other cores.
            if (dto.IntrameshGlobal == true && partyLineItem.IntrameshClusterModelId == null)
            {
                // Going global derives the cluster from the line's current core, so a line without
                // a core, or whose core is in no cluster, can't become global; a null
                // IntrameshGlobal leaves the scope as it is.
                long? junction = partyLineItem.AtherInstanceAudioNetworkConfigurationModelId;
                var cluster = junction == null
                    ? null
                    : await PartyLineScope.ClusterOfJunctionAsync(_context, (long)junction);
                if (cluster == null)
                    return BadRequest("This party line's core isn't in an Intramesh cluster, so the line can't be global.");
                // Clearing the core id alongside setting the cluster keeps the line in the global
                // shape PostItem creates.
                partyLineItem.IntrameshClusterModelId = cluster;
                partyLineItem.AtherInstanceAudioNetworkConfigurationModelId = null;
                await PartyLineScope.EnsureEntitiesAsync(
                    _context,
                    partyLineItem,
                    await PartyLineScope.JunctionsOfAsync(_context, partyLineItem));
            }
            else if (dto.IntrameshGlobal == false && partyLineItem.IntrameshClusterModelId != null)
            {
                // The pattern match rejects a missing core id, since a line leaving its cluster
                // needs one core to land on.
                if (dto.AtherInstanceAudioNetworkConfigurationModelId is not long target)
                    return BadRequest("Choose the core the party line stays on.");
                if (!await PartyLineScope.IsMemberJunctionAsync(_context, partyLineItem, target))
                    return BadRequest("That core isn't in the party line's Intramesh cluster.");

                long partyLineId = id;
                // Counts this line's associations whose talk or listen structure sits on a core
                // other than the target. For example, with target core 4 and one member listening
                // on core 7, the count is 1 and the request gets 409.
                var stranded = await _context.PartyLineChannelAssociation
                    .Where(a => a.PartyLineModelId == partyLineId
                        && ((a.TalkAudioEntity != null
                             && a.TalkAudioEntity.AtherInstanceAudioNetworkConfigurationModelId != target)
                            || (a.ListenAudioEntity != null
                                && a.ListenAudioEntity.AtherInstanceAudioNetworkConfigurationModelId != target)))
                    .CountAsync();
                if (stranded > 0)
                    return Conflict($"{partyLineItem.Label} has {stranded} member(s) on other cores. " +
                                    "Remove them before making the line local to one core.");

                // Swaps to the local shape: core set, cluster cleared.
                partyLineItem.IntrameshClusterModelId = null;
                partyLineItem.AtherInstanceAudioNetworkConfigurationModelId = target;
                // The line's structures outside the target core go before the
                // fresh one is drawn; the target's own processing structure stays.
                uint sessionId = (uint)id;
                _context.RemoveAudioEntities(_context.AudioEntity.Where(e =>
                    e.EntityType == EntityType.PartyLine &&
                    e.SessionId == sessionId &&
                    e.AtherInstanceAudioNetworkConfigurationModelId != target));
                await PartyLineScope.EnsureEntitiesAsync(_context, partyLineItem, new[] { target });
            }

            // Transcription changes only when sent; Label and Page take whatever the DTO carries,
            // and Enabled keeps its stored value when the DTO omits it.
            if (dto.Transcription != null)
                PartyLineTranscriptionMapping.Apply(dto.Transcription, partyLineItem);
            partyLineItem.Label = dto.Label;
            partyLineItem.Page = dto.Page;
            partyLineItem.Enabled = dto.Enabled ?? partyLineItem.Enabled;

            // Every structure of a line is named for it, so a rename has to
            // reach all of their labels together.
            uint lineSession = (uint)id;
            // Every party-line structure with this session id is relabelled, even when the label
            // is unchanged.
            var structures = await _context.AudioEntity
                .Where(e => e.EntityType == EntityType.PartyLine && e.SessionId == lineSession)
                .ToListAsync();
            foreach (var structure in structures)
                structure.Label = dto.Label;

            // Unlike PostItem, an empty list is passed on here rather than skipped; only null
            // leaves the categories alone.
            if (dto.Categories != null)
            {
                var problem = await SetCategoriesAsync(id, dto.Categories);
                // Returning here skips the SaveChangesAsync below for the scope and label changes
                // tracked above.
                if (problem != null) return BadRequest(problem);
            }

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure for a line that no longer exists becomes 404; otherwise
                // the exception is rethrown.
                if (!PartyLinesItemExists(id))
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

        [Authorize(Policy = "PartyLines_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // FindAsync checks the context's tracked entities before querying the database.
            var item = await _context.PartyLine.FindAsync(id);
            if (item == null)
            {
                return NotFound();
            }

            // The line's structures, the line itself and its tags are all removed, and the single
            // save below commits them together.
            uint sessionId = (uint)id;
            _context.RemoveAudioEntities(_context.AudioEntity.Where(e =>
                e.EntityType == EntityType.PartyLine && e.SessionId == sessionId));
            _context.PartyLine.Remove(item);
            await PartyLineTags.RemoveAsync(_context, id);
            await _context.SaveChangesAsync();
            return NoContent();
        }

        /// <summary>
        /// What a configuration's party lines already use as their pages and
        /// categories, so the editor can offer to reuse one.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("{configGroupId:long}")]
        public async Task<ActionResult<PartyLineSpecifiersResponse>> GetSpecifiers(long configGroupId)
        {
            // AllowAnonymous lets this action answer without the PartyLines_Read policy. Blank
            // pages are dropped, and the rest are deduplicated and sorted in the query.
            var pages = await PartyLineScope.ForJunction(_context, configGroupId)
                .Where(pl => !string.IsNullOrWhiteSpace(pl.Page))
                .Select(pl => pl.Page!)
                .Distinct()
                .OrderBy(p => p)
                .ToListAsync();

            // A second query over the same scope collects the non-null line ids used to look up
            // their categories.
            var lineIds = await PartyLineScope.ForJunction(_context, configGroupId)
                .Where(pl => pl.Id != null)
                .Select(pl => pl.Id!.Value)
                .ToListAsync();
            // Categories are merged case-insensitively in memory, so "Stage" and "stage" give a
            // single entry.
            var categories = (await PartyLineTags.ForAsync(_context, lineIds))
                .Values
                .SelectMany(x => x)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c)
                .ToList();

            return new PartyLineSpecifiersResponse { Pages = pages, Categories = categories };
        }

        /// <summary>
        /// Replace a party line's categories (tags). Only local administrators
        /// may manage reserved ones.
        /// </summary>
        /// <returns>An error message, or null on success.</returns>
        private async Task<string?> SetCategoriesAsync(long id, IEnumerable<string> categories)
        {
            // Only the LocalAdministrator role may manage reserved categories. Blank names are
            // dropped before EntityTagService.SetAsync is called with the line id as a string, and
            // a TagException comes back as the error message while any other exception propagates.
            var canManageReserved = User.IsInRole("LocalAdministrator");
            try
            {
                await EntityTagService.SetAsync(
                    _context, "PartyLine", id.ToString(),
                    categories.Where(c => !string.IsNullOrWhiteSpace(c)),
                    canManageReserved);
            }
            catch (TagException e)
            {
                return e.Message;
            }
            return null;
        }

        private bool PartyLinesItemExists(long id)
        {
            // A synchronous query, used only after a concurrency failure in PutItem to choose
            // between 404 and rethrowing.
            return _context.PartyLine.Any(e => e.Id == id);
        }
    }
}
