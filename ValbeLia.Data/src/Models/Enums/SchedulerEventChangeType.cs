namespace ValbeLia.Models.Enums;

/// <summary>
/// Nineteen kinds of change to a scheduler event, numbered contiguously from 0 to 18; appending new
/// members keeps the existing codes unchanged.
/// </summary>
public enum SchedulerEventChangeType
{
    Created = 0,
    Extended = 1,
    Rescheduled = 2,
    Reassigned = 3,
    Completed = 4,
    Cancelled = 5,
    InviteAnswered = 6,
    Renamed = 7,
    EndTimeChanged = 8,
    ParticipantInvited = 9,
    ParticipantJoined = 10,
    ParticipantLeft = 11,
    ParticipantRemoved = 12,
    FeedAdded = 13,
    FeedRemoved = 14,
    PartyLineCreated = 15,
    LockChanged = 16,
    AdministratorChanged = 17,
    MeshFailed = 18
}
