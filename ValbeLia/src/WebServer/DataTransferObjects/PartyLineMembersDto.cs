using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// One member of a line, seen through another node over SWMP. There is no local
/// membership to consult, so this carries only what the presence announcement says.
/// </summary>
public class MeshLineMemberDto
{
    public string Name { get; set; } = string.Empty;

    /// <summary>"localProgram" or "audioChannel".</summary>
    public string Kind { get; set; } = string.Empty;

    public string? UserId { get; set; }

    /// <summary>
    /// Listening = hears the line, Talking = can transmit.
    /// </summary>
    public bool Talking { get; set; }
    /// <summary>
    /// Talking and Listening are independent flags, and a member can have both set.
    /// </summary>
    public bool Listening { get; set; }

    public bool Online { get; set; }

    public int CoreId { get; set; }
    public string? CoreName { get; set; }
}

public class PartyLineMembersDto
{
    public uint PartyLineId { get; set; }
    public List<AudioChannelDto> Listeners { get; set; } = new();
    public List<AudioChannelDto> Talkers { get; set; } = new();

    /// <summary>Members on other nodes, whose channels are not local objects.</summary>
    public List<MeshLineMemberDto> RemoteMembers { get; set; } = new();
}

public static class PartyLineMembersMapping
{
    /// <summary>
    /// Protobuf strings are never null, so an unset UserId or CoreName arrives as empty. Both are
    /// turned into null so the client sees a missing value rather than an empty string. The line id
    /// comes from the caller, not the response.
    /// </summary>
    public static PartyLineMembersDto ToDto(uint partyLineId, GetPartyLineMembersResponse response)
    {
        return new PartyLineMembersDto
        {
            PartyLineId = partyLineId,
            Listeners = response.Listeners.Select(c => c.ToDto()).ToList(),
            Talkers = response.Talkers.Select(c => c.ToDto()).ToList(),
            RemoteMembers = response.RemoteMembers.Select(m => new MeshLineMemberDto
            {
                Name = m.Name,
                Kind = m.Kind,
                UserId = string.IsNullOrEmpty(m.UserId) ? null : m.UserId,
                Talking = m.Talking,
                Listening = m.Listening,
                Online = m.Online,
                CoreId = m.CoreId,
                CoreName = string.IsNullOrEmpty(m.CoreName) ? null : m.CoreName
            }).ToList()
        };
    }
}
