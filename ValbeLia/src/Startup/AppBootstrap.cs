using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Startup;

public static class AppBootstrap
{
    /// <summary>
    /// Shared by the folder setup and the Sqlite DbPath default in the template, so both name the
    /// same subfolder.
    /// </summary>
    private const string DatabaseDirectoryName = "database";
    private const string OutputDirectoryName = "output";

    /// <summary>
    /// Make sure the install data directory has what it needs, and stamp a one-time marker for a
    /// fresh deployment.
    /// </summary>
    public static void PrepareDataDirectory(string basePath)
    {
        // The two checks below also repair a base folder that already exists but lacks a
        // subfolder.
        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
            Directory.CreateDirectory(Path.Join(basePath, DatabaseDirectoryName));
            Directory.CreateDirectory(Path.Join(basePath, OutputDirectoryName));
        }

        if (!Directory.Exists(Path.Join(basePath, DatabaseDirectoryName)))
        {
            Directory.CreateDirectory(Path.Join(basePath, DatabaseDirectoryName));
        }

        if (!Directory.Exists(Path.Join(basePath, OutputDirectoryName)))
        {
            Directory.CreateDirectory(Path.Join(basePath, OutputDirectoryName));
        }

        var appSettingsPath = AppSettingsPath(basePath);
        Console.WriteLine("checking if appsettings exists here: " + appSettingsPath);

        // Written only on a fresh install. While it exists, the UI prompts for setup.
        var setupMarkerPath = Path.Join(basePath, "setup-pending");
        // The settings file is written before the marker, so a failed write throws and leaves no
        // setup-pending.
        if (!File.Exists(appSettingsPath))
        {
            Console.WriteLine("App Settings did not exist, copying from the template");
            // Fresh installs and the migration both use LicenseSpringAccount.Product, so the
            // licensing blocks come from the same account.
            var template = BuildAppSettingsTemplate(LicenseSpringAccount.Product);
            // Indented so operators can edit it by hand.
            File.WriteAllText(appSettingsPath, template.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            TryWriteMarker(setupMarkerPath);
        }
        else
        {
            // Bring an existing install up to the current settings shape (new blocks, license
            // keys) without touching anything the operator set.
            AppSettingsMigrator.MigrateFile(basePath, LicenseSpringAccount.Product);
            // Migration has already run at this point. A pending fresh install returns here and
            // never gets setup-complete, so its prompt survives a restart.
            if (File.Exists(setupMarkerPath))
            {
                return;
            }

            // Existing deployment without the marker. Upgrades get treated as already
            // configured so nothing re-prompts after an update.
            MarkSetupCompleteIfMissing(Path.Join(basePath, "setup-complete"));
        }
    }

    public static string AppSettingsPath(string basePath) => Path.Join(basePath, "appsettings.json");

    /// <summary>
    /// Does nothing if the marker is already there, so the first completion time is kept.
    /// </summary>
    private static void MarkSetupCompleteIfMissing(string setupMarkerPath)
    {
        if (File.Exists(setupMarkerPath))
        {
            return;
        }

        TryWriteMarker(setupMarkerPath);
    }

    /// <summary>
    /// The marker holds the UTC write time in round-trip "O" format. Only its existence is checked
    /// here.
    /// </summary>
    private static void TryWriteMarker(string markerPath)
    {
        try
        {
            File.WriteAllText(markerPath, DateTime.UtcNow.ToString("O"));
        }
        catch (Exception e)
        {
            // Non fatal. The marker only decides whether the UI prompts for setup.
            Console.WriteLine($"Could not write the marker file {markerPath}: {e.Message}");
        }
    }

    /// <summary>
    /// The policy entries of a product, as written in an appsettings template. Model and the
    /// LicenseSpring policy details come first, then the operator editable settings. This is the
    /// controlling shape. Anything that builds an offline install file has to match it.
    /// </summary>
    internal static JsonObject BuildProductTemplate(LicenseSpringAccountProduct product)
    {
        var policies = new JsonArray();
        foreach (var policy in product.Policies)
        {
            // PolicyId stays null for account policies, and MaxActivations is 1 for every entry.
            // Only the air-gap entry below gets a PolicyId.
            var entry = new JsonObject
            {
                ["Key"] = policy.Key,
                ["Model"] = policy.Model.ToString(),
                ["LicenseSpringPolicyCode"] = policy.Code,
                ["PolicyId"] = null!,
                ["MaxActivations"] = 1
            };
            // Only subscription policies get a grace period, set at 7 days.
            if (policy.Model == LicenseModel.Subscription)
            {
                entry["GracePeriodDays"] = 7;
            }

            policies.Add(entry);
        }

        // Air gap activation records on the dedicated product.
        policies.Add(new JsonObject
        {
            ["Key"] = "air-gap",
            ["Model"] = "Perpetual",
            ["IsAirGap"] = true,
            ["LicenseSpringPolicyCode"] = product.AirGapPolicyCode,
            ["PolicyId"] = product.AirGapPolicyId,
            ["MaxActivations"] = 1
        });

        // Key is the product code lowercased with the invariant culture, so "ABC" becomes "abc"
        // whatever the machine's locale.
        return new JsonObject
        {
            ["Key"] = product.ProductCode.ToLowerInvariant(),
            ["DisplayName"] = product.DisplayName,
            ["ProductCode"] = product.ProductCode,
            ["VmPolicy"] = "Allow",
            ["Policies"] = policies
        };
    }

    /// <summary>
    /// The LicenseSpring block of a new config, based on the account the release was built for.
    /// Dev builds point at the test account. Release builds carry the key, shared key and air
    /// gap verification key baked in for that account. An operator editing this block cannot
    /// change them.
    /// </summary>
    internal static JsonObject BuildLicenseSpringTemplate(LicenseSpringAccountProduct product)
    {
        var block = new JsonObject();

        // Release accounts leave ApiKey, SharedKey and ProductCode out entirely. Dev accounts get
        // empty placeholders for the keys and the product code.
        if (!LicenseSpringAccount.IsReleaseAccount(product.Account))
        {
            block["ApiKey"] = "";
            block["SharedKey"] = "";
            block["ProductCode"] = product.ProductCode;
        }

        block["AppName"] = "BradaVik";
        block["AppVersion"] = "1.0";
        block["LicenseKey"] = "";
        // Entitlement and key management need the account's master key, license administration
        // scope. The runtime API key above never leaves the device.
        block["ManagementApiKey"] = "";
        block["AirGapApiKey"] = "";
        // Likewise, AirGapPublicKey is written only for non-release accounts.
        if (!LicenseSpringAccount.IsReleaseAccount(product.Account))
        {
            block["AirGapPublicKey"] = "";
        }

        // Off the shelf, not the enhanced protection entitlement, so no master key is needed.
        block["ProtectOfflineActivation"] = false;
        block["EnableVmDetection"] = true;
        block["DeviceIdAlgorithm"] = "";
        block["CollectNetworkInfo"] = false;
        // 8760 hours is 365 days.
        block["NetworkGracePeriodHours"] = 8760;
        return block;
    }

    internal static JsonObject BuildAppSettingsTemplate(LicenseSpringAccountProduct product)
    {
        // Licensing checks run every 360 minutes (6 hours) and drop to every 60 when escalated.
        // Expiry warnings start 14 days out and maintenance warnings 30 days out.
        var template = new JsonObject
        {
            // Tells the settings migrator where this file is on the upgrade ladder.
            ["SettingsVersion"] = 3,
            ["Logging"] = new JsonObject
            {
                ["LogLevel"] = new JsonObject
                {
                    ["Default"] = "Information",
                    ["Microsoft.AspNetCore"] = "Information"
                },
                ["File"] = new JsonObject
                {
                    ["Enabled"] = false
                }
            },
            ["AllowedHosts"] = "*",
            ["ConnectionStrings"] = new JsonObject
            {
                ["DefaultConnection"] = ""
            },
            ["Database"] = new JsonObject
            {
                ["Provider"] = "Sqlite",
                ["Sqlite"] = new JsonObject
                {
                    ["DbFileName"] = "QuameniaAudio.db",
                    ["DbPath"] = DatabaseDirectoryName
                },
                ["MySql"] = new JsonObject
                {
                    ["ServerVersion"] = "8.0.36"
                }
            },
            ["LicenseSpring"] = BuildLicenseSpringTemplate(product),
            ["Licensing"] = new JsonObject
            {
                // Which licensing account this config belongs to. Dev builds ship the test account.
                // Release builds ship LicenseSpring with their own account and baked in keys.
                ["ActiveProvider"] = "LicenseSpring",
                ["Environment"] = product.Account,
                ["ExpiryWarningDays"] = 14,
                ["MaintenanceWarningDays"] = 30,
                ["CheckIntervalMinutes"] = 360,
                ["EscalatedCheckIntervalMinutes"] = 60,
                ["DemoMaxConnections"] = 16,
                ["DemoMaxBrowserConnections"] = 3,
                ["Products"] = new JsonArray
                {
                    BuildProductTemplate(product)
                }
            },
            ["Kestrel"] = new JsonObject
            {
                ["Endpoints"] = new JsonObject
                {
                    ["Http"] = new JsonObject
                    {
                        ["Url"] = "http://::5010"
                    }
                }
            }
        };
        return template;
    }
}
