namespace ValbeLia.Models.Enums;

/// <summary>
/// Text messaging on a key: Off (0), Send, Receive or Both (3).
/// </summary>
public enum WebPanelKeyTextMessaging
{
    Off = 0,
    Send = 1,
    Receive = 2,
    Both = 3
}
