using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects
{
    // Written from NmosControlService, which fills them from a node's IS-04, IS-08 and IS-07 answers.

    public class NmosDeviceDto
    {
        /// <summary>
        /// String members default to "" so a field the node leaves out reads as empty, while the
        /// nullable ones keep null to mean absent.
        /// </summary>
        public string Id { get; set; } = "";
        public string Label { get; set; } = "";
        public string Description { get; set; } = "";
        public string Type { get; set; } = "";
        public List<string> ControlTypes { get; set; } = new List<string>();
    }

    public class NmosReceiverDto
    {
        public string Id { get; set; } = "";
        public string Label { get; set; } = "";
        public string Description { get; set; } = "";
        public string DeviceId { get; set; } = "";
        public string NodeBaseUrl { get; set; } = "";
        public string Transport { get; set; } = "";
        public string? Format { get; set; }
        public List<string> MediaTypes { get; set; } = new List<string>();
        /// <summary>
        /// Nullable so that "not reported" stays apart from false.
        /// </summary>
        public bool? SubscriptionActive { get; set; }
        public string? SubscriptionSenderId { get; set; }
    }

    public class NmosChannelMapInputDto
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public string? ParentId { get; set; }
        public string? ParentType { get; set; }
        public bool ReorderingAllowed { get; set; }
        /// <summary>
        /// Zero when no block size was filled in.
        /// </summary>
        public int BlockSize { get; set; }
        public List<string> Channels { get; set; } = new List<string>();
    }

    public class NmosChannelMapOutputDto
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public string? SourceId { get; set; }
        /// <summary>
        /// Both the list and each of its entries may be null, so readers check both levels.
        /// </summary>
        public List<string?>? RoutableInputs { get; set; }
        public List<string> Channels { get; set; } = new List<string>();
    }

    public class NmosEventStateDto
    {
        public string SourceId { get; set; } = "";
        public string? Label { get; set; }
        public string EventType { get; set; } = "";
        public string? Value { get; set; }
        public string? Timestamp { get; set; }
        public string? Error { get; set; }
    }
}
