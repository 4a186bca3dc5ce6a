namespace ValbeLia.Models;

/// <summary>
/// Effect of a tag rule: Allow (0, the default) or Deny (1).
/// </summary>
public enum TagRuleEffect
{
    Allow = 0,
    Deny = 1
}
