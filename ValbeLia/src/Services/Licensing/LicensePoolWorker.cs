namespace ValbeLia.Services.Licensing;

/// <summary>
/// Re-shares the licence pools of the running configuration between their cores
/// (<see cref="LicensePoolService.RebalanceAsync"/>) every <see cref="Interval"/>, at once when
/// nudged after a pool is saved, or on demand. One pass runs at a time.
/// </summary>
public sealed class LicensePoolWorker : BackgroundService
{
    public static readonly TimeSpan Interval = TimeSpan.FromSeconds(30);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<LicensePoolWorker> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly SemaphoreSlim _nudge = new(0, 1);

    public LicensePoolWorker(IServiceScopeFactory scopeFactory, ILogger<LicensePoolWorker> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    /// <summary>Wakes the worker for a pass now instead of at the end of its interval.</summary>
    public void Nudge()
    {
        if (_nudge.CurrentCount == 0)
        {
            try { _nudge.Release(); } catch (SemaphoreFullException) { }
        }
    }

    public async Task<LicensePoolRebalanceOutcome> RebalanceNowAsync(CancellationToken ct)
    {
        await _gate.WaitAsync(ct);
        try
        {
            using var scope = _scopeFactory.CreateScope();
            return await scope.ServiceProvider.GetRequiredService<LicensePoolService>().RebalanceAsync(ct);
        }
        finally
        {
            _gate.Release();
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var outcome = await RebalanceNowAsync(stoppingToken);
                if (outcome.Changed > 0)
                    _logger.LogInformation("License pools rebalanced: {Changed} core(s) of {Pools} pool(s) changed, pushed to {Delivered}.",
                        outcome.Changed, outcome.Pools, outcome.Push.Delivered);
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "License pool rebalance failed.");
            }

            try
            {
                await _nudge.WaitAsync(Interval, stoppingToken);
            }
            catch (OperationCanceledException) { break; }
        }
    }
}
