/*
 * Converts audio activators between their protobuf form (StreamActivator) and the web DTO form
 * (AudioActivatorDto), one item or a whole list at a time. Each activator has shared fields
 * (entity type, dB level, seconds active) and at most one activation variant: party line, panel
 * key or system. The protobuf message holds this variant as a oneof. The DTO holds it as three
 * separate nullable properties, so each direction maps one representation onto the other.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using Google.Protobuf.Collections;

namespace ValbeLia.WebServer.DataTransferObjects;

public static class AudioActivatorDtoExtensions
{
    public static List<AudioActivatorDto> ToDto(this RepeatedField<StreamActivator> activators)
    {
        return activators.Select(a => a.ToDto()).ToList();
    }

    public static AudioActivatorDto ToDto(this StreamActivator activator)
    {
        // The shared fields are copied first. Entity type goes through Utilities because the proto
        // and model enums are separate types.
        var dto = new AudioActivatorDto
        {
            Type = Utilities.ProtoEntityTypeToEntityType(activator.Type),
            DbLevel = activator.DbLevel,
            SecondsActive = activator.SecondsActive
        };

        // Only the sub-DTO matching the proto's oneof case is assigned. When the case is None,
        // this switch assigns none of the three activator properties.
        switch (activator.ActivationCase)
        {
            case StreamActivator.ActivationOneofCase.PartyLineActivator:
                dto.PartyLineActivator = new PartyLineActivatorDto
                {
                    PartyLineId = activator.PartyLineActivator.PartyLineId
                };
                break;
            case StreamActivator.ActivationOneofCase.PanelKeyActivator:
                dto.PanelKeyActivator = new PanelKeyActivatorDto
                {
                    PanelId = activator.PanelKeyActivator.PanelId,
                    KeyPosition = activator.PanelKeyActivator.KeyPosition
                };
                break;
            case StreamActivator.ActivationOneofCase.SystemActivator:
                dto.SystemActivator = new SystemActivatorDto
                {
                    StreamKey = activator.SystemActivator.StreamKey
                };
                break;
        }

        return dto;
    }

    public static RepeatedField<StreamActivator> ToProto(this List<AudioActivatorDto> activators)
    {
        var result = new RepeatedField<StreamActivator>();
        // The proto list type is built with Add in a loop, keeping the same order as the input
        // list.
        foreach (var activator in activators.Select(a => a.ToProto()))
        {
            result.Add(activator);
        }
        return result;
    }

    public static StreamActivator ToProto(this AudioActivatorDto activator)
    {
        var protoActivator = new StreamActivator
        {
            Type = Utilities.EntityTypeToProtoEntityType(activator.Type),
            DbLevel = activator.DbLevel,
            SecondsActive = activator.SecondsActive
        };

        // The else-if chain gives precedence when a DTO has several variants filled: party line
        // wins over panel key, and panel key wins over system. The oneof can hold only one, so the
        // others are dropped. With none filled, the proto is left with no activation case.
        if (activator.PartyLineActivator != null)
        {
            protoActivator.PartyLineActivator = new PartyLineActivator
            {
                PartyLineId = activator.PartyLineActivator.PartyLineId
            };
        }
        else if (activator.PanelKeyActivator != null)
        {
            protoActivator.PanelKeyActivator = new PanelKeyActivator
            {
                PanelId = activator.PanelKeyActivator.PanelId,
                KeyPosition = activator.PanelKeyActivator.KeyPosition
            };
        }
        else if (activator.SystemActivator != null)
        {
            protoActivator.SystemActivator = new SystemActivator
            {
                StreamKey = activator.SystemActivator.StreamKey
            };
        }

        return protoActivator;
    }
}
