/*
 * Scaling steps from Reserving through Done, with Failed last, numbered 0 to 8.
 */
namespace ValbeLia.Models;

public enum ScaleStep
{
    Reserving,
    Scaling,
    WaitingForPod,
    Registering,
    Licensing,
    Joining,
    Routing,
    Done,
    Failed,
}
