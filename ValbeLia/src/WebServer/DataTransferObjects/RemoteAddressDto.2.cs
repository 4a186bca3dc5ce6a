using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class RemoteAddressDto
    {
        public string IpAddress { get; set; } = string.Empty;
        public int Port { get; set; }
        /// <summary>
        /// Empty rather than null when no interface is chosen, matching the storage conversion.
        /// </summary>
        public string DestinationInterfaceAddress { get; set; } = string.Empty;
        /// <summary>UDP or TCP. Absent means UDP.</summary>
        public TransportProtocol TransportProtocol { get; set; } = TransportProtocol.Udp;
        /// <summary>The TCP role.</summary>
        public TcpRole TcpRole { get; set; }
        /// <summary>Optional SRT options JSON.</summary>
        public string? SrtSettingsJson { get; set; }
        /// <summary>Receive-side multicast source filter — see
        /// <c>RemoteAddress.MulticastSenderIp</c> for semantics.</summary>
        public string? MulticastSenderIp { get; set; }
        /// <summary>How this stream's timestamps get their wall-clock meaning — see
        /// <c>RemoteAddress.ClockReference</c> for semantics.</summary>
        public ClockReference ClockReference { get; set; }
        /// <summary>This connection's live state.</summary>
        public RemoteConnectionLiveStatusDto? LiveStatus { get; set; }
    }
}
