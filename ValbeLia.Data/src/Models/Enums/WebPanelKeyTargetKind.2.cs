/*
 * Key target kinds PartyLine, WebUser and AudioEntity, numbered 0 to 2.
 */
namespace ValbeLia.Models.Enums;

public enum WebPanelKeyTargetKind
{
    PartyLine,
    WebUser,
    AudioEntity,
}
