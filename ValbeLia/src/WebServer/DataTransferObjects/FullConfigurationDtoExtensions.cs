/*
 * Converts the core's full-configuration gRPC response into the web server's FullConfigurationDto
 * in one pass. Each repeated section of the response is projected element by element through that
 * element type's own conversion extension. The result is then materialized with ToList, so the DTO
 * holds concrete lists rather than lazy queries over the protobuf message. Automation rules are
 * the one section converted with ToSnapshotDto instead of ToDto.
 */
using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public static class FullConfigurationDtoExtensions
{
    /// <summary>
    /// Name and version are copied as given. Every list keeps the response's order and has one
    /// entry per element, so an empty section gives an empty list. The per-item mapping lives in
    /// each element type's own extension, so a change to how one section is shown belongs there,
    /// not here.
    /// </summary>
    public static FullConfigurationDto ToDto(this GetFullConfigurationResponse response)
    {
        return new FullConfigurationDto
        {
            ConfigurationName        = response.ConfigurationName,
            ConfigurationVersion     = response.ConfigurationVersion,
            ToneChannels             = response.ToneChannels.Select(t => t.ToDto()).ToList(),
            AudioFiles               = response.AudioFiles.Select(f => f.ToDto()).ToList(),
            OutboundStreams          = response.OutboundStreams.Select(s => s.ToDto()).ToList(),
            InboundStreams           = response.InboundStreams.Select(s => s.ToDto()).ToList(),
            InputDevices             = response.InputDevices.Select(d => d.ToDto()).ToList(),
            OutputDevices            = response.OutputDevices.Select(d => d.ToDto()).ToList(),
            RemoteToOutputChannelAssociations = response.RemoteToOutputChannelAssociations.Select(a => a.ToDto()).ToList(),
            OutboundChannelAssociations       = response.OutboundChannelAssociations.Select(a => a.ToDto()).ToList(),
            Panels                   = response.Panels.Select(p => p.ToDto()).ToList(),
            PartyLines               = response.PartyLines.Select(p => p.ToDto()).ToList(),
            AddInboundChannelsToAudioRecordings = response.AddInboundChannelsToAudioRecordings.Select(r => r.ToDto()).ToList(),
            AudioChannels            = response.AudioChannels.Select(c => c.ToDto()).ToList(),
            AudioRecordings          = response.AudioRecordings.Select(r => r.ToDto()).ToList(),
            StreamRoutingIncomingStreams = response.StreamRoutingIncomingStreams.Select(s => s.ToDto()).ToList(),
            StreamRoutingOutgoingStreams = response.StreamRoutingOutgoingStreams.Select(s => s.ToDto()).ToList(),
            StreamRoutingMappings    = response.StreamRoutingMappings.Select(m => m.ToDto()).ToList(),
            PacketForwardingStreams  = response.PacketForwardingStreams.Select(p => p.ToDto()).ToList(),
            AutomationRules          = response.AutomationRules.Select(r => r.ToSnapshotDto()).ToList(),
            SipAccounts              = response.SipAccounts.Select(s => s.ToDto()).ToList(),
            DuplexStreams            = response.DuplexStreams.Select(d => d.ToDto()).ToList(),
        };
    }
}
