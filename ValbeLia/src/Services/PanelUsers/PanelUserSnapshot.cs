/*
 * Builds the web-panel user and role lists that are sent to one junction. RoleScopeAsync resolves
 * the junction to its logical id, its configuration, its optional cluster and the roles in reach.
 * BuildAsync then passes that one scope to BuildRolesAsync and BuildUsersAsync, so both lists draw
 * on the same role set. Role ids, party-line ids and the other ids are narrowed to the uint32 wire
 * format through WireId. Most per-role detail (keys, video, security, media, RMK) is attached by
 * WebPanelSyncScope helpers, which fill the WebRole objects in place.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.WebPanel;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// Assembles the web user and role snapshot for a junction from the stored web-panel
/// management tree. Users are those linked to the junction through
/// ConfigurationPanelUser (including global links), carrying their effective
/// roles; roles carry their page, key, and RMK allowlists. Logical ids travel as
/// 32-bit unsigned wire ids via the uint range checks below, and timestamps as
/// Unix milliseconds.
/// </summary>
public static class PanelUserSnapshot
{
    /// <summary>
    /// Narrows a stored long id to the uint32 proto field and throws instead of wrapping. For
    /// example, 42 becomes 42u, while -1 or 4294967296 throws InvalidOperationException.
    /// </summary>
    public static uint WireId(long value)
    {
        if (value is < 0 or > uint.MaxValue)
            throw new InvalidOperationException(
                $"Value {value} does not fit the uint32 wire format used by web_user.proto.");
        return (uint)value;
    }

    /// <summary>
    /// Any source other than Directory or Entra, including Local itself, maps to the Local wire
    /// value.
    /// </summary>
    public static WebUserAuthSource AuthSource(WebPanelUserAuthSource source) =>
        source switch
        {
            WebPanelUserAuthSource.Directory => WebUserAuthSource.Directory,
            WebPanelUserAuthSource.Entra => WebUserAuthSource.Entra,
            _ => WebUserAuthSource.Local,
        };
    
    /// <summary>
    /// Resolves the scope in a fixed order: junction to logical id, then configuration, then
    /// cluster, then roles. Any missing link returns an empty scope whose ConfigurationId is null,
    /// which is the signal BuildAsync checks.
    /// </summary>
    public static async Task<PanelRoleScope> RoleScopeAsync(AppDbContext context, long? junctionId,
        CancellationToken token = default)
    {
        if (junctionId is null)
            return new PanelRoleScope(null, null, false, []);

        var logical = await LogicalCore.JunctionAsync(context, junctionId.Value, token);
        if (logical is null)
            return new PanelRoleScope(null, null, false, []);

        // The cast to long? lets FirstOrDefaultAsync return null when no row matches, rather than
        // 0.
        var configurationId = await context.AtherInstanceAudioNetworkConfiguration
            .AsNoTracking()
            .Where(j => j.Id == logical)
            .Select(j => (long?)j.AudioNetworkConfigurationModelId)
            .FirstOrDefaultAsync(token);
        if (configurationId is null)
            return new PanelRoleScope(null, null, false, []);

        // A found cluster marks the scope as Intramesh, and this decides which role-building
        // branch BuildRolesAsync takes.
        var clusterId = await PartyLineScope.ClusterOfJunctionAsync(context, logical.Value, token);
        var roles = await PanelUserScope.RolesFor(context, logical.Value, clusterId)
            .AsNoTracking()
            .OrderBy(r => r.Id)
            .ToListAsync(token);
        return new PanelRoleScope(configurationId, logical, clusterId is not null, roles)
        {
            ClusterId = clusterId,
        };
    }
    
    public static async Task<PanelUserSnapshotResult> BuildAsync(AppDbContext context, long junctionId,
        CancellationToken token = default)
    {
        // A null ConfigurationId covers every failed lookup in RoleScopeAsync, so the result is
        // empty lists that still carry the scope.
        var scope = await RoleScopeAsync(context, junctionId, token);
        if (scope.ConfigurationId is null)
            return new PanelUserSnapshotResult(scope, [], []);

        var roles = await BuildRolesAsync(context, scope, token);
        var users = await BuildUsersAsync(context, scope, token);
        return new PanelUserSnapshotResult(scope, users, roles);
    }

    private static async Task<List<WebUser>> BuildUsersAsync(
        AppDbContext context, PanelRoleScope scope, CancellationToken token)
    {
        // JunctionId is non-null here because BuildAsync only gets this far when the configuration
        // resolved, and that requires the logical id.
        var allLinks = await PanelUserScope.ForJunction(context, scope.JunctionId!.Value)
            .AsNoTracking()
            .Include(l => l.PanelUser)
            .ToListAsync(token);
        var linkIds = allLinks.Select(l => l.Id).ToList();

        var rolesById = scope.Roles.ToDictionary(r => r.Id);

        var userRoles = await context.WebPanelUserRole
            .AsNoTracking()
            .Where(ur => linkIds.Contains(ur.ConfigurationPanelUserId))
            .ToListAsync(token);
        // Memberships that point at roles outside the scope are dropped, so users never list a
        // role that is not in the roles snapshot.
        userRoles = userRoles
            .Where(ur => scope.RoleIds.Contains(ur.WebPanelRoleId))
            .ToList();
        var userOfLink = allLinks.ToDictionary(l => l.Id, l => l.PanelUserId);
        // The lookup in userOfLink cannot miss, because every membership was loaded by a link id
        // taken from allLinks.
        var rolesByUser = userRoles
            .GroupBy(m => userOfLink[m.ConfigurationPanelUserId])
            .ToDictionary(g => g.Key, g => g.ToList());

        var globalUserIds = allLinks.Where(PanelUserScope.IsGlobal).Select(l => l.PanelUserId)
            .ToHashSet();

        // A user can be linked several times, for example globally and to this junction. Only the
        // link with the lowest id is kept for the user entry, while roles are still merged across
        // all of that user's links.
        var usersByIdentity = allLinks
            .GroupBy(l => l.PanelUserId)
            .Select(g => g.OrderBy(l => l.Id).First());

        var webUsers = new List<WebUser>();
        // Links whose PanelUser did not load are skipped. Sorting by username with ordinal
        // comparison keeps the output independent of culture.
        foreach (var link in usersByIdentity.Where(l => l.PanelUser is not null)
                     .OrderBy(l => l.PanelUser.Username, StringComparer.Ordinal))
        {
            var u = link.PanelUser;
            // Password-related fields below are only filled for local accounts; directory and
            // Entra users always get an empty hash and zero timestamps.
            var isLocal = u.AuthSource == WebPanelUserAuthSource.Local;
            var assigned = rolesByUser.GetValueOrDefault(link.PanelUserId)
                           ?? new List<WebPanelUserRoleModel>();
            var forced = WebPanelSyncScope.ForcedRole(assigned, rolesById);
            var defaultRole = WebPanelSyncScope.DefaultRole(assigned, rolesById);

            var wu = new WebUser
            {
                UserId = u.Username,
                UserUuid = u.Id.ToString("D"),
                DisplayName = u.DisplayName,
                AllowEmptyPassword = isLocal && u.AllowEmptyPassword,
                AuthSource = AuthSource(u.AuthSource),
                ForcedRoleId = forced is null ? 0u : WireId(forced.Value),
                DefaultRoleId = defaultRole is null ? 0u : WireId(defaultRole.Value),
                PasswordIsReset = isLocal && (u.NeedsSetup || u.PasswordHash is null),
                PasswordHash = isLocal && !u.NeedsSetup ? u.PasswordHash ?? "" : "",
                PasswordChangedAtMs = isLocal ? u.PasswordChangedAt ?? 0 : 0,
                Global = globalUserIds.Contains(link.PanelUserId),
            };
            // Role ids are de-duplicated and sorted, so memberships of 7, 3 and 7 go out as 3, 7.
            wu.RoleIds.AddRange(assigned.Select(m => m.WebPanelRoleId).Distinct()
                .OrderBy(x => x).Select(WireId));
            // Media profiles are set only when the stored JSON yields a proto; otherwise the
            // fields stay unset.
            var audioProfile = PanelMediaProfiles.AudioProto(u.AudioProfileJson);
            if (audioProfile is not null) wu.AudioProfile = audioProfile;
            var videoProfile = PanelMediaProfiles.VideoProto(u.VideoProfileJson);
            if (videoProfile is not null) wu.VideoProfile = videoProfile;
            webUsers.Add(wu);
        }

        return webUsers;
    }
    
    public static async Task<List<WebRole>> BuildRolesAsync(AppDbContext context, PanelRoleScope scope,
        CancellationToken token = default)
    {
        var roleIdSet = scope.RoleIds;
        var roles = scope.Roles;
        var rolesById = roles.ToDictionary(r => r.Id);
        var junctionId = scope.JunctionId;
        var configurationId = scope.ConfigurationId;

        var pages = await context.WebPanelRolePage.AsNoTracking()
            .Where(p => roleIdSet.Contains(p.WebPanelRoleId))
            .ToListAsync(token);
        // Roles that own at least one page are treated as software-device roles when the effective
        // party lines are worked out.
        var softwareDeviceRoleIds = pages.Select(p => p.WebPanelRoleId).Where(rolesById.ContainsKey)
            .ToHashSet();

        var allKeys = await context.WebPanelRoleKey.AsNoTracking()
            .Where(k => roleIdSet.Contains(k.WebPanelRoleId))
            .Include(k => k.Targets).ThenInclude(t => t.PartyLine)
            .Include(k => k.Targets).ThenInclude(t => t.PanelUser)
            .Include(k => k.Targets).ThenInclude(t => t.AudioEntity)
            .AsSplitQuery()
            .ToListAsync(token);

        var allRolePartyLines = await context.WebPanelRolePartyLine.AsNoTracking()
            .Where(rpl => roleIdSet.Contains(rpl.WebPanelRoleId))
            .ToListAsync(token);
        var rolePartyLines = WebPanelSyncScope.EffectiveRolePartyLines(
            allRolePartyLines, allKeys, softwareDeviceRoleIds);

        // Maps each party line on the junction to its instance configuration. With no junction,
        // the map is empty, so no party line passes the filters below.
        Dictionary<long, long?> partyLineInstance = junctionId is null
            ? new Dictionary<long, long?>()
            : await PartyLineScope.ForJunction(context, junctionId.Value).AsNoTracking()
                .ToDictionaryAsync(pl => pl.Id!.Value,
                    pl => pl.AtherInstanceAudioNetworkConfigurationModelId, token);
        var instancePartyLineIdSet = partyLineInstance.Keys.ToHashSet();
        // A role keeps only the party lines that belong to this junction, each listed once.
        var partyLinesByRole = rolePartyLines
            .Where(rpl => roleIdSet.Contains(rpl.WebPanelRoleId)
                          && instancePartyLineIdSet.Contains(rpl.PartyLineModelId))
            .GroupBy(rpl => rpl.WebPanelRoleId)
            .ToDictionary(g => g.Key,
                g => g.Select(rpl => rpl.PartyLineModelId).Distinct().ToList());

        IReadOnlySet<long>? meshPartyLineIdSet = null;
        IReadOnlyDictionary<long, int> meshSlotByUser = new Dictionary<long, int>();

        List<WebRole> webRoles;
        if (scope.Intramesh)
        {
            // In the mesh case, every junction instance under the same configuration is loaded.
            // Their mesh core ids become key slots, and every instance except this junction is
            // passed to MeshRoles by name.
            var usersOnJunction = await context.AtherInstanceAudioNetworkConfiguration
                .AsNoTracking()
                .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null)
                .Select(j => new
                {
                    Id = j.Id!.Value,
                    j.AtherInstance.Name,
                    j.AtherInstance.MeshCoreId
                })
                .ToListAsync(token);
            // A null or zero MeshCoreId gets no slot.
            var meshSlots = usersOnJunction
                .Where(j => j.MeshCoreId is > 0)
                .ToDictionary(j => j.Id, j => j.MeshCoreId!.Value);

            var usersById = usersOnJunction
                .Where(j => j.Id != junctionId)
                .ToDictionary(j => j.Id, j => j.Name);

            webRoles = WebPanelSyncScope.MeshRoles(roles, rolePartyLines, partyLineInstance,
                instancePartyLineIdSet, usersById, WireId);
            meshPartyLineIdSet = instancePartyLineIdSet;
            meshSlotByUser = meshSlots;
        }
        else
        {
            // Outside a mesh, each role carries just its filtered party lines.
            webRoles = roles.Select(r =>
            {
                var wr = new WebRole { RoleId = WireId(r.Id), Name = r.Name };
                if (partyLinesByRole.TryGetValue(r.Id, out var partyLineIds))
                    wr.PartyLineIds.AddRange(partyLineIds.Select(WireId));
                return wr;
            }).ToList();
        }

        // The global flag is applied after both branches so mesh and non-mesh roles get it the
        // same way.
        foreach (var wr in webRoles)
        {
            if (rolesById.TryGetValue(wr.RoleId, out var src))
                wr.Global = PanelUserScope.IsGlobal(src);
        }

        // The user ids linked to this junction are passed to the key and RMK helpers. This is null
        // when there is no junction.
        HashSet<Guid>? configUserposIds = junctionId is null
            ? null
            : (await PanelUserScope.ForJunction(context, junctionId.Value)
                .Select(l => l.PanelUserId)
                .ToListAsync(token)).ToHashSet();

        WebPanelSyncScope.AttachKeys(webRoles, roles, pages, allKeys, scope.Intramesh,
            meshPartyLineIdSet, meshSlotByUser, WireId, configUserposIds);
        WebPanelSyncScope.AttachVideo(webRoles, roles, WireId);
        WebPanelSyncScope.AttachSecurity(webRoles, roles, WireId);
        WebPanelSyncScope.AttachMedia(webRoles, roles, WireId);

        // The RMK allowlist tables are queried only when at least one role has a non-zero
        // RmkPermission.
        var rmkRoleIds = roles.Where(r => r.RmkPermission != 0).Select(r => r.Id).ToList();
        if (rmkRoleIds.Count > 0)
        {
            var rmkPartyLines = await context.WebPanelRoleRmkPartyLine.AsNoTracking()
                .Where(x => rmkRoleIds.Contains(x.WebPanelRoleId)).ToListAsync(token);
            var rmkUsers = await context.WebPanelRoleRmkUser.AsNoTracking()
                .Include(x => x.PanelUser)
                .Where(x => rmkRoleIds.Contains(x.WebPanelRoleId)).ToListAsync(token);
            WebPanelSyncScope.AttachRmk(webRoles, roles, rmkPartyLines, rmkUsers,
                instancePartyLineIdSet, partyLineInstance, configUserposIds, WireId);
        }

        return webRoles;
    }
}
