/*
 * Serves the web panel designer's HTTP API: a role's pages, the keys laid out on those pages with
 * their talk and listen targets, and the target types each core allows. Reads build DTOs from the
 * shared AppDbContext, and every write saves through it and then awaits the gRPC worker's sync. A
 * target options list comes from the role's scope. Key actions use it to validate a request, to
 * turn the request's targets into stored rows and to describe targets in the response. Pages and
 * keys hold zero-based positions; new ones are appended at the current maximum plus one.
 * SaveLayout rewrites every position from a client snapshot.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Seeding;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class WebPanelRoleKeyController : ControllerBase
    {
        /// <summary>
        /// Shared by every action; each write calls SaveChangesAsync on it before the sync runs.
        /// </summary>
        private readonly AppDbContext _context;
        /// <summary>
        /// Called only after a successful save, so what it syncs already includes the change.
        /// </summary>
        private readonly GrpcWorker _grpcWorker;

        public WebPanelRoleKeyController(AppDbContext context, GrpcWorker grpcWorker)
        {
            _context = context;
            _grpcWorker = grpcWorker;
        }

        /// <summary>
        /// Pages first (laid out in order), then every key with its targets.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{roleId:long}")]
        public async Task<ActionResult<WebPanelRolePanelDto>> GetPanel(long roleId)
        {
            // A missing role returns 404 before any first page is seeded for it.
            var role = await _context.WebPanelRole.FindAsync(roleId);
            if (role == null) return NotFound("Role not found");

            // Make sure a brand-new role has its first page.
            await WebPanelRoleKeySeeder.EnsureFirstPageAsync(_context, roleId);

            // Built after the seeding call, so the response comes from the database state that
            // call leaves.
            return await BuildPanel(role);
        }

        /// <summary>
        /// What a talk key or a listen key can target for this role, with names.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{roleId:long}")]
        public async Task<ActionResult<List<WebPanelKeyTargetOptionDto>>> GetTargetOptions(long roleId)
        {
            var role = await _context.WebPanelRole.FindAsync(roleId);
            if (role == null) return NotFound("Role not found");

            // The scope comes from the role, then the options for that scope are returned;
            // CreateKey and UpdateKey make the same two calls, so this list is what Validate
            // accepts.
            return await WebPanelKeyCatalog.Options(_context, await WebPanelKeyCatalog.ScopeOf(_context, role));
        }

        /// <summary>
        /// Every target type there is.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public ActionResult<IReadOnlyList<WebPanelKeyTargetTypeDto>> GetTargetTypes()
        {
            // Answers from the catalog's list without a database query.
            return Ok(WebPanelKeyCatalog.AllTypes);
        }

        /// <summary>
        /// Which target types keys may use for a core.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{instanceId:long}")]
        public async Task<ActionResult<WebPanelAllowedKeyTargetTypesDto>> GetAllowedTargetTypes(long instanceId)
        {
            // Row is null when the core has no web panel row yet, and ParseAllowed then receives
            // null.
            var row = await _context.InstanceWebPanel.FirstOrDefaultAsync(w => w.AtherInstanceModelId == instanceId);
            return new WebPanelAllowedKeyTargetTypesDto { Types = WebPanelKeyCatalog.ParseAllowed(row?.AllowedKeyTargetTypes) };
        }

        /// <summary>
        /// Upserts the core's web panel row holding the allowed target types.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{instanceId:long}")]
        public async Task<ActionResult<WebPanelAllowedKeyTargetTypesDto>> SetAllowedTargetTypes(long instanceId, [FromBody] WebPanelAllowedKeyTargetTypesDto dto)
        {
            if (dto == null) return BadRequest("Invalid request");

            // The core must exist before a row that references it is created.
            if (!await _context.AtherInstance.AnyAsync(i => i.Id == instanceId))
                return NotFound("Core not found");

            var row = await _context.InstanceWebPanel.FirstOrDefaultAsync(w => w.AtherInstanceModelId == instanceId);
            if (row == null)
            {
                // The row is created on the first write for this core and tracked, so the save
                // below inserts it.
                row = new InstanceWebPanelModel { AtherInstanceModelId = instanceId };
                _context.InstanceWebPanel.Add(row);
            }

            // Stored as the string FormatAllowed produces from the requested types.
            row.AllowedKeyTargetTypes = WebPanelKeyCatalog.FormatAllowed(dto.Types);
            await _context.SaveChangesAsync();

            // The response is parsed back from the stored string, so the caller sees what was
            // saved after the format and parse round trip, not the request echoed back.
            return new WebPanelAllowedKeyTargetTypesDto { Types = WebPanelKeyCatalog.ParseAllowed(row.AllowedKeyTargetTypes) };
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<WebPanelRoleKeyDto>> CreateKey([FromBody] WebPanelRoleKeySaveDto dto)
        {
            if (dto == null) return BadRequest("Invalid request");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null) return NotFound("Role not found");

            // With no PageId the seeder's first page is used; a given PageId must belong to this
            // role, or the request is a 400.
            var page = await ResolvePage(role.Id, dto.PageId);
            if (page == null) return BadRequest("That page isn't on this role");

            // Computed once and used three times, so validation, storage and description all work
            // from the same list.
            var options = await WebPanelKeyCatalog.Options(_context, await WebPanelKeyCatalog.ScopeOf(_context, role));
            var error = Validate(dto, options);
            if (error != null) return BadRequest(error);

            // New keys go at the end of their page.
            var position = (await _context.WebPanelRoleKey
                .Where(k => k.WebPanelRolePageId == page.Id)
                .MaxAsync(k => (int?)k.Position) ?? -1) + 1;

            // The trimmed label can't be empty, because Validate already rejects null or
            // whitespace-only labels.
            var key = new WebPanelRoleKeyModel
            {
                WebPanelRoleId = role.Id,
                WebPanelRolePageId = page.Id,
                Position = position,
                Label = dto.Label.Trim(),
                Tags = WebPanelKeyTags.Format(dto.Tags),
                AllowCallSignal = dto.AllowCallSignal,
                Priority = dto.Priority
            };

            // Targets join key.Targets before the key is added, so one SaveChangesAsync writes the
            // key and its targets together.
            ApplyTargets(key, dto, options);

            _context.WebPanelRoleKey.Add(key);
            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            // key.Id is set by the save above, so the returned DTO carries the new id.
            return ToDto(key, options);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{id:long}")]
        public async Task<ActionResult<WebPanelRoleKeyDto>> UpdateKey(long id, [FromBody] WebPanelRoleKeySaveDto dto)
        {
            if (dto == null) return BadRequest("Invalid request");

            // Targets are loaded so they can be deleted further down.
            var key = await _context.WebPanelRoleKey
                .Include(k => k.Targets)
                .FirstOrDefaultAsync(k => k.Id == id);
            if (key == null) return NotFound("Key not found");

            var role = await _context.WebPanelRole.FindAsync(key.WebPanelRoleId);
            // A key whose role can't be found can't be validated against that role's options.
            if (role == null) return BadRequest("This key can't be edited");

            var options = await WebPanelKeyCatalog.Options(_context, await WebPanelKeyCatalog.ScopeOf(_context, role));
            var error = Validate(dto, options);
            if (error != null) return BadRequest(error);

            // Moving to another page appends it there.
            if (dto.PageId.HasValue && dto.PageId.Value != key.WebPanelRolePageId)
            {
                var page = await ResolvePage(role.Id, dto.PageId.Value);
                if (page == null) return BadRequest("That page isn't on this role");

                // Appended after the new page's last key, e.g. positions 0..3 give 4. The old page
                // is not renumbered and keeps a gap.
                var position = (await _context.WebPanelRoleKey
                    .Where(k => k.WebPanelRolePageId == page.Id)
                    .MaxAsync(k => (int?)k.Position) ?? -1) + 1;

                key.WebPanelRolePageId = page.Id;
                key.Position = position;
            }

            key.Label = dto.Label.Trim();
            key.Tags = WebPanelKeyTags.Format(dto.Tags);
            key.AllowCallSignal = dto.AllowCallSignal;
            key.Priority = dto.Priority;

            // The targets are replaced outright: the old rows are deleted and cleared from the
            // collection, then rebuilt from the request.
            _context.WebPanelRoleKeyTarget.RemoveRange(key.Targets);
            key.Targets.Clear();
            ApplyTargets(key, dto, options);

            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            return ToDto(key, options);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteKey(long id)
        {
            var key = await _context.WebPanelRoleKey.FindAsync(id);
            if (key == null) return NotFound("Key not found");

            // Other keys on the page keep their positions, so a gap can remain until the next
            // SaveLayout.
            _context.WebPanelRoleKey.Remove(key);
            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            return Ok();
        }

        /// <summary>
        /// Saves the whole layout at once: the order of the pages, plus every key's page and position.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut]
        public async Task<ActionResult<WebPanelRolePanelDto>> SaveLayout([FromBody] WebPanelRoleLayoutDto dto)
        {
            if (dto == null) return BadRequest("Invalid request");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null) return NotFound("Role not found");

            // All of the role's pages and keys are loaded so the layout can be checked against
            // them and rewritten in memory.
            var pages = await _context.WebPanelRolePage.Where(p => p.WebPanelRoleId == role.Id).ToListAsync();
            var keys = await _context.WebPanelRoleKey.Where(k => k.WebPanelRoleId == role.Id).ToListAsync();
            var pageIds = pages.Select(p => p.Id).ToHashSet();
            var keyIds = keys.Select(k => k.Id).ToHashSet();

            // The designer works from a snapshot. If the pages or the keys changed in the meantime, this dto no longer matches them.
            var layoutPageIds = dto.Pages.Select(p => p.PageId).ToList();
            // Every key of every page, flattened, so each key id can be checked once across the
            // whole layout.
            var layoutKeyIds = dto.Pages.SelectMany(p => p.KeyIds).ToList();
            // Both lists must have no duplicates and exactly the stored id set. For example, a key
            // listed on two pages fails the distinct check, and a key added after the snapshot
            // fails SetEquals; either gives 409.
            if (layoutPageIds.Distinct().Count() != layoutPageIds.Count || !layoutPageIds.ToHashSet().SetEquals(pageIds))
                return Conflict("The pages changed since the designer loaded. Reload and try again.");
            if (layoutKeyIds.Distinct().Count() != layoutKeyIds.Count || !layoutKeyIds.ToHashSet().SetEquals(keyIds))
                return Conflict("The keys changed since the designer loaded. Reload and try again.");

            // A page's position is its index in the request, and a key's position is its index
            // within its page's list, so everything becomes contiguous from zero.
            for (var p = 0; p < dto.Pages.Count; p++)
            {
                var layoutPage = dto.Pages[p];
                // First can't throw here, because the set checks above proved that every id
                // exists.
                var page = pages.First(x => x.Id == layoutPage.PageId);
                page.Position = p;

                for (var i = 0; i < layoutPage.KeyIds.Count; i++)
                {
                    var key = keys.First(x => x.Id == layoutPage.KeyIds[i]);
                    // Keys may move between pages in the same request; the page id is taken from
                    // the list that holds the key.
                    key.WebPanelRolePageId = layoutPage.PageId;
                    key.Position = i;
                }
            }

            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            // The panel is rebuilt from the database instead of echoing the request back.
            return await BuildPanel(role);
        }

        // ------------------------------------------------------------------
        // Pages
        // ------------------------------------------------------------------

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<WebPanelRolePageDto>> CreatePage([FromBody] WebPanelRolePageCreateDto dto)
        {
            if (dto == null) return BadRequest("Invalid request");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null) return NotFound("Role not found");

            // Trimmed first, so a name made only of spaces is rejected as empty.
            var name = dto.Name.Trim();
            if (name.Length == 0) return BadRequest("A page name is required");

            // Names are unique within one role; other roles may reuse a name.
            var taken = await _context.WebPanelRolePage.AnyAsync(p => p.WebPanelRoleId == role.Id && p.Name == name);
            if (taken) return BadRequest("This role already has a page with that name");

            // The new page goes last: the highest position plus one, or 0 for a role with no
            // pages.
            var position = (await _context.WebPanelRolePage.Where(p => p.WebPanelRoleId == role.Id).MaxAsync(p => (int?)p.Position) ?? -1) + 1;
            var page = new WebPanelRolePageModel { WebPanelRoleId = role.Id, Name = name, Position = position };

            _context.WebPanelRolePage.Add(page);
            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            // page.Id is filled in by the save above.
            return new WebPanelRolePageDto { Id = page.Id, Name = page.Name, Position = page.Position };
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{id:long}")]
        public async Task<ActionResult<WebPanelRolePageDto>> RenamePage(long id, [FromBody] WebPanelRolePageRenameDto dto)
        {
            if (dto == null) return BadRequest("Invalid request");

            var page = await _context.WebPanelRolePage.FindAsync(id);
            if (page == null) return NotFound("Page not found");

            var name = dto.Name.Trim();
            if (name.Length == 0) return BadRequest("A page name is required");

            // The page itself is excluded, so keeping the current name passes.
            var taken = await _context.WebPanelRolePage.AnyAsync(p => p.WebPanelRoleId == page.WebPanelRoleId && p.Id != id && p.Name == name);
            if (taken) return BadRequest("This role already has a page with that name");

            page.Name = name;
            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            // Renaming never changes the position.
            return new WebPanelRolePageDto { Id = page.Id, Name = page.Name, Position = page.Position };
        }

        /// <summary>
        /// Deletes a page. Its keys move to the first remaining page, at the end.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeletePage(long id)
        {
            var page = await _context.WebPanelRolePage.FindAsync(id);
            if (page == null) return NotFound("Page not found");

            // Ordered by position, so others[0] is the page that comes first after the deletion.
            var others = await _context.WebPanelRolePage
                .Where(p => p.WebPanelRoleId == page.WebPanelRoleId && p.Id != id)
                .OrderBy(p => p.Position)
                .ToListAsync();

            // The last page can't be deleted, because its keys would have nowhere to go.
            if (others.Count == 0) return BadRequest("A role needs at least one page");

            var target = others[0];
            // The moved keys are appended after the target's keys. For example, if the target
            // holds 0..4 and the deleted page holds 0 and 1, those become 5 and 6 in their old
            // order.
            var next = (await _context.WebPanelRoleKey
                .Where(k => k.WebPanelRolePageId == target.Id)
                .MaxAsync(k => (int?)k.Position) ?? -1) + 1;

            var keys = await _context.WebPanelRoleKey.Where(k => k.WebPanelRolePageId == id).OrderBy(k => k.Position).ToListAsync();
            foreach (var key in keys)
            {
                key.WebPanelRolePageId = target.Id;
                key.Position = next++;
            }

            // The key moves are written in their own save first, so no key row still points at the
            // page when its removal is saved.
            await _context.SaveChangesAsync();

            _context.WebPanelRolePage.Remove(page);

            // The remaining pages are renumbered 0..n-1 to close the gap the deleted page leaves.
            for (var i = 0; i < others.Count; i++)
                others[i].Position = i;

            await _context.SaveChangesAsync();
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

            return Ok();
        }

        /// <summary>
        /// Returns a page of this role, or null. An explicit id must match both the page and the
        /// role; without one, the page comes from the seeder's first-page call.
        /// </summary>
        private async Task<WebPanelRolePageModel> ResolvePage(long roleId, long? pageId)
        {
            if (pageId.HasValue)
            {
                return await _context.WebPanelRolePage.FirstOrDefaultAsync(p => p.Id == pageId && p.WebPanelRoleId == roleId);
            }

            return await WebPanelRoleKeySeeder.EnsureFirstPageAsync(_context, roleId);
        }

        /// <summary>
        /// Returns the first error message it finds, or null when the request is acceptable. Empty
        /// Talk and Listen lists pass.
        /// </summary>
        private static string Validate(WebPanelRoleKeySaveDto dto, List<WebPanelKeyTargetOptionDto> options)
        {
            if (string.IsNullOrWhiteSpace(dto.Label)) return "A key label is required";
            if (!Enum.IsDefined(dto.Priority)) return "That priority isn't valid";

            // A talk target has to match an option's Kind and TalkRefId, and a listen target its
            // Kind and ListenRefId, so one option can carry different ids per direction.
            foreach (var target in dto.Talk)
                if (!options.Any(o => o.Kind == target.Kind && o.TalkRefId == target.RefId)) return "One of the talk targets isn't available for this role";

            foreach (var target in dto.Listen)
                if (!options.Any(o => o.Kind == target.Kind && o.ListenRefId == target.RefId)) return "One of the listen targets isn't available for this role";

            return null;
        }

        /// <summary>
        /// Each target gets only its own kind's foreign key. A user target's RefId is the user's link
        /// id among the options; the key stores the panel user it names.
        /// </summary>
        private static void ApplyTargets(WebPanelRoleKeyModel key, WebPanelRoleKeySaveDto dto, List<WebPanelKeyTargetOptionDto> options)
        {
            // Each list is paired with its direction, so one loop handles both directions.
            var all = new[]
            {
                (List: dto.Talk, Direction: WebPanelKeyDirection.Talk),
                (List: dto.Listen, Direction: WebPanelKeyDirection.Listen)
            };

            // Duplicates are removed within each direction only; the same target in both Talk and
            // Listen is stored twice, once per direction.
            foreach (var (targets, direction) in all)
            {
                // Selecting the same target twice mustn't save it twice.
                foreach (var t in targets.DistinctBy(r => (r.Kind, r.RefId)))
                    key.Targets.Add(new WebPanelRoleKeyTargetModel
                    {
                        Direction = direction,
                        Kind = t.Kind,
                        PartyLineModelId = t.Kind == WebPanelKeyTargetKind.PartyLine ? t.RefId : null,
                        PanelUserId = t.Kind == WebPanelKeyTargetKind.WebUser
                            ? options.FirstOrDefault(o => o.Kind == WebPanelKeyTargetKind.WebUser && o.TalkRefId == t.RefId)?.PanelUserId
                            : null,
                        AudioEntityModelId = t.Kind == WebPanelKeyTargetKind.AudioEntity ? t.RefId : null
                    });
            }
        }

        /// <summary>
        /// Builds the same panel shape that GetPanel and SaveLayout return.
        /// </summary>
        private async Task<WebPanelRolePanelDto> BuildPanel(WebPanelRoleModel role)
        {
            // Pages are ordered by position, which sets the order of the response's Pages list.
            var pages = await _context.WebPanelRolePage
                .Where(p => p.WebPanelRoleId == role.Id)
                .OrderBy(p => p.Position)
                .ToListAsync();

            // Loads every key of the role with its targets and each target's related entity;
            // AsSplitQuery runs the three includes as separate queries rather than one joined
            // query.
            var keys = await _context.WebPanelRoleKey
                .Where(k => k.WebPanelRoleId == role.Id)
                .Include(k => k.Targets).ThenInclude(t => t.PartyLine)
                .Include(k => k.Targets).ThenInclude(t => t.PanelUser)
                .Include(k => k.Targets).ThenInclude(t => t.AudioEntity)
                .AsSplitQuery()
                .ToListAsync();

            // With no keys there are no targets to describe, so the catalog isn't queried.
            var options = keys.Count == 0
                ? new List<WebPanelKeyTargetOptionDto>()
                : await WebPanelKeyCatalog.Options(_context, await WebPanelKeyCatalog.ScopeOf(_context, role));

            // Maps a page id to its index in display order, used to sort keys page by page.
            var pageOrder = pages.Select((p, i) => (p.Id, i)).ToDictionary(x => x.Id, x => x.i);

            return new WebPanelRolePanelDto
            {
                RoleId = role.Id,
                Editable = true,
                Pages = pages.Select(p => new WebPanelRolePageDto { Id = p.Id, Name = p.Name, Position = p.Position }).ToList(),
                Keys = keys.OrderBy(k => pageOrder.GetValueOrDefault(k.WebPanelRolePageId, int.MaxValue))
                           .ThenBy(k => k.Position)
                           .Select(k => ToDto(k, options))
                           .ToList()
            };
        }

        /// <summary>
        /// Splits the stored targets by direction and describes each one through the options list.
        /// </summary>
        private static WebPanelRoleKeyDto ToDto(WebPanelRoleKeyModel key, List<WebPanelKeyTargetOptionDto> options)
        {
            return new WebPanelRoleKeyDto
            {
                Id = key.Id,
                PageId = key.WebPanelRolePageId,
                Position = key.Position,
                Label = key.Label,
                Tags = WebPanelKeyTags.Parse(key.Tags),
                AllowCallSignal = key.AllowCallSignal,
                Priority = key.Priority,
                Talk = key.Targets.Where(t => t.Direction == WebPanelKeyDirection.Talk)
                                  .Select(t => WebPanelKeyCatalog.Describe(t, options))
                                  .Where(t => t != null).ToList(),
                Listen = key.Targets.Where(t => t.Direction == WebPanelKeyDirection.Listen)
                                    .Select(t => WebPanelKeyCatalog.Describe(t, options))
                                    .Where(t => t != null).ToList()
            };
        }
    }
}
