namespace ValbeLia.Models.Enums;

/// <summary>
/// Direction of a web panel key: Talk (0, the default) or Listen (1).
/// </summary>
public enum WebPanelKeyDirection
{
    Talk = 0,
    Listen = 1
}
