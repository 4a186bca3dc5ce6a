namespace ValbeLia.Models.Enums;

/// <summary>
/// Key priorities from Low (0) to Critical (3), in ascending order of code.
/// </summary>
public enum WebPanelKeyPriority
{
    Low = 0,
    Normal = 1,
    High = 2,
    Critical = 3
}
