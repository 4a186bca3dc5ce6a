using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Security;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Background loop that runs <see cref="SchedulerEventOrchestrator"/> at a fixed interval. The
    /// whole pass happens under <see cref="GrpcCaller.AsAdmin"/>. A pass failure is logged and the
    /// loop continues; only cancellation stops it.
    /// </summary>
    public class SchedulerWorker : BackgroundService
    {
        // Upper bound between passes; a nudged pass (an admin clicking Run now) cuts the wait short.
        private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(15);

        private IServiceScopeFactory _scopeFactory;
        private SchedulerWorkerSignal _signal;
        private Microsoft.Extensions.Logging.ILogger<SchedulerWorker> _logger;

        public SchedulerWorker(IServiceScopeFactory scopeFactory, SchedulerWorkerSignal signal,
            Microsoft.Extensions.Logging.ILogger<SchedulerWorker> logger)
        {
            _scopeFactory = scopeFactory;
            _signal = signal;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("Scheduler worker started, polling every {Seconds}s or when nudged",
                TickInterval.TotalSeconds);

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // The admin scope is entered before the service scope, so it is disposed after
                    // it and covers the whole pass, including the disposal of scoped services.
                    using (GrpcCaller.AsAdmin())
                    using (var scope = _scopeFactory.CreateScope())
                    {
                        // A fresh scope per pass means scoped services never outlive one pass.
                        await scope.ServiceProvider.GetRequiredService<SchedulerEventOrchestrator>()
                            .RunOnce(stoppingToken);
                    }
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Scheduler pass failed");
                }

                // The wait comes after the pass, so the first pass runs as soon as the worker
                // starts.
                try
                {
                    // This returns false on timeout and true on a nudge. The result is ignored
                    // because both lead to the next pass.
                    await _signal.WaitAsync(TickInterval, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    // Stopping while idle ends the loop here without logging an error.
                    break;
                }
            }

            _logger.LogInformation("Scheduler worker stopped");
        }
    }
}
