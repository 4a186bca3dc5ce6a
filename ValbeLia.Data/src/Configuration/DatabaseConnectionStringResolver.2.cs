using Microsoft.Extensions.Configuration;

namespace ValbeLia.Configuration;

/// <summary>
/// Shared connection-string resolution for the application and dotnet ef design time.
/// </summary>
public static class DatabaseConnectionStringResolver
{
    /// <summary>
    /// The name under ConnectionStrings that is looked up first.
    /// </summary>
    public const string DefaultConnectionName = "DefaultConnection";

    /// <summary>
    /// Prefers ConnectionStrings:DefaultConnection, then a protected connection string
    /// when one is given, then for SQLite the DbFileName + DbPath settings under the
    /// application data path.
    /// </summary>
    public static string Resolve(
        IConfiguration configuration,
        DatabaseOptions dbOptions,
        string applicationDataBasePath,
        string? protectedConnectionString = null)
    {
        // Order of precedence: the explicit string, then the protected string, then (SQLite only)
        // a file path. Otherwise Resolve throws.
        var explicitConnectionString = configuration.GetConnectionString(DefaultConnectionName);
        if (string.IsNullOrWhiteSpace(explicitConnectionString) &&
            !string.IsNullOrWhiteSpace(protectedConnectionString))
        {
            // Used only when no explicit string is set; the explicit one always wins.
            return protectedConnectionString!;
        }

        // For SQLite, fall back to DbFileName + DbPath if no explicit connection string is set.
        if (dbOptions.Provider == DatabaseProvider.Sqlite && string.IsNullOrWhiteSpace(explicitConnectionString))
        {
            // Top-level DbFileName and DbPath keys override the Database:Sqlite options.
            var dbFileName = configuration.GetValue<string>("DbFileName") ?? dbOptions.Sqlite.DbFileName;
            var dbPath = configuration.GetValue<string>("DbPath") ?? dbOptions.Sqlite.DbPath;
            // Path.Join does not discard the earlier parts when a later part is rooted.
            var dbFullPath = Path.Join(applicationDataBasePath, dbPath, dbFileName);
            return $"Data Source={dbFullPath}";
        }

        if (string.IsNullOrWhiteSpace(explicitConnectionString))
        {
            // SQL Server and MySQL have no file fallback, so a missing string is a hard error.
            throw new InvalidOperationException(
                $"ConnectionStrings:{DefaultConnectionName} is required when Database:Provider is {dbOptions.Provider}.");
        }

        return explicitConnectionString;
    }
}
