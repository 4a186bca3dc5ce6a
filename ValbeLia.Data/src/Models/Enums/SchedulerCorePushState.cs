namespace ValbeLia.Models.Enums;

/// <summary>
/// States of a scheduler core push, starting at Pending (0).
/// </summary>
public enum SchedulerCorePushState
{
    Pending = 0,
    Prepared = 1,
    Failed = 2,
    Cancelled = 3
}
