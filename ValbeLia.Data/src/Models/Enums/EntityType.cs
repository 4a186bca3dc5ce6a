namespace ValbeLia.Models.Enums;

/// <summary>
/// Numbers each entity kind from 0 (Unknown) to 20; no member has the value 17, so codes stay fixed
/// rather than contiguous.
/// </summary>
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
    Nmos = 18,
    DuplexStream = 19,
    Event = 20,
}
