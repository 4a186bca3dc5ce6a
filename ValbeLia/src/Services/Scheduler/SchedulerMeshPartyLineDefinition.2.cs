namespace ValbeLia.Services.Scheduler;

using ValbeLia.Models.Scheduler;

/// <summary>
/// The host-side view of one partyline of an event, before it is laid
/// out for any core.
/// </summary>
public sealed class SchedulerMeshPartyLineDefinition
{
	public required string PartyLineKey { get; init; }
	public required string Label { get; init; }
	public string? Page { get; init; }
	public required int PortSlot { get; init; }
	public bool Hidden { get; init; }

	/// <summary>
	/// Project a host model row onto the builder's narrower view, so the
	/// builder sees the effective flags rather than the raw columns.
	/// </summary>
	public static SchedulerMeshPartyLineDefinition Of(SchedulerEventPartyLineModel partyLine) => new()
	{
		PartyLineKey = partyLine.PartyLineKey,
		Label = partyLine.Label,
		Page = partyLine.Page,
		PortSlot = partyLine.PortSlot,

		// A line shown in the panel is never hidden.
		Hidden = partyLine.Hidden && !partyLine.ShowInPanel
	};
}
