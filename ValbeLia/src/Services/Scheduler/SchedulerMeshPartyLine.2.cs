namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One partyline of an event laid out from a single core's point of
/// view: the other cores it joins it with.
/// </summary>
public sealed class SchedulerMeshPartyLine
{
	public required string PartyLineKey { get; init; }
	public required string Label { get; init; }
	public required string Page { get; init; }
	public required bool Hidden { get; init; }
	/// <summary>
	/// One link for each other core in the event, in the order the cores are given.
	/// </summary>
	public required IReadOnlyList<SchedulerMeshLink> Peers { get; init; }
}
