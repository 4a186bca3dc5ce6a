/*
 * System event severities; Unspecified is zero, then Info, Warning and Alarm.
 */
namespace ValbeLia.Models.Enums;

public enum SystemEventSeverity
{
    Unspecified,
    Info,
    Warning,
    Alarm,
}
