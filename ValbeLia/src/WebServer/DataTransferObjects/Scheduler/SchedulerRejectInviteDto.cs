namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>The optional reason a participant gives when declining an invite.</summary>
public class SchedulerRejectInviteDto
{
    /// <summary>
    /// Null or absent means the participant declined without giving a reason.
    /// </summary>
    public string? Reason { get; set; }
}
