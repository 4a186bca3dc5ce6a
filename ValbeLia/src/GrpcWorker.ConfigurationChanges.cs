/*
 * Reads instance configuration changes from a channel in order and keeps each instance's gRPC
 * client, trust entry, heartbeat task and cached per-instance state in step with them. Create
 * registers trust, builds a client and starts a heartbeat with its own cancellation source. Update
 * rebuilds only when the endpoint or its trust differs. Destroy cancels and awaits the heartbeat
 * before clearing the state. The cancellation-source and heartbeat-task dictionaries are keyed by
 * instance id and are filled and emptied together. A separate routine probes an instance's auth
 * mode and syncs credential keys when that mode uses them.
 */
using System.Collections.Concurrent;
using ValbeLia.ChannelModels;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.Services;

namespace ValbeLia;

public partial class GrpcWorker : IHostedService, IDisposable
{
    /// <summary>
    /// Changes are handled one at a time, so awaiting a heartbeat in Update or Destroy holds back
    /// later changes until it ends. The loop stops when the token cancels or the channel completes.
    /// </summary>
    private async Task ProcessConfigurationChangesAsync(CancellationToken cancellationToken)
    {
        await foreach (var change in _atherInstanceControllerToGrpcWorker.ReadAllAsync(cancellationToken))
        {
            try
            {
                switch (change.CrudOperation)
                {
                    case CrudOperation.Create:
                        if (change.AtherInstance?.Id == null)
                        {
                            _logger.LogError("Cannot create GRPC client for Quamenia instance with null Id");
                            // Inside the switch, continue skips to the next change in the channel.
                            continue;
                        }

                        var instanceIdCreate = change.AtherInstance.Id.Value;
                        // Trust is recorded before the client is built; the Update branch later
                        // compares a client's TLS settings against this table through Describe.
                        Security.CoreTrust.Set(instanceIdCreate, change.AtherInstance.GrpcUri, null, false, null);
                        var newClientCreate = new AudioEngineGrpcClient((int)change.AtherInstance.Id.Value, change.AtherInstance.GrpcUri, _websockets);
                        _atherInstanceManager.AddClient(instanceIdCreate, newClientCreate);

                        // Create cancellation token for this instance
                        var cts = new CancellationTokenSource();
                        // Stored so a later Update or Destroy can cancel this instance's
                        // heartbeat.
                        _cancellationTokenSources[instanceIdCreate] = cts;

                        // Start heartbeat monitoring
                        var task = MaintainHeartbeatStream(change.AtherInstance, cts);
                        // Kept so later branches can await the heartbeat's end before replacing or
                        // removing the client.
                        _heartbeatTasks[instanceIdCreate] = task;

                        _logger.LogInformation("Created and started monitoring GRPC client for instance {InstanceId}", change.AtherInstance.Id);
                        break;

                    case CrudOperation.Update:
                        if (change.AtherInstance?.Id == null)
                        {
                            _logger.LogError("Cannot update GRPC client for Quamenia instance with null Id");
                            continue;
                        }

                        var instanceIdUpdate = change.AtherInstance.Id.Value;
                        // Null when no client is registered for this id.
                        var existingClient = _atherInstanceManager.GetClient(instanceIdUpdate);

                        // Rebuilt when there is none yet (a first attempt on an address that doesn't
                        // parse leaves none), when the URI changed, or when the trust it was
                        // created with (TLS, verified) no longer matches the trust table.
                        if (existingClient == null || existingClient.ServiceEndpoint != change.AtherInstance.GrpcUri
                            || (existingClient.UsesTls, existingClient.TlsVerified) != Security.CoreTrust.Describe(change.AtherInstance.GrpcUri))
                        {
                            // Cancel existing heartbeat task
                            if (_cancellationTokenSources.TryRemove(instanceIdUpdate, out var oldCts))
                            {
                                // Cancelling first lets the awaited task below finish instead of
                                // running on.
                                await oldCts.CancelAsync();
                            }

                            if (_heartbeatTasks.TryRemove(instanceIdUpdate, out var oldTask))
                            {
                                // If this await throws, the outer catch logs it and no replacement
                                // client or heartbeat is started for this change.
                                await oldTask;
                            }

                            // Create new client with updated URI
                            _atherInstanceManager.ReleaseInventoryRefresh(instanceIdUpdate);
                            // The replacement client is built from the new URI and registered
                            // after the old heartbeat has ended.
                            var newClientUpdate = new AudioEngineGrpcClient((int)change.AtherInstance.Id.Value, change.AtherInstance.GrpcUri, _websockets);
                            _atherInstanceManager.AddClient(instanceIdUpdate, newClientUpdate);

                            // Create new cancellation token and start new heartbeat
                            var newCts = new CancellationTokenSource();
                            _cancellationTokenSources[instanceIdUpdate] = newCts;

                            var newTask = MaintainHeartbeatStream(change.AtherInstance, newCts);
                            _heartbeatTasks[instanceIdUpdate] = newTask;

                            _logger.LogInformation("Updated GRPC client for instance {InstanceId} with new URI or trust", instanceIdUpdate);
                        }
                        // If the endpoint and trust both match, the existing client and heartbeat
                        // are left running.
                        break;

                    case CrudOperation.Destroy:
                        if (change.AtherInstance?.Id == null)
                        {
                            _logger.LogError("Cannot destroy GRPC client for Quamenia instance with null Id");
                            continue;
                        }

                        var instanceIdDestroy = change.AtherInstance.Id.Value;

                        // Cancel heartbeat monitoring
                        if (_cancellationTokenSources.TryRemove(instanceIdDestroy, out var ctsDestroy))
                        {
                            await ctsDestroy.CancelAsync();
                        }

                        // Wait for task to complete
                        if (_heartbeatTasks.TryRemove(instanceIdDestroy, out var taskDestroy))
                        {
                            // The removals below run only after the heartbeat task has finished.
                            await taskDestroy;
                        }

                        // Remove client
                        _atherInstanceManager.RemoveClient(instanceIdDestroy);
                        Security.CoreTrust.Remove(instanceIdDestroy);
                        _atherInstanceManager.RemoveAssessment(instanceIdDestroy);
                        _coreCapabilities.Remove(instanceIdDestroy);
                        _atherInstanceManager.RemoveStartTime(instanceIdDestroy);
                        _atherInstanceManager.RemoveHostEnvironment(instanceIdDestroy);
                        _atherInstanceManager.ReleaseInventoryRefresh(instanceIdDestroy);
                        _inventoryRefreshTasks.TryRemove(instanceIdDestroy, out _);
                        _inventoryRefresher.Forget(instanceIdDestroy);
                        // The global PTP model is recomputed only when a stored status was
                        // actually removed.
                        if (_atherInstanceManager.RemovePtpStatus(instanceIdDestroy))
                            RefreshGlobalPtpModel();

                        _atherInstanceManager.SetOverride(instanceIdDestroy, null, null);

                        _logger.LogInformation("Destroyed GRPC client for instance {InstanceId}", instanceIdDestroy);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The id may be null here, since this catch covers every branch.
                _logger.LogError(ex, "Error processing configuration change for instance {InstanceId}",
                    change.AtherInstance?.Id);
            }
        }
    }

    /// <summary>
    /// Reads the instance's gRPC auth status (with a five second timeout), records the
    /// observed mode and, when that mode uses bearer keys, syncs the matching credential keys.
    /// </summary>
    private async Task ConfigureGrpcAccessAsync(long instanceId, AudioEngineGrpcClient client,
        CancellationToken cancellationToken)
    {
        try
        {
            // Linked so that either the caller's cancellation or the five-second timeout ends the
            // probe.
            using var probeCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            probeCts.CancelAfter(TimeSpan.FromSeconds(5));
            await client.GetAuthStatus(probeCts.Token);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
        {
            client.AuthMode = null;
            _logger.LogDebug(ex, "Could not read gRPC auth status for instance {InstanceId}", instanceId);
        }

        // Converts the client's observed mode to the nullable Models.Enums type; when no mode was
        // read, the result is null.
        var mode = client.AuthMode is { } observed
            ? (Models.Enums.GrpcAuthMode?)observed
            : null;
        // Recorded even when null, so the registry reflects a failed probe as well as a successful
        // one.
        GrpcAccessRegistry.SetMode(instanceId, mode);

        // Keys are synced only for the modes that take keys; a null or Off mode stops here after
        // the mode is recorded.
        if (mode is not (Models.Enums.GrpcAuthMode.Permissive or Models.Enums.GrpcAuthMode.Required))
        {
            return;
        }

        try
        {
            await _credentialProvisioner.SyncInstanceAsync(instanceId, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
        {
            // A failed sync is only logged; the mode recorded above stays in place and the method
            // returns normally.
            _logger.LogWarning(ex, "Could not sync gRPC credential keys for instance {InstanceId}", instanceId);
        }
    }
}
