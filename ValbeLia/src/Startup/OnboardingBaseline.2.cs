/*
 * Applies pending EF Core migrations and, when an existing database receives the onboarding
 * migration, marks first-run onboarding complete.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Startup;

public static class OnboardingBaseline
{
    public const string MigrationSuffix = "_AddOnboardingState";

    public static bool MigrateWithOnboardingBaseline(this AppDbContext context)
    {
        // Both checks run before Migrate, which would clear the pending list. A fresh database has
        // no applied migrations and so keeps its onboarding.
        var wasUpToDate = context.Database.GetAppliedMigrations().Any();

        var isFirstOnboardingMigration = context.Database
            .GetPendingMigrations()
            .Any(m => m.EndsWith(MigrationSuffix, StringComparison.Ordinal));

        context.Database.Migrate();

        if (!wasUpToDate || !isFirstOnboardingMigration)
        {
            return false;
        }

        MarkComplete(context);

        return true;
    }

    /// <summary>
    /// Adds a configuration row when none exists and leaves an already completed onboarding
    /// untouched.
    /// </summary>
    public static void MarkComplete(AppDbContext context)
    {
        var configuration = context.SystemConfiguration.FirstOrDefault();

        if (configuration is null)
        {
            configuration = new SystemConfiguration
            {
                Id = null,
                UseLdap = false
            };

            context.SystemConfiguration.Add(configuration);
        }

        if (configuration.OnboardingCompletedAt is not null)
        {
            return;
        }

        configuration.OnboardingCompletedAt = DateTimeOffset.UtcNow;
        configuration.OnboardingSkipped = false;

        context.SaveChanges();
    }
}
