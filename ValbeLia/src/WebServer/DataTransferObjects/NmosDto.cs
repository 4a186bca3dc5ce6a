/*
 * Shapes NMOS node, sender, routing and connection data for the web API, along with the request
 * and result bodies for connect, disconnect and sender-enable operations. A routing snapshot
 * flattens nodes, senders and receivers into three separate lists, while a node detail nests its
 * clocks, interfaces, devices, senders and receivers under one base URL. Requests address a
 * resource by a node base URL plus a resource id, so a connect names both the receiver's node and
 * the sender's node. Non-nullable strings default to empty and lists to new lists, so only the
 * nullable fields can serialize as null.
 */
using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class NmosSenderDto
    {
        public string Id { get; set; } = "";
        public string Label { get; set; } = "";
        public string Description { get; set; } = "";
        public string DeviceId { get; set; } = "";

        /// <summary>
        /// The sender carries a node base URL of its own, the same addressing form the request
        /// bodies below use.
        /// </summary>
        public string NodeBaseUrl { get; set; } = "";

        public string Transport { get; set; } = "";
        /// <summary>
        /// Format details are nullable and stay null unless set, unlike the identity strings above,
        /// which default to empty.
        /// </summary>
        public string? FlowId { get; set; }
        public string? Format { get; set; }
        public string? MediaType { get; set; }
        public int? SampleRate { get; set; }
        public int? BitDepth { get; set; }
        public int? ChannelCount { get; set; }

        /// <summary>
        /// Three states: true, false, or null when no subscription value was set.
        /// </summary>
        public bool? SubscriptionActive { get; set; }
        public string? SubscriptionReceiverId { get; set; }
    }

    public class NmosNodeDetailDto
    {
        public string BaseUrl { get; set; } = "";
        public string ApiVersion { get; set; } = "";
        public string NodeId { get; set; } = "";
        public string Label { get; set; } = "";
        public string Description { get; set; } = "";
        public string Hostname { get; set; } = "";
        public string Version { get; set; } = "";
        public List<NmosClockDto> Clocks { get; set; } = new List<NmosClockDto>();
        public List<NmosInterfaceDto> Interfaces { get; set; } = new List<NmosInterfaceDto>();
        public List<NmosDeviceDto> Devices { get; set; } = new List<NmosDeviceDto>();
        public List<NmosSenderDto> Senders { get; set; } = new List<NmosSenderDto>();
        public List<NmosReceiverDto> Receivers { get; set; } = new List<NmosReceiverDto>();
    }

    public class NmosRoutingSnapshotDto
    {
        public List<NmosNodeDto> Nodes { get; set; } = new List<NmosNodeDto>();
        public List<NmosSenderDto> Senders { get; set; } = new List<NmosSenderDto>();
        public List<NmosReceiverDto> Receivers { get; set; } = new List<NmosReceiverDto>();
    }

    public class NmosConnectionStateDto
    {
        /// <summary>
        /// Each part is a string or null, and Error is a field of its own, so one response can hold
        /// both state and an error message.
        /// </summary>
        public string? Staged { get; set; }
        public string? Active { get; set; }
        public string? Constraints { get; set; }
        public string? TransportFile { get; set; }
        public string? Error { get; set; }
    }

    public class NmosConnectRequestDto
    {
        public string ReceiverNodeBaseUrl { get; set; } = "";
        public string ReceiverId { get; set; } = "";
        public string SenderNodeBaseUrl { get; set; } = "";
        public string SenderId { get; set; } = "";
    }

    /// <summary>
    /// Disconnect names only the receiver side; unlike a connect, it has no sender fields.
    /// </summary>
    public class NmosDisconnectRequestDto
    {
        public string ReceiverNodeBaseUrl { get; set; } = "";
        public string ReceiverId { get; set; } = "";
    }

    public class NmosSenderEnableRequestDto
    {
        public string NodeBaseUrl { get; set; } = "";
        public string SenderId { get; set; } = "";
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// The outcome is a flag plus a free-text message, which defaults to empty rather than null.
    /// </summary>
    public class NmosOperationResultDto
    {
        public bool Success { get; set; }
        public string Message { get; set; } = "";
    }

}
