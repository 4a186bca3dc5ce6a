// CoreStandIn: the stand-in core's output device streams and the remote channels routed to them
// (kept in the running configuration), their activators, and the input and output master volumes.
// It has no audio devices: a request that names no streams adds none, and the volumes are only
// held. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class CoreState
{
    /// <summary>The master volumes last set, in dB.</summary>
    public int InputMasterDbLevel { get; set; }

    public int OutputMasterDbLevel { get; set; }
}

public sealed partial class OutputDeviceAudioServiceImpl
{
    private static OutputDeviceActionStatus Status(bool done) => done ? OutputDeviceActionStatus.Success : OutputDeviceActionStatus.Fail;

    private static ((EntityType, uint, int), int, int) Key(RemoteChannelToOutputDeviceAudio a) =>
        (Channels.Key(a.AudioChannel), a.DeviceId, a.OutputDeviceChannelsIndex);

    private bool IsHeld(int deviceId) => state.Configuration.OutputDevices.Any(d => d.DeviceId == deviceId);

    public override Task<AddOutputDeviceAudioStreamsResponse> AddOutputDeviceAudioStreams(AddOutputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddOutputDeviceAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Put(state.Configuration.OutputDevices, request.OutputDevices.Select(d => d.Clone()), d => d.DeviceId).Select(Status) } });
    }

    /// <summary>A removed stream takes the remote channels routed to it along.</summary>
    public override Task<RemoveOutputDeviceAudioStreamsResponse> RemoveOutputDeviceAudioStreams(RemoveOutputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var response = new RemoveOutputDeviceAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.OutputDevices, request.Devices.Select(d => d.DeviceId), d => d.DeviceId).Select(Status) } };
            var routed = state.Configuration.RemoteToOutputChannelAssociations;
            foreach (var gone in routed.Where(a => !IsHeld(a.DeviceId)).ToList())
                routed.Remove(gone);
            return Task.FromResult(response);
        }
    }

    /// <summary>A remote channel is routed to a channel of a held stream; routing it again replaces it.</summary>
    public override Task<AddRemoteChannelsToOutputDeviceAudioStreamsResponse> AddRemoteChannelsToOutputDeviceAudioStreams(AddRemoteChannelsToOutputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AddRemoteChannelsToOutputDeviceAudioStreamsResponse { UserData = request.UserData,
                Status = { request.ChannelAssociations.Select(a => Status(IsHeld(a.DeviceId) && Held.Put(state.Configuration.RemoteToOutputChannelAssociations, [a.Clone()], Key).Single())) } });
    }

    public override Task<RemoveRemoteChannelFromOutputDeviceAudioStreamsResponse> RemoveRemoteChannelFromOutputDeviceAudioStreams(RemoveRemoteChannelFromOutputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new RemoveRemoteChannelFromOutputDeviceAudioStreamsResponse { UserData = request.UserData,
                Status = { Held.Remove(state.Configuration.RemoteToOutputChannelAssociations,
                    request.ChannelAssociations.Select(r => (Channels.Key(r.AudioChannel), r.DeviceId, r.OutputDeviceChannelsIndex)), Key).Select(Status) } });
    }

    public override Task<AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsResponse> AdjustLevelOfRemoteChannelToOutputDeviceAudioStreams(AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            var response = new AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsResponse { UserData = request.UserData };
            foreach (var level in request.LevelAdjust)
            {
                var routed = state.Configuration.RemoteToOutputChannelAssociations.FirstOrDefault(a => Key(a) == Key(level));
                if (routed != null) routed.Gain = level.Gain;
                response.Status.Add(Status(routed != null));
            }
            return Task.FromResult(response);
        }
    }

    private List<OutputDeviceAudioStreams> Streams()
    {
        lock (state.Gate)
            return state.Configuration.OutputDevices.Select(d => new OutputDeviceAudioStreams
            {
                DeviceId = d.DeviceId, OutChannels = d.OutChannels, SampleRate = d.SampleRate, StreamName = d.StreamName,
                ChannelAssociations = { state.Configuration.RemoteToOutputChannelAssociations.Where(a => a.DeviceId == d.DeviceId).Select(a => a.Clone()) },
            }).ToList();
    }

    public override Task<GetRemoteChannelsToOutputDeviceAudioStreamsResponse> GetRemoteChannelsToOutputDeviceAudioStreams(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetRemoteChannelsToOutputDeviceAudioStreamsResponse { DeviceStreams = { Streams() } });

    public override Task<GetRemoteChannelsToOutputDeviceAudioStreamResponse> GetRemoteChannelsToOutputDeviceAudioStream(Int32Value request, ServerCallContext context) =>
        Task.FromResult(new GetRemoteChannelsToOutputDeviceAudioStreamResponse { DeviceStream = Streams().FirstOrDefault(s => s.DeviceId == request.Value)
            ?? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, $"No output device stream {request.Value}.")) });

    /// <summary>One activator per held stream: its channels and the remote channels routed to each, at their gain, with their activators.</summary>
    private Dictionary<int, OutputDeviceAudioActivator> Activators() =>
        Streams().ToDictionary(s => s.DeviceId, s => new OutputDeviceAudioActivator
        {
            DeviceId = s.DeviceId,
            ChannelActivators =
            {
                s.ChannelAssociations.GroupBy(a => a.OutputDeviceChannelsIndex).OrderBy(g => g.Key).Select(g => new OutputDeviceChannelActivator
                {
                    ChannelIndex = g.Key,
                    RemoteSources = { g.Select(a => new OutputDeviceChannelRemoteSourceActivator { RemoteChannel = a.AudioChannel, AppliedDbLevel = a.Gain, Activators = { a.Activators } }) },
                }),
            },
        });

    public override Task<GetOutputDeviceAudioActivatorsResponse> GetOutputDeviceAudioActivators(GetOutputDeviceAudioActivatorsRequest request, ServerCallContext context) =>
        Task.FromResult(new GetOutputDeviceAudioActivatorsResponse { UserData = request.UserData, Activators = { Activators().Values } });

    public override Task StreamOutputDeviceAudioActivators(GetOutputDeviceAudioActivatorsRequest request, IServerStreamWriter<StreamOutputDeviceAudioActivatorsResponse> responseStream, ServerCallContext context) =>
        Follow.Changes(context, Activators, (change, activator) => responseStream.WriteAsync(new StreamOutputDeviceAudioActivatorsResponse { ChangeType = change, Activator = activator }));

    /// <summary>The level is held and answered back; no device plays it.</summary>
    public override Task<AdjustOutputMasterVolumeResponse> AdjustOutputMasterVolume(AdjustOutputMasterVolumeRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AdjustOutputMasterVolumeResponse { UserData = request.UserData, DbLevel = state.OutputMasterDbLevel = request.DbLevel });
    }
}

public sealed partial class InputDeviceAudioServiceImpl
{
    /// <summary>The level is held and answered back; no device captures with it.</summary>
    public override Task<AdjustInputMasterVolumeResponse> AdjustInputMasterVolume(AdjustInputMasterVolumeRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new AdjustInputMasterVolumeResponse { UserData = request.UserData, DbLevel = state.InputMasterDbLevel = request.DbLevel });
    }
}
