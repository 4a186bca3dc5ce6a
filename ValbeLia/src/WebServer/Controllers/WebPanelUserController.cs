/*
 * Manages the panel users of an audio network configuration over HTTP: listing them, creating and
 * editing them, assigning roles, requesting password resets, allowing blank passwords and
 * switching how a user signs in. Handlers that change sign-in or role state save through the
 * shared AppDbContext, then call the GrpcWorker sync and turn its result into a SyncWarning with
 * BuildSyncWarning. Update saves only name and tags and makes no sync call. Responses come from
 * ToDtos, which builds one row per running core from CoresRunning and collapses the rows with
 * Summarize. Create and SetRoles both run ValidateRoles before ReplaceRoles, so invalid role sets
 * leave the stored links untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Seeding;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// The route is built from the controller and action names, so each public handler has its own path
/// segment followed by any template such as {id}.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class WebPanelUserController : ControllerBase
{
    /// <summary>
    /// One context serves the whole request; ToDto clears its change tracker, so entities loaded
    /// before that call are detached afterwards.
    /// </summary>
    private AppDbContext _context;

    /// <summary>
    /// Used after each write to push the current panel user list to the instances and report which
    /// ones it did not reach.
    /// </summary>
    private GrpcWorker _grpcWorker;

    public WebPanelUserController(AppDbContext context, GrpcWorker grpcWorker)
    {
        _context = context;
        _grpcWorker = grpcWorker;
    }

    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<IEnumerable<WebPanelUserListDto>>> GetItems(long configId, [FromQuery] long? junctionId)
    {
        // With no junctionId this returns every user of the configuration; with one, it returns
        // users bound to that junction plus configuration-wide users with no junction, e.g.
        // junctionId 7 includes users on 7 and unbound users but not users on 8.
        List<WebPanelUserModel> users = await _context.WebPanelUser
            .Where(u => u.AudioNetworkConfigurationModelId == configId &&
                        (junctionId == null || u.AtherInstanceAudioNetworkConfigurationModelId == junctionId ||
                         u.AtherInstanceAudioNetworkConfigurationModelId == null))
            .OrderBy(u => u.UserId)
            .ToListAsync();

        List<WebPanelUserListDto> list = await ToDtos(configId, users);
        return list;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<WebPanelUserListDto>> Create([FromBody] WebPanelUserCreateDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        // Trimming first means a name of only spaces becomes empty and is rejected, and the stored
        // name never has surrounding spaces.
        string? displayName = dto.DisplayName?.Trim();
        if (string.IsNullOrEmpty(displayName))
        {
            return BadRequest("A Display Name is required");
        }

        // The username's shape is checked against the chosen sign-in source; a Local user passes
        // any name here.
        string? problem = NameProblem(dto.AuthSource, dto.UserId);
        if (problem != null)
        {
            return BadRequest(problem);
        }

        // Only the intramesh flag is needed, so it is projected without tracking.
        var config = await _context.AudioNetworkConfiguration
            .AsNoTracking()
            .Where(c => c.Id == dto.AudioNetworkConfigurationModelId)
            .Select(c => new { c.IntrameshEnabled })
            .FirstOrDefaultAsync();

        if (config == null)
        {
            return BadRequest("The configuration doesn't exist");
        }

        // Together with the next check, a junction must be given exactly when the configuration
        // has no intramesh.
        if (config.IntrameshEnabled && dto.AtherInstanceAudioNetworkConfigurationModelId != null)
        {
            return BadRequest("This configuration uses an intramesh, so panel users are added for the whole intramesh, not one core");
        }

        if (!config.IntrameshEnabled && dto.AtherInstanceAudioNetworkConfigurationModelId == null)
        {
            return BadRequest("This configuration doesn't use an intramesh, so panel users are added on a core");
        }

        // Usernames are unique per configuration, not per core, so two cores of one configuration
        // cannot each have their own user with the same name.
        bool exists = await _context.WebPanelUser.AnyAsync(u =>
            u.AudioNetworkConfigurationModelId == dto.AudioNetworkConfigurationModelId &&
            u.UserId == dto.UserId);
        if (exists)
        {
            return BadRequest("A panel user already exists with the specified Username in this configuration");
        }

        // A junction from another configuration is refused, so the user and its core always share
        // a configuration.
        if (dto.AtherInstanceAudioNetworkConfigurationModelId is long junctionId)
        {
            bool junctionInConfig = await _context.AtherInstanceAudioNetworkConfiguration.AnyAsync(j =>
                j.Id == junctionId && j.AudioNetworkConfigurationModelId == dto.AudioNetworkConfigurationModelId);
            if (junctionInConfig == false)
            {
                return BadRequest("That core isn't in this configuration");
            }
        }

        // A null tag list is stored as the formatted empty list; CreatedAt is in Unix seconds.
        WebPanelUserModel user = new WebPanelUserModel()
        {
            AudioNetworkConfigurationModelId = dto.AudioNetworkConfigurationModelId,
            AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId,
            UserId = dto.UserId,
            DisplayName = displayName,
            Tags = WebPanelKeyTags.Format(dto.Tags ?? new List<string>()),
            CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            AuthSource = dto.AuthSource
        };

        // Role rules are checked before anything is stored.
        string? roleProblem = await ValidateRoles(user, dto.Roles);
        if (roleProblem != null)
        {
            return BadRequest(roleProblem);
        }

        _context.WebPanelUser.Add(user);
        try
        {
            // Any DbUpdateException on this save is answered as a name conflict, which also covers
            // a same-name insert that happened after the AnyAsync check.
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            return Conflict("A panel user already exists with the specified Username");
        }

        // Runs after the save so the role links point at the stored user's Id.
        await ReplaceRoles(user, dto.Roles);

        // Called only after every database write so the instances receive the committed state.
        WebUserSyncResult syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        // ToDto reloads from the database, so the response shows the saved roles and core rows.
        WebPanelUserListDto result = await ToDto(user);
        result.SyncWarning = BuildSyncWarning(syncResult);
        return result;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPut("{id}")]
    public async Task<ActionResult<WebPanelUserListDto>> SetRoles(long id, [FromBody] WebPanelUserSetRolesDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        // FindAsync looks up by primary key and returns null for an unknown id.
        WebPanelUserModel? user = await _context.WebPanelUser.FindAsync(id);
        if (user == null)
        {
            return NotFound("Panel user not found");
        }

        string? problem = await ValidateRoles(user, dto.Roles);
        if (problem != null)
        {
            return BadRequest(problem);
        }

        // ReplaceRoles makes the stored links match dto.Roles exactly, so an empty list removes
        // every role.
        await ReplaceRoles(user, dto.Roles);

        WebUserSyncResult syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        WebPanelUserListDto result = await ToDto(user);
        result.SyncWarning = BuildSyncWarning(syncResult);
        return result;
    }

    // Every role must exist, belong to the same configuration as the user,
    // and, on an intramesh, be on the same core as the user. A user can also
    // hold at most one forced role and one default role per core, otherwise
    // the core would have to choose between several.
    private async Task<string?> ValidateRoles(WebPanelUserModel user, List<WebPanelUserRoleAssignmentDto> assignments)
    {
        // Duplicates are collapsed before loading, so comparing counts detects unknown ids: ids
        // [3, 3, 5] become [3, 5], and if only role 3 exists the counts 1 and 2 differ.
        List<long> roleIds = assignments.Select(a => a.RoleId).Distinct().ToList();

        List<WebPanelRoleModel> roles = await _context.WebPanelRole
            .Where(r => roleIds.Contains(r.Id))
            .ToListAsync();

        if (roles.Count != roleIds.Count)
        {
            return "One of the roles doesn't exist";
        }

        foreach (var role in roles)
        {
            // The core check only fires when both user and role are bound; a configuration-wide
            // role fits any user, and an unbound user accepts a role on any core.
            if (role.AudioNetworkConfigurationModelId != user.AudioNetworkConfigurationModelId)
            {
                return $"Role {role.Name} belongs to another configuration";
            }

            if (user.AtherInstanceAudioNetworkConfigurationModelId is long coreId &&
                role.AtherInstanceAudioNetworkConfigurationModelId is long roleCoreId &&
                roleCoreId != coreId)
            {
                return $"Role {role.Name} is on another core than this user";
            }
        }

        // Groups by the role's junction, with configuration-wide roles forming the null group;
        // First cannot fail because every id was found above. Duplicate assignments of one role
        // each count here.
        foreach (var group in assignments.GroupBy(a => roles.First(r => r.Id == a.RoleId).AtherInstanceAudioNetworkConfigurationModelId))
        {
            if (group.Count(a => a.IsForced) > 1)
            {
                return "A user can be pinned to only one role per core";
            }

            // A forced assignment is not counted as a default, matching ReplaceRoles, which clears
            // IsDefault on forced links.
            if (group.Count(a => a.IsDefault && !a.IsForced) > 1)
            {
                return "A user can have only one default role per core";
            }
        }

        return null;
    }

    private async Task ReplaceRoles(WebPanelUserModel user, List<WebPanelUserRoleAssignmentDto> assignments)
    {
        // Loaded with tracking so the flag changes below are saved as updates.
        List<WebPanelUserRoleModel> existing = await _context.WebPanelUserRole
            .Where(ur => ur.WebPanelUserId == user.Id)
            .ToListAsync();

        // When a role appears more than once, only its first assignment is kept.
        Dictionary<long, WebPanelUserRoleAssignmentDto> desired = assignments.DistinctBy(a => a.RoleId).ToDictionary(a => a.RoleId);

        // Links to roles no longer requested are deleted; the rest are reused so their rows keep
        // their identity.
        _context.WebPanelUserRole.RemoveRange(existing.Where(ur => !desired.ContainsKey(ur.WebPanelRoleId)));

        foreach (WebPanelUserRoleAssignmentDto assignment in desired.Values)
        {
            WebPanelUserRoleModel? link = existing.FirstOrDefault(ur => ur.WebPanelRoleId == assignment.RoleId);
            if (link == null)
            {
                link = new WebPanelUserRoleModel()
                {
                    WebPanelUserId = user.Id,
                    WebPanelRoleId = assignment.RoleId
                };
                _context.WebPanelUserRole.Add(link);
            }

            link.IsForced = assignment.IsForced;
            // Forced wins over default: an assignment with both flags set is stored as forced
            // only.
            link.IsDefault = assignment.IsDefault && !assignment.IsForced;
        }

        // One save commits removals, new links and flag changes together.
        await _context.SaveChangesAsync();
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPut("{id}")]
    public async Task<ActionResult<WebPanelUserListDto>> Update(long id, [FromBody] WebPanelUserUpdateDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        WebPanelUserModel? user = await _context.WebPanelUser.FindAsync(id);
        if (user == null)
        {
            return NotFound("Panel user not found");
        }

        // Same trimming rule as Create.
        string? displayName = dto.DisplayName?.Trim();
        if (string.IsNullOrEmpty(displayName))
        {
            return BadRequest("A Display Name is required");
        }

        user.DisplayName = displayName;
        // A null tag list leaves the stored tags unchanged; an empty list clears them.
        if (dto.Tags != null)
        {
            user.Tags = WebPanelKeyTags.Format(dto.Tags);
        }

        await _context.SaveChangesAsync();

        // No sync call is made, so the response carries no SyncWarning.
        WebPanelUserListDto result = await ToDto(user);
        return result;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpDelete("{id}")]
    public async Task<ActionResult<WebPanelUserWriteResultDto>> Delete(long id)
    {
        WebPanelUserModel? user = await _context.WebPanelUser.FindAsync(id);
        if (user == null)
        {
            return NotFound("Panel user not found");
        }

        // Only the user row is removed here; the sync afterwards tells the instances it is gone.
        _context.WebPanelUser.Remove(user);
        await _context.SaveChangesAsync();

        WebUserSyncResult syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        // The user no longer exists, so only the sync warning is returned.
        return Ok(new WebPanelUserWriteResultDto
        {
            SyncWarning = BuildSyncWarning(syncResult)
        });
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost("{id}")]
    public async Task<ActionResult<WebPanelUserListDto>> ResetUser(long id)
    {
        WebPanelUserModel? user = await _context.WebPanelUser.FindAsync(id);
        if (user == null)
        {
            return NotFound("Panel user not found");
        }

        // Only Local users have a password kept with the instances; other sources reset it at
        // their own provider.
        if (user.AuthSource != WebPanelUserAuthSource.Local)
        {
            return BadRequest("This user signs in with their directory or Microsoft account. Reset the password there.");
        }

        // Asks every core that runs the configuration, not only ones that
        // have reported before.
        List<long> cores = await CoresOf(user);
        // An empty list also occurs for a bound user whose junction no longer resolves to an
        // instance, since no core then matches.
        if (cores.Count == 0)
        {
            return Conflict("No core runs this configuration yet, so there is no password to reset. Apply the configuration to a core first.");
        }

        List<WebPanelUserCoreStateModel> states = await _context.WebPanelUserCoreState
            .Where(s => s.WebPanelUserId == id).ToListAsync();

        foreach (long core in cores)
        {
            // Cores without a state row get a new one so the reset is recorded even before that
            // core has reported.
            WebPanelUserCoreStateModel? state = states.FirstOrDefault(s => s.AtherInstanceModelId == core);
            if (state == null)
            {
                // A core that has not connected since this user was added
                // shows no banner yet, so show the banner already pending.
                state = new WebPanelUserCoreStateModel { WebPanelUserId = id, AtherInstanceModelId = core };
                _context.WebPanelUserCoreState.Add(state);
            }

            state.ResetRequested = true;
        }

        // Saved before syncing so the pushed state includes the reset flags.
        await _context.SaveChangesAsync();

        WebUserSyncResult syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        WebPanelUserListDto result = await ToDto(user);
        // Read from the reloaded rows, so only cores still flagged after the sync are listed.
        List<string> pendingOn = result.Cores.Where(c => c.ResetRequested).Select(c => c.CoreName).ToList();
        // A sync warning takes precedence; otherwise, e.g. pendingOn ["Core A"] gives "The
        // password is reset on Core A when it connects.", and no pending cores gives null.
        result.SyncWarning = BuildSyncWarning(syncResult)
            ?? (pendingOn.Count > 0 ? $"The password is reset on {string.Join(", ", pendingOn)} when it connects." : null);
        return result;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost("{id}")]
    public async Task<ActionResult<WebPanelUserWriteResultDto>> SetAllowEmptyPassword(long id, [FromBody] WebPanelUserAllowEmptyPasswordDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        WebPanelUserModel? user = await _context.WebPanelUser.FindAsync(id);
        if (user == null)
        {
            return NotFound("Panel user not found");
        }

        // A blank password would go straight to the directory's own
        // server, so it is never accepted for a directory or Entra user.
        if (user.AuthSource != WebPanelUserAuthSource.Local)
        {
            return BadRequest("This user signs in with their directory or Microsoft account, so a blank password doesn't apply.");
        }

        // Only Local users reach this point, so the flag is never set for directory or Entra users
        // here.
        user.AllowEmptyPassword = dto.AllowEmptyPassword;
        await _context.SaveChangesAsync();

        WebUserSyncResult syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
        return Ok(new WebPanelUserWriteResultDto
        {
            SyncWarning = BuildSyncWarning(syncResult)
        });
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost("{id}")]
    public async Task<ActionResult<WebPanelUserListDto>> SetAuthSource(long id, [FromBody] WebPanelUserAuthSourceDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        WebPanelUserModel? user = await _context.WebPanelUser.FindAsync(id);
        if (user == null)
        {
            return NotFound("Panel user not found");
        }

        string? problem = NameProblem(dto.AuthSource, user.UserId);
        if (problem != null)
        {
            return BadRequest(problem);
        }

        user.AuthSource = dto.AuthSource;

        // A user signing in another way sets no password with candlelight
        // and has nothing to reset, so a banner left behind would never go away.
        if (dto.AuthSource != WebPanelUserAuthSource.Local)
        {
            user.AllowEmptyPassword = false;

            // Reset flags are cleared on every core row of the user, not only on cores now running
            // the configuration.
            List<WebPanelUserCoreStateModel> states = await _context.WebPanelUserCoreState
                .Where(s => s.WebPanelUserId == id).ToListAsync();

            foreach (WebPanelUserCoreStateModel state in states)
            {
                state.ResetRequested = false;
            }
        }

        // The source change, the blank-password flag and the cleared flags are saved together
        // before syncing.
        await _context.SaveChangesAsync();

        WebUserSyncResult syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        WebPanelUserListDto result = await ToDto(user);
        result.SyncWarning = BuildSyncWarning(syncResult);
        return result;
    }

    // What is wrong with a user's name for the way it signs in, or null when
    // it is fine. A blank name is left to the caller and the server.
    public static string? NameProblem(WebPanelUserAuthSource source, string userId)
    {
        // Local, and any source whose name already fits, falls to the default and yields null;
        // e.g. DirectoryAccount with "CORP\jsmith" returns DirectoryNameError.
        switch (source)
        {
            case WebPanelUserAuthSource.DirectoryAccount when IsPlainDirectoryName(userId) == false:
                return DirectoryNameError;
            case WebPanelUserAuthSource.EntraAccount when IsEntraName(userId) == false:
                return EntraNameError;
            default:
                return null;
        }
    }

    // The same rule Candlelight itself applies, and the same words it shows,
    // so a name accepted here is accepted there too.

    public static bool IsEntraName(string userId)
    {
        // Blank names, names with leading or trailing spaces, and names containing a backslash,
        // slash or any space are refused first.
        if (string.IsNullOrWhiteSpace(userId) || userId.Trim() != userId || userId.IndexOfAny(new[] { '\\', '/', ' ' }) >= 0)
        {
            return false;
        }

        // Requires exactly one '@' with text on both sides: "a@b" passes, "@b" fails with at 0,
        // "a@" fails with at at the last index, and "a@b@c" fails because the last '@' differs.
        int at = userId.IndexOf('@');
        return at > 0 && at == userId.LastIndexOf('@') && at < userId.Length - 1;
    }

    // Only a directory name is kept as typed. A plain password login
    // compares exactly, so anything but the name as typed never matches.
    // Kerberos accepts a name with a domain on it, so that form stays possible.
    public static bool IsPlainDirectoryName(string userId)
    {
        // Refuses blank or padded names and any backslash, '@' or slash, so "jsmith" passes and
        // "jsmith@corp" fails; a space inside the name, as in "j smith", still passes.
        return string.IsNullOrWhiteSpace(userId) == false && userId.IndexOfAny(new[] { '\\', '@', '/' }) < 0 && userId.Trim() == userId;
    }

    /// <summary>
    /// Returned by NameProblem for a directory name that fails IsPlainDirectoryName.
    /// </summary>
    private const string DirectoryNameError = "Enter the directory user name on its own (for example jsmith), without a domain or @ suffix.";

    /// <summary>
    /// Returned by NameProblem for a name that fails IsEntraName.
    /// </summary>
    private const string EntraNameError = "Enter the user's Microsoft Entra sign-in name, for example jsmith@contoso.com.";

    // The instances running this configuration: an intramesh names the
    // config on every core, a single instance names one junction.
    private async Task<List<long>> CoresRunning(long configId)
    {
        // First finds every instance with a junction to this configuration.
        List<long> instanceIds = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configId)
            .Select(j => j.AtherInstanceModelId)
            .ToListAsync();

        // Then loads all junctions of those instances, including ones to other configurations, and
        // lets WebPanelSyncScope.CoresRunning pick the cores from them.
        List<AtherInstanceAudioNetworkConfigurationModel> junctions = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => instanceIds.Contains(j.AtherInstanceModelId))
            .ToListAsync();

        return WebPanelSyncScope.CoresRunning(junctions, configId);
    }

    private async Task<List<long>> CoresOf(WebPanelUserModel user)
    {
        List<long> cores = await CoresRunning(user.AudioNetworkConfigurationModelId);

        // An unbound user belongs to every core running the configuration.
        if (user.AtherInstanceAudioNetworkConfigurationModelId is not long junction)
        {
            return cores;
        }

        // Resolves the bound junction to its instance; a missing junction gives null, which
        // matches no core and leaves an empty list.
        long? instance = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.Id == junction)
            .Select(j => (long?)j.AtherInstanceModelId)
            .FirstOrDefaultAsync();

        return cores.Where(c => c == instance).ToList();
    }

    private async Task<WebPanelUserListDto> ToDto(WebPanelUserModel user)
    {
        // Detaches every tracked entity so the queries in ToDtos read stored rows rather than
        // instances already tracked in this request.
        _context.ChangeTracker.Clear();

        var dtos = await ToDtos(user.AudioNetworkConfigurationModelId, new List<WebPanelUserModel> { user });
        // Exactly one user goes in, so exactly one row comes out.
        return dtos.Single();
    }

    // Builds each user's per-core rows and pulls their roles in; a user
    // bound to one core sees only that core.
    private async Task<List<WebPanelUserListDto>> ToDtos(long configId, List<WebPanelUserModel> users)
    {
        var cores = await CoresRunning(configId);

        // Maps instance id to name for labelling rows; cores without a name entry fall back below.
        var names = await _context.AtherInstance.Where(i => cores.Contains(i.Id!.Value))
            .ToDictionaryAsync(i => i.Id!.Value, i => i.Name);

        var userIds = users.Select(u => u.Id).ToList();

        // Only state rows for these users on currently running cores are loaded, so rows left for
        // cores that stopped running are ignored.
        var states = await _context.WebPanelUserCoreState.AsNoTracking()
            .Where(s => userIds.Contains(s.WebPanelUserId) && cores.Contains(s.AtherInstanceModelId))
            .ToListAsync();

        // Junctions of this configuration, used to label a user's bound core and each role's core.
        var junctions = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configId && j.Id != null)
            .Select(j => new { Id = j.Id!.Value, j.AtherInstanceModelId, Name = j.AtherInstance.Name })
            .ToListAsync();

        // Joins links to roles so each assignment comes back with its role name and core in one
        // query.
        var memberships = await _context.WebPanelUserRole
            .Join(_context.WebPanelRole, ur => ur.WebPanelRoleId, r => r.Id, (ur, r) => new { ur, r })
            .Where(x => userIds.Contains(x.ur.WebPanelUserId))
            .Select(x => new
            {
                x.ur.WebPanelUserId,
                x.ur.WebPanelRoleId,
                x.ur.IsForced,
                x.ur.IsDefault,
                x.r.Name,
                x.r.AtherInstanceAudioNetworkConfigurationModelId
            })
            .ToListAsync();

        return users.Select(u =>
        {
            long? bj = u.AtherInstanceAudioNetworkConfigurationModelId;
            // A bound user is matched to its junction so only that instance's row is shown.
            var bound = bj == null
                ? null
                : junctions.FirstOrDefault(j => j.Id == bj.Value);

            IEnumerable<long> viewCores = bound == null
                ? cores
                : cores.Where(c => c == bound.AtherInstanceModelId);

            List<WebPanelUserCoreDto> coreDtos = viewCores.Select(core =>
            {
                // A core with no state row yet is shown as not reported, with no reset and no
                // token.
                var state = states.FirstOrDefault(s => s.WebPanelUserId == u.Id && s.AtherInstanceModelId == core);

                return new WebPanelUserCoreDto
                {
                    InstanceId = core,
                    CoreName = names.GetValueOrDefault(core) ?? $"Instance {core}",
                    Reported = state?.Reported ?? false,
                    PasswordIsReset = state?.PasswordIsReset ?? false,
                    ResetToken = state?.ResetToken,
                    LastLoginAt = state?.LastLoginAt,
                    ResetRequested = state?.ResetRequested ?? false
                };
            }).ToList();

            WebPanelUserListDto dto = Summarize(u, coreDtos);
            dto.AtherInstanceAudioNetworkConfigurationModelId = u.AtherInstanceAudioNetworkConfigurationModelId;
            dto.BoundCoreName = bound?.Name;

            // Configuration-wide roles sort first because false orders before true, then roles are
            // ordered by name.
            dto.Roles = memberships
                .Where(m => m.WebPanelUserId == u.Id)
                .Select(m => new WebPanelUserRoleAssignmentDto
                {
                    RoleId = m.WebPanelRoleId,
                    IsForced = m.IsForced,
                    IsDefault = m.IsDefault,
                    RoleName = m.Name,
                    CoreName = m.AtherInstanceAudioNetworkConfigurationModelId is long rj
                        ? junctions.FirstOrDefault(j => j.Id == rj)?.Name : null
                })
                .OrderBy(a => a.CoreName != null)
                .ThenBy(a => a.RoleName)
                .ToList();

            return dto;
        }).ToList();
    }

    // Collapses the per-core rows down to one row per user for the summary
    // view. Reset picks up a core that still shows candlelight, or none that
    // have reported since the user was added.
    public static WebPanelUserListDto Summarize(WebPanelUserModel user, List<WebPanelUserCoreDto> cores)
    {
        // The core rows passed in are changed in place and become the DTO's Cores, so a non-Local
        // user never shows reset state on any core.
        if (user.AuthSource != WebPanelUserAuthSource.Local)
        {
            foreach (WebPanelUserCoreDto core in cores)
            {
                core.PasswordIsReset = false;
                core.ResetToken = null;
                core.ResetRequested = false;
            }
        }

        // Only cores that have reported count towards the summary.
        var reported = cores.Where(c => c.Reported).ToList();
        // A token is shown only when all reported, reset cores agree on one, e.g. two cores with
        // tokens A and B give no token.
        var tokens = reported.Where(c => c.PasswordIsReset && c.ResetToken != null).Select(c => c.ResetToken).Distinct().ToList();

        return new WebPanelUserListDto
        {
            Id = user.Id,
            AudioNetworkConfigurationModelId = user.AudioNetworkConfigurationModelId,
            UserId = user.UserId,
            DisplayName = user.DisplayName,
            Tags = WebPanelKeyTags.Parse(user.Tags),
            AllowEmptyPassword = user.AllowEmptyPassword,
            AuthSource = user.AuthSource,
            CreatedAt = user.CreatedAt,
            PasswordIsReset = user.AuthSource == WebPanelUserAuthSource.Local && (reported.Count == 0 || reported.Any(c => c.PasswordIsReset)),
            ResetToken = tokens.Count == 1 ? tokens[0] : null,
            LastLoginAt = reported.Max(c => c.LastLoginAt),
            Cores = cores
        };
    }

    internal static string? BuildSyncWarning(WebUserSyncResult syncResult)
    {
        // A fully synced change needs no warning, so callers can assign the result directly.
        if (syncResult.FullySynced)
        {
            return null;
        }

        // With Attempted 3 and failed ids [7], reached is 2 and the message reads "reached only 2
        // of 3 connected Core instance(s)" and lists 7.
        int reached = syncResult.Attempted - syncResult.FailedInstanceIds.Count;
        return $"Saved, but the change reached only {reached} of {syncResult.Attempted} connected " +
               $"Core instance(s). Instance id(s) not yet updated: {string.Join(", ", syncResult.FailedInstanceIds)}. " +
               "They will catch up automatically on the next sync.";
    }

}
