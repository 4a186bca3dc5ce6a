/*
 * Declares the enums of the network map data: address suggestion sources, address roles, edge and
 * endpoint kinds, listener side, stream entity types, value provenance and routing notes.
 * JsonStringEnumConverter on each makes System.Text.Json write and read them by member name, so
 * renaming a member changes the JSON a client sees, while reordering members does not.
 */
using System.Text.Json.Serialization;

namespace ValbeLia.WebServer.DataTransferObjects;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum AddressSuggestionKind
{
    Interface,

    PublicIp,

    Sdp,

    Inbound,

    InboundSender,

    Outbound,

    ForwardingSource,

    ForwardingDestination,

    ForwardingSender,

    DuplexReceive,

    DuplexSend,

    DuplexSender
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NetworkAddressRole
{
    Interface,
    Control,
    PublicIp,
    PtpInterface,
    AudioInterface,
    VirtualIp,
    External
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NetworkEdgeKind
{
    MeshLink,
    Stream,
    Intermesh
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NetworkEndpointKind
{
    Core,
    Multicast,
    External,
    // A listener's accepted peer: whoever connects, not known until then.
    Free
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NetworkListener
{
    None,
    From,
    To
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NetworkStreamEntity
{
    Inbound,
    Outbound,
    PacketForwarding,
    StreamRoutingIncoming,
    StreamRoutingOutgoing,
    Duplex
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NetworkValueSource
{
    Live,
    Configured,
    Default
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RoutingNoteKind
{
    CrossSubnet,
    MulticastCrossSubnet,
    PublicAddress,
    ExternalEndpoint
}
