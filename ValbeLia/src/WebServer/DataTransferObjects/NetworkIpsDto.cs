/*
 * Holds the admin UI's network data: public-IP lookups with one entry per attempted source, and
 * source-based policy routes. The route types pair up as request and reply: SourceRouteRequestDto
 * yields a SourceRoutePlanDto around one SourceRouteDto, SourceRoutesDto lists routes, and
 * RemoveSourceRouteDto, keyed only by source address, yields a RemoveSourceRouteResultDto.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class PublicIpAttemptDto
{
    public string Url { get; set; } = "";
    public string? Error { get; set; }
}

/// <summary>One source-based policy-routing rule.</summary>
public class SourceRouteDto
{
    public string InterfaceName { get; set; } = "";

    public string SourceAddress { get; set; } = "";

    public string Subnet { get; set; } = "";
    public string Gateway { get; set; } = "";
    /// <summary>
    /// Table is unsigned, so a negative routing-table number cannot be carried.
    /// </summary>
    public uint Table { get; set; }
    public bool Applied { get; set; }
    public string? Error { get; set; }
}

public class SourceRoutesDto
{
    public bool Supported { get; set; }
    public bool CanApply { get; set; }
    public string? CannotApplyReason { get; set; }
    public List<SourceRouteDto> Routes { get; set; } = new();
}

/// <summary>Admin UI fields for proposing a source route. InterfaceName is deliberately
/// absent: core derives it from the source address's owning interface.</summary>
public class SourceRouteRequestDto
{
    public string SourceAddress { get; set; } = "";
    /// <summary>
    /// Gateway and PeerAddress are nullable, unlike SourceAddress, so a request may name only the
    /// source.
    /// </summary>
    public string? Gateway { get; set; }
    public string? PeerAddress { get; set; }
}

/// <summary>The proposed route and the commands that would apply it.</summary>
public class SourceRoutePlanDto
{
    public ValbeLia.Protos.SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    /// <summary>
    /// Route starts as an empty SourceRouteDto rather than null, so readers need no null check even
    /// when Status reports an error.
    /// </summary>
    public SourceRouteDto Route { get; set; } = new();
    public bool Supported { get; set; }
    public bool CanApply { get; set; }
    public string? CannotApplyReason { get; set; }
    public List<string> DetectedGateways { get; set; } = new();
    public string? CurrentRoute { get; set; }
    public bool CurrentRouteProblem { get; set; }
    public List<string> Commands { get; set; } = new();
    /// <summary>
    /// Commands and RemoveCommands are kept apart, so one plan carries both how to add the route
    /// and how to take it away.
    /// </summary>
    public List<string> RemoveCommands { get; set; } = new();
}

public class RemoveSourceRouteDto
{
    public string SourceAddress { get; set; } = "";
}

public class RemoveSourceRouteResultDto
{
    public ValbeLia.Protos.SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public List<string> Commands { get; set; } = new();
}

public class PublicIpResultDto
{
    public ValbeLia.Protos.SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public string? Ip { get; set; }
    public string? Source { get; set; }
    public DateTimeOffset? RetrievedAt { get; set; }
    public List<PublicIpAttemptDto> Attempts { get; set; } = new();
}
