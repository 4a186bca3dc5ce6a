namespace ValbeLia.Models.Enums;

/// <summary>
/// System event kinds; zero is Unspecified and SnapshotComplete has code 5.
/// </summary>
public enum SystemEventKind
{
    Unspecified = 0,
    Event = 1,
    Raised = 2,
    Cleared = 3,
    Active = 4,
    SnapshotComplete = 5,
}
