/*
 * Outcome of a license assignment: the assigned record, an optional warning, and whether a push
 * was attempted, succeeded or failed.
 */
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AssignLicenseResultDto
{
    public AssignedLicenseModel Assigned { get; set; } = null!;

    public string? Warning { get; set; }

    public bool PushAttempted { get; set; }

    public bool PushSucceeded { get; set; }
    public string? PushError { get; set; }
}
