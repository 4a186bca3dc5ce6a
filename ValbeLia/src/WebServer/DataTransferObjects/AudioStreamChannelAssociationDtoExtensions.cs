/*
 * Converts audio stream channel associations between the protobuf message and its DTO, in both
 * directions, one at a time or as lists. Both directions pass the two channels to
 * AudioChannelDtoExtensions and copy Gain unchanged, so a round trip keeps the gain value.
 */
using AudioStreamChannelAssociation = ValbeLia.Protos.AudioStreamChannelAssociation;

namespace ValbeLia.WebServer.DataTransferObjects;

public static class AudioStreamChannelAssociationDtoExtensions
{
    public static AudioStreamChannelAssociationDto ToDto(this AudioStreamChannelAssociation association) => new ()
    {
        DestinationChannel = AudioChannelDtoExtensions.ToDto(association.DestinationChannel),
        SourceChannel = AudioChannelDtoExtensions.ToDto(association.SourceChannel),
        Gain = association.Gain
    };

    /// <summary>
    /// Keeps the input order; a null list makes Select throw rather than giving an empty result.
    /// </summary>
    public static List<AudioStreamChannelAssociationDto> ToDto(this List<AudioStreamChannelAssociation> parameters) => parameters.Select(p => p.ToDto()).ToList();

    public static AudioStreamChannelAssociation ToProto(this AudioStreamChannelAssociationDto association) => new ()
    {
        DestinationChannel = AudioChannelDtoExtensions.ToProto(association.DestinationChannel),
        SourceChannel = AudioChannelDtoExtensions.ToProto(association.SourceChannel),
        Gain = association.Gain
    };

    public static List<AudioStreamChannelAssociation> ToProto(this List<AudioStreamChannelAssociationDto> parameters) => parameters.Select(p => p.ToProto()).ToList();
}
