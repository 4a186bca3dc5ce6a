namespace ValbeLia.Models.Enums;

/// <summary>
/// System event categories numbered 1 to 12, with Unspecified as 0, the default value of the enum.
/// </summary>
public enum SystemEventCategory
{
    Unspecified = 0,
    System = 1,
    Ptp = 2,
    Streams = 3,
    Sip = 4,
    Host = 5,
    Automation = 6,
    License = 7,
    Browser = 8,
    Configuration = 9,
    Intermesh = 10,
    Autoscale = 11, // Core autoscaling (scale-up/scale-down) faults.
    Security = 12,
}
