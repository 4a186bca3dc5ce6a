using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Real-time network statistics for one local interface, in the admin's
/// transport shape. Values are raw device counters; the client derives rates
/// between two samples.
/// </summary>
public class NetworkInterfaceSnapshotDto
{
    public string InterfaceName { get; set; } = string.Empty;
    public string IpAddress { get; set; } = string.Empty;

    /// <summary>
    /// Raw cumulative counters; a rate needs two samples. For example, 1,000,000 bytes more over 1
    /// s is 8 Mbit/s.
    /// </summary>
    public ulong RxBytes { get; set; }
    public ulong TxBytes { get; set; }
    public ulong RxPackets { get; set; }
    public ulong TxPackets { get; set; }

    public ulong RxErrors { get; set; }
    public ulong TxErrors { get; set; }
    public ulong RxDropped { get; set; }
    public ulong TxDropped { get; set; }

    /// <summary>Unix time of the device's sample, in nanoseconds.</summary>
    public ulong? StatsSampleTimeUnixNs { get; set; }
}

public static class NetworkInterfaceSnapshotDtoExtensions
{
    /// <summary>
    /// Null names and addresses become empty strings, so the DTO never carries null text.
    /// </summary>
    public static NetworkInterfaceSnapshotDto ToSnapshotDto(this NetworkInterface n) => new()
    {
        InterfaceName = n.InterfaceName ?? "",
        IpAddress = n.IpAddress ?? "",
        RxBytes = n.RxBytes,
        TxBytes = n.TxBytes,
        RxPackets = n.RxPackets,
        TxPackets = n.TxPackets,
        RxErrors = n.RxErrors,
        TxErrors = n.TxErrors,
        RxDropped = n.RxDropped,
        TxDropped = n.TxDropped,
        StatsSampleTimeUnixNs = n.StatsSampleTimeUnixNs,
    };

    public static List<NetworkInterfaceSnapshotDto> ToSnapshotDtoList(
        this IEnumerable<NetworkInterface> interfaces) =>
        interfaces.Select(n => n.ToSnapshotDto()).ToList();
}
