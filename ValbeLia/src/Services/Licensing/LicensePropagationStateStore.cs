using System;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Thread-safe holder for the live propagation state. Mutation and reads both go through one
/// lock, so readers always see a consistent snapshot.
/// </summary>
public sealed class LicensePropagationStateStore
{
    private readonly object _gate = new();
    private LicensePropagationState _current = new();

    /// <summary>A consistent snapshot. Safe to read from any thread.</summary>
    public LicensePropagationState Current
    {
        // The state is an immutable record, so returning the reference under the lock hands out a
        // snapshot. Later updates replace it rather than change it.
        get { lock (_gate) return _current; }
    }

    /// <summary>Opens a new run. The caller advances it and must end it with <see cref="Complete"/> or <see cref="Fail"/>.</summary>
    public LicensePropagationState Begin(string reason, int total, DateTimeOffset startedAt)
    {
        lock (_gate)
        {
            _current = new LicensePropagationState
            {
                Phase = LicensePropagationPhase.Running,
                Reason = reason,
                Total = total,
                StartedAt = startedAt,
                Message = total == 0
                    ? "No Quamenia instances are assigned a license."
                    : $"Pushing the license to {total} Quamenia instance(s).",
            };
            return _current;
        }
    }

    /// <summary>Updates the counts of the running run. No-op outside a run.</summary>
    public void Advance(int processed, int delivered, int failed, int skipped)
    {
        lock (_gate)
        {
            // Counts arriving after Complete, Fail or Reset are dropped, so a late worker cannot
            // reopen or overwrite a finished run.
            if (_current.Phase != LicensePropagationPhase.Running)
            {
                return;
            }

            // The caller passes running totals, not increments. Each call overwrites all four
            // counts.
            _current = _current with
            {
                Processed = processed,
                Delivered = delivered,
                Failed = failed,
                Skipped = skipped,
                Message = $"Pushed to {delivered} of {_current.Total} instance(s); {failed} unreachable.",
            };
        }
    }

    /// <summary>Closes the run successfully, pinning the bar at 100%.</summary>
    public LicensePropagationState Complete(DateTimeOffset completedAt, string? message = null)
    {
        lock (_gate)
        {
            // The phase is not checked here, so completing after Reset marks the empty state
            // Completed.
            _current = _current with
            {
                Phase = LicensePropagationPhase.Completed,
                CompletedAt = completedAt,
                // A run with nothing to do is still complete — the bar should reach 100%.
                Processed = _current.Total,
                Message = message
                    ?? $"Pushed the license to {_current.Delivered} of {_current.Total} instance(s); {_current.Failed} unreachable.",
            };
            return _current;
        }
    }

    /// <summary>
    /// Closes the run as failed. The counts stay as last advanced, so the bar stops where the run
    /// stopped.
    /// </summary>
    public LicensePropagationState Fail(DateTimeOffset completedAt, string message)
    {
        lock (_gate)
        {
            _current = _current with
            {
                Phase = LicensePropagationPhase.Failed,
                CompletedAt = completedAt,
                Message = message,
            };
            return _current;
        }
    }

    /// <summary>Clears the record back to a fresh, empty state.</summary>
    public void Reset()
    {
        lock (_gate)
        {
            _current = new LicensePropagationState();
        }
    }
}
