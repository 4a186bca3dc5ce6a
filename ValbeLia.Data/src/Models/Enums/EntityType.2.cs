/*
 * Explicitly numbered entity kinds: Unknown is 0, the rest run 1 to 16, then DuplexStream jumps to
 * 19, leaving 17 and 18 undefined.
 */
namespace ValbeLia.Models.Enums;

public enum EntityType
{
    Unknown = 0,
    System = 1,
    Panel = 2,
    PanelKey = 3,
    PartyLine = 4,
    AudioChannel = 5,
    InputDevice = 6,
    OutputDevice = 7,
    OutboundChannel = 8,
    InboundChannel = 9,
    AudioFileChannel = 10,
    ToneChannel = 11,
    AudioRecording = 12,
    SipChannel = 13,
    WebRtcChannel = 14,
    StreamRoutingChannel = 15,
    PacketForwardingChannel = 16,
    DuplexStream = 19,
}
