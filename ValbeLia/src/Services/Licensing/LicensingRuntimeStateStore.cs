using Microsoft.Extensions.Options;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Holds the most recent licensing evaluation in memory so the API and Blazor
/// pages never need to block on a network round trip. Updated only by the
/// background checker (and on startup for the built-in overlay); readers get the
/// last-known state immediately and <see cref="LicensingRuntimeState.ProviderStatus"/>
/// stays intact even while the built-in overlay replaces the displayed status.
/// </summary>
public sealed class LicensingRuntimeStateStore
{
    private readonly LicensingOptions _options;
    private readonly LastGoodLicenseStore? _lastGood;
    private readonly BuiltInLicenseService? _builtIn;
    private readonly object _gate = new();
    private LicensingRuntimeState _current;

    public LicensingRuntimeStateStore(
        IOptions<LicensingOptions>? options = null,
        LastGoodLicenseStore? lastGood = null,
        BuiltInLicenseService? builtIn = null)
    {
        _options = options?.Value ?? new LicensingOptions();
        _lastGood = lastGood;
        _builtIn = builtIn;
        // The starting snapshot already goes through the built-in overlay, so a build with
        // embedded capacity reports Success before the first provider check completes;
        // ProviderStatus stays NotSupported.
        _current = ApplyBuiltInOverlay(new LicensingRuntimeState
        {
            ProviderName = string.Empty,
            Status = LicensingStatus.NotSupported,
            ProviderStatus = LicensingStatus.NotSupported,
            Message = "Licensing status has not been checked yet."
        });
    }

    /// <summary>
    /// The cached snapshot. <see cref="LicensingRuntimeState.ProviderStatus"/> always
    /// reflects the provider, even while the built-in overlay is displayed.
    /// </summary>
    public LicensingRuntimeState Current
    {
        get { lock (_gate) { return _current; } }
    }

    public LicensingRuntimeState Update(ILicensingProvider provider, LicensingResult result, DateTimeOffset checkedAt)
    {
        LicensingRuntimeState previous;
        lock (_gate)
        {
            // Only the read of the previous state is locked; the network-free work below runs
            // outside the lock, and the final swap takes it again.
            previous = _current;
        }

        bool transportFailed = result.Status.IsTransportFailure();
        var license = result.License;

        // Only a successful result that carries a licence is persisted as last good, so a failure
        // never overwrites it.
        if (result.Status == LicensingStatus.Success && license is not null)
            _lastGood?.Save(license, checkedAt);

        // Preserve the last known licence while keeping the particular limited state
        // visible in ProviderStatus.
        if (license is null && transportFailed)
            license = previous.License ?? _lastGood?.Current?.License;

        // Stale means the shown licence was carried over from an earlier check because the
        // provider could not be reached on this one.
        bool stale = transportFailed && license is not null;

        var snapshot = new LicensingRuntimeState
        {
            ProviderName = provider.Name,
            IsConfigured = provider.IsConfigured,
            Status = result.Status,
            ProviderStatus = result.Status,
            Message = result.Message,
            License = license,
            DeviceInfo = provider.GetDeviceInfo(),
            LastCheckedAt = checkedAt,
            LastSuccessfulCheckAt = result.Status == LicensingStatus.Success ? checkedAt : previous.LastSuccessfulCheckAt,
            LastOnlineCheckAt = license?.LastOnlineCheckAt ?? previous.LastOnlineCheckAt,
            IsOfflineFallback = transportFailed || (license?.RequiresOnlineRevalidation ?? false),
            IsLicenseStateStale = stale
        };

        var limited = ApplyBuiltInOverlay(snapshot);
        // The interval is resolved from the overlaid state, so the next check is scheduled from
        // what readers will see, not from the raw provider result.
        limited = limited with { NextCheckAt = checkedAt.Add(LicensingBackgroundService.ResolveInterval(limited, _options)) };

        lock (_gate)
        {
            _current = limited;
            return _current;
        }
    }

    public LicensingRuntimeState MarkError(ILicensingProvider provider, string message, DateTimeOffset checkedAt)
        => Update(provider, LicensingResult.Failure(LicensingStatus.Error, message), checkedAt);

    /// <summary>
    /// Overlays the embedded Built-in Licence onto a real snapshot. A real licence
    /// is never overwritten: <see cref="LicensingRuntimeState.ProviderStatus"/> and
    /// <see cref="LicensingRuntimeState.License"/> are left untouched, and the
    /// provider's own message is preserved so the fact that online activation still
    /// failed is not hidden — only the displayed message and status change.
    /// </summary>
    private LicensingRuntimeState ApplyBuiltInOverlay(LicensingRuntimeState snapshot)
    {
        var builtIn = _builtIn?.Capacity;
        // An overlay is applied only when the provider itself did not succeed; a real successful
        // licence always wins over the embedded capacity.
        if (builtIn is null || snapshot.ProviderStatus == LicensingStatus.Success)
            return snapshot;

        return snapshot with
        {
            Status = LicensingStatus.Success,
            BuiltInCapacityActive = true,
            BuiltInOtherConnections = builtIn.OtherConnections,
            BuiltInWebConnections = builtIn.WebConnections,
            ProviderMessage = snapshot.Message,
            Message = $"Licensed by this build's embedded capacity — {builtIn.OtherConnections} port " +
                      $"and {builtIn.WebConnections} browser connections."
        };
    }
}
