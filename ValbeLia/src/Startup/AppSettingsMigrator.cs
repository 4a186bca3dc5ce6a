using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Startup;

/// <summary>
/// The outcome of migrating one settings file, with every change that was made.
/// </summary>
public sealed record AppSettingsMigration(
    int FromVersion,
    int ToVersion,
    IReadOnlyList<string> Changes,
    string? PreviousProductCode)
{
    /// <summary>
    /// A file that was already current comes out with no changes and nothing to do.
    /// </summary>
    public bool Changed => Changes.Count > 0 || FromVersion != ToVersion;
}

/// <summary>
/// Brings an older <c>appsettings.json</c> up to the current settings version. This covers the LicenseSpring
/// product code, the <c>Licensing:Products</c> policy, the <c>Licensing:Environment</c> account and
/// the Kestrel HTTP endpoints.
/// </summary>
public static class AppSettingsMigrator
{
    public const string VersionKey = "SettingsVersion";
    public const int CurrentVersion = 3;

    /// <summary>
    /// Product code used by settings files from before version 2.
    /// </summary>
    public const string LegacyProductCode = "athercore";

    public const string LastGoodLicenseFileName = "last-good-license.json";
    public const string AirGapSelectionFileName = "airgap-selection.json";

    private static readonly JsonSerializerOptions WriteOptions = new() { WriteIndented = true };

    /// <param name="root">Mutated in place.</param>
    public static AppSettingsMigration Migrate(JsonObject root, LicenseSpringAccountProduct product)
    {
        var fromVersion = VersionOf(root);
        var changes = new List<string>();
        string? previousProductCode = null;

        // The steps run oldest first and build on each other, so a version 1 file goes through
        // both the version 2 and the version 3 step.
        if (fromVersion < 2)
        {
            previousProductCode = MigrateToVersion2(root, product, changes);
        }

        if (fromVersion < 3)
        {
            MigrateToVersion3(root, changes);
        }

        // A release build ignores what these keys say, so leaving them in only adds noise to the file.
        if (LicenseSpringAccount.IsReleaseAccount(product.Account))
        {
            RemoveBuildLockedKeys(root, changes);
        }

        // Never lowers the version. A file already at 5 stays at 5, and a file at 1 becomes 3.
        var toVersion = Math.Max(fromVersion, CurrentVersion);
        root[VersionKey] = toVersion;

        return new AppSettingsMigration(fromVersion, toVersion, changes, previousProductCode);
    }

    /// <summary>
    /// Rewrites <c>appsettings.json</c> in <paramref name="dataDirectory"/> when that is needed,
    /// keeping the file as it was first. Returns null when there is no such file, and the
    /// migration when there is -- unchanged, if it was already current.
    /// </summary>
    public static AppSettingsMigration? MigrateFile(string dataDirectory, LicenseSpringAccountProduct product)
    {
        var path = AppBootstrap.AppSettingsPath(dataDirectory);
        if (!File.Exists(path))
        {
            return null;
        }

        JsonObject? root;
        try
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            // A top-level array or a plain value gives null here, and the file is then left
            // untouched below.
            root = JsonNode.Parse(File.ReadAllText(path), documentOptions: options) as JsonObject;
        }
        catch (JsonException exception)
        {
            // Leave it alone: a file that cannot be read here will not read at startup either.
            Console.WriteLine("appsettings.json could not be read, so it was not migrated: " + exception.Message);
            return null;
        }

        if (root is null)
        {
            return null;
        }

        var migration = Migrate(root, product);
        // Changed is also true when only the version number moves, so a file without the version
        // key is rewritten just to add it.
        if (!migration.Changed)
        {
            return migration;
        }

        // The backup is named after the version the file came from and is written only once. A
        // later run therefore never replaces the first copy with one that was already migrated.
        var backupPath = Path.Combine(dataDirectory, $"appsettings.v{migration.FromVersion}.backup.json");
        if (!File.Exists(backupPath))
        {
            File.Copy(path, backupPath);
        }

        // Comments and trailing commas are accepted on read but are not kept in the rewritten
        // file.
        File.WriteAllText(path, root.ToJsonString(WriteOptions));

        Console.WriteLine($"appsettings.json migrated from version {migration.FromVersion} to {migration.ToVersion} (the previous file is kept as {Path.GetFileName(backupPath)}).");
        foreach (var change in migration.Changes)
        {
            Console.WriteLine("  " + change);
        }

        // This is set only when the product code was legacy and differed from this build's. That
        // includes a release account, where the code itself is left unchanged.
        var previousProductCode = migration.PreviousProductCode;
        if (previousProductCode is not null)
        {
            TagLastGoodLicense(dataDirectory, previousProductCode);
            SetAsideAirGapSelection(dataDirectory);
        }

        return migration;
    }

    /// <summary>
    /// Files without a version key count as version 1.
    /// </summary>
    public static int VersionOf(JsonObject root)
    {
        // A value that is not a JSON integer, such as "3" written as a string, also counts as
        // version 1.
        return root[VersionKey] is JsonValue value && value.TryGetValue<int>(out var version) ? version : 1;
    }

    private static string? MigrateToVersion2(JsonObject root, LicenseSpringAccountProduct product, List<string> changes)
    {
        var licenseSpring = Section(root, "LicenseSpring");
        var licensing = Section(root, "Licensing");

        string? previousProductCode = null;

        var productCode = licenseSpring["ProductCode"] is JsonValue code && code.TryGetValue<string>(out var value)
            ? value.Trim()
            : string.Empty;
        // A missing or blank code is read as the legacy code.
        var saidProductCode = productCode.Length == 0 ? LegacyProductCode : productCode;

        // A legacy product code that differs from this build's product is recorded, so that the
        // saved license data can be marked with it.
        if (IsLegacy(saidProductCode) && !string.Equals(saidProductCode, product.ProductCode, StringComparison.OrdinalIgnoreCase))
        {
            previousProductCode = saidProductCode;

            // On a release account the key stays as it is, and only the previous code is reported
            // back.
            if (!LicenseSpringAccount.IsReleaseAccount(product.Account))
            {
                licenseSpring["ProductCode"] = product.ProductCode;
                changes.Add($"LicenseSpring:ProductCode: '{saidProductCode}' -> '{product.ProductCode}' ({product.DisplayName}).");
            }
        }

        // A missing or empty policy list, or one that only names the legacy product, is replaced
        // with this build's product.
        var products = licensing["Products"] as JsonArray;
        // A policy entry with no string ProductCode counts as legacy. The list is kept only if
        // some entry names another product.
        var ownedByAnotherBuild = products is null
            || products.Count == 0
            || products.All(node => IsLegacy((node?["ProductCode"] as JsonValue)?.TryGetValue<string>(out var nodeCode) == true ? nodeCode : null));

        if (ownedByAnotherBuild)
        {
            licensing["Products"] = new JsonArray(AppBootstrap.BuildProductTemplate(product));
            changes.Add($"Licensing:Products: replaced with the {product.DisplayName} product and its policies.");
        }

        // A missing environment, or "dev" where this build's account is another one, is set to this build's account.
        var environment = licensing["Environment"] is JsonValue env && env.TryGetValue<string>(out var name) ? name : null;
        // Only an exact, case-sensitive "dev" is replaced. Any other named environment is kept.
        if (environment is null || (environment == "dev" && product.Account != "dev"))
        {
            licensing["Environment"] = product.Account;
            changes.Add($"Licensing:Environment: '{environment ?? ""}' -> '{product.Account}'.");
        }

        return previousProductCode;
    }

    private static void MigrateToVersion3(JsonObject root, List<string> changes)
    {
        if (root["Kestrel"] is not JsonObject kestrel)
        {
            // No Kestrel section, so nothing is added to the file.
            return;
        }

        // Arrange returns nothing, so a change is detected by comparing the section's text before
        // and after.
        var before = kestrel.ToJsonString();
        WebServer.Services.HttpsRedirect.Arrange(kestrel, "Endpoints", "DisabledEndpoints");

        if (kestrel.ToJsonString() != before)
        {
            changes.Add("Kestrel: HTTP addresses that are off now answer with a redirect to HTTPS.");
        }
    }

    private static void RemoveBuildLockedKeys(JsonObject root, List<string> changes)
    {
        if (root["LicenseSpring"] is not JsonObject licenseSpring)
        {
            return;
        }

        foreach (var key in LicenseSpringOptions.BuildLockedKeys)
        {
            // Matching ignores case, so every spelling of a key that differs only in case is
            // removed. ToList copies the keys first because the object cannot be changed while it
            // is being enumerated.
            foreach (var present in licenseSpring.Select(pair => pair.Key).Where(existing => string.Equals(existing, key, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                licenseSpring.Remove(present);
                changes.Add($"LicenseSpring:{present}: removed; a release build uses the value built into it.");
            }
        }
    }

    private static bool IsLegacy(string? productCode) =>
        string.IsNullOrWhiteSpace(productCode) || string.Equals(productCode.Trim(), LegacyProductCode, StringComparison.OrdinalIgnoreCase);

    private static JsonObject Section(JsonObject root, string name)
    {
        if (root[name] is JsonObject existing)
        {
            return existing;
        }

        var section = new JsonObject();
        root[name] = section;
        return section;
    }

    /// <summary>
    /// Marks the license saved in <c>last-good-license.json</c> with the product it was recorded
    /// against, unless it already names one.
    /// </summary>
    private static void TagLastGoodLicense(string dataDirectory, string productCode)
    {
        var path = Path.Combine(dataDirectory, LastGoodLicenseFileName);

        try
        {
            if (!File.Exists(path)
                || JsonNode.Parse(File.ReadAllText(path)) is not JsonObject root
                || root["License"] is not JsonObject license)
            {
                return;
            }

            // A code that is already present is kept, so running this again does not overwrite it.
            if (license["ProductCode"] is JsonValue existing && existing.TryGetValue<string>(out var value) && !string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            license["ProductCode"] = productCode;
            File.WriteAllText(path, root.ToJsonString(WriteOptions));
            Console.WriteLine($"  The saved license is marked as issued for product '{productCode}'.");
        }
        catch (Exception exception)
        {
            Console.WriteLine("  The saved license could not be marked with its product: " + exception.Message);
        }
    }

    /// <summary>
    /// The saved air-gap policy choice belongs to the old product. The file is moved to a backup
    /// instead of being deleted.
    /// </summary>
    private static void SetAsideAirGapSelection(string dataDirectory)
    {
        var path = Path.Combine(dataDirectory, AirGapSelectionFileName);

        try
        {
            if (!File.Exists(path))
            {
                return;
            }

            var kept = Path.Combine(dataDirectory, "airgap-selection.v1.backup.json");
            // File.Move does not overwrite, so an older set-aside copy is deleted first and only
            // the latest one is kept.
            if (File.Exists(kept))
            {
                File.Delete(kept);
            }

            File.Move(path, kept);
            Console.WriteLine("  The saved air-gap policy choice was for the old product, so it was set aside.");
        }
        catch (Exception exception)
        {
            Console.WriteLine("  The saved air-gap policy choice could not be set aside: " + exception.Message);
        }
    }
}
