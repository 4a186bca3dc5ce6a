/*
 * Pairs a database provider with its connection string, which defaults to empty.
 */
namespace ValbeLia.Configuration;

public sealed class StoredDatabaseConnection
{
    public DatabaseProvider Provider { get; set; }
    public string ConnectionString { get; set; } = "";
}
