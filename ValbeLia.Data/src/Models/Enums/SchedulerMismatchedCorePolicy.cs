namespace ValbeLia.Models.Enums;

/// <summary>
/// Policy for mismatched cores: Ask (the zero default), Admit or Decline.
/// </summary>
public enum SchedulerMismatchedCorePolicy
{
    Ask = 0,
    Admit = 1,
    Decline = 2
}
