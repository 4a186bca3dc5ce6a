using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The parts of the master license that drive what is pushed to the instances.
/// </summary>
public sealed record LicenseFingerprint(
    string? LicenseId,
    DateTimeOffset? Expiry,
    string Quantities,
    bool IsValid)
{
    /// <summary>
    /// Quantities falls back to an empty string, so a license without items still compares by value
    /// against another without items.
    /// </summary>
    public static LicenseFingerprint From(MasterLicenseModel master) =>
        new(master.LICENSE_ID,
            master.DATE_TIME_OF_EXPIRY,
            LicenseItems.Serialize(LicenseItems.Of(master)) ?? string.Empty,
            master.IsValid);

    public string Describe()
    {
        // Expiry is rendered in UTC so the same instant logs identically whatever offset it was
        // stored with.
        var expiry = Expiry is { } value ? value.ToUniversalTime().ToString("u") : "no expiry";
        return $"{LicenseId ?? "(no id)"} / {expiry} / [{Quantities}] / valid={IsValid}";
    }
}
