/*
 * Scheduler event statuses; Planned is zero, so an unset status reads Planned.
 */
namespace ValbeLia.Models.Enums;

public enum SchedulerEventStatus
{
    Planned,
    Active,
    Extended,
    Completed,
    Cancelled,
    Blocked,
}
