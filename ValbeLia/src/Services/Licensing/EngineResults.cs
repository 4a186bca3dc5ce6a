/*
 * Defines the request and result shapes passed between the licensing engine and its callers:
 * device identity, activation and offline or air-gap exchanges, consumption requests, a
 * point-in-time license snapshot and a general result. Apart from two members of LicensingResult,
 * every property is init-only, so values are fixed once an object is built. The result types offer
 * Ok or Success and Failure factories that set Status and fill only the fields for that outcome.
 * EntitlementResolver reads a snapshot's Features and CustomFields to build a LicenseEntitlements,
 * which is the type of the snapshot's Entitlements property.
 */
using System;
using System.Collections.Generic;

namespace ValbeLia.Services.Licensing
{
    public sealed class DeviceInfo
    {
        public string? HardwareId { get; init; }
        public string? DeviceIdAlgorithm { get; init; }
        public bool VmDetectionEnabled { get; init; }
        /// <summary>
        /// Nullable, so the null left by Unconfigured stays distinct from an explicit false.
        /// </summary>
        public bool? IsVirtualMachine { get; init; }
        public string? HypervisorName { get; init; }
        public VmPolicy ConfiguredVmPolicy { get; init; }

        /// <summary>
        /// Sets only the VM policy, which defaults to Allow; HardwareId, algorithm,
        /// IsVirtualMachine and HypervisorName stay null and VmDetectionEnabled stays false.
        /// </summary>
        public static DeviceInfo Unconfigured(VmPolicy policy = VmPolicy.Allow) => new()
        {
            ConfiguredVmPolicy = policy
        };
    }

    /// <summary>
    /// Every other status, Success included, returns false.
    /// </summary>
    public static class LicensingStatusExtensions
    {
        // Offline and Error both count as transport failures.
        public static bool IsTransportFailure(this LicensingStatus status)
            => status is LicensingStatus.Offline or LicensingStatus.Error;
    }

    public sealed class ActivationRequest
    {
        public string? LicenseKey { get; init; }
        public string? ProductKey { get; init; }
        public IReadOnlyDictionary<string, string>? DeviceVariables { get; init; }
    }

    public sealed class OfflineRequestResult
    {
        public LicensingStatus Status { get; init; }
        public string? Message { get; init; }
        public byte[]? RequestFile { get; init; }
        public string? FileName { get; init; }

        /// <summary>
        /// Message stays null, and the byte array is stored by reference as passed.
        /// </summary>
        public static OfflineRequestResult Ok(byte[] requestFile, string fileName) => new()
        {
            Status = LicensingStatus.Success,
            RequestFile = requestFile,
            FileName = fileName
        };

        /// <summary>
        /// RequestFile and FileName stay null here, so read them only after checking Status.
        /// </summary>
        public static OfflineRequestResult Failure(LicensingStatus status, string message) => new()
        {
            Status = status,
            Message = message
        };
    }

    public sealed class OfflineActivationResponse
    {
        /// <summary>
        /// Defaults to an empty array when not set, so a response built without a file has length
        /// zero rather than null.
        /// </summary>
        public byte[] ResponseFile { get; init; } = Array.Empty<byte>();
    }

    public sealed class AirGapActivationCodeResult
    {
        public LicensingStatus Status { get; init; }
        public string? Message { get; init; }
        public string? ActivationCode { get; init; }

        /// <summary>
        /// Message stays null on success.
        /// </summary>
        public static AirGapActivationCodeResult Ok(string activationCode) => new()
        {
            Status = LicensingStatus.Success,
            ActivationCode = activationCode
        };

        /// <summary>
        /// ActivationCode stays null on failure.
        /// </summary>
        public static AirGapActivationCodeResult Failure(LicensingStatus status, string message) => new()
        {
            Status = status,
            Message = message
        };
    }

    public sealed class AirGapConfirmation
    {
        /// <summary>
        /// Both string members default to empty rather than null when not set.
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
        /// <summary>
        /// The type does no range check, so zero or negative amounts reach whatever consumes this
        /// request.
        /// </summary>
        public int Amount { get; init; }
    }

    /// <summary>
    /// Nullable members can stay null when unset, while the plain bools default to false and the
    /// ints to zero.
    /// </summary>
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
        public string? RawStatus { get; init; }
        public bool? IsOfflineActivated { get; init; }
        public bool? IsAirGapped { get; init; }
        /// <summary>
        /// Both collections default to empty arrays, so readers can enumerate them without a null
        /// check.
        /// </summary>
        public IReadOnlyCollection<string> EnabledFeatures { get; init; } = Array.Empty<string>();
        public IReadOnlyCollection<LicenseFeatureInfo> Features { get; init; } = Array.Empty<LicenseFeatureInfo>();
        /// <summary>
        /// The default map ignores case on keys, but a dictionary supplied at init replaces it and
        /// keeps its own comparer.
        /// </summary>
        public IReadOnlyDictionary<string, string> CustomFields { get; init; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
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
        public int? MaxOfflineDays { get; init; }
        public OfflineAllowanceSource OfflineAllowanceSource { get; init; }
        public int? OfflineDaysRemaining { get; init; }
        public bool IsOfflineAllowanceExceeded { get; init; }
        public bool RequiresOnlineRevalidation { get; init; }
    }

    public sealed class LicensingResult
    {
        public LicensingStatus Status { get; init; }
        public string? Message { get; init; }
        public LicenseSnapshot? License { get; init; }

        /// <summary>
        /// Settable, unlike the other members, so these can be filled in after a Success or Failure
        /// factory has built the result.
        /// </summary>
        public bool OverAllocated { get; set; }
        public string? OverAllocatedMessage { get; set; }

        /// <summary>
        /// True only for Success; every other status counts as not succeeded.
        /// </summary>
        public bool Succeeded => Status == LicensingStatus.Success;

        public static LicensingResult Success(LicenseSnapshot? license = null, string? message = null) => new()
        {
            Status = LicensingStatus.Success,
            License = license,
            Message = message
        };

        /// <summary>
        /// A failure can still carry a snapshot alongside its status.
        /// </summary>
        public static LicensingResult Failure(LicensingStatus status, string? message = null, LicenseSnapshot? license = null) => new()
        {
            Status = status,
            Message = message,
            License = license
        };
    }
}
