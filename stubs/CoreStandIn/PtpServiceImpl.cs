// CoreStandIn: the stand-in core's PtpService. The stand-in follows no PTP clock, so it reports
// itself unsynchronised, with no master, in the domain of the settings it was last sent. See Program.cs.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class PtpServiceImpl(CoreState state) : PtpService.PtpServiceBase
{
    private static readonly TimeSpan StatusInterval = TimeSpan.FromSeconds(1);

    private PtpStatusResponse Status()
    {
        lock (state.Gate)
            return new PtpStatusResponse { Synced = false, Domain = (uint)state.Settings.Domain, SampleTimeUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
    }

    public override Task<PtpStatusResponse> GetPtpStatus(Empty request, ServerCallContext context) => Task.FromResult(Status());

    public override async Task StreamPtpStatus(Empty request, IServerStreamWriter<PtpStatusResponse> responseStream, ServerCallContext context)
    {
        var token = context.CancellationToken;
        try
        {
            while (!token.IsCancellationRequested)
            {
                await responseStream.WriteAsync(Status(), token);
                await Task.Delay(StatusInterval, token);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
