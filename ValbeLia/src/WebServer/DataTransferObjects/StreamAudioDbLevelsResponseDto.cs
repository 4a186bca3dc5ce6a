using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Class that gets serialized to json and sent over the server-sent events websocket
    /// </summary>
    public class StreamAudioDbLevelsResponseDto
    {
        public List<AudioChannelDto> Channels { get; set; } = new List<AudioChannelDto>();

        /// <summary>
        /// Primary key of the QuameniaInstance this snapshot was sampled from.
        /// Lets cross-instance consumers (the all-instances monitoring page)
        /// route the snapshot to the correct per-instance connection id.
        /// Defaults to 0 when the host isn't tracked (synthetic snapshots,
        /// direct gRPC call paths).
        /// </summary>
        public int QuameniaInstanceId { get; set; }

        /// <summary>
        /// The proto does not carry the instance id, so callers that can't name the instance get 0.
        /// </summary>
        public static StreamAudioDbLevelsResponseDto FromProto(StreamAudioDbLevelsResponse response, int quameniaInstanceId = 0)
        {
            return new StreamAudioDbLevelsResponseDto
            {
                Channels = response.Channel.Select(channel => channel.ToDto()).ToList(),
                QuameniaInstanceId = quameniaInstanceId,
            };
        }

        /// <summary>
        /// Converts this DTO to its corresponding protobuf message
        /// </summary>
        /// <returns>A <see cref="StreamAudioDbLevelsResponse"/> protobuf message</returns>
        public StreamAudioDbLevelsResponse ToProto()
        {
            // QuameniaInstanceId is not part of the proto message and is lost on this conversion.
            return new StreamAudioDbLevelsResponse
            {
                Channel = { Channels.Select(channel => channel.ToProto()) }
            };
        }
    }
}
