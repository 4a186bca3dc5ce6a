/*
 * Log severities from Info to Fatal; Unspecified is zero and the default.
 */
namespace ValbeLia.Models.Enums;

public enum LogSeverity
{
    Unspecified,
    Info,
    Warning,
    Error,
    Fatal,
}
