using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using ValbeLia.Models;

namespace ValbeLia.Tests;

/// <summary>What every provider's migrated database must show.</summary>
internal static class MigratedDatabase
{
    // Nothing is pending, the model has no changes the snapshot lacks, every entity set reads, and
    // admin/admin stands in the Administrators group.
    public static void AssertReachesModel(AppDbContext context)
    {
        Assert.Empty(context.Database.GetPendingMigrations());
        Assert.False(context.Database.HasPendingModelChanges());
        var readOne = typeof(MigratedDatabase).GetMethod(nameof(ReadOne),
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        // Owned types are read through their owners, and types without a table have nothing to
        // query.
        foreach (var entityType in context.Model.GetEntityTypes().Where(e => e.GetTableName() != null && !e.IsOwned()))
        {
            // Set<T> needs the type at compile time, so ReadOne is closed over each CLR type
            // through reflection.
            readOne.MakeGenericMethod(entityType.ClrType).Invoke(null, [context, entityType]);
        }

        var admin = context.AdminUser.Single(u => u.Kind == AdminUserKind.Local && u.UserName == "admin");
        // Anything but Failed passes, so a hash that verifies but needs rehashing also counts.
        Assert.NotEqual(PasswordVerificationResult.Failed,
            new PasswordHasher<AdminUserModel>().VerifyHashedPassword(admin, admin.PasswordHash!, "admin"));
        var administrators = context.AdminGroup.Single(g => g.IsAdministrators);
        Assert.Equal("Administrators", administrators.Name);
        Assert.True(context.AdminGroupMember.Any(m =>
            m.AdminGroupId == administrators.Id && m.PrincipalKind == PrincipalKind.User && m.PrincipalId == admin.Id));
    }

    private static void ReadOne<T>(AppDbContext context, IEntityType entityType) where T : class
    {
        // Shared-type entities share a CLR type, so they can only be told apart by name.
        var set = entityType.HasSharedClrType ? context.Set<T>(entityType.Name) : context.Set<T>();
        // Reading one row runs a query over every mapped column, so a column the schema lacks
        // fails here, even on an empty table.
        _ = set.AsNoTracking().Take(1).ToList();
    }
}
