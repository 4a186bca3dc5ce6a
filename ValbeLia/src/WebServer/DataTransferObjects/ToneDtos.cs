/*
 * Request shapes for adding, removing and re-levelling tone channels. Each request carries a
 * UserData integer and a list keyed by session id. Adding takes full channel settings, while level
 * changes take only a gain.
 */
using ValbeLia.Models;
using ValbeLia.Protos;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class ToneChannelDto
    {
        /// <summary>
        /// The required keyword forces object initializers to set SessionId and StreamName;
        /// validation also limits StreamName to 100 characters.
        /// </summary>
        [Required]
        public required long SessionId { get; set; }

        [Required, MaxLength(100)]
        public required string StreamName { get; set; } = string.Empty;

        public int Frequency { get; set; }

        [GainDb]
        public int Gain { get; set; }

        public int SampleRate { get; set; }

        public ToneShape Shape { get; set; }
    }

    public class AdjustLevelOfToneChannelsDto
    {
        public uint SessionId { get; set; }

        [GainDb]
        public int Gain { get; set; }
    }

    public class AddToneChannelsRequestDto
    {
        public int UserData { get; set; }

        public List<ToneChannelDto> Channels { get; set; } = new List<ToneChannelDto>();
    }

    public class RemoveToneChannelsRequestDto
    {
        public int UserData { get; set; }

        public List<uint> SessionIds { get; set; } = new List<uint>();
    }

    public class AdjustLevelOfToneChannelsRequestDto
    {
        public int UserData { get; set; }

        public List<AdjustLevelOfToneChannelsDto> Levels { get; set; } = new List<AdjustLevelOfToneChannelsDto>();
    }
}
