/*
 * Maps tone channel data between the web DTO, the protobuf ToneChannel message and the stored
 * ToneChannelModel, and maps the gain-adjust request to its protobuf. SessionId is cast to uint
 * for the protobuf and to int for the model. Shape is stored as its int value and cast back to
 * ToneShape when read.
 */
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public static class ToneChannelDtoExtensions
{
    public static ToneChannel ToProto(this ToneChannelDto dto) => new()
    {
        SessionId = (uint)dto.SessionId,
        StreamName = dto.StreamName,
        Frequency = dto.Frequency,
        Gain = dto.Gain,
        SampleRate = dto.SampleRate,
        Shape = dto.Shape
    };

    public static ToneChannelDto ToDto(this ToneChannel proto) => new()
    {
        SessionId = proto.SessionId,
        StreamName = proto.StreamName,
        Frequency = proto.Frequency,
        Gain = proto.Gain,
        SampleRate = proto.SampleRate,
        Shape = proto.Shape
    };

    /// <summary>
    /// Id is left null, and the parent configuration id comes from the argument rather than from
    /// the DTO.
    /// </summary>
    public static ToneChannelModel ToModel(this ToneChannelDto dto, long atherInstanceAudioNetworkConfigurationModelId) => new()
    {
        Id = null,
        SessionId = (int)dto.SessionId,
        StreamName = dto.StreamName,
        Frequency = dto.Frequency,
        Gain = dto.Gain,
        SampleRate = dto.SampleRate,
        Shape = (int)dto.Shape,
        AtherInstanceAudioNetworkConfigurationModelId = atherInstanceAudioNetworkConfigurationModelId
    };

    /// <summary>
    /// Casting the stored int back to ToneShape succeeds even for a number with no named member, so
    /// an unknown shape passes through unchanged.
    /// </summary>
    public static ToneChannelDto ToDto(this ToneChannelModel model) => new()
    {
        SessionId = model.SessionId,
        StreamName = model.StreamName,
        Frequency = model.Frequency,
        Gain = model.Gain,
        SampleRate = model.SampleRate,
        Shape = (ToneShape)model.Shape
    };

    public static AdjustLevelOfToneChannels ToProto(this AdjustLevelOfToneChannelsDto dto) => new()
    {
        SessionId = dto.SessionId,
        Gain = dto.Gain
    };

    /// <summary>
    /// Both list overloads convert eagerly into a new List, so an empty input gives an empty list
    /// and later changes to the source are not reflected.
    /// </summary>
    public static List<ToneChannelDto> ToDto(this IEnumerable<ToneChannel> protos) => protos.Select(p => p.ToDto()).ToList();

    public static List<ToneChannelDto> ToDto(this IEnumerable<ToneChannelModel> models) => models.Select(m => m.ToDto()).ToList();
}
