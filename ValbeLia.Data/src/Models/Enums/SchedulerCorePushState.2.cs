/*
 * Scheduler core push states; Pending is zero and therefore the default.
 */
namespace ValbeLia.Models.Enums;

public enum SchedulerCorePushState
{
    Pending,
    Prepared,
    Failed,
    Cancelled,
}
