namespace ValbeLia.Services.Scheduler;

using ValbeLia.Models.Enums;

/// <summary>
/// The partner a scheduled call is placed with on one partyline: its
/// entity type, session id, channel, key pair source and partyline label.
/// </summary>
public sealed record SchedulerPartner(
	EntityType EntityType,
	long SessionId,
	int ChannelIndex,
	SchedulerPairSource Source,
	string PartyLineLabel);
