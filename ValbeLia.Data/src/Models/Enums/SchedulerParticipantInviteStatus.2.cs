/*
 * Participant invite statuses; Host is zero, so a default value reads Host.
 */
namespace ValbeLia.Models.Enums;

public enum SchedulerParticipantInviteStatus
{
    Host,
    Invited,
    Accepted,
    Rejected,
    AcceptedTooLate,
    Unreachable,
    Removed,
}
