using System.Net;
using System.Net.Sockets;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// Derives the network report from the topology: the firewall rules to punch, the address
/// inventory and the multicast groups. Every row carries where it came from and how good
/// that source is, so a number the admin typed is never presented as though it were the
/// number the core is actually listening on. The PTP rows come from PTP's fixed allocation
/// rather than from a core.
public static class NetworkReportBuilder
{
    public const string PtpEventPorts = "319, 320";

    /// PTP's reserved multicast groups — 224.0.1.129 for the primary domain, 224.0.0.107 for
    /// peer delay.
    public static readonly string[] PtpMulticastGroups = ["224.0.1.129", "224.0.0.107"];

    public static NetworkReportDto Build(NetworkTopologyDto topology, string adminVersion, int? adminPort)
    {
        var coreById = topology.Cores.ToDictionary(c => c.InstanceId);

        return new NetworkReportDto
        {
            Topology = topology,
            AdminVersion = adminVersion,
            FirewallRules = FirewallRules(topology, coreById, adminPort),
            Addresses = Addresses(topology),
            MulticastGroups = MulticastGroups(topology, coreById),
            RoutingNotes = RoutingNotes(topology, coreById)
        };
    }

    // ---------------------------------------------------------------- firewall

    /// Rules are computed once here rather than once per output format, so every consumer
    /// of the report sees the same list.
    private static FirewallPartyDto CoreParty(NetworkCoreDto core) => new()
    {
        Kind = FirewallPartyKind.Core,
        InstanceId = core.InstanceId,
        Name = core.Name,
        Address = PrimaryAddress(core)
    };

    private static FirewallPartyDto Party(FirewallPartyKind kind, string? address = null) => new()
    {
        Kind = kind,
        Address = address
    };

    /// The address to put in a rule aimed AT a core — its control address when that is what
    /// the admin declared, otherwise an interface the core says it is on. Loopback is passed
    /// over: a firewall rule naming 127.0.0.1 does nothing for a host that is not that host.
    public static string? PrimaryAddress(NetworkCoreDto core)
    {
        var control = core.ControlAddress;
        // A control address that fails to parse, or that is loopback, falls through to the first
        // interface. If the core lists no interfaces, the raw control address comes back anyway,
        // even when it is loopback or unparseable, so the result is null only when both are
        // missing.
        string? address =
            control is not null
            && IPAddress.TryParse(control, out var parsed)
            && !IPAddress.IsLoopback(parsed)
                ? control
                : core.Interfaces.Select(i => i.IpAddress).FirstOrDefault();

        return address ?? core.ControlAddress;
    }

    private static string Ports(NetworkPortDto port) => port.Port?.ToString() ?? "";

    /// <summary>
    /// Takes the highest enum value, so "weakest" relies on NetworkValueSource being declared from
    /// the strongest source to the weakest. Reordering that enum would change which source a mesh
    /// audio range reports.
    /// </summary>
    private static NetworkValueSource Weakest(params NetworkValueSource[] sources) => sources.Max();

    private static List<FirewallRuleDto> FirewallRules(
        NetworkTopologyDto topology,
        IReadOnlyDictionary<long, NetworkCoreDto> cores,
        int? adminPort)
    {
        var rules = new List<FirewallRuleDto>();

        if (adminPort is > 0)
        {
            Add("admin-web",
                Party(FirewallPartyKind.Browsers),
                Party(FirewallPartyKind.Admin),
                "TCP", adminPort.Value.ToString(), NetworkValueSource.Live, FirewallPurpose.AdminWeb);
        }

        // A core's own block first: how to reach it, then what it listens on for its own
        // members, then what it transmits.
        foreach (var core in topology.Cores)
        {
            var me = CoreParty(core);
            var id = core.InstanceId;

            Add($"grpc:{id}",
                Party(FirewallPartyKind.Admin),
                me,
                "TCP", Ports(core.GrpcPort), core.GrpcPort.Source, FirewallPurpose.CoreControl);

            // A null PanelEnabled counts as disabled, so both panel rules are still written but
            // marked optional.
            var panelOpen = core.PanelEnabled == true;
            Add($"panel:{id}",
                Party(FirewallPartyKind.Browsers),
                me,
                "TCP", Ports(core.PanelPort), core.PanelPort.Source, FirewallPurpose.Panel, required: panelOpen);

            Add($"panel-media:{id}",
                Party(FirewallPartyKind.Browsers),
                me,
                "UDP", Ports(core.PanelMediaPort), core.PanelMediaPort.Source, FirewallPurpose.PanelMedia, required: panelOpen);

            Add($"sip:{id}",
                Party(FirewallPartyKind.SipPeers),
                me,
                "UDP+TCP", Ports(core.SipPort), core.SipPort.Source, FirewallPurpose.Sip,
                required: core.SipPort.Source == NetworkValueSource.Live);

            Add($"ptp:{id}",
                Party(FirewallPartyKind.PtpDevices),
                me,
                "UDP", PtpEventPorts, NetworkValueSource.Default, FirewallPurpose.Ptp, detail: $"domain {core.Ptp.Domain}");

            Add($"sap:{id}",
                Party(FirewallPartyKind.Anyone),
                me,
                "UDP", core.SdpPort > 0 ? core.SdpPort.ToString() : "", NetworkValueSource.Configured,
                FirewallPurpose.Sap, required: false, detail: core.SdpAddress);

            if (core.NmosEnabled)
            {
                Add($"nmos:{id}",
                    Party(FirewallPartyKind.Anyone),
                    me,
                    "TCP", core.NmosPort.ToString(), NetworkValueSource.Configured, FirewallPurpose.Nmos);

                Add($"nmos-events:{id}",
                    Party(FirewallPartyKind.Anyone),
                    me,
                    "TCP", core.NmosEventsPort.ToString(), NetworkValueSource.Configured, FirewallPurpose.NmosEvents);
            }

            if (core.NmosControllerEnabled)
            {
                Add($"nmos-controller:{id}",
                    Party(FirewallPartyKind.Admin),
                    me,
                    "TCP", core.NmosControllerPort.ToString(), NetworkValueSource.Configured, FirewallPurpose.NmosController);
            }
        }

        // Mesh: only within a group that runs one. Audio is the port every core in the group
        // listens on for every other core's audio, so every member needs it from every other
        // member — one rule per ordered pair, not one saying "the group" does it. And only
        // where there is a range: a core with no start port has no port to name, so writing
        // a rule for it would be a rule naming nothing.
        foreach (var group in topology.Groups.Where(g => g.IntrameshEnabled && g.InstanceIds.Count > 1))
        {
            foreach (var instanceId in group.InstanceIds.Where(cores.ContainsKey))
            {
                var core = cores[instanceId];
                var me = CoreParty(core);
                var peers = new FirewallPartyDto
                {
                    Kind = FirewallPartyKind.MeshCores,
                    Name = group.Name
                };

                Add($"mesh:{instanceId}",
                    peers, me, "TCP", Ports(core.MeshPort), core.MeshPort.Source, FirewallPurpose.MeshControl);

                Add($"mesh-grpc:{instanceId}",
                    peers, me, "TCP", Ports(core.GrpcPort), core.GrpcPort.Source, FirewallPurpose.MeshControl, detail: "gRPC");

                // A reversed range is written as given rather than swapped back: silently
                // normalising it would hand back a rule for a range the admin did not declare.
                var audioPorts = core.MeshAudioPortStart.Port == core.MeshAudioPortEnd.Port
                    ? Ports(core.MeshAudioPortStart)
                    : $"{core.MeshAudioPortStart.Port}-{core.MeshAudioPortEnd.Port}";

                Add($"mesh-audio:{instanceId}",
                    peers, me, "UDP", audioPorts,
                    Weakest(core.MeshAudioPortStart.Source, core.MeshAudioPortEnd.Source),
                    FirewallPurpose.MeshAudio, detail: core.MeshAudioMulticastAddress);
            }
        }

        // Streams: one rule per port that sink endpoints listen on. Multicast sinks are left
        // out — a switch allows or denies the whole group, not the one core behind it.
        foreach (var edge in topology.Edges.Where(e =>
                     e.Kind == NetworkEdgeKind.Stream && e.Port is > 0))
        {
            var from = Endpoint(edge.FromKind, edge.FromInstanceId, edge.FromAddress ?? edge.MulticastSenderIp, cores);
            var to = Endpoint(edge.ToKind, edge.ToInstanceId, edge.ToAddress, cores);
            // Only TCP and TLS map to TCP; every other transport, including null, is treated as
            // UDP.
            var protocol = edge.Transport is "TCP" or "TLS" ? "TCP" : "UDP";
            var detail = $"{edge.Name} ({edge.Transport})";

            if (NetworkTopologyBuilder.IsConnectionOriented(edge.Transport))
            {
                // The side that listens is whichever declared `to` when the stream is
                // outbound connect. An inbound stream flips it.
                var sink = edge.Listener == NetworkListener.From ? from : to;
                var connector = edge.Listener == NetworkListener.From ? to : from;

                if (sink.Kind != FirewallPartyKind.Address || sink.Address is not null)
                {
                    Add($"stream:{edge.Id}", connector, sink, protocol, edge.Port!.Value.ToString(),
                        NetworkValueSource.Configured, FirewallPurpose.Stream, edge.Enabled, detail);
                }
            }
            else if (edge.ToKind != NetworkEndpointKind.Multicast && (to.Kind != FirewallPartyKind.Address || to.Address is not null))
            {
                Add($"stream:{edge.Id}", from, to, protocol, edge.Port!.Value.ToString(),
                    NetworkValueSource.Configured, FirewallPurpose.Stream, edge.Enabled,
                    edge.ToAddress is not null && NetworkTopologyBuilder.IsMulticast(edge.ToAddress)
                        ? detail + ", " + edge.ToAddress
                        : detail);
            }
        }

        return rules;

        void Add(
            string id, FirewallPartyDto from, FirewallPartyDto to, string protocol, string ports,
            NetworkValueSource source, FirewallPurpose purpose, bool required = true, string? detail = null)
        {
            // This is the single gate for every rule. An empty port string drops the rule, which
            // is how a port with no value, an SDP port of zero or a core with no mesh start port
            // ends up with no rule at all. Ids are unique, so the first rule written under an id
            // wins and later ones are ignored.
            if (string.IsNullOrEmpty(ports) || rules.Any(r => r.Id == id))
            {
                return;
            }

            rules.Add(new FirewallRuleDto
            {
                Id = id,
                From = from,
                To = to,
                Protocol = protocol,
                Ports = ports,
                Source = source,
                Purpose = purpose,
                Required = required,
                Detail = detail
            });
        }

        FirewallPartyDto Endpoint(NetworkEndpointKind kind, long? instanceId, string? address, IReadOnlyDictionary<long, NetworkCoreDto> byId)
        {
            if (kind == NetworkEndpointKind.Core && instanceId is { } id && byId.TryGetValue(id, out var core))
            {
                return CoreParty(core);
            }

            return new FirewallPartyDto
            {
                Kind = address is null ? FirewallPartyKind.Anyone : FirewallPartyKind.Address,
                Address = address
            };
        }
    }

    // ---------------------------------------------------------------- addresses

    private static List<NetworkAddressDto> Addresses(NetworkTopologyDto topology)
    {
        var rows = new List<NetworkAddressDto>();
        // One set serves all three row kinds. The role in the key keeps an address shown once per
        // role per core. Group and external rows use a null instance id, so the same address under
        // two groups is listed only under the first group.
        var seen = new HashSet<(long?, NetworkAddressRole, string)>();

        foreach (var core in topology.Cores)
        {
            void Row(NetworkAddressRole role, string? address, string? detail, NetworkValueSource source)
            {
                if (NetworkTopologyBuilder.IsUnset(address))
                {
                    return;
                }

                var key = (core.InstanceId, role, address!.Trim());
                if (!seen.Add(key))
                {
                    return;
                }

                rows.Add(new NetworkAddressDto
                {
                    InstanceId = core.InstanceId,
                    Name = core.Name,
                    Role = role,
                    Address = address.Trim(),
                    Detail = detail,
                    Source = source
                });
            }

            // Control, interface, public, PTP and audio rows are listed in this order per core.
            // The display order of the report follows from it.
            Row(NetworkAddressRole.Control, core.ControlAddress, core.Hostname.Value, NetworkValueSource.Configured);

            foreach (var nic in core.Interfaces)
            {
                // Interfaces carry the source of the core's interface list as a whole.
                Row(NetworkAddressRole.Interface, nic.IpAddress, nic.Name, core.InterfacesSource);
            }

            Row(NetworkAddressRole.PublicIp, core.PublicIpAddress, null, NetworkValueSource.Configured);
            Row(NetworkAddressRole.PtpInterface, core.Ptp.InterfaceAddress, null, NetworkValueSource.Configured);
            Row(NetworkAddressRole.AudioInterface, core.AudioInterfaceAddress, null, NetworkValueSource.Configured);
        }

        foreach (var group in topology.Groups)
        {
            foreach (var vip in group.VirtualIps)
            {
                Row(NetworkAddressRole.VirtualIp, vip, null, NetworkValueSource.Live);
            }

            void Row(NetworkAddressRole role, string address, string? detail, NetworkValueSource source)
            {
                if (NetworkTopologyBuilder.IsUnset(address))
                {
                    return;
                }

                var key = ((long?)null, role, address.Trim());
                if (!seen.Add(key))
                {
                    return;
                }

                rows.Add(new NetworkAddressDto
                {
                    Name = group.Name,
                    Role = role,
                    Address = address.Trim(),
                    Detail = detail,
                    Source = source
                });
            }
        }

        // External endpoints named in edges. Configured, because that is all the topology
        // holds for them.
        foreach (var edge in topology.Edges.Where(e => e.Kind == NetworkEdgeKind.Stream))
        {
            if (edge.FromKind == NetworkEndpointKind.External)
            {
                Add(edge.FromAddress ?? edge.MulticastSenderIp, edge.Name, edge.Transport);
            }

            if (edge.ToKind == NetworkEndpointKind.External)
            {
                Add(edge.ToAddress, edge.Name, edge.Transport);
            }
        }

        return rows;

        void Add(string? address, string? name, string? detail)
        {
            if (NetworkTopologyBuilder.IsUnset(address))
            {
                return;
            }

            var key = (null as long?, NetworkAddressRole.External, address!.Trim());
            if (!seen.Add(key))
            {
                return;
            }

            rows.Add(new NetworkAddressDto
            {
                Name = name ?? "",
                Role = NetworkAddressRole.External,
                Address = address.Trim(),
                Detail = detail,
                Source = NetworkValueSource.Configured
            });
        }
    }

    // ---------------------------------------------------------------- multicast

    private static List<MulticastGroupDto> MulticastGroups(
        NetworkTopologyDto topology,
        IReadOnlyDictionary<long, NetworkCoreDto> cores)
    {
        // Groups are keyed on address and use together, so one address used for both a stream and
        // SAP appears as two separate groups.
        var groups = new Dictionary<(string, MulticastUse), MulticastGroupDto>();
        var portsByGroup = new Dictionary<(string, MulticastUse), SortedSet<int>>();

        MulticastGroupDto Group(string address, MulticastUse use)
        {
            var key = (address, use);
            if (!groups.TryGetValue(key, out var group))
            {
                groups[key] = group = new MulticastGroupDto { Address = address, Use = use };
            }

            return group;
        }

        static void Add(List<string> list, string? value)
        {
            if (!string.IsNullOrWhiteSpace(value) && !list.Contains(value))
            {
                list.Add(value);
            }
        }

        NetworkCoreDto? Live(long? id)
        {
            return id is { } instanceId && cores.TryGetValue(instanceId, out var core) ? core : null;
        }

        // Streams, from both ends. One pass for both directions, because a group declared as
        // a `to` and the same group declared as a `from` are one group.
        foreach (var edge in topology.Edges.Where(e => e.Kind == NetworkEdgeKind.Stream))
        {
            if (edge.ToKind == NetworkEndpointKind.Multicast && edge.ToAddress is not null)
            {
                var group = Group(edge.ToAddress, MulticastUse.Stream);
                Add(group.Senders, Core(edge.FromInstanceId));
                Add(group.Streams, edge.Name);

                if (Live(edge.FromInstanceId) is { } sender)
                {
                    // The TTL takes the largest of the senders' TTLs. A sender that is not a known
                    // core contributes nothing, so a group fed only by external senders keeps a
                    // null TTL.
                    group.Ttl = Math.Max(group.Ttl ?? 0, sender.MulticastTtl);
                }

                AddPort((edge.ToAddress, MulticastUse.Stream), edge.Port);
            }

            if (edge.FromKind == NetworkEndpointKind.Multicast && edge.FromAddress is not null)
            {
                var group = Group(edge.FromAddress, MulticastUse.Stream);
                Add(group.Receivers, Core(edge.ToInstanceId));
                Add(group.Streams, edge.Name);
                Add(group.SourceAddresses, edge.MulticastSenderIp);

                AddPort((edge.FromAddress, MulticastUse.Stream), edge.Port);
            }
        }

        // SAP announcements, and the core's PTP reservation, which is not a stream at all
        // and so never appears in Edges — it goes out on the group's fixed addresses rather
        // than to a place anyone declared.
        foreach (var core in topology.Cores)
        {
            if (NetworkTopologyBuilder.IsMulticast(core.SdpAddress))
            {
                var sap = Group(core.SdpAddress, MulticastUse.Sap);
                Add(sap.Senders, core.Name);
                Add(sap.Receivers, core.Name);
                AddPort((core.SdpAddress, MulticastUse.Sap), core.SdpPort);

                // A group carries one TTL in the address (`/<ttl>`), so the widest one any
                // of its senders asks for is the one the switch has to allow for them all.
                sap.Ttl = Math.Max(sap.Ttl ?? 0, core.MulticastTtl);
            }

            foreach (var group in PtpMulticastGroups)
            {
                var ptp = Group(group, MulticastUse.Ptp);
                // PTP groups are shared across cores. Ports are overwritten with the same fixed
                // string, and each core is added once as a receiver.
                ptp.Ports = PtpEventPorts;
                Add(ptp.Receivers, core.Name);
            }

            if (core.MeshAudioMulticastAddress is { } audio)
            {
                var intermesh = Group(audio, MulticastUse.Intermesh);
                Add(intermesh.Senders, core.Name);
                // Intermesh ports are written straight from the last core processed for that
                // address, with no validation. Any stream ports collected for the same key in the
                // pass below would replace them, but AddPort only ever fills Stream and Sap keys.
                intermesh.Ports = $"{core.MeshAudioPortStart.Port}-{core.MeshAudioPortEnd.Port}";
                intermesh.Ttl = Math.Max(intermesh.Ttl ?? 0, core.MulticastTtl);
            }
        }

        // Intermesh edges to a multicast group add their receiving core to that group.
        foreach (var edge in topology.Edges.Where(e =>
                     e.Kind == NetworkEdgeKind.Intermesh && e.ToAddress is not null && NetworkTopologyBuilder.IsMulticast(e.ToAddress)))
        {
            Add(Group(edge.ToAddress!, MulticastUse.Intermesh).Receivers, Core(edge.ToInstanceId));
        }

        // Where ports were collected for a group, they become its port list, sorted.
        foreach (var (key, ports) in portsByGroup)
        {
            // Collected ports override any port string already set on the group; groups with no
            // positive port keep whatever they had.
            groups[key].Ports = NetworkTopologyBuilder.PortList(ports.ToList());
        }

        // Ordering by use, then by address with ordinal comparison, keeps the output stable across
        // runs.
        return groups.Values
            .OrderBy(g => g.Use)
            .ThenBy(g => g.Address, StringComparer.Ordinal)
            .ToList();

        string Core(long? id) => id is { } instanceId && cores.TryGetValue(instanceId, out var core) ? core.Name : "";

        void AddPort((string, MulticastUse) key, int? port)
        {
            if (port is not > 0) return;
            if (!portsByGroup.TryGetValue(key, out var set))
            {
                // SortedSet keeps ports ascending and drops duplicates, so ports 5004, 5004 and
                // 5002 become 5002 and 5004.
                portsByGroup[key] = set = [];
            }

            set.Add(port.Value);
        }
    }

    // ---------------------------------------------------------------- routing

    public static string? Subnet24(string address)
    {
        // Only IPv4 has a /24 here. IPv6 and unparseable strings give null and are left out of
        // every subnet comparison.
        if (!IPAddress.TryParse(address, out var parsed) || parsed.AddressFamily != AddressFamily.InterNetwork)
        {
            return null;
        }

        var b = parsed.GetAddressBytes();
        return $"{b[0]}.{b[1]}.{b[2]}.0/24";
    }

    /// Unicast, non-loopback addresses only — a multicast "subnet" has no meaning.
    private static HashSet<string> SubnetsOf(NetworkCoreDto core)
    {
        return NetworkTopologyBuilder.AddressesOf(core)
            .Where(a => IPAddress.TryParse(a, out var p) && !IPAddress.IsLoopback(p) && !NetworkTopologyBuilder.IsMulticast(a))
            .Select(Subnet24)
            .OfType<string>()
            .ToHashSet();
    }

    private static List<RoutingNoteDto> RoutingNotes(
        NetworkTopologyDto topology,
        IReadOnlyDictionary<long, NetworkCoreDto> cores)
    {
        var notes = new List<RoutingNoteDto>();

        // Edges between cores, and the subnets each side has.
        var done = new HashSet<(long, long)>();
        foreach (var edge in topology.Edges.Where(e =>
                     e.FromKind == NetworkEndpointKind.Core && e.ToKind == NetworkEndpointKind.Core))
        {
            if (edge.FromInstanceId is not { } from || edge.ToInstanceId is not { } to || from == to)
            {
                continue;
            }

            // Pairs are ordered so that an A→B edge and a B→A edge are checked only once.
            // Self-edges and edges without both ids are skipped.
            var pair = from < to ? (from, to) : (to, from);
            if (!done.Add(pair))
            {
                continue;
            }

            if (!cores.TryGetValue(from, out var a) || !cores.TryGetValue(to, out var b))
            {
                continue;
            }

            var sa = SubnetsOf(a);
            var sb = SubnetsOf(b);
            // A core with no usable IPv4 address yields no note, because without its subnets
            // nothing can be said. A note is written only when the two sides share no subnet at
            // all.
            if (sa.Count > 0 && sb.Count > 0 && !sa.Overlaps(sb))
            {
                notes.Add(new RoutingNoteDto
                {
                    Kind = RoutingNoteKind.CrossSubnet,
                    FromInstanceId = from,
                    FromName = a.Name,
                    FromAddress = PrimaryAddress(a),
                    ToInstanceId = to,
                    ToName = b.Name,
                    ToAddress = PrimaryAddress(b),
                    Detail = string.Join(", ", sa.Order()) + " / " + string.Join(", ", sb.Order())
                });
            }
        }

        // Multicast streams whose participants live on different subnets.
        var byName = topology.Cores.GroupBy(c => c.Name).ToDictionary(g => g.Key, g => g.First());

        // This rebuilds the multicast groups rather than reusing the report's list. The result is
        // the same, since the input topology is the same.
        foreach (var group in MulticastGroups(topology, cores).Where(g => g.Use == MulticastUse.Stream))
        {
            var participantSubnets = group.Senders.Concat(group.Receivers)
                .Where(byName.ContainsKey)
                .Select(n => SubnetsOf(byName[n]))
                .Where(s => s.Count > 0)
                .ToList();
            var subnetsUsed = participantSubnets.SelectMany(s => s).ToHashSet();
            var sharedSubnets = new HashSet<string>(subnetsUsed);
            foreach (var s in participantSubnets)
            {
                sharedSubnets.IntersectWith(s);
            }

            if (subnetsUsed.Count > 1 && sharedSubnets.Count == 0)
            {
                notes.Add(new RoutingNoteDto
                {
                    Kind = RoutingNoteKind.MulticastCrossSubnet,
                    ToAddress = group.Address,
                    Detail = string.Join(", ", subnetsUsed.Order())
                });
            }
        }

        // Public addresses the host does not actually have. That is exactly the situation when
        // the admin is behind NAT and typed what the outside world sees; it is also what a
        // cloud core looks like, which is where it is expected rather than a fault.
        foreach (var core in topology.Cores.Where(c =>
                     c.PublicIpAddress is not null
                     && c.Interfaces.All(i => i.IpAddress != c.PublicIpAddress)))
        {
            notes.Add(new RoutingNoteDto
            {
                Kind = RoutingNoteKind.PublicAddress,
                FromInstanceId = core.InstanceId,
                FromName = core.Name,
                FromAddress = PrimaryAddress(core),
                ToAddress = core.PublicIpAddress
            });
        }

        // External endpoints whose subnet is unreachable from anywhere declared.
        var declaredSubnets = topology.Cores.SelectMany(SubnetsOf).ToHashSet();
        var externalSeen = new HashSet<string>();
        foreach (var edge in topology.Edges.Where(e => e.Kind == NetworkEdgeKind.Stream))
        {
            foreach (var (kind, address, core) in new[]
                     {
                         (edge.FromKind, edge.FromAddress, edge.ToInstanceId),
                         (edge.ToKind, edge.ToAddress, edge.FromInstanceId)
                     })
            {
                // Each external address is checked only once across all edges. The note names the
                // first edge, and the first reference core, that mentioned it.
                if (kind != NetworkEndpointKind.External || address is null || !externalSeen.Add(address))
                {
                    continue;
                }

                var sub = Subnet24(address);
                // An address that does not parse as IPv4 has no subnet, so it always produces a
                // note.
                if (sub is not null && declaredSubnets.Contains(sub))
                {
                    continue;
                }

                var reference = core is { } id && cores.TryGetValue(id, out var c) ? c : null;
                notes.Add(new RoutingNoteDto
                {
                    Kind = RoutingNoteKind.ExternalEndpoint,
                    FromInstanceId = reference?.InstanceId,
                    FromName = reference?.Name,
                    FromAddress = reference is null ? null : PrimaryAddress(reference),
                    ToAddress = address,
                    Detail = edge.Name
                });
            }
        }

        return notes;
    }
}
