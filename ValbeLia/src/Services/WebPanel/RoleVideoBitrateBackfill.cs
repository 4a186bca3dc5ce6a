using System.Text.Json;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// Moves a role's video target from its own column (<see cref="WebPanelRoleModel.MaxVideoKbps"/>)
/// into its video profile, and clears the column.
/// </summary>
public static class RoleVideoBitrateBackfill
{
    /// <summary>
    /// Converts every role that has a target to a profile carrying that target, and clears the
    /// column.
    ///
    /// Safe to run again: a row whose column is already zero is not selected, and a row whose
    /// profile already has a target keeps it rather than being overwritten with the column's
    /// number.
    /// </summary>
    /// <param name="context">The context the caller has open.</param>
    /// <returns>How many roles were converted this time.</returns>
    public static int Run(AppDbContext context)
    {
        // Only rows with a positive column are selected, so rows already converted (column 0) are
        // skipped on a rerun.
        var roles = context.WebPanelRole.Where(r => r.MaxVideoKbps > 0).ToList();

        foreach (var role in roles)
        {
            // Copies the existing profile rather than building one, so a role that already had
            // some other media choice loses nothing.
            var profile = PanelMediaProfiles.Read<PanelVideoProfileDto>(role.VideoProfileJson) ?? new();

            if (profile.MaxKbps is null)
                profile.MaxKbps = Math.Clamp(role.MaxVideoKbps, 100, 20000);

            role.VideoProfileJson = JsonSerializer.Serialize(profile, new JsonSerializerOptions
            {
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
            });
            // Clearing the column is what keeps this row out of the next run's selection.
            role.MaxVideoKbps = 0;
        }

        // All converted rows go out in one save, and nothing is saved when no row was selected.
        if (roles.Count > 0) context.SaveChanges();
        return roles.Count;
    }
}
