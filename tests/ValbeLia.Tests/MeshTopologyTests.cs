using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Tests;

// How the network topology is drawn from the cores' stored settings: interfaces name a core's
// addresses, an intramesh group links its members, and a unicast flow between two cores is drawn
// once, from the sender to the core that owns the destination address.
public class MeshTopologyTests
{
    private static NetworkCoreInput Core(long id, string address) => new(
        id, "core" + id, true, [1], $"http://{address}:50051", false, 50051, null, null, "", "", address, 0, false,
        "", 0, 16, 46, 34, false, 0, 0, false, 0, [("eth0", address)], null!, null!);

    private static NetworkStreamInput Stream(NetworkStreamEntity entity, long id, long instance, bool sending, string address) => new(
        entity, id, sending ? id : null, instance, 1, "program", sending, address, 5004, "Udp", null!, null!, "L24", 2, true);

    [Fact]
    public void TwoCoresOfAnIntrameshGroupAreLinkedAndAUnicastFlowIsDrawnOnce()
    {
        var topology = NetworkTopologyBuilder.Build(
            [Core(1, "10.0.0.1"), Core(2, "10.0.0.2")],
            [new NetworkGroupInput(1, "Studio", true, [1, 2], [])],
            [Stream(NetworkStreamEntity.Outbound, 7, 1, true, "10.0.0.2"), Stream(NetworkStreamEntity.Inbound, 8, 2, false, "0.0.0.0")],
            [], 1, "Studio", DateTimeOffset.UtcNow);

        Assert.Equal(["10.0.0.1", "10.0.0.2"], topology.Cores.Select(c => c.Interfaces.Single().IpAddress));
        var link = Assert.Single(topology.Edges, e => e.Kind == NetworkEdgeKind.MeshLink);
        Assert.Equal((1L, 2L), (link.FromInstanceId!.Value, link.ToInstanceId!.Value));
        var flow = Assert.Single(topology.Edges, e => e.Kind == NetworkEdgeKind.Stream);
        Assert.Equal((NetworkEndpointKind.Core, 1L, 2L), (flow.ToKind, flow.FromInstanceId!.Value, flow.ToInstanceId!.Value));
    }
}
