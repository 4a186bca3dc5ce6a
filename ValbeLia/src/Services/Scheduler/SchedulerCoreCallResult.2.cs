namespace ValbeLia.Services.Scheduler;

using ValbeLia.Protos;

/// <summary>
/// One answer relayed from a core to the host, with the transport
/// failure kept apart from the core's own refusal.
/// </summary>
public sealed class SchedulerCoreCallResult
{
	/// <summary>
	/// True only for a reply with a success status, or for a cancellation the core did not know;
	/// never true when the core was unreachable.
	/// </summary>
	public bool Success { get; init; }

	/// <summary>
	/// The core's verdict, for a reply that said <see cref="Unreachable"/>
	/// false. Null only when the call never reached the core.
	/// </summary>
	public EventActionStatus? Status { get; init; }

	/// <summary>
	/// True when no reply came at all.
	/// </summary>
	public bool Unreachable { get; init; }

	/// <summary>
	/// Holds the core's own message on a reply, or the gRPC status code and detail when no reply
	/// came.
	/// </summary>
	public string Message { get; init; } = string.Empty;
	public EventState State { get; init; }
	public long ClockOffsetMs { get; init; }
	public long EffectiveStartUnixMs { get; init; }
	public long EffectiveEndUnixMs { get; init; }

	/// <summary>
	/// A reply that never arrived, expressed as a failed result.
	/// </summary>
	public static SchedulerCoreCallResult FromTransportFailure(string message) => new()
	{
		Success = false,
		Unreachable = true,
		Message = message
	};
}
