/*
 * Maps a SIP session's audio onto one sender channel in three forms: the web DTO, the proto
 * message and the persisted model. Proto conversions carry the source channel as a nested
 * audio-channel message. The model stores only a source entity id, so converting to and from the
 * model needs the caller to supply that id or the resolved channel.
 */
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// A mapping of a SIP session onto one sender channel: "SIP session N plays into sender channel X at
    /// gain G", with the source channel given as an <see cref="AudioChannelDto"/>.
    /// </summary>
    public class SipCallChannelAssociationDto
    {
        /// <summary>
        /// Set only when the association comes from a persisted model; the proto form carries no
        /// id.
        /// </summary>
        public long? Id { get; set; }

        public uint SessionId { get; set; }

        /// <summary>
        /// Starts as a new empty channel, so SourceChannel is never null on a fresh DTO.
        /// </summary>
        public AudioChannelDto SourceChannel { get; set; } = new();

        public uint TxChannelIndex { get; set; }

        /// <summary>
        /// Gain in decibels.
        /// </summary>
        [GainDb]
        public float Gain { get; set; }
    }

    public static class SipCallChannelAssociationDtoExtensions
    {
        /// <summary>
        /// Does not set Id, so it keeps its default of null.
        /// </summary>
        public static SipCallChannelAssociationDto ToDto(this SipCallChannelAssociation association)
        {
            return new SipCallChannelAssociationDto
            {
                SessionId = association.SessionId,
                TxChannelIndex = association.TxChannelIndex,
                SourceChannel = association.SourceChannel.ToDto(),
                Gain = association.Gain,
            };
        }

        /// <summary>
        /// Id is not sent to the proto, which has no field for it.
        /// </summary>
        public static SipCallChannelAssociation ToProto(this SipCallChannelAssociationDto dto)
        {
            return new SipCallChannelAssociation
            {
                SessionId = dto.SessionId,
                TxChannelIndex = dto.TxChannelIndex,
                SourceChannel = dto.SourceChannel.ToProto(),
                Gain = dto.Gain,
            };
        }

        /// <summary>
        /// The DTO's SourceChannel is dropped and replaced by the caller's sourceEntityId. For
        /// example, a DTO with SessionId 3 and sourceEntityId 42 yields a model linked to entity
        /// 42.
        /// </summary>
        public static SipCallChannelAssociationModel ToModel(this SipCallChannelAssociationDto dto, long sourceEntityId)
        {
            return new SipCallChannelAssociationModel
            {
                Id = dto.Id,
                SessionId = dto.SessionId,
                TxChannelIndex = dto.TxChannelIndex,
                SourceEntityId = sourceEntityId,
                Gain = dto.Gain,
            };
        }

        /// <summary>
        /// The reverse of ToModel: the caller resolves the model's source entity into an
        /// AudioChannelDto and passes it in.
        /// </summary>
        public static SipCallChannelAssociationDto ToDto(this SipCallChannelAssociationModel model, AudioChannelDto sourceChannel)
        {
            return new SipCallChannelAssociationDto
            {
                Id = model.Id,
                SessionId = model.SessionId,
                TxChannelIndex = model.TxChannelIndex,
                SourceChannel = sourceChannel,
                Gain = model.Gain,
            };
        }
    }
}
