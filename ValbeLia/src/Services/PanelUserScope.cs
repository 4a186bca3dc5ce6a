using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Services;

// The panel-user scoping model: a PanelUser (global identity) is linked to a Core or to a Cluster via a
// ConfigurationPanelUser row; Web Panel Roles are likewise scoped to a Core or to a Cluster.
public static class PanelUserScope
{
    // Panel users visible for a Core: those linked to it, plus those linked to a cluster the core is a member of.
    public static IQueryable<ConfigurationPanelUserModel> ForJunction(AppDbContext context, long junctionId) =>
        context.ConfigurationPanelUser.Where(l => l.AtherInstanceAudioNetworkConfigurationModelId == junctionId
            || (l.IntrameshClusterModelId != null && context.AtherInstanceAudioNetworkConfiguration.Any(
                j => j.Id == junctionId && context.IntrameshClusterMember.Any(
                    m => m.IntrameshClusterModelId == l.IntrameshClusterModelId
                        && m.AtherInstanceModelId == j.AtherInstanceModelId
                        && m.Cluster.AudioNetworkConfigurationModelId == j.AudioNetworkConfigurationModelId))));

    // ForJunction with this core's logical junction resolved; falls back to the given id.
    public static async Task<IQueryable<ConfigurationPanelUserModel>> ForCoreAsync(
        AppDbContext context, long junctionId, CancellationToken ct = default) =>
        ForJunction(context, await LogicalCore.JunctionAsync(context, junctionId, ct) ?? junctionId);

    // Roles created within a junction's scope: on that core, or on its cluster (every member's "core").
    public static IQueryable<WebPanelRoleModel> RolesFor(AppDbContext context, long junctionId, long? clusterId) =>
        context.WebPanelRole.Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == junctionId
            || (clusterId != null && r.AtherInstanceAudioNetworkConfigurationModelId == null && r.IntrameshClusterModelId == clusterId));

    // A link is global when its panel user is cluster-linked.
    public static bool IsGlobal(ConfigurationPanelUserModel link) => link.IntrameshClusterModelId != null;

    // A role is global when granted from a cluster — it then applies to every member core.
    public static bool IsGlobal(WebPanelRoleModel role) =>
        role.AtherInstanceAudioNetworkConfigurationModelId == null && role.IntrameshClusterModelId != null;

    // The junction (core) ids a link's rights or a role acts on: a core link gives its own core; a
    // cluster link gives every member core.
    public static async Task<List<long>> JunctionsOfAsync(
        AppDbContext context, ConfigurationPanelUserModel link, CancellationToken ct = default) =>
        link.IntrameshClusterModelId is { } cluster
            ? await PartyLineScope.JunctionsOfCluster(context, cluster).OrderBy(id => id).ToListAsync(ct)
            : link.AtherInstanceAudioNetworkConfigurationModelId is { } core ? [core] : [];

    /// <summary>
    /// A role with a core id counts as core-scoped even if it also names a cluster, matching
    /// IsGlobal; a role with neither yields an empty list.
    /// </summary>
    public static async Task<List<long>> JunctionsOfRoleAsync(
        AppDbContext context, WebPanelRoleModel role, CancellationToken ct = default) =>
        role.AtherInstanceAudioNetworkConfigurationModelId is { } core ? [core]
            : role.IntrameshClusterModelId is { } cluster
                ? await PartyLineScope.JunctionsOfCluster(context, cluster).OrderBy(id => id).ToListAsync(ct) : [];

    public static async Task<bool> RoleVisibleToLinkAsync(
        AppDbContext context, WebPanelRoleModel role, ConfigurationPanelUserModel link, CancellationToken ct = default)
    {
        // Links and roles under different audio-network configurations never match, and this check
        // runs before any query.
        if (role.AudioNetworkConfigurationModelId != link.AudioNetworkConfigurationModelId) return false;

        var roleCores = await JunctionsOfRoleAsync(context, role, ct);
        var linkCores = await JunctionsOfAsync(context, link, ct);
        // The role is visible when the two core sets overlap. For example, a role on core 7 and a
        // link to a cluster whose members are cores 5 and 7 match on 7. An empty set on either
        // side gives false.
        return roleCores.Any(linkCores.Contains);
    }

    // Cluster-scoped panel-user and role names for the given clusters: they are usable on every member.
    public static async Task<List<string>> GlobalUserNamesAsync(
        AppDbContext context,
        IEnumerable<long> clusterIds,
        CancellationToken ct = default)
    {
        // The ids are read once into a list so Contains becomes an IN list in SQL. No cluster ids
        // means no names.
        var ids = clusterIds.ToList();
        return await context.ConfigurationPanelUser
            .Where(l => l.IntrameshClusterModelId != null && ids.Contains(l.IntrameshClusterModelId.Value))
            .Select(l => l.PanelUser.Username)
            .Distinct()
            .OrderBy(n => n)
            .ToListAsync(ct);
    }

    public static async Task<List<string>> GlobalRoleNamesAsync(
        AppDbContext context,
        IEnumerable<long> clusterIds,
        CancellationToken ct = default)
    {
        var ids = clusterIds.ToList();
        return await context.WebPanelRole
            .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == null
                && r.IntrameshClusterModelId != null && ids.Contains(r.IntrameshClusterModelId.Value))
            .Select(r => r.Name)
            .OrderBy(n => n)
            .ToListAsync(ct);
    }

    // Removes a core's panel-user links and the user roles granted through them.
    public static async Task RemoveJunctionAsync(AppDbContext context, long junctionId, CancellationToken ct = default)
    {
        // Only core links are taken here; cluster links survive the core's removal.
        var links = await context.ConfigurationPanelUser
            .Where(l => l.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
            .ToListAsync(ct);

        // Nothing is linked to this core, so the user-role query is skipped.
        if (links.Count == 0) return;

        var linkIds = links.Select(l => l.Id).ToList();

        var userRoles = await context.WebPanelUserRole
            .Where(ur => linkIds.Contains(ur.ConfigurationPanelUserId))
            .ToListAsync(ct);

        // RemoveRange only marks rows for deletion, so nothing is written until the caller saves
        // changes.
        context.WebPanelUserRole.RemoveRange(userRoles);
        context.ConfigurationPanelUser.RemoveRange(links);
    }

    // A member core leaves its cluster: grants of the core's local roles to the cluster's users, and grants
    // of the cluster's roles to the core's own links, are removed; links and roles themselves are untouched.
    public static async Task LeaveClusterAsync(AppDbContext context, long clusterId, long junctionId, CancellationToken ct = default)
    {
        var localRoles = await context.WebPanelRole
            .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
            .Select(r => r.Id)
            .ToListAsync(ct);

        // Since && binds tighter than ||, this matches either the cluster's users holding this
        // core's roles, or this core's links holding the cluster's roles.
        var userRoles = await context.WebPanelUserRole
            .Where(ur => localRoles.Contains(ur.WebPanelRoleId) && ur.ConfigurationPanelUser.IntrameshClusterModelId == clusterId
                || ur.ConfigurationPanelUser.AtherInstanceAudioNetworkConfigurationModelId == junctionId
                    && ur.WebPanelRole.AtherInstanceAudioNetworkConfigurationModelId == null
                    && ur.WebPanelRole.IntrameshClusterModelId == clusterId)
            .ToListAsync(ct);

        // Rows are only marked for deletion, so the caller must save.
        context.WebPanelUserRole.RemoveRange(userRoles);
    }
}
