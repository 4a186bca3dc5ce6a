using System;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The running account of a license fan-out — what the panel renders as the propagation
/// progress bar. An immutable snapshot; the store replaces it as the run advances.
/// </summary>
public sealed record LicensePropagationState
{
    /// <summary>The lifecycle phase of this run.</summary>
    public LicensePropagationPhase Phase { get; init; }

    /// <summary>How this run was triggered.</summary>
    public string Reason { get; init; }

    /// <summary>Instances targeted in this run. Fixed at <see cref="LicensePropagationStateStore.Begin"/>.</summary>
    public int Total { get; init; }

    /// <summary>Instances handled so far, successfully or not.</summary>
    public int Processed { get; init; }

    /// <summary>Instances that accepted the license.</summary>
    public int Delivered { get; init; }

    /// <summary>Instances that could not be reached.</summary>
    public int Failed { get; init; }

    /// <summary>Instances that needed no delivery.</summary>
    public int Skipped { get; init; }

    /// <summary>
    /// Set by Begin. It is null in a fresh state and after Reset.
    /// </summary>
    public DateTimeOffset? StartedAt { get; init; }
    /// <summary>
    /// Set by Complete or Fail. It stays null while a run is in progress.
    /// </summary>
    public DateTimeOffset? CompletedAt { get; init; }
    /// <summary>
    /// Status text for the panel. It is null until the first Begin and again after Reset.
    /// </summary>
    public string Message { get; init; }

    /// <summary>Whether a fan-out is in progress.</summary>
    public bool IsRunning => Phase == LicensePropagationPhase.Running;

    /// <summary>0–100 for the progress bar. A completed run with nothing to do shows 100.</summary>
    public int PercentComplete =>
        Total > 0 ? (int)Math.Min(100, Math.Round(Processed * 100.0 / Total))
        : Phase == LicensePropagationPhase.Completed ? 100
        : 0;
}
