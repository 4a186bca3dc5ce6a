/*
 * Reads two connection counts from this assembly's metadata attributes on the first access to
 * Capacity. It returns them as a BuiltInLicenseCapacity, or null when neither key yields a usable
 * number.
 */
using System.Reflection;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Capacity compiled into this build as assembly metadata. It is normal public application
/// metadata: builds must not rely on it remaining secret.
/// </summary>
internal static class EmbeddedLicenseCapacity
{
    public const string OtherConnectionsMetadataKey = "BradaVik.License.OtherConnections";
    public const string WebConnectionsMetadataKey = "BradaVik.License.WebConnections";

    /// <summary>
    /// The default Lazy runs Read at most once, even under concurrent first access, and caches the
    /// result, including null.
    /// </summary>
    private static readonly Lazy<BuiltInLicenseCapacity?> Value = new(Read);

    public static BuiltInLicenseCapacity? Capacity => Value.Value;

    private static BuiltInLicenseCapacity? Read()
    {
        int? otherConnections = null;
        int? webConnections = null;
        // When a key appears more than once, the later match overwrites the earlier one, even if
        // it parses to null.
        foreach (var metadata in typeof(EmbeddedLicenseCapacity).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
        {
            if (string.Equals(metadata.Key, OtherConnectionsMetadataKey, StringComparison.Ordinal))
                otherConnections = Parse(metadata.Value);
            else if (string.Equals(metadata.Key, WebConnectionsMetadataKey, StringComparison.Ordinal))
                webConnections = Parse(metadata.Value);
        }

        // If only one count is present, the other becomes zero. For example, other "5" with no web
        // key gives (5, 0).
        return otherConnections.HasValue || webConnections.HasValue
            ? new BuiltInLicenseCapacity(otherConnections ?? 0, webConnections ?? 0)
            : null;
    }

    private static int? Parse(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;
        // Surrounding spaces are allowed, but negatives and non-integers are rejected. For
        // example, " 12 " gives 12, while "-3" and "abc" give null.
        return int.TryParse(value.Trim(), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out var result) && result >= 0
            ? result
            : null;
    }
}
