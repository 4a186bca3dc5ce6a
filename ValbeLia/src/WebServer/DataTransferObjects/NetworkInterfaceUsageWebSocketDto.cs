/*
 * Copies one network interface's link speed, packet and byte counters, error and drop counts, and
 * throughput rates from the Protos.NetworkInterfaceUsage message into a plain object with settable
 * properties.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class NetworkInterfaceUsageWebSocketDto
{
    public string InterfaceName { get; set; } = "";
    public ulong LinkSpeedBps { get; set; }
    public ulong RxBytes { get; set; }
    public ulong TxBytes { get; set; }
    public ulong RxPackets { get; set; }
    public ulong TxPackets { get; set; }
    public ulong RxErrors { get; set; }
    public ulong TxErrors { get; set; }
    public ulong RxDropped { get; set; }
    public ulong TxDropped { get; set; }
    public double RxBytesPerSecond { get; set; }
    public double TxBytesPerSecond { get; set; }

    /// <summary>
    /// Every field is copied one for one with no arithmetic; the per-second rates are taken from
    /// the message as given, not derived from counter differences, and a null InterfaceName becomes
    /// empty.
    /// </summary>
    public static NetworkInterfaceUsageWebSocketDto FromProto(Protos.NetworkInterfaceUsage n) => new()
    {
        InterfaceName = n.InterfaceName ?? "",
        LinkSpeedBps = n.LinkSpeedBps,
        RxBytes = n.RxBytes,
        TxBytes = n.TxBytes,
        RxPackets = n.RxPackets,
        TxPackets = n.TxPackets,
        RxErrors = n.RxErrors,
        TxErrors = n.TxErrors,
        RxDropped = n.RxDropped,
        TxDropped = n.TxDropped,
        RxBytesPerSecond = n.RxBytesPerSecond,
        TxBytesPerSecond = n.TxBytesPerSecond
    };
}
