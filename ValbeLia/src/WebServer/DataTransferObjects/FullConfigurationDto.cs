/*
 * Gathers a whole configuration into one object: a version number, a name, and one list for each
 * kind of configured item. The lists run from tone channels and audio files through streams,
 * devices, channel associations, panels, party lines, recordings, stream routing, packet
 * forwarding, automation rules and SIP accounts to duplex streams.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class FullConfigurationDto
    {
        public long ConfigurationVersion { get; set; }

        public string ConfigurationName { get; set; } = string.Empty;

        /// <summary>
        /// Every list starts empty rather than null, so callers can read or append to any section
        /// even when it holds no items.
        /// </summary>
        public List<ToneChannelDto> ToneChannels { get; set; } = [];
        public List<AudioFileDto> AudioFiles { get; set; } = [];
        public List<OutboundStreamDto> OutboundStreams { get; set; } = [];
        public List<InboundStreamDto> InboundStreams { get; set; } = [];
        public List<InputDeviceDto> InputDevices { get; set; } = [];
        public List<OutputDeviceDto> OutputDevices { get; set; } = [];
        public List<RemoteChannelToOutputDeviceDto> RemoteToOutputChannelAssociations { get; set; } = [];
        public List<AudioStreamChannelAssociationDto> OutboundChannelAssociations { get; set; } = [];
        public List<PanelDto> Panels { get; set; } = [];
        public List<PartyLineDto> PartyLines { get; set; } = [];
        public List<LabeledAudioChannelDto> AudioChannels { get; set; } = [];
        public List<AudioRecordingDto> AudioRecordings { get; set; } = [];

        /// <summary>
        /// The three StreamRouting lists keep incoming streams, outgoing streams and their channel
        /// mappings apart.
        /// </summary>
        public List<StreamRoutingIncomingStreamDto> StreamRoutingIncomingStreams { get; set; } = [];
        public List<StreamRoutingOutgoingStreamDto> StreamRoutingOutgoingStreams { get; set; } = [];
        public List<StreamChannelMappingDto> StreamRoutingMappings { get; set; } = [];

        public List<PacketForwardingStreamDto> PacketForwardingStreams { get; set; } = [];

        public List<AutomationRuleSnapshotDto> AutomationRules { get; set; } = [];

        /// <summary>
        /// Holds request objects that add inbound channels to audio recordings, one per request.
        /// </summary>
        public List<AddInboundChannelsToAudioRecordingRequestDto> AddInboundChannelsToAudioRecordings { get; set; } = [];

        public List<SipAccountDto> SipAccounts { get; set; } = [];

        /// <summary>
        /// The send and receive halves of each duplex stream.
        /// </summary>
        public List<DuplexStreamDto> DuplexStreams { get; set; } = [];
    }
}
