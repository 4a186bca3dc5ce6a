namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>What a remote mic kill silences: everyone, a party line, a user, or a user on a party line.</summary>
public enum RemoteMicKillScope
{
    All,
    PartyLine,
    User,
    UserOnPartyLine
}

/// <summary>A remote mic kill asked for by an admin. The user is named by PanelUserId or, failing that, by Username.</summary>
public class RemoteMicKillRequestDto
{
    public RemoteMicKillScope Scope { get; set; }
    public long? PartyLineId { get; set; }
    public Guid? PanelUserId { get; set; }
    public string? Username { get; set; }
}

/// <summary>What the core reports back: the users and keys it killed, the cores it couldn't reach, and which core handled it.</summary>
public class RemoteMicKillResultDto
{
    public int KilledUsers { get; set; }
    public int KilledKeys { get; set; }
    public List<string> UnreachableCores { get; set; } = [];
    public string HandledBy { get; set; } = "";
}
