namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One core, as the mesh sees it: who it is, the addresses it is reached at and the base port
/// its partyline sockets are derived from with <see cref="SchedulerPortMath.ListenPort"/>.
/// </summary>
public sealed class SchedulerMeshCore
{
    /// <summary>The core's identity in the mesh.</summary>
    public required string PeerKey { get; init; }

    /// <summary>
    /// Becomes PeerLabel on the other cores' legs, and names this core in Validate's address-clash
    /// messages.
    /// </summary>
    public required string DisplayName { get; init; }

    /// <summary>The core's own address on the audio network.</summary>
    public required string AudioIpAddress { get; init; }

    /// <summary>
    /// The address the core reports as its public one, or unset. The mesh takes it when both
    /// cores of a leg have one and they differ, and the audio one otherwise. See
    /// <see cref="SchedulerMeshBuilder.PeerAddress"/>.
    /// </summary>
    public string? PublicIpAddress { get; init; }

    /// <summary>
    /// Each partyline listens on ListenPort(PortBase, slot). Peers send to that same result, so
    /// their legs depend on this value.
    /// </summary>
    public required int PortBase { get; init; }

    /// <summary>
    /// The core's index among the event's cores: every core of an event must have a different
    /// one. Independent of <see cref="PortBase"/>.
    /// </summary>
    public required int PeerIndex { get; init; }
}
