using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// Periodically refreshes the browser panels' issues for every connected instance, and forgets
/// those of instances that are no longer connected.
///
/// The checks run here in the background rather than when a browser asks for a count, so each
/// instance's answer waits in the service until it is asked for.
/// </summary>
public sealed class WebPanelHealthMonitor : BackgroundService
{
    /// <summary>How often a running instance is re-examined.</summary>
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(30);

    /// <summary>How long a newly connected instance is left alone before it is first examined.</summary>
    private static readonly TimeSpan AfterConnect = TimeSpan.FromSeconds(15);

    private readonly WebPanelService _webPanels;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly ILogger<WebPanelHealthMonitor> _logger;

    public WebPanelHealthMonitor(
        WebPanelService webPanels,
        AtherInstanceManager atherInstanceManager,
        ILogger<WebPanelHealthMonitor> logger)
    {
        _webPanels = webPanels;
        _atherInstanceManager = atherInstanceManager;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Subscribed before the first wait, so an instance connecting during startup still gets
        // its own delayed check.
        _atherInstanceManager.ClientAdded += OnClientAdded;
        try
        {
            await Task.Delay(AfterConnect, stoppingToken);

            while (!stoppingToken.IsCancellationRequested)
            {
                // Materialized before any await, so the pass works on a fixed list of the
                // instances connected at that moment.
                var connected = _atherInstanceManager.GetStatuses()
                    .Where(status => status.Value)
                    .Select(status => status.Key)
                    .ToList();

                foreach (var instanceId in connected)
                    await Check(instanceId, stoppingToken);

                // Statuses are read again after the checks, so an instance that dropped during the
                // pass is forgotten now rather than one interval later.
                foreach (var instanceId in _atherInstanceManager.GetStatuses()
                             .Where(status => !status.Value).Select(status => status.Key))
                    _webPanels.Forget(instanceId);

                // The wait starts after the pass ends, so passes never overlap and the gap is 30
                // minutes plus the pass's own time.
                await Task.Delay(Interval, stoppingToken);
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { }
        finally
        {
            // Removing the handler in finally stops new connections from starting checks once the
            // loop has ended, whether it stopped or threw.
            _atherInstanceManager.ClientAdded -= OnClientAdded;
        }
    }

    /// <remarks>
    /// Returns immediately; the wait and the check run on the thread pool.
    /// </remarks>
    private void OnClientAdded(long instanceId)
    {
        _ = Task.Run(async () =>
        {
            await Task.Delay(AfterConnect);
            // This is not tied to stoppingToken, so the check is not cut short when the service
            // stops.
            await Check(instanceId, CancellationToken.None);
        });
    }

    /// <remarks>A failed check is logged at debug level rather than treated as an error.</remarks>
    private async Task Check(long instanceId, CancellationToken cancellationToken)
    {
        // Once cancellation is requested the exception is not caught here, so it reaches
        // ExecuteAsync and ends the loop. Any other failure is logged and the remaining instances
        // are still checked.
        try
        {
            await _webPanels.RefreshIssuesAsync(instanceId, cancellationToken);
        }
        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
        {
            _logger.LogDebug(ex, "Browser panel check for instance {InstanceId} failed", instanceId);
        }
    }
}
