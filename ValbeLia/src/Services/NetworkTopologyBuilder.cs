using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using System.Net;

namespace ValbeLia.Services;

/// <summary>
/// Pure graph construction for the network topology view: cores, groups and
/// the edges between them, from already gathered inputs.
/// </summary>
public static class NetworkTopologyBuilder
{
    public const int DefaultGrpcPort = 50051;
    public const int DefaultSipPort = 5060;
    public const int DefaultPanelPort = 8443;
    public const int DefaultMeshPort = 50151;
    public const int DefaultMeshAudioStart = 7800;
    public const int DefaultMeshAudioEnd = 7810;

    public static NetworkTopologyDto Build(
        IReadOnlyList<NetworkCoreInput> cores,
        IReadOnlyList<NetworkGroupInput> groups,
        IReadOnlyList<NetworkStreamInput> streams,
        IReadOnlyList<GetMeshStateResponse> meshStates,
        long? configurationId,
        string scopeName,
        DateTimeOffset now)
    {
        // The list is built once so the resolver and the mesh links work from the same core
        // objects.
        var coreDtos = cores.Select(ToCore).ToList();

        // An address belongs to one core, so a stream can be matched to the
        // core that owns it.
        var resolver = new AddressResolver(coreDtos);

        // Edges are appended in a fixed order: mesh links, then streams, then intermesh flows.
        var edges = new List<NetworkEdgeDto>();
        edges.AddRange(MeshLinks(groups, coreDtos));
        edges.AddRange(StreamEdges(streams, resolver));
        edges.AddRange(IntermeshEdges(cores, groups, meshStates));

        return new NetworkTopologyDto
        {
            GeneratedAt = now,
            ConfigurationId = configurationId,
            ScopeName = scopeName,
            Groups = groups.Select(g => new NetworkGroupDto
            {
                ConfigurationId = g.ConfigurationId,
                Name = g.Name,
                IntrameshEnabled = g.IntrameshEnabled,
                InstanceIds = g.InstanceIds.ToList(),
                VirtualIps = g.VirtualIps.ToList()
            }).ToList(),
            Cores = coreDtos,
            Edges = edges
        };
    }

    /// <summary>
    /// The host of a control-plane URI, which is how the master reaches a core
    /// and therefore the address every listener on that core is reachable at.
    /// </summary>
    public static string? HostOf(string? uri)
    {
        if (string.IsNullOrWhiteSpace(uri))
        {
            return null;
        }

        if (Uri.TryCreate(uri.Trim(), UriKind.Absolute, out var parsed) && !string.IsNullOrEmpty(parsed.Host))
        {
            return parsed.Host.Trim('[', ']');
        }

        // grpc addresses are sometimes stored without a scheme.
        var trimmed = uri.Trim();
        var colon = trimmed.LastIndexOf(':');
        return colon > 0 ? trimmed[..colon] : trimmed;
    }

    public static bool IsMulticast(string? address)
    {
        if (!IPAddress.TryParse(address, out var ip))
        {
            return false;
        }

        return ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
            ? (ip.GetAddressBytes()[0] & 0xF0) == 224
            : ip.IsIPv6Multicast;
    }

    public static bool IsUnset(string? address)
    {
        var trimmed = address?.Trim();
        return string.IsNullOrEmpty(trimmed) || trimmed == "0.0.0.0" || trimmed == "::";
    }

    /// <summary>
    /// Precedence is live, then configured, then fallback. Zero and negative values count as
    /// absent, so a live port of 0 falls through to the configured one.
    /// </summary>
    private static NetworkPortDto Port(int? live, int? configured, int fallback)
    {
        if (live is > 0)
        {
            return new NetworkPortDto { Port = live, Source = NetworkValueSource.Live };
        }

        if (configured is > 0)
        {
            return new NetworkPortDto { Port = configured, Source = NetworkValueSource.Configured };
        }

        return new NetworkPortDto { Port = fallback, Source = NetworkValueSource.Default };
    }

    private static string? Clean(string? value)
    {
        // An unset value becomes null, and anything else is returned trimmed.
        return IsUnset(value) ? null : value!.Trim();
    }

    private static NetworkCoreDto ToCore(NetworkCoreInput c)
    {
        var live = c.Live;

        // The live answer is preferred; the stored value is a fallback for
        // cores that gave no answer.
        var config = c.Live?.Device?.AudioConfigurations.FirstOrDefault();
        var interfaces = live?.Interfaces is { Count: > 0 } ? live.Interfaces : c.StoredInterfaces;

        // The gRPC port written in the control-plane URI, if it names one.
        var configuredGrpcPort = Uri.TryCreate(c.GrpcUri, UriKind.Absolute, out var grpcUri) && !grpcUri.IsDefaultPort
            ? grpcUri.Port
            : (int?)null;

        var core = new NetworkCoreDto
        {
            InstanceId = c.InstanceId,
            Name = c.Name,
            Online = c.Online,
            ConfigurationIds = c.ConfigurationIds.ToList(),
            MeshCoreId = c.MeshCoreId,
            Hostname = string.IsNullOrWhiteSpace(live?.Hostname) ? new() { Value = null, Source = NetworkValueSource.Default } : new() { Value = live.Hostname, Source = NetworkValueSource.Live },
            ControlAddress = HostOf(c.GrpcUri),
            GrpcTls = c.GrpcTlsActive,
            RaftServerId = live?.Node is { RaftServerId: > 0 } ? live.Node.RaftServerId : null,
            IsLeader = live?.Node is { Enabled: true } ? live.Node.Leader : null,
            Interfaces = interfaces.Where(i => !IsUnset(i.IpAddress))
                .Select(i => new NetworkInterfaceEntryDto { Name = i.Name, IpAddress = i.IpAddress.Trim() }).ToList(),
            InterfacesSource = live?.Interfaces.Count > 0 ? NetworkValueSource.Live : NetworkValueSource.Configured,
            PublicIpAddress = Clean(c.PublicIpAddress),
            AudioInterfaceAddress = Clean(c.AudioInterfaceAddress),

            GrpcPort = configuredGrpcPort is > 0
                ? new NetworkPortDto { Port = configuredGrpcPort, Source = NetworkValueSource.Configured }
                : Port(null, c.RpcPort, DefaultGrpcPort),
            SipPort = Port(live?.Server?.SipPort, c.SipPort, DefaultSipPort),
            PanelEnabled = live?.Panel?.Enabled,
            PanelTls = live?.Panel?.Tls,
            PanelPort = Port(live?.Panel is { WebPort: > 0 } p ? (int)p.WebPort : null, null, DefaultPanelPort),
            PanelMediaPort = Port(live?.Panel is { WebrtcUdpPort: > 0 } p2 ? (int)p2.WebrtcUdpPort : null, null, DefaultPanelPort),
            MeshPort = Port(live?.Node is { RaftPort: > 0 } n ? (int)n.RaftPort : null, null, DefaultMeshPort),
            MeshAudioPortStart = Port(config?.PortRangeStart is > 0 ? config.PortRangeStart : null, null, DefaultMeshAudioStart),
            MeshAudioPortEnd = Port(config?.PortRangeEnd is > 0 ? config.PortRangeEnd : null, null, DefaultMeshAudioEnd),
            // Unicast-by-default: only an explicitly multicast mesh endpoint is drawn on the multicast group.
            MeshAudioMulticastAddress = config?.DeliveryMethod == IntermeshDeliveryMethod.IntermeshDeliveryMulticast
                ? Clean(config.MulticastAddress) : null,

            SdpAddress = c.SdpAddress,
            SdpPort = c.SdpPort,
            MulticastTtl = c.MulticastTtl,

            NmosEnabled = c.NmosEnabled,
            NmosPort = c.NmosPort,
            NmosEventsPort = c.NmosEventsPort,
            NmosControllerEnabled = c.NmosControllerEnabled,
            NmosControllerPort = c.NmosControllerPort,

            Ptp = new NetworkPtpDto
            {
                Domain = c.Ptp is not null && c.Online ? (int)c.Ptp.Domain : c.PtpDomain,
                DomainSource = c.Ptp is not null && c.Online ? NetworkValueSource.Live : NetworkValueSource.Configured,
                Synced = c.Online ? c.Ptp?.Synced : null,
                FreeRunning = c.Online ? c.Ptp?.FreeRunning : null,
                Master = c.Online ? c.Ptp?.Master : null,
                Fault = c.Online && !string.IsNullOrWhiteSpace(c.Ptp?.Fault) ? c.Ptp!.Fault : null,
                ObservedDomains = c.Online && c.Ptp is not null ? c.Ptp.ObservedDomains.ToList() : [],
                IgnoreMasterClock = c.IgnoreMasterClock,
                InterfaceAddress = Clean(c.PtpInterfaceAddress)
            }
        };

        return core;
    }

    /// <summary>
    /// Every address a core answers on, for matching a stream endpoint to the
    /// core that owns it. The control-plane host is included because that is the
    /// address the master can reach the core at with no further configuration.
    /// </summary>
    public static IEnumerable<string> AddressesOf(NetworkCoreDto core)
    {
        foreach (var entry in core.Interfaces)
        {
            yield return entry.IpAddress;
        }

        if (core.ControlAddress is not null)
        {
            yield return core.ControlAddress;
        }

        if (core.PublicIpAddress is not null)
        {
            yield return core.PublicIpAddress;
        }

        if (core.AudioInterfaceAddress is not null)
        {
            yield return core.AudioInterfaceAddress;
        }

        if (core.Ptp.InterfaceAddress is not null)
        {
            yield return core.Ptp.InterfaceAddress;
        }
    }

    /// <summary>
    /// One link from the hub of an enabled Intramesh group (its leader, else its
    /// first known member) to each other member.
    /// </summary>
    private static IEnumerable<NetworkEdgeDto> MeshLinks(
        IReadOnlyList<NetworkGroupInput> groups, IReadOnlyList<NetworkCoreDto> cores)
    {
        // ToDictionary throws if two cores share an InstanceId. Group members with no matching
        // core are skipped.
        var byId = cores.ToDictionary(c => c.InstanceId);

        foreach (var group in groups.Where(g => g.IntrameshEnabled && g.InstanceIds.Count > 1))
        {
            var members = group.InstanceIds.Where(byId.ContainsKey).Select(id => byId[id]).ToList();
            // A group can list several ids while fewer than two of them are known cores, and then
            // no link is drawn.
            if (members.Count < 2)
            {
                continue;
            }

            // The first member marked as leader is the hub; if none is marked, the first listed
            // member is. This gives a star from one core rather than links between every pair.
            var hub = members.FirstOrDefault(m => m.IsLeader == true) ?? members[0];
            foreach (var member in members.Where(m => m.InstanceId != hub.InstanceId))
            {
                yield return new NetworkEdgeDto
                {
                    Id = $"mesh:{group.ConfigurationId}:{hub.InstanceId}:{member.InstanceId}",
                    Kind = NetworkEdgeKind.MeshLink,
                    ConfigurationId = group.ConfigurationId,
                    FromKind = NetworkEndpointKind.Core,
                    FromInstanceId = hub.InstanceId,
                    ToKind = NetworkEndpointKind.Core,
                    ToInstanceId = member.InstanceId,
                    Transport = "TCP",
                    Port = member.MeshPort.Port,
                    Listener = NetworkListener.None
                };
            }
        }
    }

    public static string TransportLabel(NetworkStreamEntity entity, string transport)
    {
        return (transport ?? "").Trim().ToLowerInvariant() switch
        {
            "srt" => "SRT",
            "tcp" => "TCP",
            "tls" => "TLS",
            "dtls" => "DTLS",
            "turn" => "TURN",
            _ => entity is NetworkStreamEntity.Inbound or NetworkStreamEntity.Outbound or NetworkStreamEntity.Duplex
                ? "AES67" : "RTP"
        };
    }

    /// <summary>
    /// DTLS and TURN are labelled but not counted as connection oriented, so they get no listener
    /// side.
    /// </summary>
    public static bool IsConnectionOriented(string transportLabel)
    {
        return transportLabel is "SRT" or "TCP" or "TLS";
    }

    private static IEnumerable<NetworkEdgeDto> StreamEdges(IReadOnlyList<NetworkStreamInput> streams, AddressResolver resolver)
    {
        // Flows already drawn from their sending side, so the receiving side
        // does not draw the same flow a second time.
        var describedByPair = new HashSet<(long FromInstance, long ToInstance, int? Port)>();

        var edges = new List<NetworkEdgeDto>();
        // Senders must be handled before receivers. The receiver loop relies on describedByPair
        // already holding every sender-side flow; if the loops were swapped, each flow would be
        // drawn twice.
        foreach (var s in streams.Where(s => s.Sending))
        {
            var transport = TransportLabel(s.Entity, s.Transport);
            var role = Utilities.StringToTcpRole(s.TcpRole);

            var to = resolver.Resolve(s.Address);
            if (to.Kind == NetworkEndpointKind.Core && to.InstanceId is { } toInstanceId)
            {
                describedByPair.Add((s.InstanceId, toInstanceId, s.Port));
            }
            edges.Add(new NetworkEdgeDto
            {
                Id = $"{Prefix(s.Entity)}:{s.EntityId}:{s.DestinationId?.ToString() ?? "0"}",
                Kind = NetworkEdgeKind.Stream,
                ConfigurationId = s.ConfigurationId,
                FromKind = NetworkEndpointKind.Core,
                FromInstanceId = s.InstanceId,
                ToKind = to.Kind,
                ToInstanceId = to.InstanceId,
                ToAddress = to.Address,
                Name = s.Name,
                Transport = transport,
                Codec = s.Codec,
                Port = s.Port,
                Channels = s.Channels,
                Listener = IsConnectionOriented(transport) ? (role == TcpRole.Listen ? NetworkListener.From : NetworkListener.To) : NetworkListener.None,
                Enabled = s.Enabled,
                Entity = s.Entity,
                EntityId = s.EntityId
            });
        }

        foreach (var s in streams.Where(s => !s.Sending))
        {
            var transport = TransportLabel(s.Entity, s.Transport);
            var role = Utilities.StringToTcpRole(s.TcpRole);
            var connectionOriented = IsConnectionOriented(transport);

            // A listener's accepted peer is variable and therefore unknowable
            // until it connects: this is deliberately NOT turned into a source
            // core. A dial has a known fixed target; a listener and a plain
            // unicast receiver have whatever addresses they are given.
            var (kind, fromInstanceId, fromAddress) = connectionOriented
                ? role == TcpRole.Listen
                    ? (NetworkEndpointKind.Free, (long?)null, (string?)null)
                    : resolver.Resolve(s.Address)
                : resolver.Resolve(IsMulticast(s.Address) ? s.Address : s.MulticastSenderIp);

            // The same flow was already drawn from the sending core.
            if (kind == NetworkEndpointKind.Core && fromInstanceId is { } sender
                && describedByPair.Contains((sender, s.InstanceId, s.Port)))
            {
                continue;
            }

            // Without a connection the port need not match: a flow already drawn
            // between the same two cores covers this receiver.
            if (!connectionOriented && kind == NetworkEndpointKind.Core && fromInstanceId is { } unicastSender
                && describedByPair.Any(x => x.FromInstance == unicastSender && x.ToInstance == s.InstanceId))
            {
                continue;
            }

            // A unicast receiver on a port that already carries a drawn flow into
            // this core is covered by that flow.
            if (connectionOriented || IsMulticast(s.Address)
                || !describedByPair.Any(x => x.ToInstance == s.InstanceId && x.Port == s.Port))
            {
                edges.Add(new NetworkEdgeDto
                {
                    Id = $"{Prefix(s.Entity)}:{s.EntityId}:{s.DestinationId?.ToString() ?? "0"}",
                    Kind = NetworkEdgeKind.Stream,
                    ConfigurationId = s.ConfigurationId,
                    FromKind = kind,
                    FromInstanceId = fromInstanceId,
                    FromAddress = fromAddress,
                    ToKind = NetworkEndpointKind.Core,
                    ToInstanceId = s.InstanceId,
                    ToAddress = connectionOriented && role != TcpRole.Listen ? null : Clean(s.Address),
                    Name = s.Name,
                    Transport = transport,
                    Codec = s.Codec,
                    Port = s.Port,
                    Channels = s.Channels,
                    Listener = connectionOriented ? role == TcpRole.Listen ? NetworkListener.To : NetworkListener.From : NetworkListener.None,
                    MulticastSenderIp = Clean(s.MulticastSenderIp),
                    Enabled = s.Enabled,
                    Entity = s.Entity,
                    EntityId = s.EntityId
                });
            }
        }

        return edges;
    }

    /// <summary>
    /// Any entity kind not listed falls through to "routing-out".
    /// </summary>
    private static string Prefix(NetworkStreamEntity entity) => entity switch
    {
        NetworkStreamEntity.Inbound => "inbound",
        NetworkStreamEntity.Outbound => "outbound",
        NetworkStreamEntity.PacketForwarding => "forwarding",
        NetworkStreamEntity.StreamRoutingIncoming => "routing-in",
        NetworkStreamEntity.Duplex => "duplex",
        _ => "routing-out"
    };

    /// <summary>
    /// Audio flows between cores as the most advanced mesh state reports them:
    /// each core's imports, grouped by the core that owns them.
    ///
    /// A receive port of 0 means "not known yet"; it is omitted rather than shown
    /// as a port that nothing listens on.
    /// </summary>
    private static IEnumerable<NetworkEdgeDto> IntermeshEdges(
        IReadOnlyList<NetworkCoreInput> cores,
        IReadOnlyList<NetworkGroupInput> groups,
        IReadOnlyList<GetMeshStateResponse> meshStates)
    {
        // The state with the highest AppliedIndex is taken as the most advanced, and on a tie the
        // first one wins. If there are no responses, or none carries a state, no intermesh edges
        // are produced.
        var state = meshStates.Select(m => m.State).Where(s => s is not null).MaxBy(s => s!.AppliedIndex);
        if (state is null)
        {
            yield break;
        }

        // A core is known to the mesh by the id it serves, else its raft server
        // id, else its configured mesh core id.
        var instanceByMeshCore = new Dictionary<int, long>();
        foreach (var core in cores)
        {
            // The precedence is served mesh core id, then raft server id, then configured mesh
            // core id. A value of 0 or less means unknown, and such cores are not indexed in this
            // pass.
            var id = core.Live?.ServedMeshCoreId is > 0 ? core.Live.ServedMeshCoreId.Value
                : core.Live?.Node is { RaftServerId: > 0 } ? core.Live.Node.RaftServerId
                : core.MeshCoreId ?? 0;
            if (id > 0)
            {
                // TryAdd keeps the first core that claims a mesh id, so a later core reporting the
                // same id is not mapped by it.
                instanceByMeshCore.TryAdd(id, core.InstanceId);
            }
        }

        // The configured mesh core id also identifies its core when the live id
        // differs or is unknown.
        foreach (var core in cores.Where(c => c.MeshCoreId is > 0))
        {
            instanceByMeshCore.TryAdd(core.MeshCoreId!.Value, core.InstanceId);
        }

        // ToDictionary throws if two cores share an InstanceId. The value is null unless the
        // core's first audio configuration uses multicast delivery.
        var multicastByInstance = cores.ToDictionary(
            c => c.InstanceId,
            c =>
            {
                var audio = c.Live?.Device?.AudioConfigurations.FirstOrDefault();
                return audio?.DeliveryMethod == IntermeshDeliveryMethod.IntermeshDeliveryMulticast
                    ? Clean(audio.MulticastAddress)
                    : null;
            });
        // Cores are ordered by mesh id so the edge order is stable between builds.
        foreach (var (serverId, core) in state.Cores.OrderBy(c => c.Key))
        {
            if (!instanceByMeshCore.TryGetValue(serverId, out var receiver))
            {
                continue;
            }

            // One edge per core whose streams this core imports.
            foreach (var remote in core.Imports.GroupBy(i => i.OwnerCoreId))
            {
                // Imports from unmapped mesh ids are skipped, and so are imports a core makes from
                // itself, because a self-edge has nothing to draw.
                if (!instanceByMeshCore.TryGetValue(remote.Key, out var owner) || owner == receiver)
                {
                    continue;
                }

                // Distinct and sorted, because PortList merges only adjacent ascending values.
                var ports = remote.Select(i => (int)i.ReceivePort).Where(p => p > 0).Distinct().OrderBy(p => p).ToList();

                // The enabled Intramesh group both cores belong to, if any.
                var group = groups.FirstOrDefault(g =>
                    g.IntrameshEnabled && g.InstanceIds.Contains(owner) && g.InstanceIds.Contains(receiver));

                yield return new NetworkEdgeDto
                {
                    // Directed: (owner → receiver) and (receiver → owner) are
                    // different edges.
                    Id = $"intermesh:{owner}:{receiver}",
                    Kind = NetworkEdgeKind.Intermesh,
                    ConfigurationId = group?.ConfigurationId,
                    FromKind = NetworkEndpointKind.Core,
                    FromInstanceId = owner,
                    ToKind = NetworkEndpointKind.Core,
                    ToInstanceId = receiver,
                    ToAddress = multicastByInstance.GetValueOrDefault(owner),
                    Transport = "RTP",
                    PortRange = ports.Count == 0 ? null : PortList(ports),
                    Listener = NetworkListener.None,
                    Streams = remote.Count()
                };
            }
        }
    }

    /// <summary>Renders sorted ports as "7800-7803, 9000".</summary>
    public static string PortList(IReadOnlyList<int> ports)
    {
        var ranges = new List<string>();
        // Consecutive ports merge into one range. For example, [7800, 7801, 7802, 7803, 9000]
        // gives "7800-7803, 9000", and an empty list gives an empty string.
        for (var i = 0; i < ports.Count; i++)
        {
            var low = ports[i];
            var high = low;
            while (i + 1 < ports.Count && ports[i + 1] == high + 1)
            {
                high = ports[++i];
            }
            ranges.Add(low == high ? $"{low}" : $"{low}-{high}");
        }
        return string.Join(", ", ranges);
    }

    private sealed class AddressResolver
    {
        /// <summary>
        /// Matching ignores case so that hostnames and hex IPv6 text match however they were typed.
        /// </summary>
        private readonly Dictionary<string, long> _byAddress = new(StringComparer.OrdinalIgnoreCase);

        public AddressResolver(IEnumerable<NetworkCoreDto> cores)
        {
            foreach (var core in cores)
            {
                foreach (var address in AddressesOf(core))
                {
                    // Loopback addresses are left out because every core would claim them, and the
                    // first core to do so would capture every loopback stream.
                    if (!IsLoopback(address))
                    {
                        // On a duplicate address, the first core in input order keeps it. Within
                        // one core, AddressesOf yields interfaces first, so those win over the
                        // control, public, audio and PTP addresses.
                        _byAddress.TryAdd(address, core.InstanceId);
                    }
                }
            }
        }

        public (NetworkEndpointKind Kind, long? InstanceId, string? Address) Resolve(string? address)
        {
            var clean = Clean(address);
            if (clean is null)
            {
                return (NetworkEndpointKind.External, null, null);
            }

            if (IsMulticast(clean))
            {
                return (NetworkEndpointKind.Multicast, null, clean);
            }

            if (!_byAddress.TryGetValue(clean, out var instanceId))
            {
                return (NetworkEndpointKind.External, null, clean);
            }

            return (NetworkEndpointKind.Core, instanceId, clean);
        }

        private static bool IsLoopback(string address)
        {
            return IPAddress.TryParse(address, out var ip) && IPAddress.IsLoopback(ip);
        }
    }
}
