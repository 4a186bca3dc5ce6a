namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

// Local identity. Id is only present/meaningful once it has been sent to Core.
public class SchedulerLocalParticipantDto
{
    public long? Id { get; set; }
    public required string Name { get; set; }
    public required string Abbreviation { get; set; }
    public required string BaseUrl { get; set; }
}

// One roster row as seen by Core/the Scheduler UI.
public class SchedulerParticipantDto
{
    /// <summary>
    /// Unlike the local identity, a roster row always carries an Id.
    /// </summary>
    public required long   Id           { get; set; }
    public required string Name         { get; set; }
    public required string Abbreviation { get; set; }
    public required bool   IsLocal      { get; set; }
    /// <summary>
    /// BaseUrl and the Core identity fields below are null when not known.
    /// </summary>
    public string?  BaseUrl          { get; set; }
    // Null until something (a heartbeat, an inbound request, or the local pusher) has reached them.
    public long?    LastSeenAtUtcMs  { get; set; }
    // When someone last asserted this entry's name out of band rather than having it learned
    // in passing - see SchedulerParticipantModel.NameConfirmedAtUtcMs.
    public long?    NameConfirmedAtUtcMs { get; set; }
    // Core's identity data for this Scheduler participant.
    public string?  AdminId          { get; set; }
    /// <summary>
    /// Stays null until Core has supplied identity data for this participant.
    /// </summary>
    public string?  CaFingerprint    { get; set; }
    public string?  AdminVersion     { get; set; }
}
