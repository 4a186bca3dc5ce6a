namespace ValbeLia.Models.Enums;

/// <summary>
/// Kinds of forwarded packet payload; Unknown is zero, the default enum value.
/// </summary>
public enum PacketForwardingKind
{
    Unknown = 0,
    Audio = 1,
    Video = 2,
    Data = 3
}
