namespace ValbeLia.Services.Scheduler;

/// <summary>
/// What the core holds, and when, as read off the core. <see cref="Reached"/> is the transport
/// outcome, as on the other results in this directory.
/// </summary>
public sealed class SchedulerCoreEventsResult
{
    public bool Reached { get; init; }

    /// <summary>
    /// Set only when the core was not reached.
    /// </summary>
    public string Message { get; init; } = string.Empty;

    /// <summary>The core's clock at the read.</summary>
    public long CoreNowUnixMs { get; init; }

    /// <summary>
    /// Empty, never null, when the core was not reached.
    /// </summary>
    public IReadOnlyList<Protos.EventStatusInfo> Events { get; init; } = Array.Empty<Protos.EventStatusInfo>();
}
