namespace ValbeLia.Models;

/// <summary>
/// Ordered step codes from Reserving (0) through Routing (6), then Done (7) and Failed (8).
/// </summary>
public enum ScaleStep
{
    Reserving = 0,
    Scaling = 1,
    WaitingForPod = 2,
    Registering = 3,
    Licensing = 4,
    Joining = 5,
    Routing = 6,
    Done = 7,
    Failed = 8,
}
