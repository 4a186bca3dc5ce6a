/*
 * Registers the licensing options, the built-in capacity service, the runtime state store and one
 * provider chosen by the Licensing:ActiveProvider setting; the two hosted background services are
 * registered by a separate call. LicenseSpring keys are filled in by a post-configure step that
 * prefers configured values over embedded ones and records where each came from. An unrecognised
 * provider name throws during registration.
 */
using Microsoft.Extensions.Options;

namespace ValbeLia.Services.Licensing;

public static class LicensingServiceCollectionExtensions
{
    /// <summary>
    /// Registers the licensing configuration and the active provider. Provider
    /// selection is config-driven: set <c>Licensing:ActiveProvider</c> to the desired
    /// provider name (currently only LicenseSpring is supported).
    /// </summary>
    public static IServiceCollection AddLicensing(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<LicensingOptions>(configuration.GetSection("Licensing"));
        services.Configure<LicenseSpringOptions>(configuration.GetSection("LicenseSpring"));
        // PostConfigure runs after the Configure binding above, so embedded keys only fill values
        // that the LicenseSpring section left blank.
        services.PostConfigure<LicenseSpringOptions>(ApplyEmbeddedCredentials);

        services.AddSingleton<BuiltInLicenseService>(sp => new BuiltInLicenseService(
            EmbeddedLicenseCapacity.Capacity,
            sp.GetService<ILogger<BuiltInLicenseService>>()));

        services.AddSingleton<LicensingRuntimeStateStore>();

        var activeProvider = configuration["Licensing:ActiveProvider"];
        switch (activeProvider)
        {
            // A missing or empty setting falls back to LicenseSpring.
            case null or "" or "LicenseSpring":
                services.AddSingleton<ILicensingProvider, LicenseSpringLicensingProvider>();
                break;
            default:
                throw new InvalidOperationException(
                    $"Unknown licensing provider '{activeProvider}'. Supported: " +
                    "LicenseSpring" + ".");
        }

        return services;
    }

    internal static void ApplyEmbeddedCredentials(LicenseSpringOptions options)
    {
        var (apiKey, apiSource) = Resolve(options.ApiKey, EmbeddedLicenseSpringCredentials.ApiKey);
        var (sharedKey, sharedSource) = Resolve(options.SharedKey, EmbeddedLicenseSpringCredentials.SharedKey);

        options.ApiKey = apiKey;
        options.SharedKey = sharedKey;
        // The air-gap key is resolved the same way, but its source does not count toward
        // CredentialSource.
        options.AirGapPublicKey = Resolve(options.AirGapPublicKey, EmbeddedLicenseSpringCredentials.AirGapPublicKey).Value;
        // Example: an API key from configuration with an embedded shared key gives Mixed, and both
        // absent gives None.
        options.CredentialSource = apiSource == sharedSource ? apiSource : LicenseSpringCredentialSource.Mixed;
    }

    private static (string? Value, LicenseSpringCredentialSource Source) Resolve(string? configured, string embedded)
    {
        // A whitespace-only configured value counts as absent; configured values are trimmed,
        // while embedded ones are returned as they are.
        if (!string.IsNullOrWhiteSpace(configured))
            return (configured.Trim(), LicenseSpringCredentialSource.Configuration);

        if (!string.IsNullOrWhiteSpace(embedded))
            return (embedded, LicenseSpringCredentialSource.Embedded);

        return (null, LicenseSpringCredentialSource.None);
    }

    public static IServiceCollection AddLicensingBackgroundServices(this IServiceCollection services)
    {
        services.AddHostedService<LicensingBackgroundService>();
        services.AddHostedService<LicenseAllocationBackgroundService>();
        return services;
    }
}
