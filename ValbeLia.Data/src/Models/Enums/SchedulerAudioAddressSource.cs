namespace ValbeLia.Models.Enums;

/// <summary>
/// Source of a scheduler audio address; Interface is the zero default.
/// </summary>
public enum SchedulerAudioAddressSource
{
    Interface = 0,
    Override = 1,
    VirtualIp = 2,
}
