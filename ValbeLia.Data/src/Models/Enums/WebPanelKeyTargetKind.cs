namespace ValbeLia.Models.Enums;

/// <summary>
/// What a web panel key targets; PartyLine is zero, the default enum value.
/// </summary>
public enum WebPanelKeyTargetKind
{
    PartyLine = 0,
    WebUser = 1,
    AudioEntity = 2
}
