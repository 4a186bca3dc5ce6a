// CoreStandIn: the channel reads and statistics reset of the stand-in core's DiagnosticService.
// The channels are those of the running configuration; as no audio moves here, none has been read
// or written and a channel's buffer holds no samples. See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class DiagnosticServiceImpl
{
    public override Task<GetAudioChannelsResponse> GetAudioChannels(GetAudioChannelsRequest request, ServerCallContext context)
    {
        var response = new GetAudioChannelsResponse { UserData = request.UserData };
        lock (state.Gate)
            response.AudioChannelParams.AddRange(state.Configuration.AudioChannels.Where(c => c.AudioChannel != null)
                .Select((c, index) => new AudioChannelParameters { AudioChannel = c.AudioChannel.Clone(), IsEnabled = true, ChannelArrayIndex = index }));
        return Task.FromResult(response);
    }

    /// <summary>A held channel's buffer is empty; a channel the core doesn't hold is not found.</summary>
    public override Task<GetAudioChannelBufferResponse> GetAudioChannelBuffer(GetAudioChannelBufferRequest request, ServerCallContext context)
    {
        var wanted = request.AudioChannel ?? new AudioChannel();
        bool held;
        lock (state.Gate)
            held = state.Configuration.AudioChannels.Any(c => c.AudioChannel is { } channel && channel.EntityType == wanted.EntityType
                && channel.SessionId == wanted.SessionId && channel.ChannelIndex == wanted.ChannelIndex);
        if (!held)
            throw new RpcException(new Status(StatusCode.NotFound, $"This core has no {wanted.EntityType} channel {wanted.ChannelIndex} of session {wanted.SessionId}."));
        return Task.FromResult(new GetAudioChannelBufferResponse { UserData = request.UserData });
    }

    /// <summary>Each stream asked for is reset when the core holds it.</summary>
    public override Task<ResetStreamStatisticsResponse> ResetStreamStatistics(ResetStreamStatisticsRequest request, ServerCallContext context)
    {
        var response = new ResetStreamStatisticsResponse { UserData = request.UserData, ResetUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        lock (state.Gate)
        {
            var configuration = state.Configuration;
            response.Status.AddRange(request.Targets.Select(t => Held.Audio(t.Kind switch
            {
                StreamKind.Inbound => configuration.InboundStreams.Any(s => s.SessionId == t.SessionId),
                StreamKind.Outbound => configuration.OutboundStreams.Any(s => s.SessionId == t.SessionId),
                StreamKind.PacketForwarding => configuration.PacketForwardingStreams.Any(s => s.SessionId == t.SessionId),
                StreamKind.StreamRouting => configuration.StreamRoutingIncomingStreams.Any(s => s.StreamId == t.SessionId)
                    || configuration.StreamRoutingOutgoingStreams.Any(s => s.StreamId == t.SessionId),
                _ => false,
            })));
        }
        return Task.FromResult(response);
    }
}
