namespace ValbeLia.Services.Updates;

/// <summary>
/// Reads the release manifests again every Updates:CheckIntervalHours while Updates:AutoCheck is
/// on; the first check runs shortly after start. Written from its registration and
/// ReleaseCatalog/UpdateOptions.
/// </summary>
public sealed class ReleaseRefreshWorker(ReleaseCatalog catalog, ILogger<ReleaseRefreshWorker> logger) : BackgroundService
{
    private static readonly TimeSpan FirstDelay = TimeSpan.FromSeconds(30);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (!catalog.Options.AutoCheck)
        {
            logger.LogInformation("Release checks are off (Updates:AutoCheck=false)");
            return;
        }

        // A zero or negative interval would spin; at least a minute passes between checks.
        var interval = TimeSpan.FromHours(Math.Max(catalog.Options.CheckIntervalHours, 1.0 / 60));
        try
        {
            await Task.Delay(FirstDelay, stoppingToken);
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await catalog.RefreshAsync(stoppingToken);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    logger.LogWarning(ex, "Release check failed");
                }
                await Task.Delay(interval, stoppingToken);
            }
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
    }
}
