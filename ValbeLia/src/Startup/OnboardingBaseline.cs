/*
 * Runs the database migrations and, when an existing database has just received the onboarding
 * migration, marks onboarding as complete. Pending and applied migrations are read before Migrate,
 * because Migrate changes both lists. MarkComplete creates the configuration row if there is none,
 * and does nothing if a completion time is already set.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Startup;

public static class OnboardingBaseline
{
    public const string MigrationSuffix = "_AddOnboardingState";

    public static bool MigrateWithOnboardingBaseline(this AppDbContext context)
    {
        bool databaseHadApplied = context.Database.GetAppliedMigrations().Any();
        bool onboardingWasPending = context.Database.GetPendingMigrations()
            .Any(m => m.EndsWith(MigrationSuffix, StringComparison.Ordinal));

        context.Database.Migrate();

        // A fresh database (no migrations applied before) or one that already had the onboarding
        // migration returns false and leaves the configuration untouched.
        if (!databaseHadApplied || !onboardingWasPending) { return false; }

        MarkComplete(context);

        return true;
    }

    public static void MarkComplete(AppDbContext context)
    {
        var row = context.SystemConfiguration.FirstOrDefault();
        if (row == null)
        {
            row = new SystemConfiguration { Id = null, UseLdap = false };
            context.SystemConfiguration.Add(row);
        }

        if (row.OnboardingCompletedAt.HasValue) { return; }

        row.OnboardingCompletedAt = DateTimeOffset.UtcNow;
        row.OnboardingSkipped = false;
        context.SaveChanges();
    }
}
