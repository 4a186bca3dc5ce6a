/*
 * Declares the contract for a licensing backend and the enums its results use. A provider reports
 * whether it is configured and its hardware id, and activates, checks, consumes and deactivates
 * licenses online. The offline and air-gap methods work in pairs: one produces a request or code
 * to carry elsewhere, and a later call takes back the matching response or confirmation.
 */
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Notifications;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Success is zero, so a default-initialized status reads as Success; every other member names a
/// distinct outcome that callers must handle.
/// </summary>
public enum LicensingStatus
{
    Success,

    NotActivated,

    Invalid,

    Expired,

    Offline,

    NotFound,

    NotSupported,

    VmNotAllowed,

    Error,

    Lost,

    Suspended,

    RevokedNonRenewable
}

/// <summary>
/// Unknown comes first, so a default-initialized value claims neither feature type.
/// </summary>
public enum LicenseFeatureType
{
    Unknown,

    Activation,

    Consumption
}

/// <summary>
/// Names where the license signing key is loaded from.
/// </summary>
public enum LicenseSigningKeySource
{
    Database,

    File
}

public interface ILicensingProvider
{
    string Name { get; }

    bool IsConfigured { get; }

    string HardwareId { get; }

    DeviceInfo GetDeviceInfo();

    Task<LicensingResult> ActivateAsync(ActivationRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// By default the local license data is kept; pass true to remove it as well.
    /// </summary>
    Task<LicensingResult> DeactivateAsync(bool removeLocalData = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// forceOnline defaults to false, leaving the provider free to answer without a network round
    /// trip.
    /// </summary>
    Task<LicensingResult> CheckAsync(bool forceOnline = false, CancellationToken cancellationToken = default);

    Task<FeatureCheckResult> CheckFeatureAsync(string featureCode, CancellationToken cancellationToken = default);

    Task<LicensingResult> ConsumeAsync(ConsumptionRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// Produces an offline request from the same ActivationRequest that ActivateAsync takes;
    /// ActivateOfflineAsync then takes the response to that request.
    /// </summary>
    Task<OfflineRequestResult> CreateOfflineActivationRequestAsync(ActivationRequest request,
        CancellationToken cancellationToken = default);

    Task<LicensingResult> ActivateOfflineAsync(OfflineActivationResponse response,
        CancellationToken cancellationToken = default);

    Task<OfflineRequestResult> CreateOfflineDeactivationRequestAsync(CancellationToken cancellationToken = default);

    Task<LicensingResult> RefreshOfflineAsync(OfflineActivationResponse response,
        CancellationToken cancellationToken = default);

    Task<AirGapActivationCodeResult> GenerateAirGapActivationCodeAsync(string licenseKey, string initializationCode,
        CancellationToken cancellationToken = default);

    Task<LicensingResult> ConfirmAirGapActivationAsync(AirGapConfirmation confirmation,
        CancellationToken cancellationToken = default);

    Task<AirGapActivationCodeResult> GenerateAirGapDeactivationCodeAsync(string initializationCode,
        CancellationToken cancellationToken = default);

    Task<LicensingResult> ConfirmAirGapDeactivationAsync(string confirmationCode,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both the device id algorithm and the password are optional and default to null.
    /// </summary>
    Task<LicensingResult> RelinkAsync(string? deviceIdAlgorithm = null, string? userPassword = null,
        CancellationToken cancellationToken = default);
}
