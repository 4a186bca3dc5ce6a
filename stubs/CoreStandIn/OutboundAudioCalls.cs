// CoreStandIn: the crosspoints of the stand-in core's outbound streams (source channels feeding a
// stream's channels, with their gain) kept in the running configuration, the activators read from
// them, and the activity of its inbound and outbound streams. It sends and receives no packets, so
// every stream it holds reads as dead. See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>A channel is named by its entity, session and index (as channel labels are).</summary>
internal static class Channels
{
    public static (EntityType, uint, int) Key(AudioChannel? channel) =>
        (channel?.EntityType ?? EntityType.Unknown, channel?.SessionId ?? 0, channel?.ChannelIndex ?? 0);
}

public sealed partial class OutboundAudioServiceImpl
{
    private static ((EntityType, uint, int), (EntityType, uint, int)) Key(AudioStreamChannelAssociation a) =>
        (Channels.Key(a.SourceChannel), Channels.Key(a.DestinationChannel));

    private bool IsHeldStream(AudioStreamChannelAssociation a) =>
        state.Configuration.OutboundStreams.Any(s => s.SessionId == a.DestinationChannel?.SessionId);

    /// <summary>A crosspoint needs an outbound stream the core holds; adding one again sets its gain.</summary>
    public override Task<AddSourceChannelsToOutboundAudioStreamResponse> AddSourceChannelsToOutboundAudioStream(AddSourceChannelsToOutboundAudioStreamRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddSourceChannelsToOutboundAudioStreamResponse { UserData = request.UserData,
                Status = { request.Associations.Select(a => Held.Audio(IsHeldStream(a) && Held.Put(state.Configuration.OutboundChannelAssociations, [a.Clone()], Key).Single())) } });
    }

    public override Task<RemoveSourceChannelsFromOutboundAudioStreamResponse> RemoveSourceChannelsFromOutboundAudioStream(RemoveSourceChannelsFromOutboundAudioStreamRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveSourceChannelsFromOutboundAudioStreamResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.OutboundChannelAssociations, request.Associations.Select(Key), Key).Select(Held.Audio) } });
    }

    public override Task<AdjustLevelOfSourceChannelsToOutboundAudioStreamResponse> AdjustLevelOfSourceChannelsToOutboundAudioStream(AdjustLevelOfSourceChannelsToOutboundAudioStreamRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AdjustLevelOfSourceChannelsToOutboundAudioStreamResponse { UserData = request.UserData,
                Status = { Held.Replace(state.Configuration.OutboundChannelAssociations, request.Associations.Select(a => a.Clone()), Key).Select(Held.Audio) } });
    }

    public override Task<GetOutboundStreamChannelAssociationsResponse> GetOutboundStreamChannelAssociations(GetOutboundStreamChannelAssociationsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetOutboundStreamChannelAssociationsResponse { UserData = request.UserData,
                OutboundChannelAssociations = { state.Configuration.OutboundChannelAssociations.Where(a => a.DestinationChannel?.SessionId == request.SessionId).Select(a => a.Clone()) } });
    }

    /// <summary>
    /// One activator per destination of each held stream: its channels, the sources crosspointed to
    /// each at their gain, and the stream's activators.
    /// </summary>
    private Dictionary<(uint, int), OutboundStreamActivator> Activators()
    {
        lock (state.Gate)
            return state.Configuration.OutboundStreams.SelectMany(stream => stream.DestinationAddresses.Select((address, at) => (Key: (stream.SessionId, at), Activator: new OutboundStreamActivator
            {
                Address = address.Clone(),
                ChannelActivators =
                {
                    state.Configuration.OutboundChannelAssociations.Where(a => a.DestinationChannel?.SessionId == stream.SessionId)
                        .GroupBy(a => a.DestinationChannel.ChannelIndex).OrderBy(g => g.Key)
                        .Select(g => new OutboundChannelActivator
                        {
                            ChannelIndex = g.Key,
                            RemoteSources = { g.Select(a => new OutboundChannelRemoteSourceActivator
                                { RemoteChannel = a.SourceChannel?.Clone(), AppliedDbLevel = (int)Math.Round(a.Gain), Activators = { stream.Activators.Select(x => x.Clone()) } }) },
                        }),
                },
            }))).ToDictionary(p => p.Key, p => p.Activator);
    }

    public override Task<GetOutboundStreamAudioActivatorsResponse> GetOutboundStreamAudioActivators(GetOutboundStreamAudioActivatorsRequest request, ServerCallContext context) =>
        Task.FromResult(new GetOutboundStreamAudioActivatorsResponse { UserData = request.UserData, Activators = { Activators().Values } });

    public override Task StreamOutboundStreamAudioActivators(GetOutboundStreamAudioActivatorsRequest request, IServerStreamWriter<StreamOutboundStreamAudioActivatorsResponse> responseStream, ServerCallContext context) =>
        Follow.Changes(context, Activators, (change, activator) => responseStream.WriteAsync(new StreamOutboundStreamAudioActivatorsResponse { ChangeType = change, Activator = activator }));

    /// <summary>Each destination of the streams asked for (all when none are named), then each change; nothing is sent, so all are dead.</summary>
    public override Task GetOutboundAudioStreamsActivity(GetOutboundAudioStreamActivityRequest request, IServerStreamWriter<GetOutboundAudioStreamsActivityResponse> responseStream, ServerCallContext context) =>
        Follow.Changes(context, () =>
        {
            lock (state.Gate)
                return state.Configuration.OutboundStreams.Where(s => request.SessionIds.Count == 0 || request.SessionIds.Contains((int)s.SessionId))
                    .SelectMany(s => s.DestinationAddresses.Select((address, at) => new GetOutboundAudioStreamsActivityResponse
                    {
                        UserData = request.UserData, RemoteAddress = address.Clone(), SessionId = (int)s.SessionId, DestinationIndex = at,
                        Status = OutboundAudioStreamsActivityStatus.OutboundAudioStreamActivityDead,
                    })).ToDictionary(a => (a.SessionId, a.DestinationIndex));
        }, (change, activity) => change == TypeOfChange.Destroy ? Task.CompletedTask : responseStream.WriteAsync(activity), fromEmpty: true);
}

public sealed partial class InboundStreamServiceImpl
{
    /// <summary>Each held inbound stream, then each one added; nothing is received, so all are dead.</summary>
    public override Task GetInboundAudioStreamsActivity(GetInboundAudioStreamActivityRequest request, IServerStreamWriter<GetInboundAudioStreamsActivityResponse> responseStream, ServerCallContext context) =>
        Follow.Changes(context, () =>
        {
            lock (state.Gate)
                return state.Configuration.InboundStreams.Where(s => s.RemoteAddress != null).DistinctBy(s => s.RemoteAddress).ToDictionary(s => s.RemoteAddress, s => new GetInboundAudioStreamsActivityResponse
                    { UserData = request.UserData, RemoteAddress = s.RemoteAddress.Clone(), Status = InboundAudioStreamsActivityStatus.InboundAudioStreamActivityDead });
        }, (change, activity) => change == TypeOfChange.Destroy ? Task.CompletedTask : responseStream.WriteAsync(activity), fromEmpty: true);
}
