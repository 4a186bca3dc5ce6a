using System.Collections.Concurrent;

using ValbeLia.Protos;

namespace ValbeLia.Services.LinkTest;

/// <summary>
/// Runs link tests between two Ather instances. The admin is only the courier between the two cores.
/// </summary>
public sealed class LinkTestCoordinator(AtherInstanceManager instances,
                                        ILogger<LinkTestCoordinator> logger)
{
    /// <summary>Sessions kept after they end.</summary>
    private const int Keep = 20;
    private readonly ConcurrentDictionary<string, LinkTestSession> _sessions = new();

    public LinkTestSession? Get(string testId)
        => _sessions.TryGetValue(testId, out var session) ? session : null;

    /// <summary>Whether an instance is already part of a running test.</summary>
    public bool IsBusy(long instanceId)
        => _sessions.Values.Any(s => s.IsRunning
                                     && (s.SourceInstanceId == instanceId
                                         || s.DestinationInstanceId == instanceId));

    /// <summary>Starts a test and returns its session at once; progress streams off it.</summary>
    public LinkTestSession Start(long sourceInstanceId, long destinationInstanceId, LinkTestPlan plan,
                                 Func<long, ILinkTestSide>? openSide = null)
    {
        var session = new LinkTestSession
        {
            TestId = plan.TestId,
            SourceInstanceId = sourceInstanceId,
            DestinationInstanceId = destinationInstanceId,
            Plan = plan,
        };
        // A reused test id replaces the earlier session in the map.
        _sessions[session.TestId] = session;
        // Trimming happens on each start, so ended sessions beyond the kept count linger until the
        // next test begins.
        Trim();

        // The default side opens a gRPC command stream; passing openSide lets a caller supply its
        // own side per instance.
        openSide ??= OpenGrpcSide;
        var timeout = Timeout(plan);
        // The test runs in the background so Start returns the session at once; failures surface
        // only through the session state, never through this call.
        _ = Task.Run(async () =>
        {
            ILinkTestSide? source = null;
            ILinkTestSide? destination = null;
            try
            {
                source = openSide(sourceInstanceId);
                destination = openSide(destinationInstanceId);
                // The verdict is asked of the source core.
                var reporter = instances.GetClient(sourceInstanceId);
                await LinkTestRunner.RunAsync(
                    session, source, destination,
                    (request, token) => reporter is null
                        ? Task.FromResult(new BuildLinkTestReportResponse { Error = "The source core isn't connected." })
                        : reporter.LinkTest.BuildReport(request, token),
                    timeout);
                logger.LogInformation(
                    "Link test {TestId} from instance {Source} to {Destination}: {State} {Error}",
                    session.TestId, sourceInstanceId, destinationInstanceId,
                    session.State, session.Error);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Link test {TestId} failed", session.TestId);
                // Any exception, including from opening a side, ends the session as Failed with
                // the message shown to the viewer.
                session.End(LinkTestState.Failed, "The test couldn't run: " + ex.Message);
            }
            finally
            {
                // Sides are disposed even after a failure; a side that was never opened stays null
                // and is skipped.
                if (source is not null) await source.DisposeAsync();
                if (destination is not null) await destination.DisposeAsync();
            }
        });
        return session;
    }

    /// <summary>Cancels a running test.</summary>
    public bool Cancel(string testId)
    {
        // An unknown id or an ended test returns false, so a late cancel is harmless.
        if (!_sessions.TryGetValue(testId, out var session) || !session.IsRunning) return false;
        // This only signals the token; the state changes when the runner observes it.
        session.Cancellation.Cancel();
        return true;
    }

    /// <summary>Opens a command stream to one instance's core.</summary>
    private ILinkTestSide OpenGrpcSide(long instanceId)
    {
        var client = instances.GetClient(instanceId)
                     ?? throw new InvalidOperationException($"Instance {instanceId} isn't connected.");
        // The stream is not tied to a token; it is closed through the side's dispose.
        var call = client.LinkTest.Run(CancellationToken.None);
        return new GrpcLinkTestSide(call);
    }

    /// <summary>
    /// How long the whole test may take: every protocol round trip in each phase, the "go" a source
    /// may wait for, and the final report, with headroom over all of it.
    /// </summary>
    public static TimeSpan Timeout(LinkTestPlan plan)
    {
        var protocols = Math.Max(1, plan.Protocols.Count);
        // A zero field in the plan means its default is used here; capacity runs three phases of
        // its phase length.
        var perProtocol = (uint)(
            (plan.ConnectTimeoutS > 0 ? (int)plan.ConnectTimeoutS : 10)
            + (plan.IdleS > 0 ? (int)plan.IdleS : 5)
            + (plan.Capacity?.Enabled == true ? 3 * (plan.Capacity.PhaseS > 0 ? (int)plan.Capacity.PhaseS : 20) : 0)
            + (int)(plan.Sustained?.DurationS ?? 0)
            + (plan.GoTimeoutS > 0 ? (int)plan.GoTimeoutS : 120));
        // With defaults (connect 10, idle 5, no capacity, no sustained, go 120) one protocol gives
        // 135 s per side, so 2 * 1 * 135 + 120 = 390 s. An empty protocol list still counts as
        // one.
        return TimeSpan.FromSeconds(2 * protocols * perProtocol + 120);
    }

    private void Trim()
    {
        // Running sessions are never removed; only the newest ended ones, by start time, are kept
        // up to Keep.
        foreach (var stale in _sessions.Values
                     .Where(s => !s.IsRunning)
                     .OrderByDescending(s => s.StartedAt)
                     .Skip(Keep)
                     .ToList())
        {
            _sessions.TryRemove(stale.TestId, out _);
        }
    }
}

/// <summary>ILinkTestSide over the gRPC command stream to one core.</summary>
public sealed class GrpcLinkTestSide(Grpc.Core.AsyncDuplexStreamingCall<LinkTestCommand, LinkTestUpdate> call)
    : ILinkTestSide
{
    /// <summary>gRPC allows one writer at a time, and the go and cancel can come from different tasks.</summary>
    private readonly SemaphoreSlim _write = new(1, 1);

    public async Task SendAsync(LinkTestCommand command, CancellationToken cancellationToken)
    {
        // The wait honours the caller's token, so a cancelled sender gives up before writing.
        await _write.WaitAsync(cancellationToken);
        try
        {
            await call.RequestStream.WriteAsync(command, cancellationToken);
        }
        finally
        {
            _write.Release();
        }
    }

    public async IAsyncEnumerable<LinkTestUpdate> Updates(
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        while (await call.ResponseStream.MoveNext(cancellationToken))
        {
            yield return call.ResponseStream.Current;
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Completing the request stream first lets the core see the end of commands; it throws if
        // the stream is already closed, which is ignored.
        try { await call.RequestStream.CompleteAsync(); } catch { /* already closed */ }
        call.Dispose();
    }
}

/// <summary>
/// One link test as the admin sees it. The authoritative results are the cores' reports; what the
/// admin keeps here is the latest snapshot of each core's progress, so a page opened late can show
/// where a test has got to without the cores streaming to any number of browsers.
/// </summary>
public sealed class LinkTestSession
{
    private readonly object _lock = new();
    public required string TestId { get; init; }
    public required long SourceInstanceId { get; init; }
    public required long DestinationInstanceId { get; init; }
    public required LinkTestPlan Plan { get; init; }
    public DateTime StartedAt { get; } = DateTime.UtcNow;
    public DateTime? EndedAt { get; private set; }

    public LinkTestState State { get; private set; }
    public string? Error { get; private set; }
    /// <summary>1-based; null until the first switch.</summary>
    public uint? CurrentStep { get; private set; }
    public List<LinkTestStep> Steps { get; private set; } = [];
    public LinkTestProgress? SourceProgress { get; private set; }
    public LinkTestProgress? DestinationProgress { get; private set; }
    public List<LinkTestStepResult> SourceResults { get; } = [];
    public List<LinkTestStepResult> DestinationResults { get; } = [];
    public LinkTestReport? Report { get; private set; }

    /// <summary>Cancelled when the test is to be stopped.</summary>
    public CancellationTokenSource Cancellation { get; } = new();

    /// <summary>
    /// Starting, Running and Reporting all count as busy; any other state is treated as ended for
    /// trimming and cancelling.
    /// </summary>
    public bool IsRunning => State is LinkTestState.Starting or LinkTestState.Running or LinkTestState.Reporting;

    /// <summary>Reads the session under the lock the updates are applied under.</summary>
    public T Read<T>(Func<LinkTestSession, T> read)
    {
        // Readers should copy what they need inside the delegate, since the lists are changed
        // under this same lock.
        lock (_lock) return read(this);
    }

    /// <summary>Applies a change in one step, so a reader never sees a half-stepped test.</summary>
    internal void Update(Action<LinkTestSession> change)
    {
        lock (_lock) change(this);
    }

    internal void SetState(LinkTestState state) => Update(s => s.State = state);
    internal void SetSteps(IEnumerable<LinkTestStep> steps) => Update(s => s.Steps = steps.ToList());
    internal void SetCurrentStep(uint step) => Update(s => s.CurrentStep = step);

    internal void SetProgress(LinkTestRole role, LinkTestProgress progress)
        => Update(s =>
        {
            if (role == LinkTestRole.Source) s.SourceProgress = progress;
            else s.DestinationProgress = progress;
        });

    internal void AddResult(LinkTestRole role, LinkTestStepResult result)
        => Update(s => (role == LinkTestRole.Source ? s.SourceResults : s.DestinationResults).Add(result));

    internal void End(LinkTestState state, string? error = null, LinkTestReport? report = null)
        => Update(s =>
        {
            s.State = state;
            s.Error = error;
            // A null report keeps the one already stored, so ending after the report keeps it.
            s.Report = report ?? s.Report;
            // EndedAt is stamped by every call, so a second End moves it forward.
            s.EndedAt = DateTime.UtcNow;
        });
}
