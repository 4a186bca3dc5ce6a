namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One event RPC against one core. <see cref="Unreachable"/> is the transport outcome (the core
/// could not be reached at all); <see cref="Success"/> is the RPC's own decision; every other
/// field is copied from the matching response so the caller can tell a rejected command from
/// one that simply left the event running, and compare clocks.
/// </summary>
public sealed class SchedulerCoreCallResult
{
    public bool Success { get; init; }

    /// <summary>
    /// Null only for a transport failure, so a core that answered with the proto default can be
    /// told apart from one that never answered.
    /// </summary>
    public Protos.EventActionStatus? Status { get; init; }

    public string Message { get; init; } = string.Empty;

    public bool Unreachable { get; init; }

    public Protos.EventState State { get; init; }

    /// <summary>
    /// The core's clock offset against the server's (ms), as the core reports it.
    /// </summary>
    public long ClockOffsetMs { get; init; }

    /// <summary>
    /// Prepare and extend copy this and the effective end; cancel, set-resources and transport
    /// failures leave both at zero, along with State and ClockOffsetMs.
    /// </summary>
    public long EffectiveStartUnixMs { get; init; }

    public long EffectiveEndUnixMs { get; init; }

    /// <summary>
    /// Status stays null and every copied field keeps its default.
    /// </summary>
    public static SchedulerCoreCallResult FromTransportFailure(string message)
    {
        return new SchedulerCoreCallResult { Success = false, Unreachable = true, Message = message };
    }
}
