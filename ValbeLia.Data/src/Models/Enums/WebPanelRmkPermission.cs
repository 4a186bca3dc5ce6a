namespace ValbeLia.Models.Enums;

/// <summary>
/// RMK permission setting: Off (the zero default), Everyone, PartyLines or Users.
/// </summary>
public enum WebPanelRmkPermission
{
    Off = 0,
    Everyone = 1,
    PartyLines = 2,
    Users = 3
}
