/*
 * Recurrence units Day, Week, Month and Year, numbered 0 to 3.
 */
namespace ValbeLia.Models.Enums;

public enum SchedulerRecurringUnit
{
    Day,
    Week,
    Month,
    Year,
}
