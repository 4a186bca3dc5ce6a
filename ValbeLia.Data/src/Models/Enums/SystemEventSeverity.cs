namespace ValbeLia.Models.Enums;

/// <summary>
/// System event severities from Info (1) to Alarm (3); zero is Unspecified.
/// </summary>
public enum SystemEventSeverity
{
    Unspecified = 0,
    Info = 1,
    Warning = 2,
    Alarm = 3,
}
