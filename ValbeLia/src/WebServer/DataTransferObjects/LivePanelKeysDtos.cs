using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// A user's panels across their live core connections, for the Live Panel Keys
/// status view (GET api/user/live-keys). Panels are keyed globally by user
/// (dashboard §16.3); the panels a user has open on several cores are grouped
/// into one entry per connection.
/// </summary>
public class LivePanelUserKeysDto
{
    public string WebUserId { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public List<LivePanelKeyStatesDto> Panels { get; set; } = new();
}

/// <summary>
/// One panel on one core: its role (and whether that role is the account's
/// everything role), its pages and ordered key grid. When the panel is not
/// connected on that core — offline core, or a panel-list query from an older
/// core — Live is false, the pages still come from the grid store and ordinary
/// switches show their configured state normally.
/// </summary>
public class LivePanelKeyStatesDto
{
    public uint ConnectionId { get; set; }
    public string Client { get; set; } = string.Empty;
    public string RoleName { get; set; } = string.Empty;
    public bool Live { get; set; }
    public uint RoleId { get; set; }
    public bool RoleGlobal { get; set; }
    public List<LivePanelPageDto> Pages { get; set; } = new();
    public List<LivePanelKeyDto> Keys { get; set; } = new();
}

public class LivePanelPageDto
{
    public uint PageId { get; set; }
    public string Name { get; set; } = string.Empty;
    public uint Position { get; set; }
}

public class LivePanelKeyDto
{
    public uint KeyId { get; set; }
    public string Label { get; set; } = string.Empty;
    public uint PageId { get; set; }
    public uint Position { get; set; }
    public bool HasTalk { get; set; }
    public bool HasListen { get; set; }
    public string Priority { get; set; } = LivePanelKeysMapping.NormalPriority;
    public bool TalkLatched { get; set; }
    public bool TalkPressed { get; set; }
    public bool Listening { get; set; }
    public bool ListenLatched { get; set; }
    public double ListenVolume { get; set; }
    public bool Global { get; set; }
}

public static class LivePanelKeysMapping
{
    public const string NormalPriority = "normal";

    /// <summary>
    /// Only 1, 3 and 4 have their own names. Every other value, including 2, 0, negative numbers
    /// and anything above 4, maps to "normal".
    /// </summary>
    public static string PriorityName(int priority) => priority switch
    {
        1 => "low",
        3 => "high",
        4 => "critical",
        _ => NormalPriority,
    };

    /// <summary>Maps the core's per-user panel state view into the dashboard view model.</summary>
    public static LivePanelUserKeysDto ToDto(
        GetPanelKeyStatesResponse response, string webUserId, string displayName)
        => new()
        {
            WebUserId = webUserId,
            DisplayName = string.IsNullOrEmpty(displayName) ? webUserId : displayName,
            Panels = response?.Panels.Select(ToDto).ToList() ?? new(),
        };

    public static LivePanelKeyStatesDto ToDto(PanelKeyStatesView panel)
    {
        // Pages are sorted by position, with PageId breaking ties, so pages that share a position
        // still come out in a fixed order.
        var pages = panel.Pages.OrderBy(p => p.Position).ThenBy(p => p.PageId).Select(p => new LivePanelPageDto
        {
            PageId = p.PageId,
            Name = p.Name,
            Position = p.Position,
        }).ToList();
        // Maps each page id to its index in the sorted page list. TryAdd keeps the first index if
        // a page id appears twice.
        var rank = new Dictionary<uint, int>();
        for (var index = 0; index < pages.Count; index++)
        {
            rank.TryAdd(pages[index].PageId, index);
        }

        return new LivePanelKeyStatesDto
        {
            ConnectionId = panel.Live ? panel.ConnectionId : 0,
            Client = panel.Live ? panel.Client : string.Empty,
            Live = panel.Live,
            RoleId = panel.RoleId,
            RoleName = panel.RoleName,
            RoleGlobal = panel.RoleGlobal,
            Pages = pages,
            Keys = panel.Keys
                // Page position, then key position; key_id last for a stable
                // order between keys sharing a position.
                .OrderBy(key => rank.GetValueOrDefault(key.PageId, int.MaxValue))
                .ThenBy(key => key.Position)
                .ThenBy(key => key.KeyId)
                .Select(key => ToDto(key, panel.Live))
                .ToList(),
        };
    }

    public static LivePanelKeyDto ToDto(PanelKeyView key, bool live) => new()
    {
        KeyId = key.KeyId,
        Label = key.Label,
        PageId = key.PageId,
        Position = key.Position,
        HasTalk = key.HasTalk,
        HasListen = key.HasListen,
        Priority = PriorityName(key.Priority),
        TalkLatched = key.TalkLatched,
        TalkPressed = live && key.TalkPressed,
        Listening = key.Listening,
        ListenLatched = key.ListenLatched,
        ListenVolume = double.IsFinite(key.ListenVolume)
            ? Math.Clamp(key.ListenVolume, 0.0, 1.0)
            : 0.0,
        Global = key.Global,
    };
}
