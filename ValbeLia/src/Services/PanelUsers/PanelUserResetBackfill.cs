using System.Linq;
using ValbeLia.Data;
using ValbeLia.Models.Enums;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// Gives a reset code to every local panel user that still needs setup and has none, and
/// rewrites stored tags in their canonical form. Returns how many users changed.
/// </summary>
public static class PanelUserResetBackfill
{
    public static int Run(AppDbContext context)
    {
        var changed = 0;
        // Loads every panel user. Changes are written in one SaveChanges at the end, and only when
        // something changed.
        foreach (var user in context.PanelUser.ToList())
        {
            var edited = false;
            // A local account still in setup needs a code to finish it; one past setup never does.
            if (user.NeedsSetup && user.AuthSource == WebPanelUserAuthSource.Local
                && string.IsNullOrEmpty(user.ResetCode))
            {
                user.ResetCode = PanelResetCode.New();
                edited = true;
            }
            // Canonicalize stored tags.
            if (user.Tags != null)
            {
                var canonical = ValbeLia.Seeding.WebPanelKeyTags.Format(
                    ValbeLia.Seeding.WebPanelKeyTags.Parse(user.Tags));
                // Only a differing canonical form marks the user as edited, so a rerun over
                // already tidy data returns zero.
                if (canonical != user.Tags)
                {
                    user.Tags = canonical;
                    edited = true;
                }
            }
            // Counts users, not fields, so a user given both a code and rewritten tags counts
            // once.
            if (edited) changed++;
        }
        if (changed > 0)
            context.SaveChanges();
        return changed;
    }
}
