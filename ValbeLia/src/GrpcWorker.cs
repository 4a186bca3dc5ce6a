/*
 * Keeps per-instance live feeds running between the instances' gRPC services and the web clients,
 * and brings an instance back in line with the active licensing configuration. Each live feed
 * (party line members, network interfaces, SIP status, system info) keeps its own lock, reference
 * count, cancellation source and background task. The first Start for an instance launches the
 * task, and only the Stop that drops the count to zero cancels it and awaits it. Network
 * interfaces are polled every two seconds and SIP status is read from a server stream; both pushes
 * go out as WebSocket broadcasts.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Channels;
using Grpc.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.ChannelModels;
using ValbeLia.Compatibility;
using ValbeLia.Drift;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;
using ValbeLia.Services;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Services.Licensing;

namespace ValbeLia;

public partial class GrpcWorker : IHostedService, IDisposable
{
    private readonly ILogger<GrpcWorker> _logger;
    private readonly WebsocketsService _websockets;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly GrpcCredentialProvisioner _credentialProvisioner;
    private readonly CoreCertificateService _coreCertificates;
    private readonly CoreControllerService _coreController;
    private readonly CoreAccessMonitor _coreAccess;
    private readonly CoreCapabilityRegistry _coreCapabilities;
    private readonly ConfigurationDriftService _configurationDrift;
    /// <summary>
    /// Open heartbeat server-stream calls, keyed by instance id; a concurrent dictionary, unlike
    /// the plain dictionaries for the other stream kinds below.
    /// </summary>
    private readonly ConcurrentDictionary<long, AsyncServerStreamingCall<GetHeartbeatStreamResponse>> _activeHeartbeatStreams;
    private readonly Dictionary<long, AsyncServerStreamingCall<PtpStatusResponse>> _activePtpStatusStreams;
    private readonly Dictionary<long, AsyncServerStreamingCall<StreamOutboundStreamAudioActivatorsResponse>> _activeCrosspointActivatorStreams;
    private readonly Dictionary<long, AsyncServerStreamingCall<StreamOutputDeviceAudioActivatorsResponse>> _activeOutputDeviceActivatorStreams;
    /// <summary>
    /// Cancellation sources keyed by instance id, held in a concurrent dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<long, CancellationTokenSource> _cancellationTokenSources;
    private readonly ConcurrentDictionary<long, Task> _heartbeatTasks;
    private readonly Dictionary<long, Task> _ptpStatusTasks;
    private readonly Dictionary<long, Task> _crosspointActivatorTasks;
    private readonly Dictionary<long, Task> _outputDeviceActivatorTasks;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly InstanceInventoryRefresher _inventoryRefresher;
    private readonly SystemEventMonitor _systemEventMonitor;
    private readonly PtpModel _ptpModel;
    /// <summary>
    /// Created stopped in the constructor; StatusNotificationCallback does not run until the timer
    /// is given a due time.
    /// </summary>
    private readonly Timer _statusNotificationTimer;
    private readonly ChannelReader<AtherInstanceControllerToGrpcWorker> _atherInstanceControllerToGrpcWorker;
    private readonly Timer _userSyncTimer;
    private Task? _configListenerTask;
    private bool _disposed = false;
    /// <summary>
    /// Upper bound on the doubling retry delay. Starting from the 30-second initial value,
    /// successive waits are 30, 60, 60 seconds.
    /// </summary>
    private const int MaxRetryDelaySeconds = 60;
    private const int InitialRetryDelaySeconds = 30;
    /// <summary>
    /// Status notification period in seconds.
    /// </summary>
    private const int StatusNotificationIntervalSeconds = 5;
    /// <summary>
    /// User sync period in seconds, which is two minutes.
    /// </summary>
    private const int UserSyncIntervalSeconds = 120;
    /// <summary>
    /// Waits two seconds, then asks a scoped LicenseProfileService to reconcile the instance. It
    /// never throws to its caller: cancellation is swallowed silently and any other failure is only
    /// logged as a warning.
    /// </summary>
    private async Task ReconcileActiveConfigurationAsync(long instanceId, CancellationToken cancellationToken)
    {
        try
        {
            // Takes the token, so a cancellation during the wait lands in the silent catch and the
            // reconcile is never started.
            await Task.Delay(TimeSpan.FromSeconds(2), cancellationToken);
            // A fresh scope gives LicenseProfileService its own lifetime, and the using disposes
            // it when the method ends. If the service is not registered, GetRequiredService throws
            // and the warning is logged.
            using var scope = _scopeFactory.CreateScope();
            var licensing = scope.ServiceProvider.GetRequiredService<LicenseProfileService>();
            await licensing.ReconcileInstanceAsync(instanceId, cancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not bring instance {InstanceId} in line with the active configuration", instanceId);
        }
    }



    /// <summary>
    /// Only stores dependencies and creates empty collections. No stream, task or timer is started
    /// here.
    /// </summary>
    public GrpcWorker(
        ILogger<GrpcWorker> logger,
        ChannelReader<AtherInstanceControllerToGrpcWorker> atherInstanceControllerToGrpcWorker,
        IServiceScopeFactory scopeFactory,
        AtherInstanceManager atherInstanceManager,
        InstanceInventoryRefresher inventoryRefresher,
        PtpModel ptpModel,
        SystemEventMonitor systemEventMonitor,
        GrpcCredentialProvisioner credentialProvisioner,
        CoreCertificateService coreCertificates,
        CoreCapabilityRegistry coreCapabilities,
        ConfigurationDriftService configurationDrift,
        WebsocketsService websockets,
        CoreControllerService coreController,
        CoreAccessMonitor coreAccess)
    {
        _coreController = coreController;
        _coreAccess = coreAccess;
        _websockets = websockets;
        _coreCapabilities = coreCapabilities;
        _configurationDrift = configurationDrift;
        _systemEventMonitor = systemEventMonitor;
        _credentialProvisioner = credentialProvisioner;
        _coreCertificates = coreCertificates;
        _logger = logger;
        _scopeFactory = scopeFactory;
        _atherInstanceControllerToGrpcWorker = atherInstanceControllerToGrpcWorker;
        _atherInstanceManager = atherInstanceManager;
        _inventoryRefresher = inventoryRefresher;
        _ptpModel = ptpModel;
        _activeHeartbeatStreams = [];
        _activePtpStatusStreams = [];
        _activeCrosspointActivatorStreams = [];
        _activeOutputDeviceActivatorStreams = [];
        _cancellationTokenSources = [];
        _heartbeatTasks = [];
        _ptpStatusTasks = [];
        _crosspointActivatorTasks = [];
        _outputDeviceActivatorTasks = [];
        // Timeout.Infinite for both the due time and the period keeps each callback from firing
        // until the timer is changed.
        _statusNotificationTimer = new Timer(StatusNotificationCallback, null, Timeout.Infinite, Timeout.Infinite);
        _userSyncTimer = new Timer(UserSyncCallback, null, Timeout.Infinite, Timeout.Infinite);
    }
    /// <summary>
    /// Guards the four party-line dictionaries and the reference count below; each read and write
    /// of them happens under this lock.
    /// </summary>
    private readonly object _partyLineMembersLiveLock = new();
    private readonly Dictionary<long, CancellationTokenSource> _partyLineMembersLiveCts = new();
    private readonly Dictionary<long, Task> _partyLineMembersLiveTasks = new();
    private readonly Dictionary<long, AsyncServerStreamingCall<StreamAllPartyLineMembersResponse>> _activePartyLineMembersStreams = new();
    /// <summary>
    /// Number of current subscribers per instance. The stream task lives while this is above zero.
    /// </summary>
    private readonly Dictionary<long, int> _partyLineMembersLiveRefCount = new();
    private const int PtpStreamRetryDelaySeconds = 10;
    /// <summary>
    /// Reference-counted start. The first caller for an instance (count 0→1) creates the CTS and
    /// the stream task; a second caller (1→2) only bumps the count.
    /// </summary>
    public void StartPartyLineMembersLive(long instanceId)
    {
        lock (_partyLineMembersLiveLock)
        {
            // An absent key leaves refCount at 0, so the first subscriber gets 1.
            _partyLineMembersLiveRefCount.TryGetValue(instanceId, out var refCount);
            refCount++;
            _partyLineMembersLiveRefCount[instanceId] = refCount;
            if (refCount > 1)
                return;
            var cts = new CancellationTokenSource();
            _partyLineMembersLiveCts[instanceId] = cts;
            // The CTS and task are registered under the same lock as the count, so a concurrent
            // Stop sees either both or neither.
            _partyLineMembersLiveTasks[instanceId] = MaintainPartyLineMembersLiveStream(instanceId, cts.Token);
        }
    }

    /// <summary>
    /// Normal unsubscribe path; the forced variant skips the reference count.
    /// </summary>
    public Task StopPartyLineMembersLiveAsync(long instanceId)
        => StopPartyLineMembersLiveInternalAsync(instanceId, force: false);

    /// <summary>
    /// With force false, count 2 becomes 1 and the method returns with the stream still running.
    /// Count 1 becomes 0, the entry is removed and teardown proceeds. A missing or non-positive
    /// count returns at once. With force true, the count is dropped whatever its value.
    /// </summary>
    private async Task StopPartyLineMembersLiveInternalAsync(long instanceId, bool force)
    {
        CancellationTokenSource? ctsToCancel = null;
        Task? taskToAwait = null;
        // The lock covers only the dictionary bookkeeping; C# does not allow await inside a lock,
        // so cancelling and awaiting happen after it is released.
        lock (_partyLineMembersLiveLock)
        {
            if (force)
            {
                _partyLineMembersLiveRefCount.Remove(instanceId);
            }
            else
            {
                if (!_partyLineMembersLiveRefCount.TryGetValue(instanceId, out var refCount) || refCount <= 0)
                    return;
                refCount--;
                if (refCount > 0)
                {
                    _partyLineMembersLiveRefCount[instanceId] = refCount;
                    return;
                }
                _partyLineMembersLiveRefCount.Remove(instanceId);
            }
            if (_partyLineMembersLiveCts.TryGetValue(instanceId, out ctsToCancel))
                _partyLineMembersLiveCts.Remove(instanceId);
            if (_partyLineMembersLiveTasks.TryGetValue(instanceId, out taskToAwait))
                _partyLineMembersLiveTasks.Remove(instanceId);
        }
        // Cancels before awaiting, so the task observes the token and can leave its loop instead
        // of being awaited forever.
        if (ctsToCancel != null)
        {
            try { await ctsToCancel.CancelAsync(); }
            catch (Exception ex) { _logger.LogError(ex, "Error cancelling party line members live CTS for instance {InstanceId}", instanceId); }
            ctsToCancel.Dispose();
        }
        if (taskToAwait != null)
        {
            // Awaiting rethrows the task's exception. Cancellation is expected and ignored and
            // anything else is logged, so a stop never throws from here.
            try { await taskToAwait; }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _logger.LogError(ex, "Error awaiting party line members live task for instance {InstanceId}", instanceId); }
        }
        // Runs after the task has finished, so any call still registered for the instance is
        // released here, unless a newer task has started since. Without this, an open gRPC stream
        // could outlive its subscribers.
        lock (_partyLineMembersLiveLock)
        {
            // If a new Start has registered a task since, the stream belongs to that task and is
            // left alone.
            if (!_partyLineMembersLiveTasks.ContainsKey(instanceId) && _activePartyLineMembersStreams.TryGetValue(instanceId, out var call))
            {
                try { call.Dispose(); }
                catch (Exception ex) { _logger.LogError(ex, "Error disposing party line members stream for instance {InstanceId}", instanceId); }
                _activePartyLineMembersStreams.Remove(instanceId);
            }
        }
    }
    /// <summary>
    /// Guards the network-interface reference count, CTS and task dictionaries.
    /// </summary>
    private readonly object _networkInterfacesLiveLock = new();
    private readonly Dictionary<long, int> _networkInterfacesLiveRefCount = new();
    private readonly Dictionary<long, CancellationTokenSource> _networkInterfacesLiveCts = new();
    private readonly Dictionary<long, Task> _networkInterfacesLiveTasks = new();
    /// <summary>
    /// Both the poll period and the wait used while the instance has no client.
    /// </summary>
    private const int NetworkInterfacesLivePollIntervalSeconds = 2;
    /// <summary>
    /// Same reference-counted start as the party-line feed: only the first subscriber launches the
    /// polling task.
    /// </summary>
    public void StartNetworkInterfacesLive(long instanceId)
    {
        lock (_networkInterfacesLiveLock)
        {
            _networkInterfacesLiveRefCount.TryGetValue(instanceId, out var refCount);
            refCount++;
            _networkInterfacesLiveRefCount[instanceId] = refCount;
            if (refCount > 1)
                return;
            var cts = new CancellationTokenSource();
            _networkInterfacesLiveCts[instanceId] = cts;
            _networkInterfacesLiveTasks[instanceId] = MaintainNetworkInterfacesLivePush(instanceId, cts.Token);
        }
    }

    public Task StopNetworkInterfacesLiveAsync(long instanceId)
        => StopNetworkInterfacesLiveInternalAsync(instanceId, force: false);

    /// <summary>
    /// Same reference-count rules as the party-line stop. No stream cleanup follows because this
    /// feed polls and never holds a server-stream call.
    /// </summary>
    private async Task StopNetworkInterfacesLiveInternalAsync(long instanceId, bool force)
    {
        CancellationTokenSource? ctsToCancel = null;
        Task? taskToAwait = null;
        lock (_networkInterfacesLiveLock)
        {
            if (force)
            {
                _networkInterfacesLiveRefCount.Remove(instanceId);
            }
            else
            {
                if (!_networkInterfacesLiveRefCount.TryGetValue(instanceId, out var refCount) || refCount <= 0)
                    return;
                refCount--;
                if (refCount > 0)
                {
                    _networkInterfacesLiveRefCount[instanceId] = refCount;
                    return;
                }
                _networkInterfacesLiveRefCount.Remove(instanceId);
            }
            if (_networkInterfacesLiveCts.TryGetValue(instanceId, out ctsToCancel))
                _networkInterfacesLiveCts.Remove(instanceId);
            if (_networkInterfacesLiveTasks.TryGetValue(instanceId, out taskToAwait))
                _networkInterfacesLiveTasks.Remove(instanceId);
        }
        if (ctsToCancel != null)
        {
            try { await ctsToCancel.CancelAsync(); }
            catch (Exception ex) { _logger.LogError(ex, "Error cancelling network interfaces live CTS for instance {InstanceId}", instanceId); }
            ctsToCancel.Dispose();
        }
        if (taskToAwait != null)
        {
            try { await taskToAwait; }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _logger.LogError(ex, "Error awaiting network interfaces live task for instance {InstanceId}", instanceId); }
        }
    }

    /// <summary>
    /// Polling loop. It fetches the instance's network interfaces, wraps them with the instance id
    /// in a DTO and broadcasts it on the network-interfaces WebSocket channel. It then waits two
    /// seconds and repeats until cancelled. Errors other than cancellation are logged and the loop
    /// keeps going.
    /// </summary>
    private async Task MaintainNetworkInterfacesLivePush(long instanceId, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var client = _atherInstanceManager.GetClient(instanceId);
                if (client == null)
                {
                    // With no client yet, waits one period and continues, skipping the wait at the
                    // bottom, so a missing client is rechecked every two seconds.
                    await Task.Delay(TimeSpan.FromSeconds(NetworkInterfacesLivePollIntervalSeconds), cancellationToken);
                    continue;
                }
                // The token is not passed here, so a cancellation during this call is only noticed
                // at the next delay.
                var response = await client.GetNetworkInterfaces();
                var dto = new InstanceNetworkInterfacesWebSocketDto
                {
                    InstanceId = (int)instanceId,
                    Interfaces = response.Interfaces.ToSnapshotDtoList()
                };
                await _websockets.BroadcastMessage(WebSocketChannel.InstanceNetworkInterfaces, dto);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Network interfaces live push error for instance {InstanceId}", instanceId);
            }
            // A separate try is needed because this wait sits outside the first try, where a
            // cancellation would otherwise escape the loop as an exception rather than end it
            // cleanly.
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(NetworkInterfacesLivePollIntervalSeconds), cancellationToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }
    private readonly object _sipStatusLiveLock = new();
    private readonly Dictionary<long, int> _sipStatusLiveRefCount = new();
    private readonly Dictionary<long, CancellationTokenSource> _sipStatusLiveCts = new();
    private readonly Dictionary<long, Task> _sipStatusLiveTasks = new();
    /// <summary>
    /// The SIP server-stream call each instance's task currently reads, kept so a stop can dispose
    /// it once the task is gone.
    /// </summary>
    private readonly Dictionary<long, AsyncServerStreamingCall<SipStatusUpdate>> _activeSipStatusStreams = new();

    /// <summary>
    /// Reference-counted start. Only the first subscriber launches the SIP streaming task.
    /// </summary>
    public void StartSipStatusLive(long instanceId)
    {
        lock (_sipStatusLiveLock)
        {
            _sipStatusLiveRefCount.TryGetValue(instanceId, out var refCount);
            refCount++;
            _sipStatusLiveRefCount[instanceId] = refCount;
            if (refCount > 1)
                return;
            var cts = new CancellationTokenSource();
            _sipStatusLiveCts[instanceId] = cts;
            _sipStatusLiveTasks[instanceId] = MaintainSipStatusLiveStream(instanceId, cts.Token);
        }
    }

    public Task StopSipStatusLiveAsync(long instanceId)
        => StopSipStatusLiveInternalAsync(instanceId, force: false);

    /// <summary>
    /// Same counting rules as the party-line stop, including the final disposal of a leftover
    /// stream call.
    /// </summary>
    private async Task StopSipStatusLiveInternalAsync(long instanceId, bool force)
    {
        CancellationTokenSource? ctsToCancel = null;
        Task? taskToAwait = null;
        lock (_sipStatusLiveLock)
        {
            if (force)
            {
                _sipStatusLiveRefCount.Remove(instanceId);
            }
            else
            {
                if (!_sipStatusLiveRefCount.TryGetValue(instanceId, out var refCount) || refCount <= 0)
                    return;
                refCount--;
                if (refCount > 0)
                {
                    _sipStatusLiveRefCount[instanceId] = refCount;
                    return;
                }
                _sipStatusLiveRefCount.Remove(instanceId);
            }
            if (_sipStatusLiveCts.TryGetValue(instanceId, out ctsToCancel))
                _sipStatusLiveCts.Remove(instanceId);
            if (_sipStatusLiveTasks.TryGetValue(instanceId, out taskToAwait))
                _sipStatusLiveTasks.Remove(instanceId);
        }
        if (ctsToCancel != null)
        {
            try { await ctsToCancel.CancelAsync(); }
            catch (Exception ex) { _logger.LogError(ex, "Error cancelling SIP status live CTS for instance {InstanceId}", instanceId); }
            ctsToCancel.Dispose();
        }
        if (taskToAwait != null)
        {
            try { await taskToAwait; }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _logger.LogError(ex, "Error awaiting SIP status live task for instance {InstanceId}", instanceId); }
        }
        lock (_sipStatusLiveLock)
        {
            // ContainsKey protects a stream opened by a newer Start that registered its task after
            // this stop removed the old one.
            if (!_sipStatusLiveTasks.ContainsKey(instanceId) && _activeSipStatusStreams.TryGetValue(instanceId, out var call))
            {
                try { call.Dispose(); }
                catch (Exception ex) { _logger.LogError(ex, "Error disposing SIP status stream for instance {InstanceId}", instanceId); }
                _activeSipStatusStreams.Remove(instanceId);
            }
        }
    }

    /// <summary>
    /// Opens a SIP status server stream and forwards each update to WebSocket clients as a DTO. If
    /// the stream ends normally, the finally disposes it and the loop reopens at once without
    /// waiting. On an error it waits retryDelay and doubles it. A missing client waits retryDelay
    /// without doubling it. Cancellation, or an RpcException with status Cancelled, ends the loop.
    /// </summary>
    private async Task MaintainSipStatusLiveStream(long instanceId, CancellationToken cancellationToken)
    {
        int retryDelay = InitialRetryDelaySeconds;
        while (!cancellationToken.IsCancellationRequested)
        {
            AsyncServerStreamingCall<SipStatusUpdate>? call = null;
            try
            {
                var client = _atherInstanceManager.GetClient(instanceId);
                if (client == null)
                {
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                    continue;
                }

                call = client.ListenForSipStatus(0);
                // Registers the new call, disposing any call still registered for the instance, so
                // at most one open SIP stream is tracked per instance.
                lock (_sipStatusLiveLock)
                {
                    if (_activeSipStatusStreams.TryGetValue(instanceId, out var prevCall))
                    {
                        try { prevCall.Dispose(); }
                        catch (Exception ex) { _logger.LogError(ex, "Error disposing previous SIP status stream for instance {InstanceId}", instanceId); }
                    }
                    _activeSipStatusStreams[instanceId] = call;
                }
                // A successful open resets the backoff, so the next failure waits 30 seconds again
                // instead of 60.
                retryDelay = InitialRetryDelaySeconds;
                _logger.LogInformation("Started ListenForSipStatus for instance {InstanceId}", instanceId);

                // MoveNext takes the token, so cancelling the CTS interrupts a blocked read and
                // lands in the OperationCanceledException catch.
                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    var update = call.ResponseStream.Current;
                    var dto = InstanceSipStatusWebSocketDto.FromProto((int)instanceId, update);
                    await _websockets.BroadcastMessage(WebSocketChannel.InstanceSipStatus, dto);
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (RpcException rpcEx) when (rpcEx.StatusCode == StatusCode.Cancelled)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SIP status live stream error for instance {InstanceId}", instanceId);
                try { await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken); }
                catch (OperationCanceledException) { break; }
                // For example, 30 doubles to 60, and Math.Min keeps 60 at 60 instead of 120.
                retryDelay = Math.Min(retryDelay * 2, MaxRetryDelaySeconds);
            }
            finally
            {
                // Runs on every exit path. The call is always disposed, but its registry entry is
                // removed only if it is still this call, so a newer call registered meanwhile is
                // not dropped.
                if (call != null)
                {
                    try { call.Dispose(); }
                    catch (Exception ex) { _logger.LogError(ex, "Error disposing SIP status stream (inner) for instance {InstanceId}", instanceId); }
                    lock (_sipStatusLiveLock)
                    {
                        if (_activeSipStatusStreams.TryGetValue(instanceId, out var disposedCall) && ReferenceEquals(disposedCall, call))
                            _activeSipStatusStreams.Remove(instanceId);
                    }
                }
            }
            call = null;
        }
    }
    /// <summary>
    /// Guards the system-info reference count, CTS and task dictionaries.
    /// </summary>
    private readonly object _systemInfoLiveLock = new();
    private readonly Dictionary<long, int> _systemInfoLiveRefCount = new();
    private readonly Dictionary<long, CancellationTokenSource> _systemInfoLiveCts = new();
    private readonly Dictionary<long, Task> _systemInfoLiveTasks = new();
    /// <summary>
    /// Reference-counted start of the system-info task, following the same pattern as the other
    /// feeds.
    /// </summary>
    public void StartSystemInfoLive(long instanceId)
    {
        lock (_systemInfoLiveLock)
        {
            _systemInfoLiveRefCount.TryGetValue(instanceId, out var refCount);
            refCount++;
            _systemInfoLiveRefCount[instanceId] = refCount;
            if (refCount > 1)
                return;
            var cts = new CancellationTokenSource();
            _systemInfoLiveCts[instanceId] = cts;
            _systemInfoLiveTasks[instanceId] = MaintainSystemInfoLiveStream(instanceId, cts.Token);
        }
    }

    /// <summary>
    /// Decrements the subscriber count and returns while others remain. At zero it removes and
    /// takes the CTS and task in one step each, then cancels, disposes and awaits outside the lock.
    /// Stream cleanup is not done here.
    /// </summary>
    public async Task StopSystemInfoLiveAsync(long instanceId)
    {
        CancellationTokenSource? ctsToCancel = null;
        Task? taskToAwait = null;
        lock (_systemInfoLiveLock)
        {
            if (!_systemInfoLiveRefCount.TryGetValue(instanceId, out var refCount) || refCount <= 0)
                return;
            refCount--;
            if (refCount > 0)
            {
                _systemInfoLiveRefCount[instanceId] = refCount;
                return;
            }
            _systemInfoLiveRefCount.Remove(instanceId);
            _systemInfoLiveCts.Remove(instanceId, out ctsToCancel);
            _systemInfoLiveTasks.Remove(instanceId, out taskToAwait);
        }
        if (ctsToCancel != null)
        {
            try { await ctsToCancel.CancelAsync(); }
            catch (Exception ex) { _logger.LogError(ex, "Error cancelling system info live CTS for instance {InstanceId}", instanceId); }
            ctsToCancel.Dispose();
        }
        if (taskToAwait != null)
        {
            try { await taskToAwait; }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _logger.LogError(ex, "Error awaiting system info live task for instance {InstanceId}", instanceId); }
        }
    }
    /// <summary>
    /// Lock, reference count, CTS, task and open-stream dictionaries for the incoming-calls feed,
    /// laid out like the SIP status group.
    /// </summary>
    private readonly object _incomingCallsLiveLock = new();
    private readonly Dictionary<long, int> _incomingCallsLiveRefCount = new();
    private readonly Dictionary<long, CancellationTokenSource> _incomingCallsLiveCts = new();
    private readonly Dictionary<long, Task> _incomingCallsLiveTasks = new();
    private readonly Dictionary<long, AsyncServerStreamingCall<IncomingCallNotification>> _activeIncomingCallsStreams = new();
    /// <summary>
    /// The same group of fields for the DTMF feed, under its own lock.
    /// </summary>
    private readonly object _dtmfLiveLock = new();
    private readonly Dictionary<long, int> _dtmfLiveRefCount = new();
    private readonly Dictionary<long, CancellationTokenSource> _dtmfLiveCts = new();
    private readonly Dictionary<long, Task> _dtmfLiveTasks = new();
    private readonly Dictionary<long, AsyncServerStreamingCall<DtmfEvent>> _activeDtmfStreams = new();
    /// <summary>
    /// Inventory refresh tasks keyed by instance id, held in a concurrent dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<long, Task> _inventoryRefreshTasks = new();
    /// <summary>
    /// Per-instance cancellation sources in a concurrent dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<long, CancellationTokenSource> _forceRetryCts = new();
    /// <summary>
    /// Initial and maximum count of 1, so only one holder at a time gets past WaitAsync.
    /// </summary>
    private readonly SemaphoreSlim _recheckLock = new(1, 1);
    /// <summary>
    /// Recheck time limit in seconds.
    /// </summary>
    private const int RecheckTimeoutSeconds = 5;
    /// <summary>
    /// A single cancellation source held by the worker itself rather than per instance.
    /// </summary>
    private readonly CancellationTokenSource _shutdownCts = new();
    /// <summary>
    /// Single-holder semaphore, with at most one entrant at a time.
    /// </summary>
    private readonly SemaphoreSlim _webUserSyncLock = new(1, 1);
}
