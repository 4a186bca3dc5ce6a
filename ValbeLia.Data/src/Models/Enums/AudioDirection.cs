/*
 * Unassigned is -1, so a default-initialised value is Inbound, not Unassigned.
 */
namespace ValbeLia.Models.Enums;

public enum AudioDirection
{
    Unassigned = -1,
    Inbound = 0,
    Outbound = 1,
    Duplex = 2
}
