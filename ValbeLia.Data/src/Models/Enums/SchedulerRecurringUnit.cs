namespace ValbeLia.Models.Enums;

/// <summary>
/// Recurrence units from Day (0) to Year (3), in order of increasing length.
/// </summary>
public enum SchedulerRecurringUnit
{
    Day = 0,
    Week = 1,
    Month = 2,
    Year = 3
}
