namespace ValbeLia.Models.Enums;

/// <summary>
/// Participant invite states numbered 0 to 8, with Host as zero, the default enum value.
/// </summary>
public enum SchedulerParticipantInviteStatus
{
    Host = 0,
    Invited = 1,
    Accepted = 2,
    Rejected = 3,
    AcceptedTooLate = 4,
    Unreachable = 5,
    Removed = 6,
    AwaitingApproval = 7,
    NotAdmitted = 8
}
