/*
 * Upgrades the appsettings.json in a data directory to settings version 2. The upgrade moves a
 * legacy LicenseSpring product code and licensing section over to the given account product.
 * MigrateFile parses the file and hands the object to Migrate, which reads the stored version,
 * runs the version-2 step only for older files and then stamps the version key. When anything
 * changed, the original is copied to a backup and the rewritten JSON is saved. If the product code
 * itself was replaced, the saved last-good license is tagged with the old code and the air-gap
 * choice is moved aside, with failures in those steps printed rather than thrown.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Startup;

public static class AppSettingsMigrator
{
    public const string VersionKey = "SettingsVersion";

    public const int CurrentVersion = 2;

    public const string LegacyProductCode = "athercore";

    public const string LastGoodLicenseFileName = "last-good-license.json";

    public const string AirGapSelectionFileName = "airgap-selection.json";

    /// <summary>
    /// Shared by every file this class rewrites, so each migrated file comes out indented.
    /// </summary>
    private static readonly JsonSerializerOptions WriteOptions = new()
    {
        WriteIndented = true
    };

    /// <summary>
    /// Works in place on root and leaves saving to the caller. A file already at version 2 or later
    /// keeps its settings, and a higher stored version is kept rather than lowered, e.g. a stored 5
    /// stays 5.
    /// </summary>
    public static AppSettingsMigration Migrate(JsonObject root, LicenseSpringAccountProduct product)
    {
        var fromVersion = VersionOf(root);

        var changes = new List<string>();
        string? previousProductCode = null;

        if (fromVersion < 2)
        {
            // Non-null only when the product code was rewritten; MigrateFile uses it to decide
            // whether the license and air-gap follow-ups run.
            previousProductCode = MigrateToVersion2(root, product, changes);
        }

        var toVersion = Math.Max(fromVersion, CurrentVersion);

        root[VersionKey] = toVersion;

        return new AppSettingsMigration(fromVersion, toVersion, changes, previousProductCode);
    }

    /// <summary>
    /// Returns null when the file is absent, is not valid JSON, or has a top level that is not an
    /// object, and in each of those cases leaves the file untouched.
    /// </summary>
    public static AppSettingsMigration? MigrateFile(
        string dataDirectory,
        LicenseSpringAccountProduct product)
    {
        var path = AppBootstrap.AppSettingsPath(dataDirectory);

        if (!File.Exists(path))
        {
            return null;
        }

        JsonObject? root;

        try
        {
            var text = File.ReadAllText(path);

            // Comments and trailing commas are accepted on load, but comments are skipped, so a
            // rewritten file no longer contains them.
            var loadOptions = new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true
            };

            root = JsonNode.Parse(text, documentOptions: loadOptions) as JsonObject;
        }
        catch (JsonException ex)
        {
            Console.WriteLine($"appsettings.json could not be read, so it was not migrated: {ex.Message}");

            return null;
        }

        if (root is null)
        {
            return null;
        }

        var migration = Migrate(root, product);

        if (!migration.Changed)
        {
            return migration;
        }

        // The backup name carries the old version, e.g. appsettings.v1.backup.json. An existing
        // backup is never overwritten, so a repeated migration keeps the first original.
        var backupPath = Path.Combine(dataDirectory, $"appsettings.v{migration.FromVersion}.backup.json");

        if (!File.Exists(backupPath))
        {
            File.Copy(path, backupPath);
        }

        File.WriteAllText(path, root.ToJsonString(WriteOptions));

        Console.WriteLine(
            $"appsettings.json migrated from version {migration.FromVersion} to {migration.ToVersion} " +
            $"(the previous file is kept as {Path.GetFileName(backupPath)}).");

        foreach (var change in migration.Changes)
        {
            Console.WriteLine("  " + change);
        }

        // Only a replaced product code means the saved license and air-gap choice belong to the
        // old product.
        if (migration.PreviousProductCode is not null)
        {
            TagLastGoodLicense(dataDirectory, migration.PreviousProductCode);
            SetAsideAirGapSelection(dataDirectory);
        }

        return migration;
    }

    /// <summary>
    /// A missing key, or a value that cannot be read as an int, counts as version 1, so files
    /// written before versioning take the version-2 step.
    /// </summary>
    public static int VersionOf(JsonObject root)
    {
        if (root[VersionKey] is JsonValue value && value.TryGetValue<int>(out var version))
        {
            return version;
        }

        return 1;
    }

    private static string? MigrateToVersion2(JsonObject root, LicenseSpringAccountProduct product, List<string> changes)
    {
        var licenseSpring = Section(root, "LicenseSpring");

        var licensing = Section(root, "Licensing");

        string? previousProductCode = null;

        // A missing, non-string or blank ProductCode is treated as the legacy code and is replaced
        // just like an explicit legacy value. The rewrite is skipped when the target product's own
        // code matches it, ignoring case.
        string configuredProduct =
            licenseSpring["ProductCode"] is JsonValue productValue
            && productValue.TryGetValue<string>(out var codeText)
                ? codeText.Trim()
                : string.Empty;

        var effectiveProduct = configuredProduct.Length == 0 ? LegacyProductCode : configuredProduct;

        if (IsLegacy(effectiveProduct) && !string.Equals(effectiveProduct, product.ProductCode, StringComparison.OrdinalIgnoreCase))
        {
            licenseSpring["ProductCode"] = product.ProductCode;

            previousProductCode = effectiveProduct;
            changes.Add($"LicenseSpring:ProductCode: '{effectiveProduct}' -> '{product.ProductCode}' ({product.DisplayName}).");
        }

        // Products is replaced wholesale only when it is missing or empty, or when every entry's
        // ProductCode is missing, blank or the legacy code. For example, two entries holding the
        // legacy code and an empty code are replaced, but a single entry for any other product
        // keeps the whole array.
        var products = licensing["Products"] as JsonArray;

        var onlyLegacy =
            products is null
            || products.Count == 0
            || products.All(p => IsLegacy((p?["ProductCode"] as JsonValue)?.TryGetValue<string>(out var code) == true ? code : null));

        if (onlyLegacy)
        {
            licensing["Products"] = new JsonArray(AppBootstrap.BuildProductTemplate(product));

            changes.Add($"Licensing:Products: replaced with the {product.DisplayName} product and its policies.");
        }

        var environment =
            licensing["Environment"] is JsonValue environmentValue
            && environmentValue.TryGetValue<string>(out var environmentText)
                ? environmentText
                : null;

        // Only a missing or non-string Environment, or "dev" when the account is not "dev", is
        // overwritten; any other chosen environment stays.
        if (environment is null || (environment == "dev" && product.Account != "dev"))
        {
            licensing["Environment"] = product.Account;

            changes.Add($"Licensing:Environment: '{environment ?? ""}' -> '{product.Account}'.");
        }

        return previousProductCode;
    }

    /// <summary>
    /// Null and whitespace count as legacy, and the comparison trims the code and ignores case.
    /// </summary>
    private static bool IsLegacy(string? productCode)
    {
        return string.IsNullOrWhiteSpace(productCode) || string.Equals(productCode.Trim(), LegacyProductCode, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Creates and attaches an empty object when the section is missing or is not an object, so
    /// later writes land inside root.
    /// </summary>
    private static JsonObject Section(JsonObject root, string name)
    {
        if (root[name] is JsonObject existing)
        {
            return existing;
        }

        var created = new JsonObject();

        root[name] = created;

        return created;
    }

    /// <summary>
    /// Fills in ProductCode only when the saved license has none, keeping any code it already
    /// records. Any error, including unreadable JSON, is printed and swallowed.
    /// </summary>
    private static void TagLastGoodLicense(string dataDirectory, string productCode)
    {
        var path = Path.Combine(dataDirectory, LastGoodLicenseFileName);

        try
        {
            if (!File.Exists(path))
            {
                return;
            }

            var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;

            if (root?["License"] is not JsonObject license)
            {
                return;
            }

            if (license["ProductCode"] is JsonValue value && value.TryGetValue<string>(out var existing) && !string.IsNullOrWhiteSpace(existing))
            {
                return;
            }

            license["ProductCode"] = productCode;

            File.WriteAllText(path, root.ToJsonString(WriteOptions));

            Console.WriteLine($"  The saved license is marked as issued for product '{productCode}'.");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"  The saved license could not be marked with its product: {ex.Message}");
        }
    }

    private static void SetAsideAirGapSelection(string dataDirectory)
    {
        var path = Path.Combine(dataDirectory, AirGapSelectionFileName);

        try
        {
            if (!File.Exists(path))
            {
                return;
            }

            // File.Move here does not overwrite, so an older backup is deleted first.
            var backup = Path.Combine(dataDirectory, "airgap-selection.v1.backup.json");

            if (File.Exists(backup))
            {
                File.Delete(backup);
            }

            File.Move(path, backup);

            Console.WriteLine("  The saved air-gap policy choice was for the old product, so it was set aside.");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"  The saved air-gap policy choice could not be set aside: {ex.Message}");
        }
    }
}
