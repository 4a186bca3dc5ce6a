/*
 * Pairs an instance Id with its network interface snapshots for WebSocket relay.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InstanceNetworkInterfacesWebSocketDto
    {
        public int InstanceId { get; set; }
        public List<NetworkInterfaceSnapshotDto> Interfaces { get; set; } = new();
    }
}
