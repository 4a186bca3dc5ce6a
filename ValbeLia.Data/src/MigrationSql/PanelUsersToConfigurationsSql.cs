/*
 * Moves WebPanelUser rows that have configuration 0 onto every configuration, and points each role
 * assignment at the copy in its role's configuration; Down folds the copies back to one row per
 * UserId. Up runs in order: roles take their configuration first, then a configuration is created
 * when users exist but none does. The copies must exist before assignments move and the originals
 * are deleted.
 */
namespace ValbeLia.MigrationSql;

public static class PanelUsersToConfigurationsSql
{
    /// <summary>
    /// Shared column list; Up prefixes it with u. and replaces each ", " with ", u.", so "UserId,
    /// DisplayName" becomes "u.UserId, u.DisplayName".
    /// </summary>
    private const string UserColumns = "UserId, DisplayName, PasswordIsReset, ResetPending, ResetToken, CreatedAt, " +
                                       "PasswordHash, AuthGeneration, AllowEmptyPassword, LastLoginAt";

    /// <summary>
    /// Roles take the configuration of their instance link; users are copied
    /// once per configuration. One configuration is created when an install
    /// with users has none.
    /// </summary>
    public static string[] Up(SqlDialect dialect)
    {
        // MySQL needs FROM DUAL for a SELECT that has a WHERE clause but no table, which the
        // conditional insert of the default configuration uses.
        var open = dialect == SqlDialect.MySql ? " FROM DUAL" : "";
        return new[]
        {
            "UPDATE WebPanelRole SET AudioNetworkConfigurationModelId = " +
            "(SELECT j.AudioNetworkConfigurationModelId FROM AtherInstanceAudioNetworkConfiguration j WHERE j.Id = WebPanelRole.AtherInstanceAudioNetworkConfigurationModelId)",
            "INSERT INTO AudioNetworkConfiguration (Name, IntrameshEnabled) SELECT 'Panel users', 0" + open +
            " WHERE NOT EXISTS (SELECT 1 FROM AudioNetworkConfiguration) AND EXISTS (SELECT 1 FROM WebPanelUser)",
            "INSERT INTO WebPanelUser (AudioNetworkConfigurationModelId, " + UserColumns + ") " +
            "SELECT c.Id, u." + UserColumns.Replace(", ", ", u.") + " FROM WebPanelUser u CROSS JOIN AudioNetworkConfiguration c WHERE u.AudioNetworkConfigurationModelId = 0",
            "UPDATE WebPanelUserRole SET WebPanelUserId = " +
            "(SELECT nu.Id FROM WebPanelUser nu, WebPanelUser ou, WebPanelRole r WHERE ou.Id = WebPanelUserRole.WebPanelUserId AND r.Id = WebPanelUserRole.WebPanelRoleId AND " +
            "nu.UserId = ou.UserId AND nu.AudioNetworkConfigurationModelId = r.AudioNetworkConfigurationModelId) WHERE WebPanelUserId IN " +
            "(SELECT x.Id FROM (SELECT Id FROM WebPanelUser WHERE AudioNetworkConfigurationModelId = 0) x)",
            "DELETE FROM WebPanelUser WHERE AudioNetworkConfigurationModelId = 0"
        };
    }

    /// <summary>
    /// Assignments are repointed to the lowest-Id user with the same UserId before the duplicate
    /// users are deleted. Duplicate assignments of one user and role are then dropped, keeping the
    /// lowest Id.
    /// </summary>
    public static string[] Down(SqlDialect dialect) => new[]
    {
        // Roles without an instance link are dropped.
        "DELETE FROM WebPanelRole WHERE AtherInstanceAudioNetworkConfigurationModelId IS NULL",

        // The per-configuration copies of each user are folded back onto one row.
        "UPDATE WebPanelUserRole SET WebPanelUserId = " +
        "(SELECT MIN(k.Id) FROM WebPanelUser k, WebPanelUser u WHERE u.Id = WebPanelUserRole.WebPanelUserId AND k.UserId = u.UserId)",
        "DELETE FROM WebPanelUserRole WHERE Id NOT IN (SELECT x.Id FROM (SELECT MIN(Id) AS Id FROM WebPanelUserRole GROUP BY WebPanelUserId, WebPanelRoleId) x)",
        "DELETE FROM WebPanelUser WHERE Id NOT IN (SELECT x.Id FROM (SELECT MIN(Id) AS Id FROM WebPanelUser GROUP BY UserId) x)"
    };
}
