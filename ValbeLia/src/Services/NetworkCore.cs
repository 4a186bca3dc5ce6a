using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// A raw live snapshot the tier builders render from: the panel, node and device postures,
/// the server identity, the server's own hostname and interface list (each name paired with
/// its IP address), the served MeshCore slot, and optionally the full interface facts
/// and the detected cloud platform.
/// </summary>
public sealed record NetworkCoreLive(
    WebPanelStatus Panel,
    IntermeshNodeStatus Node,
    IntermeshDevice Device,
    ServerInfo Server,
    string Hostname,
    IReadOnlyList<(string Name, string IpAddress)> Interfaces,
    int? ServedMeshCoreId,
    IReadOnlyList<MulticastInterfaceFact>? InterfaceFacts = null,
    string? CloudPlatform = null);
