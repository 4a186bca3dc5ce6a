namespace ValbeLia.Services.Licensing;

/// <summary>
/// The <c>Licensing</c> section of appsettings: the active provider, the check cadence, the demo
/// licence seeded on a fresh database, the licensed products and their policies, how entitlements
/// are read from a licence, and how the licence is pushed to and signed for the cores.
/// </summary>
public sealed class LicensingOptions
{
    public string? ActiveProvider { get; set; }

    /// <summary>The licensing account this configuration belongs to (dev or live).</summary>
    public string? Environment { get; set; }

    public int ExpiryWarningDays { get; set; } = 14;
    public int MaintenanceWarningDays { get; set; } = 30;
    public int CheckIntervalMinutes { get; set; } = 360;

    /// <summary>The shorter cadence used while the licence is failing, expiring or offline.</summary>
    public int EscalatedCheckIntervalMinutes { get; set; } = 60;

    /// <summary>The global default of days a licence may go without an online check; null is unlimited.</summary>
    public int? MaxOfflineDays { get; set; }

    public int DemoMaxConnections { get; set; } = 16;
    public int DemoMaxBrowserConnections { get; set; } = 3;

    /// <summary>Item quantities of the demo licence; when none are configured, <see cref="LicenseItems.Demo"/>.</summary>
    public Dictionary<string, int>? DemoQuantities { get; set; }

    public IReadOnlyDictionary<string, int> EffectiveDemoQuantities =>
        DemoQuantities is { Count: > 0 } ? LicenseItems.Clean(DemoQuantities) : LicenseItems.Demo;

    public List<LicensedProductOptions> Products { get; set; } = new();

    public EntitlementOptions Entitlements { get; set; } = new();

    /// <summary>How often the over-allocation of the master licence is re-evaluated.</summary>
    public int OverAllocationCheckIntervalMinutes { get; set; } = 5;

    /// <summary>How long cores may stay over-allocated before they are pushed an expired licence.</summary>
    public int OverAllocationGraceMinutes { get; set; } = 60;

    public int PropagationBatchSize { get; set; } = 20;
    public int PropagationParallelism { get; set; } = 4;
    public int PropagationTimeoutSeconds { get; set; } = 15;

    /// <summary>Whether the licences pushed to the cores are signed with this Admin's key.</summary>
    public bool SignLicenses { get; set; } = true;

    /// <summary>A PEM file holding the ECDSA P-256 signing key; empty to keep the key in the database.</summary>
    public string? SigningKeyFile { get; set; }
}

/// <summary>One licensed product of the <c>Licensing:Products</c> list.</summary>
public sealed class LicensedProductOptions
{
    public string Key { get; set; } = string.Empty;
    public string? DisplayName { get; set; }
    public string ProductCode { get; set; } = string.Empty;
    public VmPolicy VmPolicy { get; set; } = VmPolicy.Allow;
    public List<LicensePolicyOptions> Policies { get; set; } = new();
}

/// <summary>One licence policy of a product: its model, its LicenseSpring policy and its windows.</summary>
public sealed class LicensePolicyOptions
{
    public string Key { get; set; } = string.Empty;
    public LicenseModel Model { get; set; }
    public string? LicenseSpringPolicyCode { get; set; }
    public uint? PolicyId { get; set; }
    public int MaxActivations { get; set; } = 1;
    public int? GracePeriodDays { get; set; }
    public bool IsAirGap { get; set; }

    /// <summary>The days a licence of this policy may go without an online check; overrides the global default.</summary>
    public int? MaxOfflineDays { get; set; }
}

/// <summary>
/// Which licence features and custom fields carry the connection, browser and offline-day counts
/// and the capabilities. A list left empty in configuration reads as its default.
/// </summary>
public sealed class EntitlementOptions
{
    public static readonly IReadOnlyList<string> DefaultConnectionFeatures = ["connections"];
    public static readonly IReadOnlyList<string> DefaultConnectionCustomFields = ["NUMBER_OF_CONNECTIONS_MAX"];
    public static readonly IReadOnlyList<string> DefaultBrowserFeatures = ["browser_connections"];
    public static readonly IReadOnlyList<string> DefaultBrowserCustomFields = ["ALLOWED_BROWSER_CONNECTIONS_MAX"];
    public static readonly IReadOnlyList<string> DefaultMaxOfflineDaysFeatures = ["max_offline_days"];
    public static readonly IReadOnlyList<string> DefaultMaxOfflineDaysCustomFields = ["MAX_OFFLINE_DAYS"];
    public static readonly IReadOnlyList<string> DefaultCapabilityFeatures =
        ["intermesh", "encryption", LicenseItems.Transcription, LicenseItems.EventScheduling];

    public EntitlementSourceMode Source { get; set; } = EntitlementSourceMode.Auto;

    public List<string>? ConnectionFeatures { get; set; }
    public List<string>? ConnectionCustomFields { get; set; }
    public List<string>? BrowserFeatures { get; set; }
    public List<string>? BrowserCustomFields { get; set; }
    public List<string>? MaxOfflineDaysFeatures { get; set; }
    public List<string>? MaxOfflineDaysCustomFields { get; set; }
    public List<string>? CapabilityFeatures { get; set; }

    public IReadOnlyList<string> EffectiveConnectionFeatures => Effective(ConnectionFeatures, DefaultConnectionFeatures);
    public IReadOnlyList<string> EffectiveConnectionCustomFields => Effective(ConnectionCustomFields, DefaultConnectionCustomFields);
    public IReadOnlyList<string> EffectiveBrowserFeatures => Effective(BrowserFeatures, DefaultBrowserFeatures);
    public IReadOnlyList<string> EffectiveBrowserCustomFields => Effective(BrowserCustomFields, DefaultBrowserCustomFields);
    public IReadOnlyList<string> EffectiveMaxOfflineDaysFeatures => Effective(MaxOfflineDaysFeatures, DefaultMaxOfflineDaysFeatures);
    public IReadOnlyList<string> EffectiveMaxOfflineDaysCustomFields => Effective(MaxOfflineDaysCustomFields, DefaultMaxOfflineDaysCustomFields);
    public IReadOnlyList<string> EffectiveCapabilityFeatures => Effective(CapabilityFeatures, DefaultCapabilityFeatures);

    /// <summary>Every feature code this build reads: the item features and the codes above.</summary>
    public IReadOnlyList<string> KnownFeatureCodes =>
        [.. LicenseItems.Recognized, .. EffectiveConnectionFeatures, .. EffectiveBrowserFeatures,
         .. EffectiveMaxOfflineDaysFeatures, .. EffectiveCapabilityFeatures];

    private static IReadOnlyList<string> Effective(List<string>? configured, IReadOnlyList<string> defaults) =>
        configured is { Count: > 0 } ? configured : defaults;
}
