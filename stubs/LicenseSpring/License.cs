// LicenseSpring stand-in: the licence as the server reads it. The stand-in's licence server never
// grants one, so nothing implements ILicense here. See LicenseManager.cs.
namespace LicenseSpring;

public enum LicenseType
{
    Perpetual,
    TimeLimited,
    Subscription,
    Consumption
}

public sealed class CustomField
{
    public string? Name { get; init; }
    public string? Value { get; init; }
}

public sealed class LicenseFeature
{
    public enum Type
    {
        Activation,
        Consumption
    }

    public string Code { get; init; } = string.Empty;
    public string? Name { get; init; }
    public Type? FeatureType { get; init; }
    public DateTime ExpiryDate { get; init; }
    public int MaxConsumption { get; init; }
    public bool IsExpired() => ExpiryDate != default && ExpiryDate < DateTime.Now;
}

public interface ILicense
{
    string Key();
    bool IsValid();
    bool IsExpired();
    bool IsTrial();
    bool IsAirGapped();
    bool IsOfflineActivated();
    bool IsGracePeriodStarted();
    bool IsMaintenancePeriodExpired();
    bool IsDeviceTransferAllowed();
    bool IsDeviceTransferLimited();
    LicenseType Type();
    string? Status();
    uint PolicyId();
    DateTime ValidityPeriod();
    DateTime ValidityWithGracePeriod();
    DateTime MaintenancePeriod();
    DateTime LastCheckDateUTC();
    DateTime GracePeriodEndDateTimeUTC();
    double GracePeriodHoursRemaining();
    uint SubscriptionGracePeriod();
    int DaysRemaining();
    int DaysPassedSinceLastCheck();
    int TransferCount();
    int TransferLimit();
    IEnumerable<CustomField> CustomFields();
    IEnumerable<LicenseFeature> Features();
    LicenseFeature? Feature(string code);
    void Check(InstallationFile? installationFile = null, bool silent = false);
    void LocalCheck();
    bool UpdateOffline(string path);
    bool Deactivate(bool removeLocalData = false);
    string DeactivateOffline(string? deactivationRequestFile = null, string? directory = null);
    string GetAirGapDeactivationCode(string initializationCode);
    void DeactivateAirGap(string confirmationCode);
}
