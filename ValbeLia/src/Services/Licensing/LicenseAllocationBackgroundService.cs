/*
 * Runs the over-allocation enforcement repeatedly for the host's lifetime. Each pass resolves
 * LicenseAllocationService from a new scope and awaits EnforceAsync, then waits the configured
 * interval. A failed pass is logged and the loop continues. Cancelling the stopping token during
 * either the check or the wait ends the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ValbeLia.Services.Licensing;

/// <summary>Periodically runs the over-allocation enforcement in a fresh service scope; failures
/// are logged and the next check runs after the configured interval.</summary>
public sealed class LicenseAllocationBackgroundService : BackgroundService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly LicensingOptions _options;
    private readonly ILogger<LicenseAllocationBackgroundService> _logger;

    public LicenseAllocationBackgroundService(
        IServiceScopeFactory scopeFactory,
        IOptions<LicensingOptions> options,
        ILogger<LicenseAllocationBackgroundService> logger)
    {
        _scopeFactory = scopeFactory;
        _options = options.Value;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // A setting below one is raised to one minute, so 0 or -5 gives a one-minute wait and 15
        // gives fifteen minutes.
        var interval = TimeSpan.FromMinutes(Math.Max(1, _options.OverAllocationCheckIntervalMinutes));
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // A new scope each pass means scoped dependencies are disposed after every check
                // instead of living as long as this hosted service.
                using var scope = _scopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<LicenseAllocationService>();
                await service.EnforceAsync(stoppingToken);
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                // This also catches a cancellation that the stopping token did not cause, so it is
                // logged like any other failure.
                _logger.LogWarning(ex, "Over-allocation check failed.");
            }

            try
            {
                // The wait is cancelled when stopping, which ends the loop without logging.
                await Task.Delay(interval, stoppingToken);
            }
            catch (OperationCanceledException) { break; }
        }
    }
}
