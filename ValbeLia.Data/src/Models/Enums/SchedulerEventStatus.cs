namespace ValbeLia.Models.Enums;

/// <summary>
/// Scheduler event statuses; Planned is zero, so unset values read as Planned.
/// </summary>
public enum SchedulerEventStatus
{
    Planned = 0,
    Active = 1,
    Extended = 2,
    Completed = 3,
    Cancelled = 4,
    Blocked = 5
}
