using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// Periodically checks the web panel status of every connected instance and keeps the
/// issue summary in <see cref="WebPanelService"/> up to date: enabled panels get checked,
/// switched-off panels are dropped so they stop counting entirely. Also runs a check
/// shortly after an instance (re)connects.
/// </summary>
public sealed class WebPanelHealthMonitor : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Waited before checking an instance after it connects.
    /// </summary>
    private static readonly TimeSpan AfterConnect = TimeSpan.FromSeconds(15);

    private readonly WebPanelService _webPanels;
    private readonly QuameniaInstanceManager _quameniaInstanceManager;
    private readonly ILogger<WebPanelHealthMonitor> _logger;

    public WebPanelHealthMonitor(WebPanelService webPanels, QuameniaInstanceManager quameniaInstanceManager,
        ILogger<WebPanelHealthMonitor> logger)
    {
        _webPanels = webPanels;
        _quameniaInstanceManager = quameniaInstanceManager;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The handler is attached before the first delay, so connects during start-up are already
        // checked.
        _quameniaInstanceManager.ClientAdded += OnClientAdded;

        try
        {
            // The first full pass also waits AfterConnect, which gives instances connecting at
            // start-up a moment before they are checked.
            await Task.Delay(AfterConnect, stoppingToken);

            while (!stoppingToken.IsCancellationRequested)
            {
                // Sequential on purpose, so a batch of instances doesn't turn into a simultaneous burst.
                var enabled = _quameniaInstanceManager.GetStatuses()
                    .Where(s => s.Value).Select(s => s.Key).ToList();
                foreach (var instanceId in enabled)
                    await Check(instanceId, stoppingToken);

                // Statuses are read again after the checks, so an instance switched off while the
                // checks ran is forgotten in this same pass.
                foreach (var instanceId in _quameniaInstanceManager.GetStatuses()
                             .Where(s => !s.Value).Select(s => s.Key))
                    _webPanels.Forget(instanceId);

                await Task.Delay(Interval, stoppingToken);
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
        finally
        {
            // Detached in finally, so no new background checks start after the service stops.
            _quameniaInstanceManager.ClientAdded -= OnClientAdded;
        }
    }

    private void OnClientAdded(long instanceId)
    {
        // Runs in the background so the event handler returns at once.
        _ = Task.Run(async () =>
        {
            await Task.Delay(AfterConnect);
            // This check uses CancellationToken.None, so service shutdown doesn't cancel it. Its
            // failures are therefore always logged by Check rather than rethrown.
            await Check(instanceId, CancellationToken.None);
        });
    }

    private async Task Check(long instanceId, CancellationToken cancellationToken)
    {
        // Errors are logged at debug level and swallowed, so one unreachable instance never ends
        // the loop. Once stopping is requested the exception propagates to ExecuteAsync instead.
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
