using Microsoft.Extensions.Options;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Checks the licence with the active provider every <see cref="LicensingOptions.CheckIntervalMinutes"/>
/// (every <see cref="LicensingOptions.EscalatedCheckIntervalMinutes"/> while the licence is failing,
/// expiring or offline), records the result in <see cref="LicensingRuntimeStateStore"/>, and when the
/// check carries a licence, syncs the master licence from it and pushes it to the cores if it changed.
/// </summary>
public sealed class LicensingBackgroundService : BackgroundService
{
    private readonly ILicensingProvider _provider;
    private readonly LicensingRuntimeStateStore _store;
    private readonly LicensePropagationService _propagation;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<LicensingBackgroundService> _logger;

    public LicensingBackgroundService(
        ILicensingProvider provider,
        LicensingRuntimeStateStore store,
        LicensePropagationService propagation,
        IServiceScopeFactory scopeFactory,
        ILogger<LicensingBackgroundService> logger)
    {
        _provider = provider;
        _store = store;
        _propagation = propagation;
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    /// <summary>A check that returned a licence the provider itself vouched for (not a transport failure).</summary>
    public static bool ShouldSyncAndPropagate(LicensingResult check) =>
        check.License is not null && !check.Status.IsTransportFailure();

    /// <summary>The time to the next check: escalated while the shown licence is not in good standing.</summary>
    public static TimeSpan ResolveInterval(LicensingRuntimeState state, LicensingOptions options)
    {
        bool escalated = state.Status != LicensingStatus.Success
            || state.IsOfflineFallback
            || state.License is { IsExpiryWarning: true } or { IsInGracePeriod: true };
        return TimeSpan.FromMinutes(Math.Max(1, escalated ? options.EscalatedCheckIntervalMinutes : options.CheckIntervalMinutes));
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var check = await _provider.CheckAsync(forceOnline: false, stoppingToken);
                _store.Update(_provider, check, DateTimeOffset.UtcNow);
                if (ShouldSyncAndPropagate(check))
                {
                    using var scope = _scopeFactory.CreateScope();
                    await scope.ServiceProvider.GetRequiredService<MasterLicenseSyncService>()
                        .SyncMasterFromSnapshotAsync(check.License, stoppingToken);
                    await _propagation.PropagateIfChangedAsync("scheduled check", stoppingToken);
                }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Licensing check failed.");
                _store.MarkError(_provider, ex.Message, DateTimeOffset.UtcNow);
            }

            var next = _store.Current.NextCheckAt ?? DateTimeOffset.UtcNow.AddMinutes(1);
            var wait = next - DateTimeOffset.UtcNow;
            try
            {
                await Task.Delay(wait > TimeSpan.Zero ? wait : TimeSpan.FromMinutes(1), stoppingToken);
            }
            catch (OperationCanceledException) { break; }
        }
    }
}
