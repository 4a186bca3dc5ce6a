/*
 * Links a source channel to a destination channel with a gain given in decibels.
 */
using ValbeLia.Models;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioStreamChannelAssociationDto
{
    [GainDb]
    public float Gain { get; set; }
    public AudioChannelDto DestinationChannel { get; set; } = new();
    public AudioChannelDto SourceChannel { get; set; } = new();
}
