/*
 * Lists the results a controller claim attempt reports to its caller.
 */
namespace ValbeLia.Services;

public enum ControllerClaimOutcome
{
    Recorded,
    Unchanged,
    Cleared,
    OtherAdmin,
    NotConfigured,
    Unsupported,
    Refused,
    Failed
}
