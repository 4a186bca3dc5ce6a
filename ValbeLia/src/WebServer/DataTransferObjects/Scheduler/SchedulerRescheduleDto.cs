namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>The new UTC times for moving an event. Times are in Unix epoch milliseconds, UTC.</summary>
public class SchedulerRescheduleDto
{
    /// <summary>New start time, in ms.</summary>
    public required long StartUtcMs { get; set; }

    /// <summary>New end time, in ms.</summary>
    public required long EndUtcMs { get; set; }
}
