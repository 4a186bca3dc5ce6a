using ValbeLia.Models;
using ValbeLia.Models.Enums;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Services.PanelUsers;

// What a role can mic kill – the role's own rule, never the grantor's permissions.
// A core role only sees that core's party lines and users, a cluster role its
// cluster's, and any other role those of its audio network configuration.
public static class RoleRmkScope
{
    // The party lines the role may kill.
    public static IQueryable<PartyLineModel> VisibleLines(
        AppDbContext context, WebPanelRoleModel role)
    {
        // The core check must come first: a role carrying both a core and a cluster ID is scoped
        // to the core, not the wider cluster.
        if (role.AtherInstanceAudioNetworkConfigurationModelId is { } junctionId)
            return PartyLineScope.ForJunction(context, junctionId);

        if (role.IntrameshClusterModelId is { } clusterId)
            return context.PartyLine.Where(pl => pl.IntrameshClusterModelId == clusterId);

        // Fallback for roles with neither ID. Lines without a core link are never visible here; a
        // line counts only if its core belongs to this role's configuration.
        var configId = role.AudioNetworkConfigurationModelId;
        return context.PartyLine.Where(pl =>
            pl.AtherInstanceAudioNetworkConfigurationModelId != null &&
            context.AtherInstanceAudioNetworkConfiguration.Any(j =>
                j.Id == pl.AtherInstanceAudioNetworkConfigurationModelId &&
                j.AudioNetworkConfigurationModelId == configId));
    }

    // The panel users the role may kill. A core role only sees users of that core
    // that also belong to the role's audio network configuration.
    public static IQueryable<ConfigurationPanelUserModel> VisibleUsers(
        AppDbContext context, WebPanelRoleModel role)
    {
        // The core branch also filters by configuration, so a user on the core but in another
        // configuration stays out. The cluster branch doesn't apply this filter.
        var config = role.AudioNetworkConfigurationModelId;
        if (role.AtherInstanceAudioNetworkConfigurationModelId is { } junctionId)
            return PanelUserScope.ForJunction(context, junctionId)
                .Where(l => l.AudioNetworkConfigurationModelId == config);

        if (role.IntrameshClusterModelId is { } clusterId)
            return context.ConfigurationPanelUser.Where(l => l.IntrameshClusterModelId == clusterId);

        return context.ConfigurationPanelUser.Where(l => l.AudioNetworkConfigurationModelId == config);
    }

    // Checks a proposed RMK rule before it is saved. The targets are submitted by
    // ID, so this also proves they sit within the role's own scope – a crafted
    // request can't smuggle in a target a role couldn't otherwise see.
    public static async Task<string?> ValidateAsync(
        AppDbContext context, WebPanelRoleModel role, WebPanelRmkPermission permission,
        IReadOnlyCollection<long> partyLineIds, IReadOnlyCollection<Guid> panelUserIds,
        CancellationToken ct = default)
    {
        // Guards against an integer outside the enum reaching the stored permission.
        if (!Enum.IsDefined(permission))
            return "That RMK permission isn't valid";

        if (permission == WebPanelRmkPermission.PartyLines && partyLineIds.Count == 0)
            return "Choose at least one party line this role can mic kill";

        if (permission == WebPanelRmkPermission.Users && panelUserIds.Count == 0)
            return "Choose at least one user this role can mic kill";

        // IDs are checked whenever supplied, whatever the permission, because SaveAsync stores
        // both lists regardless.
        if (partyLineIds.Count > 0)
        {
            var wanted = partyLineIds.ToList();
            var visible = await VisibleLines(context, role)
                .Where(pl => wanted.Contains(pl.Id!.Value))
                .Select(pl => pl.Id!.Value)
                .ToListAsync(ct);
            // Except drops duplicates, so a repeated visible ID is never reported missing. Only
            // the first missing ID is named.
            var missing = wanted.Except(visible).ToList();
            if (missing.Count > 0)
                return role.AtherInstanceAudioNetworkConfigurationModelId != null
                    ? $"Party line {missing[0]} isn't on this role's core"
                    : $"Party line {missing[0]} isn't a global party line of this role's cluster";
        }

        if (panelUserIds.Count > 0)
        {
            var wanted = panelUserIds.ToList();
            var visible = await VisibleUsers(context, role)
                .Where(l => wanted.Contains(l.PanelUserId))
                .Select(l => l.PanelUserId)
                .ToListAsync(ct);
            var missing = wanted.Except(visible).ToList();
            if (missing.Count > 0)
            {
                var missingId = missing[0];
                // This lookup only shapes the message. An ID with no panel user at all is reported
                // as not found rather than out of scope.
                var username = await context.PanelUser
                    .Where(u => u.Id == missingId)
                    .Select(u => u.Username)
                    .FirstOrDefaultAsync(ct);
                return username is null
                    ? $"User {missingId} not found"
                    : (role.AtherInstanceAudioNetworkConfigurationModelId != null
                        ? $"User {username} can't sign in to this role's core"
                        : $"User {username} isn't a global user of this role's cluster");
            }
        }

        // Null means the rule passed every check.
        return null;
    }

    /// <summary>
    /// Performs no scope checks itself; ValidateAsync must pass first. Replaces the role's whole
    /// target set, so omitted IDs are dropped.
    /// </summary>
    public static async Task SaveAsync(
        AppDbContext context, WebPanelRoleModel role, WebPanelRmkPermission permission,
        IEnumerable<long> partyLineIds, IEnumerable<Guid> panelUserIds,
        CancellationToken ct = default)
    {
        role.RmkPermission = permission;

        // The removals and the new rows are committed by the single SaveChangesAsync below, so the
        // old set is replaced in one save.
        context.WebPanelRoleRmkPartyLine.RemoveRange(
            context.WebPanelRoleRmkPartyLine.Where(x => x.WebPanelRoleId == role.Id));
        context.WebPanelRoleRmkUser.RemoveRange(
            context.WebPanelRoleRmkUser.Where(x => x.WebPanelRoleId == role.Id));

        // Distinct keeps a repeated ID from producing two join rows for the same target.
        foreach (var id in partyLineIds.Distinct())
            context.WebPanelRoleRmkPartyLine.Add(new WebPanelRoleRmkPartyLineModel
            {
                WebPanelRoleId = role.Id,
                PartyLineModelId = id,
            });
        foreach (var id in panelUserIds.Distinct())
            context.WebPanelRoleRmkUser.Add(new WebPanelRoleRmkUserModel
            {
                WebPanelRoleId = role.Id,
                PanelUserId = id,
            });

        await context.SaveChangesAsync(ct);
    }
}
