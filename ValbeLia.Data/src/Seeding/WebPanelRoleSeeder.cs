using ValbeLia.Models;

namespace ValbeLia.Seeding;

/// <summary>
/// Ensures the seeded web-panel roles are consistent as a deployment moves
/// from the old administrator-registry model to the user × role × edge
/// model.
/// </summary>
public static class WebPanelRoleSeeder
{
    /// <summary>
    /// Retires web-panel roles that still carry the administrator flag.
    ///
    /// Each such role is either turned back into an ordinary role (when
    /// someone holds it and its junction survives for an operator to hand
    /// it back out) or deleted outright.
    ///
    /// Guarded by the flag itself, which is the marker of unmigrated state:
    /// the second deploy finds nothing to do.
    /// </summary>
    public static void RetireAdminRoles(AppDbContext context)
    {
        var adminRoles = context.WebPanelRole.Where(r => r.IsAdmin).ToList();
        if (adminRoles.Count == 0)
            return;

        var adminIds = adminRoles.Select(r => r.Id).ToList();
        // Only roles held by at least one user can survive. Holding is checked once, up front, for
        // every flagged role.
        var assignedToSomeone = context.WebPanelUserRole
            .Where(m => adminIds.Contains(m.WebPanelRoleId))
            .Select(m => m.WebPanelRoleId)
            .Distinct()
            .ToHashSet();

        foreach (var role in adminRoles)
        {
            // A role nobody holds and that manages nothing has no effect but
            // is still a role somebody once created with that authority in
            // mind.
            if (!assignedToSomeone.Contains(role.Id) || role.AtherInstanceAudioNetworkConfigurationModelId == null)
            {
                context.WebPanelRole.Remove(role);
                continue;
            }

            // Clearing the flag is what makes the next run find nothing to do.
            role.IsAdmin = false;

            // What it managed, it carries still: those lines stay listed on
            // the role, so an operator can see exactly what to tick before
            // handing the role back out.
            var junctionId = role.AtherInstanceAudioNetworkConfigurationModelId.Value;
            // Lines already assigned to the role are skipped, so the role never gets a duplicate
            // assignment.
            var assigned = context.WebPanelRolePartyLine
                .Where(x => x.WebPanelRoleId == role.Id)
                .Select(x => x.PartyLineModelId)
                .ToHashSet();
            // Every line still on the role's junction is added, so the role lists explicitly what
            // it managed through that junction.
            var claimed = context.PartyLine
                .Where(l => l.AtherInstanceAudioNetworkConfigurationModelId == junctionId
                    && l.Id != null)
                .Select(l => l.Id!.Value)
                .ToList()
                .Where(id => !assigned.Contains(id));
            foreach (var lineId in claimed)
                context.WebPanelRolePartyLine.Add(new WebPanelRolePartyLineModel
                {
                    WebPanelRoleId = role.Id,
                    PartyLineModelId = lineId,
                });
        }

        // One save covers the whole pass, so deletions, cleared flags and new assignments are
        // committed together.
        context.SaveChanges();
    }
}
