namespace ValbeLia.Services.Licensing;

/// <summary>
/// The last licensing evaluation, as <see cref="LicensingRuntimeStateStore"/> keeps it and the
/// licensing status endpoint returns it. <see cref="ProviderStatus"/> is always the provider's own
/// verdict; <see cref="Status"/> is what is shown, which the built-in overlay may replace.
/// </summary>
public sealed record LicensingRuntimeState
{
    public string ProviderName { get; init; } = string.Empty;
    public bool IsConfigured { get; init; }
    public LicensingStatus Status { get; init; }
    public LicensingStatus ProviderStatus { get; init; }
    public string? Message { get; init; }

    /// <summary>The provider's message while the built-in overlay shows its own.</summary>
    public string? ProviderMessage { get; init; }

    public LicenseSnapshot? License { get; init; }
    public DeviceInfo? DeviceInfo { get; init; }
    public DateTimeOffset? LastCheckedAt { get; init; }
    public DateTimeOffset? LastSuccessfulCheckAt { get; init; }
    public DateTimeOffset? LastOnlineCheckAt { get; init; }
    public DateTimeOffset? NextCheckAt { get; init; }

    /// <summary>The provider could not be reached, or the licence must be revalidated online.</summary>
    public bool IsOfflineFallback { get; init; }

    /// <summary>The licence shown was carried over from an earlier check.</summary>
    public bool IsLicenseStateStale { get; init; }

    public bool BuiltInCapacityActive { get; init; }
    public int? BuiltInOtherConnections { get; init; }
    public int? BuiltInWebConnections { get; init; }

    /// <summary>The per-instance allocation of the master licence; filled in by the status endpoint.</summary>
    public LicenseAllocationState? Allocation { get; init; }
}
