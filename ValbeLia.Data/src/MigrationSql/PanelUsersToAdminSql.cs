/*
 * Merges the per-configuration WebPanelUser rows into one PanelUser per UserId, links each
 * PanelUser to its configurations through ConfigurationPanelUser, and repoints role assignments,
 * core state and key targets to the new rows; Down rebuilds WebPanelUser from the links. The
 * dialect helpers supply the GUID, tag-merging and length-check fragments that the statements
 * embed. The PanelUser insert must run before every statement that matches on p.Username =
 * u.UserId.
 */
namespace ValbeLia.MigrationSql;

public static class PanelUsersToAdminSql
{
    /// <summary>
    /// SQLite has no GUID function, so random bytes are hex-encoded in groups of 4, 2, 2, 2 and 6
    /// bytes, giving 8-4-4-4-12 hex digits joined by dashes.
    /// </summary>
    private static string NewGuid(SqlDialect dialect) => dialect switch
    {
        SqlDialect.SqlServer => "NEWID()",
        SqlDialect.MySql => "UUID()",
        _ => "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))"
    };

    /// <summary>
    /// Tag lists are JSON arrays; joining the dropped duplicates means stripping
    /// their brackets and concatenating inside one outer pair of brackets.
    /// </summary>
    private static string TagUnion(SqlDialect dialect) => dialect switch
    {
        SqlDialect.SqlServer =>
            "(SELECT '[' + STRING_AGG(CAST(SUBSTRING(t.Tags, 2, LEN(t.Tags) - 2) AS nvarchar(max)), ',') + ']' " +
            "FROM WebPanelUser t WHERE t.UserId = f.UserId AND t.Tags IS NOT NULL AND LEN(t.Tags) > 2)",
        SqlDialect.MySql =>
            "(SELECT CONCAT('[', GROUP_CONCAT(SUBSTRING(t.Tags, 2, CHAR_LENGTH(t.Tags) - 2) SEPARATOR ','), ']') " +
            "FROM WebPanelUser t WHERE t.UserId = f.UserId AND t.Tags IS NOT NULL AND CHAR_LENGTH(t.Tags) > 2)",
        _ =>
            "(SELECT '[' || group_concat(substr(t.Tags, 2, length(t.Tags) - 2), ',') || ']' " +
            "FROM WebPanelUser t WHERE t.UserId = f.UserId AND t.Tags IS NOT NULL AND length(t.Tags) > 2)"
    };

    /// <summary>
    /// The Down writes the consolidated tags back into Tags(2000), which the
    /// merge may have grown past it - those are set to NULL.
    /// </summary>
    private static string Truncated(SqlDialect dialect, string column, int length) => dialect switch
    {
        SqlDialect.SqlServer => "CASE WHEN LEN(" + column + ") > " + length + " THEN NULL ELSE " + column + " END",
        SqlDialect.MySql => "CASE WHEN CHAR_LENGTH(" + column + ") > " + length + " THEN NULL ELSE " + column + " END",
        _ => "CASE WHEN length(" + column + ") > " + length + " THEN NULL ELSE " + column + " END"
    };

    public static string[] Up(SqlDialect dialect)
    {
        var statements = new List<string>();
        // MySQL cuts GROUP_CONCAT results at group_concat_max_len, so the session limit is raised
        // to 1048576 before the tag union runs.
        if (dialect == SqlDialect.MySql)
            statements.Add("SET SESSION group_concat_max_len = 1048576");

        // Creates one PanelUser per UserId from the row with the lowest Id. Tags from all rows of
        // that UserId are merged, so ["a"] and ["b","c"] give ["a","b","c"], and rows holding only
        // [] or NULL give NULL. The password hash is cleared, and NeedsSetup is 1 when AuthSource
        // is 0. CreatedAt is the earliest value and LastLoginAt the latest across the merged rows.
        statements.AddRange(new[]
        {
            "INSERT INTO PanelUser (Id, Username, DisplayName, Tags, AuthSource, " +
            "AllowEmptyPassword, PasswordHash, PasswordChangedAt, ResetCode, NeedsSetup, " +
            "CreatedAt, LastLoginAt) " +
            "SELECT " + NewGuid(dialect) + ", f.UserId, f.DisplayName, " + TagUnion(dialect) + ", " +
            "f.AuthSource, f.AllowEmptyPassword, NULL, NULL, NULL, " +
            "CASE WHEN f.AuthSource = 0 THEN 1 ELSE 0 END, " +
            "(SELECT MIN(c.CreatedAt) FROM WebPanelUser c WHERE c.UserId = f.UserId), " +
            "(SELECT MAX(s.LastLoginAt) FROM WebPanelUserCoreState s, WebPanelUser o WHERE o.Id = s.WebPanelUserId AND o.UserId = f.UserId) " +
            "FROM WebPanelUser f WHERE f.Id IN (SELECT x.Id FROM (SELECT MIN(Id) AS Id FROM WebPanelUser GROUP BY UserId) x)"
        });

        if (dialect == SqlDialect.Sqlite)
        {
            // On SQLite each WebPanelUser row becomes a link with the same Id, so WebPanelUserRole
            // rows already point at a matching link and need no update.
            statements.Add(
                "INSERT INTO ConfigurationPanelUser (Id, AudioNetworkConfigurationModelId, PanelUserId) " +
                "SELECT u.Id, u.AudioNetworkConfigurationModelId, p.Id FROM WebPanelUser u, PanelUser p WHERE p.Username = u.UserId");
        }
        else
        {
            // Here links get fresh Ids, one per configuration and user, so the next update points
            // each role assignment at the link for its old user's name and configuration.
            statements.Add(
                "INSERT INTO ConfigurationPanelUser (AudioNetworkConfigurationModelId, PanelUserId) " +
                "SELECT DISTINCT u.AudioNetworkConfigurationModelId, p.Id FROM WebPanelUser u, PanelUser p WHERE p.Username = u.UserId");
            statements.Add(
                "UPDATE WebPanelUserRole SET WebPanelUserId = " +
                "(SELECT l.Id FROM ConfigurationPanelUser l, PanelUser p, WebPanelUser u WHERE " +
                "u.Id = WebPanelUserRole.WebPanelUserId AND p.Username = u.UserId AND l.PanelUserId = p.Id AND " +
                "l.AudioNetworkConfigurationModelId = u.AudioNetworkConfigurationModelId)");
        }

        // Core state moves to PanelUser first, which can leave several rows for one user and
        // instance; the delete then keeps the lowest Id of each pair. Key targets that named a
        // WebPanelUser get the PanelUser with the same name.
        statements.AddRange(new[]
        {
            "UPDATE WebPanelUserCoreState SET PanelUserId = " +
            "(SELECT p.Id FROM PanelUser p, WebPanelUser u WHERE u.Id = WebPanelUserCoreState.WebPanelUserId AND p.Username = u.UserId)",
            "DELETE FROM WebPanelUserCoreState WHERE Id NOT IN (SELECT x.Id FROM (SELECT MIN(Id) AS Id FROM WebPanelUserCoreState GROUP BY PanelUserId, AtherInstanceModelId) x)",
            "UPDATE WebPanelRoleKeyTarget SET PanelUserId = " +
            "(SELECT p.Id FROM PanelUser p, WebPanelUser u WHERE u.Id = WebPanelRoleKeyTarget.WebPanelUserModelId AND p.Username = u.UserId) WHERE WebPanelUserModelId IS NOT NULL"
        });

        return statements.ToArray();
    }

    /// <summary>
    /// WebPanelUser is rebuilt from PanelUser across the links' configurations.
    /// </summary>
    public static string[] Down(SqlDialect dialect) => new[]
    {
        "INSERT INTO WebPanelUser (AudioNetworkConfigurationModelId, UserId, DisplayName, CreatedAt, AllowEmptyPassword, AuthSource, Tags) " +
        "SELECT l.AudioNetworkConfigurationModelId, p.Username, p.DisplayName, p.CreatedAt, p.AllowEmptyPassword, p.AuthSource, " + Truncated(dialect, "p.Tags", 2000) + " " +
        "FROM ConfigurationPanelUser l, PanelUser p WHERE p.Id = l.PanelUserId",
        "UPDATE WebPanelUserRole SET ConfigurationPanelUserId = " +
        "(SELECT w.Id FROM WebPanelUser w, ConfigurationPanelUser l, PanelUser p WHERE l.Id = WebPanelUserRole.ConfigurationPanelUserId AND p.Id = l.PanelUserId AND " +
        "w.UserId = p.Username AND w.AudioNetworkConfigurationModelId = l.AudioNetworkConfigurationModelId)",
        "UPDATE WebPanelUserCoreState SET WebPanelUserId = COALESCE((SELECT MIN(w.Id) FROM WebPanelUser w, PanelUser p WHERE p.Id = WebPanelUserCoreState.PanelUserId AND w.UserId = p.Username), 0)",
        "DELETE FROM WebPanelUserCoreState WHERE WebPanelUserId = 0",
        "UPDATE WebPanelRoleKeyTarget SET WebPanelUserModelId = " +
        "(SELECT MIN(w.Id) FROM WebPanelUser w, PanelUser p, WebPanelRoleKey k, WebPanelRole r WHERE p.Id = WebPanelRoleKeyTarget.PanelUserId AND " +
        "w.UserId = p.Username AND k.Id = WebPanelRoleKeyTarget.WebPanelRoleKeyId AND r.Id = k.WebPanelRoleId AND w.AudioNetworkConfigurationModelId = r.AudioNetworkConfigurationModelId) WHERE PanelUserId IS NOT NULL",
        "DELETE FROM WebPanelRoleKeyTarget WHERE PanelUserId IS NOT NULL AND WebPanelUserModelId IS NULL"
    };
}
