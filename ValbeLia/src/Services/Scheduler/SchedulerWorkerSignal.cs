namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Lets the admin "Run now" button wake the <see cref="SchedulerWorker"/> instead of the job waiting
    /// for the next tick. A binary semaphore, deliberately: nudges don't queue, so several nudges in a
    /// row wake the worker once.
    /// </summary>
    public sealed class SchedulerWorkerSignal
    {
        /// <summary>
        /// Starts with no pending nudge and holds at most one.
        /// </summary>
        private readonly SemaphoreSlim _pending = new(0, 1);

        public void Nudge()
        {
            try
            {
                // Releasing past the maximum of one throws. That is how repeated nudges collapse
                // into one.
                _pending.Release();
            }
            catch (SemaphoreFullException)
            {
                // Already nudged — the worker will pick this up on its next wait.
            }
        }

        /// <summary>
        /// A nudge that arrives during a pass stays pending, so the next wait returns at once.
        /// </summary>
        public Task<bool> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken) =>
            _pending.WaitAsync(timeout, cancellationToken);
    }
}
