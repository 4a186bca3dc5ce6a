namespace ValbeLia.Services;

/// <summary>
/// An error keeps a configuration from loading; a warning only tells of it.
/// </summary>
public enum ConfigurationProblemSeverity
{
    Error,
    Warning
}
