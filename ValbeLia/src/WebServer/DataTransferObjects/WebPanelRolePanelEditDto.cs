/*
 * Inputs for editing a role's web panel. They cover saving one key with its talk and listen
 * targets, reordering keys across pages, and creating or renaming pages. Validation limits key
 * labels and page names to 100 characters.
 */
using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelKeyTargetRefDto
{
    public WebPanelKeyTargetKind Kind { get; set; }

    public long RefId { get; set; }
}

public class WebPanelRoleKeySaveDto
{
    public long RoleId { get; set; }
    /// <summary>
    /// Nullable, so a key can be saved without naming a page.
    /// </summary>
    public long? PageId { get; set; }

    [Required]
    [MaxLength(100)]
    public required string Label { get; set; }

    public bool AllowCallSignal { get; set; }
    public List<string> Tags { get; set; } = new();
    public WebPanelKeyPriority Priority { get; set; } = WebPanelKeyPriority.Normal;
    /// <summary>
    /// Targets are sent only as kind and id. Their labels and groups show up in the read-side
    /// target objects.
    /// </summary>
    public List<WebPanelKeyTargetRefDto> Talk { get; set; } = new();
    public List<WebPanelKeyTargetRefDto> Listen { get; set; } = new();
}

public class WebPanelRoleLayoutPageDto
{
    public long PageId { get; set; }
    public List<long> KeyIds { get; set; } = new();
}

public class WebPanelRoleLayoutDto
{
    public long RoleId { get; set; }
    public List<WebPanelRoleLayoutPageDto> Pages { get; set; } = new();
}

public class WebPanelRolePageCreateDto
{
    public long RoleId { get; set; }

    [Required]
    [MaxLength(100)]
    public required string Name { get; set; }
}

public class WebPanelRolePageRenameDto
{
    [Required]
    [MaxLength(100)]
    public required string Name { get; set; }
}
