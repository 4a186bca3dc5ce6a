/*
 * Prepares the host's data directory: it makes sure the base, database and output folders exist,
 * then either writes a new appsettings.json from an in-code JSON template or passes an existing
 * one to AppSettingsMigrator. Two marker files track setup state. "setup-pending" is written right
 * after a new settings file is generated. "setup-complete" is written for an existing settings
 * file when no pending marker is present. Both markers hold the UTC write time and are written
 * best-effort, so a failure is only logged to the console. The template's licensing section embeds
 * the product entry that BuildProductTemplate builds from LicenseSpringAccount.Product.
 */
using System.Text.Json.Nodes;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Startup;

/// <summary>
/// Host setup tasks: data-directory scaffolding and appsettings template generation.
/// </summary>
public static class AppBootstrap
{
    /// <summary>
    /// These are relative folder names under basePath. DatabaseDirectoryName is also written into
    /// the template as the Sqlite DbPath, so the folder created here matches the configured path.
    /// </summary>
    private const string DatabaseDirectoryName = "database";
    private const string OutputDirectoryName = "output";

    /// <summary>
    /// Creates the data directory layout, generating <c>appsettings.json</c> from the template on
    /// first run and migrating an existing one.
    /// </summary>
    public static void PrepareDataDirectory(string basePath)
    {
        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
            Directory.CreateDirectory(Path.Join(basePath, DatabaseDirectoryName));
            Directory.CreateDirectory(Path.Join(basePath, OutputDirectoryName));
        }

        // This check and the next still run when the base directory already existed, so a missing
        // subfolder is created on a later start as well.
        if (!Directory.Exists(Path.Join(basePath, DatabaseDirectoryName)))
        {
            Directory.CreateDirectory(Path.Join(basePath, DatabaseDirectoryName));
        }

        if (!Directory.Exists(Path.Join(basePath, OutputDirectoryName)))
        {
            Directory.CreateDirectory(Path.Join(basePath, OutputDirectoryName));
        }

        // Whether the settings file exists decides between first-run generation and migration. The
        // marker path is computed before the branch because both branches use it.
        var settingsPath = AppSettingsPath(basePath);
        Console.WriteLine("checking if appsettings exists here: " + settingsPath);
        // First-run marker, written when the settings file is generated from the template.
        var setupMarkerPath = Path.Join(basePath, "setup-pending");
        if (!File.Exists(settingsPath))
        {
            Console.WriteLine("App Settings did not exist, copying from the template");
            JsonObject template = BuildAppSettingsTemplate();
            // File.WriteAllText throws on failure and nothing here catches it, so a failed write
            // also skips the pending marker below.
            File.WriteAllText(settingsPath, template.ToJsonString(new System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true,
            }));
            // The marker is written only after the settings file has been written.
            TryWriteMarker(setupMarkerPath);
        }
        else
        {
            // The migrator gets the base path and the same product description the template uses;
            // what it changes is decided inside AppSettingsMigrator.
            AppSettingsMigrator.MigrateFile(basePath, LicenseSpringAccount.Product);
            // An install that already has settings and no pending setup has been configured.
            if (!File.Exists(setupMarkerPath))
            {
                // Passes the "setup-complete" path, despite the parameter's name.
                MarkSetupCompleteIfMissing(Path.Join(basePath, "setup-complete"));
            }
        }
    }

    /// <summary>
    /// Derives the settings file location, for example basePath "/data" gives
    /// "/data/appsettings.json".
    /// </summary>
    public static string AppSettingsPath(string basePath) => Path.Join(basePath, "appsettings.json");

    /// <summary>
    /// Writes the setup-complete marker unless it already exists.
    /// </summary>
    private static void MarkSetupCompleteIfMissing(string setupMarkerPath)
    {
        // An existing marker is left alone, so its timestamp keeps the first time completion was
        // recorded.
        if (File.Exists(setupMarkerPath))
        {
            return;
        }

        TryWriteMarker(setupMarkerPath);
    }

    private static void TryWriteMarker(string markerPath)
    {
        try
        {
            // The "O" round-trip format writes an ISO 8601 timestamp, and for a UTC time it ends
            // in "Z".
            File.WriteAllText(markerPath, DateTime.UtcNow.ToString("O"));
        }
        catch (Exception ex)
        {
            // Best-effort.
            Console.WriteLine("Could not write the marker file " + markerPath + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Builds one Licensing:Products entry. Each product policy becomes an entry with its enum
    /// model name, its policy code, a null PolicyId and one activation. An air-gap entry is then
    /// always appended, so a product with 2 policies yields 3 entries. The product Key is the
    /// lowercased ProductCode, so "ABC" becomes "abc".
    /// </summary>
    internal static JsonObject BuildProductTemplate(LicenseSpringAccountProduct product)
    {
        var policies = new JsonArray();
        foreach (var policy in product.Policies)
        {
            var entry = new JsonObject
            {
                ["Key"] = policy.Key,
                ["Model"] = policy.Model.ToString(),
                ["LicenseSpringPolicyCode"] = policy.Code,
                ["PolicyId"] = null,
                ["MaxActivations"] = 1,
            };
            // Only subscription policies get GracePeriodDays; other models leave the key out
            // entirely rather than writing null or zero.
            if (policy.Model == LicenseModel.Subscription)
            {
                entry["GracePeriodDays"] = 7;
            }

            policies.Add(entry);
        }

        // The Air Gap licence, registered for every product.
        policies.Add(new JsonObject
        {
            ["Key"] = "air-gap",
            ["Model"] = "Perpetual",
            ["IsAirGap"] = true,
            ["LicenseSpringPolicyCode"] = product.AirGapPolicyCode,
            ["PolicyId"] = product.AirGapPolicyId,
            ["MaxActivations"] = 1,
        });

        return new JsonObject
        {
            ["Key"] = product.ProductCode.ToLowerInvariant(),
            ["DisplayName"] = product.DisplayName,
            ["ProductCode"] = product.ProductCode,
            ["VmPolicy"] = "Allow",
            ["Policies"] = policies,
        };
    }

    /// <summary>
    /// Builds the full first-run settings tree as a JsonObject. The licence ProductCode, the
    /// Licensing Environment and the Products array all come from LicenseSpringAccount.Product, so
    /// a generated file describes the same product the migrator receives.
    /// </summary>
    private static JsonObject BuildAppSettingsTemplate()
    {
        var root = new JsonObject
        {
            ["SettingsVersion"] = 2,
            ["Logging"] = new JsonObject
            {
                ["LogLevel"] = new JsonObject { ["Default"] = "Information", ["Microsoft.AspNetCore"] = "Information" },
                ["File"] = new JsonObject { ["Enabled"] = false },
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
                    ["DbFileName"] = "AlbeVan.db",
                    ["DbPath"] = DatabaseDirectoryName
                },
                ["MySql"] = new JsonObject
                {
                    ["ServerVersion"] = "8.0.36"
                }
            },
            ["LicenseSpring"] = new JsonObject
            {
                ["ApiKey"] = "",
                ["SharedKey"] = "",
                ["ProductCode"] = LicenseSpringAccount.Product.ProductCode,
                ["AppName"] = "AtherAdmin",
                ["AppVersion"] = "1.0",
                ["LicenseKey"] = "",
                ["ManagementApiKey"] = "",
                ["AirGapApiKey"] = "",
                ["AirGapPublicKey"] = "",
                ["ProtectOfflineActivation"] = false,
                ["EnableVmDetection"] = true,
                ["DeviceIdAlgorithm"] = "",
                ["CollectNetworkInfo"] = false,
                ["NetworkGracePeriodHours"] = 8760
            },
            ["Licensing"] = new JsonObject
            {
                ["ActiveProvider"] = "LicenseSpring",
                ["Environment"] = LicenseSpringAccount.Product.Account,
                ["ExpiryWarningDays"] = 14,
                ["MaintenanceWarningDays"] = 30,
                ["CheckIntervalMinutes"] = 360,
                ["EscalatedCheckIntervalMinutes"] = 60,
                ["DemoMaxConnections"] = 16,
                ["DemoMaxBrowserConnections"] = 3,
                ["Products"] = new JsonArray(BuildProductTemplate(LicenseSpringAccount.Product)),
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
        return root;
    }
}
