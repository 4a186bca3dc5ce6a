/*
 * Generates the SQL that moves the older login, domain and directory-group tables and the panel
 * directory settings into the admin user, admin group, permission and directory server tables, and
 * back again. The private helpers return dialect-specific fragments that Up splices into its
 * statements. The statements run in array order, and later ones read rows that earlier ones
 * inserted: group members need the AdminUser rows, and permissions, mappings and grants need the
 * AdminGroup rows.
 */
namespace ValbeLia.MigrationSql;

public static class IdentitySql
{
    /// <summary>
    /// Joins expressions with the dialect's concatenation: + on SQL Server, CONCAT(...) on MySQL
    /// and || elsewhere, so 'a' and u.Host become CONCAT('a', u.Host) on MySQL.
    /// </summary>
    private static string Concat(SqlDialect dialect, params string[] parts) =>
        dialect switch
        {
            SqlDialect.SqlServer => string.Join(" + ", parts),
            SqlDialect.MySql => "CONCAT(" + string.Join(", ", parts) + ")",
            _ => string.Join(" || ", parts)
        };

    /// <summary>
    /// SQL Server cannot apply MAX to a bit column, so the flag is cast to int first; the grouped
    /// result is the largest value, so it is set when any row in the group is set.
    /// </summary>
    private static string Flag(SqlDialect dialect, string column) =>
        dialect == SqlDialect.SqlServer ? "MAX(CAST(" + column + " AS int))" : "MAX(" + column + ")";

    /// <summary>
    /// SQLite has no LEFT function, so substr from position 1 takes the same first 200 characters.
    /// </summary>
    private static string Left200(SqlDialect dialect, string expression) =>
        dialect != SqlDialect.Sqlite ? "LEFT(" + expression + ", 200)" : "substr(" + expression + ", 1, 200)";

    /// <summary>
    /// Turns a group named administrators, in any letter case, into 'Administrators (directory)';
    /// the group insert and both joins back to AdminGroup use this same expression, so the renamed
    /// groups are still matched.
    /// </summary>
    private static string GroupName(string column) =>
        "CASE WHEN LOWER(" + column + ") = 'administrators' THEN 'Administrators (directory)' ELSE " + column + " END";

    /// <summary>
    /// Stacks both panel directory tables with UNION ALL under the alias u, so the same settings
    /// held in either table fall into one group.
    /// </summary>
    private static string PanelDirectories(string columns) =>
        "(SELECT " + columns + " FROM WebPanelDirectory UNION ALL SELECT " + columns + " FROM WebPanelInstanceDirectory) u";

    public static string[] Up(SqlDialect dialect)
    {
        // Each Login becomes a local user of Kind 0, with its stored password in PasswordHash, and
        // every local user joins group 1. Each Domain row becomes an admin directory server whose
        // SortOrder is its old Id. Groups are merged case-insensitively, with MIN choosing one
        // spelling, and keep only their highest positive access level per section. Panel
        // directories sharing Host and BaseDn, or Entra tenant and client, fold into one server
        // each, with Transport raised by one and names cut to 200 characters.
        var portable = new[]
        {
            "INSERT INTO AdminUser (Kind, UserName, PasswordHash, Disabled) " +
            "SELECT 0, UserName, Password, 0 FROM Login",
            "INSERT INTO AdminGroupMember (AdminGroupId, PrincipalKind, PrincipalId) " +
            "SELECT 1, 0, Id FROM AdminUser WHERE Kind = 0",
            "INSERT INTO DirectoryServer (Name, Kind, Enabled, UseForAdmin, UseForPanelUsers, SortOrder, Domain, Host, Port, Transport, BaseDn, NestedGroups, SessionHours) " +
            "SELECT Domain, 0, 1, 1, 0, Id, Domain, LdapServerIp, LdapServerPort, 0, BaseDn, 1, 12 FROM Domain",
            "INSERT INTO AdminGroup (Name, IsAdministrators) " +
            "SELECT MIN(" + GroupName("GroupName") + "), 0 FROM ActiveDirectoryGroup GROUP BY LOWER(" + GroupName("GroupName") + ")",
            "INSERT INTO AdminGroupPermission (AdminGroupId, Section, AccessLevel) " +
            "SELECT g.Id, a.Section, MAX(a.AccessLevel) FROM ActiveDirectoryGroup a " +
            "JOIN AdminGroup g ON LOWER(g.Name) = LOWER(" + GroupName("a.GroupName") + ") " +
            "WHERE a.AccessLevel > 0 AND g.IsAdministrators = 0 GROUP BY g.Id, a.Section",
            "INSERT INTO AdminGroupDirectoryMapping (AdminGroupId, DirectoryServerId, ExternalGroup) " +
            "SELECT DISTINCT g.Id, NULL, a.GroupName FROM ActiveDirectoryGroup a " +
            "JOIN AdminGroup g ON LOWER(g.Name) = LOWER(" + GroupName("a.GroupName") + ") WHERE g.IsAdministrators = 0",
            "INSERT INTO PartitionGrant (PartitionId, PrincipalKind, PrincipalId, OverridePermissions) " +
            "SELECT 1, 1, Id, 0 FROM AdminGroup WHERE IsAdministrators = 0",
            "INSERT INTO DirectoryServer (Name, Kind, Enabled, UseForAdmin, UseForPanelUsers, SortOrder, Domain, Host, Port, Transport, CaCertificatePem, BaseDn, BindFormat, UserFilter, NestedGroups, SessionHours) " +
            "SELECT " + Left200(dialect, Concat(dialect, "'Panel directory '", "u.Host")) + ", MAX(u.Kind), " +
            Flag(dialect, "u.Enabled") + ", 0, 1, 100, MAX(u.Domain), u.Host, MAX(u.Port), MAX(u.Transport) + 1, " +
            "MAX(u.CaCertificatePem), u.BaseDn, MAX(u.BindFormat), MAX(u.UserFilter), " +
            Flag(dialect, "u.NestedGroups") + ", MAX(u.SessionHours) FROM " +
            PanelDirectories("Enabled, Kind, Domain, Host, Port, Transport, CaCertificatePem, BaseDn, BindFormat, UserFilter, NestedGroups, SessionHours, EntraEnabled, EntraTenantId, EntraClientId, EntraAuthorityHost, EntraSessionHours") +
            " WHERE u.Host <> '' AND u.BaseDn <> '' GROUP BY u.Host, u.BaseDn",
            "INSERT INTO DirectoryServer (Name, Kind, Enabled, UseForAdmin, UseForPanelUsers, SortOrder, Domain, Host, Port, Transport, BaseDn, NestedGroups, SessionHours, TenantId, ClientId, AuthorityHost) " +
            "SELECT " + Left200(dialect, Concat(dialect, "'Microsoft Entra '", "u.EntraTenantId")) + ", 2, " +
            Flag(dialect, "u.EntraEnabled") + ", 0, 1, 200, '', '', 0, 1, '', 1, MAX(u.EntraSessionHours), " +
            "u.EntraTenantId, u.EntraClientId, MAX(u.EntraAuthorityHost) FROM " +
            PanelDirectories("Enabled, Kind, Domain, Host, Port, Transport, CaCertificatePem, BaseDn, BindFormat, UserFilter, NestedGroups, SessionHours, EntraEnabled, EntraTenantId, EntraClientId, EntraAuthorityHost, EntraSessionHours") +
            " WHERE u.EntraTenantId IS NOT NULL AND u.EntraTenantId <> '' AND u.EntraClientId IS NOT NULL AND u.EntraClientId <> '' " +
            "GROUP BY u.EntraTenantId, u.EntraClientId"
        };
        return portable;
    }

    /// <summary>
    /// Rebuilds the old tables: group 1 as the local administrator group, logins from local users
    /// that have a hash, domains from admin directory servers not of Kind 2, and one group row per
    /// mapping and permission pair of the same admin group.
    /// </summary>
    public static string[] Down(SqlDialect dialect) => new[]
    {
        "INSERT INTO LocalUserGroup (GroupId, GroupName) VALUES (1, 'Local Administrator')",
        "INSERT INTO Login (UserName, Password, GroupId) " +
        "SELECT UserName, PasswordHash, 1 FROM AdminUser WHERE Kind = 0 AND PasswordHash IS NOT NULL",
        "INSERT INTO Domain (Domain, LdapServerIp, LdapServerPort, BaseDn) " +
        "SELECT Domain, Host, Port, BaseDn FROM DirectoryServer WHERE UseForAdmin = 1 AND Kind <> 2",
        "INSERT INTO ActiveDirectoryGroup (GroupName, AccessLevel, Section) " +
        "SELECT m.ExternalGroup, p.AccessLevel, p.Section FROM AdminGroupDirectoryMapping m " +
        "JOIN AdminGroupPermission p ON p.AdminGroupId = m.AdminGroupId"
    };
}
