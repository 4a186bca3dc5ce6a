/*
 * Web panel key directions: Talk (0, the default) or Listen (1).
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelKeyDirection
{
    Talk,
    Listen,
}
