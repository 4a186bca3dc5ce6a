/*
 * ASP.NET Core API controller that reads and changes party lines and their category rows through
 * one EF Core context. Reads eager-load each party line's categories. Create and update run the
 * request's transcription through PartyLineTranscriptionMapping.Problem first and reject with 400
 * before changing anything, then apply it to the entity. Create saves twice, because the
 * database-generated Id is needed for the companion AudioEntity's SessionId and for the category
 * foreign keys. Update replaces the whole category set, while AddCategory and RemoveCategory
 * change single rows.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The route template contains the action name, so each endpoint is
    /// api/PartyLine/&lt;MethodName&gt; followed by that method's own template segment.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class PartyLineController : ControllerBase
    {
        /// <summary>
        /// One context per controller instance. Entities added or changed within an action stay
        /// tracked until that action calls SaveChangesAsync.
        /// </summary>
        private readonly AppDbContext _context;

        public PartyLineController(AppDbContext context)
        {
            _context = context;
        }

        // GET: api/PartyLine/GetItems
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PartyLineModel>>> GetItems()
        {
            // Returns every party line with no filter or paging.
            var items = await _context.PartyLine
                .Include(pl => pl.PartyLineCategories)
                .ToListAsync();

            return items;
        }

        // GET: api/PartyLine/GetItemsByParentId/{configGroupId}
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<IEnumerable<PartyLineModel>>> GetItemsByParentId(long id)
        {
            // An id with no matching party lines returns an empty list with 200, not 404.
            var items = await _context.PartyLine
                .Include(pl => pl.PartyLineCategories)
                .Where(os => os.AtherInstanceAudioNetworkConfigurationModelId == id)
                .ToListAsync();

            return items;
        }

        // GET: api/PartyLine/GetItem/{id}
        [Authorize(Policy = "PartyLines_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<PartyLineModel>> GetItem(long id)
        {
            // SingleOrDefaultAsync throws if more than one row matches. Filtering on Id is
            // expected to give zero or one.
            var partyLineItem = await _context.PartyLine
                .Include(pl => pl.PartyLineCategories)
                .Where(os => os.Id == id)
                .SingleOrDefaultAsync();

            if (partyLineItem == null)
            {
                return NotFound();
            }

            return partyLineItem;
        }

        // POST api/PartyLine/PostItem
        [Authorize(Policy = "PartyLines_Write")]
        [HttpPost]
        public async Task<ActionResult<PartyLineModel>> PostItem([FromBody] PartyLineCreateDto dto)
        {
            // Validation runs before any entity is created or tracked, so a rejected request
            // leaves the context untouched.
            var problem = PartyLineTranscriptionMapping.Problem(dto.Transcription);
            if (problem != null) return BadRequest(problem);

            var partyLineItem = new PartyLineModel
            {
                Label = dto.Label,
                Page = dto.Page,
                AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId,
                IntrameshGlobal = dto.IntrameshGlobal,
                Enabled = dto.Enabled ?? true
            };
            if (dto.Transcription != null)
            {
                PartyLineTranscriptionMapping.Apply(dto.Transcription, partyLineItem);
            }

            _context.PartyLine.Add(partyLineItem);

            //This is here for now to create an AudioEntity when one is added for the UI.
            await _context.SaveChangesAsync();

            // SessionId is the party line's Id cast to uint, so Id 42 gives SessionId 42. In the
            // default unchecked context, an Id above 4294967295 keeps only its low 32 bits.
            _context.AudioEntity.Add(new AudioEntityModel
            {
                Label = partyLineItem.Label,
                AtherInstanceAudioNetworkConfigurationModelId = partyLineItem.AtherInstanceAudioNetworkConfigurationModelId,
                AudioDirection = Models.Enums.AudioDirection.Duplex,
                EntityType = Models.Enums.EntityType.PartyLine,
                SessionId = (uint)partyLineItem.Id.Value
            });

            if (dto.Categories != null)
            {
                foreach (var category in dto.Categories)
                {
                    // Blank or whitespace-only entries are skipped and the rest are trimmed.
                    // Duplicates are not merged, so [" A ", "", "A"] stores two rows with "A".
                    if (string.IsNullOrWhiteSpace(category)) continue;
                    _context.PartyLineCategory.Add(new PartyLineCategoryModel
                    {
                        PartyLineModelId = partyLineItem.Id.Value,
                        Category = category.Trim()
                    });
                }
            }

            // Commits the AudioEntity and the categories together. If this save fails, the party
            // line from the first save remains.
            await _context.SaveChangesAsync();
            // Loads the new category rows so the 201 response body includes them.
            await _context.Entry(partyLineItem).Collection(p => p.PartyLineCategories).LoadAsync();

            return CreatedAtAction("PostItem", new { id = partyLineItem.Id }, partyLineItem);
        }

        // PUT api/PartyLine/PutItem/5
        [Authorize(Policy = "PartyLines_Write")]
        [HttpPut("{id}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] PartyLineUpdateDto dto)
        {
            // Include is needed so the existing categories are tracked and can be removed further
            // down.
            var item = await _context.PartyLine
                .Include(pl => pl.PartyLineCategories)
                .FirstOrDefaultAsync(pl => pl.Id == id);

            if (item == null)
            {
                return NotFound();
            }

            // Validation comes after the lookup, so an unknown id gives 404 even when the
            // transcription is invalid.
            var problem = PartyLineTranscriptionMapping.Problem(dto.Transcription);
            if (problem != null) return BadRequest(problem);

            if (dto.Transcription != null)
            {
                PartyLineTranscriptionMapping.Apply(dto.Transcription, item);
            }

            // These fields are overwritten unconditionally, so a null in the request clears them.
            // Enabled keeps its current value when omitted. The configuration group id is never
            // changed by this method.
            item.Label = dto.Label;
            item.Page = dto.Page;
            item.IntrameshGlobal = dto.IntrameshGlobal;
            item.Enabled = dto.Enabled ?? item.Enabled;

            // Categories are replaced as a whole: all old rows are removed and the request's rows
            // are added. A null Categories list therefore leaves the party line with none.
            if (item.PartyLineCategories != null)
                _context.PartyLineCategory.RemoveRange(item.PartyLineCategories);

            if (dto.Categories != null)
            {
                foreach (var category in dto.Categories)
                {
                    if (string.IsNullOrWhiteSpace(category)) continue;
                    _context.PartyLineCategory.Add(new PartyLineCategoryModel
                    {
                        PartyLineModelId = id,
                        Category = category.Trim()
                    });
                }
            }

            try
            {
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // If the row vanished during the save, the result is 404. Any other concurrency
                // conflict is rethrown.
                if (!PartyLinesItemExists(id))
                {
                    return NotFound();
                }
                throw;
            }

            return NoContent();
        }

        // DELETE api/PartyLine/DeleteItem/5
        [Authorize(Policy = "PartyLines_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            // FindAsync looks up by primary key and may return an already tracked entity without
            // querying.
            var partyLineItem = await _context.PartyLine.FindAsync(id);
            if (partyLineItem == null)
            {
                return NotFound();
            }

            _context.PartyLine.Remove(partyLineItem);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        // GET: api/PartyLine/GetSpecifiers/{configGroupId}
        // Distinct pages and categories already in use by this group's party lines.
        [AllowAnonymous]
        [HttpGet("{configGroupId:long}")]
        public async Task<ActionResult<PartyLineSpecifiersResponse>> GetSpecifiers(long configGroupId)
        {
            // Non-blank pages of the group's party lines, without duplicates and sorted ascending.
            var pages = await _context.PartyLine
                .Where(pl => pl.AtherInstanceAudioNetworkConfigurationModelId == configGroupId && !string.IsNullOrWhiteSpace(pl.Page))
                .Select(pl => pl.Page)
                .Distinct()
                .OrderBy(p => p)
                .ToListAsync();

            // The subquery selects the group's party line Ids. The cast to long? matches the
            // nullable Id so Contains can be translated. Distinct compares the stored strings
            // exactly.
            var categories = await _context.PartyLineCategory
                .Where(c => _context.PartyLine
                    .Where(pl => pl.AtherInstanceAudioNetworkConfigurationModelId == configGroupId)
                    .Select(pl => pl.Id)
                    .Contains((long?)c.PartyLineModelId))
                .Select(c => c.Category)
                .Distinct()
                .OrderBy(c => c)
                .ToListAsync();

            return new PartyLineSpecifiersResponse
            {
                Pages = pages,
                Categories = categories
            };
        }

        // POST api/PartyLine/AddCategory/{id}
        [Authorize(Policy = "PartyLines_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<PartyLineCategoryModel>> AddCategory(long id, [FromBody] PartyLineCategoryAddDto dto)
        {
            // The existence check is a separate synchronous query. Unlike the create and update
            // paths, this category is trimmed but not skipped when blank, and it may duplicate an
            // existing category.
            if (!PartyLinesItemExists(id))
            {
                return NotFound();
            }

            var category = new PartyLineCategoryModel
            {
                PartyLineModelId = id,
                Category = dto.Category.Trim()
            };

            _context.PartyLineCategory.Add(category);
            await _context.SaveChangesAsync();

            // The Created response carries the new category's Id, not the party line's.
            return CreatedAtAction("AddCategory", new { id = category.Id }, category);
        }

        // DELETE api/PartyLine/RemoveCategory/{partyLineId}/{categoryId}
        [Authorize(Policy = "PartyLines_Write")]
        [HttpDelete("{partyLineId:long}/{categoryId:long}")]
        public async Task<IActionResult> RemoveCategory(long partyLineId, long categoryId)
        {
            // Both ids must match, so a category that belongs to a different party line returns
            // 404.
            var category = await _context.PartyLineCategory
                .FirstOrDefaultAsync(c => c.Id == categoryId && c.PartyLineModelId == partyLineId);

            if (category == null)
            {
                return NotFound();
            }

            _context.PartyLineCategory.Remove(category);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Runs a synchronous Any query against the database. It is used before adding a category
        /// and after a concurrency failure in PutItem.
        /// </summary>
        private bool PartyLinesItemExists(long id)
        {
            return _context.PartyLine.Any(e => e.Id == id);
        }
    }
}
