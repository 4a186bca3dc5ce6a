/*
 * Serves a JSON API for managing administrator access. It covers local and directory-backed users,
 * groups with per-section access levels, directory group mappings, memberships of users and API
 * keys, and per-partition and per-core grants that can override a principal's access. Read actions
 * load whole tables without tracking and join them in memory into DTOs. Write actions check the
 * input, save the main row first so it has an id, then delete and re-add its child rows and save
 * again, calling AdminPolicyCache.Invalidate once those saves are done. Create and update actions
 * reply by re-running the matching list action and picking the saved row out of it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Administrator policy management.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class AdminAccessController : ControllerBase
{
    /// <summary>
    /// Every action and helper uses this one context, so a SaveChangesAsync inside a helper also
    /// writes any other changes still pending on it, which is why the order of calls within an
    /// action matters.
    /// </summary>
    private readonly AppDbContext _context;
    /// <summary>
    /// Receives a warning-level entry for user changes and group saves, naming the signed-in
    /// caller.
    /// </summary>
    private readonly ILogger<AdminAccessController> _logger;

    /// <summary>
    /// Administrator policy management.
    /// </summary>
    public AdminAccessController(AppDbContext context, ILogger<AdminAccessController> logger)
    {
        _context = context;
        _logger = logger;
    }

    #region Users

    /// <summary>
    /// every user with the groups they belong to and the tags on them.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<List<AdminUserDto>>> GetUsers(CancellationToken ct)
    {
        // Ordered by kind, then user name; the lookups below are matched to these rows in memory,
        // so this is also the order of the result.
        var users = await _context.AdminUser.AsNoTracking()
            .OrderBy(u => u.Kind).ThenBy(u => u.UserName).ToListAsync(ct);

        // Used to label directory users; a user whose directory row is gone gets a null
        // DirectoryName rather than an error.
        var directories = await _context.DirectoryServer.AsNoTracking()
            .ToDictionaryAsync(d => d.Id!.Value, d => d.Name, ct);
        // Only user memberships are loaded; API key rows in the same table are not needed here.
        var members = await _context.AdminGroupMember.AsNoTracking()
            .Where(m => m.PrincipalKind == PrincipalKind.User).ToListAsync(ct);
        // Tags come back keyed by the user id as a string, and the flag from ShowSecurity is
        // passed through for this caller.
        var tags = await EntityTagService.TagsForAsync(_context, "AdminUser",
            users.Select(u => u.Id!.Value.ToString()), ShowSecurity(), ct);

        // GroupIds are sorted ascending for a stable order, and a user with no tag entry gets an
        // empty list rather than null.
        return users.Select(u => new AdminUserDto
        {
            Id = u.Id!.Value,
            Kind = u.Kind,
            DirectoryServerId = u.DirectoryServerId,
            DirectoryName = u.DirectoryServerId is { } d ? directories.GetValueOrDefault(d) : null,
            UserName = u.UserName,
            DisplayName = u.DisplayName,
            Disabled = u.Disabled,
            CreatedAt = u.CreatedAt,
            LastSignInAt = u.LastSignInAt,
            GroupIds = members.Where(m => m.PrincipalId == u.Id).Select(m => m.AdminGroupId).OrderBy(g => g).ToList(),
            Tags = tags.GetValueOrDefault(u.Id.Value.ToString()) ?? new List<string>()
        }).ToList();
    }

    /// <summary>
    /// add a local user.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpPost]
    public async Task<ActionResult<AdminUserDto>> CreateUser([FromBody] AdminUserSaveDto dto, CancellationToken ct)
    {
        // A null name becomes empty so it fails the length check; names are stored and compared
        // trimmed, so "  ops  " is saved as "ops".
        var name = dto.UserName?.Trim() ?? string.Empty;
        if (name.Length == 0 || name.Length > 256)
        {
            return BadRequest("Enter a user name of at most 256 characters.");
        }

        // a directory user needs the directory it signs in through to be the kind of directory it is
        if (dto.Kind != AdminUserKind.Local)
        {
            // A null DirectoryServerId matches no row, so it falls into the refusal just below.
            var directory = await _context.DirectoryServer.AsNoTracking()
                .FirstOrDefaultAsync(d => d.Id == dto.DirectoryServerId, ct);
            if (directory is null)
            {
                return BadRequest("Choose the directory this user signs in with.");
            }
            // an Entra user needs an Entra directory, and an LDAP user an Active Directory or LDAP
            // server.
            if ((dto.Kind == AdminUserKind.Entra) != (directory.Kind == DirectoryServerKind.Entra))
            {
                return BadRequest("That directory is the wrong kind for this user.");
            }
        }
        else if (string.IsNullOrEmpty(dto.Password) || dto.Password.Length < 8)
        {
            // Only local users are given a password hash; for directory users any password sent is
            // ignored.
            return BadRequest("Local users need a password of at least 8 characters.");
        }

        // The duplicate check uses the same key the row is saved with: kind, directory (null for
        // local users) and trimmed name, so a name can appear once per kind and directory.
        if (await _context.AdminUser.AnyAsync(u => u.Kind == dto.Kind
            && u.DirectoryServerId == (dto.Kind == AdminUserKind.Local ? null : dto.DirectoryServerId)
            && u.UserName == name, ct))
        {
            return Conflict($"\"{name}\" already exists.");
        }

        // Id stays null until SaveChangesAsync assigns it, and the directory id is dropped for
        // local users even if the client sent one.
        var user = new AdminUserModel
        {
            Id = null,
            Kind = dto.Kind,
            DirectoryServerId = dto.Kind == AdminUserKind.Local ? null : dto.DirectoryServerId,
            UserName = name,
            DisplayName = string.IsNullOrWhiteSpace(dto.DisplayName) ? null : dto.DisplayName.Trim(),
            Disabled = dto.Disabled,
            CreatedAt = DateTimeOffset.UtcNow
        };

        if (dto.Kind == AdminUserKind.Local)
        {
            // The ! rests on the local-user branch above, which refused null or short passwords;
            // PasswordHasher takes the user as an argument, so the object is built first.
            user.PasswordHash = new PasswordHasher<AdminUserModel>().HashPassword(user, dto.Password!);
        }

        _context.AdminUser.Add(user);
        // Saved before memberships so user.Id has a value for SetMembershipAsync.
        await _context.SaveChangesAsync(ct);

        // Group ids that do not exist are dropped without an error rather than refused.
        await SetMembershipAsync(PrincipalKind.User, user.Id!.Value, dto.GroupIds, ct);
        _logger.LogWarning("{Actor} created BradaVik user {User}", User.Identity?.Name, name);

        // Re-running GetUsers gives the reply the same shape, directory name and tags as the list;
        // the row was just saved, so First finds it.
        return (await GetUsers(ct)).Value!.First(u => u.Id == user.Id);
    }

    /// <summary>
    /// change a user's display name, whether they're disabled, a local user's password and the groups they belong to.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpPut("{id:long}")]
    public async Task<ActionResult<AdminUserDto>> UpdateUser(long id, [FromBody] AdminUserSaveDto dto, CancellationToken ct)
    {
        // Loaded with tracking, since display name, disabled flag and hash are changed on this
        // instance and saved below.
        var user = await _context.AdminUser.FirstOrDefaultAsync(u => u.Id == id, ct);
        if (user is null)
        {
            return NotFound();
        }

        // a disabled user counts as being in no group
        if (await WouldLoseLastAdministrator(id, dto.Disabled ? new List<long>() : dto.GroupIds, ct))
        {
            // Example: with users 1 and 2 both enabled, local and in Administrators, disabling
            // user 1 passes because user 2 remains; if user 2 were disabled, the same request ends
            // here.
            return Conflict("At least one enabled local user must stay in Administrators.");
        }

        // A blank or whitespace display name clears the field to null.
        user.DisplayName = string.IsNullOrWhiteSpace(dto.DisplayName) ? null : dto.DisplayName.Trim();
        user.Disabled = dto.Disabled;

        // An empty password leaves the stored hash as it is, so a form can be resent without one;
        // directory users' passwords are never set here.
        if (user.Kind == AdminUserKind.Local && !string.IsNullOrEmpty(dto.Password))
        {
            if (dto.Password.Length < 8)
            {
                // Returning here skips the save below, so this action does not write the display
                // name and disabled changes already made on the tracked user.
                return BadRequest("Passwords are at least 8 characters.");
            }
            user.PasswordHash = new PasswordHasher<AdminUserModel>().HashPassword(user, dto.Password);
        }

        await _context.SaveChangesAsync(ct);
        // Group ids replace the user's memberships wholesale: an empty list takes the user out of
        // every group.
        await SetMembershipAsync(PrincipalKind.User, id, dto.GroupIds, ct);

        _logger.LogWarning("{Actor} changed BradaVik user {User}", User.Identity?.Name, user.UserName);
        return (await GetUsers(ct)).Value!.First(u => u.Id == id);
    }

    /// <summary>
    /// delete a user, their group memberships and anything granted to them.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteUser(long id, CancellationToken ct)
    {
        var user = await _context.AdminUser.FirstOrDefaultAsync(u => u.Id == id, ct);
        if (user is null)
        {
            return NotFound();
        }

        // If From yields null, the ?. makes the comparison false, so only the administrator check
        // below applies.
        var principal = AdminPrincipal.From(User);
        if (principal?.UserId == id)
        {
            return Conflict("You can't delete yourself.");
        }
        // An empty group list models the user after deletion, belonging to no group.
        if (await WouldLoseLastAdministrator(id, new List<long>(), ct))
        {
            return Conflict("At least one enabled local user must stay in Administrators.");
        }

        // Memberships, grants and tag rules are removed and saved in their own save before the
        // user row is removed in a second one.
        await RemovePrincipalAsync(PrincipalKind.User, id, ct);
        _context.AdminUser.Remove(user);
        await _context.SaveChangesAsync(ct);

        AdminPolicyCache.Invalidate();
        _logger.LogWarning("{Actor} deleted BradaVik user {User}", User.Identity?.Name, user.UserName);
        return NoContent();
    }

    #endregion

    #region Groups

    /// <summary>
    /// every group with the access it grants, the users and API keys in it and how to populate it.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<List<AdminGroupDto>>> GetGroups(CancellationToken ct)
    {
        // Administrators groups sort first (true before false in descending order), then by name.
        var groups = await _context.AdminGroup.AsNoTracking().OrderByDescending(g => g.IsAdministrators).ThenBy(g => g.Name).ToListAsync(ct);
        // Permissions, members and mappings for all groups are loaded whole and filtered per group
        // in memory below.
        var permissions = await _context.AdminGroupPermission.AsNoTracking().ToListAsync(ct);
        var members = await _context.AdminGroupMember.AsNoTracking().ToListAsync(ct);
        var mappings = await _context.AdminGroupDirectoryMapping.AsNoTracking().ToListAsync(ct);
        var tags = await EntityTagService.TagsForAsync(_context, "AdminGroup",
            groups.Select(g => g.Id!.Value.ToString()), ShowSecurity(), ct);

        // Membership rows are split by principal kind into user ids and API key ids; group-kind
        // rows under a group appear in neither list.
        return groups.Select(g => new AdminGroupDto
        {
            Id = g.Id!.Value,
            Name = g.Name,
            Description = g.Description,
            IsAdministrators = g.IsAdministrators,
            // the Administrators group is everything, always — no point storing rows that say so
            Permissions = g.IsAdministrators
                ? AuthorizationPolicies.Policies.ToDictionary(s => s, _ => AccessLevels.Write)
                : permissions.Where(p => p.AdminGroupId == g.Id).ToDictionary(p => p.Section, p => p.AccessLevel),
            MemberUserIds = members.Where(m => m.AdminGroupId == g.Id && m.PrincipalKind == PrincipalKind.User)
                .Select(m => m.PrincipalId).ToList(),
            MemberApiKeyIds = members.Where(m => m.AdminGroupId == g.Id && m.PrincipalKind == PrincipalKind.ApiKey)
                .Select(m => m.PrincipalId).ToList(),
            Mappings = mappings.Where(m => m.AdminGroupId == g.Id)
                .Select(m => new AdminGroupMappingDto { DirectoryServerId = m.DirectoryServerId, ExternalGroup = m.ExternalGroup }).ToList(),
            Tags = tags.GetValueOrDefault(g.Id!.Value.ToString()) ?? new List<string>()
        }).ToList();
    }

    /// <summary>
    /// add a group.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpPost]
    public async Task<ActionResult<AdminGroupDto>> CreateGroup([FromBody] AdminGroupSaveDto dto, CancellationToken ct)
    {
        // Added before validation so ApplyGroupAsync can save it and read back its new id; Name
        // starts empty and is set there.
        var group = new AdminGroupModel { Id = null, Name = string.Empty };
        _context.AdminGroup.Add(group);

        // Every problem is returned before ApplyGroupAsync saves, so this action does not write
        // the pending new group.
        if (await ApplyGroupAsync(group, dto, ct) is { } problem)
        {
            return BadRequest(problem);
        }

        return (await GetGroups(ct)).Value!.First(g => g.Id == group.Id);
    }

    /// <summary>
    /// change a group, its access, who's in it and which directory groups feed it.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpPut("{id:long}")]
    public async Task<ActionResult<AdminGroupDto>> UpdateGroup(long id, [FromBody] AdminGroupSaveDto dto, CancellationToken ct)
    {
        // Tracked so ApplyGroupAsync changes this instance in place.
        var group = await _context.AdminGroup.FirstOrDefaultAsync(g => g.Id == id, ct);
        if (group is null)
        {
            return NotFound();
        }

        // the Administrators group must keep at least one enabled local user
        if (group.IsAdministrators)
        {
            // Ids of enabled local users; the request's member list must name at least one.
            // Example: if users 3 and 4 are enabled local users and the body lists only user 9, a
            // directory user, the update is refused.
            var admins = await _context.AdminUser.Where(u => u.Kind == AdminUserKind.Local && !u.Disabled).Select(u => u.Id!.Value).ToListAsync(ct);
            if (!dto.MemberUserIds.Any(admins.Contains))
            {
                return Conflict("At least one enabled local user must stay in Administrators.");
            }
        }

        // The same checks as create; the name check leaves out this group's own id, so keeping its
        // current name is allowed.
        if (await ApplyGroupAsync(group, dto, ct) is { } problem)
        {
            return BadRequest(problem);
        }

        return (await GetGroups(ct)).Value!.First(g => g.Id == id);
    }

    /// <summary>
    /// delete a group and anything granted to it.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteGroup(long id, CancellationToken ct)
    {
        var group = await _context.AdminGroup.FirstOrDefaultAsync(g => g.Id == id, ct);
        if (group is null)
        {
            return NotFound();
        }
        if (group.IsAdministrators)
        {
            return Conflict("The Administrators group can't be deleted.");
        }

        // Clears what the group holds as a principal: partition and core grants, tag rules and
        // membership rows where the group itself is the member.
        await RemovePrincipalAsync(PrincipalKind.Group, id, ct);
        _context.AdminGroup.Remove(group);
        await _context.SaveChangesAsync(ct);

        AdminPolicyCache.Invalidate();
        return NoContent();
    }

    #endregion

    #region Partition permission inheritance

    /// <summary>
    /// every partition inheritance record with the partition they apply to and what the users and groups get.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<List<AccessGrantDto>>> GetPartitionGrants(CancellationToken ct)
    {
        // Grants, their permission rows, partition names and principal names are each loaded once
        // and joined in memory.
        var grants = await _context.PartitionGrant.AsNoTracking().ToListAsync(ct);
        var permissions = await _context.PartitionGrantPermission.AsNoTracking().ToListAsync(ct);
        var names = await _context.Partition.AsNoTracking().ToDictionaryAsync(p => p.Id!.Value, p => p.Name, ct);
        var principals = await PrincipalNamesAsync(_context, ct);

        // Rows whose partition or principal is gone still show: partition 7 becomes "7" and
        // principal 12 becomes "#12". Sorting is by these display names, not by id.
        return grants.Select(g => new AccessGrantDto
        {
            Id = g.Id!.Value,
            TargetId = g.PartitionId,
            TargetName = names.GetValueOrDefault(g.PartitionId) ?? g.PartitionId.ToString(),
            PrincipalKind = g.PrincipalKind,
            PrincipalId = g.PrincipalId,
            PrincipalName = principals.GetValueOrDefault((g.PrincipalKind, g.PrincipalId)) ?? $"#{g.PrincipalId}",
            OverridePermissions = g.OverridePermissions,
            Permissions = permissions.Where(p => p.PartitionGrantId == g.Id).ToDictionary(p => p.Section, p => p.AccessLevel)
        }).OrderBy(g => g.TargetName).ThenBy(g => g.PrincipalName).ToList();
    }

    /// <summary>
    /// save a partition inheritance record.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpPut]
    public async Task<ActionResult<AccessGrantDto>> SavePartitionGrant([FromBody] AccessGrantSaveDto dto, CancellationToken ct)
    {
        // Checked first so no grant is written for a partition id that does not exist.
        if (!await _context.Partition.AnyAsync(p => p.Id == dto.TargetId, ct))
        {
            return BadRequest("That partition doesn't exist.");
        }
        if (await PrincipalProblemAsync(dto.PrincipalKind, dto.PrincipalId, ct) is { } problem)
        {
            return BadRequest(problem);
        }

        // Looked up by partition, principal kind and principal id, so saving the same three values
        // again updates this grant instead of adding another.
        var grant = await _context.PartitionGrant.FirstOrDefaultAsync(g =>
            g.PartitionId == dto.TargetId && g.PrincipalKind == dto.PrincipalKind && g.PrincipalId == dto.PrincipalId, ct);
        if (grant is null)
        {
            grant = new PartitionGrantModel { Id = null, PartitionId = dto.TargetId, PrincipalKind = dto.PrincipalKind, PrincipalId = dto.PrincipalId };
            _context.PartitionGrant.Add(grant);
        }
        grant.OverridePermissions = dto.OverridePermissions;
        // Saved now so a new grant has an id before permission rows refer to it.
        await _context.SaveChangesAsync(ct);

        // Permission rows are rebuilt rather than diffed; with OverridePermissions off they are
        // all removed and any permissions sent are discarded.
        _context.PartitionGrantPermission.RemoveRange(_context.PartitionGrantPermission.Where(p => p.PartitionGrantId == grant.Id));
        if (dto.OverridePermissions)
        {
            foreach (var (section, level) in ValidPermissions(dto.Permissions))
            {
                _context.PartitionGrantPermission.Add(new PartitionGrantPermissionModel
                {
                    Id = null,
                    PartitionGrantId = grant.Id!.Value,
                    Section = section,
                    AccessLevel = level
                });
            }
        }
        // Writes the removals and additions above in one save.
        await _context.SaveChangesAsync(ct);
        AdminPolicyCache.Invalidate();

        // Reply taken from the full list so it carries the resolved partition and principal names.
        return (await GetPartitionGrants(ct)).Value!.First(g => g.Id == grant.Id);
    }

    /// <summary>
    /// delete a partition inheritance record.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeletePartitionGrant(long id, CancellationToken ct)
    {
        var grant = await _context.PartitionGrant.FirstOrDefaultAsync(g => g.Id == id, ct);
        if (grant is null)
        {
            return NotFound();
        }
        _context.PartitionGrant.Remove(grant);
        await _context.SaveChangesAsync(ct);
        // Invalidated only after the delete has been saved.
        AdminPolicyCache.Invalidate();
        return NoContent();
    }

    #endregion

    #region Core permission inheritance

    /// <summary>
    /// every core inheritance record with the core it applies to and what the users and groups get.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<List<AccessGrantDto>>> GetInstanceGrants(CancellationToken ct)
    {
        // Same in-memory join as for partitions, with core names coming from AtherInstance.
        var grants = await _context.InstanceGrant.AsNoTracking().ToListAsync(ct);
        var permissions = await _context.InstanceGrantPermission.AsNoTracking().ToListAsync(ct);
        var names = await _context.AtherInstance.AsNoTracking().ToDictionaryAsync(i => i.Id!.Value, i => i.Name, ct);
        var principals = await PrincipalNamesAsync(_context, ct);

        // Missing cores and principals fall back to the id and "#id", and rows are sorted by core
        // name, then principal name.
        return grants.Select(g => new AccessGrantDto
        {
            Id = g.Id!.Value,
            TargetId = g.AtherInstanceModelId,
            TargetName = names.GetValueOrDefault(g.AtherInstanceModelId) ?? g.AtherInstanceModelId.ToString(),
            PrincipalKind = g.PrincipalKind,
            PrincipalId = g.PrincipalId,
            PrincipalName = principals.GetValueOrDefault((g.PrincipalKind, g.PrincipalId)) ?? $"#{g.PrincipalId}",
            OverridePermissions = g.OverridePermissions,
            Permissions = permissions.Where(p => p.InstanceGrantId == g.Id).ToDictionary(p => p.Section, p => p.AccessLevel)
        }).OrderBy(g => g.TargetName).ThenBy(g => g.PrincipalName).ToList();
    }

    /// <summary>
    /// save a core inheritance record.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpPut]
    public async Task<ActionResult<AccessGrantDto>> SaveInstanceGrant([FromBody] AccessGrantSaveDto dto, CancellationToken ct)
    {
        // A grant is refused for a core id that does not exist.
        if (!await _context.AtherInstance.AnyAsync(i => i.Id == dto.TargetId, ct))
        {
            return BadRequest("That core doesn't exist.");
        }
        if (await PrincipalProblemAsync(dto.PrincipalKind, dto.PrincipalId, ct) is { } problem)
        {
            return BadRequest(problem);
        }

        // An existing grant for the same core, principal kind and principal id is updated instead
        // of a second being added.
        var grant = await _context.InstanceGrant.FirstOrDefaultAsync(g =>
            g.AtherInstanceModelId == dto.TargetId && g.PrincipalKind == dto.PrincipalKind && g.PrincipalId == dto.PrincipalId, ct);
        if (grant is null)
        {
            grant = new InstanceGrantModel { Id = null, AtherInstanceModelId = dto.TargetId, PrincipalKind = dto.PrincipalKind, PrincipalId = dto.PrincipalId };
            _context.InstanceGrant.Add(grant);
        }
        grant.OverridePermissions = dto.OverridePermissions;
        // Saved first so a new grant's id exists for the permission rows below.
        await _context.SaveChangesAsync(ct);

        // Old permission rows are dropped and, only when overriding, replaced with the valid ones
        // sent.
        _context.InstanceGrantPermission.RemoveRange(_context.InstanceGrantPermission.Where(p => p.InstanceGrantId == grant.Id));
        if (dto.OverridePermissions)
        {
            foreach (var (section, level) in ValidPermissions(dto.Permissions))
            {
                _context.InstanceGrantPermission.Add(new InstanceGrantPermissionModel
                {
                    Id = null,
                    InstanceGrantId = grant.Id!.Value,
                    Section = section,
                    AccessLevel = level
                });
            }
        }
        await _context.SaveChangesAsync(ct);
        AdminPolicyCache.Invalidate();

        // Reply taken from the full list so it carries the resolved names.
        return (await GetInstanceGrants(ct)).Value!.First(g => g.Id == grant.Id);
    }

    /// <summary>
    /// delete a core inheritance record.
    /// </summary>
    [Authorize(Policy = "Administrators")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteInstanceGrant(long id, CancellationToken ct)
    {
        var grant = await _context.InstanceGrant.FirstOrDefaultAsync(g => g.Id == id, ct);
        if (grant is null)
        {
            return NotFound();
        }
        _context.InstanceGrant.Remove(grant);
        await _context.SaveChangesAsync(ct);
        // Invalidated only after the delete has been saved.
        AdminPolicyCache.Invalidate();
        return NoContent();
    }

    #endregion

    /// <summary>
    /// the sections an Administrator can grant access to.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet]
    public ActionResult<List<string>> GetSections() => AuthorizationPolicies.Policies.ToList();

    #region Helpers

    /// <summary>
    /// whether the caller is a local administrator, who also sees security tags.
    /// </summary>
    private bool ShowSecurity() => User.IsInRole("LocalAdministrator");

    /// <summary>
    /// Keeps a requested section only if it matches a policy name ignoring case and its level is
    /// not None, and swaps in the name as spelled in Policies. Example: if Policies held "Reports",
    /// {"reports": Read, "Unknown": Write, "Reports": None} yields only ("Reports", Read). Two keys
    /// differing only by case both pass and give the same section twice.
    /// </summary>
    private static IEnumerable<(string Section, AccessLevels Level)> ValidPermissions(Dictionary<string, AccessLevels> permissions) =>
        permissions.Where(p => AuthorizationPolicies.Policies.Contains(p.Key, StringComparer.OrdinalIgnoreCase) && p.Value != AccessLevels.None)
            .Select(p => (AuthorizationPolicies.Policies.First(s => string.Equals(s, p.Key, StringComparison.OrdinalIgnoreCase)), p.Value));

    /// <summary>
    /// checks a group and writes it back; returns the problem, or null once it's saved.
    /// </summary>
    private async Task<string?> ApplyGroupAsync(AdminGroupModel group, AdminGroupSaveDto dto, CancellationToken ct)
    {
        // A null name fails as empty; names are trimmed and limited to 200 characters.
        var name = dto.Name?.Trim() ?? string.Empty;
        if (name.Length == 0 || name.Length > 200)
        {
            return "Give the group a name of at most 200 characters.";
        }
        // Uniqueness ignores case and skips this group's own row, so renaming "Ops" to "OPS"
        // passes but adding "ops" beside "Ops" does not.
        if (await _context.AdminGroup.AnyAsync(g => g.Id != group.Id && g.Name.ToLower() == name.ToLower(), ct))
        {
            return $"A group named \"{name}\" already exists.";
        }
        // Checked before anything on the group is changed, so a blank mapping leaves the group and
        // its rows untouched.
        if (dto.Mappings.Any(m => string.IsNullOrWhiteSpace(m.ExternalGroup)))
        {
            return "Every directory group mapping needs a group name.";
        }

        group.Name = name;
        group.Description = string.IsNullOrWhiteSpace(dto.Description) ? null : dto.Description.Trim();
        // First save: gives a new group its id and writes name and description before the child
        // rows are replaced.
        await _context.SaveChangesAsync(ct);

        var id = group.Id!.Value;

        // access — rebuilt rather than diffed
        _context.AdminGroupPermission.RemoveRange(_context.AdminGroupPermission.Where(p => p.AdminGroupId == id));
        // The Administrators group keeps no permission rows; GetGroups reports Write on every
        // section for it instead.
        if (!group.IsAdministrators)
        {
            foreach (var (section, level) in ValidPermissions(dto.Permissions))
            {
                _context.AdminGroupPermission.Add(new AdminGroupPermissionModel { Id = null, AdminGroupId = id, Section = section, AccessLevel = level });
            }
        }

        // where people in it come from
        _context.AdminGroupDirectoryMapping.RemoveRange(_context.AdminGroupDirectoryMapping.Where(m => m.AdminGroupId == id));
        // Duplicates collapse on directory plus trimmed, lower-cased name, keeping the first: "Ops
        // " and "ops" on directory 2 become one row stored as "Ops".
        foreach (var mapping in dto.Mappings.DistinctBy(m => (m.DirectoryServerId, m.ExternalGroup.Trim().ToLowerInvariant())))
        {
            _context.AdminGroupDirectoryMapping.Add(new AdminGroupDirectoryMappingModel
            {
                Id = null,
                AdminGroupId = id,
                DirectoryServerId = mapping.DirectoryServerId,
                ExternalGroup = mapping.ExternalGroup.Trim()
            });
        }

        // who's in it — users and API keys
        _context.AdminGroupMember.RemoveRange(_context.AdminGroupMember.Where(m => m.AdminGroupId == id));
        // Only ids that exist are kept, unknown ones are dropped without an error, and repeats in
        // the request collapse because each existing row is returned once.
        var users = await _context.AdminUser.Where(u => dto.MemberUserIds.Contains(u.Id!.Value)).Select(u => u.Id!.Value).ToListAsync(ct);
        var keys = await _context.AdminApiKey.Where(k => dto.MemberApiKeyIds.Contains(k.Id!.Value)).Select(k => k.Id!.Value).ToListAsync(ct);
        foreach (var userId in users)
        {
            _context.AdminGroupMember.Add(new AdminGroupMemberModel { Id = null, AdminGroupId = id, PrincipalKind = PrincipalKind.User, PrincipalId = userId });
        }
        foreach (var keyId in keys)
        {
            _context.AdminGroupMember.Add(new AdminGroupMemberModel { Id = null, AdminGroupId = id, PrincipalKind = PrincipalKind.ApiKey, PrincipalId = keyId });
        }

        // Second save writes the removals and the re-added permissions, mappings and members
        // together.
        await _context.SaveChangesAsync(ct);
        AdminPolicyCache.Invalidate();
        _logger.LogWarning("{Actor} saved BradaVik group {Group}", User.Identity?.Name, name);
        // Null tells CreateGroup and UpdateGroup that the group was saved.
        return null;
    }

    /// <summary>
    /// records which groups a principal is in.
    /// </summary>
    internal async Task SetMembershipAsync(PrincipalKind kind, long principalId, IEnumerable<long> groupIds, CancellationToken ct)
    {
        // Group ids that do not exist are dropped; Distinct below guards against repeats.
        var valid = await _context.AdminGroup.Where(g => groupIds.Contains(g.Id!.Value)).Select(g => g.Id!.Value).ToListAsync(ct);

        // Every membership of this principal is removed and re-added, so groupIds is the full new
        // set, not a change list.
        _context.AdminGroupMember.RemoveRange(_context.AdminGroupMember.Where(m => m.PrincipalKind == kind && m.PrincipalId == principalId));
        foreach (var groupId in valid.Distinct())
        {
            _context.AdminGroupMember.Add(new AdminGroupMemberModel { Id = null, AdminGroupId = groupId, PrincipalKind = kind, PrincipalId = principalId });
        }

        await _context.SaveChangesAsync(ct);
        AdminPolicyCache.Invalidate();
    }

    /// <summary>
    /// drops the group memberships, grants and tag rules held by a user, group or API key.
    /// </summary>
    internal async Task RemovePrincipalAsync(PrincipalKind kind, long id, CancellationToken ct)
    {
        // Rows are matched on kind and id together because users, groups and API keys live in
        // separate tables and can share an id number.
        _context.AdminGroupMember.RemoveRange(_context.AdminGroupMember.Where(m => m.PrincipalKind == kind && m.PrincipalId == id));
        _context.PartitionGrant.RemoveRange(_context.PartitionGrant.Where(g => g.PrincipalKind == kind && g.PrincipalId == id));
        _context.InstanceGrant.RemoveRange(_context.InstanceGrant.Where(g => g.PrincipalKind == kind && g.PrincipalId == id));
        _context.TagRule.RemoveRange(_context.TagRule.Where(r => r.PrincipalKind == kind && r.PrincipalId == id));
        // One save writes these removals and anything else pending on the context.
        await _context.SaveChangesAsync(ct);
    }

    /// <summary>
    /// whether removing this user from these groups would leave no enabled local user in Administrators.
    /// </summary>
    private async Task<bool> WouldLoseLastAdministrator(long userId, IEnumerable<long> groupsAfter, CancellationToken ct)
    {
        // Every group flagged IsAdministrators counts, not just one.
        var adminGroups = await _context.AdminGroup.Where(g => g.IsAdministrators).Select(g => g.Id!.Value).ToListAsync(ct);
        // If the user keeps an Administrators group afterwards, nothing more needs checking.
        if (groupsAfter.Any(adminGroups.Contains))
        {
            return false;
        }

        // Other enabled local users; the user being changed is left out so their current
        // membership is not counted.
        var enabledLocal = await _context.AdminUser
            .Where(u => u.Kind == AdminUserKind.Local && !u.Disabled && u.Id != userId)
            .Select(u => u.Id!.Value).ToListAsync(ct);
        var stillInAdministrators = await _context.AdminGroupMember.AnyAsync(m =>
            m.PrincipalKind == PrincipalKind.User
            && adminGroups.Contains(m.AdminGroupId)
            && enabledLocal.Contains(m.PrincipalId), ct);

        // Example: if user 1 is the only enabled local user in Administrators, enabledLocal omits
        // user 1, no matching membership is found, and this returns true.
        return !stillInAdministrators;
    }

    /// <summary>
    /// whether the called-for principal actually exists.
    /// </summary>
    private async Task<string?> PrincipalProblemAsync(PrincipalKind kind, long id, CancellationToken ct)
    {
        // Any kind other than User or Group is checked against API keys.
        var exists = kind switch
        {
            PrincipalKind.User => await _context.AdminUser.AnyAsync(u => u.Id == id, ct),
            PrincipalKind.Group => await _context.AdminGroup.AnyAsync(g => g.Id == id, ct),
            _ => await _context.AdminApiKey.AnyAsync(k => k.Id == id, ct)
        };
        // A message rather than an exception, so callers can pass it straight to BadRequest.
        return exists ? null : "Choose a user, group or API key that exists.";
    }

    /// <summary>
    /// every user, group and API key's name, keyed by kind and id.
    /// </summary>
    internal static async Task<Dictionary<(PrincipalKind, long), string>> PrincipalNamesAsync(AppDbContext context, CancellationToken ct)
    {
        // Keyed by kind and id because the three tables can reuse the same id number.
        var names = new Dictionary<(PrincipalKind, long), string>();

        var users = await context.AdminUser.AsNoTracking().Select(u => new { u.Id, u.UserName, u.DisplayName }).ToListAsync(ct);
        foreach (var user in users)
        {
            // A user with a display name shows as "Display (login)", otherwise as just the user
            // name.
            names[(PrincipalKind.User, user.Id!.Value)] = string.IsNullOrEmpty(user.DisplayName) ? user.UserName : $"{user.DisplayName} ({user.UserName})";
        }

        var groups = await context.AdminGroup.AsNoTracking().Select(g => new { g.Id, g.Name }).ToListAsync(ct);
        foreach (var group in groups)
        {
            names[(PrincipalKind.Group, group.Id!.Value)] = group.Name;
        }

        var keys = await context.AdminApiKey.AsNoTracking().Select(k => new { k.Id, k.Name }).ToListAsync(ct);
        foreach (var key in keys)
        {
            names[(PrincipalKind.ApiKey, key.Id!.Value)] = key.Name;
        }

        // Principals without a name entry are shown by callers as "#id".
        return names;
    }

    #endregion
}
