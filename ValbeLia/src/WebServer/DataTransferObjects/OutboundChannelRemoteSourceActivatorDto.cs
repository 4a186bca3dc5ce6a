/*
 * Converts one remote source feeding an outbound channel between protobuf and DTO form. A source
 * holds the remote channel, an applied dB level and the activators acting on it; conversion calls
 * ToDto or ToProto on the channel and the activator list and copies the level as is. Two proto
 * types, OutboundChannelRemoteSourceActivator and OutputDeviceChannelRemoteSourceActivator,
 * convert into the same DTO. The reverse direction produces only the first of them.
 */
using System.Collections.Generic;
using Google.Protobuf.Collections;
using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class OutboundChannelRemoteSourceActivatorDto
{
    //the audio that is flowing into this channel, can be multiple points of info if activator was mixing
    public AudioChannelDto RemoteChannel { get; set; } = new();
    /// <summary>
    /// A whole-number dB value, copied unchanged in both directions.
    /// </summary>
    public int AppliedDbLevel { get; set; }

    //Activators that are operating on this audio
    public List<AudioActivatorDto> Activators { get; set; } = new();
}

public static class OutboundChannelRemoteSourceActivatorDtoExtensions
{
    /// <summary>
    /// Each member is converted separately: the channel through its own ToDto, the activators as a
    /// list.
    /// </summary>
    public static OutboundChannelRemoteSourceActivatorDto ToDto(this OutboundChannelRemoteSourceActivator association)
    {
        return new OutboundChannelRemoteSourceActivatorDto
        {
            RemoteChannel = association.RemoteChannel.ToDto(),
            AppliedDbLevel = association.AppliedDbLevel,
            Activators = association.Activators.ToDto(),
        };
    }

    /// <summary>
    /// Same mapping for the output-device source type, which has the same three members.
    /// </summary>
    public static OutboundChannelRemoteSourceActivatorDto ToDto(
        this OutputDeviceChannelRemoteSourceActivator association)
    {
        return new OutboundChannelRemoteSourceActivatorDto
        {
            RemoteChannel = association.RemoteChannel.ToDto(),
            AppliedDbLevel = association.AppliedDbLevel,
            Activators = association.Activators.ToDto(),
        };
    }

    /// <summary>
    /// Converts in order with LINQ; an empty repeated field gives an empty list.
    /// </summary>
    public static List<OutboundChannelRemoteSourceActivatorDto> ToDto(
        this RepeatedField<OutboundChannelRemoteSourceActivator> parameters)
    {
        return parameters.Select(p => p.ToDto()).ToList();
    }

    public static List<OutboundChannelRemoteSourceActivatorDto> ToDto(
        this RepeatedField<OutputDeviceChannelRemoteSourceActivator> parameters)
    {
        return parameters.Select(p => p.ToDto()).ToList();
    }

    public static OutboundChannelRemoteSourceActivator ToProto(
        this OutboundChannelRemoteSourceActivatorDto association)
    {
        // RemoteChannel is a message field and is assigned directly, but Activators is a repeated
        // field without a setter, so it is filled through the collection initializer.
        return new OutboundChannelRemoteSourceActivator
        {
            RemoteChannel = association.RemoteChannel.ToProto(),
            AppliedDbLevel = association.AppliedDbLevel,
            Activators = { association.Activators.ToProto() }
        };
    }

    public static RepeatedField<OutboundChannelRemoteSourceActivator> ToProto(
        this List<OutboundChannelRemoteSourceActivatorDto> parameters)
    {
        // Collects converted items into a new RepeatedField, since the DTO list cannot be assigned
        // to a proto repeated field directly.
        var a = new RepeatedField<OutboundChannelRemoteSourceActivator>();
        foreach (var p in parameters.Select(p => p.ToProto()))
        {
            a.Add(p);
        }

        return a;
    }
}
