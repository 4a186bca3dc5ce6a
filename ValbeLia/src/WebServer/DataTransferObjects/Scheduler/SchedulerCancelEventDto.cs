namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>The optional reason for cancelling an event.</summary>
public class SchedulerCancelEventDto
{
    /// <summary>
    /// Null or absent means the event is cancelled without a stated reason.
    /// </summary>
    public string? Reason { get; set; }
}
