namespace ValbeLia.Models.Enums;

/// <summary>
/// Log severities from Info (1) to Fatal (4), with Unspecified as zero.
/// </summary>
public enum LogSeverity
{
    Unspecified = 0,
    Info = 1,
    Warning = 2,
    Error = 3,
    Fatal = 4
}
