/*
 * Describes a role's web panel as it is read back. Pages have a name and a position. Each key sits
 * on a page through PageId and Position and carries talk and listen target lists. Each target
 * holds its direction, kind and reference id, plus the option key, label, group and core name that
 * describe it for display.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelRolePageDto
{
    public long Id { get; set; }

    public required string Name { get; set; }

    public int Position { get; set; }
}

public class WebPanelKeyTargetDto
{
    public long Id { get; set; }

    public WebPanelKeyDirection Direction { get; set; }

    public WebPanelKeyTargetKind Kind { get; set; }

    public long RefId { get; set; }

    public required string OptionKey { get; set; }

    public required string Label { get; set; }

    public required string Group { get; set; }

    public string? CoreName { get; set; }
}

public class WebPanelRoleKeyDto
{
    public long Id { get; set; }
    /// <summary>
    /// Refers to the Id of an entry in the same panel's Pages list.
    /// </summary>
    public long PageId { get; set; }
    public int Position { get; set; }

    public required string Label { get; set; }

    public bool AllowCallSignal { get; set; }
    public List<string> Tags { get; set; } = new();
    /// <summary>
    /// A key that never had a priority set reads back as Normal.
    /// </summary>
    public WebPanelKeyPriority Priority { get; set; } = WebPanelKeyPriority.Normal;
    public List<WebPanelKeyTargetDto> Talk { get; set; } = new();
    public List<WebPanelKeyTargetDto> Listen { get; set; } = new();
}

public class WebPanelRolePanelDto
{
    public long RoleId { get; set; }

    /// <summary>
    /// Whether the caller can edit this layout (admin role or member role).
    /// </summary>
    public bool Editable { get; set; }

    public List<WebPanelRolePageDto> Pages { get; set; } = new();

    public List<WebPanelRoleKeyDto> Keys { get; set; } = new();
}
