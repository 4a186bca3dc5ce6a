using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Versioning;
using ValbeLia.WebServer.Models;

namespace ValbeLia;

/// <summary>
/// The worker's life cycle and the per-instance connection loop: a client and a heartbeat stream
/// for every stored instance, the work done each time a core (re)connects, and the retries while
/// it is unreachable. Written from the fields, constants and callers of the other pieces.
/// </summary>
public partial class GrpcWorker
{
    private SystemStatusModel? _status;

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        List<AtherInstanceModel> instances;
        using (var scope = _scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            instances = await context.AtherInstance.AsNoTracking().ToListAsync(cancellationToken);
            // A standby or witness also holds its primary's key and CA to fall back on.
            foreach (var instance in instances.Where(i => i.Id != null))
                await Services.RedundancyClusterService.RestoreInheritedAccessAsync(context, instance.Id!.Value, cancellationToken);
            // The status page shows whether this worker runs.
            _status = scope.ServiceProvider.GetRequiredService<SystemStatusModel>();
            _status.GrpcWorkerRunning = true;
        }

        foreach (var instance in instances.Where(i => i.Id != null))
        {
            var id = instance.Id!.Value;
            Security.CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
            _atherInstanceManager.AddClient(id, new AudioEngineGrpcClient((int)id, instance.GrpcUri, _websockets));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(_shutdownCts.Token);
            _cancellationTokenSources[id] = cts;
            _heartbeatTasks[id] = MaintainHeartbeatStream(instance, cts);
        }

        _configListenerTask = ProcessConfigurationChangesAsync(_shutdownCts.Token);
        _statusNotificationTimer.Change(TimeSpan.FromSeconds(StatusNotificationIntervalSeconds), TimeSpan.FromSeconds(StatusNotificationIntervalSeconds));
        _userSyncTimer.Change(TimeSpan.FromSeconds(UserSyncIntervalSeconds), TimeSpan.FromSeconds(UserSyncIntervalSeconds));
        _logger.LogInformation("gRPC worker started with {Count} instance(s)", instances.Count);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _statusNotificationTimer.Change(Timeout.Infinite, Timeout.Infinite);
        _userSyncTimer.Change(Timeout.Infinite, Timeout.Infinite);
        await _shutdownCts.CancelAsync();
        foreach (var cts in _cancellationTokenSources.Values)
            await cts.CancelAsync();

        var running = _heartbeatTasks.Values.ToList();
        if (_configListenerTask != null)
            running.Add(_configListenerTask);
        try
        {
            await Task.WhenAll(running).WaitAsync(cancellationToken);
        }
        catch (Exception ex) when (ex is OperationCanceledException or System.Threading.Channels.ChannelClosedException)
        {
        }
        _atherInstanceManager.ClearClients();
        // Kept from the start: the host may already be tearing down its services by now.
        if (_status != null)
            _status.GrpcWorkerRunning = false;
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _statusNotificationTimer.Dispose();
        _userSyncTimer.Dispose();
        foreach (var cts in _cancellationTokenSources.Values)
            cts.Dispose();
        _shutdownCts.Dispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Keeps the instance's heartbeat stream open for as long as the instance is monitored. Each
    /// time the stream opens the core counts as online and is brought up to date; when it fails
    /// the core counts as offline and the stream is opened again after a growing delay, or at
    /// once when a recheck is asked for.
    /// </summary>
    private async Task MaintainHeartbeatStream(AtherInstanceModel instance, CancellationTokenSource cts)
    {
        var instanceId = instance.Id!.Value;
        var token = cts.Token;
        var retryDelay = InitialRetryDelaySeconds;

        while (!token.IsCancellationRequested)
        {
            var client = _atherInstanceManager.GetClient(instanceId);
            if (client == null)
                return;

            var credentialsRefused = false;
            try
            {
                using var call = client.GetHeartbeatStream(token);
                var connected = false;
                while (await call.ResponseStream.MoveNext(token))
                {
                    if (!connected)
                    {
                        connected = true;
                        client.SetAlive(true);
                        retryDelay = InitialRetryDelaySeconds;
                        _logger.LogInformation("Instance {InstanceId} is online at {Uri}", instanceId, client.ServiceEndpoint);
                        await OnConnectedAsync(instance, client, token);
                        await NotifyWebSocket();
                    }
                    client.UpdateHeartbeat();
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                break;
            }
            catch (RpcException ex)
            {
                credentialsRefused = ex.StatusCode is StatusCode.Unauthenticated or StatusCode.PermissionDenied;
                _logger.LogDebug("Heartbeat stream of instance {InstanceId} failed: {Status}", instanceId, ex.Status);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Heartbeat stream of instance {InstanceId} failed", instanceId);
            }

            var wasAlive = client.IsAlive;
            client.SetAlive(false);
            if (wasAlive)
            {
                _logger.LogWarning("Instance {InstanceId} went offline", instanceId);
                await NotifyWebSocket();
            }
            await ObserveAccessAsync(instance, credentialsRefused, token);

            // The wait ends early when a recheck cancels it.
            var retry = CancellationTokenSource.CreateLinkedTokenSource(token);
            _forceRetryCts[instanceId] = retry;
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(retryDelay), retry.Token);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                _forceRetryCts.TryRemove(new KeyValuePair<long, CancellationTokenSource>(instanceId, retry));
                retry.Dispose();
            }
            retryDelay = Math.Min(retryDelay * 2, MaxRetryDelaySeconds);
        }

        _atherInstanceManager.GetClient(instanceId)?.SetAlive(false);
    }

    /// <summary>
    /// What a (re)connected core is brought up to date with: its version check, start time, host
    /// environment, capabilities, gRPC access, controller record, pending certificates, inventory,
    /// PTP status, system events and the active configuration.
    /// </summary>
    private async Task OnConnectedAsync(AtherInstanceModel instance, AudioEngineGrpcClient client, CancellationToken token)
    {
        var instanceId = instance.Id!.Value;
        DateTime? coreStart = null;
        try
        {
            var info = await client.GetServerInfo(token);
            if (info.StartUnixTime > 0)
                coreStart = DateTimeOffset.FromUnixTimeSeconds(info.StartUnixTime).UtcDateTime;
            _atherInstanceManager.SetAssessment(instanceId,
                CoreVersionEvaluator.Evaluate(AdminVersion.Current, true, info.Semver, info.IsRelease));
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
        {
            _atherInstanceManager.SetAssessment(instanceId, CoreVersionEvaluator.Evaluate(AdminVersion.Current, false, null, false));
        }
        catch (RpcException ex)
        {
            _logger.LogDebug(ex, "Could not read the server info of instance {InstanceId}", instanceId);
        }
        _atherInstanceManager.SetStartTime(instanceId, coreStart ?? DateTime.UtcNow);

        await RefreshCoreHostEnvironment(client, instanceId, token);
        await _coreCapabilities.RefreshAsync(instanceId, client.Channel, token);
        await ConfigureGrpcAccessAsync(instanceId, client, token);
        try
        {
            await _coreController.ReconcileAsync(instanceId, token);
            await _coreCertificates.ApplyPendingAsync(instanceId, token);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Could not bring the controller or certificates of instance {InstanceId} up to date", instanceId);
        }

        if (_atherInstanceManager.TryClaimInventoryRefresh(instanceId, coreStart, InventoryRefreshCooldown, CoreRestartTolerance))
            _inventoryRefreshTasks[instanceId] = RefreshInventoryAsync(instanceId, client, token);

        if (!_ptpStatusTasks.ContainsKey(instanceId) || _ptpStatusTasks[instanceId].IsCompleted)
            _ptpStatusTasks[instanceId] = MaintainPtpStatusStream(instanceId, token);

        _ = _systemEventMonitor.RunAsync(client, instanceId, token);
        _ = ReconcileActiveConfigurationAsync(instanceId, token);
        _configurationDrift.RequestCheck();
    }

    private async Task RefreshInventoryAsync(long instanceId, AudioEngineGrpcClient client, CancellationToken token)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            await _inventoryRefresher.RefreshAllAsync(context, instanceId, client.Channel, token);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // A failed pull does not hold the next one back.
            _atherInstanceManager.ReleaseInventoryRefresh(instanceId);
            _logger.LogWarning(ex, "Could not refresh the inventory of instance {InstanceId}", instanceId);
        }
    }

    /// <summary>
    /// Follows the core's PTP status for as long as it is connected and records each report.
    /// </summary>
    private async Task MaintainPtpStatusStream(long instanceId, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            var client = _atherInstanceManager.GetClient(instanceId);
            if (client == null || !client.IsAlive)
                return;
            try
            {
                using var call = client.GetPtpStatusStream(token);
                lock (_activePtpStatusStreams)
                    _activePtpStatusStreams[instanceId] = call;
                while (await call.ResponseStream.MoveNext(token))
                {
                    var status = call.ResponseStream.Current;
                    var report = new PtpReport(status.Synced, status.PtpMaster, false, null, [], null, status.Domain);
                    if (_atherInstanceManager.SetPtpStatus(instanceId, report))
                    {
                        RefreshGlobalPtpModel();
                        await NotifyWebSocket();
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                return;
            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
            {
                return;
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "PTP status stream of instance {InstanceId} failed", instanceId);
            }
            finally
            {
                lock (_activePtpStatusStreams)
                    _activePtpStatusStreams.Remove(instanceId);
            }

            try
            {
                await Task.Delay(TimeSpan.FromSeconds(PtpStreamRetryDelaySeconds), token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>Sends every instance's status to the websocket's AtherInstancesStatus channel.</summary>
    private Task NotifyWebSocket()
        => _websockets.BroadcastMessage(WebSocketChannel.AtherInstancesStatus, BuildStatusPayload());

    /// <summary>
    /// Retries every offline instance now and waits, at most a few seconds, for them to answer.
    /// </summary>
    public async Task RecheckDisconnectedInstances()
    {
        await _recheckLock.WaitAsync();
        try
        {
            var offline = _atherInstanceManager.GetStatuses().Where(s => !s.Value).Select(s => s.Key).ToList();
            foreach (var id in offline)
                if (_forceRetryCts.TryGetValue(id, out var retry))
                    retry.Cancel();

            var deadline = DateTime.UtcNow.AddSeconds(RecheckTimeoutSeconds);
            while (DateTime.UtcNow < deadline && offline.Any(id => _atherInstanceManager.GetClient(id)?.IsAlive == false))
                await Task.Delay(200);
        }
        finally
        {
            _recheckLock.Release();
        }
    }

    /// <summary>Retries the offline instances now and sends the resulting statuses.</summary>
    public async Task ForceHeartbeatRecheck()
    {
        await RecheckDisconnectedInstances();
        await NotifyWebSocket();
    }
}
