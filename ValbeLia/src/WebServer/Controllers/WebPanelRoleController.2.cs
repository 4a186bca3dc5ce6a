/*
 * Exposes an HTTP API for web panel roles, each scoped either to one core junction or to a whole
 * configuration, together with their party lines and user memberships. Every action queries the
 * database context directly; reads and the create action only touch the database. Deletes and the
 * assignment actions save their changes first and then push the web panel users to every core
 * through the gRPC worker. A role is configuration-wide when it has a configuration but no core
 * junction, and that rule drives how roles are filtered, validated and returned.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Seeding;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Web panel roles, either on one core or configuration-wide.
    /// </summary>
    /// <remarks>
    /// Reads need UserSettings_Read and writes need UserSettings_Write, since a role change is pushed to every core instance through
    /// the web panel user sync.
    /// </remarks>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class WebPanelRoleController : ControllerBase
    {
        /// <summary>
        /// Each action uses this context for all of its queries and writes, and saves at most once
        /// before any sync.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly ILogger<WebPanelRoleController> _logger;
        /// <summary>
        /// Used only after a successful save, so the cores are sent data that is already stored.
        /// </summary>
        private readonly GrpcWorker _grpc;

        public WebPanelRoleController(AppDbContext context, ILogger<WebPanelRoleController> logger, GrpcWorker grpcWorker)
        {
            _context = context;
            _logger = logger;
            _grpc = grpcWorker;
        }

        /// <summary>
        /// Roles on the given core, plus the configuration-wide roles of its configuration when Intramesh is on.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{junctionId}")]
        public async Task<ActionResult<IEnumerable<WebPanelRoleDto>>> GetItems(long junctionId)
        {
            var junction = await _context.QuameniaInstanceAudioNetworkConfiguration
                .Include(j => j.AudioNetworkConfiguration)
                .FirstOrDefaultAsync(j => j.Id == junctionId);

            // An unknown junction id gives 404, not an empty list.
            if (junction is null) return NotFound("Core not found");

            var configurationId = junction.AudioNetworkConfigurationModelId;
            // A junction whose configuration did not load, or has Intramesh off, leaves this
            // false, so only the core's own roles are returned.
            var intrameshOn = junction.AudioNetworkConfiguration?.IntrameshEnabled == true;

            // Picks the core's own roles, plus the configuration-wide roles of the same
            // configuration, which have no junction id, but the second group only when Intramesh
            // is on.
            var roles = await _context.WebPanelRole
                .Where(r => r.QuameniaInstanceAudioNetworkConfigurationModelId == junctionId
                    || (intrameshOn
                        && r.QuameniaInstanceAudioNetworkConfigurationModelId == null
                        && r.AudioNetworkConfigurationModelId == configurationId))
                .ToListAsync();

            // Sorting runs in memory. Descending on a bool puts true first, so configuration-wide
            // roles lead, then admin roles, then names. For example, core admin "B",
            // configuration-wide "A" and core non-admin "C" come out as A, B, C.
            return roles
                .OrderByDescending(r => !r.QuameniaInstanceAudioNetworkConfigurationModelId.HasValue)
                .ThenByDescending(r => r.IsAdmin)
                .ThenBy(r => r.Name)
                .Select(ToDto)
                .ToList();
        }

        /// <summary>
        /// Configuration-wide roles of one configuration, by name. It does not check Intramesh or
        /// whether the configuration exists; an unknown id gives an empty list.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{configId:long}")]
        public async Task<ActionResult<IEnumerable<WebPanelRoleDto>>> GetConfigurationRoles(long configId)
        {
            var roles = await _context.WebPanelRole
                .Where(r => r.AudioNetworkConfigurationModelId == configId && !r.QuameniaInstanceAudioNetworkConfigurationModelId.HasValue)
                .OrderBy(r => r.Name)
                .ToListAsync();

            return roles.Select(ToDto).ToList();
        }

        /// <summary>
        /// One role, including the web panel users it is assigned to and the party lines it covers.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{id}")]
        public async Task<ActionResult<WebPanelRoleDetailDto>> GetItem(long id)
        {
            // Looks the role up by primary key; a missing role gives 404 before the two child
            // queries run.
            var role = await _context.WebPanelRole.FindAsync(id);
            if (role is null) return NotFound("Role not found");

            // Each membership row becomes one member entry carrying its forced and default flags;
            // UserId here holds the membership's WebPanelUserId.
            var members = await _context.WebPanelUserRole
                .Where(ur => ur.WebPanelRoleId == id)
                .Select(ur => new WebPanelRoleMemberDto
                {
                    UserId = ur.WebPanelUserId,
                    IsForced = ur.IsForced,
                    IsDefault = ur.IsDefault
                }).ToListAsync();

            // Only the ids of the linked party lines are returned; a role without links gets an
            // empty list.
            var partyLineIds = await _context.WebPanelRolePartyLine
                .Where(rpl => rpl.WebPanelRoleId == id)
                .Select(rpl => rpl.PartyLineModelId)
                .ToListAsync();

            return new WebPanelRoleDetailDto
            {
                Id = role.Id,
                Name = role.Name,
                IsAdmin = role.IsAdmin,
                Members = members,
                PartyLineIds = partyLineIds
            };
        }

        /// <summary>
        /// Creates a role. Give the junction ID of the core the role is on, or a configuration ID for a configuration-wide role.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<WebPanelRoleDto>> Create([FromBody] WebPanelRoleCreateDto dto)
        {
            // A missing body gives 400 before any database work.
            if (dto is null) return BadRequest("Invalid request");

            // The trimmed name is used both for the duplicate checks and as the stored name, so "
            // Ops " and "Ops" count as the same name.
            var name = dto.Name.Trim();

            WebPanelRoleModel role;

            // A junction id wins: when both ids are sent, the configuration id in the request is
            // ignored and the configuration comes from the junction.
            if (dto.QuameniaInstanceAudioNetworkConfigurationModelId is { } junctionId)
            {
                var junction = await _context.QuameniaInstanceAudioNetworkConfiguration
                    .FirstOrDefaultAsync(j => j.Id == junctionId);

                if (junction is null) return BadRequest("This core isn't in the configuration");

                // Names only have to be unique per core, so a core role may share its name with a
                // configuration-wide role or with a role on another core.
                if (await _context.WebPanelRole.AnyAsync(r =>
                        r.QuameniaInstanceAudioNetworkConfigurationModelId == junctionId && r.Name == name))
                    return BadRequest("A role with this name already exists on this core");

                // Copying the configuration from the junction keeps a core role's configuration
                // the same as its core's.
                role = new WebPanelRoleModel
                {
                    AudioNetworkConfigurationModelId = junction.AudioNetworkConfigurationModelId,
                    QuameniaInstanceAudioNetworkConfigurationModelId = junctionId,
                    Name = name
                };
            }
            else if (dto.AudioNetworkConfigurationModelId is { } configId)
            {
                var config = await _context.AudioNetworkConfiguration.FindAsync(configId);

                if (config is null) return BadRequest("The configuration doesn't exist");
                // Intramesh is checked only here, when the role is created.
                if (!config.IntrameshEnabled)
                    return BadRequest("Configuration-wide roles need Intramesh to be on for this configuration");

                // Uniqueness among configuration-wide roles only counts roles of this
                // configuration that have no junction.
                if (await _context.WebPanelRole.AnyAsync(r =>
                        r.AudioNetworkConfigurationModelId == configId &&
                        r.QuameniaInstanceAudioNetworkConfigurationModelId == null &&
                        r.Name == name))
                    return BadRequest("A configuration-wide role with this name already exists");

                role = new WebPanelRoleModel
                {
                    AudioNetworkConfigurationModelId = configId,
                    QuameniaInstanceAudioNetworkConfigurationModelId = null,
                    Name = name
                };
            }
            else
            {
                return BadRequest("Choose the core the role is on, or a configuration for a configuration-wide role");
            }

            // The role is saved before seeding, so role.Id holds the stored key that the seeder is
            // given.
            _context.WebPanelRole.Add(role);
            await _context.SaveChangesAsync();

            // A new role starts without a page, so give it its first one here.
            await WebPanelRoleKeySeeder.EnsureFirstPageAsync(_context, role.Id);

            _logger.LogInformation(
                "Created web panel role '{Name}' (configuration {ConfigId}, core junction {JunctionId})",
                name, role.AudioNetworkConfigurationModelId, role.QuameniaInstanceAudioNetworkConfigurationModelId);

            // Unlike deletes and assignments, creating a role is not followed by a sync with the
            // cores.
            return ToDto(role);
        }

        /// <summary>
        /// Deletes a role.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(long id)
        {
            // An unknown id gives 404 and nothing is synced.
            var role = await _context.WebPanelRole.FindAsync(id);
            if (role is null) return NotFound("Role not found");

            _context.WebPanelRole.Remove(role);
            await _context.SaveChangesAsync();

            _logger.LogInformation("Deleted web panel role '{Name}'", role.Name);

            // Runs after the save, so the cores receive user data that no longer includes this
            // role.
            await _grpc.SyncWebPanelUsersToAllInstancesNow();

            return Ok();
        }

        /// <summary>
        /// Party lines the role covers.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{roleId}")]
        public async Task<ActionResult<List<long>>> GetRolePartyLines(long roleId)
        {
            // No check that the role exists; an unknown id gives an empty list.
            return await _context.WebPanelRolePartyLine
                .Where(rpl => rpl.WebPanelRoleId == roleId)
                .Select(rpl => rpl.PartyLineModelId)
                .ToListAsync();
        }

        /// <summary>
        /// Sets which party lines a role covers. They have to be on the role's core, or for a configuration-wide role on a core in its
        /// configuration.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> AssignRolePartyLines([FromBody] WebPanelRolePartyLineAssignDto dto)
        {
            if (dto is null) return BadRequest("Invalid request");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            // A missing role gives 404 before any party line is looked at.
            if (role is null) return NotFound("Role not found");

            // A configuration-wide role covers every core in the configuration, so any party line it is given has to sit on a junction
            // in that configuration.
            var allowedJunctions = role.QuameniaInstanceAudioNetworkConfigurationModelId is { } coreJunctionId
                ? new HashSet<long> { coreJunctionId }
                : (await _context.QuameniaInstanceAudioNetworkConfiguration
                    .Where(j => j.AudioNetworkConfigurationModelId == role.AudioNetworkConfigurationModelId && j.Id != null)
                    .Select(j => j.Id.Value)
                    .ToListAsync())
                    .ToHashSet();

            // Every id is checked before anything changes, so the first unknown or out-of-scope
            // party line returns 400 and the role's current links stay as they are.
            foreach (var plId in dto.PartyLineIds)
            {
                var party = await _context.PartyLine.FirstOrDefaultAsync(p => p.Id == plId);
                if (party is null) return BadRequest($"Party line {plId} not found");
                // For a core role the allowed set holds only its own junction; for a
                // configuration-wide role it holds every junction of the configuration. The error
                // message depends on which of the two the role is.
                if (!allowedJunctions.Contains(party.QuameniaInstanceAudioNetworkConfigurationModelId))
                    return BadRequest(role.QuameniaInstanceAudioNetworkConfigurationModelId is null
                        ? $"Party line {plId} isn't on a core in this role's configuration"
                        : $"Party line {plId} does not belong to this role's core");
            }

            // The links are replaced, not merged: all current links are removed and the requested
            // ones added, so an empty list clears the role.
            var existing = _context.WebPanelRolePartyLine.Where(rpl => rpl.WebPanelRoleId == dto.RoleId);
            _context.WebPanelRolePartyLine.RemoveRange(existing);

            // Distinct stops a repeated id from adding two links; for example, [5, 5, 7] gives two
            // rows.
            foreach (var plId in dto.PartyLineIds.Distinct())
                _context.WebPanelRolePartyLine.Add(new WebPanelRolePartyLineModel
                {
                    WebPanelRoleId = dto.RoleId,
                    PartyLineModelId = plId
                });

            // Removals and additions go out in this one save.
            await _context.SaveChangesAsync();

            // The count is of the ids as sent, so [5, 5, 7] logs 3.
            _logger.LogInformation("Assigned {Count} party line(s) to role {RoleId}", dto.PartyLineIds.Count, dto.RoleId);

            // Runs only after the new links are stored.
            await _grpc.SyncWebPanelUsersToAllInstancesNow();

            return Ok();
        }

        /// <summary>
        /// Replaces a role's members with the given ones. Everyone given comes in; everyone else goes out, so the request is the whole
        /// truth of the role's membership rather than a change to it.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> AssignRoleUsers([FromBody] WebPanelRoleUserAssignDto dto)
        {
            if (dto is null) return BadRequest("Invalid request");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role is null) return NotFound("Role not found");

            // An empty list removes every member of the role.
            var desired = dto.UserIds.Distinct().ToHashSet();

            // Every user given has to exist already and be in the role's configuration; this endpoint doesn't create accounts.
            var users = await _context.WebPanelUser
                .Where(u => desired.Contains(u.Id))
                .ToListAsync();

            // Each requested user must exist and share the role's configuration; the first failure
            // returns 400 before any membership changes. The configuration message names the user
            // by its UserId property, while the not-found message uses the requested key.
            foreach (var userId in desired)
            {
                var user = users.FirstOrDefault(u => u.Id == userId);
                if (user is null) return BadRequest($"User {userId} not found");
                if (user.AudioNetworkConfigurationModelId != role.AudioNetworkConfigurationModelId)
                    return BadRequest($"User {user.UserId} belongs to another configuration");
            }

            // Current memberships are loaded as tracked rows, so only the difference is written.
            var existing = await _context.WebPanelUserRole
                .Where(ur => ur.WebPanelRoleId == dto.RoleId)
                .ToListAsync();

            var existingUserIds = existing.Select(ur => ur.WebPanelUserId).ToHashSet();

            // Only memberships left out of the request are removed. Memberships that stay keep
            // their rows and their forced and default flags. For example, existing {1, 2} and
            // requested {2, 3} removes 1, keeps 2 and adds 3.
            var toRemove = existing.Where(ur => !desired.Contains(ur.WebPanelUserId)).ToList();
            _context.WebPanelUserRole.RemoveRange(toRemove);

            // New memberships start with the flags' default values.
            foreach (var userId in desired.Where(userId => !existingUserIds.Contains(userId)))
            {
                _context.WebPanelUserRole.Add(new WebPanelUserRoleModel
                {
                    WebPanelUserId = userId,
                    WebPanelRoleId = dto.RoleId
                });
            }

            await _context.SaveChangesAsync();

            // The count is of distinct requested users.
            _logger.LogInformation("Assigned {Count} user(s) to role {RoleId}", desired.Count, dto.RoleId);

            // Runs after the save, so the cores see the new membership.
            await _grpc.SyncWebPanelUsersToAllInstancesNow();

            return Ok();
        }

        /// <summary>
        /// Sets or clears the forced flag on one user's membership in a role. Setting it clears the flag on the user's other roles in
        /// the same scope.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> SetRoleUserForced([FromBody] WebPanelRoleUserForcedDto dto)
        {
            if (dto is null) return BadRequest("Invalid request");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role is null) return NotFound("Role not found");

            // Null when the user is not a member of this role.
            var membership = await _context.WebPanelUserRole
                .FirstOrDefaultAsync(ur => ur.WebPanelRoleId == dto.RoleId && ur.WebPanelUserId == dto.UserId);

            if (dto.Forced)
            {
                // Pinning needs an existing membership; clearing one that isn't there simply does nothing.
                if (membership is null) return BadRequest("Cannot pin a user to a role they are not a member of");

                // A user has only one forced membership within the same scope, so the flag comes off their other roles in the same
                // save.
                var otherRoles = await _context.WebPanelUserRole
                    .Join(_context.WebPanelRole, ur => ur.WebPanelRoleId, r => r.Id, (ur, r) => new { ur, r })
                    .Where(x => x.ur.WebPanelUserId == dto.UserId
                        && x.r.AudioNetworkConfigurationModelId == role.AudioNetworkConfigurationModelId
                        && x.r.QuameniaInstanceAudioNetworkConfigurationModelId == role.QuameniaInstanceAudioNetworkConfigurationModelId
                        && x.ur.IsForced
                        && x.ur.WebPanelRoleId != dto.RoleId)
                    .Select(x => x.ur)
                    .ToListAsync();

                // The other forced memberships come from roles with the same configuration and the
                // same junction, so a core role only clears flags on that core and a
                // configuration-wide role only on configuration-wide roles, where both junction
                // ids are null and EF Core's null semantics treat them as equal.
                foreach (var other in otherRoles)
                    other.IsForced = false;

                // Set in the same save as the cleared flags, so the user never has two forced
                // memberships in one scope.
                membership.IsForced = true;
            }
            else if (membership is not null)
            {
                // Clearing only touches this role's membership; no other role is changed.
                membership.IsForced = false;
            }

            // Saves and syncs even when clearing found no membership, in which case nothing is
            // written.
            await _context.SaveChangesAsync();

            _logger.LogInformation("Set pin={Forced} for user {UserId} on role {RoleId}", dto.Forced, dto.UserId, dto.RoleId);

            await _grpc.SyncWebPanelUsersToAllInstancesNow();

            return Ok();
        }

        /// <summary>
        /// A role counts as configuration-wide exactly when it has no core junction id.
        /// </summary>
        private static WebPanelRoleDto ToDto(WebPanelRoleModel r) => new()
        {
            Id = r.Id,
            Name = r.Name,
            IsAdmin = r.IsAdmin,
            IsConfigurationWide = r.QuameniaInstanceAudioNetworkConfigurationModelId is null
        };
    }
}
