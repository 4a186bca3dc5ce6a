/*
 * Runs once at startup to bring the database schema up to date and then prepare licensing, role
 * and version data. Migration goes first. If it throws, the error is recorded in
 * DatabaseRuntimeState and logged, and every later step is skipped so the host can still start.
 * Otherwise each step sits in its own try block, so one failure is printed and the rest still run.
 * The built-in license is tried before the demo seed, which depends on its outcome, and stored
 * version overrides are reconciled before being pushed into AtherInstanceManager.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Configuration;
using ValbeLia.Models;
using ValbeLia.Seeding;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.Security;
using ValbeLia.Versioning;

namespace ValbeLia.Startup;

public static partial class DatabaseInitialization
{
    public static WebApplication InitializeSilverFishstickDatabase(this WebApplication app)
    {
        // One scope, and so one AppDbContext, is shared by all the steps below.
        using var scope = app.Services.CreateScope();

        var dbContext = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        var migrationFailed = false;

        try
        {
            if (dbContext.MigrateWithOnboardingBaseline())
            {
                Console.WriteLine("Existing database upgraded: first-run onboarding marked as complete.");
            }
        }
        catch (Exception ex)
        {
            migrationFailed = true;

            // Resolved from the root provider; the flag and message let the running app report the
            // failed migration.
            var state = app.Services.GetRequiredService<DatabaseRuntimeState>();

            state.MigrationFailed = true;
            state.MigrationError = ex.Message;

            var startupLogger = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("Startup");

            startupLogger.LogError(
                ex,
                "Database migration failed. The service is starting anyway so the database configuration UI is reachable, but no data is available until this is fixed.");
            Console.WriteLine("Skipping seeding and version-override reconciliation: the database is unavailable.");
        }

        if (!migrationFailed)
        {
            try
            {
                WebPanelRoleSeeder.RetireAdminRoles(dbContext);
            }
            catch (Exception seedException)
            {
                Console.WriteLine($"Failed to retire the built-in Admin roles: {seedException.Message}");
            }

            try
            {
                WebPanelRoleKeySeeder.MigratePartyLineAssignments(dbContext);
            }
            catch (Exception seedException)
            {
                Console.WriteLine($"Failed to convert role party lines into panel keys: {seedException.Message}");
            }

            var licenseApplied = false;

            try
            {
                var builtInLicense = scope.ServiceProvider.GetRequiredService<BuiltInLicenseService>();

                // Stays false when the service is unavailable, returns null or throws, and in each
                // of those cases the demo seed below may run.
                licenseApplied = builtInLicense.IsAvailable
                    && builtInLicense.ApplyAsync(dbContext).GetAwaiter().GetResult() is not null;
            }
            catch (Exception licenseException)
            {
                Console.WriteLine($"Failed to apply the built-in license capacity: {licenseException.Message}");
            }

            try
            {
                // The demo row is added only when no license was applied and the table is empty,
                // so a restart or an existing license never adds a second one.
                if (!licenseApplied && !dbContext.MasterLicense.AsQueryable().Any())
                {
                    var licensing = scope.ServiceProvider.GetRequiredService<IOptions<LicensingOptions>>().Value;

                    // Its expiry comes from ExpiredPushTimestamp and IsValid is false, so the
                    // seeded row stands as a demo rather than a valid license.
                    dbContext.MasterLicense.Add(new MasterLicenseModel
                    {
                        Id = null,
                        AtherInstanceModelId = null,
                        LICENSE_ID = "DEMO",
                        NUMBER_OF_CONNECTIONS_MAX = licensing.DemoMaxConnections,
                        ALLOWED_BROWSER_CONNECTIONS_MAX = licensing.DemoMaxBrowserConnections,
                        QUANTITIES = LicenseItems.Serialize(licensing.EffectiveDemoQuantities),
                        DATE_TIME_OF_EXPIRY = LicenseAllocationService.ExpiredPushTimestamp(),
                        IsValid = false,
                        CreatedAt = DateTimeOffset.UtcNow,
                        UpdatedAt = DateTimeOffset.UtcNow
                    });

                    dbContext.SaveChanges();
                    Console.WriteLine($"Seeded demo MasterLicense (global) with [{LicenseItems.Serialize(licensing.EffectiveDemoQuantities)}], " +
                                      "expired so the cores play the demo audio.");
                }
            }
            catch (Exception seedException)
            {
                Console.WriteLine($"Failed to seed MasterLicense: {seedException.Message}");
            }

            try
            {
                // Blocks on the async calls because this startup method is synchronous.
                LicenseProfileService.EnsureDefaultAsync(dbContext).GetAwaiter().GetResult();
                IntrameshClusterService.EnsureFromLegacyAsync(dbContext).GetAwaiter().GetResult();
            }
            catch (Exception profileException)
            {
                Console.WriteLine($"Failed to prepare the licensing profiles: {profileException.Message}");
            }

            try
            {
                var coreVersions = scope.ServiceProvider.GetRequiredService<AtherInstanceManager>();

                var currentAdminVersion = AdminVersion.Current.ToString();

                var acknowledged = dbContext.AtherInstance
                    .Where(instance => instance.AcknowledgedAdminVersion != null)
                    .ToList();

                // Overrides whose acknowledged Admin version differs from the running one are
                // cleared and saved. For example, with three acknowledged rows of which one names
                // an older Admin version, one row is cleared and the printed count is 1.
                var reviewRequired = acknowledged
                    .Where(instance => instance.AcknowledgedAdminVersion != currentAdminVersion)
                    .ToList();

                foreach (var instance in reviewRequired)
                {
                    instance.AcknowledgedCoreVersion = null;
                    instance.AcknowledgedAdminVersion = null;
                }

                if (reviewRequired.Count > 0)
                {
                    dbContext.SaveChanges();
                    Console.WriteLine($"Dropped {reviewRequired.Count} version override(s) granted under a previous Admin version.");
                }

                // Rows cleared above now have a null Admin version, so only overrides granted
                // under the current version reach SetOverride.
                foreach (var instance in acknowledged)
                {
                    if (instance.Id.HasValue && instance.AcknowledgedAdminVersion == currentAdminVersion)
                    {
                        coreVersions.SetOverride(instance.Id.Value, instance.AcknowledgedCoreVersion, instance.AcknowledgedAdminVersion);
                    }
                }
            }
            catch (Exception versionException)
            {
                Console.WriteLine($"Failed to reconcile version overrides: {versionException.Message}");
            }

            try
            {
                GrpcAccessRegistry.ReloadAsync(dbContext).GetAwaiter().GetResult();
            }
            catch (Exception grpcException)
            {
                Console.WriteLine($"Failed to load gRPC credential keys: {grpcException.Message}");
            }
        }
        
        // Returned so the call can be chained in the startup pipeline.
        return app;
    }
}
