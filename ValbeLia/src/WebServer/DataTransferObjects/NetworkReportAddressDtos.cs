namespace ValbeLia.WebServer.DataTransferObjects;

// The address and multicast-group tables of the Network Report, as NetworkReportBuilder fills them.

/// <summary>One address a core uses (control, interface, public, PTP, audio) or an external one, and where it was read.</summary>
public class NetworkAddressDto
{
    /// <summary>Null for an external address that belongs to no core.</summary>
    public long? InstanceId { get; set; }
    public string Name { get; set; } = "";
    public NetworkAddressRole Role { get; set; }
    public string Address { get; set; } = "";
    public string? Detail { get; set; }
    public NetworkValueSource Source { get; set; }
}

/// <summary>One multicast group and its use: who sends and receives on it, the streams it carries, its TTL and ports.</summary>
public class MulticastGroupDto
{
    public string Address { get; set; } = "";
    public MulticastUse Use { get; set; }
    public List<string> Senders { get; set; } = [];
    public List<string> Receivers { get; set; } = [];
    public List<string> Streams { get; set; } = [];
    public List<string> SourceAddresses { get; set; } = [];
    /// <summary>The widest TTL any sender asks for; null when no known core sends.</summary>
    public int? Ttl { get; set; }
    public string? Ports { get; set; }
}
