using System.Collections;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Configuration;
using ValbeLia.Models;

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

            Assert.Empty(context.Database.GetPendingMigrations());
            Assert.False(context.Database.HasPendingModelChanges());

            foreach (var entityType in context.Model.GetEntityTypes().Where(e => !e.IsOwned()))
            {
                var set = typeof(DbContext).GetMethod(nameof(DbContext.Set), Type.EmptyTypes)!
                    .MakeGenericMethod(entityType.ClrType).Invoke(context, null)!;
                _ = ((IEnumerable)set).Cast<object>().ToList();
            }

            var admin = context.AdminUser.Single(u => u.Kind == AdminUserKind.Local && u.UserName == "admin");
            Assert.NotEqual(PasswordVerificationResult.Failed,
                new PasswordHasher<AdminUserModel>().VerifyHashedPassword(admin, admin.PasswordHash!, "admin"));
            var administrators = context.AdminGroup.Single(g => g.IsAdministrators);
            Assert.Contains(context.AdminGroupMember.ToList(), m =>
                m.AdminGroupId == administrators.Id && m.PrincipalKind == PrincipalKind.User && m.PrincipalId == admin.Id);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
