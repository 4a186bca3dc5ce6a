/*
 * Options bound from the "Database" section: the provider (Sqlite by default), SQLite file
 * settings and the MySQL server version; nested objects start non-null, so an absent subsection
 * keeps its defaults.
 */
namespace ValbeLia.Configuration;

public enum DatabaseProvider
{
    Sqlite,
    SqlServer,
    MySql,
}

public class DatabaseOptions
{
    public const string SectionName = "Database";

    public DatabaseProvider Provider { get; set; } = DatabaseProvider.Sqlite;
    public SqliteDatabaseOptions Sqlite { get; set; } = new();
    public MySqlDatabaseOptions MySql { get; set; } = new();
}

public class SqliteDatabaseOptions
{
    /// <summary>
    /// When no connection string is set, DatabaseConnectionStringResolver joins these under the
    /// application data path, e.g. &lt;base&gt;/database/QuameniaAudio.db.
    /// </summary>
    public string DbFileName { get; set; } = "QuameniaAudio.db";
    public string DbPath { get; set; } = "database";
}

public class MySqlDatabaseOptions
{
    /// <summary>e.g. 8.0.36 or 10.11.2-mariadb (parsed to EF ServerVersion).</summary>
    public string ServerVersion { get; set; } = "8.0.36";
}
