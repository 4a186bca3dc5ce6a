/*
 * Host-cancel outcomes; Pending is zero and the default, then Stayed or Left.
 */
namespace ValbeLia.Models.Enums;

public enum SchedulerHostCancelResolution
{
    Pending,
    Stayed,
    Left,
}
