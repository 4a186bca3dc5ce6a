/*
 * Serves HTTP endpoints that list, add, remove and edit the links between panel users and one
 * audio-network configuration, where each link points at a core junction or at an Intramesh
 * cluster. Every endpoint works through the injected AppDbContext. Writes save their changes,
 * clear the change tracker and then read the affected links back through ToDtos, so responses show
 * what was stored. Add and SetScope share MakeGlobalAsync, which rewrites or creates a cluster
 * link and folds the user's links on that cluster's cores into it, carrying their roles across.
 * SetRoles checks assignments with ValidateRoles before replacing memberships, and SetScope prunes
 * roles that are no longer visible with DropInvisibleRolesAsync.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Seeding;
using ValbeLia.Services;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// 遠隔操作パネル利用者を設定に所属させる。名簿(<see cref="PanelUserModel"/>)は設定横断、
/// 所属(<see cref="ConfigurationPanelUserModel"/>)は設定単位。
///
/// 所属は「どのコア」か、「どのINTRAMESHクラスターか」のどちらかひとつで決まる。
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class ConfigurationPanelUserController : ControllerBase
{
    /// <summary>
    /// Database context set by the constructor. Every query and save in an action goes through this
    /// one instance, so entities stay tracked across the steps of an action until
    /// ChangeTracker.Clear is called.
    /// </summary>
    private AppDbContext _context;

    public ConfigurationPanelUserController(AppDbContext context) { _context = context; }

    /// <summary>
    /// <paramref name="junctionId"/>を指定するとそのコアから見える所属を、<paramref name="clusterId"/>を
    /// 指定するとそのINTRAMESHクラスターに属する所属を返す。どちらも無ければ設定の全所属を返す。
    /// </summary>
    [HttpGet("{configId:long}")]
    [Authorize(Policy = "UserSettings_Read")]
    public async Task<ActionResult<IEnumerable<ConfigurationPanelUserDto>>> GetItems(long configId,
                                                                                      [FromQuery] long? junctionId,
                                                                                      [FromQuery] long? clusterId)
    {
        // Stays null unless a junction filter is given. ToDtos then uses it to limit each link's
        // roles to those visible from that core.
        long? junction = null;
        List<long> linkIds;
        // junctionId is checked first, so when both junctionId and clusterId are supplied,
        // clusterId is ignored.
        if (junctionId is { } requested)
        {
            // 届いた印を台帳の識別子へ読み替える。
            var logical = await LogicalCore.JunctionAsync(_context, requested) ?? requested;
            junction = logical;
            // PanelUserScope.ForJunction decides which links count for the core. This query only
            // narrows them to this configuration and keeps their ids.
            linkIds = await PanelUserScope.ForJunction(_context, logical).AsNoTracking()
                                          .Where(l => l.AudioNetworkConfigurationModelId == configId)
                                          .Select(l => l.Id)
                                          .ToListAsync();
        }
        else if (clusterId is { } cluster)
        {
            // Matches only links attached directly to the cluster. Links on cores inside that
            // cluster are not included.
            linkIds = await _context.ConfigurationPanelUser.AsNoTracking()
                                    .Where(l => l.AudioNetworkConfigurationModelId == configId
                                                && l.IntrameshClusterModelId == cluster)
                                    .Select(l => l.Id)
                                    .ToListAsync();
        }
        else
        {
            // With neither filter, every link of the configuration is returned, both core and
            // cluster links. An unknown configId gives an empty list rather than an error.
            linkIds = await _context.ConfigurationPanelUser.AsNoTracking()
                                    .Where(l => l.AudioNetworkConfigurationModelId == configId)
                                    .Select(l => l.Id)
                                    .ToListAsync();
        }
        // Only the junction branch passes a non-null junction, so role lists are filtered only
        // when reading from a core.
        return Ok(await ToDtos(configId, linkIds, junction));
    }

    /// <summary>
    /// <paramref name="dto"/>に<see cref="ConfigurationPanelUserAddDto.JunctionId"/>を入れると
    /// そのコアに属する所属を作り、<see cref="ConfigurationPanelUserAddDto.ClusterId"/>を
    /// 入れるとINTRAMESHクラスターに属する所属を作る。どちらかだけが入っていなければならない。
    /// </summary>
    [HttpPost("{configId:long}")]
    [Authorize(Policy = "UserSettings_Write")]
    public async Task<ActionResult<IEnumerable<ConfigurationPanelUserDto>>> Add(long configId,
                                                                                 [FromBody] ConfigurationPanelUserAddDto dto)
    {
        if (dto == null) { return BadRequest("Invalid request"); }
        if (!await _context.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId))
        {
            return BadRequest("The configuration doesn't exist");
        }
        // Exactly one target must be set. The comparison is true when both are null or both are
        // set. For example, JunctionId=5 and ClusterId=null gives false == true, which is false,
        // so the request passes.
        if ((dto.JunctionId == null) == (dto.ClusterId == null))
        {
            return BadRequest("Add the users to one core, or globally to one Intramesh cluster");
        }
        // Repeated user ids are dropped here, so a duplicate neither fails the count check below
        // nor produces two links.
        var wanted = dto.PanelUserIds.Distinct().ToList();
        var existing = await _context.PanelUser.Where(u => wanted.Contains(u.Id)).Select(u => u.Id).ToListAsync();
        // Comparing counts catches any unknown id. For a request of [a, b, b], wanted is [a, b];
        // if only a exists, the counts 1 and 2 differ.
        if (existing.Count != wanted.Count) { return BadRequest("One of the panel users doesn't exist"); }
        var ids = new List<long>();
        if (dto.ClusterId != null)
        {
            // The cluster must belong to the same configuration as the route's configId.
            if (!await _context.IntrameshCluster.AnyAsync(c => c.Id == dto.ClusterId && c.AudioNetworkConfigurationModelId == configId))
            {
                return BadRequest("The Intramesh cluster isn't in this configuration");
            }
            foreach (var userId in wanted)
            {
                // With no link to convert, MakeGlobalAsync reuses the user's existing link to this
                // cluster or creates one, so repeating the request adds nothing. Every path
                // through it returns a link, which the null-forgiving operator relies on.
                ids.Add((await MakeGlobalAsync(configId, userId, dto.ClusterId.Value, null))!.Id);
            }
        }
        else
        {
            // A junction from another configuration is treated as missing, not as a conflict.
            var junction = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
                                    .FirstOrDefaultAsync(j => j.Id == dto.JunctionId && j.AudioNetworkConfigurationModelId == configId);
            if (junction == null) { return BadRequest("This core isn't in the configuration"); }
            // 台帳の識別子へ折り畳んでから作る。
            var logical = await LogicalCore.JunctionAsync(_context, junction.Id!.Value);
            // Falls back to the junction's own id when LogicalCore.JunctionAsync returns null.
            var target = logical ?? junction.Id!.Value;
            foreach (var userId in wanted)
            {
                // If the ForJunction query already yields a link for this user, its id is reused
                // and nothing is created. When several match, the lowest id is chosen.
                var local = await PanelUserScope.ForJunction(_context, target)
                                                .Where(l => l.AudioNetworkConfigurationModelId == configId && l.PanelUserId == userId)
                                                .OrderBy(l => l.Id).FirstOrDefaultAsync();
                if (local != null) { ids.Add(local.Id); continue; }
                var link = new ConfigurationPanelUserModel
                {
                    AudioNetworkConfigurationModelId = configId, PanelUserId = userId, AtherInstanceAudioNetworkConfigurationModelId = target,
                };
                _context.ConfigurationPanelUser.Add(link);
                // Each new link is saved on its own so its generated Id is available for the
                // response. Links saved for earlier users in the loop stay stored even when a
                // later save fails.
                try
                {
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateException)
                {
                    // Any DbUpdateException on this save is reported as the user already being on
                    // the core.
                    return Conflict("One of the panel users is already on this core");
                }
                ids.Add(link.Id);
            }
        }

        _context.ChangeTracker.Clear();
        // No junction is passed, so each returned link carries all of its roles.
        return Ok(await ToDtos(configId, ids.Distinct().ToList(), null));
    }

    /// <summary>
    /// 設定から所属を外す。それが設定の中で利用者の最後の所属なら、その設定の役割キーに
    /// 割り当てた利用者の行も消す。
    /// </summary>
    [HttpDelete("{id:long}")]
    [Authorize(Policy = "UserSettings_Write")]
    public async Task<IActionResult> Remove(long id)
    {
        var link = await _context.ConfigurationPanelUser.FindAsync(id);
        if (link == null) { return NotFound("This panel user isn't in the configuration"); }

        // True when the user has no other link in this configuration. A user with both a core link
        // and a cluster link keeps their key targets when only one of the two is removed.
        var lastHere = !await _context.ConfigurationPanelUser.AnyAsync(l => l.Id != id
                                                                       && l.PanelUserId == link.PanelUserId
                                                                       && l.AudioNetworkConfigurationModelId == link.AudioNetworkConfigurationModelId);
        if (lastHere)
        {
            // The role ids of the configuration are collected first so the next query can match
            // key targets through their key's role.
            var roleIds = await _context.WebPanelRole.Where(r => r.AudioNetworkConfigurationModelId == link.AudioNetworkConfigurationModelId).Select(r => r.Id).ToListAsync();
            // Only this user's targets whose key belongs to a role of this configuration are
            // loaded, so targets in other configurations are untouched.
            var sessions = await _context.WebPanelRoleKeyTarget.Where(t => t.PanelUserId == link.PanelUserId && roleIds.Contains(t.Key.WebPanelRoleId)).ToListAsync();
            _context.WebPanelRoleKeyTarget.RemoveRange(sessions);
        }
        // The link removal and any target removals are written together by the single save that
        // follows.
        _context.ConfigurationPanelUser.Remove(link);
        await _context.SaveChangesAsync();
        return NoContent();
    }

    /// <summary>
    /// 利用者が持つ役割の一式を置き換える。
    /// </summary>
    [HttpPut("{id:long}")]
    [Authorize(Policy = "UserSettings_Write")]
    public async Task<ActionResult<ConfigurationPanelUserDto>> SetRoles(long id, [FromBody] ConfigurationPanelUserSetRolesDto dto)
    {
        if (dto == null) { return BadRequest("Invalid request"); }
        var link = await _context.ConfigurationPanelUser.FindAsync(id);
        if (link == null) { return NotFound("This panel user isn't in the configuration"); }
        // Validation runs before anything is changed, so a rejected request leaves memberships as
        // they were.
        var error = await ValidateRoles(link, dto.Roles);
        if (error != null) { return BadRequest(error); }

        // When a role id appears twice, DistinctBy keeps the first assignment. ValidateRoles
        // counted every entry, so two forced entries for one role were already rejected.
        var desired = dto.Roles.DistinctBy(a => a.RoleId).ToDictionary(a => a.RoleId, a => a);
        // Loaded once and reused below. Rows whose role is still wanted are updated in place, and
        // the rest are deleted.
        var memberships = await _context.WebPanelUserRole.Where(ur => ur.ConfigurationPanelUserId == id).ToListAsync();
        _context.WebPanelUserRole.RemoveRange(memberships.Where(ur => !desired.ContainsKey(ur.WebPanelRoleId)));
        foreach (var a in desired.Values)
        {
            var ur = memberships.FirstOrDefault(ur => ur.WebPanelRoleId == a.RoleId);
            if (ur == null)
            {
                ur = new WebPanelUserRoleModel { ConfigurationPanelUserId = id, WebPanelRoleId = a.RoleId };
                _context.WebPanelUserRole.Add(ur);
            }
            // Flags are set on both new and existing rows, so an existing membership takes the
            // request's values.
            ur.IsForced = a.IsForced;
            // 固定と既定は同時に立たない。受けた値が無効なのも弾かず寄せる
            ur.IsDefault = a.IsDefault && !a.IsForced;
        }
        // Deletions, additions and flag updates are committed in one save.
        await _context.SaveChangesAsync();
        _context.ChangeTracker.Clear();
        // Reads back only this link with no junction filter, so all of its roles are returned.
        return (await ToDtos(link.AudioNetworkConfigurationModelId, new List<long> { id }, null)).Single();
    }

    /// <summary>
    /// 利用者の再生プロフィールを置き換える。
    ///
    /// プロフィールは利用者が持つ(<see cref="PanelUserModel"/>)ので、その利用者のどの所属にも効く。
    /// </summary>
    [HttpPut("{id:long}")]
    [Authorize(Policy = "UserSettings_Write")]
    public async Task<ActionResult<ConfigurationPanelUserDto>> SetMedia(long id, [FromBody] PanelMediaProfileDto dto)
    {
        if (dto == null) { return BadRequest("Invalid request"); }
        // PanelMediaProfiles.Problem yields a message that is returned as a 400. Nothing is loaded
        // until the profile passes.
        var problem = PanelMediaProfiles.Problem(dto);
        if (problem != null) { return BadRequest(problem); }

        // The panel user is loaded with the link because the profile fields live on the user, not
        // on the link.
        var link = await _context.ConfigurationPanelUser.Include(l => l.PanelUser).FirstOrDefaultAsync(l => l.Id == id);
        // Covers both a missing link and a link whose panel user did not load.
        if (link?.PanelUser == null) { return NotFound("This panel user isn't in the configuration"); }
        // Both profiles are overwritten together. ToDtos later parses this stored JSON back with
        // PanelMediaProfiles.Read.
        link.PanelUser.AudioProfileJson = PanelMediaProfiles.Write(dto.Audio);
        link.PanelUser.VideoProfileJson = PanelMediaProfiles.Write(dto.Video);
        await _context.SaveChangesAsync();
        _context.ChangeTracker.Clear();
        // The change applies to every link of this user, but only this link is returned.
        return (await ToDtos(link.AudioNetworkConfigurationModelId, new List<long> { id }, null)).Single();
    }

    /// <summary>
    /// 所属の対象をコアとINTRAMESHクラスターの間で付け替える。<br/>
    /// クラスターへ移すときはコアが属するクラスターへ、コアへ移すときはクラスターの中のコアへ移し、
    /// 見えなくなった役割は外す。
    /// </summary>
    [HttpPut("{id:long}")]
    [Authorize(Policy = "UserSettings_Write")]
    public async Task<ActionResult<ConfigurationPanelUserDto>> SetScope(long id, [FromBody] ConfigurationPanelUserScopeDto dto)
    {
        if (dto == null) { return BadRequest("Invalid request"); }
        var link = await _context.ConfigurationPanelUser.FindAsync(id);
        if (link == null) { return NotFound("This panel user isn't in the configuration"); }

        var configId = link.AudioNetworkConfigurationModelId;
        // Global moves the link to a cluster. Otherwise the link is moved, or kept, on a single
        // core.
        if (dto.Global)
        {
            // A link that is already on a cluster is returned unchanged with 200.
            if (link.IntrameshClusterModelId != null)
            {
                return Ok((await ToDtos(configId, new List<long> { link.Id }, null)).Single());
            }
            // The cluster is looked up from the link's core. A link with no core, or a core that
            // is in no cluster, leaves core null.
            var core = link.AtherInstanceAudioNetworkConfigurationModelId != null
                ? await PartyLineScope.ClusterOfJunctionAsync(_context, link.AtherInstanceAudioNetworkConfigurationModelId.Value)
                : null;
            if (core == null)
            {
                return Conflict("This user's core isn't in an Intramesh cluster, so the user can only be local to it");
            }
            // Passing the link as converting lets MakeGlobalAsync rewrite it into the cluster
            // link. If the user already has a link to that cluster, that link is returned instead,
            // and this one is folded into it when its core is among the cluster's cores.
            link = (await MakeGlobalAsync(configId, link.PanelUserId, core.Value, converting: link))!;
            _context.ChangeTracker.Clear();
            return (await ToDtos(configId, new List<long> { link.Id }, null)).Single();
        }

        var fromCluster = link.IntrameshClusterModelId;
        // A core link stays where it is. Naming a different core is refused, while naming the same
        // core or none returns the link unchanged.
        if (fromCluster == null)
        {
            if (dto.JunctionId is { } hint && hint != link.AtherInstanceAudioNetworkConfigurationModelId)
            {
                return BadRequest("Add the user to the other core instead");
            }
            return Ok((await ToDtos(configId, new List<long> { link.Id }, null)).Single());
        }
        // Leaving a cluster requires a core to stay on.
        if (dto.JunctionId == null) { return BadRequest("Choose the core the user stays on"); }
        // 台帳の識別子へ折り畳んで置く。
        var target = await LogicalCore.JunctionAsync(_context, dto.JunctionId.Value) ?? dto.JunctionId.Value;
        // The folded target must be one of the cluster's own cores, so a cluster link can only
        // narrow to a core inside it.
        if (!await PartyLineScope.JunctionsOfCluster(_context, fromCluster.Value).AnyAsync(j => j == target))
        {
            return BadRequest("That core isn't in the user's Intramesh cluster");
        }
        // Refused when the user already has another link on that core in this configuration, which
        // would otherwise leave two links to one core.
        if (await _context.ConfigurationPanelUser.AnyAsync(l => l.Id != link.Id && l.PanelUserId == link.PanelUserId
                                                           && l.AudioNetworkConfigurationModelId == configId
                                                           && l.AtherInstanceAudioNetworkConfigurationModelId == target))
        {
            return Conflict("The user is already local to that core");
        }
        // Both fields change together, so the link ends with only the core as its target.
        link.IntrameshClusterModelId = null;
        link.AtherInstanceAudioNetworkConfigurationModelId = target;
        // The move is saved on its own before any role is checked, so it stays stored even if the
        // pruning below throws.
        await _context.SaveChangesAsync();
        // Removes roles that were visible through the cluster but not from the new core, as judged
        // by PanelUserScope.RoleVisibleToLinkAsync.
        await DropInvisibleRolesAsync(link);
        await _context.SaveChangesAsync();
        _context.ChangeTracker.Clear();
        return Ok((await ToDtos(configId, new List<long> { link.Id }, null)).Single());
    }

    /// <summary>
    /// 所属を<paramref name="clusterId"/>のクラスター所属へ書き換える(<paramref name="converting"/>を
    /// 渡すと、その所属を書き換え、無ければ足す)。同じ利用者がそのクラスターのコアに持つ所属は、
    /// 役割をクラスター所属へ引き継いでから消す。
    /// </summary>
    private async Task<ConfigurationPanelUserModel?> MakeGlobalAsync(long configId, Guid userId, long clusterId,
                                                                      ConfigurationPanelUserModel? converting)
    {
        // The cluster's core ids are loaded first. They pick out the user's core links that the
        // cluster link will replace.
        var cores = await PartyLineScope.JunctionsOfCluster(_context, clusterId).ToListAsync();

        // An existing link for this user and cluster is reused, which keeps repeated calls from
        // creating a second one.
        var global = await _context.ConfigurationPanelUser.FirstOrDefaultAsync(l => l.AudioNetworkConfigurationModelId == configId
                                                                                && l.PanelUserId == userId
                                                                                && l.IntrameshClusterModelId == clusterId);
        // When converting is used, it is retargeted in place, so it keeps its Id and its own role
        // memberships.
        if (global == null && converting != null)
        {
            converting.AtherInstanceAudioNetworkConfigurationModelId = null;
            converting.IntrameshClusterModelId = clusterId;
            global = converting;
        }
        else if (global == null)
        {
            global = new ConfigurationPanelUserModel
            {
                AudioNetworkConfigurationModelId = configId, PanelUserId = userId, IntrameshClusterModelId = clusterId,
            };
            _context.ConfigurationPanelUser.Add(global);
        }
        // Saved here so a newly created link has its generated Id before the queries below compare
        // against it.
        await _context.SaveChangesAsync();

        // global.Id is excluded so a link that was just converted from a core link is not picked
        // up as one of the links to fold.
        var locals = await _context.ConfigurationPanelUser
                              .Where(l => l.Id != global.Id && l.AudioNetworkConfigurationModelId == configId
                                                            && l.PanelUserId == userId
                                                            && l.AtherInstanceAudioNetworkConfigurationModelId != null
                                                            && cores.Contains(l.AtherInstanceAudioNetworkConfigurationModelId!.Value))
                              .ToListAsync();
        // With no core links to fold, the cluster link is returned without touching any role.
        if (locals.Count == 0) { return global; }
        var localIds = locals.Select(l => l.Id).ToList();
        var moved = await _context.WebPanelUserRole.Where(ur => localIds.Contains(ur.ConfigurationPanelUserId)).ToListAsync();
        // Roles the cluster link already has are kept as they are, and their flags are not
        // overwritten.
        var kept = await _context.WebPanelUserRole.Where(ur => ur.ConfigurationPanelUserId == global.Id)
                            .Select(ur => ur.WebPanelRoleId).ToListAsync();
        // A role is copied only when the cluster link lacks it, and only once even if several core
        // links hold it; the first row per role supplies the flags. Example: core links with roles
        // {1,2} and {2,3}, and a cluster link with {3}, gain 1 and 2 while 3 stays as it was.
        foreach (var r in moved.Where(m => !kept.Contains(m.WebPanelRoleId)).GroupBy(m => m.WebPanelRoleId).Select(g => g.First()))
        {
            _context.WebPanelUserRole.Add(new WebPanelUserRoleModel
            {
                ConfigurationPanelUserId = global.Id, WebPanelRoleId = r.WebPanelRoleId,
                IsForced = r.IsForced, IsDefault = r.IsDefault,
            });
        }
        // Every membership of the folded links is deleted, whether or not it was copied, and a
        // single save commits the additions and removals together.
        _context.WebPanelUserRole.RemoveRange(moved);
        _context.ConfigurationPanelUser.RemoveRange(locals);
        await _context.SaveChangesAsync();
        return global;
    }

    /// <summary>
    /// 持っている役割のうち、所属から見えなくなったものを外す。
    /// </summary>
    private async Task DropInvisibleRolesAsync(ConfigurationPanelUserModel link)
    {
        // The role is included because the visibility check needs the role entity, not only its
        // id.
        var memberships = await _context.WebPanelUserRole.Include(ur => ur.WebPanelRole)
                                   .Where(ur => ur.ConfigurationPanelUserId == link.Id).ToListAsync();
        foreach (var ur in memberships)
        {
            // A membership whose role did not load is removed too. This method only marks
            // removals, and the caller must save them.
            if (ur.WebPanelRole == null || !await PanelUserScope.RoleVisibleToLinkAsync(_context, ur.WebPanelRole, link))
            {
                _context.WebPanelUserRole.Remove(ur);
            }
        }
    }

    /// <summary>
    /// 持たせる役割を確かめる。役割は同じ設定にあり、所属から見えなければならず、
    /// 固定と既定はコアごとにひとつまで。
    /// </summary>
    private async Task<string?> ValidateRoles(ConfigurationPanelUserModel link, List<ConfigurationPanelUserRoleDto> assignments)
    {
        // Duplicates are dropped so the count check below compares unique ids. An empty list
        // passes, and SetRoles then removes every membership.
        var ids = assignments.Select(a => a.RoleId).Distinct().ToList();
        var roles = await _context.WebPanelRole.Where(r => ids.Contains(r.Id)).ToListAsync();
        // Any requested id that matches no role makes the counts differ.
        if (roles.Count != ids.Count) { return "One of the roles doesn't exist"; }
        foreach (var role in roles)
        {
            // The first failing role ends the check with its message. Later roles are not
            // examined.
            if (role.AudioNetworkConfigurationModelId != link.AudioNetworkConfigurationModelId)
            {
                return $"Role {role.Name} belongs to another configuration";
            }
            if (!await PanelUserScope.RoleVisibleToLinkAsync(_context, role, link))
            {
                return $"Role {role.Name} isn't on a core this user can sign in to";
            }
        }
        // Assignments are grouped by their role's core id, and all roles without a core share the
        // null group. Example: two forced roles on core 7 fail, while one forced on core 7 and one
        // on core 9 pass.
        foreach (var group in assignments.GroupBy(a => roles.First(r => r.Id == a.RoleId).AtherInstanceAudioNetworkConfigurationModelId))
        {
            if (group.Count(a => a.IsForced) > 1) { return "A user can be pinned to only one role per core"; }
            // A default on a forced assignment is not counted, which matches SetRoles clearing
            // IsDefault when IsForced is set.
            if (group.Count(a => a.IsDefault && !a.IsForced) > 1) { return "A user can have only one default role per core"; }
        }
        return null;
    }

    /// <summary>
    /// Builds the response for the given link ids. When junctionId is set, roles are filtered to
    /// that core's view; otherwise every role is listed.
    /// </summary>
    private async Task<List<ConfigurationPanelUserDto>> ToDtos(long configId, List<long> linkIds, long? junctionId)
    {
        // Links are chosen only by id. configId is used here only to scope the name lookups.
        var links = await _context.ConfigurationPanelUser.AsNoTracking()
                                  .Include(l => l.PanelUser)
                                  .Where(l => linkIds.Contains(l.Id))
                                  .ToListAsync();
        // The names of all cores and clusters in the configuration are loaded once and then
        // matched in memory for each link and role.
        var junctions = await _context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
                                 .Where(j => j.AudioNetworkConfigurationModelId == configId && j.Id != null)
                                 .Select(j => new { Id = j.Id!.Value, j.AtherInstance.Name })
                                 .ToListAsync();
        var clusters = await _context.IntrameshCluster.AsNoTracking()
                                .Where(c => c.AudioNetworkConfigurationModelId == configId)
                                .Select(c => new { Id = c.Id!.Value, Name = c.Name })
                                .ToListAsync();
        // コアから読む時は、そのコアの役割と、そのコアが属するクラスターの役割と、どこにも属さない役割を出す。
        long? junctionCluster = junctionId is { } junction
            ? await PartyLineScope.ClusterOfJunctionAsync(_context, junction)
            : null;
        // When junctionCluster is null because the core is in no cluster, only the core's own
        // roles and roles with neither a core nor a cluster pass the filter.
        var memberships = await (from ur in _context.WebPanelUserRole
                                 join r in _context.WebPanelRole on ur.WebPanelRoleId equals r.Id
                                 where linkIds.Contains(ur.ConfigurationPanelUserId)
                                       && (junctionId == null
                                           || r.AtherInstanceAudioNetworkConfigurationModelId == junctionId
                                           || (r.AtherInstanceAudioNetworkConfigurationModelId == null
                                               && (r.IntrameshClusterModelId == null || r.IntrameshClusterModelId == junctionCluster)))
                                 select new { ur.ConfigurationPanelUserId,
                                              ur.WebPanelRoleId,
                                              ur.IsForced,
                                              ur.IsDefault,
                                              r.Name,
                                              r.AtherInstanceAudioNetworkConfigurationModelId,
                                              r.IntrameshClusterModelId })
                                .ToListAsync();
        // Links whose panel user did not load are skipped. Links are sorted by username ordinally,
        // then cluster links before core links (false sorts before true), then by id.
        return links.Where(l => l.PanelUser != null)
                    .OrderBy(l => l.PanelUser!.Username, StringComparer.Ordinal)
                    .ThenBy(l => l.IntrameshClusterModelId == null)
                    .ThenBy(l => l.Id)
                    .Select(l =>
                    {
                        var user = l.PanelUser!;
                        // Only locally authenticated users expose NeedsSetup, and they show
                        // ResetCode only while setup is pending.
                        var tag = user.AuthSource == WebPanelUserAuthSource.Local;
                        // Each link's roles are listed with roles that have no core name first,
                        // then by role name.
                        return new ConfigurationPanelUserDto
                        {
                            Id = l.Id,
                            PanelUserId = user.Id,
                            Username = user.Username,
                            DisplayName = user.DisplayName,
                            Tags = WebPanelKeyTags.Parse(user.Tags),
                            AuthSource = user.AuthSource,
                            NeedsSetup = tag && user.NeedsSetup,
                            ResetCode = tag && user.NeedsSetup ? user.ResetCode : null,
                            JunctionId = l.AtherInstanceAudioNetworkConfigurationModelId,
                            ClusterId = l.IntrameshClusterModelId,
                            IsGlobal = l.IntrameshClusterModelId != null,
                            CoreName = junctions.FirstOrDefault(j => j.Id == l.AtherInstanceAudioNetworkConfigurationModelId)?.Name,
                            ClusterName = clusters.FirstOrDefault(c => c.Id == l.IntrameshClusterModelId)?.Name,
                            Media = new PanelMediaProfileDto
                            {
                                Audio = PanelMediaProfiles.Read<PanelAudioProfileDto>(user.AudioProfileJson),
                                Video = PanelMediaProfiles.Read<PanelVideoProfileDto>(user.VideoProfileJson),
                            },
                            Roles = memberships.Where(m => m.ConfigurationPanelUserId == l.Id)
                                               .Select(m => new ConfigurationPanelUserRoleDto
                                               {
                                                   RoleId = m.WebPanelRoleId,
                                                   IsForced = m.IsForced,
                                                   IsDefault = m.IsDefault,
                                                   RoleName = m.Name,
                                                   CoreName = junctions.FirstOrDefault(j => j.Id == m.AtherInstanceAudioNetworkConfigurationModelId)?.Name,
                                                   IsGlobal = m.AtherInstanceAudioNetworkConfigurationModelId == null
                                                              && m.IntrameshClusterModelId != null,
                                                   JunctionId = m.AtherInstanceAudioNetworkConfigurationModelId,
                                                   ClusterId = m.IntrameshClusterModelId,
                                               })
                                               .OrderBy(r => r.CoreName != null).ThenBy(r => r.RoleName).ToList(),
                        };
                    })
                    .ToList();
    }
}
