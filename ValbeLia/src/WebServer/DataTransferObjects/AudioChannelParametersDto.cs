/*
 * Flattens protobuf AudioChannelParameters into a DTO. The nested AudioChannel's identity, volume
 * and activity are lifted to the top level next to the enable flag, the read/write position
 * counters and the array index. Conversion runs one way only, from proto to DTO, for single items
 * or lists.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using EntityType = ValbeLia.Models.Enums.EntityType;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioChannelParametersDto
{
    public int ChannelIndex { get; set; }
    public EntityType EntityType { get; set; }
    public uint SessionId { get; set; }
    public float? CurrentVolume { get; set; }
    public ChannelActivity Activity { get; set; }
    public bool IsEnabled { get; set; }
    public uint LastStartRead { get; set; }
    public uint LastEndRead { get; set; }
    public uint LastStartWrite { get; set; }
    public uint LastEndWrite { get; set; }
    public int ChannelArrayIndex { get; set; }
}

public static class AudioChannelParametersDtoExtensions
{
    public static List<AudioChannelParametersDto> ToDto(this List<AudioChannelParameters> parameters)
    {
        return parameters.Select(p => p.ToDto()).ToList();
    }

    /// <summary>
    /// This reads every channel field through parameters.AudioChannel, so that nested message must
    /// be present. Entity type is mapped from the proto enum via Utilities.
    /// </summary>
    public static AudioChannelParametersDto ToDto(this AudioChannelParameters parameters)
    {
        return new AudioChannelParametersDto
        {
            ChannelIndex = parameters.AudioChannel.ChannelIndex,
            EntityType = Utilities.ProtoEntityTypeToEntityType(parameters.AudioChannel.EntityType),
            SessionId = parameters.AudioChannel.SessionId,
            CurrentVolume = parameters.AudioChannel.CurrentVolume,
            Activity = parameters.AudioChannel.Activity,
            IsEnabled = parameters.IsEnabled,
            LastStartRead = parameters.LastStartRead,
            LastEndRead = parameters.LastEndRead,
            LastStartWrite = parameters.LastStartWrite,
            LastEndWrite = parameters.LastEndWrite,
            ChannelArrayIndex = parameters.ChannelArrayIndex
        };
    }
}
