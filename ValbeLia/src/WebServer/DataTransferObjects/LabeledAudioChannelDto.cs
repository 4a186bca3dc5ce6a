/*
 * Converts labelled audio channels between the ValbeLia.Protos LabeledAudioChannel message and a
 * DTO, one item or a whole list at a time. The list forms run each item through the single-item
 * forms, which pass the channel through its own ToDto or ToProto mapper and copy the label.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class LabeledAudioChannelDto
{
    public AudioChannelDto AudioChannel { get; set; } = null!;
    public string Label { get; set; } = string.Empty;
}

public static class LabeledAudioChannelDtoExtensions
{
    public static List<LabeledAudioChannelDto> ToDto(this List<LabeledAudioChannel> channels)
    {
        return channels.Select(c => c.ToDto()).ToList();
    }

    public static LabeledAudioChannelDto ToDto(this LabeledAudioChannel channel)
    {
        return new LabeledAudioChannelDto
        {
            AudioChannel = channel.AudioChannel.ToDto(),
            Label = channel.Label
        };
    }

    /// <summary>
    /// Select maps the items one for one, so the result keeps the input's order and length.
    /// </summary>
    public static List<LabeledAudioChannel> ToProto(this List<LabeledAudioChannelDto> channels)
    {
        return channels.Select(c => c.ToProto()).ToList();
    }

    public static LabeledAudioChannel ToProto(this LabeledAudioChannelDto channel)
    {
        return new LabeledAudioChannel
        {
            AudioChannel = channel.AudioChannel.ToProto(),
            Label = channel.Label
        };
    }
}
