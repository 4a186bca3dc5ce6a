using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Configuration;

namespace ValbeLia.Tests;

public class SqliteMigrationTests
{
    // An empty SQLite file is migrated with the options and migrations assembly the program uses.
    // It must then match the model, answer a query on every entity set, and hold admin/admin in
    // the Administrators group.
    [Fact]
    public void FreshSqliteDatabaseMigratesToTheModel()
    {
        var file = Path.Combine(Path.GetTempPath(), $"sqlite-migration-{Guid.NewGuid():N}.db");
        var options = new DbContextOptionsBuilder<AppDbContext>()
            .UseSqlite($"Data Source={file};Pooling=False", b => b.MigrationsAssembly(DatabaseMigrationAssemblies.Sqlite))
            .Options;
        try
        {
            using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
            context.Database.Migrate();

            MigratedDatabase.AssertReachesModel(context);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
