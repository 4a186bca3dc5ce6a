using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using MySqlConnector;
using ValbeLia.Configuration;
using ValbeLia.Drift;
using ValbeLia.Security;
using ValbeLia.Startup;

namespace ValbeLia.Extensions;

public static class DatabaseServiceCollectionExtensions
{
    /// <summary>
    /// How long a single connect probe waits before the configured server is given up on, so
    /// that an unreachable server fails fast instead of holding up startup.
    /// </summary>
    private const int ProbeTimeoutSeconds = 5;

    /// <summary>
    /// Picks the provider the service will actually run on and registers AppDbContext for it; a
    /// server provider whose credentials, connection or migrations fail leaves the service on the
    /// local SQLite database with FallbackReason set.
    /// </summary>
    public static IServiceCollection AddApplicationDatabase(this IServiceCollection services,
        IConfiguration configuration,
        string applicationDataBasePath)
    {
        var dbOptions = configuration.GetSection("Database").Get<DatabaseOptions>()
                        ?? new DatabaseOptions();

        var runtimeState = new DatabaseRuntimeState
        {
            ConfiguredProvider = dbOptions.Provider,
            EffectiveProvider = dbOptions.Provider,
            SetupMarkerPath = Path.Join(applicationDataBasePath, "setup-complete")
        };

        // No logger exists yet this early; the registered store below gets one from the container.
        DatabaseCredentialStore credentialStore = new(applicationDataBasePath, null);

        // A server-hosted provider needs a connection string from somewhere. An explicit
        // ConnectionStrings:DefaultConnection always wins over the stored one.
        string? protectedConnectionString = null;
        string? credentialError = null;

        var hasExplicitConnectionString =
            !string.IsNullOrWhiteSpace(configuration.GetConnectionString("DefaultConnection"));

        // An explicit connection string skips the stored credential entirely, and a SQLite
        // provider never needs one.
        if (IsServerProvider(dbOptions.Provider) && !hasExplicitConnectionString)
        {
            // A stored connection for a different provider counts as unusable rather than being
            // reused.
            if (credentialStore.TryLoad(out var stored) && stored is not null && stored.Provider == dbOptions.Provider)
            {
                protectedConnectionString = stored.ConnectionString;
                runtimeState.CredentialsDecrypted = true;
            }
            else
            {
                // The message depends on whether a stored file exists, so the user can tell a
                // failed decrypt apart from never having entered a connection.
                credentialError = credentialStore.Exists
                    ? $"the stored {dbOptions.Provider} connection could not be used. DPAPI keys are tied " +
                      $"to the machine that wrote them, so a connection copied or restored from another host must be re-entered."
                    : $"no {dbOptions.Provider} connection string has been stored yet.";

                Console.WriteLine($"{dbOptions.Provider} is configured but unusable: {credentialError}");
            }
        }

        var connectionString = ResolveOrFallBack(configuration, dbOptions, applicationDataBasePath,
            protectedConnectionString, credentialError, runtimeState);

        // The connection string is usable but the server it points at may not be. Probe it and
        // drop back to the local database if it cannot be reached or prepared.
        if (IsServerProvider(runtimeState.EffectiveProvider) && runtimeState.CredentialsDecrypted)
        {
            string? probeFailure = null;

            // Connect and prepare the tables once, here, so that everything after this runs
            // against a database that is already known to have its tables.
            Console.WriteLine($"Connecting to the configured {runtimeState.EffectiveProvider} and preparing its tables...");

            bool isMySql = runtimeState.EffectiveProvider == DatabaseProvider.MySql;

            // The probe error reuses the mySqlError variable for both providers; migration only
            // runs once the probe has succeeded.
            if (!(isMySql
                    ? TryProbeMySql(connectionString, out var mySqlError)
                    : TryProbeSqlServer(connectionString, out mySqlError)))
            {
                probeFailure = $"the server could not be reached: {mySqlError}";
            }
            else if (!(isMySql
                    ? TryMigrateMySql(connectionString, dbOptions.MySql.ServerVersion, out var migrationError)
                    : TryMigrateSqlServer(connectionString, out migrationError)))
            {
                probeFailure = $"its tables could not be created or updated: {migrationError}";
            }

            if (probeFailure is not null)
            {
                // Only the effective provider changes; ConfiguredProvider keeps the configured
                // value so that IsFallbackActive and the log can report both.
                runtimeState.EffectiveProvider = DatabaseProvider.Sqlite;
                runtimeState.FallbackReason = $"The local database is being used instead of the configured " +
                                              $"{runtimeState.ConfiguredProvider} because {probeFailure}";

                connectionString = BuildSqliteConnectionString(configuration, dbOptions, applicationDataBasePath);
            }
        }

        if (runtimeState.IsFallbackActive)
        {
            Console.WriteLine($"Database provider configured as {runtimeState.ConfiguredProvider}, " +
                              $"running on {runtimeState.EffectiveProvider}: {runtimeState.FallbackReason}");
        }
        else
        {
            Console.WriteLine($"Database provider configured as: {runtimeState.EffectiveProvider}");
        }

        services.AddSingleton(runtimeState);
        services.AddSingleton(_ => new DatabaseCredentialStore(
            applicationDataBasePath,
            _.GetService<ILogger<DatabaseCredentialStore>>()));

        // The lambda reads runtimeState and connectionString as they stand at the end of startup,
        // so every context later uses the provider settled above.
        services.AddDbContext<AppDbContext>((serviceProvider, options) =>
        {
            // Optional: only added when it has been registered.
            var drift = serviceProvider.GetService<ConfigurationChangeInterceptor>();
            if (drift is not null)
            {
                options.AddInterceptors(drift);
            }

            switch (runtimeState.EffectiveProvider)
            {
                case DatabaseProvider.Sqlite:
                    options.UseSqlite(connectionString,
                        b => b.MigrationsAssembly("ValbeLia.Migrations.Sqlite"));
                    break;
                case DatabaseProvider.SqlServer:
                    options.UseSqlServer(connectionString,
                        b => b.MigrationsAssembly("ValbeLia.Migrations.SqlServer"));
                    break;
                case DatabaseProvider.MySql:
                    // Throws InvalidOperationException when the version setting is empty or
                    // unparsable, and that happens when a context is first configured, not at
                    // startup.
                    options.UseMySql(connectionString,
                        ParseMySqlServerVersion(dbOptions.MySql.ServerVersion),
                        b => b.MigrationsAssembly("ValbeLia.Migrations.MySql"));
                    break;
                default:
                    throw new InvalidOperationException(
                        $"Unsupported database provider: {runtimeState.EffectiveProvider}");
            }
        });

        return services;
    }

    private static string ResolveOrFallBack(IConfiguration configuration,
        DatabaseOptions dbOptions,
        string applicationDataBasePath,
        string? protectedConnectionString,
        string? credentialError,
        DatabaseRuntimeState runtimeState)
    {
        try
        {
            return DatabaseConnectionStringResolver.Resolve(configuration, dbOptions, applicationDataBasePath,
                protectedConnectionString);
        }
        catch (InvalidOperationException exception) when (IsServerProvider(dbOptions.Provider))
        {
            runtimeState.EffectiveProvider = DatabaseProvider.Sqlite;
            runtimeState.FallbackReason = $"The local database is being used instead of the configured " +
                                          $"{dbOptions.Provider} because " + (credentialError ?? exception.Message);
            return BuildSqliteConnectionString(configuration, dbOptions, applicationDataBasePath);
        }
    }

    private static string BuildSqliteConnectionString(IConfiguration configuration, DatabaseOptions dbOptions,
        string applicationDataBasePath)
    {
        // Top-level DbFileName and DbPath settings override the Database:Sqlite section, e.g.
        // DbPath "data" and DbFileName "app.db" give Data Source=<base>/data/app.db.
        var dbFileName = configuration.GetValue<string>("DbFileName") ?? dbOptions.Sqlite.DbFileName;
        var dbPath = configuration.GetValue<string>("DbPath") ?? dbOptions.Sqlite.DbPath;
        return "Data Source=" + Path.Join(applicationDataBasePath, dbPath, dbFileName);
    }

    private static bool IsServerProvider(DatabaseProvider provider) =>
        provider is DatabaseProvider.SqlServer or DatabaseProvider.MySql;

    /// <summary>
    /// Opens a real connection to the MySQL server, without selecting a database.
    /// </summary>
    private static bool TryProbeMySql(string connectionString, out string? error)
    {
        error = null;

        try
        {
            var builder = new MySqlConnectionStringBuilder(connectionString)
            {
                ConnectionTimeout = ProbeTimeoutSeconds,
                // Probe the server rather than the configured database.
                Database = string.Empty,
            };

            using var connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();

            return true;
        }
        catch (Exception exception)
        {
            error = exception.Message;
            return false;
        }
    }

    /// <summary>
    /// Creates this provider's tables if they are missing, using that provider's own migrations
    /// assembly, and applies any that are pending since.
    ///
    /// Returns false on any failure, with <paramref name="error"/> set to the exception message.
    /// </summary>
    private static bool TryMigrateMySql(string connectionString, string serverVersion, out string? error)
    {
        error = null;

        try
        {
            var optionsBuilder = new DbContextOptionsBuilder<AppDbContext>()
                .UseMySql(connectionString, ParseMySqlServerVersion(serverVersion),
                    b => b.MigrationsAssembly("ValbeLia.Migrations.MySql"));

            // A null logger because no container exists yet at this point in startup.
            using var context = new AppDbContext(optionsBuilder.Options, NullLogger<AppDbContext>.Instance);
            context.MigrateWithOnboardingBaseline();

            return true;
        }
        catch (Exception exception)
        {
            error = exception.Message;
            return false;
        }
    }

    /// <summary>
    /// Opens a real connection to the <c>master</c> database of the SQL Server, so that an
    /// unreachable server is discovered at startup.
    /// </summary>
    private static bool TryProbeSqlServer(string connectionString, out string? error)
    {
        error = null;

        try
        {
            var builder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(connectionString)
            {
                ConnectTimeout = ProbeTimeoutSeconds,
                // Probe the server rather than the configured database.
                InitialCatalog = "master",
            };

            using var connection = new Microsoft.Data.SqlClient.SqlConnection(builder.ConnectionString);
            connection.Open();

            return true;
        }
        catch (Exception exception)
        {
            error = exception.Message;
            return false;
        }
    }

    /// <summary>
    /// Creates the tables on a fresh SQL Server database (or applies any migrations added since
    /// it was first set up) using this provider's own migrations assembly.
    ///
    /// Returns false on any failure, with <paramref name="error"/> set to the exception message.
    /// </summary>
    private static bool TryMigrateSqlServer(string connectionString, out string? error)
    {
        error = null;

        try
        {
            var optionsBuilder = new DbContextOptionsBuilder<AppDbContext>()
                .UseSqlServer(connectionString,
                    b => b.MigrationsAssembly("ValbeLia.Migrations.SqlServer"));

            using var context = new AppDbContext(optionsBuilder.Options, NullLogger<AppDbContext>.Instance);
            context.MigrateWithOnboardingBaseline();

            return true;
        }
        catch (Exception exception)
        {
            error = exception.Message;
            return false;
        }
    }

    private static ServerVersion ParseMySqlServerVersion(string serverVersion)
    {
        if (string.IsNullOrWhiteSpace(serverVersion))
        {
            throw new InvalidOperationException(
                "Database:MySql:ServerVersion is required when Database:Provider is MySql.");
        }

        try
        {
            return ServerVersion.Parse(serverVersion);
        }
        catch (Exception exception) when (exception is FormatException or ArgumentException
                                              or InvalidOperationException)
        {
            throw new InvalidOperationException(
                $"Database:MySql:ServerVersion '{serverVersion}' is not a valid MySQL/MariaDB version " +
                "(expected something like '8.0.36' or '10.11.2-mariadb').", exception);
        }
    }
}
