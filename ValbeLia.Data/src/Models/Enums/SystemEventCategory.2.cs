/*
 * System event categories; Unspecified is zero, followed by eleven named categories.
 */
namespace ValbeLia.Models.Enums;

public enum SystemEventCategory
{
    Unspecified,
    System,
    Ptp,
    Streams,
    Sip,
    Host,
    Automation,
    License,
    Browser,
    Configuration,
    Intermesh,
    Autoscale,
}
