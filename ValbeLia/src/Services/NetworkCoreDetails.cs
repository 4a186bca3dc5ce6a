/*
 * Two immutable records describe a network core: NetworkCoreInput holds its stored settings,
 * identifiers, stored interface pairs and PTP state, and nests a NetworkCoreLive grouping protobuf
 * status messages with a hostname, interface pairs and an optional served mesh core id.
 */
using System.Collections.Generic;
using ValbeLia.Models;

namespace ValbeLia.Services;

/// <summary>
/// Record equality compares Interfaces by list reference, not by its pairs.
/// </summary>
public sealed record NetworkCoreLive(
    global::ValbeLia.Protos.WebPanelStatus Panel,
    global::ValbeLia.Protos.IntermeshNodeStatus Node,
    global::ValbeLia.Protos.IntermeshDevice Device,
    global::ValbeLia.Protos.ServerInfo Server,
    string Hostname,
    IReadOnlyList<(string ifname, string ip)> Interfaces,
    int? ServedMeshCoreId
);

/// <summary>
/// SipPort and MeshCoreId are nullable, unlike the other ports, so a missing value stays distinct
/// from zero; StoredInterfaces has the same (ifname, ip) shape as Live.Interfaces.
/// </summary>
public sealed record NetworkCoreInput(
    long InstanceId,
    string Name,
    bool Online,
    IReadOnlyList<long> ConfigurationIds,
    string GrpcUri,
    bool GrpcTlsActive,
    int RpcPort,
    int? SipPort,
    int? MeshCoreId,
    string PublicIpAddress,
    string PtpInterfaceAddress,
    string AudioInterfaceAddress,
    int PtpDomain,
    bool IgnoreMasterClock,
    string SdpAddress,
    int SdpPort,
    int MulticastTtl,
    bool NmosEnabled,
    int NmosPort,
    int NmosEventsPort,
    bool NmosControllerEnabled,
    int NmosControllerPort,
    IReadOnlyList<(string ifname, string ip)> StoredInterfaces,
    PtpState Ptp,
    NetworkCoreLive Live
);
