namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Derives the core-core mesh of one event: every partyline, and for each core the leg to every
/// other core. Pure functions over data, in the <see cref="SchedulerPortMath"/> mould — nothing
/// here touches the network, so the whole thing is testable without a server.
/// </summary>
public static class SchedulerMeshBuilder
{
    public static IReadOnlyList<SchedulerMeshPartyLine> BuildFor(
        string subjectPeerKey,
        IReadOnlyList<SchedulerMeshCore> cores,
        IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines)
    {
        // Takes the first core with the key, so duplicate keys go unnoticed here; Validate reports
        // them.
        SchedulerMeshCore subject = cores.FirstOrDefault(core => core.PeerKey == subjectPeerKey)
                                    ?? throw new ArgumentException($"core '{subjectPeerKey}' is not part of this event", nameof(subjectPeerKey));

        var result = new List<SchedulerMeshPartyLine>(partyLines.Count);
        foreach (SchedulerMeshPartyLineDefinition partyLine in partyLines)
        {
            var peers = new List<SchedulerMeshLink>(Math.Max(0, cores.Count - 1));
            foreach (SchedulerMeshCore peer in cores)
            {
                // Skipping by key drops every core that shares the subject's key, not only the
                // subject itself.
                if (peer.PeerKey == subject.PeerKey)
                {
                    continue;
                }

                string sendToIpAddress = PeerAddress(subject, peer);
                peers.Add(new SchedulerMeshLink
                {
                    PeerKey = peer.PeerKey,
                    PeerLabel = peer.DisplayName,
                    SendToIpAddress = sendToIpAddress,
                    SendToPort = SchedulerPortMath.ListenPort(peer.PortBase, partyLine.PortSlot),
                    ListenPort = SchedulerPortMath.ListenPort(subject.PortBase, partyLine.PortSlot),
                    ExpectSourceIpAddress = sendToIpAddress
                });
            }

            result.Add(new SchedulerMeshPartyLine
            {
                PartyLineKey = partyLine.PartyLineKey,
                Label = partyLine.Label,
                Page = string.IsNullOrWhiteSpace(partyLine.Page) ? string.Empty : partyLine.Page,
                Hidden = partyLine.Hidden,
                Peers = peers
            });
        }

        // Keeps the order of partyLines; VerifyPairing matches partylines between cores by index.
        return result;
    }

    /// <summary>
    /// The address <paramref name="peer"/> is reached at FROM <paramref name="subject"/>: the
    /// peer's public address when both cores report one and the two differ, its audio address
    /// otherwise.
    /// </summary>
    public static string PeerAddress(SchedulerMeshCore subject, SchedulerMeshCore peer)
    {
        // Trimmed, so an address that differs only in surrounding whitespace does not count as
        // different.
        string? forSubject = subject.PublicIpAddress?.Trim();
        string? forPeer = peer.PublicIpAddress?.Trim();
        // The test is symmetric, so both directions of a leg use public addresses or both use
        // audio addresses. Cores sharing one public address fall back to their audio addresses.
        bool bothReportOwn = !string.IsNullOrEmpty(forSubject) && !string.IsNullOrEmpty(forPeer) && forSubject != forPeer;

        return bothReportOwn ? forPeer! : peer.AudioIpAddress;
    }

    /// <summary>
    /// Everything an event's mesh needs before any core is told about it, reported together
    /// rather than the first thing found wrong: the number of cores, their peer keys, peer
    /// indexes and addresses, and the partylines' port slots against the event's reserve.
    /// </summary>
    /// <param name="reservedSlots">How many slots the event claims on every partyline — its layout reserve.</param>
    public static IReadOnlyList<string> Validate(
        IReadOnlyList<SchedulerMeshCore> cores,
        IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines,
        int reservedSlots)
    {
        var issues = new List<string>();
        // With no cores or no partylines, only that one issue is returned and the other checks are
        // skipped.
        if (cores.Count == 0)
        {
            issues.Add("the event has no cores");
            return issues;
        }

        if (partyLines.Count == 0)
        {
            issues.Add("the event has no partylines, and no standalone feeds the host has placed yet");
            return issues;
        }

        // Matches the peer index range, 0 to 63.
        if (cores.Count > 64)
        {
            issues.Add($"an event may span at most 64 cores, but this one has {cores.Count}");
        }

        // A reserve of zero or less flags every partyline.
        foreach (SchedulerMeshPartyLineDefinition partyLine in partyLines.Where(l => l.PortSlot < 0 || l.PortSlot >= reservedSlots))
        {
            issues.Add($"'{partyLine.Label}' is on port slot {partyLine.PortSlot}, outside the event's {reservedSlots} reserved slot(s)");
        }

        // Two partylines on one slot would get the same ports on every core.
        foreach (IGrouping<int, SchedulerMeshPartyLineDefinition> group in partyLines.GroupBy(l => l.PortSlot).Where(g => g.Count() > 1))
        {
            issues.Add($"{string.Join(", ", group.Select(l => $"'{l.Label}'"))} share port slot {group.Key}");
        }

        foreach (IGrouping<string, SchedulerMeshCore> group in cores.GroupBy(core => core.PeerKey).Where(g => g.Count() > 1))
        {
            issues.Add($"peer key '{group.Key}' is used by more than one core");
        }

        foreach (IGrouping<int, SchedulerMeshCore> group in cores.GroupBy(core => core.PeerIndex).Where(g => g.Count() > 1))
        {
            issues.Add($"peer index {group.Key} is used by more than one core");
        }

        foreach (SchedulerMeshCore core in cores.Where(c => c.PeerIndex < 0 || c.PeerIndex >= 64))
        {
            issues.Add($"core '{core.PeerKey}' has an out-of-range peer index {core.PeerIndex}");
        }

        foreach (SchedulerMeshCore core in cores.Where(c => string.IsNullOrWhiteSpace(c.AudioIpAddress)))
        {
            issues.Add($"core '{core.PeerKey}' has no audio address");
        }

        // Two distinct cores must never be reached at the same address from one core: a leg is
        // told apart by the source address its frames come from, which is what its
        // ExpectSourceIpAddress is compared against at the other end.
        var reportedKeys = new HashSet<string>();
        foreach (SchedulerMeshCore subject in cores)
        {
            // Grouped per subject because PeerAddress depends on who is asking. Cores without an
            // audio address were already reported above and are left out.
            foreach (IGrouping<string, SchedulerMeshCore> group in cores.Where(peer => peer.PeerKey != subject.PeerKey && !string.IsNullOrWhiteSpace(peer.AudioIpAddress))
                         .GroupBy(peer => PeerAddress(subject, peer))
                         .Where(g => g.Count() > 1))
            {
                // Names are sorted so that the same clash, seen from several subjects, builds the
                // same key and is reported once. For example, A and B clashing as seen from both C
                // and D gives one issue.
                string names = string.Join(", ", group.Select(c => $"'{c.DisplayName}'").OrderBy(n => n));
                if (reportedKeys.Add($"{names}@{group.Key}"))
                {
                    issues.Add($"cores {names} are both reached at {group.Key}, so the other cores could not tell their audio apart; an event needs every core at its own address");
                }
            }
        }

        // Empty means every check passed.
        return issues;
    }

    /// <summary>
    /// The cross-check of a built mesh: for each pair of cores, what one core is told to send to
    /// is what the other listens on, and the addresses and source pins hold from both ends.
    /// Returns the problems; empty is a mesh whose legs can connect.
    /// </summary>
    public static IReadOnlyList<string> VerifyPairing(
        IReadOnlyList<SchedulerMeshCore> cores,
        IReadOnlyList<SchedulerMeshPartyLineDefinition> partyLines)
    {
        var issues = new List<string>();
        // One BuildFor per core — it scans every core for the subject's peer list, and every
        // call after this loop reads the same table.
        var meshOf = cores.ToDictionary(core => core.PeerKey, core => BuildFor(core.PeerKey, cores, partyLines));
        foreach (SchedulerMeshCore core in cores)
        {
            foreach (SchedulerMeshCore peer in cores.Where(peer => peer.PeerKey != core.PeerKey))
            {
                for (int i = 0; i < partyLines.Count; i++)
                {
                    // Index i lines up across cores because BuildFor keeps the partyline order.
                    // Each ordered pair is checked, so a port mismatch is reported from both ends.
                    SchedulerMeshLink from = meshOf[core.PeerKey][i].Peers.First(link => link.PeerKey == peer.PeerKey);
                    SchedulerMeshLink towards = meshOf[peer.PeerKey][i].Peers.First(link => link.PeerKey == core.PeerKey);
                    if (from.SendToPort != towards.ListenPort)
                    {
                        issues.Add($"'{core.PeerKey}' sends to '{peer.PeerKey}' on {from.SendToPort} but '{peer.PeerKey}' binds {towards.ListenPort}");
                    }

                    // Recomputed from the cores rather than trusted from the built leg.
                    if (from.SendToIpAddress != PeerAddress(core, peer))
                    {
                        issues.Add($"'{core.PeerKey}' has the wrong address for '{peer.PeerKey}'");
                    }

                    if (towards.ExpectSourceIpAddress != PeerAddress(peer, core))
                    {
                        issues.Add($"'{peer.PeerKey}' expects '{core.PeerKey}' at {towards.ExpectSourceIpAddress} but '{core.PeerKey}' reaches it at {from.SendToIpAddress}");
                    }
                }
            }
        }

        return issues;
    }
}
