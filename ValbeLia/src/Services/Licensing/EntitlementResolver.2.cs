/*
 * Turns a license's feature list and custom fields into one LicenseEntitlements: connection,
 * browser and offline-day limits, capability codes, expired and unknown codes, per-item
 * quantities, and notes where a feature and a custom field give different numbers. Resolve first
 * narrows the list to live features, meaning non-null, unexpired and with a code. ResolveSlot then
 * reads each limit through ReadFeature and ReadCustomField, following the options' source mode,
 * and adds any conflicts to a list the three calls share. Quantities come from an override when
 * one is given and otherwise from ResolveQuantities. Feature codes match case-insensitively, and
 * numbers parse with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.Services.Licensing
{
    public static class EntitlementResolver
    {
        /// <summary>
        /// When snapshot is null, both collections pass as null, which the overload below treats as
        /// no features and no custom fields.
        /// </summary>
        public static LicenseEntitlements Resolve(LicenseSnapshot snapshot, EntitlementOptions? options = null, EntitlementOverride? entitlementOverride = null)
            => Resolve(snapshot?.Features, snapshot?.CustomFields, options, entitlementOverride);

        public static LicenseEntitlements Resolve(
            IReadOnlyCollection<LicenseFeatureInfo>? features,
            IReadOnlyDictionary<string, string>? customFields,
            EntitlementOptions? options = null, EntitlementOverride? entitlementOverride = null)
        {
            // With no options, a default EntitlementOptions supplies the feature codes, custom
            // field names and source mode.
            var opts = options ?? new EntitlementOptions();
            // Filtered once and reused by all three slots, the capabilities and the quantities.
            var live = LiveFeatures(features);
            // Shared by the three ResolveSlot calls, so messages appear in the order connections,
            // browsers, max offline days.
            var disagreements = new List<string>();
            var (connections, connSource) = ResolveSlot("connections", live, customFields,
                opts.EffectiveConnectionFeatures, opts.EffectiveConnectionCustomFields, opts.Source, disagreements);
            var (browsers, browserSource) = ResolveSlot("browsers", live, customFields,
                opts.EffectiveBrowserFeatures, opts.EffectiveBrowserCustomFields, opts.Source, disagreements);
            var (maxOfflineDays, offlineSource) = ResolveSlot("max offline days", live, customFields,
                opts.EffectiveMaxOfflineDaysFeatures, opts.EffectiveMaxOfflineDaysCustomFields, opts.Source, disagreements);
            var capabilityCodes = opts.EffectiveCapabilityFeatures;
            // Only live features count, and Distinct keeps the first spelling, so "Cap" followed
            // by "CAP" yields just "Cap".
            var capabilities = live
                .Where(f => Matches(f.Code, capabilityCodes))
                .Select(f => f.Code)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
            var known = opts.KnownFeatureCodes;
            // Unlike live, this list still holds expired features, which ExpiredFeatures and
            // UnknownFeatures scan.
            var allFeatures = features ?? Array.Empty<LicenseFeatureInfo>();

            IReadOnlyDictionary<string, int> resolvedQuantities;
            EntitlementSource resolvedQuantitiesSource;
            // Quantities come from the override for every key in LicenseItems.All, and features
            // are ignored for them; the three slots above still come from features and custom
            // fields.
            if (entitlementOverride is not null)
            {
                resolvedQuantities = LicenseItems.Clean(LicenseItems.All.ToDictionary(key => key, key => LicenseItems.Get(entitlementOverride.Quantities, key)));
                resolvedQuantitiesSource = EntitlementSource.Override;
            }
            else
            {
                (resolvedQuantities, resolvedQuantitiesSource) = ResolveQuantities(live, (connections, connSource), (browsers, browserSource), capabilities);
            }

            // An expired code missing from KnownFeatureCodes lands in both ExpiredFeatures and
            // UnknownFeatures, while Capabilities never holds expired codes.
            return new LicenseEntitlements
            {
                Connections = connections,
                ConnectionsSource = connSource,
                Browsers = browsers,
                BrowsersSource = browserSource,
                MaxOfflineDays = maxOfflineDays,
                MaxOfflineDaysSource = offlineSource,
                Capabilities = capabilities,
                ExpiredFeatures = allFeatures
                    .Where(f => f is not null && f.IsExpired && !string.IsNullOrWhiteSpace(f.Code))
                    .Select(f => f.Code)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray(),
                UnknownFeatures = allFeatures
                    .Where(f => f is not null && !string.IsNullOrWhiteSpace(f.Code) && !Matches(f.Code, known))
                    .Select(f => f.Code)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray(),
                Disagreements = disagreements,
                Quantities = resolvedQuantities,
                QuantitiesSource = resolvedQuantitiesSource
            };
        }

        // Per-item quantities from features. When any live feature is a recognized item, the
        // recognized items are read from the features. Otherwise the legacy connection/browser
        // caps supply the quantities.
        private static (IReadOnlyDictionary<string, int> Quantities, EntitlementSource Source) ResolveQuantities(
            IReadOnlyList<LicenseFeatureInfo> live, (int? Value, EntitlementSource Source) connections, (int? Value, EntitlementSource Source) browsers,
            IReadOnlyCollection<string> capabilities)
        {
            // A single live feature whose normalized code is recognized is enough to switch every
            // quantity to feature mode.
            var anyGoverned = live.Any(f => LicenseItems.IsRecognized(LicenseItems.Normalize(f.Code)));
            if (anyGoverned)
            {
                // Each recognized key gets a value, and keys with no usable live feature get 0
                // before Clean; with two keys where only the first has a live feature of
                // MaxConsumption 5, the map holds 5 and 0.
                var q = LicenseItems.Recognized.ToDictionary(key => key, key => ReadFeature(live, new[] { key }) ?? 0, StringComparer.Ordinal);
                return (LicenseItems.Clean(q), EntitlementSource.Feature);
            }

            // Neither legacy cap was found, so the result is an empty map with source None.
            if (connections.Value is null && browsers.Value is null)
            {
                return (new Dictionary<string, int>(), EntitlementSource.None);
            }
            var caps = LicenseCapabilitySet.Normalize(capabilities);
            // The connections source wins when it has a value; for example, no connections plus 3
            // browsers from a custom field gives FromLegacy(0, 3, caps) with source CustomField.
            var source = connections.Value is not null ? connections.Source : browsers.Source;
            return (LicenseItems.FromLegacy(connections.Value ?? 0, browsers.Value ?? 0, caps), source);
        }

        /// <summary>
        /// Applies the same live filter as Resolve, so expired features are never read.
        /// </summary>
        public static int? ReadFeatureInt(IReadOnlyCollection<LicenseFeatureInfo>? features, IReadOnlyList<string> codes)
            => ReadFeature(LiveFeatures(features), codes);

        private static (int? Value, EntitlementSource Source) ResolveSlot(
            string label,
            IReadOnlyList<LicenseFeatureInfo> features,
            IReadOnlyDictionary<string, string>? customFields,
            IReadOnlyList<string> featureCodes,
            IReadOnlyList<string> customFieldNames,
            EntitlementSourceMode mode,
            ICollection<string> disagreements)
        {
            // CustomFieldsOnly skips the feature read and FeaturesOnly skips the custom field
            // read; any other mode reads both.
            var fromFeature = mode == EntitlementSourceMode.CustomFieldsOnly ? null : ReadFeature(features, featureCodes);
            var fromCustom = mode == EntitlementSourceMode.FeaturesOnly ? null : ReadCustomField(customFields, customFieldNames);

            // Logged only when both sources give a value and they differ, for example
            // "connections: feature says 10, custom field says 5".
            if (fromFeature.HasValue && fromCustom.HasValue && fromFeature.Value != fromCustom.Value)
            {
                disagreements.Add($"{label}: feature says {fromFeature.Value}, custom field says {fromCustom.Value}");
            }

            // The feature value wins even when it disagrees, so that example resolves to 10 with
            // source Feature.
            if (fromFeature.HasValue)
            {
                return (fromFeature, EntitlementSource.Feature);
            }
            if (fromCustom.HasValue)
            {
                return (fromCustom, EntitlementSource.CustomField);
            }
            return (null, EntitlementSource.None);
        }

        // Only features that are in effect now count toward quantities and the enabled
        // feature set.
        private static IReadOnlyList<LicenseFeatureInfo> LiveFeatures(IReadOnlyCollection<LicenseFeatureInfo>? features)
            => features is null
                ? Array.Empty<LicenseFeatureInfo>()
                : features.Where(f => f is not null && !f.IsExpired && !string.IsNullOrWhiteSpace(f.Code)).ToArray();

        // A feature's quantity is read from max_consumption when it is positive, otherwise from
        // its metadata.
        private static int? ReadFeature(IReadOnlyList<LicenseFeatureInfo> features, IReadOnlyList<string> codes)
        {
            // Codes are tried in order, and a code whose feature has no positive MaxConsumption
            // and no parseable metadata falls through to the next code.
            foreach (var code in codes)
            {
                // When several features share a code, only the first one is considered.
                var feature = features.FirstOrDefault(f => string.Equals(f.Code, code, StringComparison.OrdinalIgnoreCase));
                if (feature is null)
                {
                    continue;
                }

                var fromQuantity = feature.MaxConsumption;
                // Null, zero and negative values fall through, so MaxConsumption 0 with Metadata "
                // 25 " returns 25.
                if (fromQuantity is > 0)
                {
                    return fromQuantity;
                }

                // The metadata value has no range check, so a parsed 0 or negative number is
                // returned as is.
                var fromMetadata = TryParse(feature.Metadata);
                if (fromMetadata.HasValue)
                {
                    return fromMetadata;
                }
            }
            return null;
        }

        private static int? ReadCustomField(IReadOnlyDictionary<string, string>? customFields, IReadOnlyList<string> names)
        {
            // Returns null early when the map is null or empty.
            if (customFields is null || customFields.Count == 0)
            {
                return null;
            }

            foreach (var name in names)
            {
                // The lookup follows the dictionary's own comparer, and a present but unparseable
                // value falls through to the next name.
                if (customFields.TryGetValue(name, out var raw) && TryParse(raw) is { } parsed)
                {
                    return parsed;
                }
            }
            return null;
        }

        /// <summary>
        /// A linear, case-insensitive scan; an empty list matches nothing, so with no known codes
        /// every feature counts as unknown.
        /// </summary>
        private static bool Matches(string code, IReadOnlyList<string> codes)
        {
            foreach (var candidate in codes)
            {
                if (string.Equals(code, candidate, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Integer style allows surrounding whitespace and a leading sign but no separators or
        /// decimals, so "1,000", "2.5" and out-of-range numbers give null.
        /// </summary>
        private static int? TryParse(string? raw)
            => string.IsNullOrWhiteSpace(raw) || !int.TryParse(raw.Trim(), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out var value)
                ? null
                : value;
    }
}
