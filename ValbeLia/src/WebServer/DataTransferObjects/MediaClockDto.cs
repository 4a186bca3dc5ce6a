/*
 * Maps proto media clocks to REST DTOs. The session id, offset and current clock are copied
 * unchanged, and the proto audio direction is converted to the model enum through Utilities. The
 * list overload maps each element in order into a new list of the same length, so an empty input
 * gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using AudioDirection = ValbeLia.Models.Enums.AudioDirection;

namespace ValbeLia.WebServer.DataTransferObjects
{
    // A source may publish one clock per audio direction, so a clock is
    // correlated back to its stream by session id + direction.
    public class MediaClockDto
    {
        public uint SessionId { get; set; }
        public ulong Offset { get; set; }
        public uint CurrentClock { get; set; }
        public AudioDirection AudioDirection { get; set; }
    }

    public static class MediaClockDtoExtensions
    {
        public static List<MediaClockDto> ToDto(this List<MediaClock> mediaClocks)
        {
            return mediaClocks.Select(mc => mc.ToDto()).ToList();
        }

        public static MediaClockDto ToDto(this MediaClock mediaClock)
        {
            return new MediaClockDto
            {
                SessionId = mediaClock.SessionId,
                Offset = mediaClock.Offset,
                CurrentClock = mediaClock.CurrentClock,
                AudioDirection = Utilities.ProtoAudioDirectionToAudioDirection(mediaClock.AudioDirection),
            };
        }
    }
}
