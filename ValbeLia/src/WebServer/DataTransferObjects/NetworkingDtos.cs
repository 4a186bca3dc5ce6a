/*
 * Declares enums for multicast use and for firewall rule parties and purposes. Each is serialized
 * by member name through JsonStringEnumConverter, so the names form the JSON contract.
 */
using System.Text.Json.Serialization;

namespace ValbeLia.WebServer.DataTransferObjects;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum MulticastUse
{
    Stream,
    Sap,
    Ptp,
    Intermesh
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum FirewallPartyKind
{
    Admin,
    Browsers,
    SipPeers,
    Core,
    MeshCores,
    PtpDevices,
    Address,
    Anyone
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum FirewallPurpose
{
    AdminWeb,
    CoreControl,
    Panel,
    PanelMedia,
    Sip,
    MeshControl,
    MeshAudio,
    Stream,
    Ptp,
    Sap,
    Nmos,
    NmosEvents,
    NmosController
}
