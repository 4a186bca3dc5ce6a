/*
 * System event kinds; Unspecified is zero, then five kinds numbered 1 to 5.
 */
namespace ValbeLia.Models.Enums;

public enum SystemEventKind
{
    Unspecified,
    Event,
    Raised,
    Cleared,
    Active,
    SnapshotComplete,
}
