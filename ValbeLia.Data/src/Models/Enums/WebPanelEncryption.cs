namespace ValbeLia.Models.Enums;

/// <summary>
/// Web panel encryption setting: Off (the zero default), Optional or Required.
/// </summary>
public enum WebPanelEncryption
{
    Off = 0,
    Optional = 1,
    Required = 2,
}
