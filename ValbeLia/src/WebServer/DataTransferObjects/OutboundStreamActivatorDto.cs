/*
 * Converts outbound stream activators, each a remote address plus its per-channel activators,
 * between protobuf and DTO form. The address goes through its own ToDto and ToProto, and the
 * channel list through the channel-activator extensions. The list overloads here work on plain
 * List on both sides, rather than on RepeatedField.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class OutboundStreamActivatorDto
{
    public RemoteAddressDto Address { get; set; } = new();

    public List<OutboundChannelActivatorDto> ChannelActivators { get; set; } = new();
}

public static class OutboundStreamActivatorDtoExtensions
{
    public static List<OutboundStreamActivatorDto> ToDto(this List<OutboundStreamActivator> activators)
    {
        return activators.Select(a => a.ToDto()).ToList();
    }

    public static OutboundStreamActivatorDto ToDto(this OutboundStreamActivator activator)
    {
        // The proto's ChannelActivators repeated field uses the RepeatedField overload of ToDto
        // defined with the channel-activator extensions.
        var dto = new OutboundStreamActivatorDto
        {
            Address = activator.Address.ToDto(),
            ChannelActivators = activator.ChannelActivators.ToDto()
        };

        return dto;
    }

    public static List<OutboundStreamActivator> ToProto(this List<OutboundStreamActivatorDto> activators)
    {
        return activators.Select(a => a.ToProto()).ToList();
    }

    public static OutboundStreamActivator ToProto(this OutboundStreamActivatorDto activator)
    {
        // Address is assigned directly, while ChannelActivators, a repeated field, is filled
        // through a collection initializer.
        var proto = new OutboundStreamActivator
        {
            Address = activator.Address.ToProto(),
            ChannelActivators = { activator.ChannelActivators.ToProto() }
        };

        return proto;
    }
}
