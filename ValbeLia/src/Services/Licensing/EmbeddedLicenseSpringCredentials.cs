/*
 * Reads an API key, a shared key and an optional public key from this assembly's metadata once,
 * when any property is first used. Each value is trimmed, and blank or missing values become null.
 * HasCredentials then requires both the API key and the shared key to be present.
 */
using System.Reflection;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Client credentials compiled into this build as normal assembly metadata. Compiled-in values
/// can be read and replaced from outside the build.
/// </summary>
internal static class EmbeddedLicenseSpringCredentials
{
    public const string ApiKeyMetadataKey = "LicenseSpring.ApiKey";
    public const string SharedKeyMetadataKey = "LicenseSpring.SharedKey";
    public const string AirGapPublicKeyMetadataKey = "LicenseSpring.AirGapPublicKey";

    /// <summary>
    /// One lazily built tuple means the attribute scan happens once, and all three properties read
    /// from that same result.
    /// </summary>
    private static readonly Lazy<(string? ApiKey, string? SharedKey, string? AirGapPublicKey)>
        Credentials = new(Read);

    public static string? ApiKey => Credentials.Value.ApiKey;
    public static string? SharedKey => Credentials.Value.SharedKey;
    public static string? AirGapPublicKey => Credentials.Value.AirGapPublicKey;

    /// <summary>True when both activation credentials are present. A public key is optional.</summary>
    public static bool HasCredentials =>
        !string.IsNullOrWhiteSpace(ApiKey) && !string.IsNullOrWhiteSpace(SharedKey);

    private static (string? ApiKey, string? SharedKey, string? AirGapPublicKey) Read()
    {
        string? apiKey = null, sharedKey = null, publicKey = null;

        // Matching is ordinal and case-sensitive on the key. If a key repeats, the later value
        // replaces the earlier one.
        foreach (var value in typeof(EmbeddedLicenseSpringCredentials).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
        {
            if (string.Equals(value.Key, ApiKeyMetadataKey, StringComparison.Ordinal))
                apiKey = value.Value;
            else if (string.Equals(value.Key, SharedKeyMetadataKey, StringComparison.Ordinal))
                sharedKey = value.Value;
            else if (string.Equals(value.Key, AirGapPublicKeyMetadataKey, StringComparison.Ordinal))
                publicKey = value.Value;
        }

        // Normalizing here means callers only ever see null or trimmed, non-blank text.
        return (Normalize(apiKey), Normalize(sharedKey), Normalize(publicKey));
    }

    /// <summary>
    /// For example, "  abc " becomes "abc", while "   " or null becomes null.
    /// </summary>
    private static string? Normalize(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
