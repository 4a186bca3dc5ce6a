using System.Linq;
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Data;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia;

/// <summary>
/// Background worker that periodically polls all AudioEngine instances
/// and broadcasts their status via WebSocket, and maintains persistent
/// gRPC streaming connections for real-time event delivery.
/// </summary>
public partial class GrpcWorker : IHostedService, IDisposable
{
    /// <summary>
    /// Long-running loop that maintains a GetSystemInfoStream for a specific instance.
    /// Reconnects with exponential backoff on failure.
    /// Broadcasts each system info event via WebSocket.
    /// </summary>
    private async Task MaintainSystemInfoLiveStream(long instanceId, CancellationToken cancellationToken)
    {
        var retryDelay = InitialRetryDelaySeconds;
      
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var client = _atherInstanceManager.GetClient(instanceId);
                // The wait for a missing client reuses the current delay but does not double it.
                if (client == null)
                {
                    // Session is gone (instance left the active list or client was disposed).
                    // Wait before retrying.
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                    continue;
                }

                using var call = client.GetSystemInfoStream(cancellationToken);
                // The delay is reset only after a call has been opened. Backoff therefore grows
                // only across consecutive failures: starting at 2, the waits are 2, 4, 8 and so
                // on, up to MaxRetryDelaySeconds.
                retryDelay = InitialRetryDelaySeconds;
                _logger.LogInformation("Started GetSystemInfoStream for instance {InstanceId}", instanceId);

                // When the server ends the stream normally, MoveNext returns false. The outer loop
                // then reconnects right away, without a delay.
                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    var dto = InstanceSystemInfoWebSocketDto.FromProto((int)instanceId, call.ResponseStream.Current);
                    await _websockets.BroadcastMessage(WebSocketChannel.InstanceSystemInfo, dto);
                    // Called for every message. It broadcasts a health notification only when the
                    // stored classification changes.
                    await RecordCoreHostEnvironment(instanceId, call.ResponseStream.Current.Os);
                }
            }
            catch (OperationCanceledException)
            {
                break; // Shutting down
            }
            catch (RpcException rpc) when (rpc.StatusCode == StatusCode.Cancelled)
            {
                break; // Shutting down
            }
            catch (RpcException rpc) when (rpc.StatusCode == StatusCode.Unimplemented)
            {
                _logger.LogWarning("Core {InstanceId} does not implement GetSystemInfoStream; system info unavailable.", instanceId);
                // The core does not offer this stream, so retrying cannot help. The loop stops for
                // good for this instance.
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "System info live stream error for instance {InstanceId}", instanceId);

                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                // Doubling is capped, so repeated failures settle at MaxRetryDelaySeconds between
                // attempts.
                retryDelay = Math.Min(retryDelay * 2, MaxRetryDelaySeconds);
            }
        }
    }
    
    private static InstancePartyLineMembersLiveWebSocketDto ToPartyLineMembersLiveDto(int instanceId, StreamAllPartyLineMembersResponse response)
    {
        return new InstancePartyLineMembersLiveWebSocketDto
        {
            InstanceId = instanceId,
            Memberships = [.. response.Memberships.Select(m => new PartyLineMembersEntryWebSocketDto
            {
                PartyLineId = m.PartyLineId,
                Listeners = [.. m.Listeners.Select(l => l.ToDto())],
                Talkers = [.. m.Talkers.Select(t => t.ToDto())]
            })]
        };
    }
    
    /// <summary>
    /// Long-running loop that maintains a persistent server-streaming gRPC call to receive party line membership updates
    /// and broadcasts them via the <see cref="WebSocketChannel.InstancePartyLineMembers"/> channel.
    /// Uses AsyncServerStreamingCall with cancellationToken for immediate cancellation.
    /// </summary>
    private async Task MaintainPartyLineMembersLiveStream(long instanceId, CancellationToken cancellationToken)
    {
        var retryDelay = InitialRetryDelaySeconds;
      
        while (!cancellationToken.IsCancellationRequested)
        {
            AsyncServerStreamingCall<StreamAllPartyLineMembersResponse>? call = null;
            try
            {
                var client = _atherInstanceManager.GetClient(instanceId);
                if (client == null)
                {
                    // Session is gone. Wait for a new session to be created before retrying.
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                    continue;
                }

                // No cancellation token is given to the call itself. Stopping relies on the token
                // passed to MoveNext and on disposing the call.
                call = client.StreamAllPartyLineMembers();

                // Replace any previous stream for this instance.
                lock (_partyLineMembersLiveLock)
                {
                    // Dispose any call still registered for this instance before storing the new
                    // one, so at most one stream per instance stays tracked.
                    if (_activePartyLineMembersStreams.TryGetValue(instanceId, out var previous))
                    {
                        try { previous.Dispose(); }
                        catch (Exception ex) { _logger.LogError(ex, "Error disposing previous party line members stream for instance {InstanceId}", instanceId); }
                    }
                    _activePartyLineMembersStreams[instanceId] = call;
                }

                retryDelay = InitialRetryDelaySeconds;
                _logger.LogInformation("Started StreamAllPartyLineMembers for instance {InstanceId}", instanceId);

                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    var response = call.ResponseStream.Current;
                    var dto = ToPartyLineMembersLiveDto((int)instanceId, response);
                    await _websockets.BroadcastMessage(WebSocketChannel.InstancePartyLineMembers, dto);
                }
            }
            catch (OperationCanceledException)
            {
                break; // Shutting down
            }
            catch (RpcException rpc) when (rpc.StatusCode == StatusCode.Cancelled)
            {
                break; // Shutting down
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Party line members live stream error for instance {InstanceId}", instanceId);

                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                retryDelay = Math.Min(retryDelay * 2, MaxRetryDelaySeconds);
            }
            finally
            {
                // This block runs on every exit from the try, including break and continue. Each
                // call created in this pass is therefore disposed before the next attempt or the
                // end of the loop.
                if (call is not null)
                {
                    try { call.Dispose(); }
                    catch (Exception ex) { _logger.LogError(ex, "Error disposing party line members stream (inner) for instance {InstanceId}", instanceId); }

                    lock (_partyLineMembersLiveLock)
                    {
                        // Only remove the entry if it still holds this loop's call. A newer call
                        // may have replaced it in the meantime, and that one must stay registered.
                        if (_activePartyLineMembersStreams.TryGetValue(instanceId, out var active) && active == call)
                        {
                            _activePartyLineMembersStreams.Remove(instanceId);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Begin tracking incoming calls from the given instance via a persistent
    /// gRPC server-streaming call. Reference-counted. First caller spawns a background task.
    /// Call <see cref="StopIncomingCallsLiveAsync(long)"/> when done.
    /// </summary>
    public void StartIncomingCallsLive(long instanceId)
    {
        lock (_incomingCallsLiveLock)
        {
            // When the instance has no entry yet, TryGetValue leaves count at 0, so the first
            // start stores 1.
            _incomingCallsLiveRefCount.TryGetValue(instanceId, out var count);
            count++;
            _incomingCallsLiveRefCount[instanceId] = count;

            // Only the call that takes the count from 0 to 1 creates the token source and the
            // background loop.
            if (count > 1)
                return; // Already running, just incremented ref count

            var cts = new CancellationTokenSource();
            _incomingCallsLiveCts[instanceId] = cts;
            _incomingCallsLiveTasks[instanceId] = MaintainIncomingCallsLiveStream(instanceId, cts.Token);
        }
    }

    /// <summary>
    /// Stop the incoming calls live stream for the given instance.
    /// Decrements a reference count; the background task is cancelled only when the last client disconnects.
    /// </summary>
    public Task StopIncomingCallsLiveAsync(long instanceId)
    {
        return StopIncomingCallsLiveInternalAsync(instanceId, false);
    }

    private async Task StopIncomingCallsLiveInternalAsync(long instanceId, bool force)
    {
        CancellationTokenSource? ctsToCancel = null;
        Task? taskToAwait = null;
        lock (_incomingCallsLiveLock)
        {
            // With force, the stream stops however many starts are still counted.
            if (force)
            {
                _incomingCallsLiveRefCount.Remove(instanceId);
            }
            else
            {
                // A stop with no matching start returns without doing anything, so extra stops
                // never push the count below zero.
                if (!_incomingCallsLiveRefCount.TryGetValue(instanceId, out var count) || count <= 0)
                    return;

                count--;
                // For example, three starts followed by one stop leave a count of 2, and the
                // stream keeps running.
                if (count > 0)
                {
                    _incomingCallsLiveRefCount[instanceId] = count;
                    return; // Other clients still watching
                }
                _incomingCallsLiveRefCount.Remove(instanceId);
            }

            // Take the token source and the task out of the dictionaries while the lock is held.
            // They are cancelled and awaited after the lock is released, because an await cannot
            // run inside a lock. A later start then creates fresh entries instead of reusing
            // these.
            if (_incomingCallsLiveCts.TryGetValue(instanceId, out ctsToCancel))
                _incomingCallsLiveCts.Remove(instanceId);

            if (_incomingCallsLiveTasks.TryGetValue(instanceId, out taskToAwait))
                _incomingCallsLiveTasks.Remove(instanceId);
        }

        if (ctsToCancel is not null)
        {
            try { await ctsToCancel.CancelAsync(); }
            catch (Exception ex) { _logger.LogError(ex, "Error cancelling incoming calls live CTS for instance {InstanceId}", instanceId); }
            ctsToCancel.Dispose();
        }

        if (taskToAwait is not null)
        {
            // Waiting for the loop to finish means it can no longer register a new call when the
            // remaining stream is disposed below.
            try { await taskToAwait; }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _logger.LogError(ex, "Error awaiting incoming calls live task for instance {InstanceId}", instanceId); }
        }

        // Dispose the active gRPC stream
        lock (_incomingCallsLiveLock)
        {
            // Any call the loop left registered is disposed here, after the loop has ended, unless a newer loop has started since.
            if (!_incomingCallsLiveTasks.ContainsKey(instanceId) && _activeIncomingCallsStreams.TryGetValue(instanceId, out var stream))
            {
                try { stream.Dispose(); }
                catch (Exception ex) { _logger.LogError(ex, "Error disposing incoming calls stream for instance {InstanceId}", instanceId); }
                _activeIncomingCallsStreams.Remove(instanceId);
            }
        }
    }

    private async Task MaintainIncomingCallsLiveStream(long instanceId, CancellationToken cancellationToken)
    {
        var retryDelay = InitialRetryDelaySeconds;

        while (!cancellationToken.IsCancellationRequested)
        {
            AsyncServerStreamingCall<IncomingCallNotification>? call = null;
            try
            {
                var client = _atherInstanceManager.GetClient(instanceId);
                if (client == null)
                {
                    // Session is gone. Wait for a new session to be created before retrying.
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                    continue;
                }

                // No token is given to the call itself. Stopping relies on the MoveNext token and
                // on disposing the call.
                call = client.ListenForIncomingCalls(0, null);

                // Store the active stream so it can be disposed when the live stream is stopped
                lock (_incomingCallsLiveLock)
                {
                    // Dispose any call still registered for this instance before storing the new
                    // one, so the stop path finds at most one stream to dispose.
                    if (_activeIncomingCallsStreams.TryGetValue(instanceId, out var previous))
                    {
                        try { previous.Dispose(); }
                        catch (Exception ex) { _logger.LogError(ex, "Error disposing previous incoming calls stream for instance {InstanceId}", instanceId); }
                    }
                    _activeIncomingCallsStreams[instanceId] = call;
                }

                retryDelay = InitialRetryDelaySeconds;
                _logger.LogInformation("Started ListenForIncomingCalls for instance {InstanceId}", instanceId);

                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    var notification = call.ResponseStream.Current;
                    var dto = IncomingCallWebSocketDto.FromProto((int)instanceId, notification);
                    await _websockets.BroadcastMessage(WebSocketChannel.InstanceIncomingCall, dto);
                }
            }
            catch (OperationCanceledException)
            {
                break; // Shutting down
            }
            catch (RpcException rpc) when (rpc.StatusCode == StatusCode.Cancelled)
            {
                break; // Shutting down
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Incoming calls live stream error for instance {InstanceId}", instanceId);

                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                retryDelay = Math.Min(retryDelay * 2, MaxRetryDelaySeconds);
            }
            finally
            {
                if (call is not null)
                {
                    try { call.Dispose(); }
                    catch (Exception ex) { _logger.LogError(ex, "Error disposing incoming calls stream (inner) for instance {InstanceId}", instanceId); }

                    lock (_incomingCallsLiveLock)
                    {
                        // Only remove the entry if it still holds this loop's call. Another pass
                        // may have registered a newer one, and that one must stay tracked for the
                        // stop path to dispose.
                        if (_activeIncomingCallsStreams.TryGetValue(instanceId, out var active) && active == call)
                        {
                            _activeIncomingCallsStreams.Remove(instanceId);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Begin tracking DTMF events from the instance. Reference-counted.
    /// First call spawns a persistent background gRPC stream listening for audio engine DTMF,
    /// which broadcasts to all connected web clients.
    /// </summary>
    public void StartDtmfLive(long instanceId)
    {
        lock (_dtmfLiveLock)
        {
            // A missing entry leaves count at 0, so the first start stores 1.
            _dtmfLiveRefCount.TryGetValue(instanceId, out var count);
            count++;
            _dtmfLiveRefCount[instanceId] = count;

            // Later starts only bump the count, and the one loop that is already running keeps
            // serving them.
            if (count > 1)
                return;

            var cts = new CancellationTokenSource();
            _dtmfLiveCts[instanceId] = cts;
            _dtmfLiveTasks[instanceId] = MaintainDtmfLiveStream(instanceId, cts.Token);
        }
    }

    /// <summary>
    /// Decrements the DTMF ref count for the given instance.
    /// When count reaches 0 the persistent stream is cancelled.
    /// </summary>
    public Task StopDtmfLiveAsync(long instanceId)
    {
        return StopDtmfLiveInternalAsync(instanceId, false);
    }

    private async Task StopDtmfLiveInternalAsync(long instanceId, bool force)
    {
        CancellationTokenSource? ctsToCancel = null;
        Task? taskToAwait = null;
        lock (_dtmfLiveLock)
        {
            if (force)
            {
                _dtmfLiveRefCount.Remove(instanceId);
            }
            else
            {
                // A stop with no matching start is ignored, so the count never goes below zero.
                if (!_dtmfLiveRefCount.TryGetValue(instanceId, out var count) || count <= 0)
                    return;

                count--;
                if (count > 0)
                {
                    _dtmfLiveRefCount[instanceId] = count;
                    return; // Other clients still watching
                }
                _dtmfLiveRefCount.Remove(instanceId);
            }

            // Take the token source and the task out of the dictionaries under the lock. They are
            // cancelled and awaited after the lock is released, and a new start can then add fresh
            // entries.
            if (_dtmfLiveCts.TryGetValue(instanceId, out ctsToCancel))
                _dtmfLiveCts.Remove(instanceId);

            if (_dtmfLiveTasks.TryGetValue(instanceId, out taskToAwait))
                _dtmfLiveTasks.Remove(instanceId);
        }

        if (ctsToCancel is not null)
        {
            try { await ctsToCancel.CancelAsync(); }
            catch (Exception ex) { _logger.LogError(ex, "Error cancelling DTMF live CTS for instance {InstanceId}", instanceId); }
            ctsToCancel.Dispose();
        }

        if (taskToAwait is not null)
        {
            // Waiting for the loop to finish means it cannot register a new call after the
            // disposal below.
            try { await taskToAwait; }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _logger.LogError(ex, "Error awaiting DTMF live task for instance {InstanceId}", instanceId); }
        }

        lock (_dtmfLiveLock)
        {
            if (!_dtmfLiveTasks.ContainsKey(instanceId) && _activeDtmfStreams.TryGetValue(instanceId, out var stream))
            {
                try { stream.Dispose(); }
                catch (Exception ex) { _logger.LogError(ex, "Error disposing DTMF stream for instance {InstanceId}", instanceId); }
                _activeDtmfStreams.Remove(instanceId);
            }
        }
    }

    /// <summary>
    /// Long-running loop that maintains a persistent gRPC ListenForDtmf stream for a specific instance.
    /// Reconnects with exponential backoff on failure.
    /// Broadcasts each DTMF event via WebSocket.
    /// </summary>
    private async Task MaintainDtmfLiveStream(long instanceId, CancellationToken cancellationToken)
    {
        var retryDelay = InitialRetryDelaySeconds;

        while (!cancellationToken.IsCancellationRequested)
        {
            AsyncServerStreamingCall<DtmfEvent>? call = null;
            try
            {
                var client = _atherInstanceManager.GetClient(instanceId);
                if (client == null)
                {
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                    continue;
                }

                // No token is given to the call itself. Stopping relies on the MoveNext token and
                // on disposing the call.
                call = client.ListenForDtmf(0);

                lock (_dtmfLiveLock)
                {
                    // Dispose any call still registered for this instance before storing the new
                    // one.
                    if (_activeDtmfStreams.TryGetValue(instanceId, out var previous))
                    {
                        try { previous.Dispose(); }
                        catch (Exception ex) { _logger.LogError(ex, "Error disposing previous DTMF stream for instance {InstanceId}", instanceId); }
                    }
                    _activeDtmfStreams[instanceId] = call;
                }

                retryDelay = InitialRetryDelaySeconds;
                _logger.LogInformation("Started ListenForDtmf for instance {InstanceId}", instanceId);

                while (await call.ResponseStream.MoveNext(cancellationToken))
                {
                    var dtmfEvent = call.ResponseStream.Current;
                    var dto = DtmfEventWebSocketDto.FromProto((int)instanceId, dtmfEvent);
                    await _websockets.BroadcastMessage(WebSocketChannel.InstanceDtmf, dto);
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (RpcException rpc) when (rpc.StatusCode == StatusCode.Cancelled)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Incoming calls live stream error for instance {InstanceId}", instanceId);

                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(retryDelay), cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                retryDelay = Math.Min(retryDelay * 2, MaxRetryDelaySeconds);
            }
            finally
            {
                if (call is not null)
                {
                    try { call.Dispose(); }
                    catch (Exception ex) { _logger.LogError(ex, "Error disposing DTMF stream for instance {InstanceId}", instanceId); }

                    lock (_dtmfLiveLock)
                    {
                        // Only remove the entry if it still holds this loop's call. A newer
                        // registration must stay tracked.
                        if (_activeDtmfStreams.TryGetValue(instanceId, out var active) && active == call)
                        {
                            _activeDtmfStreams.Remove(instanceId);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timer callback that attempts to sync all web panel users to all AudioEngine instances.
    /// Re-entrance is prevented via a non-blocking WaitAsync(0) on the sync semaphore.
    /// </summary>
    private async void UserSyncCallback(object? state)
    {
        // WaitAsync(0) returns false at once when a sync already holds the semaphore, so this
        // timer tick is skipped instead of queuing behind it.
        var entered = await _webUserSyncLock.WaitAsync(0);
        if (!entered)
            return;
        try
        {
            await SyncWebPanelUsersToAllInstancesInternal(_shutdownCts.Token);
        }
        finally
        {
            _webUserSyncLock.Release();
        }
    }

    /// <summary>
    /// Manually triggers a web panel user sync to all instances (called from admin UI after CRUD operations).
    /// Uses WaitAsync (not TryEnter) so the caller waits for any in-flight sync to complete.
    /// </summary>
    public async Task<WebUserSyncResult> SyncWebPanelUsersToAllInstancesNow()
    {
        // Manual syncs and timer syncs share one semaphore, so at most one sync runs at a time.
        await _webUserSyncLock.WaitAsync();
        try
        {
            var result = await SyncWebPanelUsersToAllInstancesInternal(_shutdownCts.Token);
            return result;
        }
        finally
        {
            _webUserSyncLock.Release();
        }
    }

    /// <summary>
    /// Pushes all WebPanelUser records to all alive AudioEngine instances.
    /// Called from the timer callback and from the manual sync trigger.
    /// </summary>
    private async Task<WebUserSyncResult> SyncWebPanelUsersToAllInstancesInternal(CancellationToken token)
    {
        var result = new WebUserSyncResult();
        try
        {
            // Iterate the operable set (clients in the configured active list), not GetClients(),
            // which still returns clients for cached instances kept alive consciously for tunnels.
            foreach (var client in _atherInstanceManager.GetOperableClients())
            {
                if (token.IsCancellationRequested)
                    break;
                // Instances that are not alive are neither attempted nor counted as failed. They
                // do not lower the success ratio.
                if (client.IsAlive)
                {
                    result.Attempted++;
                    try
                    {
                        // SyncWebPanelUsers further checks DbContext Local state for
                        // precise additions/removals/changes since the last sync. It returns false
                        // when there was something to push but the core could not be confirmed.
                        var synced = await SyncWebPanelUsers(client, client.QuameniaInstanceId, token);
                        // A false result counts as a failure just like an exception, so the
                        // instance is named in the error log below.
                        if (!synced)
                            result.FailedInstanceIds.Add(client.QuameniaInstanceId);
                    }
                    catch (Exception ex)
                    {
                        result.FailedInstanceIds.Add(client.QuameniaInstanceId);
                        _logger.LogWarning(ex, "User sync failed for instance {InstanceId}", client.QuameniaInstanceId);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An error while enumerating clients is only logged. The counts gathered so far are
            // still reported and returned.
            _logger.LogError(ex, "Error in web panel user sync");
        }

        if (!result.FullySynced)
        {
            // SyncWebPanelUsers* deliberately do not accept the DB state as converged unless the core
            // was successfully updated, so the just-committed edit will reappear in the pending diff on
            // the next periodic/reconnect cycle. This trace names the instance(s) that missed the push.
            _logger.LogError(
                "Web panel user sync reached {Succeeded}/{Attempted} live instance(s); failed instance ids: {FailedInstanceIds}. The just-committed change did not propagate to those instances and will be retried on the next periodic/reconnect sync.",
                result.Attempted - result.FailedInstanceIds.Count,
                result.Attempted,
                string.Join(", ", result.FailedInstanceIds));
        }

        return result;
    }

    /// <summary>
    /// Timer callback that checks each instance's health and notifies all WebSocket
    /// subscribers on the "instances" channel.
    /// </summary>
    private async void StatusNotificationCallback(object? state)
    {
        // This is async void, so an exception escaping here could not be observed by any caller.
        // Everything is caught and logged.
        try
        {
            await NotifyWebSocket();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error in status notification callback");
        }
    }

    /// <summary>
    /// Queries an instance once for the host environment of its container and stores the derived
    /// classification, so a just-connected (or re-registered) instance is evaluated without having
    /// to wait for the next health check cycle. Failures are non-fatal: the health check still
    /// classifies those instances from their connect snapshot (ID 47).
    /// </summary>
    private async Task RefreshCoreHostEnvironment(AudioEngineGrpcClient client, long instanceId, CancellationToken token)
    {
        // The linked source is cancelled either by shutdown or after 15 seconds, whichever comes
        // first.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeout.CancelAfter(TimeSpan.FromSeconds(15));
        try
        {
            // GetSystemInfo is deliberately not used: it has no host-environment fields and its stream
            // tag (264) overlaps the diagnostics fields, which would decode into a hollow payload.
            using var call = client.GetSystemInfoStream(timeout.Token);
            // Only the first snapshot is read. Disposing the call then ends the stream, and later
            // updates come from the live system info loop.
            if (await call.ResponseStream.MoveNext(timeout.Token))
                await RecordCoreHostEnvironment(instanceId, call.ResponseStream.Current.Os);
        }
        catch (RpcException rpc) when (rpc.StatusCode == StatusCode.Unimplemented)
        {
            // Core predates ID 47: host environment is unknown, which the check skips rather than
            // reporting a false HOST_OS problem (backward-compatibility contract of ID 47).
            _logger.LogDebug("Core {InstanceId} does not implement GetSystemInfoStream; host environment unknown.", instanceId);
        }
        catch (Exception ex) when (ex is OperationCanceledException or RpcException)
        {
            // Cancellation caused by the outer token means shutdown and is not logged. A timeout,
            // or any other gRPC error, is logged at debug level.
            if (!token.IsCancellationRequested)
                _logger.LogDebug(ex, "Could not read the host environment of instance {InstanceId}", instanceId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not read the host environment of instance {InstanceId}", instanceId);
        }
    }

    /// <summary>
    /// Stores the host environment of an instance derived from a system information snapshot and,
    /// when a new classification was stored, pushes a notification over the health domain so the
    /// self-check banner refreshes without waiting for the next poll. The notification is only
    /// sent when the classification actually changed — including the skipped (unknown/unattributed)
    /// states, some of which (CONTAINER_HOST_OS_MISSING) are fail-loud — which keeps the periodic
    /// system info stream from rebroadcasting an unchanged classification on every tick.
    /// </summary>
    private async Task RecordCoreHostEnvironment(long instanceId, OperatingSystemInfo? os)
    {
        if (os is null)
            return;

        // The container host network is passed only when the core runs in a container. Outside a
        // container it is always null.
        var hostEnvironment = HostEnvironment.Evaluate(
            os.InContainer,
            os.ContainerHostOs,
            os.InContainer ? os.ContainerHostNetwork : null);

        // SetHostEnvironment returning false means the classification did not change. Nothing is
        // logged or broadcast, which keeps repeated snapshots quiet.
        if (!_atherInstanceManager.SetHostEnvironment(instanceId, hostEnvironment))
            return;

        // Only these three states are logged as warnings. Every changed state, including those not
        // listed, still triggers the notification below.
        switch (hostEnvironment.State)
        {
            case HostEnvironmentState.HostOsMissing:
            case HostEnvironmentState.HostOsUnrecognized:
            case HostEnvironmentState.LimitedNetworking:
                _logger.LogWarning("Core {InstanceId} runs in a container: {State} (HOST_OS={HostOs}, host networking={HostNetworking}).",
                    instanceId, hostEnvironment.State, hostEnvironment.HostOsValue ?? "unset", hostEnvironment.HostNetworking);
          
                break;
        }

        // Runs only after a changed classification has been stored, so clients refresh once per
        // change.
        await NotifyWebSocket();
    }
}
