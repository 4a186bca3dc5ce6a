using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class PublicIpAttemptDto
{
    public string Url { get; set; } = "";
    public string? Error { get; set; }
}

/// <summary>
/// One policy route that sends replies from SourceAddress out through InterfaceName.
/// </summary>
public class SourceRouteDto
{
    public string InterfaceName { get; set; } = "";
    public string SourceAddress { get; set; } = "";

    /// <summary>
    /// The interface subnet the reply must leave through, e.g.
    /// 192.168.30.0/24; one network address for the whole range.
    /// </summary>
    public string Subnet { get; set; } = "";
    public string Gateway { get; set; } = "";
    /// <summary>
    /// Routing table number holding this route, kept separate from the main table.
    /// </summary>
    public uint Table { get; set; }
    /// <summary>
    /// Applied false with Error set means the route was planned but installing it failed.
    /// </summary>
    public bool Applied { get; set; }
    public string? Error { get; set; }
}

/// <summary>
/// Supported reports whether the platform has source routing at all; CanApply whether this process
/// may change it, with CannotApplyReason when not.
/// </summary>
public class SourceRoutesDto
{
    public bool Supported { get; set; }
    public bool CanApply { get; set; }
    public string? CannotApplyReason { get; set; }
    public List<SourceRouteDto> Routes { get; set; } = new();
}

/// <summary>
/// Gateway and PeerAddress are optional; when absent the plan falls back to DetectedGateways.
/// </summary>
public class SourceRouteRequestDto
{
    /// <summary>Any address in the subnet the route is for.</summary>
    public string SourceAddress { get; set; } = "";

    public string? Gateway { get; set; }

    public string? PeerAddress { get; set; }
}

public class SourceRoutePlanDto
{
    public SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public bool Supported { get; set; }
    public bool CanApply { get; set; }
    public string? CannotApplyReason { get; set; }

    /// <summary>The existing route when re-running changes this interface's network.</summary>
    public string? CurrentRoute { get; set; }

    /// <summary>
    /// The current route's gateway no longer matches this interface's
    /// subnetwork.
    /// </summary>
    public bool CurrentRouteProblem { get; set; }

    public SourceRouteDto Route { get; set; } = new();
    public List<string> DetectedGateways { get; set; } = new();
    /// <summary>
    /// Commands install the route; RemoveCommands undo a route being replaced, so they run first.
    /// </summary>
    public List<string> Commands { get; set; } = new();
    public List<string> RemoveCommands { get; set; } = new();
}

public class RemoveSourceRouteDto
{
    public string SourceAddress { get; set; } = "";
}

public class RemoveSourceRouteResultDto
{
    public SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public List<string> Commands { get; set; } = new();
}

/// <summary>
/// Attempts lists each lookup service tried, including failures, so an empty Ip can be explained.
/// </summary>
public class PublicIpResultDto
{
    public SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public string? Ip { get; set; }
    public string? Source { get; set; }
    public DateTimeOffset? RetrievedAt { get; set; }
    public List<PublicIpAttemptDto> Attempts { get; set; } = new();
}
