namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One event partyline, for one core: its key, label and page, whether it is
/// <see cref="Hidden"/>, and this core's legs to every other core in it.
/// </summary>
public sealed class SchedulerMeshPartyLine
{
    public required string PartyLineKey { get; init; }

    public required string Label { get; init; }

    /// <summary>
    /// Never null or whitespace; BuildFor turns a missing page into an empty string.
    /// </summary>
    public required string Page { get; init; }

    public required bool Hidden { get; init; }

    /// <summary>
    /// Never includes this core, and is empty for a single-core event.
    /// </summary>
    public required IReadOnlyList<SchedulerMeshLink> Peers { get; init; }
}
