using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Logging.Abstractions;

namespace ValbeLia.Tests;

public class SqlServerMigrationTests
{
    // No SQL Server runs here, so the SQL Server migrations, configured as the program does, write
    // their whole script offline: it must cover every migration and create every table of the
    // model, and the snapshot must hold the model.
    [Fact]
    public void GeneratesWholeScriptForTheModel()
    {
        var options = new DbContextOptionsBuilder<AppDbContext>()
            .UseSqlServer("Server=localhost;Database=ValbeLia;Trusted_Connection=True",
                b => b.MigrationsAssembly("ValbeLia.Migrations.SqlServer"))
            .Options;
        using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);

        var script = context.GetService<IMigrator>().GenerateScript(Migration.InitialDatabase, context.Database.GetMigrations().Last());

        Assert.False(context.Database.HasPendingModelChanges());
        Assert.All(context.Database.GetMigrations(), id => Assert.Contains($"N'{id}'", script));
        Assert.All(context.Model.GetRelationalModel().Tables, table => Assert.Contains($"CREATE TABLE [{table.Name}]", script));
    }
}
