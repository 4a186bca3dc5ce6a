/*
 * Defines the web-facing view of a single audio channel and its conversions to and from the
 * protobuf AudioChannel. The conversion is lossy on the way back: only the fields that identify a
 * channel are sent to the proto.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioChannelDto
{
    public uint SessionId { get; set; }
    public int ChannelIndex { get; set; } 
    public ValbeLia.Models.Enums.EntityType EntityType { get; set; }
    public float? ChannelLevelDb { get; set; }
    public ChannelActivity Activity { get; set; }
    public string? Label { get; set; } // NULL when unset; never an empty string
}

public static class AudioChannelDtoExtensions
{
    /// <summary>
    /// A blank or whitespace-only proto label becomes null, which upholds the rule noted on Label.
    /// </summary>
    public static AudioChannelDto ToDto(this AudioChannel channel)
    {
        return new AudioChannelDto
        {
            SessionId = channel.SessionId,
            ChannelIndex = channel.ChannelIndex,
            EntityType = Utilities.ProtoEntityTypeToEntityType(channel.EntityType),
            ChannelLevelDb = channel.CurrentVolume,
            Activity = channel.Activity,
            Label = string.IsNullOrWhiteSpace(channel.Label) ? null : channel.Label
        };
    }

    /// <summary>
    /// Only the identifying fields (index, entity type, session) are set. Level, activity and label
    /// from the DTO are not carried into the proto.
    /// </summary>
    public static AudioChannel ToProto(this AudioChannelDto channel)
    {
        return new AudioChannel
        {
            ChannelIndex = channel.ChannelIndex,
            EntityType = Utilities.EntityTypeToProtoEntityType(channel.EntityType),
            SessionId = channel.SessionId
        };
    }
}
