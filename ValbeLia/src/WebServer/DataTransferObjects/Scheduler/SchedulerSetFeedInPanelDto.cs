namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>Body for showing or hiding a Feed in the local Faceplate VPL panel. Show On adds it; Show Off removes it.</summary>
public class SchedulerSetFeedInPanelDto
{
    /// <summary>
    /// Identifies the feed by its key, the same key the event's Feeds list carries.
    /// </summary>
    public required string FeedKey { get; set; }
    /// <summary>
    /// Required even when false, so an omitted value cannot be read as a silent hide.
    /// </summary>
    public required bool Show { get; set; }
}
