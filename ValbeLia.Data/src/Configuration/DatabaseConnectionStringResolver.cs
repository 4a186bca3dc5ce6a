/*
 * Picks the database connection string for the configured provider. A non-blank
 * ConnectionStrings:DefaultConnection is returned unchanged. Otherwise the caller's protected
 * string is used if it is non-blank. Failing that, Sqlite gets a file-based string and every other
 * provider throws.
 */
using Microsoft.Extensions.Configuration;

namespace ValbeLia.Configuration;

public static class DatabaseConnectionStringResolver
{
    public const string DefaultConnectionName = "DefaultConnection";

    public static string Resolve(
        IConfiguration configuration,
        DatabaseOptions dbOptions,
        string applicationDataBasePath,
        string? protectedConnectionString = null)
    {
        var connectionString = configuration.GetConnectionString(DefaultConnectionName);

        // This check comes before the provider check, so a protected string also overrides the
        // Sqlite file fallback.
        if (string.IsNullOrWhiteSpace(connectionString) && !string.IsNullOrWhiteSpace(protectedConnectionString))
        {
            return protectedConnectionString;
        }

        if (dbOptions.Provider == DatabaseProvider.Sqlite && string.IsNullOrWhiteSpace(connectionString))
        {
            var dbFileName = configuration.GetValue<string>("DbFileName") ?? dbOptions.Sqlite.DbFileName;
            var dbPath = configuration.GetValue<string>("DbPath") ?? dbOptions.Sqlite.DbPath;
            // Example: with base /data on Linux and default options this gives Data
            // Source=/data/database/QuameniaAudio.db; top-level DbFileName and DbPath keys take
            // precedence over the options.
            var sqlitePath = Path.Join(applicationDataBasePath, dbPath, dbFileName);
            return $"Data Source={sqlitePath}";
        }

        if (string.IsNullOrWhiteSpace(connectionString))
        {
            throw new InvalidOperationException(
                $"ConnectionStrings:{DefaultConnectionName} is required when Database:Provider is {dbOptions.Provider}.");
        }

        return connectionString;
    }
}
