/*
 * Describes what a web panel key can target. Each option has a kind, a label, a group, a type
 * token, an optional core name, suggested and applied tags, and optional talk and listen reference
 * ids. A separate list holds the type tokens allowed for a caller.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class WebPanelKeyTargetOptionDto
{
    public required string OptionKey { get; set; }

    public WebPanelKeyTargetKind Kind { get; set; }

    public required string Label { get; set; }

    public required string Group { get; set; }

    public required string TypeToken { get; set; }

    public string? CoreName { get; set; }

    public List<string> SuggestedTags { get; set; } = new();
    public long? TalkRefId { get; set; }
    public long? ListenRefId { get; set; }
    public List<string> Tags { get; set; } = new();
}

public class WebPanelKeyTargetTypeDto
{
    public required string Token { get; set; }

    public required string Label { get; set; }
}

public class WebPanelAllowedKeyTargetTypesDto
{
    public List<string> Types { get; set; } = new();
}
