namespace ValbeLia.Services.Scheduler;

using ValbeLia.Protos;

/// <summary>
/// A core's full list of event schedules, with the transport failure
/// kept apart from the list itself.
/// </summary>
public sealed class SchedulerCoreEventsResult
{
	/// <summary>
	/// False when the core could not be reached, in which case
	/// <see cref="Events"/> is empty and means nothing.
	/// </summary>
	public bool Reached { get; init; }

	/// <summary>
	/// The core's clock at the time of the reply; zero when the core was not reached.
	/// </summary>
	public long CoreNowUnixMs { get; init; }

	/// <summary>
	/// Set only when the core was not reached, to the gRPC status code and detail.
	/// </summary>
	public string Message { get; init; } = string.Empty;

	public IReadOnlyList<EventStatusInfo> Events { get; init; } = [];
}
