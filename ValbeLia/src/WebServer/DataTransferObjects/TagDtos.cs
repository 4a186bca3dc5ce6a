using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

// Tags, their security rules and the tags of one entity, as TagController reads and sets them.

public class TagRuleDto
{
    public long Id { get; set; }
    public PrincipalKind PrincipalKind { get; set; }
    public long PrincipalId { get; set; }
    public string PrincipalName { get; set; } = string.Empty;
    public TagRuleEffect Effect { get; set; }
    /// <summary>
    /// A rule sent without an AccessLevel gets Read.
    /// </summary>
    public AccessLevels AccessLevel { get; set; } = AccessLevels.Read;
}

public class TagDto
{
    public long Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsSecurity { get; set; }
    public string? Color { get; set; }
    public string? Description { get; set; }
    public int UsageCount { get; set; }
    public List<TagRuleDto> Rules { get; set; } = new();
}

public class TagSaveDto
{
    public string? Name { get; set; }
    public bool IsSecurity { get; set; }
    public string? Color { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Rules reuse TagRuleDto, so Id and PrincipalName are sent on save as well.
    /// </summary>
    public List<TagRuleDto> Rules { get; set; } = new();
}

public class TagSuggestionDto
{
    public string Name { get; set; } = string.Empty;
    public bool IsSecurity { get; set; }
    public string? Color { get; set; }
}

public class EntityTagsDto
{
    public List<string> Tags { get; set; } = new();
}
