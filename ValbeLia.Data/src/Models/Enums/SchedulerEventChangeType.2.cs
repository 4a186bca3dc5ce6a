/*
 * Scheduler event change kinds, numbered 0 to 6 in declaration order.
 */
namespace ValbeLia.Models.Enums;

public enum SchedulerEventChangeType
{
    Created,
    Extended,
    Rescheduled,
    Reassigned,
    Completed,
    Cancelled,
    InviteAnswered,
}
