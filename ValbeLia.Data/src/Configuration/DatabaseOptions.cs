/*
 * Options bound from the Database section: the provider (Sqlite when unset), the Sqlite file name
 * and folder, and the MySQL server version.
 */
namespace ValbeLia.Configuration;

public enum DatabaseProvider
{
    Sqlite = 0,
    SqlServer = 1,
    MySql = 2
}

public class DatabaseOptions
{
    public const string SectionName = "Database";

    public DatabaseProvider Provider { get; set; } = DatabaseProvider.Sqlite;
    public bool FailInsteadOfSqliteFallback { get; set; }
    /// <summary>
    /// These start as new instances, so the nested settings are non-null even when the section
    /// omits them.
    /// </summary>
    public SqliteDatabaseOptions Sqlite { get; set; } = new();
    public MySqlDatabaseOptions MySql { get; set; } = new();
}

public class SqliteDatabaseOptions
{
    public string DbFileName { get; set; } = "QuameniaAudio.db";
    public string DbPath { get; set; } = "database";
}

public class MySqlDatabaseOptions
{
    public string ServerVersion { get; set; } = "8.0.36";
}
