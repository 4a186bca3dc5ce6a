using ValbeLia.Models.Enums;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// One end of a scheduler pairing: the entity, its session and channel, where the pairing came
/// from, and the partyline label.
/// </summary>
public sealed record SchedulerPartner(
    EntityType EntityType,
    long SessionId,
    int ChannelIndex,
    SchedulerPairSource Source,
    string PartyLineLabel);
