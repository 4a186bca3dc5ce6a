/*
 * Defines the web shape of panel settings and converts it to and from the protobuf
 * PanelConfiguration. In the DTO, packet times are plain microseconds. ToProto has Utilities split
 * each one into a PacketTime enum value plus a custom microsecond count, and ToDto joins them
 * back. A panel's key configurations, and each key's talk and listen channels, are converted along
 * with it.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class PanelDto
{
    public string PanelName { get; set; } = string.Empty;

    public int PanelId { get; set; }
    public int TalkSampleRate { get; set; }
    /// <summary>
    /// Microseconds, as joined from the protobuf enum and custom value in ToDto.
    /// </summary>
    public int TalkPacketTime { get; set; }
    public string TalkCodec { get; set; } = string.Empty;
    public int ListenSampleRate { get; set; }
    /// <summary>
    /// Also microseconds, handled the same way as TalkPacketTime.
    /// </summary>
    public int ListenPacketTime { get; set; }
    public string ListenCodec { get; set; } = string.Empty;
    public List<KeyConfigurationDto> KeyConfigurations { get; set; } = [];
    public int TalkPort { get; set; }
    public int ListenPort { get; set; }
}

public class KeyConfigurationDto
{
    public uint KeyPosition { get; set; }
    public string Label { get; set; } = string.Empty;
    public List<AudioChannelDto> TalkChannels { get; set; } = [];
    public List<AudioChannelDto> ListenChannels { get; set; } = [];
    public ActivationType Activation { get; set; }
}

public static class PanelDtoExtensions
{
    /// <summary>
    /// Maps each panel with the single-panel converter and returns a new list.
    /// </summary>
    public static List<PanelDto> ToDto(this List<PanelConfiguration> panels)
    {
        return panels.Select(p => p.ToDto()).ToList();
    }

    public static PanelDto ToDto(this PanelConfiguration panel)
    {
        return new PanelDto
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
            KeyConfigurations = panel.KeyConfigurations.Select(k => k.ToDto()).ToList()
        };
    }

    public static List<PanelConfiguration> ToProto(this List<PanelDto> panels)
    {
        return panels.Select(p => p.ToProto()).ToList();
    }

    /// <summary>
    /// The talk and listen channel counts are always sent as 1, whatever the DTO holds, and ToDto
    /// does not read them back.
    /// </summary>
    public static PanelConfiguration ToProto(this PanelDto panel)
    {
        var talkPacketTime = Utilities.MicrosecondsToPacketTime(panel.TalkPacketTime, out var talkCustom);
        var listenPacketTime = Utilities.MicrosecondsToPacketTime(panel.ListenPacketTime, out var listenCustom);
        // KeyConfigurations is a get-only repeated field, so the collection-initializer syntax
        // adds the converted keys instead of assigning a list.
        return new PanelConfiguration
        {
            PanelId = panel.PanelId,
            PanelName = panel.PanelName,
            TalkCodec = Utilities.StringToCodec(panel.TalkCodec),
            TalkPacketTime = talkPacketTime,
            TalkPacketTimeCustomMicroseconds = talkCustom,
            TalkSampleRate = panel.TalkSampleRate,
            ListenCodec = Utilities.StringToCodec(panel.ListenCodec),
            ListenPacketTime = listenPacketTime,
            ListenPacketTimeCustomMicroseconds = listenCustom,
            ListenSampleRate = panel.ListenSampleRate,
            ListenChannelCount = 1,
            TalkChannelCount = 1,
            TalkPort = panel.TalkPort,
            ListenPort = panel.ListenPort,
            KeyConfigurations = { panel.KeyConfigurations.Select(k => k.ToProto()) }
        };
    }

    /// <summary>
    /// Utilities maps Activation between the model ActivationType and the protobuf activation. Each
    /// channel list goes through the channel converters.
    /// </summary>
    public static KeyConfigurationDto ToDto(this KeyConfiguration key)
    {
        return new KeyConfigurationDto
        {
            KeyPosition = key.KeyPosition,
            Label = key.Label,
            Activation = Utilities.ProtoActivationToActivationType(key.Activation),
            TalkChannels = key.TalkChannels.Select(c => c.ToDto()).ToList(),
            ListenChannels = key.ListenChannels.Select(c => c.ToDto()).ToList()
        };
    }

    /// <summary>
    /// The inverse of ToDto, filling the get-only repeated channel fields through collection
    /// initializers.
    /// </summary>
    public static KeyConfiguration ToProto(this KeyConfigurationDto key)
    {
        return new KeyConfiguration
        {
            KeyPosition = key.KeyPosition,
            Label = key.Label,
            Activation = Utilities.ActivationTypeToProtoActivation(key.Activation),
            TalkChannels = { key.TalkChannels.Select(c => c.ToProto()) },
            ListenChannels = { key.ListenChannels.Select(c => c.ToProto()) }
        };
    }
}
