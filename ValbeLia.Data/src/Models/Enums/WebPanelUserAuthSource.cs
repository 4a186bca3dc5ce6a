namespace ValbeLia.Models.Enums;

/// <summary>
/// How a web panel user authenticates: Local (0), Directory or Entra.
/// </summary>
public enum WebPanelUserAuthSource
{
    Local = 0,
    Directory = 1,
    Entra = 2
}
