using System;
using System.Collections.Concurrent;
using System.Threading.Channels;
using Microsoft.Extensions.Options;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// One license feature, as an immutable record that callers can pattern-match or compare.
/// </summary>
public sealed record LicenseFeatureInfo
{
    public string Code { get; init; } = string.Empty;
    public string? Name { get; init; }
    public LicenseFeatureType Type { get; init; }
    public bool IsExpired { get; init; }
    public DateTimeOffset? ExpiresAt { get; init; }
    public int? MaxConsumption { get; init; }
    public int? TotalConsumption { get; init; }
    /// <summary>
    /// Consumption fields stay null when the feature carries no consumption data, which is distinct
    /// from zero.
    /// </summary>
    public int? LocalConsumption { get; init; }
    public bool AllowOverages { get; init; }
    public int? MaxOverages { get; init; }
    /// <summary>
    /// When set, MaxConsumption is not a ceiling; overage settings only matter when this is false.
    /// </summary>
    public bool AllowUnlimitedConsumptions { get; init; }
    public bool IsFloating { get; init; }
    public int? FloatingSlotsCount { get; init; }
    public int? FloatingSlotsInUse { get; init; }
    public string? Metadata { get; init; }
}

/// <summary>
/// Result of a feature-availability check, designed so call sites can either branch on
/// <see cref="IsEnabled"/> or surface the underlying <see cref="LicensingStatus"/> to the user.
/// </summary>
public sealed class FeatureCheckResult
{
    /// <summary>Constructs a successful "feature enabled" result for the given feature code.</summary>
    public static FeatureCheckResult Enabled(string code) => new()
    {
        FeatureCode = code,
        IsEnabled = true,
        Status = LicensingStatus.Success
    };

    /// <summary>
    /// Constructs a result that indicates the feature is not enabled, optionally with a
    /// richer reason (the call site can pass the status that caused this).
    /// </summary>
    public static FeatureCheckResult Disabled(string code, LicensingStatus status = LicensingStatus.Success, string? message = null) => new()
    {
        FeatureCode = code,
        IsEnabled = false,
        Status = status,
        Message = message
    };

    /// <summary>
    /// Defaults to empty rather than null so callers can compare or log the code without a null
    /// check.
    /// </summary>
    public string FeatureCode { get; init; } = string.Empty;
    public bool IsEnabled { get; init; }
    /// <summary>
    /// Disabled results default this to Success, so a disabled feature does not by itself signal a
    /// licensing failure; read Message or a non-success Status for the cause.
    /// </summary>
    public LicensingStatus Status { get; init; }
    public string? Message { get; init; }
}
