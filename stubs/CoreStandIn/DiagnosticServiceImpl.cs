// CoreStandIn: the stand-in core's DiagnosticService - its own log, the levels of the channels it
// was sent (silence: it moves no audio) and the media clocks of the streams it holds, counted from
// this machine's clock at each stream's sample rate. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed partial class DiagnosticServiceImpl(CoreState state, CoreLog log) : DiagnosticService.DiagnosticServiceBase
{
    private static readonly TimeSpan LevelsInterval = TimeSpan.FromMilliseconds(250);
    private const int DefaultSampleRate = 48000;

    /// <summary>Kept entries at or above the asked severity, then the new ones, until the caller cancels.</summary>
    public override async Task StreamLogs(StreamLogsRequest request, IServerStreamWriter<StreamLogsResponse> responseStream, ServerCallContext context)
    {
        var (kept, next, stop) = log.Follow();
        using (stop)
        {
            try
            {
                foreach (var entry in kept.Where(e => e.Severity >= request.MinSeverity))
                    await responseStream.WriteAsync(entry, context.CancellationToken);
                await foreach (var entry in next.ReadAllAsync(context.CancellationToken))
                    if (entry.Severity >= request.MinSeverity)
                        await responseStream.WriteAsync(entry, context.CancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    /// <summary>The channels of the running configuration, each at silence, four times a second.</summary>
    public override async Task StreamAudioDbLevels(Empty request, IServerStreamWriter<StreamAudioDbLevelsResponse> responseStream, ServerCallContext context)
    {
        try
        {
            while (!context.CancellationToken.IsCancellationRequested)
            {
                var frame = new StreamAudioDbLevelsResponse();
                lock (state.Gate)
                    foreach (var labeled in state.Configuration.AudioChannels.Where(c => c.AudioChannel != null))
                    {
                        var channel = labeled.AudioChannel.Clone();
                        channel.CurrentVolume = float.NegativeInfinity;
                        frame.Channel.Add(channel);
                    }
                await responseStream.WriteAsync(frame, context.CancellationToken);
                await Task.Delay(LevelsInterval, context.CancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// One clock a stream held: the samples counted since the Unix epoch at the stream's sample
    /// rate, as the 32-bit media clock of its packets.
    /// </summary>
    public override Task<GetCurrentMediaClocksResponse> GetCurrentMediaClocks(GetCurrentMediaClocksRequest request, ServerCallContext context)
    {
        var nowTicks = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        MediaClock Clock(uint sessionId, int sampleRate, AudioDirection direction) => new()
        {
            SessionId = sessionId,
            Offset = 0,
            CurrentClock = unchecked((uint)(nowTicks * (sampleRate > 0 ? sampleRate : DefaultSampleRate) / 1000)),
            AudioDirection = direction,
        };
        var response = new GetCurrentMediaClocksResponse { UserData = request.UserData };
        lock (state.Gate)
        {
            response.MediaClocks.Add(state.Configuration.InboundStreams.Select(s => Clock(s.SessionId, s.SampleRate, AudioDirection.Inbound)));
            response.MediaClocks.Add(state.Configuration.OutboundStreams.Select(s => Clock(s.SessionId, s.SampleRate, AudioDirection.Outbound)));
        }
        return Task.FromResult(response);
    }
}
