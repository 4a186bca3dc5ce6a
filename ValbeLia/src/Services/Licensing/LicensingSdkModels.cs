/*
 * Plain data carriers passed between the licensing layer and its callers: activation and
 * consumption inputs, results for the offline-file and air-gap steps, the licence snapshot, and
 * the general operation result. The step results and LicensingResult are built through Ok/Success
 * and Failure factories that set Status together with the matching payload. LicenseSnapshot
 * carries the raw features and custom fields that EntitlementResolver reads, next to the
 * entitlements it produces.
 */
using System;
using System.Collections.Generic;

namespace ValbeLia.Services.Licensing;

public static class LicensingStatusExtensions
{
    /// <summary>
    /// Returns true only for Offline and Error, so a caller can tell a failed exchange from a
    /// licence-level status.
    /// </summary>
    public static bool IsTransportFailure(this LicensingStatus status)
        => status is LicensingStatus.Offline or LicensingStatus.Error;
}

public sealed class ActivationRequest
{
    public string? LicenseKey { get; init; }

    public string? ProductKey { get; init; }

    public IReadOnlyDictionary<string, string>? DeviceVariables { get; init; }
}

/// <summary>
/// Result of the offline activation request step.
/// </summary>
public sealed class OfflineRequestResult
{
    public LicensingStatus Status { get; init; }

    public string? Message { get; init; }

    public byte[]? RequestFile { get; init; }

    public string? FileName { get; init; }

    /// <summary>
    /// Leaves Message null; on success only the file bytes and name are filled.
    /// </summary>
    public static OfflineRequestResult Ok(byte[] requestFile, string fileName)
        => new()
        {
            Status = LicensingStatus.Success,
            RequestFile = requestFile,
            FileName = fileName
        };

    /// <summary>
    /// Leaves RequestFile and FileName null, so callers check Status before reading the file.
    /// </summary>
    public static OfflineRequestResult Failure(LicensingStatus status, string message)
        => new()
        {
            Status = status,
            Message = message
        };
}

public sealed class OfflineActivationResponse
{
    /// <summary>
    /// Defaults to an empty array, so an unset response is never null.
    /// </summary>
    public byte[] ResponseFile { get; init; } = [];
}

/// <summary>
/// Result of the air-gap activation code request step.
/// </summary>
public sealed class AirGapActivationCodeResult
{
    public LicensingStatus Status { get; init; }

    public string? Message { get; init; }

    public string? ActivationCode { get; init; }

    public static AirGapActivationCodeResult Ok(string activationCode)
        => new()
        {
            Status = LicensingStatus.Success,
            ActivationCode = activationCode
        };

    /// <summary>
    /// Leaves ActivationCode null; callers check Status before reading the code.
    /// </summary>
    public static AirGapActivationCodeResult Failure(LicensingStatus status, string message)
        => new()
        {
            Status = status,
            Message = message
        };
}

public sealed class AirGapConfirmation
{
    /// <summary>
    /// Defaults to an empty string, like ConfirmationCode, so neither key is ever null.
    /// </summary>
    public string LicenseKey { get; init; } = string.Empty;

    public string ConfirmationCode { get; init; } = string.Empty;

    public uint PolicyId { get; init; }

    public byte[]? PolicyFile { get; init; }

    public string? PolicyFileName { get; init; }

    public string? BundledPolicyFileName { get; init; }
}

public sealed class ConsumptionRequest
{
    public string? FeatureCode { get; init; }

    public int Amount { get; init; }
}

/// <summary>Projection of the active license.</summary>
public sealed class LicenseSnapshot
{
    public bool IsValid { get; init; }

    public bool IsExpired { get; init; }

    public bool IsTrial { get; init; }

    public string? LicenseKey { get; init; }

    public string? ProductCode { get; init; }

    public string? HardwareId { get; init; }

    public DateTimeOffset? ExpiresAt { get; init; }

    public int? DaysRemaining { get; init; }

    public LicenseEntitlements? Entitlements { get; init; }

    /// <summary>
    /// Defaults to empty, like Features below, so an unset snapshot can be enumerated without null
    /// checks.
    /// </summary>
    public IReadOnlyCollection<string> EnabledFeatures { get; init; } = [];

    public string? RawStatus { get; init; }

    public bool? IsOfflineActivated { get; init; }

    public bool? IsAirGapped { get; init; }

    public LicenseModel? EffectiveModel { get; init; }

    public LicenseModelSource ModelSource { get; init; }

    public string? SdkLicenseType { get; init; }

    public uint? PolicyId { get; init; }

    public string? ResolvedPolicyKey { get; init; }

    public GraceSource GraceSource { get; init; }

    public int? DaysUntilExpiry { get; init; }

    public bool IsExpiryWarning { get; init; }

    public bool IsInGracePeriod { get; init; }

    public DateTimeOffset? GraceEndsAt { get; init; }

    public DateTimeOffset? MaintenanceExpiresAt { get; init; }

    public int? MaintenanceDaysRemaining { get; init; }

    public bool IsMaintenanceExpired { get; init; }

    public bool IsMaintenanceWarning { get; init; }

    public int? TransferCount { get; init; }

    public int? TransferLimit { get; init; }

    public bool? IsDeviceTransferAllowed { get; init; }

    public bool? IsDeviceTransferLimited { get; init; }

    public DateTimeOffset? LastOnlineCheckAt { get; init; }

    public int? DaysSinceLastOnlineCheck { get; init; }

    public bool IsNetworkGraceStarted { get; init; }

    public DateTimeOffset? NetworkGraceEndsAt { get; init; }

    public IReadOnlyCollection<LicenseFeatureInfo> Features { get; init; } = [];

    /// <summary>
    /// The default dictionary ignores case, so custom-field lookups by EntitlementResolver match
    /// names in any casing. A dictionary passed in keeps its own comparer.
    /// </summary>
    public IReadOnlyDictionary<string, string> CustomFields { get; init; }
        = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public int? MaxOfflineDays { get; init; }

    public OfflineAllowanceSource OfflineAllowanceSource { get; init; }

    public int? OfflineDaysRemaining { get; init; }

    public bool IsOfflineAllowanceExceeded { get; init; }

    public bool RequiresOnlineRevalidation { get; init; }
}

/// <summary>
/// Outcome of a licensing operation.
/// </summary>
public sealed class LicensingResult
{
    public LicensingStatus Status { get; init; }

    public string? Message { get; init; }

    public LicenseSnapshot? License { get; init; }

    /// <summary>
    /// Unlike the other members, this and OverAllocatedMessage can be set after the result is
    /// built.
    /// </summary>
    public bool OverAllocated { get; set; }

    public string? OverAllocatedMessage { get; set; }

    /// <summary>
    /// True only for Success; every other status, including transport failures, counts as not
    /// succeeded.
    /// </summary>
    public bool Succeeded => Status == LicensingStatus.Success;

    public static LicensingResult Success(LicenseSnapshot? license = null, string? message = null)
        => new()
        {
            Status = LicensingStatus.Success,
            License = license,
            Message = message
        };

    /// <summary>
    /// A snapshot can ride along with a failure, for example to show the licence state that caused
    /// it.
    /// </summary>
    public static LicensingResult Failure(LicensingStatus status, string? message = null, LicenseSnapshot? license = null)
        => new()
        {
            Status = status,
            Message = message,
            License = license
        };
}
