/*
 * Forwarded packet kinds; Unknown is zero, then Audio, Video and Data.
 */
namespace ValbeLia.Models.Enums;

public enum PacketForwardingKind
{
    Unknown,
    Audio,
    Video,
    Data,
}
