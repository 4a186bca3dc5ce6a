using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using MySqlConnector;
using ValbeLia.Configuration;

namespace ValbeLia.Tests;

public class MySqlMigrationTests
{
    // VALBELIA_TEST_MYSQL, which the test command sets, names the MariaDB server that it started on
    // loopback. The test makes and drops its own database there.
    private static string Server => Environment.GetEnvironmentVariable("VALBELIA_TEST_MYSQL")
        ?? "Server=127.0.0.1;Port=3307;User=valbelia;Password=valbelia";

    // An empty database is migrated with the MySQL migrations as the program configures them
    // (Pomelo, Database:MySql:ServerVersion, the MySQL migrations assembly). Afterwards nothing is
    // pending, every entity set reads, and admin/admin stands in the Administrators group.
    [Fact]
    public void MigratesEmptyDatabaseToTheModel()
    {
        var settings = new ConfigurationBuilder().AddEnvironmentVariables().Build()
            .GetSection(DatabaseOptions.SectionName).Get<DatabaseOptions>() ?? new DatabaseOptions();
        var connectionString =
            new MySqlConnectionStringBuilder(Server) { Database = "valbelia_migration_test" }.ConnectionString;
        var options = new DbContextOptionsBuilder<AppDbContext>()
            .UseMySql(connectionString, ServerVersion.Parse(settings.MySql.ServerVersion),
                b => b.MigrationsAssembly("ValbeLia.Migrations.MySql"))
            .Options;
        using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
        context.Database.EnsureDeleted();
        try
        {
            context.Database.Migrate();

            MigratedDatabase.AssertReachesModel(context);
        }
        finally
        {
            context.Database.EnsureDeleted();
        }
    }
}
