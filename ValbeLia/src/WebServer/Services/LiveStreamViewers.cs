using System.Collections.Concurrent;
using ValbeLia.Security;

namespace ValbeLia.WebServer.Services;

/// <summary>
/// Ref-counts browser viewers per instance and stream name, and keeps a stream running while any
/// viewer is still watching.
/// </summary>
/// <remarks>
/// Viewer identity is a client id sent by the browser as a header on the start/stop requests.
///
/// A viewer that disconnects without stopping (a page reload, a dropped network) is released by
/// a short grace period once its last open WebSocket closes, which covers the reload race
/// between the old page's close and the new page's start.
///
/// Viewer counts live in memory only.
/// </remarks>
public sealed class LiveStreamViewers
{
    /// <summary>Header, set by the browser, identifying the viewer.</summary>
    public const string ClientIdHeader = "X-Client-Id";

    /// <summary>
    /// Same value as <see cref="ClientIdHeader"/>, for the one place a header cannot be set: a
    /// browser WebSocket. The value is opaque and only ever compared.
    /// </summary>
    public const string ClientIdQueryParameter = "clientId";

    /// <summary>
    /// A viewer that cannot be identified. Such requests share this one identity and are never
    /// released by the grace period below.
    /// </summary>
    private const string AnonymousClientId = "";

    /// <summary>
    /// How long a viewer with no open WebSocket keeps its streams alive before being released.
    /// Must comfortably exceed a page reload.
    /// </summary>
    private static readonly TimeSpan DisconnectGracePeriod = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Used to fetch the instance's gRPC client for start and stop, and raises ClientAdded, which
    /// restarts hosted streams.
    /// </summary>
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly ILogger<LiveStreamViewers> _logger;
    /// <summary>
    /// One entry per instance and stream name. Entries are never removed, so a stream whose viewers
    /// all left keeps its last start/stop pair.
    /// </summary>
    private readonly ConcurrentDictionary<(long InstanceId, string Name), LiveStream> _streams = new();

    private readonly object _clientsLock = new();
    /// <summary>
    /// Open WebSocket count per viewer. An entry exists only while the count is positive.
    /// </summary>
    private readonly Dictionary<string, int> _openSocketsByClient = new();
    /// <summary>
    /// At most one pending release per viewer. The source is cancelled on reconnect and disposed by
    /// whichever side removes it.
    /// </summary>
    private readonly Dictionary<string, CancellationTokenSource> _pendingReleaseByClient = new();

    public LiveStreamViewers(AtherInstanceManager atherInstanceManager, ILogger<LiveStreamViewers> logger)
    {
        _atherInstanceManager = atherInstanceManager;
        _logger = logger;
        // The returned task is not awaited. Restart failures are logged inside
        // RestartInstanceClientStreamsAsync.
        _atherInstanceManager.ClientAdded += instanceId => RestartInstanceClientStreamsAsync(instanceId);
    }

    /// <summary>
    /// Records a viewer and, if it is the first one, starts the stream with the given start/stop
    /// operations, run against the instance's gRPC client.
    /// </summary>
    public Task StartAsync(
        HttpContext httpContext,
        long instanceId,
        string name,
        Action<AudioEngineGrpcClient> start,
        Action<AudioEngineGrpcClient> stop)
    {
        // Starts and stops run only if the instance currently has a client. With none, the action
        // is skipped and the call still succeeds, so the viewer is counted.
        return StartAsync(
            httpContext,
            instanceId,
            name,
            start: () => WithClient(instanceId, start),
            stop: () => WithClient(instanceId, stop),
            hostedOnInstanceClient: true);
    }

    public async Task StartAsync(
        HttpContext httpContext,
        long instanceId,
        string name,
        Func<Task> start,
        Func<Task> stop,
        bool hostedOnInstanceClient = false)
    {
        // Checked before the admin scope below, so the access check applies to the real caller.
        GrpcAccessRegistry.EnsureCallerMayUse(instanceId);

        using var _ = GrpcCaller.AsAdmin();

        var clientId = GetClientId(httpContext);
        // GetOrAdd may run the factory more than once under a race, but only one LiveStream is
        // stored and used.
        var stream = _streams.GetOrAdd((instanceId, name), key => new LiveStream(key.InstanceId, key.Name));

        await stream.Gate.WaitAsync();
        try
        {
            // The latest caller's start/stop replaces the earlier pair, so the stop that
            // eventually runs belongs to the most recent start.
            stream.Start = start;
            stream.Stop = stop;
            stream.HostedOnInstanceClient = hostedOnInstanceClient;

            // Checked before the increment. A repeat start by the same viewer only raises its
            // count, e.g. 1 -> 2, and does not call start again.
            var firstViewer = stream.ViewersByClient.Count == 0;
            stream.ViewersByClient[clientId] =
                stream.ViewersByClient.GetValueOrDefault(clientId) + 1;

            if (firstViewer)
            {
                try
                {
                    await start();
                }
                catch
                {
                    // The start failed, so withdraw the viewer: nothing is streaming, and the
                    // caller sees the exception.
                    stream.ViewersByClient.Remove(clientId);
                    throw;
                }
                _logger.LogInformation("Started {Stream} stream for instance {InstanceId}",
                    name, instanceId);
            }
        }
        finally
        {
            // Scheduling a release takes _clientsLock, so it runs after the gate is released and
            // the two locks are never nested.
            stream.Gate.Release();
        }

        // Idempotent: a release is only scheduled while the viewer has no open socket.
        ScheduleReleaseIfDisconnected(clientId);
    }

    /// <summary>Withdraws a viewer and, if it was the last one, stops the stream.</summary>
    public async Task StopAsync(HttpContext httpContext, long instanceId, string name)
    {
        GrpcAccessRegistry.EnsureCallerMayUse(instanceId);

        // Stopping a stream that was never started does nothing.
        if (!_streams.TryGetValue((instanceId, name), out var stream))
        {
            return;
        }

        var clientId = GetClientId(httpContext);

        await stream.Gate.WaitAsync();
        try
        {
            // Nothing happens if this viewer never started this stream or was already released.
            if (!stream.ViewersByClient.TryGetValue(clientId, out var count))
            {
                return;
            }

            // Each start needs its own stop. A viewer with two outstanding starts keeps the stream
            // running after one stop.
            if (count > 1)
            {
                stream.ViewersByClient[clientId] = count - 1;
                return;
            }

            stream.ViewersByClient.Remove(clientId);

            if (stream.ViewersByClient.Count == 0)
            {
                await StopStreamAsync(stream);
            }
        }
        finally
        {
            stream.Gate.Release();
        }
    }

    /// <summary>Records an open WebSocket for a viewer, cancelling any pending release.</summary>
    public void ClientConnected(string clientId)
    {
        // Anonymous viewers are not tracked by socket, so they are never released by the grace
        // period.
        if (string.IsNullOrEmpty(clientId))
        {
            return;
        }

        lock (_clientsLock)
        {
            _openSocketsByClient[clientId] = _openSocketsByClient.GetValueOrDefault(clientId) + 1;

            // A reconnect within the grace period cancels the delay in
            // ReleaseClientAfterGracePeriodAsync.
            if (_pendingReleaseByClient.Remove(clientId, out var pendingRelease))
            {
                pendingRelease.Cancel();
                pendingRelease.Dispose();
            }
        }
    }

    /// <summary>Records a closed WebSocket and schedules a release if it was the viewer's last one.</summary>
    public void ClientDisconnected(string clientId)
    {
        if (string.IsNullOrEmpty(clientId))
        {
            return;
        }

        lock (_clientsLock)
        {
            // A disconnect with no recorded connect gives -1. That falls through and is treated as
            // having no open socket.
            var remaining = _openSocketsByClient.GetValueOrDefault(clientId) - 1;
            if (remaining > 0)
            {
                _openSocketsByClient[clientId] = remaining;
                return;
            }

            _openSocketsByClient.Remove(clientId);
        }

        // Called outside the lock because the method takes _clientsLock itself.
        ScheduleReleaseIfDisconnected(clientId);
    }

    private void ScheduleReleaseIfDisconnected(string clientId)
    {
        if (clientId == AnonymousClientId)
        {
            return;
        }

        CancellationTokenSource releaseCts;

        lock (_clientsLock)
        {
            // Either the viewer still has a socket, or a release is already pending.
            if (_openSocketsByClient.ContainsKey(clientId) || _pendingReleaseByClient.ContainsKey(clientId))
            {
                return;
            }

            releaseCts = new CancellationTokenSource();
            _pendingReleaseByClient[clientId] = releaseCts;
        }

        // Fire-and-forget. The task handles its own cancellation.
        _ = ReleaseClientAfterGracePeriodAsync(clientId, releaseCts);
    }

    private async Task ReleaseClientAfterGracePeriodAsync(string clientId, CancellationTokenSource releaseCts)
    {
        try
        {
            await Task.Delay(DisconnectGracePeriod, releaseCts.Token);
        }
        catch (OperationCanceledException)
        {
            // The viewer reconnected within the grace period.
            return;
        }

        lock (_clientsLock)
        {
            // If the source was replaced or removed by a reconnect, the release is stale and must
            // not run.
            if (!_pendingReleaseByClient.TryGetValue(clientId, out var pending) || pending != releaseCts)
            {
                return;
            }

            _pendingReleaseByClient.Remove(clientId);
            releaseCts.Dispose();
        }

        // The viewer is dropped from every stream at once, whatever its outstanding count, because
        // a disconnected page has no way to send stops.
        foreach (var stream in _streams.Values)
        {
            await stream.Gate.WaitAsync();
            try
            {
                if (stream.ViewersByClient.Remove(clientId) && stream.ViewersByClient.Count == 0)
                {
                    _logger.LogInformation(
                        "Releasing {Stream} stream for instance {InstanceId}: its last viewer disconnected",
                        stream.Name, stream.InstanceId);
                    await StopStreamAsync(stream);
                }
            }
            finally
            {
                stream.Gate.Release();
            }
        }
    }

    /// <summary>
    /// Re-runs the stream starts for instance-hosted streams that still have viewers once a new
    /// client is added for the instance. Viewer counts are kept.
    /// </summary>
    private async Task RestartInstanceClientStreamsAsync(long instanceId)
    {
        // Lazy query over a live concurrent collection. Streams added during the loop may or may
        // not be visited.
        var streams = _streams.Values.Where(s => s.InstanceId == instanceId);

        foreach (var stream in streams)
        {
            await stream.Gate.WaitAsync();
            try
            {
                if (!stream.HostedOnInstanceClient || stream.ViewersByClient.Count == 0)
                {
                    continue;
                }

                // Start is re-run on the new client. Viewer counts are untouched, so a failure
                // leaves the viewers counted but the stream not running.
                await stream.Start();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "Failed to restart {Stream} stream on the new client for instance {InstanceId}",
                    stream.Name, instanceId);
            }
            finally
            {
                stream.Gate.Release();
            }
        }
    }

    /// <summary>
    /// Errors are logged, not thrown, so a failing stop still lets the viewer count drop to zero.
    /// </summary>
    private async Task StopStreamAsync(LiveStream stream)
    {
        try
        {
            await stream.Stop();
            _logger.LogInformation("Stopped {Stream} stream for instance {InstanceId}",
                stream.Name, stream.InstanceId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to stop {Stream} stream for instance {InstanceId}",
                stream.Name, stream.InstanceId);
        }
    }

    private Task WithClient(long instanceId, Action<AudioEngineGrpcClient> action)
    {
        var client = _atherInstanceManager.GetClient(instanceId);
        if (client != null)
        {
            action(client);
        }

        return Task.CompletedTask;
    }

    private static string GetClientId(HttpContext httpContext)
    {
        var viewer = httpContext.Request.Headers[ClientIdHeader].ToString();
        // A missing or whitespace header maps every such request to one shared anonymous viewer.
        return string.IsNullOrWhiteSpace(viewer) ? AnonymousClientId : viewer;
    }

    /// <summary>Guards viewer counts and the stream's start/stop pair against interleaved RPCs.</summary>
    private sealed class LiveStream(long instanceId, string name)
    {
        public long InstanceId { get; } = instanceId;
        public string Name { get; } = name;

        public Func<Task> Start { get; set; } = () => Task.CompletedTask;
        public Func<Task> Stop { get; set; } = () => Task.CompletedTask;

        /// <summary>
        /// True when start and stop run against the instance's gRPC client; such streams are
        /// started again when a new client is added for the instance.
        /// </summary>
        public bool HostedOnInstanceClient { get; set; }

        /// <summary>
        /// Held across awaited start/stop calls, which is why this is a SemaphoreSlim and not a
        /// lock.
        /// </summary>
        public SemaphoreSlim Gate { get; } = new(1, 1);

        /// <summary>
        /// Outstanding starts per viewer, keyed by the id the browser sends as
        /// <see cref="ClientIdHeader"/>.
        /// </summary>
        public Dictionary<string, int> ViewersByClient { get; } = new();
    }
}
