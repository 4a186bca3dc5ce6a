/*
 * Builds an AppDbContext for dotnet ef tooling from two environment variables. The provider name
 * is parsed first. The raw text, the connection string and the default SQLite and MySQL settings
 * then go into an in-memory configuration. That configuration is bound back to DatabaseOptions and
 * passed to DatabaseConnectionStringResolver. The resolved string and the provider's own
 * migrations assembly then configure the options builder, and MySQL also needs a parsed server
 * version.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Configuration;

namespace ValbeLia.DesignTime;

/// <summary>
/// Design-time entry point for dotnet ef. The provider comes from the DATABASE_PROVIDER
/// environment variable (Sqlite by default) and the connection string from
/// DOTNET_CONNECTION_STRING; each provider has its own migrations assembly.
/// </summary>
public class AppDbContextFactory : IDesignTimeDbContextFactory<AppDbContext>
{
    public AppDbContext CreateDbContext(string[] args)
    {
        // Only an unset variable falls back to "Sqlite"; an empty value still reaches TryParse and
        // fails there.
        var providerText = Environment.GetEnvironmentVariable("DATABASE_PROVIDER")
                           ?? DatabaseProvider.Sqlite.ToString();
        var connectionString = Environment.GetEnvironmentVariable("DOTNET_CONNECTION_STRING");

        // ignoreCase lets "sqlserver" match SqlServer; numeric text such as "7" also parses, to an
        // undefined value that ends in the switch's default branch.
        if (!Enum.TryParse<DatabaseProvider>(providerText, ignoreCase: true, out var provider))
        {
            throw new InvalidOperationException(
                $"Invalid DATABASE_PROVIDER '{providerText}'. Use Sqlite, SqlServer, or MySql.");
        }

        // An unset DOTNET_CONNECTION_STRING becomes empty, which the resolver treats as absent:
        // SQLite then falls back to the file settings, while SqlServer and MySql throw.
        var configRoot = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                [$"{DatabaseOptions.SectionName}:Provider"] = providerText,
                [$"ConnectionStrings:{DatabaseConnectionStringResolver.DefaultConnectionName}"] = connectionString ?? string.Empty,
                [$"{DatabaseOptions.SectionName}:Sqlite:DbFileName"] = new SqliteDatabaseOptions().DbFileName,
                [$"{DatabaseOptions.SectionName}:Sqlite:DbPath"] = new SqliteDatabaseOptions().DbPath,
                [$"{DatabaseOptions.SectionName}:MySql:ServerVersion"] = new MySqlDatabaseOptions().ServerVersion,
            })
            .Build();

        var sqlite = configRoot.GetSection(DatabaseOptions.SectionName).Get<DatabaseOptions>() ?? new DatabaseOptions();
        // With no explicit string, the SQLite file resolves under the temp directory, for example
        // <temp>/quamenia-admin/database/QuameniaAudio.db.
        var resolvedConnectionString = DatabaseConnectionStringResolver.Resolve(
            configRoot,
            sqlite,
            Path.Combine(Path.GetTempPath(), "quamenia-admin"));

        var contextOptionsBuilder = new DbContextOptionsBuilder<AppDbContext>();

        switch (provider)
        {
            case DatabaseProvider.Sqlite:
                // Each provider is paired with its own migrations assembly constant, so migrations
                // are added to and read from the matching project.
                contextOptionsBuilder.UseSqlite(resolvedConnectionString,
                    b => b.MigrationsAssembly(DatabaseMigrationAssemblies.Sqlite));
                break;
            case DatabaseProvider.SqlServer:
                contextOptionsBuilder.UseSqlServer(resolvedConnectionString,
                    b => b.MigrationsAssembly(DatabaseMigrationAssemblies.SqlServer));
                break;
            case DatabaseProvider.MySql:
                // The version here is always the MySqlDatabaseOptions default, because the
                // in-memory configuration supplies no other value.
                contextOptionsBuilder.UseMySql(
                    resolvedConnectionString,
                    ParseMySqlServerVersion(sqlite.MySql.ServerVersion),
                    b => b.MigrationsAssembly(DatabaseMigrationAssemblies.MySql));
                break;
            default:
                throw new InvalidOperationException($"Unsupported database provider: {provider}");
        }

        // NullLogger gives the context a logger without any logging setup being needed at design
        // time.
        return new AppDbContext(contextOptionsBuilder.Options, NullLogger<AppDbContext>.Instance);
    }

    /// <param name="serverVersion">e.g. 8.0.36 or 10.11.2-mariadb</param>
    private static ServerVersion ParseMySqlServerVersion(string serverVersion)
    {
        // Blank text is rejected before parsing so the error names the configuration key.
        if (string.IsNullOrWhiteSpace(serverVersion))
        {
            throw new InvalidOperationException(
                $"Database:MySql:ServerVersion is required when Database:Provider is MySql.");
        }

        try
        {
            return ServerVersion.Parse(serverVersion);
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException or InvalidOperationException)
        {
            // Only these three exception types are rewrapped, with the bad value in the message
            // and the original kept as the inner exception; any other type propagates unchanged.
            throw new InvalidOperationException(
                $"Database:MySql:ServerVersion '{serverVersion}' is not a valid MySQL/MariaDB version " +
                $"(expected something like '8.0.36' or '10.11.2-mariadb').", ex);
        }
    }
}
