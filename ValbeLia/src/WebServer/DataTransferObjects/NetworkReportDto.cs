/*
 * Defines the network report sent to clients. It holds a topology of configuration groups, cores
 * and edges, plus firewall rules, address rewrites, multicast groups and routing notes. Values
 * that may be absent are wrapped in NetworkPortDto or NetworkTextDto, which pair the value with
 * its NetworkValueSource. The types here only carry data and hold no logic.
 */
using ValbeLia.WebServer.Services;

// The network report wire shape.

namespace ValbeLia.WebServer.DataTransferObjects;

// A port or text address that may not be configured in the document.
// `Source` separates what the operator set from where the instance actually
// listens.
public class NetworkPortDto
{
    /// <summary>
    /// Null when no port value is known, with Source saying where any value came from.
    /// </summary>
    public int? Port { get; set; }

    public NetworkValueSource Source { get; set; }
}

public class NetworkTextDto
{
    /// <summary>
    /// Null when no text value is known, for example a missing hostname.
    /// </summary>
    public string? Value { get; set; }

    public NetworkValueSource Source { get; set; }
}

public class NetworkInterfaceEntryDto
{
    public string Name { get; set; } = "";

    public string IpAddress { get; set; } = "";
}

public class NetworkPtpDto
{
    /// <summary>
    /// The PTP domain value, with DomainSource giving its origin. ObservedDomains is a separate
    /// list, filled apart from this value.
    /// </summary>
    public int Domain { get; set; }

    public NetworkValueSource DomainSource { get; set; }

    public string? InterfaceAddress { get; set; }

    public List<uint> ObservedDomains { get; set; } = new();

    /// <summary>
    /// Synced and FreeRunning are nullable, so a core with no live data can report neither state.
    /// </summary>
    public bool? Synced { get; set; }

    public bool? FreeRunning { get; set; }

    public string? Master { get; set; }

    public string? Fault { get; set; }

    public bool IgnoreMasterClock { get; set; }
}

// `Online` describes the fetch, not the device: an offline core still
// contributes its configured edges, and has no live data in them.
public class NetworkCoreDto
{
    public long InstanceId { get; set; }

    public string Name { get; set; } = "";

    /// <summary>
    /// False only means the fetch failed. The core's configured edges are still reported.
    /// </summary>
    public bool Online { get; set; }

    /// <summary>
    /// The mesh core id, raft server id and leader flag are nullable and stay null when no value is
    /// known.
    /// </summary>
    public int? MeshCoreId { get; set; }

    public int? RaftServerId { get; set; }

    public bool? IsLeader { get; set; }

    public string? ControlAddress { get; set; }

    public bool GrpcTls { get; set; }

    public List<long> ConfigurationIds { get; set; } = new();

    /// <summary>
    /// Hostname and every port wrapper below start as new objects, so clients can read them without
    /// null checks.
    /// </summary>
    public NetworkTextDto Hostname { get; set; } = new();

    public List<NetworkInterfaceEntryDto> Interfaces { get; set; } = new();

    public NetworkPortDto GrpcPort { get; set; } = new();

    public NetworkPortDto SipPort { get; set; } = new();

    public NetworkPortDto PanelPort { get; set; } = new();

    public NetworkPortDto PanelMediaPort { get; set; } = new();

    /// <summary>
    /// Gives the origin of the Interfaces list, the same way Source does for a port.
    /// </summary>
    public NetworkValueSource InterfacesSource { get; set; }

    public string? PublicIpAddress { get; set; }

    public string? AudioInterfaceAddress { get; set; }

    public NetworkPortDto MeshPort { get; set; } = new();

    public NetworkPortDto MeshAudioPortStart { get; set; } = new();

    public NetworkPortDto MeshAudioPortEnd { get; set; } = new();

    public bool? PanelEnabled { get; set; }

    public bool? PanelTls { get; set; }

    public string? MeshAudioMulticastAddress { get; set; }

    /// <summary>
    /// SdpAddress is a non-nullable string defaulting to "", unlike the nullable addresses above.
    /// </summary>
    public string SdpAddress { get; set; } = "";

    public int SdpPort { get; set; }

    public int MulticastTtl { get; set; }

    public NetworkPtpDto Ptp { get; set; } = new();

    public bool NmosEnabled { get; set; }

    public int NmosPort { get; set; }

    public int NmosEventsPort { get; set; }

    public bool NmosControllerEnabled { get; set; }

    public int NmosControllerPort { get; set; }
}

public class NetworkGroupDto
{
    public long ConfigurationId { get; set; }

    public string Name { get; set; } = "";

    public bool IntrameshEnabled { get; set; }

    /// <summary>
    /// The instances that belong to this configuration, listed by id.
    /// </summary>
    public List<long> InstanceIds { get; set; } = new();

    public List<string> VirtualIps { get; set; } = new();
}

// `Id` is what "select a row, highlight its endpoints" joins to — name alone
// is not a stable key, since a port commonly repeats.
public class NetworkEdgeDto
{
    public string Id { get; set; } = "";

    /// <summary>
    /// Classifies the edge. FromKind and ToKind classify its two ends.
    /// </summary>
    public NetworkEdgeKind Kind { get; set; }

    public long? ConfigurationId { get; set; }

    public NetworkEndpointKind FromKind { get; set; }

    public long? FromInstanceId { get; set; }

    // The address as configured — never substituted.
    public string? FromAddress { get; set; }

    public NetworkEndpointKind ToKind { get; set; }

    public long? ToInstanceId { get; set; }

    public string? ToAddress { get; set; }

    public string? Name { get; set; }

    public string? Transport { get; set; }

    public string? Codec { get; set; }

    /// <summary>
    /// A single port and a port range are separate fields, so an edge can carry either one.
    /// </summary>
    public int? Port { get; set; }

    public string? PortRange { get; set; }

    /// <summary>
    /// Defaults to one stream, and Enabled defaults to true, so an edge that never sets them reads
    /// as a single enabled stream.
    /// </summary>
    public int Streams { get; set; } = 1;

    public NetworkListener Listener { get; set; }

    public bool Enabled { get; set; } = true;

    public int? Channels { get; set; }

    public string? MulticastSenderIp { get; set; }

    /// <summary>
    /// Entity and EntityId are both nullable and stay null for edges with no stream entity.
    /// </summary>
    public NetworkStreamEntity? Entity { get; set; }

    public long? EntityId { get; set; }
}

public class NetworkTopologyDto
{
    /// <summary>
    /// The time the report was built.
    /// </summary>
    public DateTimeOffset GeneratedAt { get; set; }

    public long? ConfigurationId { get; set; }

    public string? ScopeName { get; set; }

    public List<NetworkGroupDto> Groups { get; set; } = new();

    public List<NetworkCoreDto> Cores { get; set; } = new();

    public List<NetworkEdgeDto> Edges { get; set; } = new();
}

public class NetworkReportDto
{
    /// <summary>
    /// Starts as an empty topology, so the report object is never missing one.
    /// </summary>
    public NetworkTopologyDto Topology { get; set; } = new();

    public string AdminVersion { get; set; } = "";

    /// <summary>
    /// The remaining sections start empty and are filled separately from the topology.
    /// </summary>
    public List<FirewallRuleDto> FirewallRules { get; set; } = new();

    public List<NetworkAddressDto> Addresses { get; set; } = new();

    public List<MulticastGroupDto> MulticastGroups { get; set; } = new();

    public List<RoutingNoteDto> RoutingNotes { get; set; } = new();
}
