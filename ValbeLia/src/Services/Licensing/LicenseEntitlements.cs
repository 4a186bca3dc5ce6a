namespace ValbeLia.Services.Licensing;

/// <summary>
/// Entitlements resolved from a LicenseSpring licence, with where each value came from.
/// </summary>
public sealed record LicenseEntitlements
{
    /// <summary>Nothing licensed at all.</summary>
    public static readonly LicenseEntitlements Empty = new();

    /// <summary>A licensed count. Null means the licence did not say, not that it said zero.</summary>
    public int? Connections { get; init; }
    /// <summary>
    /// Says where Connections came from. UsesFeatures and UsesCustomFields read it.
    /// </summary>
    public EntitlementSource ConnectionsSource { get; init; }
    /// <summary>
    /// As with Connections, null means the licence did not state a browser count.
    /// </summary>
    public int? Browsers { get; init; }
    /// <summary>
    /// CarriesCapacity ignores MaxOfflineDays, so a licence with only an offline limit carries no
    /// capacity.
    /// </summary>
    public EntitlementSource BrowsersSource { get; init; }
    /// <summary>
    /// The longest an air-gap operator may take its machine offline.
    /// </summary>
    public int? MaxOfflineDays { get; init; }
    /// <summary>
    /// Read by both UsesFeatures and UsesCustomFields.
    /// </summary>
    public EntitlementSource MaxOfflineDaysSource { get; init; }

    /// <summary>Capabilities the licence carries.</summary>
    public IReadOnlyCollection<string> Capabilities { get; init; } = [];

    /// <summary>Features on the licence that have expired.</summary>
    public IReadOnlyCollection<string> ExpiredFeatures { get; init; } = [];

    /// <summary>Features on the licence that this build does not know.</summary>
    public IReadOnlyCollection<string> UnknownFeatures { get; init; } = [];

    /// <summary>Ids the licence carries more than one of, which the service cannot choose between.</summary>
    public IReadOnlyCollection<string> Disagreements { get; init; } = [];

    /// <summary>The licensed quantities. An absent item means zero.</summary>
    public IReadOnlyDictionary<string, int> Quantities { get; init; } = new Dictionary<string, int>();
    /// <summary>
    /// UsesFeatures counts this source, but UsesCustomFields does not. Any capability at all also
    /// makes UsesFeatures true.
    /// </summary>
    public EntitlementSource QuantitiesSource { get; init; }

    /// <summary>True when the licence carried any capacity at all.</summary>
    public bool CarriesCapacity =>
        Connections.HasValue || Browsers.HasValue || Quantities.Count > 0;

    /// <summary>True when any value was read from the licence's features.</summary>
    public bool UsesFeatures =>
        ConnectionsSource == EntitlementSource.Feature
        || BrowsersSource == EntitlementSource.Feature
        || MaxOfflineDaysSource == EntitlementSource.Feature
        || QuantitiesSource == EntitlementSource.Feature
        || Capabilities.Count > 0;

    /// <summary>True when any value was read from a custom field.</summary>
    public bool UsesCustomFields =>
        ConnectionsSource == EntitlementSource.CustomField
        || BrowsersSource == EntitlementSource.CustomField
        || MaxOfflineDaysSource == EntitlementSource.CustomField;
}
