/*
 * Builds AppDbContext for EF Core design-time tools. The provider and connection string come from
 * the DATABASE_PROVIDER and DOTNET_CONNECTION_STRING environment variables. They are loaded into
 * an in-memory configuration that uses the app's keys and are run through
 * DatabaseConnectionStringResolver. The resolved string then goes to that provider's EF setup,
 * along with the provider's migrations assembly, and the context gets a null logger.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Configuration;

namespace ValbeLia.DesignTime;

public class AppDbContextFactory : IDesignTimeDbContextFactory<AppDbContext>
{
    public AppDbContext CreateDbContext(string[] args)
    {
        var provider = Environment.GetEnvironmentVariable("DATABASE_PROVIDER")
            ?? DatabaseProvider.Sqlite.ToString();
        var connectionString = Environment.GetEnvironmentVariable("DOTNET_CONNECTION_STRING");

        // Parsing ignores case, so sqlserver or MYSQL are accepted. Numeric strings also parse, so
        // an undefined value such as 7 passes here but later throws in the switch's default case.
        if (!Enum.TryParse<DatabaseProvider>(provider, true, out var databaseProvider))
        {
            throw new InvalidOperationException(
                $"Invalid DATABASE_PROVIDER '{provider}'. Use Sqlite, SqlServer, or MySql.");
        }

        // The raw provider text is stored, not the parsed enum, and a missing connection string is
        // stored as empty so the resolver treats it as blank.
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Database:Provider"] = provider,
                ["ConnectionStrings:DefaultConnection"] = connectionString ?? string.Empty,
                ["Database:Sqlite:DbFileName"] = "QuameniaAudio.db",
                ["Database:Sqlite:DbPath"] = "database",
                ["Database:MySql:ServerVersion"] = "8.0.36"
            })
            .Build();

        // The fallback instance covers a null bind result, so the resolver always receives
        // options.
        var dbOptions = configuration.GetSection(DatabaseOptions.SectionName).Get<DatabaseOptions>() ?? new DatabaseOptions();
        // Only used for Sqlite without a connection string, giving
        // <temp>/quamenia-admin/database/QuameniaAudio.db.
        var tempRoot = Path.Combine(Path.GetTempPath(), "quamenia-admin");
        // No protected string is passed, so for SqlServer or MySql a missing
        // DOTNET_CONNECTION_STRING throws here.
        var resolvedConnectionString = DatabaseConnectionStringResolver.Resolve(configuration, dbOptions, tempRoot);

        var optionsBuilder = new DbContextOptionsBuilder<AppDbContext>();
        // The switch uses the enum parsed from the environment variable; dbOptions.Provider is
        // read only by the resolver.
        switch (databaseProvider)
        {
            case DatabaseProvider.Sqlite:
                optionsBuilder.UseSqlite(resolvedConnectionString, b =>
                    b.MigrationsAssembly(DatabaseMigrationAssemblies.Sqlite));
                break;
            case DatabaseProvider.SqlServer:
                optionsBuilder.UseSqlServer(resolvedConnectionString, b =>
                    b.MigrationsAssembly(DatabaseMigrationAssemblies.SqlServer));
                break;
            case DatabaseProvider.MySql:
                // The version here is always 8.0.36, because the in-memory configuration fixes it.
                optionsBuilder.UseMySql(
                    resolvedConnectionString,
                    ParseMySqlServerVersion(dbOptions.MySql.ServerVersion),
                    b => b.MigrationsAssembly(DatabaseMigrationAssemblies.MySql));
                break;
            default:
                throw new InvalidOperationException($"Unsupported database provider: {databaseProvider}");
        }

        // NullLogger discards any logging from the context during tooling runs.
        return new AppDbContext(optionsBuilder.Options, NullLogger<AppDbContext>.Instance);
    }

    /// <summary>
    /// Parses the configured version directly so design-time tooling
    /// (dotnet-ef and friends) does not need to contact the server to detect it.
    /// </summary>
    private static ServerVersion ParseMySqlServerVersion(string? serverVersion)
    {
        // A blank version fails early with a message that names the configuration key.
        if (string.IsNullOrWhiteSpace(serverVersion))
        {
            throw new InvalidOperationException(
                "Database:MySql:ServerVersion is required when Database:Provider is MySql.");
        }

        // Only these three exception types are rewrapped, with the bad value and an example
        // format, keeping the original as the inner exception; other exceptions propagate
        // unchanged.
        try
        {
            return ServerVersion.Parse(serverVersion);
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException or InvalidOperationException)
        {
            throw new InvalidOperationException(
                $"Database:MySql:ServerVersion '{serverVersion}' is not a valid MySQL/MariaDB version " +
                "(expected something like '8.0.36' or '10.11.2-mariadb').",
                ex);
        }
    }
}
