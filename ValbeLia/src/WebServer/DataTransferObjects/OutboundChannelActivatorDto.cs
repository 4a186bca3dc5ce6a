/*
 * Converts outbound channel activators between protobuf messages and DTOs. Both
 * OutboundChannelActivator and OutputDeviceChannelActivator map to the same DTO by copying
 * ChannelIndex and converting RemoteSources through the remote-source extensions. Only
 * OutboundChannelActivator has a ToProto, so converting a DTO back always yields that type. List
 * conversions go element by element and keep order.
 */
using System.Collections.Generic;
using Google.Protobuf.Collections;
using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class OutboundChannelActivatorDto
{
    //the channel index, per stream, that we are sending to.
    public int ChannelIndex { get; set; }

    //
    // All the different sources, that we just asked to send 
    //
    public List<OutboundChannelRemoteSourceActivatorDto> RemoteSources { get; set; } = new();
}

public static class OutboundChannelActivatorDtoExtensions
{
    public static OutboundChannelActivatorDto ToDto(this OutboundChannelActivator association)
    {
        return new OutboundChannelActivatorDto
        {
            ChannelIndex = association.ChannelIndex,
            RemoteSources = association.RemoteSources.ToDto(),
        };
    }

    /// <summary>
    /// The output-device variant copies the same two members, so both proto kinds look identical
    /// once converted.
    /// </summary>
    public static OutboundChannelActivatorDto ToDto(this OutputDeviceChannelActivator association)
    {
        return new OutboundChannelActivatorDto
        {
            ChannelIndex = association.ChannelIndex,
            RemoteSources = association.RemoteSources.ToDto(),
        };
    }

    /// <summary>
    /// Projects each element through the single-item ToDto; an empty field gives an empty list.
    /// </summary>
    public static List<OutboundChannelActivatorDto> ToDto(this RepeatedField<OutboundChannelActivator> parameters)
    {
        return parameters.Select(p => p.ToDto()).ToList();
    }

    public static List<OutboundChannelActivatorDto> ToDto(
        this RepeatedField<OutputDeviceChannelActivator> parameters)
    {
        return parameters.Select(p => p.ToDto()).ToList();
    }

    public static OutboundChannelActivator ToProto(this OutboundChannelActivatorDto association)
    {
        // Protobuf repeated fields have no setter, so RemoteSources is filled with
        // collection-initializer syntax, which adds the converted items to the field the new
        // message already owns.
        return new OutboundChannelActivator
        {
            ChannelIndex = association.ChannelIndex,
            RemoteSources = { association.RemoteSources.ToProto() },
        };
    }

    public static RepeatedField<OutboundChannelActivator> ToProto(this List<OutboundChannelActivatorDto> parameters)
    {
        // Builds a fresh RepeatedField and adds each converted element in order; an empty list
        // yields an empty field.
        var a = new RepeatedField<OutboundChannelActivator>();
        foreach (var p in parameters.Select(p => p.ToProto()))
        {
            a.Add(p);
        }

        return a;
    }
}
