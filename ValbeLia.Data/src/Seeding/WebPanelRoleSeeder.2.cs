using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Seeding;

/// <summary>
/// Server maintenance for webpanel roles.
/// </summary>
public static class WebPanelRoleSeeder
{
    /// <summary>
    /// Converts admin roles to normal roles. The conversion gives the role explicit
    /// assignments for every party line of its Ather instance, so members lose nothing.
    /// Admin roles without members or without an Ather instance are removed.
    /// </summary>
    public static void RetireAdminRoles(AppDbContext context)
    {
        // Roles whose IsAdmin is cleared here are then picked up by the party-line migration as
        // normal roles.
        var admins = context.WebPanelRole.Where(r => r.IsAdmin).ToList();
        if (admins.Count == 0) return;

        var adminIds = admins.Select(r => r.Id).ToList();
        var assignedRoleIds = context.WebPanelUserRole
            .Where(m => adminIds.Contains(m.WebPanelRoleId))
            .Select(m => m.WebPanelRoleId)
            .Distinct()
            .ToHashSet();

        foreach (var role in admins)
        {
            // Roles with no members, or with no linked instance, are deleted rather than
            // converted.
            if (!assignedRoleIds.Contains(role.Id)
                || role.AtherInstanceAudioNetworkConfigurationModelId is not long junctionId)
            {
                context.WebPanelRole.Remove(role);
                continue;
            }

            // Clearing the flag is what stops this role being processed again on a later run.
            role.IsAdmin = false;

            // Assign every line of the instance that the role doesn't hold yet.
            var assigned = context.WebPanelRolePartyLine
                .Where(x => x.WebPanelRoleId == role.Id)
                .Select(x => x.PartyLineModelId)
                .ToHashSet();
            // Only lines with an id can be assigned; existing assignments are left as they are and
            // not duplicated.
            var lines = context.PartyLine
                .Where(l => l.AtherInstanceAudioNetworkConfigurationModelId == junctionId
                    && l.Id != null)
                .Select(l => l.Id!.Value)
                .ToList();
            foreach (var partyLineId in lines.Where(id => !assigned.Contains(id)))
            {
                context.WebPanelRolePartyLine.Add(new WebPanelRolePartyLineModel
                {
                    WebPanelRoleId = role.Id,
                    PartyLineModelId = partyLineId,
                });
            }
        }

        // One save for all roles, so removals and conversions are committed together.
        context.SaveChanges();
    }
}
