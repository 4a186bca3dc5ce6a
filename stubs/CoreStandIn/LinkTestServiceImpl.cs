// CoreStandIn: the stand-in core's LinkTestService. For each protocol of the plan (UDP, TCP) the
// destination listens at its endpoint and the source connects to it on the go: a TCP connection
// and a UDP probe, each echoed back; each side reports what it saw (outcome, addresses, connect
// time). It moves no load, so it reports no capacity or sustained phases, and SRT is skipped. The
// reports built from the results are kept in memory. See Program.cs.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class LinkTestServiceImpl(CoreState state, LinkTestReports reports) : LinkTestService.LinkTestServiceBase
{
    private static readonly byte[] Probe = Encoding.ASCII.GetBytes("CoreStandIn link test probe");

    public override async Task RunLinkTest(IAsyncStreamReader<LinkTestCommand> requestStream, IServerStreamWriter<LinkTestUpdate> responseStream,
        ServerCallContext context)
    {
        var token = context.CancellationToken;
        if (!await requestStream.MoveNext(token) || requestStream.Current.CommandCase != LinkTestCommand.CommandOneofCase.Plan)
        {
            await responseStream.WriteAsync(new LinkTestUpdate { Error = new LinkTestError { Message = "The first command must be the plan." } }, token);
            return;
        }
        var plan = requestStream.Current.Plan;
        var steps = plan.Protocols.Select((p, i) => new LinkTestStep { Index = (uint)i, Protocol = p, Listener = LinkTestRole.Destination }).ToList();
        await responseStream.WriteAsync(new LinkTestUpdate { Accepted = new LinkTestAccepted { TestId = plan.TestId, Steps = { steps }, CoreId = state.CoreId } }, token);

        var timeout = TimeSpan.FromSeconds(plan.ConnectTimeoutS == 0 ? 5 : plan.ConnectTimeoutS);
        foreach (var step in steps)
        {
            var listenAt = new IPEndPoint(IPAddress.Parse(string.IsNullOrEmpty(plan.Destination.BindAddress) ? plan.Destination.Address : plan.Destination.BindAddress),
                plan.Destination.Port);
            using var tcp = plan.Role == LinkTestRole.Destination && step.Protocol == LinkTestProtocol.Tcp ? new TcpListener(listenAt) : null;
            using var udp = plan.Role == LinkTestRole.Destination && step.Protocol == LinkTestProtocol.Udp ? new UdpClient(listenAt) : null;
            tcp?.Start();
            await responseStream.WriteAsync(new LinkTestUpdate { Ready = new LinkTestReady { Step = step.Index } }, token);

            if (!await requestStream.MoveNext(token) || requestStream.Current.CommandCase == LinkTestCommand.CommandOneofCase.Cancel)
            {
                await responseStream.WriteAsync(new LinkTestUpdate { Finished = new LinkTestFinished { TestId = plan.TestId, Cancelled = true } }, token);
                return;
            }
            var result = new LinkTestStepResult { TestId = plan.TestId, Role = plan.Role, Step = step };
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(token);
            limit.CancelAfter(timeout);
            try
            {
                if (step.Protocol == LinkTestProtocol.Srt)
                    (result.Outcome, result.Detail) = (LinkTestOutcome.Skipped, "The stand-in core has no SRT.");
                else if (plan.Role == LinkTestRole.Source)
                    await Connect(step.Protocol, plan.Destination, result, limit.Token);
                else
                    await Answer(tcp, udp, result, limit.Token);
            }
            catch (OperationCanceledException) when (!token.IsCancellationRequested)
            {
                result.Outcome = LinkTestOutcome.TimedOut;
            }
            catch (SocketException e)
            {
                (result.Outcome, result.Detail) = (e.SocketErrorCode == SocketError.ConnectionRefused ? LinkTestOutcome.Refused : LinkTestOutcome.Error, e.Message);
            }
            await responseStream.WriteAsync(new LinkTestUpdate { Result = result }, token);
        }
        await responseStream.WriteAsync(new LinkTestUpdate { Finished = new LinkTestFinished { TestId = plan.TestId } }, token);
    }

    /// <summary>The source: connects (TCP) or sends a probe (UDP) and waits for it to come back.</summary>
    private static async Task Connect(LinkTestProtocol protocol, LinkTestEndpoint destination, LinkTestStepResult result, CancellationToken token)
    {
        var watch = Stopwatch.StartNew();
        var buffer = new byte[Probe.Length];
        result.PeerAddress = $"{destination.Address}:{destination.Port}";
        if (protocol == LinkTestProtocol.Tcp)
        {
            using var client = new TcpClient();
            await client.ConnectAsync(destination.Address, destination.Port, token);
            result.ConnectMs = watch.Elapsed.TotalMilliseconds;
            result.LocalAddress = client.Client.LocalEndPoint?.ToString() ?? "";
            await client.GetStream().WriteAsync(Probe, token);
            await client.GetStream().ReadExactlyAsync(buffer, token);
        }
        else
        {
            using var client = new UdpClient(destination.Address, destination.Port);
            result.LocalAddress = client.Client.LocalEndPoint?.ToString() ?? "";
            await client.SendAsync(Probe, token);
            var reply = await client.ReceiveAsync(token);
            result.ConnectMs = watch.Elapsed.TotalMilliseconds;
            result.ObservedPeerAddress = reply.RemoteEndPoint.ToString();
            (result.UdpHeard, result.UdpPeerHeard) = (LinkTestUdpPath.Direct, LinkTestUdpPath.Direct);
        }
        result.Outcome = LinkTestOutcome.Connected;
    }

    /// <summary>The destination: takes the connection or the probe and echoes what it got.</summary>
    private static async Task Answer(TcpListener? tcp, UdpClient? udp, LinkTestStepResult result, CancellationToken token)
    {
        if (tcp != null)
        {
            using var client = await tcp.AcceptTcpClientAsync(token);
            result.LocalAddress = client.Client.LocalEndPoint?.ToString() ?? "";
            result.ObservedPeerAddress = client.Client.RemoteEndPoint?.ToString() ?? "";
            var buffer = new byte[Probe.Length];
            await client.GetStream().ReadExactlyAsync(buffer, token);
            await client.GetStream().WriteAsync(buffer, token);
        }
        else if (udp != null)
        {
            var probe = await udp.ReceiveAsync(token);
            await udp.SendAsync(probe.Buffer, probe.RemoteEndPoint, token);
            result.LocalAddress = udp.Client.LocalEndPoint?.ToString() ?? "";
            result.ObservedPeerAddress = probe.RemoteEndPoint.ToString();
            (result.UdpHeard, result.UdpPeerHeard) = (LinkTestUdpPath.Direct, LinkTestUdpPath.Direct);
        }
        result.Outcome = LinkTestOutcome.Connected;
    }

    /// <summary>One step report a step: connected when both sides say so, else the first side's failure.</summary>
    public override Task<BuildLinkTestReportResponse> BuildLinkTestReport(BuildLinkTestReportRequest request, ServerCallContext context)
    {
        var report = new LinkTestReport
        {
            TestId = request.Plan.TestId, CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            Source = request.Plan.Source, Destination = request.Plan.Destination,
        };
        foreach (var step in request.SourceResults.Concat(request.DestinationResults).Select(r => r.Step).DistinctBy(s => s.Index))
        {
            var source = request.SourceResults.FirstOrDefault(r => r.Step.Index == step.Index);
            var destination = request.DestinationResults.FirstOrDefault(r => r.Step.Index == step.Index);
            var sourceOutcome = source?.Outcome ?? LinkTestOutcome.Unspecified;
            var destinationOutcome = destination?.Outcome ?? LinkTestOutcome.Unspecified;
            report.Steps.Add(new LinkTestStepReport
            {
                Step = step, SourceOutcome = sourceOutcome, DestinationOutcome = destinationOutcome,
                SourceDetail = source?.Detail ?? "", DestinationDetail = destination?.Detail ?? "",
                Outcome = sourceOutcome != LinkTestOutcome.Connected ? sourceOutcome : destinationOutcome,
                UdpToDestination = destination?.UdpHeard ?? LinkTestUdpPath.Unspecified, UdpToSource = source?.UdpHeard ?? LinkTestUdpPath.Unspecified,
            });
        }
        var usable = report.Steps.FirstOrDefault(s => s.Outcome == LinkTestOutcome.Connected);
        report.Recommendation = new LinkTestRecommendation { Usable = usable != null, Protocol = usable?.Step.Protocol ?? LinkTestProtocol.Unspecified, Listener = usable?.Step.Listener ?? LinkTestRole.Unspecified };
        if (request.Save) reports.Add(report);
        return Task.FromResult(new BuildLinkTestReportResponse { Report = report });
    }

    public override Task<GetLinkTestReportsResponse> GetLinkTestReports(GetLinkTestReportsRequest request, ServerCallContext context) =>
        Task.FromResult(new GetLinkTestReportsResponse { Reports = { reports.Find(request.TestId, request.Limit) } });
}

/// <summary>The link test reports the stand-in saved, newest first.</summary>
public sealed class LinkTestReports
{
    private readonly List<LinkTestReport> _reports = new();

    public void Add(LinkTestReport report)
    {
        lock (_reports) _reports.Insert(0, report);
    }

    public List<LinkTestReport> Find(string testId, uint limit)
    {
        lock (_reports)
            return _reports.Where(r => testId.Length == 0 || r.TestId == testId).Take(limit == 0 ? int.MaxValue : (int)limit).Select(r => r.Clone()).ToList();
    }
}
