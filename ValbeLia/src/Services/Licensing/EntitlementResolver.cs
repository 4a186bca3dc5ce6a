/*
 * Works out a licence's entitlements from its features and custom fields: three numeric slots
 * (connections, browsers, max offline days), a capability list, expired and unrecognised feature
 * codes, and per-item quantities. Both Resolve overloads end in the second one. It first drops
 * expired, null and blank-coded features, then runs ResolveSlot once per slot. Each ResolveSlot
 * call reads a feature value through ReadFeature and a custom-field value through ReadCustomField,
 * as the source mode allows, and appends any mismatch to one shared disagreements list. Quantities
 * come from the override when one is given, otherwise from ResolveQuantities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Turns a <see cref="LicenseSnapshot"/>'s features and custom fields into the plan's entitlements.
/// </summary>
public static class EntitlementResolver
{
    public static LicenseEntitlements Resolve(
        LicenseSnapshot? snapshot,
        EntitlementOptions? options = null,
        EntitlementOverride? entitlementOverride = null)
    {
        // A null snapshot passes null features and fields, which gives null slots with source
        // None, empty lists and an empty quantity map with source None.
        return Resolve(snapshot?.Features, snapshot?.CustomFields, options, entitlementOverride);
    }

    public static LicenseEntitlements Resolve(
        IReadOnlyCollection<LicenseFeatureInfo>? features,
        IReadOnlyDictionary<string, string>? customFields,
        EntitlementOptions? options = null,
        EntitlementOverride? entitlementOverride = null)
    {
        var opts = options ?? new EntitlementOptions();
        // Only unexpired features count toward slots, capabilities and quantities; the expired and
        // unknown lists below use the raw list instead.
        var live = LiveFeatures(features);
        // Filled in slot order (connections, browsers, max offline days), so entries appear in
        // that order.
        var disagreements = new List<string>();

        var (connections, connSrc) = ResolveSlot(
            "connections", live, customFields,
            opts.EffectiveConnectionFeatures, opts.EffectiveConnectionCustomFields,
            opts.Source, disagreements);

        var (browsers, browserSrc) = ResolveSlot(
            "browsers", live, customFields,
            opts.EffectiveBrowserFeatures, opts.EffectiveBrowserCustomFields,
            opts.Source, disagreements);

        var (offlineDays, offlineSrc) = ResolveSlot(
            "max offline days", live, customFields,
            opts.EffectiveMaxOfflineDaysFeatures, opts.EffectiveMaxOfflineDaysCustomFields,
            opts.Source, disagreements);

        var capabilityCodes = opts.EffectiveCapabilityFeatures;
        // Codes are matched ignoring case, and Distinct keeps the first spelling seen, so "Api"
        // and "API" give one entry.
        var capabilities = live
            .Where(f => Matches(f.Code, capabilityCodes))
            .Select(f => f.Code)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        var known = opts.KnownFeatureCodes;
        // Raw features are used here so that expired features can still be reported as expired,
        // and as unknown when their code is not known.
        var rawFeatures = features ?? [];

        // Quantities are per code. An override replaces them for every item, whatever a
        // feature or a legacy field might also be reporting.
        IReadOnlyDictionary<string, int> quantities;
        EntitlementSource quantitiesSource;
        // The override affects only quantities; the three slots above still come from features and
        // fields.
        if (entitlementOverride is null)
        {
            (quantities, quantitiesSource) = ResolveQuantities(live, (connections, connSrc), (browsers, browserSrc), capabilities);
        }
        else
        {
            // Every item in LicenseItems.All gets an entry, taken from the override's quantities
            // by key.
            quantities = LicenseItems.Clean(LicenseItems.All.ToDictionary(key => key, key => LicenseItems.Get(entitlementOverride.Quantities, key)));
            quantitiesSource = EntitlementSource.Override;
        }

        return new LicenseEntitlements
        {
            Connections = connections,
            ConnectionsSource = connSrc,
            Browsers = browsers,
            BrowsersSource = browserSrc,
            MaxOfflineDays = offlineDays,
            MaxOfflineDaysSource = offlineSrc,
            Capabilities = capabilities,
            ExpiredFeatures = rawFeatures
                .Where(f => f is not null && f.IsExpired && !string.IsNullOrWhiteSpace(f.Code))
                .Select(f => f.Code)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray(),
            UnknownFeatures = rawFeatures
                .Where(f => f is not null && !string.IsNullOrWhiteSpace(f.Code) && !Matches(f.Code, known))
                .Select(f => f.Code)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray(),
            Disagreements = disagreements,
            Quantities = quantities,
            QuantitiesSource = quantitiesSource,
        };
    }

    /// <summary>Quantities are per CODE, never by position into a list.</summary>
    private static (IReadOnlyDictionary<string, int> Quantities, EntitlementSource Source) ResolveQuantities(
        IReadOnlyList<LicenseFeatureInfo> live,
        (int? Value, EntitlementSource Source) connections,
        (int? Value, EntitlementSource Source) browsers,
        IReadOnlyCollection<string> capabilities)
    {
        // The feature path is taken as soon as any one live code, once normalised, is recognised;
        // legacy slot values are then ignored.
        if (live.Any(f => LicenseItems.IsRecognized(LicenseItems.Normalize(f.Code))))
        {
            // Each recognised key is looked up as a single feature code, ignoring case, and a key
            // with no usable value becomes 0.
            var values = LicenseItems.Recognized.ToDictionary(
                key => key,
                key => ReadFeature(live, new[] { key }) ?? 0,
                StringComparer.Ordinal);
            return (LicenseItems.Clean(values), EntitlementSource.Feature);
        }

        // Only connections and browsers feed the legacy path; a max offline days value alone still
        // yields an empty map.
        if (connections.Value is null && browsers.Value is null)
            return (new Dictionary<string, int>(), EntitlementSource.None);

        var caps = LicenseCapabilitySet.Normalize(capabilities);
        // Example: no connections value and browsers 3 from a custom field gives source
        // CustomField and FromLegacy(0, 3, caps).
        var source = connections.Value is not null ? connections.Source : browsers.Source;

        return (LicenseItems.FromLegacy(connections.Value ?? 0, browsers.Value ?? 0, caps), source);
    }

    /// <summary>Returns null unless a live feature has a count.</summary>
    public static int? ReadFeatureInt(IReadOnlyCollection<LicenseFeatureInfo>? features, IReadOnlyList<string> codes)
        => ReadFeature(LiveFeatures(features), codes);

    /// <summary>Resolves one slot from whichever sources exist, preferring the feature. When both are
    /// present and differ, the disagreement is recorded.</summary>
    private static (int? Value, EntitlementSource Source) ResolveSlot(
        string label,
        IReadOnlyList<LicenseFeatureInfo> features,
        IReadOnlyDictionary<string, string>? customFields,
        IReadOnlyList<string> featureCodes,
        IReadOnlyList<string> customFieldNames,
        EntitlementSourceMode mode,
        ICollection<string> disagreements)
    {
        // CustomFieldsOnly skips the feature read and FeaturesOnly skips the field read; any other
        // mode reads both.
        var fromFeature = mode == EntitlementSourceMode.CustomFieldsOnly
            ? null
            : ReadFeature(features, featureCodes);
        var fromField = mode == EntitlementSourceMode.FeaturesOnly
            ? null
            : ReadCustomField(customFields, customFieldNames);

        // Example: feature 5 and field 3 records "connections: feature says 5, custom field says
        // 3" and returns 5 with source Feature.
        if (fromFeature is not null && fromField is not null && fromFeature != fromField)
        {
            disagreements.Add($"{label}: feature says {fromFeature}, custom field says {fromField}");
        }

        if (fromFeature is not null)
            return (fromFeature, EntitlementSource.Feature);

        if (fromField is not null)
            return (fromField, EntitlementSource.CustomField);

        return (null, EntitlementSource.None);
    }

    /// <summary>
    /// Expired features are filtered out here.
    /// </summary>
    private static IReadOnlyList<LicenseFeatureInfo> LiveFeatures(IReadOnlyCollection<LicenseFeatureInfo>? features)
    {
        return (features ?? [])
            .Where(f => f is not null && !f.IsExpired && !string.IsNullOrWhiteSpace(f.Code))
            .ToArray();
    }

    private static int? ReadFeature(IReadOnlyList<LicenseFeatureInfo> features, IReadOnlyList<string> codes)
    {
        // Codes are tried in order. A code whose feature exists but has no usable value falls
        // through to the next code.
        foreach (var code in codes)
        {
            // Only the first feature with this code is read; later duplicates are never consulted.
            var feature = features.FirstOrDefault(f => string.Equals(f.Code, code, StringComparison.OrdinalIgnoreCase));
            if (feature is null)
                continue;

            // MaxConsumption counts only when positive. Example: MaxConsumption 0 with Metadata "
            // 10 " returns 10, and Metadata can also yield 0 or a negative.
            if (feature.MaxConsumption is int mc && mc > 0)
                return mc;

            if (TryParse(feature.Metadata) is int fromMetadata)
                return fromMetadata;
        }

        return null;
    }

    private static int? ReadCustomField(IReadOnlyDictionary<string, string>? customFields, IReadOnlyList<string> names)
    {
        if (customFields is null || customFields.Count == 0)
            return null;

        foreach (var name in names)
        {
            // Lookup uses the dictionary's own comparer. A value that does not parse is skipped,
            // and the next name is tried.
            if (customFields.TryGetValue(name, out var raw) && TryParse(raw) is int value)
                return value;
        }

        return null;
    }

    private static bool Matches(string code, IReadOnlyList<string> codes)
    {
        foreach (var candidate in codes)
        {
            if (string.Equals(code, candidate, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    private static int? TryParse(string? raw)
    {
        // Trims the text and parses with the invariant culture and an optional sign. "1,000",
        // decimals and out-of-range numbers give null.
        return string.IsNullOrWhiteSpace(raw)
            ? null
            : int.TryParse(raw.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
                ? value
                : null;
    }
}
