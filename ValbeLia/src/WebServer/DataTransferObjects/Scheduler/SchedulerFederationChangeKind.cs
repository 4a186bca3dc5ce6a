namespace ValbeLia.WebServer.DataTransferObjects.Scheduler
{
    /// <summary>
    /// What a participant asks the administrator to change on its behalf
    /// (<see cref="SchedulerFederationRequestChangeDto.Kind"/>).
    /// </summary>
    public enum SchedulerFederationChangeKind
    {
        Rename,
        EndTime,
        Invite,
        PartyLine
    }
}
