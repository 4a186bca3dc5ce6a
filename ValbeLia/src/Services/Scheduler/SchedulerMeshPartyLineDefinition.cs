using ValbeLia.Models.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One row of a <see cref="SchedulerMeshBuilder"/> mesh — the data the builder needs to know
/// about a partyline.
/// </summary>
public sealed class SchedulerMeshPartyLineDefinition
{
    public required string PartyLineKey { get; init; }

    public required string Label { get; init; }

    /// <summary>
    /// Null or whitespace becomes an empty page in the built mesh.
    /// </summary>
    public string? Page { get; init; }

    /// <summary>
    /// Validate requires this to lie in [0, reservedSlots) and to be unique among the event's
    /// partylines. Nothing here checks it.
    /// </summary>
    public required int PortSlot { get; init; }

    public bool Hidden { get; init; }

    public static SchedulerMeshPartyLineDefinition Of(SchedulerEventPartyLineModel partyLine)
    {
        return new SchedulerMeshPartyLineDefinition
        {
            PartyLineKey = partyLine.PartyLineKey,
            Label = partyLine.Label,
            Page = partyLine.Page,
            PortSlot = partyLine.PortSlot,
            // Hidden only when the partyline is hidden and not shown in the panel.
            Hidden = partyLine.Hidden && !partyLine.ShowInPanel
        };
    }
}
