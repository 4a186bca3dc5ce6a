/*
 * Exposes REST actions over the ActiveDirectoryGroup table, where each row gives one AD group name
 * an access level on one section, so a group can own several rows, one per section. Reads require
 * the UserSettings_Read policy and writes require UserSettings_Write. PutItem behaves as an upsert
 * keyed by group name plus section, with AccessLevels.None removing the row. Renaming a group also
 * rewrites matching gRPC credential owners in the same save, then reloads the gRPC access
 * registry. Deletion works either by row id or by group name.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class ActiveDirectoryGroupController : ControllerBase
    {
        
        private readonly AppDbContext _context;
        private readonly ILogger<ActiveDirectoryGroupController> _logger;

        public ActiveDirectoryGroupController(AppDbContext context, ILogger<ActiveDirectoryGroupController> logger)
        {
            _context = context;
            _logger = logger;
        }

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<ActiveDirectoryGroupModel>>> GetItems()
        {
            return await _context.ActiveDirectoryGroup.ToListAsync();
        }
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public ActionResult<IEnumerable<string>> GetSections()
        {
            // Returns the shared policy name collection as it is; this action never touches the
            // database.
            return AuthorizationPolicies.Policies;
        }
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{id:int}")]
        public async Task<ActionResult<ActiveDirectoryGroupModel>> GetItem(int id)
        {
            // FindAsync looks up by primary key and checks already tracked entities before
            // querying.
            var adItem = await _context.ActiveDirectoryGroup.FindAsync(id);

            if (adItem is null) return NotFound();

            return adItem;
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<ActiveDirectoryGroupModel>> PostItem(ActiveDirectoryGroupModel adGroupItem)
        {
            _logger.LogInformation("Creating new AdGroup");

            _context.ActiveDirectoryGroup.Add(adGroupItem);
            await _context.SaveChangesAsync();

            // Id is read after SaveChangesAsync so the key assigned by the store appears in both
            // the body and the route values.
            return CreatedAtAction(nameof(PostItem), new { id = adGroupItem.Id }, adGroupItem);
        }
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut]
        public async Task<IActionResult> PutItem(string groupName, string section, AccessLevels accessLevel)
        {
            // The query is only composed here and runs separately for AnyAsync and FirstAsync. If
            // several rows share the pair, FirstAsync takes whichever the database returns first.
            var entry = _context.ActiveDirectoryGroup
                .Where(ad => ad.GroupName == groupName && ad.Section == section);

            // With no row for the pair, a new one is stored with the requested level and the
            // action answers 201.
            if (!await entry.AnyAsync())
            {
                var newEntry = new ActiveDirectoryGroupModel()
                {
                    AccessLevel = accessLevel,
                    Section = section,
                    GroupName = groupName,
                };
                _context.ActiveDirectoryGroup.Add(newEntry);
                await _context.SaveChangesAsync();
                return CreatedAtAction(nameof(PutItem), new { id = newEntry.Id }, newEntry);
            }
            var adItem = await entry.FirstAsync();
            // For an existing row, None deletes it and answers 204, while any other level
            // overwrites it in place and answers 200.
            if (accessLevel == AccessLevels.None)
            {
                _context.ActiveDirectoryGroup.Remove(adItem);
                await _context.SaveChangesAsync();

                return NoContent();
            }

            adItem.AccessLevel = accessLevel;
            _context.ActiveDirectoryGroup.Update(adItem);
            await _context.SaveChangesAsync();

            return Ok();

        }

        /// <summary>
        /// Renames the AD group. Existing AD-derived GRPC credential rows
        /// keep their <see cref="GrpcCredentialModel.OwnerName"/> in lockstep.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut]
        public async Task<IActionResult> ChangeGroupName(string oldName, string newName)
        {
            // Matches every section row of the group, since one name can appear once per section.
            var rows = _context.ActiveDirectoryGroup
                .Where(ad => ad.GroupName == oldName);

            if (!await rows.AnyAsync())
            {
                // An unknown old name yields 400 rather than 404, and nothing is changed.
                return BadRequest();
            }

            // Enumerating the query loads tracked entities, so these edits are persisted by the
            // later save.
            foreach (var entry in rows)
            {
                entry.GroupName = newName;
                _context.ActiveDirectoryGroup.Update(entry);
            }

            // Only credentials owned by an AD group with the old name are renamed; owners of other
            // kinds with the same name stay as they are.
            var credRows = _context.GrpcCredential
                .Where(c => c.OwnerKind == CredentialOwnerKind.ActiveDirectoryGroup && c.OwnerName == oldName);
            foreach (var cred in credRows)
            {
                cred.OwnerName = newName;
            }

            // One save commits the group and credential renames together, and the registry reload
            // is called only after it.
            await _context.SaveChangesAsync();
            await Security.GrpcAccessRegistry.ReloadAsync(_context);
            return Ok();
        }
        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteItem(int id)
        {
            var adItem = await _context.ActiveDirectoryGroup.FindAsync(id);

            if (adItem is null) return NotFound();

            _context.ActiveDirectoryGroup.Remove(adItem);
            await _context.SaveChangesAsync();

            return NoContent();
        }
        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{name}")]
        public async Task<IActionResult> DeleteItemsByName(string name)
        {
            // Removes all section rows for the name in one save, or returns 400 when there are
            // none.
            var rows = _context.ActiveDirectoryGroup
                .Where(ad => ad.GroupName == name);

            if (!await rows.AnyAsync())
            {
                return BadRequest();
            }
            foreach (var entry in rows)
            {
                _context.ActiveDirectoryGroup.Remove(entry);
            }
            await _context.SaveChangesAsync();

            return NoContent();

        }
    }
}
