/*
 * Unassigned is -1, so a zeroed value reads as Inbound.
 */
namespace ValbeLia.Models.Enums;

public enum AudioDirection
{
    Unassigned = -1,
    Inbound = 0,
    Outbound = 1,
    Duplex = 2,
}
