namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>Body for replacing the operator roles of every Party Line on an event in one call, in faceplate role order.</summary>
public class SchedulerSetPartyLineRolesDto
{
    /// <summary>
    /// Each entry replaces the whole role list for one Party Line; lines left out of the list are
    /// not named here.
    /// </summary>
    public List<SchedulerPartyLineRolesDto> PartyLines { get; set; } = new();
}
