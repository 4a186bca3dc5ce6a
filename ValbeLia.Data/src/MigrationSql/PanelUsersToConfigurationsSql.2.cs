namespace ValbeLia.MigrationSql;

/// <summary>
/// Dialect-specific SQL for the InitialPanelUsersToConfigurations migration: panel users
/// move from one global set to one copy per audio network configuration. Plain raw
/// statements, run in order by the caller.
///
/// The "Panel users" owner sentinel is 0. When no audio network configuration exists yet
/// but panel users do, a network named "Panel users" is seeded first so the users have
/// somewhere to go.
/// </summary>
public static class PanelUsersToConfigurationsSql
{
    /// <summary>
    /// Every user column except the surrogate Id and AudioNetworkConfigurationModelId. Up copies
    /// these, so a new WebPanelUser column must be added here or the copies lose it.
    /// </summary>
    private const string UserColumns =
        "UserId, DisplayName, PasswordIsReset, ResetPending, ResetToken, CreatedAt, " +
        "PasswordHash, AuthGeneration, AllowEmptyPassword, LastLoginAt";

    /// <summary>
    /// Forward steps. MySQL needs FROM DUAL for a table-less SELECT with a WHERE clause.
    /// </summary>
    public static string[] Up(SqlDialect dialect)
    {
        // SQLite and SQL Server accept a table-less SELECT with WHERE, so only MySQL gets the
        // suffix.
        var tail = dialect == SqlDialect.MySql ? " FROM DUAL" : "";
        // The order matters. The network must be seeded before the cross join, or with no
        // configurations no copies are made. Links must be re-pointed before the owner-0 rows are
        // deleted. For example, 3 users and 2 configurations give 6 copies, and then the 3
        // originals are deleted.
        return new[]
        {
            // Roles take the configuration of the instance network they were linked to.
            "UPDATE WebPanelRole SET AudioNetworkConfigurationModelId = (SELECT j.AudioNetworkConfigurationModelId FROM QuameniaInstanceAudioNetworkConfiguration j WHERE j.Id = WebPanelRole.QuameniaInstanceAudioNetworkConfigurationModelId)",

            "INSERT INTO AudioNetworkConfiguration (Name, IntrameshEnabled) " +
            "SELECT 'Panel users', 0" + tail + " " +
            "WHERE NOT EXISTS (SELECT 1 FROM AudioNetworkConfiguration) " +
            "AND EXISTS (SELECT 1 FROM WebPanelUser)",

            "INSERT INTO WebPanelUser " +
            "(AudioNetworkConfigurationModelId, " + UserColumns + ") " +
            "SELECT c.Id, u.UserId, u.DisplayName, u.PasswordIsReset, u.ResetPending, u.ResetToken, u.CreatedAt, " +
            "u.PasswordHash, u.AuthGeneration, u.AllowEmptyPassword, u.LastLoginAt " +
            "FROM WebPanelUser u CROSS JOIN AudioNetworkConfiguration c " +
            $"WHERE u.AudioNetworkConfigurationModelId = 0",

            // Re-point each role link to the user's copy in the role's configuration.
            "UPDATE WebPanelUserRole SET WebPanelUserId = " +
            "(SELECT nu.Id FROM WebPanelUser nu, WebPanelUser ou, WebPanelRole r " +
            "WHERE ou.Id = WebPanelUserRole.WebPanelUserId AND r.Id = WebPanelUserRole.WebPanelRoleId " +
            "AND nu.UserId = ou.UserId AND nu.AudioNetworkConfigurationModelId = r.AudioNetworkConfigurationModelId) " +
            "WHERE WebPanelUserId IN (SELECT x.Id FROM (SELECT Id FROM WebPanelUser WHERE AudioNetworkConfigurationModelId = 0) x)",

            "DELETE FROM WebPanelUser WHERE AudioNetworkConfigurationModelId = 0",
        };
    }

    /// <summary>
    /// Reverse steps: per-configuration copies of a user are folded back by UserId via
    /// MIN(Id) and the links re-keyed. A seeded "Panel users" network is not removed.
    /// </summary>
    public static string[] Down(SqlDialect dialect) => new[]
    {
        "DELETE FROM WebPanelRole WHERE QuameniaInstanceAudioNetworkConfigurationModelId IS NULL",

        // Users that existed in more than one configuration were copied once per
        // configuration; fold their assignments onto the lowest surrogate before dedup.
        "UPDATE WebPanelUserRole SET WebPanelUserId = " +
        "(SELECT MIN(k.Id) FROM WebPanelUser k, WebPanelUser u " +
        "WHERE u.Id = WebPanelUserRole.WebPanelUserId AND k.UserId = u.UserId)",
        "DELETE FROM WebPanelUserRole WHERE Id NOT IN " +
        "(SELECT x.Id FROM (SELECT MIN(Id) AS Id FROM WebPanelUserRole GROUP BY WebPanelUserId, WebPanelRoleId) x)",
        "DELETE FROM WebPanelUser WHERE Id NOT IN " +
        "(SELECT x.Id FROM (SELECT MIN(Id) AS Id FROM WebPanelUser GROUP BY UserId) x)",
    };
}
