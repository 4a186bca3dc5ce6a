/*
 * Request and response shapes for routing remote audio channels onto output-device channels:
 * adding an association with a gain, removing one by index, listing a device's streams, and
 * reporting an action status.
 */
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class RemoteChannelToOutputDeviceDto
    {
        public AudioChannelDto AudioChannel { get; set; } = new();
        public int DeviceId { get; set; }
        public int OutputDeviceChannelsIndex { get; set; }

        // Per-association gain in dB (signed).
        [GainDb]
        public int Gain { get; set; }
    }

    public class RemoveRemoteChannelFromOutputDeviceDto
    {
        /// <summary>
        /// Unlike the add shape, a removal also carries RemoteChannelsIndex and has no gain;
        /// ToProto copies all four fields.
        /// </summary>
        public int RemoteChannelsIndex { get; set; }
        public AudioChannelDto AudioChannel { get; set; } = new();
        public int DeviceId { get; set; }
        public int OutputDeviceChannelsIndex { get; set; }
    }

    public class OutputDeviceAudioStreamsDto
    {
        public string StreamName { get; set; } = string.Empty;
        public List<RemoteChannelToOutputDeviceDto> ChannelAssociations { get; set; } = new();
        public int DeviceId { get; set; }
        public int OutChannels { get; set; }
        public int SampleRate { get; set; }
    }

    public class OutputDeviceActionStatusDto
    {
        /// <summary>
        /// Wraps the bare protobuf enum in an object so it serializes as a named field.
        /// </summary>
        public Protos.OutputDeviceActionStatus Status { get; set; }
    }
}
