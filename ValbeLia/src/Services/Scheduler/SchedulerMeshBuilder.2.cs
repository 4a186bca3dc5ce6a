namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Derives a core's resource plan from the event's partylines.
/// </summary>
/// <remarks>
/// Each partyline is laid out from a single core's point of view: one
/// link per other core, sending to that core's port for the partyline's
/// slot, listening on its own port for the same slot, and expecting the
/// audio to come from the other core's address.
/// </remarks>
public static class SchedulerMeshBuilder
{
	/// <summary>
	/// Bounds the number of cores and the range of peer indices that Validate accepts.
	/// </summary>
	private const int MaximumCores = 64;

	/// <summary>
	/// The mesh of an event, laid out from one core's point of view.
	/// </summary>
	public static IReadOnlyList<SchedulerMeshPartyLine> BuildFor(
		string subjectPeerKey,
		IReadOnlyList<SchedulerMeshCore> cores,
		IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines)
	{
		// Throws when the subject is not among the cores. Validate does not check this.
		SchedulerMeshCore subject = cores.FirstOrDefault(core => core.PeerKey == subjectPeerKey)
			?? throw new ArgumentException($"core '{subjectPeerKey}' is not part of this event", nameof(subjectPeerKey));

		List<SchedulerMeshPartyLine> result = new(partyLines.Count);

		foreach (SchedulerMeshPartyLineDefinition partyLine in partyLines)
		{
			// With a single core, every partyline comes out with no peers.
			List<SchedulerMeshLink> links = new(Math.Max(0, cores.Count - 1));

			foreach (SchedulerMeshCore other in cores)
			{
				if (other.PeerKey == subject.PeerKey)
				{
					continue;
				}

				links.Add(new SchedulerMeshLink
				{
					PeerKey = other.PeerKey,
					PeerLabel = other.DisplayName,

					// They receive the audio I send them...
					SendToIpAddress = other.AudioIpAddress,
					SendToPort = SchedulerPortMath.ListenPort(other.PortBase, partyLine.PortSlot),

					// ...And I accept theirs back on my own port for the same slot.
					ListenPort = SchedulerPortMath.ListenPort(subject.PortBase, partyLine.PortSlot),
					ExpectSourceIpAddress = other.AudioIpAddress
				});
			}

			result.Add(new SchedulerMeshPartyLine
			{
				PartyLineKey = partyLine.PartyLineKey,
				Label = partyLine.Label,
				Page = string.IsNullOrWhiteSpace(partyLine.Page) ? string.Empty : partyLine.Page,
				Hidden = partyLine.Hidden,
				Peers = links
			});
		}

		return result;
	}

	/// <summary>
	/// Checks that an event can be meshed at all. An empty result means
	/// it can.
	/// </summary>
	/// <param name="reservedSlots">
	/// The number of port slots reserved for the event, which every
	/// partyline's slot has to stay within.
	/// </param>
	public static IReadOnlyList<string> Validate(
		IReadOnlyList<SchedulerMeshCore> cores,
		IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines,
		int reservedSlots)
	{
		List<string> errors = [];

		// Stops at the first missing input, since the checks that follow have nothing to check
		// without it.
		if (cores.Count == 0)
		{
			errors.Add("the event has no cores");
			return errors;
		}

		if (partyLines.Count == 0)
		{
			errors.Add("the event has no partylines, and no standalone feeds the host has placed yet");
			return errors;
		}

		if (cores.Count > MaximumCores)
		{
			errors.Add($"an event may span at most {MaximumCores} cores, " +
				$"but this one has {cores.Count}");
		}

		// Slots run from 0 to reservedSlots minus one. With 2 reserved slots, slot 2 is refused.
		// With zero reserved slots, every partyline is refused.
		foreach (SchedulerMeshPartyLineDefinition partyLine in partyLines.Where(
			l => l.PortSlot < 0 || l.PortSlot >= reservedSlots))
		{
			// A slot outside the event's reservation is refused here.
			errors.Add($"'{partyLine.Label}' is on port slot {partyLine.PortSlot}, " +
				$"outside the event's {reservedSlots} reserved slot(s)");
		}

		// Two partylines on one slot would map to the same port on every core.
		foreach (IGrouping<int, SchedulerMeshPartyLineDefinition> group in partyLines
			.GroupBy(l => l.PortSlot)
			.Where(g => g.Count() > 1))
		{
			errors.Add($"{string.Join(", ", group.Select(l => $"'{l.Label}'"))} share port slot {group.Key}");
		}

		// A repeated key would also make the dictionary in VerifyPairing throw, so Validate should
		// pass before VerifyPairing is called.
		foreach (IGrouping<string, SchedulerMeshCore> group in cores
			.GroupBy(core => core.PeerKey)
			.Where(g => g.Count() > 1))
		{
			errors.Add($"peer key '{group.Key}' is used by more than one core");
		}

		foreach (IGrouping<int, SchedulerMeshCore> group in cores
			.GroupBy(core => core.PeerIndex)
			.Where(g => g.Count() > 1))
		{
			errors.Add($"peer index {group.Key} is used by more than one core");
		}

		foreach (SchedulerMeshCore core in cores.Where(c => c.PeerIndex < 0 || c.PeerIndex >= MaximumCores))
		{
			errors.Add($"core '{core.PeerKey}' has an out-of-range peer index {core.PeerIndex}");
		}

		foreach (SchedulerMeshCore core in cores.Where(
			c => string.IsNullOrWhiteSpace(c.AudioIpAddress)))
		{
			errors.Add($"core '{core.PeerKey}' has no audio address");
		}

		// Source addresses are how a peer's audio is told apart from
		// another core's, so two cores sharing one would be unusable.
		foreach (IGrouping<string, SchedulerMeshCore> group in cores
			.Where(c => !string.IsNullOrWhiteSpace(c.AudioIpAddress))
			.GroupBy(c => c.AudioIpAddress)
			.Where(g => g.Count() > 1))
		{
			errors.Add($"cores {string.Join(", ", group.Select(c => $"'{c.DisplayName}'"))} share the " +
				$"audio address {group.Key}, so the other cores could not tell their audio " +
				"apart; an event needs every core at its own address");
		}

		return errors;
	}

	/// <summary>
	/// Checks the property the whole layout depends on: wherever one
	/// core sends to another, that other core listens on that port, and
	/// the sender uses that other core's own address.
	/// </summary>
	public static IReadOnlyList<string> VerifyPairing(
		IReadOnlyList<SchedulerMeshCore> cores,
		IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines)
	{
		List<string> errors = [];

		// Each core's mesh is built once, so every pair of cores is compared using the same
		// layouts.
		Dictionary<string, IReadOnlyList<SchedulerMeshPartyLine>> meshes = cores.ToDictionary(
			core => core.PeerKey,
			core => BuildFor(core.PeerKey, cores, partyLines));

		foreach (SchedulerMeshCore core in cores)
		{
			foreach (SchedulerMeshCore peer in cores.Where(p => p.PeerKey != core.PeerKey))
			{
				// BuildFor keeps the order of the partylines, so index i refers to the same
				// partyline in every core's mesh.
				for (int i = 0; i < partyLines.Count; i++)
				{
					// First throws if a link is missing, which can only happen when a peer key is
					// repeated.
					SchedulerMeshLink outgoing = meshes[core.PeerKey][i].Peers
						.First(link => link.PeerKey == peer.PeerKey);
					SchedulerMeshLink incoming = meshes[peer.PeerKey][i].Peers
						.First(link => link.PeerKey == core.PeerKey);

					// Send ports come from the peer's port base and listen ports from the
					// receiver's own base, so a mismatch shows that the two layouts disagree.
					if (outgoing.SendToPort != incoming.ListenPort)
					{
						errors.Add($"'{core.PeerKey}' sends to '{peer.PeerKey}' on {outgoing.SendToPort} " +
							$"but '{peer.PeerKey}' binds {incoming.ListenPort}");
					}

					if (outgoing.SendToIpAddress != peer.AudioIpAddress)
					{
						errors.Add($"'{core.PeerKey}' has the wrong address for '{peer.PeerKey}'");
					}
				}
			}
		}

		return errors;
	}
}
