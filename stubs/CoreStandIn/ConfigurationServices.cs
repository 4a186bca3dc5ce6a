// CoreStandIn: the add, get and remove calls of the stand-in core's configuration services. Each
// works on the running configuration the stand-in holds (CoreState.Configuration), so what is
// added one item at a time and what a full configuration brought are read back alike. Adding an
// item whose key is already held replaces it; removing or updating one that isn't held fails.
// See Program.cs.
using System.Security.Cryptography;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>Keyed add, replace and remove on one repeated field of the running configuration.</summary>
internal static class Held
{
    public static IEnumerable<bool> Put<T, TKey>(RepeatedField<T> held, IEnumerable<T> items, Func<T, TKey> key) where T : class
    {
        var done = new List<bool>();
        foreach (var item in items)
        {
            var at = IndexOf(held, key, key(item));
            if (at >= 0) held[at] = item;
            else held.Add(item);
            done.Add(true);
        }
        return done;
    }

    public static IEnumerable<bool> Replace<T, TKey>(RepeatedField<T> held, IEnumerable<T> items, Func<T, TKey> key) where T : class =>
        items.Select(item =>
        {
            var at = IndexOf(held, key, key(item));
            if (at >= 0) held[at] = item;
            return at >= 0;
        }).ToList();

    public static IEnumerable<bool> Remove<T, TKey>(RepeatedField<T> held, IEnumerable<TKey> keys, Func<T, TKey> key) where T : class =>
        keys.Select(k =>
        {
            var at = IndexOf(held, key, k);
            if (at >= 0) held.RemoveAt(at);
            return at >= 0;
        }).ToList();

    public static AudioActionStatus Audio(bool done) => done ? AudioActionStatus.Success : AudioActionStatus.Fail;

    private static int IndexOf<T, TKey>(RepeatedField<T> held, Func<T, TKey> key, TKey wanted)
    {
        for (var i = 0; i < held.Count; i++)
            if (EqualityComparer<TKey>.Default.Equals(key(held[i]), wanted))
                return i;
        return -1;
    }
}

public sealed partial class PartyLineServiceImpl(CoreState state) : PartyLineService.PartyLineServiceBase
{
    public override Task<AddPartyLinesResponse> AddPartyLines(AddPartyLinesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddPartyLinesResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.PartyLines, request.Partylines.Select(p => p.Clone()), p => p.PartyLineId).Select(Held.Audio) } });
    }

    public override Task<UpdatePartyLinesResponse> UpdatePartyLines(UpdatePartyLinesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new UpdatePartyLinesResponse { UserData = request.UserData,
                Status = { Held.Replace(state.Configuration.PartyLines, request.Partylines.Select(p => p.Clone()), p => p.PartyLineId).Select(Held.Audio) } });
    }

    public override Task<RemovePartyLinesResponse> RemovePartyLines(RemovePartyLinesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var response = new RemovePartyLinesResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.PartyLines, request.PartyLineId, p => p.PartyLineId).Select(Held.Audio) } };
            state.PartyLineMembers.RemoveAll(m => request.PartyLineId.Contains(m.PartyLineId));
            return Task.FromResult(response);
        }
    }

    public override Task<GetPartyLineResponse> GetPartyLine(GetPartyLineRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var line = state.Configuration.PartyLines.FirstOrDefault(p => p.PartyLineId == request.PartyLineId)
                ?? throw new RpcException(new Status(StatusCode.NotFound, $"No party line {request.PartyLineId}."));
            return Task.FromResult(new GetPartyLineResponse { UserData = request.UserData, Partyline = line.Clone() });
        }
    }

    public override Task<GetPartyLinesResponse> GetPartyLines(GetPartyLinesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetPartyLinesResponse { UserData = request.UserData, Partylines = { state.Configuration.PartyLines.Select(p => p.Clone()) } });
    }

    /// <summary>A member joins a party line that is held; its talk and listen channels are kept as sent.</summary>
    public override Task<JoinPartyLineResponse> JoinPartyLine(JoinPartyLineRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var known = state.Configuration.PartyLines.Any(p => p.PartyLineId == request.PartyLineId);
            if (known)
                state.PartyLineMembers.Add(request.Clone());
            return Task.FromResult(new JoinPartyLineResponse { UserData = request.UserData, Status = Held.Audio(known) });
        }
    }

    public override Task<LeavePartyLineResponse> LeavePartyLine(LeavePartyLineRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var left = state.PartyLineMembers.RemoveAll(m => m.PartyLineId == request.PartyLineId
                && Equals(m.TalkChannel, request.TalkChannel) && Equals(m.ListenChannel, request.ListenChannel));
            return Task.FromResult(new LeavePartyLineResponse { UserData = request.UserData, Status = Held.Audio(left > 0) });
        }
    }

    public override Task<GetPartyLineMembersResponse> GetPartyLineMembers(GetPartyLineMembersRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var members = state.PartyLineMembers.Where(m => m.PartyLineId == request.PartyLineId).ToList();
            return Task.FromResult(new GetPartyLineMembersResponse
            {
                UserData = request.UserData,
                Listeners = { members.Where(m => m.ListenChannel != null).Select(m => m.ListenChannel.Clone()) },
                Talkers = { members.Where(m => m.TalkChannel != null).Select(m => m.TalkChannel.Clone()) },
            });
        }
    }
}

public sealed partial class PanelServiceImpl(CoreState state) : PanelService.PanelServiceBase
{
    public override Task<SetPanelConfigurationResponse> SetPanelConfiguration(SetPanelConfigurationRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new SetPanelConfigurationResponse { UserData = request.UserData,
                Status = Held.Audio(Held.Put(state.Configuration.Panels, [request.PanelConfiguration.Clone()], p => p.PanelId).Single()) });
    }

    public override Task<SetPanelConfigurationsResponse> SetPanelConfigurations(SetPanelConfigurationsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new SetPanelConfigurationsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.Panels, request.PanelConfiguration.Select(p => p.Clone()), p => p.PanelId).Select(Held.Audio) } });
    }

    public override Task<RemovePanelConfigurationsResponse> RemovePanelConfigurations(RemovePanelConfigurationsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemovePanelConfigurationsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.Panels, request.PanelIds, p => p.PanelId).Select(Held.Audio) } });
    }

    public override Task<GetPanelConfigurationResponse> GetPanelConfiguration(GetPanelConfigurationRequest request, ServerCallContext context) =>
        Task.FromResult(new GetPanelConfigurationResponse { UserData = request.UserData, PanelConfiguration = Find(p => p.PanelId == request.PanelId, request.PanelId.ToString()) });

    public override Task<GetPanelConfigurationByNameResponse> GetPanelConfigurationByName(GetPanelConfigurationByNameRequest request, ServerCallContext context) =>
        Task.FromResult(new GetPanelConfigurationByNameResponse { UserData = request.UserData, PanelConfiguration = Find(p => p.PanelName == request.PanelName, request.PanelName) });

    public override Task<GetPanelConfigurationsResponse> GetPanelConfigurations(GetPanelConfigurationsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetPanelConfigurationsResponse { UserData = request.UserData, PanelConfiguration = { state.Configuration.Panels.Select(p => p.Clone()) } });
    }

    private PanelConfiguration Find(Func<PanelConfiguration, bool> match, string name)
    {
        lock (state.Gate)
            return state.Configuration.Panels.FirstOrDefault(match)?.Clone()
                ?? throw new RpcException(new Status(StatusCode.NotFound, $"No panel {name}."));
    }
}

public sealed partial class OutboundAudioServiceImpl(CoreState state) : OutboundAudioService.OutboundAudioServiceBase
{
    public override Task<AddOutboundAudioStreamsResponse> AddOutboundAudioStreams(AddOutboundAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddOutboundAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.OutboundStreams, request.Streams.Select(s => s.Clone()), s => s.SessionId).Select(Held.Audio) } });
    }

    public override Task<RemoveOutboundAudioStreamsResponse> RemoveOutboundAudioStreams(RemoveOutboundAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveOutboundAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.OutboundStreams, request.SessionIds, s => s.SessionId).Select(Held.Audio) } });
    }

    public override Task<GetOutboundAudioStreamsResponse> GetOutboundAudioStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetOutboundAudioStreamsResponse { Streams = { state.Configuration.OutboundStreams.Select(s => s.Clone()) } });
    }
}

public sealed partial class InboundStreamServiceImpl(CoreState state) : InboundStreamService.InboundStreamServiceBase
{
    public override Task<AddInboundAudioStreamsResponse> AddInboundAudioStreams(AddInboundAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddInboundAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.InboundStreams, request.InboundStreams.Select(s => s.Clone()), s => s.RemoteAddress).Select(Held.Audio) } });
    }

    /// <summary>Inbound streams are named by the remote address they receive from.</summary>
    public override Task<RemoveInboundAudioStreamsResponse> RemoveInboundAudioStream(RemoveInboundAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveInboundAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.InboundStreams, request.RemoteAddresses, s => s.RemoteAddress).Select(Held.Audio) } });
    }

    public override Task<GetInboundAudioStreamsResponse> GetInboundAudioStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetInboundAudioStreamsResponse { InboundStreams = { state.Configuration.InboundStreams.Select(s => s.Clone()) } });
    }
}

/// <summary>The stand-in has no audio hardware: it lists no devices, but keeps the device streams it is sent.</summary>
public sealed partial class InputDeviceAudioServiceImpl(CoreState state) : InputDeviceAudioService.InputDeviceAudioServiceBase
{
    public override Task<AddInputDeviceAudioStreamsResponse> AddInputDeviceAudioStreams(AddInputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddInputDeviceAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.InputDevices, request.InputStreams.Select(s => s.Clone()), s => s.SessionId).Select(Held.Audio) } });
    }

    public override Task<RemoveInputDeviceAudioStreamsResponse> RemoveInputDeviceAudioStreams(RemoveInputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveInputDeviceAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.InputDevices, request.SessionIds, s => s.SessionId).Select(Held.Audio) } });
    }

    public override Task<GetInputDeviceAudioStreamsResponse> GetInputDeviceAudioStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetInputDeviceAudioStreamsResponse { Streams = { state.Configuration.InputDevices.Select(s => s.Clone()) } });
    }

    public override Task<GetInputAudioDevicesResponse> GetInputAudioDevices(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetInputAudioDevicesResponse());
}

/// <summary>The stand-in has no audio hardware: it lists no devices, and reads back the device streams it was sent.</summary>
public sealed partial class OutputDeviceAudioServiceImpl(CoreState state) : OutputDeviceAudioService.OutputDeviceAudioServiceBase
{
    public override Task<GetOutputDeviceAudioStreamsResponse> GetOutputDeviceAudioStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetOutputDeviceAudioStreamsResponse { OutputDeviceAudio = { state.Configuration.OutputDevices.Select(d => d.Clone()) } });
    }

    public override Task<GetOutputAudioDevicesResponse> GetOutputAudioDevices(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetOutputAudioDevicesResponse());
}

public sealed class ToneChannelServiceImpl(CoreState state) : ToneChannelService.ToneChannelServiceBase
{
    public override Task<AddToneChannelsResponse> AddToneChannels(AddToneChannelsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddToneChannelsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.ToneChannels, request.Channels.Select(c => c.Clone()), c => c.SessionId).Select(Held.Audio) } });
    }

    public override Task<RemoveToneChannelsResponse> RemoveToneChannels(RemoveToneChannelsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveToneChannelsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.ToneChannels, request.SessionIds, c => c.SessionId).Select(Held.Audio) } });
    }

    public override Task<AdjustLevelOfToneChannelsResponse> AdjustLevelOfToneChannels(AdjustLevelOfToneChannelsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var response = new AdjustLevelOfToneChannelsResponse { UserData = request.UserData };
            foreach (var level in request.Levels)
            {
                var channel = state.Configuration.ToneChannels.FirstOrDefault(c => c.SessionId == level.SessionId);
                if (channel != null) channel.Gain = level.Gain;
                response.Status.Add(Held.Audio(channel != null));
            }
            return Task.FromResult(response);
        }
    }

    public override Task<GetToneChannelsResponse> GetToneChannels(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetToneChannelsResponse { Streams = { state.Configuration.ToneChannels.Select(c => c.Clone()) } });
    }
}

public sealed partial class AudioFileServiceImpl(CoreState state, MediaState media) : AudioFileService.AudioFileServiceBase
{
    public override Task<AddAudioFilesResponse> AddAudioFiles(AddAudioFilesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddAudioFilesResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.AudioFiles, request.Files.Select(f => f.Clone()), f => f.SessionId).Select(Held.Audio) } });
    }

    public override Task<RemoveAudioFilesResponse> RemoveAudioFiles(RemoveAudioFilesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveAudioFilesResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.AudioFiles, request.SessionIds, f => f.SessionId).Select(Held.Audio) } });
    }

    public override Task<GetAudioFilesResponse> GetAudioFiles(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetAudioFilesResponse { Files = { state.Configuration.AudioFiles.Select(f => f.Clone()) } });
    }
}

public sealed partial class AudioRecordingServiceImpl(CoreState state, MediaState media) : AudioRecordingService.AudioRecordingServiceBase
{
    public override Task<AddAudioRecordingResponse> AddAudioRecording(AddAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddAudioRecordingResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.AudioRecordings, request.Recording.Select(r => r.Clone()), r => r.RecordingId).Select(Held.Audio) } });
    }

    public override Task<RemoveAudioRecordingResponse> RemoveAudioRecording(RemoveAudioRecordingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveAudioRecordingResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.AudioRecordings, request.RecordingId, r => r.RecordingId).Select(Held.Audio) } });
    }

    public override Task<GetActiveAudioRecordingsResponse> GetActiveAudioRecordings(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetActiveAudioRecordingsResponse { Recordings = { state.Configuration.AudioRecordings.Select(r => r.Clone()) } });
    }
}

public sealed partial class SipUserAgentServiceImpl(CoreState state) : SipUserAgentService.SipUserAgentServiceBase
{
    public override Task<AddSipAccountsResponse> AddSipAccounts(AddSipAccountsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddSipAccountsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.SipAccounts, request.Accounts.Select(a => a.Clone()), a => a.SessionId).Select(Held.Audio) } });
    }

    public override Task<RemoveSipAccountsResponse> RemoveSipAccount(RemoveSipAccountsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveSipAccountsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.SipAccounts, request.SessionIds, a => a.SessionId).Select(Held.Audio) } });
    }

    public override Task<GetSipAccountsResponse> GetSipAccounts(GetSipAccountsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetSipAccountsResponse { UserData = request.UserData, Accounts = { state.Configuration.SipAccounts.Select(a => a.Clone()) } });
    }
}

public sealed class StreamRoutingServiceImpl(CoreState state) : StreamRoutingService.StreamRoutingServiceBase
{
    public override Task<AddIncomingStreamsResponse> AddIncomingStreams(AddIncomingStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddIncomingStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.StreamRoutingIncomingStreams, request.Streams.Select(s => s.Clone()), s => s.StreamId).Select(Held.Audio) } });
    }

    public override Task<RemoveIncomingStreamsResponse> RemoveIncomingStreams(RemoveIncomingStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveIncomingStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.StreamRoutingIncomingStreams, request.StreamIds, s => s.StreamId).Select(Held.Audio) } });
    }

    public override Task<GetIncomingStreamsResponse> GetIncomingStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetIncomingStreamsResponse { Streams = { state.Configuration.StreamRoutingIncomingStreams.Select(s => s.Clone()) } });
    }

    public override Task<AddOutgoingStreamsResponse> AddOutgoingStreams(AddOutgoingStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddOutgoingStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.StreamRoutingOutgoingStreams, request.Streams.Select(s => s.Clone()), s => s.StreamId).Select(Held.Audio) } });
    }

    public override Task<RemoveOutgoingStreamsResponse> RemoveOutgoingStreams(RemoveOutgoingStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveOutgoingStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.StreamRoutingOutgoingStreams, request.StreamIds, s => s.StreamId).Select(Held.Audio) } });
    }

    public override Task<GetOutgoingStreamsResponse> GetOutgoingStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetOutgoingStreamsResponse { Streams = { state.Configuration.StreamRoutingOutgoingStreams.Select(s => s.Clone()) } });
    }

    /// <summary>A mapping is named by its two ends; mapping them again sets its gain.</summary>
    public override Task<ConfigureStreamRoutingResponse> ConfigureStreamRouting(ConfigureStreamRoutingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new ConfigureStreamRoutingResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.StreamRoutingMappings, request.Mappings.Select(m => m.Clone()),
                    m => (m.IncomingStreamId, m.IncomingChannelIndex, m.OutgoingStreamId, m.OutgoingChannelIndex)).Select(Held.Audio) } });
    }

    public override Task<GetStreamRoutingResponse> GetStreamRouting(GetStreamRoutingRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetStreamRoutingResponse { UserData = request.UserData,
                Mappings = { state.Configuration.StreamRoutingMappings.Where(m => m.OutgoingStreamId == request.OutgoingStreamId).Select(m => m.Clone()) } });
    }
}

public sealed class PacketForwardingServiceImpl(CoreState state) : PacketForwardingService.PacketForwardingServiceBase
{
    public override Task<AddPacketForwardingStreamsResponse> AddPacketForwardingStreams(AddPacketForwardingStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddPacketForwardingStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.PacketForwardingStreams, request.PacketForwardingStreams.Select(s => s.Clone()), s => s.SessionId).Select(Held.Audio) } });
    }

    public override Task<RemovePacketForwardingStreamsResponse> RemovePacketForwardingStream(RemovePacketForwardingStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemovePacketForwardingStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.PacketForwardingStreams, request.SessionIds, s => s.SessionId).Select(Held.Audio) } });
    }

    public override Task<GetPacketForwardingStreamsResponse> GetPacketForwardingStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetPacketForwardingStreamsResponse { PacketForwardingStreams = { state.Configuration.PacketForwardingStreams.Select(s => s.Clone()) } });
    }
}

public sealed partial class AutomationServiceImpl(CoreState state) : AutomationService.AutomationServiceBase
{
    private static AutomationActionStatus Status(bool done) => done ? AutomationActionStatus.Success : AutomationActionStatus.Fail;

    /// <summary>A rule sent without an id is given the next free one; the ids are returned in order.</summary>
    public override Task<AddAutomationRulesResponse> AddAutomationRules(AddAutomationRulesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var response = new AddAutomationRulesResponse { UserData = request.UserData };
            foreach (var sent in request.Rules)
            {
                var rule = sent.Clone();
                if (rule.RuleId == 0)
                    rule.RuleId = state.Configuration.AutomationRules.Select(r => r.RuleId).DefaultIfEmpty(0u).Max() + 1;
                Held.Put(state.Configuration.AutomationRules, [rule], r => r.RuleId);
                response.Status.Add(AutomationActionStatus.Success);
                response.AssignedRuleIds.Add(rule.RuleId);
            }
            return Task.FromResult(response);
        }
    }

    public override Task<UpdateAutomationRulesResponse> UpdateAutomationRules(UpdateAutomationRulesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new UpdateAutomationRulesResponse { UserData = request.UserData,
                Status = { Held.Replace(state.Configuration.AutomationRules, request.Rules.Select(r => r.Clone()), r => r.RuleId).Select(Status) } });
    }

    public override Task<RemoveAutomationRulesResponse> RemoveAutomationRules(RemoveAutomationRulesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveAutomationRulesResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.AutomationRules, request.RuleIds, r => r.RuleId).Select(Status) } });
    }

    public override Task<GetAutomationRulesResponse> GetAutomationRules(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetAutomationRulesResponse { Rules = { state.Configuration.AutomationRules.Select(r => r.Clone()) } });
    }

    public override Task<GetAutomationRuleResponse> GetAutomationRule(GetAutomationRuleRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var rule = state.Configuration.AutomationRules.FirstOrDefault(r => r.RuleId == request.RuleId)
                ?? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, $"No automation rule {request.RuleId}."));
            return Task.FromResult(new GetAutomationRuleResponse { UserData = request.UserData, Rule = rule.Clone() });
        }
    }
}

public sealed class ChannelServiceImpl(CoreState state) : ChannelService.ChannelServiceBase
{
    /// <summary>A label is kept per channel: setting one again replaces it.</summary>
    public override Task<SetChannelLabelsResponse> SetChannelLabels(SetChannelLabelsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new SetChannelLabelsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.AudioChannels, request.Channels.Select(c => c.Clone()),
                    c => (c.AudioChannel?.EntityType, c.AudioChannel?.SessionId, c.AudioChannel?.ChannelIndex))
                    .Select(done => done ? ChannelActionStatus.Success : ChannelActionStatus.Fail) } });
    }

    public override Task<GetChannelLabelsResponse> GetChannelLabels(GetChannelLabelsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetChannelLabelsResponse { UserData = request.UserData, Channels = { state.Configuration.AudioChannels.Select(c => c.Clone()) } });
    }
}

public sealed class DuplexStreamServiceImpl(CoreState state) : DuplexStreamService.DuplexStreamServiceBase
{
    public override Task<GetDuplexStreamsResponse> GetDuplexStreams(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetDuplexStreamsResponse { Streams = { state.Configuration.DuplexStreams.Select(s => s.Clone()) } });
    }
}

/// <summary>
/// The web panel's users and roles. A new user has no password yet: it gets a reset token to set
/// one with, as the panel expects.
/// </summary>
public sealed partial class WebUserServiceImpl(CoreState state) : WebUserService.WebUserServiceBase
{
    private static WebUserActionStatus Status(bool done) => done ? WebUserActionStatus.Success : WebUserActionStatus.Fail;

    public override Task<CreateWebUserResponse> CreateUser(CreateWebUserRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            if (string.IsNullOrEmpty(request.UserId) || state.Configuration.PanelUsers.Any(u => u.UserId == request.UserId))
                return Task.FromResult(new CreateWebUserResponse { UserData = request.UserData, Status = WebUserActionStatus.Invalid,
                    Error = $"A user named '{request.UserId}' can't be created." });

            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            state.Configuration.PanelUsers.Add(new WebUser
            {
                UserId = request.UserId,
                PasswordIsReset = true,
                ResetToken = token,
                CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            });
            return Task.FromResult(new CreateWebUserResponse { UserData = request.UserData, Status = WebUserActionStatus.Success, ResetToken = token });
        }
    }

    public override Task<UpdateWebUserResponse> UpdateUser(UpdateWebUserRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var user = state.Configuration.PanelUsers.FirstOrDefault(u => u.UserId == request.UserId);
            if (user != null)
            {
                user.RoleIds.Clear();
                user.RoleIds.AddRange(request.RoleIds);
                user.ForcedRoleId = request.ForcedRoleId;
                user.AllowEmptyPassword = request.AllowEmptyPassword;
                user.DefaultRoleId = request.DefaultRoleId;
            }
            return Task.FromResult(new UpdateWebUserResponse { UserData = request.UserData, Status = Status(user != null) });
        }
    }

    public override Task<DeleteWebUserResponse> DeleteUser(DeleteWebUserRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new DeleteWebUserResponse { UserData = request.UserData,
                Status = Status(Held.Remove(state.Configuration.PanelUsers, [request.UserId], u => u.UserId).Single()) });
    }

    public override Task<GetWebUsersResponse> GetUsers(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetWebUsersResponse { Users = { state.Configuration.PanelUsers.Select(u => u.Clone()) } });
    }

    public override Task<SetWebRolesResponse> SetRoles(SetWebRolesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            Held.Put(state.Configuration.PanelRoles, request.Roles.Select(r => r.Clone()), r => r.RoleId);
            return Task.FromResult(new SetWebRolesResponse { UserData = request.UserData, Status = WebUserActionStatus.Success });
        }
    }

    public override Task<RemoveWebRolesResponse> RemoveRoles(RemoveWebRolesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveWebRolesResponse { UserData = request.UserData,
                Status = Status(Held.Remove(state.Configuration.PanelRoles, request.RoleIds, r => r.RoleId).All(done => done)) });
    }

    public override Task<GetWebRolesResponse> GetRoles(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetWebRolesResponse { Roles = { state.Configuration.PanelRoles.Select(r => r.Clone()) } });
    }
}
