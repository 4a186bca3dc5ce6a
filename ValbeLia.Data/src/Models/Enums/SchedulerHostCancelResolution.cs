namespace ValbeLia.Models.Enums;

/// <summary>
/// Outcome of a host cancel: Pending (0), then Stayed or Left.
/// </summary>
public enum SchedulerHostCancelResolution
{
    Pending = 0,
    Stayed = 1,
    Left = 2
}
