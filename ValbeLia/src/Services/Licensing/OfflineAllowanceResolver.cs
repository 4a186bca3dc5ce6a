using System.Collections.Generic;
using System.Globalization;
using LicenseSpring;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The offline state of a license used to resolve its offline allowance.
/// </summary>
public sealed record OfflineStateInput
{
	/// <summary>
	/// Days since the last successful remote validation, or null when not known.
	/// </summary>
	public int? DaysSinceLastOnlineCheck { get; init; }

	/// <summary>
	/// True when the license is an Offline_only activation.
	/// </summary>
	public bool IsOfflineOnlyActivation { get; init; }

	/// <summary>
	/// Custom-field keys/values from the license request.
	/// </summary>
	public IReadOnlyDictionary<string, string> CustomFields { get; init; }

	/// <summary>
	/// Features from the license request.
	/// </summary>
	public IReadOnlyCollection<LicenseFeatureInfo> Features { get; init; }
}

/// <summary>
/// Resolves the maximum-offline-days setting of a license.
/// </summary>
public static class OfflineAllowanceResolver
{
	internal static IReadOnlyList<string> CustomFieldNames => EntitlementOptions.DefaultMaxOfflineDaysCustomFields;

	/// <summary>
	/// Resolves the maximum-offline-days allowance for a license.
	/// </summary>
	/// <param name="state">The current offline state.</param>
	/// <param name="policy">Optional per-license policy overrides.</param>
	/// <param name="globalMaxOfflineDays">Global default.</param>
	/// <remarks>
	/// Source selection follows <see cref="EntitlementSourceMode"/>: by default License features win first, then License
	/// Custom-field values, then the local policy override, then the global default. Offline_only activations
	/// are never limited by offline days.
	/// </remarks>
	public static OfflineAllowance Resolve(OfflineStateInput state, LicensePolicyOptions policy,
		int? globalMaxOfflineDays, EntitlementOptions entitlements = null)
	{
		// Checked before any source is read, so an Offline_only activation is unlimited even when
		// a feature, field, policy or default sets a limit.
		if (state.IsOfflineOnlyActivation)
		{
			return OfflineAllowance.Unlimited;
		}

		(int? limit, OfflineAllowanceSource source) =
			ResolveLimit(state, policy, globalMaxOfflineDays, entitlements ?? new EntitlementOptions());
		// ResolveLimit turns zero or negative values into null, so a zero from a higher-priority
		// source means unlimited rather than falling through to a lower one.
		if (limit is null or <= 0)
		{
			return OfflineAllowance.Unlimited;
		}

		// With no known last check, only the limit is reported; DaysRemaining stays unset and
		// IsExceeded false.
		if (state.DaysSinceLastOnlineCheck is null)
		{
			return new OfflineAllowance
			{
				MaxOfflineDays = limit,
				Source = source
			};
		}

		// Example: a limit of 30 after 10 days leaves 20; after 30 or 35 days DaysRemaining is
		// clamped to 0 and IsExceeded is true.
		int daysRemaining = limit.Value - state.DaysSinceLastOnlineCheck.Value;
		return new OfflineAllowance
		{
			MaxOfflineDays = limit,
			Source = source,
			DaysRemaining = daysRemaining > 0 ? daysRemaining : 0,
			IsExceeded = daysRemaining <= 0
		};
	}

	private static (int? Limit, OfflineAllowanceSource Source) ResolveLimit(
		OfflineStateInput state,
		LicensePolicyOptions policy,
		int? globalMaxOfflineDays,
		EntitlementOptions entitlements)
	{
		if (entitlements.Source != EntitlementSourceMode.CustomFieldsOnly)
		{
			int? feature =
				EntitlementResolver.ReadFeatureInt(state.Features, entitlements.EffectiveMaxOfflineDaysFeatures);
			if (feature.HasValue)
			{
				// Any parsed feature value ends the search, including 0, which Positive maps to
				// null and so to unlimited.
				return (Positive(feature.Value), OfflineAllowanceSource.LicenseFeature);
			}
		}

		if (entitlements.Source != EntitlementSourceMode.FeaturesOnly)
		{
			// Only an integer that parses ends the search here; a blank or non-numeric field falls
			// through to policy and the global default.
			int? field = TryReadCustomField(state.CustomFields, entitlements.EffectiveMaxOfflineDaysCustomFields);
			if (field.HasValue)
			{
				return (Positive(field.Value), OfflineAllowanceSource.LicenseCustomField);
			}
		}

		// A null policy or a null MaxOfflineDays skips this source.
		if (policy?.MaxOfflineDays is int policyValue)
		{
			return (Positive(policyValue), OfflineAllowanceSource.Policy);
		}

		if (globalMaxOfflineDays is int global)
		{
			return (Positive(global), OfflineAllowanceSource.GlobalDefault);
		}

		return (null, OfflineAllowanceSource.Unlimited);
	}

	private static int? Positive(int value)
	{
		return value > 0 ? value : null;
	}

	internal static int? TryReadCustomField(IReadOnlyDictionary<string, string> customFields)
	{
		return TryReadCustomField(customFields, CustomFieldNames);
	}

	internal static int? TryReadCustomField(IReadOnlyDictionary<string, string> customFields,
		IReadOnlyList<string> names)
	{
		if (customFields is null || customFields.Count == 0)
		{
			return null;
		}

		// Names are tried in list order and the first parseable value wins, so order sets
		// precedence between duplicate keys.
		foreach (string name in names)
		{
			if (customFields.TryGetValue(name, out string raw) &&
				!string.IsNullOrWhiteSpace(raw) &&
				int.TryParse(raw.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int days))
			{
				return days;
			}
		}

		return null;
	}
}
