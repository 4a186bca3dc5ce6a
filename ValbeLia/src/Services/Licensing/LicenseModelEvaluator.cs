/*
 * Combines a license state snapshot and optional product policy settings into one evaluation
 * covering the license model, expiry warning, grace window and maintenance status. Evaluate
 * resolves a policy first, then the model (which can fall back on that policy), checks maintenance
 * separately, and adds day counts and a grace window only when an expiry date is present. Each
 * time comparison uses the caller-supplied now, so the same input always gives the same result.
 * Model and grace resolution each try their sources in a fixed priority order and take the first
 * match.
 */
using System;
using System.Linq;

namespace ValbeLia.Services.Licensing;

public sealed record LicenseStateInput
{
    public bool IsExpired { get; init; }
    public bool IsTrial { get; init; }
    public DateTimeOffset? ExpiresAt { get; init; }
    public string? SdkLicenseType { get; init; }
    public uint? PolicyId { get; init; }
    public DateTimeOffset? ValidityWithGracePeriod { get; init; }
    public int? SubscriptionGraceHours { get; init; }
    public DateTimeOffset? MaintenanceExpiresAt { get; init; }
    public bool? IsMaintenanceExpired { get; init; }
}

/// <summary>
/// DaysUntilExpiry, GraceEndsAt and the maintenance date and day count stay null when the matching
/// input date is absent.
/// </summary>
public sealed record LicenseEvaluation
{
    public LicenseModel? EffectiveModel { get; init; }
    public LicenseModelSource ModelSource { get; init; }
    public string? ResolvedPolicyKey { get; init; }

    public int? DaysUntilExpiry { get; init; }
    public bool IsExpiryWarning { get; init; }

    public bool IsInGracePeriod { get; init; }
    public DateTimeOffset? GraceEndsAt { get; init; }
    public GraceSource GraceSource { get; init; }

    /// <summary>
    /// True only when the SDK reports expiry and no grace window is active, so a license still
    /// inside grace counts as live.
    /// </summary>
    public bool IsEffectivelyExpired { get; init; }

    public DateTimeOffset? MaintenanceExpiresAt { get; init; }
    public int? MaintenanceDaysRemaining { get; init; }
    public bool IsMaintenanceExpired { get; init; }
    public bool IsMaintenanceWarning { get; init; }
}

public static class LicenseModelEvaluator
{
    /// <summary>
    /// The policy must be resolved before the model, because ResolveModel can take its model from
    /// that policy when the SDK type gives none.
    /// </summary>
    public static LicenseEvaluation Evaluate(LicenseStateInput state, LicensedProductOptions? product,
        int expiryWarningDays, int maintenanceWarningDays, DateTimeOffset now)
    {
        var policy = ResolvePolicy(state, product);
        var (model, modelSource) = ResolveModel(state, policy);
        var maint = EvaluateMaintenance(state, maintenanceWarningDays, now);

        // Without an expiry date there is no day count and no grace window, so the SDK expired
        // flag is passed through unchanged.
        if (state.ExpiresAt is null)
        {
            return new LicenseEvaluation
            {
                EffectiveModel = model,
                ModelSource = modelSource,
                ResolvedPolicyKey = policy?.Key,
                GraceSource = GraceSource.None,
                IsEffectivelyExpired = state.IsExpired,
                MaintenanceExpiresAt = maint.ExpiresAt,
                MaintenanceDaysRemaining = maint.DaysRemaining,
                IsMaintenanceExpired = maint.IsExpired,
                IsMaintenanceWarning = maint.IsWarning
            };
        }

        var expiry = state.ExpiresAt.Value;
        // Ceiling rounds partial days up: 1.2 days left gives 2, half a day past expiry gives 0,
        // and 1.5 days past gives -1.
        var daysRemaining = (int)Math.Ceiling((expiry - now).TotalDays);

        // grace window length + position
        var (graceEndsAt, graceSource) = ResolveGrace(state, model, policy, product, expiry);

        // active = past sdk expiry but within the tolerated window
        var isInGracePeriod = state.IsExpired && graceEndsAt is not null && now <= graceEndsAt.Value;
        // The range check needs days from 0 to expiryWarningDays, so with 7 warning days, 5 days
        // left warns, while 8 left or an SDK-expired license does not.
        var isExpiryWarning = !state.IsExpired && daysRemaining >= 0 && daysRemaining <= expiryWarningDays;

        return new LicenseEvaluation
        {
            EffectiveModel = model,
            ModelSource = modelSource,
            ResolvedPolicyKey = policy?.Key,
            DaysUntilExpiry = daysRemaining,
            IsExpiryWarning = isExpiryWarning,
            IsInGracePeriod = isInGracePeriod,
            GraceEndsAt = graceEndsAt,
            GraceSource = graceEndsAt is null ? GraceSource.None : graceSource,
            // explicitly expired AND no tolerated grace window left
            IsEffectivelyExpired = state.IsExpired && !isInGracePeriod,
            MaintenanceExpiresAt = maint.ExpiresAt,
            MaintenanceDaysRemaining = maint.DaysRemaining,
            IsMaintenanceExpired = maint.IsExpired,
            IsMaintenanceWarning = maint.IsWarning
        };
    }

    /// <summary>
    /// Returns null when the product has no policies or no policy can be chosen unambiguously.
    /// </summary>
    internal static LicensePolicyOptions? ResolvePolicy(LicenseStateInput state, LicensedProductOptions? product)
    {
        var policies = product?.Policies;
        if (policies is null || policies.Count == 0)
            return null;

        // 1. registered policy id (non-zero)
        if (state.PolicyId is { } pid && pid != 0)
        {
            var byId = policies.FirstOrDefault(p => p.PolicyId == pid);
            if (byId is not null)
                return byId;
        }

        // 2. unique policy of the sdk-derived model
        var sdkModel = ParseSdkModel(state.SdkLicenseType);
        if (sdkModel is not null)
        {
            // If two or more policies share the SDK model, none is chosen.
            var candidates = policies.Where(p => p.Model == sdkModel.Value).ToList();
            if (candidates.Count == 1)
                return candidates[0];
        }

        return null;
    }

    /// <summary>
    /// Priority is a recognized SDK type, then the unmodeled Consumption type (which yields no
    /// model), then the policy's model, then a guess from whether an expiry date exists.
    /// </summary>
    private static (LicenseModel?, LicenseModelSource) ResolveModel(LicenseStateInput state, LicensePolicyOptions? policy)
    {
        var sdkModel = ParseSdkModel(state.SdkLicenseType);
        if (sdkModel is not null)
            return (sdkModel.Value, LicenseModelSource.Sdk);

        // consumption is explicitly unmodeled — never infer it, even via policy.
        if (IsUnmodeledSdkType(state.SdkLicenseType))
            return (null, LicenseModelSource.Sdk);

        if (policy is not null)
            return (policy.Model, LicenseModelSource.Policy);

        // heuristic fallback from expiry presence
        if (state.ExpiresAt is null)
            return state.IsTrial
                ? (null, LicenseModelSource.Unknown)
                : (LicenseModel.Perpetual, LicenseModelSource.ExpiryHeuristic);

        // Reached only with an expiry date and no SDK or policy model, so trial and non-trial
        // licenses alike become TimeLimited here.
        return (LicenseModel.TimeLimited, LicenseModelSource.ExpiryHeuristic);
    }

    /// <summary>
    /// Input is trimmed and lowercased invariantly, so " Time-Limited " maps to TimeLimited; null
    /// or unrecognized text gives null.
    /// </summary>
    internal static LicenseModel? ParseSdkModel(string? sdkLicenseType) => sdkLicenseType?.Trim().ToLowerInvariant() switch
    {
        "perpetual" => LicenseModel.Perpetual,
        "timelimited" or "time-limited" or "time_limited" => LicenseModel.TimeLimited,
        "subscription" => LicenseModel.Subscription,
        _ => null
    };

    /// <summary>
    /// Matches Consumption without regard to case or surrounding spaces.
    /// </summary>
    internal static bool IsUnmodeledSdkType(string? sdkLicenseType)
        => string.Equals(sdkLicenseType?.Trim(), "Consumption", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Sources are tried from A to D and the first match wins; for example, 48 subscription grace
    /// hours give expiry plus 48 hours, and a policy with 14 grace days gives expiry plus 14 days.
    /// </summary>
    private static (DateTimeOffset? GraceEndsAt, GraceSource Source) ResolveGrace(
        LicenseStateInput state, LicenseModel? model, LicensePolicyOptions? policy,
        LicensedProductOptions? product, DateTimeOffset expiry)
    {
        // A. sdk absolute window wins (only if it extends past hard expiry)
        if (state.ValidityWithGracePeriod is { } absEnd && absEnd > expiry)
            return (absEnd, GraceSource.Sdk);

        // B. sdk subscription boundary padding
        if (model == LicenseModel.Subscription
            && state.SubscriptionGraceHours is > 0 and var hours)
            return (expiry.AddHours(hours), GraceSource.SdkSubscription);

        // C. exact policy
        if (policy?.GracePeriodDays is > 0 and var days)
            return (expiry.AddDays(days), GraceSource.Policy);

        // D. policy-by-model, only when unambiguous
        if (policy is null && model is { } m && product?.Policies is { Count: > 0 } pols)
        {
            // Duplicate day counts are collapsed, so two matching policies that both give 7 days
            // still count as unambiguous, while 7 and 14 give no grace.
            var graces = pols
                .Where(p => p.Model == m && p.GracePeriodDays is > 0)
                .Select(p => p.GracePeriodDays!.Value)
                .Distinct()
                .ToList();
            if (graces.Count == 1)
                return (expiry.AddDays(graces[0]), GraceSource.PolicyByModel);
        }

        return (null, GraceSource.None);
    }

    /// <summary>
    /// An explicit IsMaintenanceExpired flag overrides the date comparison, and a missing date
    /// gives no day count and no warning.
    /// </summary>
    private static (DateTimeOffset? ExpiresAt, int? DaysRemaining, bool IsExpired, bool IsWarning) EvaluateMaintenance(
        LicenseStateInput state, int maintenanceWarningDays, DateTimeOffset now)
    {
        if (state.MaintenanceExpiresAt is null)
            return (null, null, state.IsMaintenanceExpired ?? false, false);

        var expiresAt = state.MaintenanceExpiresAt.Value;
        var isExpired = state.IsMaintenanceExpired ?? now > expiresAt;

        // An expired maintenance period reports 0 days rather than a negative count, and it never
        // warns.
        if (isExpired)
            return (expiresAt, 0, true, false);

        var days = (int)Math.Ceiling((expiresAt - now).TotalDays);
        // If the flag says not expired while the date has passed, days can be negative and no
        // warning is raised.
        var isWarning = days >= 0 && days <= maintenanceWarningDays;
        return (expiresAt, days, false, isWarning);
    }
}
