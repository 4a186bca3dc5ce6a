namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One core's leg to one other core in one partyline: where it sends, where it listens and
/// <see cref="ExpectSourceIpAddress"/>, the address the other core's packets are expected from.
/// </summary>
public sealed class SchedulerMeshLink
{
    /// <summary>
    /// The key of the core at the far end of this leg, not this core. VerifyPairing looks legs up
    /// by it.
    /// </summary>
    public required string PeerKey { get; init; }

    /// <summary>What the event view names the core this leg reaches — the display name for that
    /// core.</summary>
    public required string PeerLabel { get; init; }

    public required string SendToIpAddress { get; init; }

    public required int SendToPort { get; init; }

    /// <summary>
    /// The same on every leg of one partyline for this core, because it depends only on this core's
    /// base and the slot.
    /// </summary>
    public required int ListenPort { get; init; }

    /// <summary>
    /// BuildFor always sets this equal to SendToIpAddress.
    /// </summary>
    public required string ExpectSourceIpAddress { get; init; }
}
