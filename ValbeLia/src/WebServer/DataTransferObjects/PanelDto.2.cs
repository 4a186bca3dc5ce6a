/*
 * Panel and key settings DTOs with two-way mapping to the protobuf panel configuration. The DTO
 * holds a codec as a string and a packet time as microseconds, while the proto uses codec and
 * packet-time enums plus a separate custom-microseconds field. Keys and their talk and listen
 * channel lists are mapped item by item through the key and channel converters.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class PanelDto
    {
        public int PanelId { get; set; }
        public string PanelName { get; set; } = string.Empty;
        public string TalkCodec { get; set; } = string.Empty;
        /// <summary>
        /// Packet time in microseconds, joined from the proto's enum and custom field when read,
        /// and split back when sent.
        /// </summary>
        public int TalkPacketTime { get; set; }
        public int TalkSampleRate { get; set; }
        public string ListenCodec { get; set; } = string.Empty;
        public int ListenPacketTime { get; set; }
        public int ListenSampleRate { get; set; }
        public int TalkPort { get; set; }
        public int ListenPort { get; set; }
        public List<KeyConfigurationDto> KeyConfigurations { get; set; } = new();
    }

    public class KeyConfigurationDto
    {
        public uint KeyPosition { get; set; }
        public string Label { get; set; } = string.Empty;
        public ActivationType Activation { get; set; }
        public List<AudioChannelDto> TalkChannels { get; set; } = new();
        public List<AudioChannelDto> ListenChannels { get; set; } = new();
    }

    public static class PanelDtoExtensions
    {
        public static List<PanelDto> ToDto(this List<Protos.PanelConfiguration> panels) =>
            panels.Select(p => p.ToDto()).ToList();

        /// <summary>
        /// Each packet time is rebuilt from two proto fields: the enum and its custom microseconds.
        /// </summary>
        public static PanelDto ToDto(this Protos.PanelConfiguration panel) => new PanelDto
        {
            PanelId = panel.PanelId,
            PanelName = panel.PanelName,
            TalkCodec = Utilities.CodecToString(panel.TalkCodec),
            TalkPacketTime = Utilities.PacketTimeToMicroseconds(panel.TalkPacketTime, panel.TalkPacketTimeCustomMicroseconds),
            TalkSampleRate = panel.TalkSampleRate,
            ListenCodec = Utilities.CodecToString(panel.ListenCodec),
            ListenPacketTime = Utilities.PacketTimeToMicroseconds(panel.ListenPacketTime, panel.ListenPacketTimeCustomMicroseconds),
            ListenSampleRate = panel.ListenSampleRate,
            TalkPort = panel.TalkPort,
            ListenPort = panel.ListenPort,
            KeyConfigurations = panel.KeyConfigurations.Select(k => k.ToDto()).ToList(),
        };

        public static List<Protos.PanelConfiguration> ToProto(this List<PanelDto> panels) =>
            panels.Select(p => p.ToProto()).ToList();

        /// <summary>
        /// MicrosecondsToPacketTime returns the enum and sets the custom value through its out
        /// variable, which the next initializer line reads. Both channel counts are fixed at 1
        /// whatever the DTO holds, and key configurations are added to the repeated field through a
        /// collection initializer.
        /// </summary>
        public static Protos.PanelConfiguration ToProto(this PanelDto panel) => new Protos.PanelConfiguration
        {
            PanelId = panel.PanelId,
            PanelName = panel.PanelName,
            TalkCodec = Utilities.StringToCodec(panel.TalkCodec),
            TalkPacketTime = Utilities.MicrosecondsToPacketTime(panel.TalkPacketTime, out var talkCustom),
            TalkPacketTimeCustomMicroseconds = talkCustom,
            TalkSampleRate = panel.TalkSampleRate,
            ListenCodec = Utilities.StringToCodec(panel.ListenCodec),
            ListenPacketTime = Utilities.MicrosecondsToPacketTime(panel.ListenPacketTime, out var listenCustom),
            ListenPacketTimeCustomMicroseconds = listenCustom,
            ListenSampleRate = panel.ListenSampleRate,
            ListenChannelCount = 1,
            TalkChannelCount = 1,
            TalkPort = panel.TalkPort,
            ListenPort = panel.ListenPort,
            KeyConfigurations = { panel.KeyConfigurations.Select(k => k.ToProto()) },
        };

        /// <summary>
        /// Activation is converted both ways by the Utilities helpers, and channel lists are copied
        /// item by item in order.
        /// </summary>
        public static KeyConfigurationDto ToDto(this Protos.KeyConfiguration key) => new KeyConfigurationDto
        {
            KeyPosition = key.KeyPosition,
            Label = key.Label,
            Activation = Utilities.ProtoActivationToActivationType(key.Activation),
            TalkChannels = key.TalkChannels.Select(c => c.ToDto()).ToList(),
            ListenChannels = key.ListenChannels.Select(c => c.ToDto()).ToList(),
        };

        public static Protos.KeyConfiguration ToProto(this KeyConfigurationDto key) => new Protos.KeyConfiguration
        {
            KeyPosition = key.KeyPosition,
            Label = key.Label,
            Activation = Utilities.ActivationTypeToProtoActivation(key.Activation),
            TalkChannels = { key.TalkChannels.Select(c => c.ToProto()) },
            ListenChannels = { key.ListenChannels.Select(c => c.ToProto()) },
        };
    }
}
