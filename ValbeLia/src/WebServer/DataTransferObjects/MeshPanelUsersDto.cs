namespace ValbeLia.WebServer.DataTransferObjects;

// The mesh-wide panel-user list that MeshPanelUsers.Merge builds: one row a person, with the
// sessions every core reports for them, and the cores that couldn't be asked.

public class MeshPanelUsersDto
{
    public List<MeshPanelUserDto> Users { get; set; } = [];
    public List<string> UnreachableCores { get; set; } = [];
}

public class MeshPanelUserDto
{
    public Guid PanelUserId { get; set; }
    public string Username { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public List<string> Tags { get; set; } = [];
    public bool IsGlobal { get; set; }
    public List<long> ClusterIds { get; set; } = [];
    public List<string> LocalCoreNames { get; set; } = [];
    public bool Online { get; set; }
    public List<MeshPanelSessionDto> Sessions { get; set; } = [];
}

/// <summary>One live panel session of a user, as the core named by InstanceId/CoreName reports it.</summary>
public class MeshPanelSessionDto
{
    public long InstanceId { get; set; }
    public string CoreName { get; set; } = "";
    public long JunctionId { get; set; }
    public uint ConnectionId { get; set; }
    public uint TalkSessionId { get; set; }
    public uint ListenSessionId { get; set; }
    public uint RoleId { get; set; }
    public bool Relayed { get; set; }
    public string RelayProtocol { get; set; } = "";
    public double? RoundTripMs { get; set; }
    public PanelSessionMediaDto? Media { get; set; }
}
