using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.ChannelModels;
using ValbeLia.ChannelModels;
using ValbeLia.Data;
using ValbeLia.Protos;
using ValbeLia.Security;

namespace ValbeLia.Services.Archer;

/// <summary>A move between networks isn't one RPC. It's two connections: one to the unit's current
/// settings and one to the settings the operator typed, and no global switch changes into the other
/// without a race in the middle. So the move happens in four steps because it has to.
///
///   1. Admin asks the unit to apply the new settings and arm a watchdog that puts the old ones
///      back by itself if nobody confirms inside the window.
///   2. Settle. Admin waits a few seconds and gives the application a chance to fail before it
///      trusts the unit. Nothing observed at this point is evidence, because we aren't committed.
///   3. Follow it. If the change carries the gRPC session, Admin's own connection dies with the
///      old address: it is pointed at the new address or, for a move onto DHCP, found again by the
///      unit's CoreId over mDNS. If it carries nothing, Admin simply waits to hear the new address
///      on its own connection.
///   4. Confirm. Whichever connection Admin got back, it tells the unit this commit is agreed, and
///      the unit disarms the watchdog. No confirmation and it goes back to where it was.</summary>
public sealed record ArcherNetworkChange(
    long InstanceId,
    string Interface,
    ArcherNetworkChangePhase Phase,
    string Message,
    string? OldGrpcUri,
    string? NewGrpcUri,
    DateTimeOffset StartedAt,
    DateTimeOffset? FinishedAt)
{
    /// <summary>While a change is being followed, or is waiting for the unit to come back on DHCP.</summary>
    public bool Active => Phase is ArcherNetworkChangePhase.Applying or ArcherNetworkChangePhase.Reconnecting;
}

public sealed class ArcherNetworkChanges
{
    /// <summary>Long enough for the application to fail or to take effect. The phase is reported
    /// to the operator so a pause here does not look like a hang.</summary>
    private static readonly TimeSpan SettleTime = TimeSpan.FromSeconds(6);

    /// <summary>How much of the revert window is left for the last step. Leaving none risks the
    /// unit reverting between Admin deciding to confirm and the confirmation arriving.</summary>
    private static readonly TimeSpan ConfirmMargin = TimeSpan.FromSeconds(15);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AtherInstanceManager _instances;
    private readonly ChannelWriter<AtherInstanceControllerToGrpcWorker> _workers;
    private readonly ILogger<ArcherNetworkChanges> _logger;
    /// <summary>
    /// One entry per unit. A new start overwrites the previous finished record.
    /// </summary>
    private readonly ConcurrentDictionary<long, ArcherNetworkChange> _changes = new();
    /// <summary>Units whose start request is still being processed.</summary>
    private readonly ConcurrentDictionary<long, byte> _starting = new();

    public ArcherNetworkChanges(
        IServiceScopeFactory scopeFactory,
        AtherInstanceManager instances,
        ChannelWriter<AtherInstanceControllerToGrpcWorker> workers,
        ILogger<ArcherNetworkChanges> logger)
    {
        _scopeFactory = scopeFactory;
        _instances = instances;
        _workers = workers;
        _logger = logger;
    }

    /// <summary>
    /// Returns the latest change, finished or not. It returns null if none has started since the
    /// process began, because the store is in memory.
    /// </summary>
    public ArcherNetworkChange? Get(long instanceId) => _changes.GetValueOrDefault(instanceId);

    /// <summary>Start a move and follow it in the background. Returns null once the unit has
    /// accepted the settings and a change is running, otherwise the reason it was refused.</summary>
    public async Task<string?> StartAsync(
        long instanceId,
        string iface,
        ArcherNetworkConfigDto config,
        int revertAfterS,
        string user,
        CancellationToken cancellationToken)
    {
        if (!_starting.TryAdd(instanceId, 0))
            return "A network change is already running for this unit.";
        try
        {
            return await StartCoreAsync(instanceId, iface, config, revertAfterS, user, cancellationToken);
        }
        finally
        {
            _starting.TryRemove(instanceId, out _);
        }
    }

    private async Task<string?> StartCoreAsync(
        long instanceId,
        string iface,
        ArcherNetworkConfigDto config,
        int revertAfterS,
        string user,
        CancellationToken cancellationToken)
    {
        // Only an Active change blocks a new one. Confirmed, Reverted or Failed changes are
        // replaced.
        if (_changes.TryGetValue(instanceId, out var running) && running.Active)
            return "A network change is already running for this unit.";

        var proto = ArcherNetwork.ToProto(config);
        if (proto is null) return "Choose DHCP, a static address or the default settings.";

        var client = _instances.GetClient(instanceId);
        if (client is null || !client.IsAlive) return "The unit is not connected.";

        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var instance = await context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
        if (instance is null) return "The unit is not in Admin.";

        // Refuse before asking the unit to apply anything if it has no such port.
        var port = (await client.Archer.GetNetwork(cancellationToken)).Ports
            .FirstOrDefault(p => p.Interface == iface);
        if (port is null) return $"The unit has no port named {iface}.";

        var adminHost = ArcherNetwork.HostOf(instance.GrpcUri);
        // This decides everything after it: whether Admin must follow the unit, and whether a
        // revert time is mandatory.
        var carriesAdmin = ArcherNetwork.Carries(port.Addresses, adminHost);

        // Following a move that can strand Admin is only safe with a watchdog on the far side.
        // A revert time of zero means the unit would stay wherever Admin last put it, which here
        // is unreachable.
        if (carriesAdmin && revertAfterS == 0)
        {
            return "Admin reaches the unit through this port, so the change must revert by itself "
                + "if Admin loses the unit. Keep a confirmation time.";
        }

        // The CoreId of the unit Admin is talking to, so that after a DHCP move the same unit can be
        // told apart from the others on the network.
        string? identity = null;
        if (carriesAdmin)
        {
            // This is probed before applying because afterwards the old address may never answer
            // again. A null CoreId here makes the DHCP search find nothing.
            identity = (await CoreProbe.ProbeAsync(instance.GrpcUri, instance.TlsCaCertificatePem,
                instance.GrpcApiKey, CoreProbe.DefaultTimeout, cancellationToken)).Status?.CoreId;
        }

        // proto cannot be null here; a null proto was refused above.
        var applied = await client.Archer.SetNetwork(iface, proto!, revertAfterS, cancellationToken);
        if (!applied.Ok) return applied.Error;

        // A move onto a fixed address that already carried Admin is a move of Admin as well, to the
        // address the operator typed. Anything else of that is left to settle or to fail.
        string? newUri = null;
        if (carriesAdmin && proto!.Mode == ArcherNetworkMode.Static)
        {
            var newHost = ArcherNetwork.AddressHost(proto.Address);
            // A static address on the same host means Admin's connection survives, so there is
            // nothing to follow.
            if (!string.Equals(newHost, adminHost, StringComparison.OrdinalIgnoreCase))
                newUri = ArcherNetwork.WithHost(instance.GrpcUri, newHost);
        }

        _changes[instanceId] = new ArcherNetworkChange(instanceId, iface,
            ArcherNetworkChangePhase.Applying, "Applying the new settings",
            instance.GrpcUri, newUri, DateTimeOffset.UtcNow, null);

        _logger.LogWarning("Archer network change on instance {InstanceId} port {Interface} by {User}; "
            + "Admin path affected: {Affected}", instanceId, iface, user, carriesAdmin);

        // Example: with revertAfterS of 60 the last confirmation is sent no later than 45 s after
        // start (60 − 15). Anything under 30 counts as 30, so 10 gives a 15 s deadline. The 6 s
        // settle comes out of this same budget.
        var deadline = DateTimeOffset.UtcNow + TimeSpan.FromSeconds(Math.Max(revertAfterS, 30)) - ConfirmMargin;
        // The request's token is not passed, so the follow outlives the HTTP call. Its exceptions
        // are caught inside FollowAsync and end the change as Failed.
        _ = Task.Run(() => FollowAsync(instanceId, iface, carriesAdmin, proto!.Mode,
            instance.GrpcUri, newUri, identity, revertAfterS, deadline));
        return null;
    }

    private async Task FollowAsync(
        long instanceId,
        string iface,
        bool carriesAdmin,
        ArcherNetworkMode mode,
        string oldUri,
        string? newUri,
        string? identity,
        int revertAfterS,
        DateTimeOffset deadline)
    {
        try
        {
            // Settling happens before any confirmation attempt, so a confirm cannot land on
            // settings that are about to fail.
            await Task.Delay(SettleTime);

            // Nobody is waiting in this mode, so there is nobody to confirm: the change stays and
            // the operator sees what the unit reports when it is next reached.
            if (revertAfterS == 0)
            {
                // StartAsync refuses zero when the port carries Admin, so this branch only runs
                // for ports Admin does not use.
                Finish(instanceId, ArcherNetworkChangePhase.Confirmed,
                    "Applied. The unit keeps the settings.");
                return;
            }

            if (!carriesAdmin)
            {
                // Admin keeps its own connection, so the unit's answer is on this one: revert means
                // the unit stops answering here, confirm means it still does.
                if (!await ConfirmWhenReachableAsync(instanceId, iface, deadline))
                    Finish(instanceId, ArcherNetworkChangePhase.Reverted,
                        "The unit did not confirm in time, so it goes back to its previous settings by itself.");
                return;
            }

            if (newUri is not null)
            {
                // A new fixed address: follow the unit across the move, and confirm on the new
                // address rather than the one that has gone away.
                Set(instanceId, ArcherNetworkChangePhase.Reconnecting, $"Reconnecting to the unit at {newUri}");
                // The worker is now pointed at newUri, and the loop below waits for its client to
                // come alive there.
                await MoveAsync(instanceId, newUri);

                var confirmed = await ConfirmWhenReachableAsync(instanceId, iface, deadline);
                // A refused confirmation also returns true here, so the move back is only for
                // silence on the new address.
                if (confirmed) return;

                // No answer on the new address. Put Admin back on the old one so the operator is not
                // left staring at a unit they can no longer see, and tell them the unit goes back by itself.
                await MoveAsync(instanceId, oldUri);
                Finish(instanceId, ArcherNetworkChangePhase.Reverted,
                    $"Admin could not reach the unit at {newUri}, so the unit goes back to its previous settings by itself.");
                return;
            }

            if (mode != ArcherNetworkMode.Dhcp)
            {
                // Nothing to follow: confirm on the connection Admin already has.
                if (!await ConfirmWhenReachableAsync(instanceId, iface, deadline))
                    Finish(instanceId, ArcherNetworkChangePhase.Reverted,
                        "The unit did not confirm in time, so it goes back to its previous settings by itself.");
                return;
            }

            // A move onto DHCP: the old connection goes but the unit is still there, just somewhere
            // else, with a new address and so possibly a new gRPC endpoint on that address. Give it
            // a moment, then see whether it answers where it was.
            Set(instanceId, ArcherNetworkChangePhase.Reconnecting, "Waiting for the unit to get an address from DHCP");
            // This short wait has its own 20 s limit, not the overall deadline, so time is left
            // for the mDNS search.
            if (await ConfirmWhenReachableAsync(instanceId, iface,
                    DateTimeOffset.UtcNow + TimeSpan.FromSeconds(20)))
                return;

            // By now Admin has not moved, so the stored GrpcUri still equals oldUri, which the
            // lookup below relies on.
            var found = await FindByIdentityAsync(oldUri, identity, deadline);
            if (found is not null)
            {
                Set(instanceId, ArcherNetworkChangePhase.Reconnecting, $"Found the unit at {found}; reconnecting");
                await MoveAsync(instanceId, found);

                if (await ConfirmWhenReachableAsync(instanceId, iface, deadline))
                    return;

                // It was there, and it stopped being there. Do not leave Admin pointed at an address
                // that does not answer.
                await MoveAsync(instanceId, oldUri);
            }

            Finish(instanceId, ArcherNetworkChangePhase.Reverted,
                "Admin could not find the unit on its new DHCP address, so the unit goes back to its previous settings by itself.");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Archer network change on instance {InstanceId} failed", instanceId);
            Finish(instanceId, ArcherNetworkChangePhase.Failed,
                $"Admin lost track of the change ({ex.Message}). The unit reverts by itself unless the change is confirmed.");
        }
    }

    /// <summary>Keeps asking the unit to confirm until it accepts or the revert time is gone. A
    /// repeated request is harmless: the unit disarms a watchdog that is already disarmed, and a
    /// revert that has already happened is reported rather than undone.</summary>
    private async Task<bool> ConfirmWhenReachableAsync(long instanceId, string iface, DateTimeOffset deadline)
    {
        while (DateTimeOffset.UtcNow < deadline)
        {
            var client = _instances.GetClient(instanceId);
            if (client is not null && client.IsAlive)
            {
                try
                {
                    var response = await client.Archer.ConfirmNetwork(iface, CancellationToken.None);
                    if (response.Ok)
                    {
                        Finish(instanceId, ArcherNetworkChangePhase.Confirmed, "Applied and confirmed. Admin reaches the unit.");
                        return true;
                    }

                    // The rollback won. That is an answer, and there is nothing left to wait for.
                    Finish(instanceId, ArcherNetworkChangePhase.Failed, $"The unit did not accept the confirmation: {response.Error}");
                    // True means the unit answered, not that it confirmed. Callers stop on either
                    // answer, and the phase has already been finished here as Confirmed or Failed.
                    return true;
                }
                catch (Grpc.Core.RpcException)
                {
                    // Not reachable this second. The unit may simply not be up yet.
                }
            }

            // Poll every 2 s while the unit is unreachable or the client is not alive.
            await Task.Delay(TimeSpan.FromSeconds(2));
        }

        // False finishes nothing. The caller decides the final phase.
        return false;
    }

    /// <summary>Scan for the unit by its id over mDNS, which is how a unit that has just come up on a
    /// DHCP address is found again. A scan that is not already running is started here and stopped
    /// again to leave the network quiet.</summary>
    private async Task<string?> FindByIdentityAsync(string oldUri, string? identity, DateTimeOffset deadline)
    {
        if (string.IsNullOrEmpty(identity)) return null;

        using var scope = _scopeFactory.CreateScope();
        var scanner = scope.ServiceProvider.GetService<QuameniaInstanceMdnsScanService>();
        if (scanner is null) return null;

        // A candidate is only the unit if it proves it with the same trust settings Admin holds for
        // the unit at its old address.
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var instance = await context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.GrpcUri == oldUri);
        if (instance is null) return null;

        // A scan that was already running belongs to someone else and is left running.
        var startedScan = !scanner.IsScanning;
        if (startedScan) scanner.StartScan();

        try
        {
            // The unit keeps its port when it changes its address, so its endpoint on the new
            // address is the same endpoint on whatever address it answers from.
            var oldHost = ArcherNetwork.HostOf(oldUri);
            while (DateTimeOffset.UtcNow < deadline)
            {
                foreach (var discovered in scanner.GetLastDiscovered())
                {
                    // The old address was already tried during the 20 s wait.
                    if (string.IsNullOrEmpty(discovered.IpAddress) || discovered.IpAddress == oldHost) continue;

                    // Addresses that cannot form a URI are skipped.
                    var uri = ArcherNetwork.WithHost(oldUri, discovered.IpAddress);
                    if (uri is null) continue;

                    var probe = await CoreProbe.ProbeAsync(uri, instance.TlsCaCertificatePem, instance.GrpcApiKey,
                        CoreProbe.DefaultTimeout, CancellationToken.None);
                    // Only an exact CoreId match counts; a different unit on the network is probed
                    // and passed over.
                    if (probe.Status?.CoreId == identity) return uri;
                }

                // Rescan every 3 s until the deadline.
                await Task.Delay(TimeSpan.FromSeconds(3));
            }

            return null;
        }
        finally
        {
            // Runs even when the search throws or is cancelled, so a scan started here never
            // outlives the search.
            if (startedScan) scanner.StopScan();
        }
    }

    /// <summary>Point Admin at a unit's new address. The open connection is the one to the old
    /// address, so the worker for this unit has to be told as well. The trust settings are
    /// registered again under the new address.</summary>
    private async Task MoveAsync(long instanceId, string grpcUri)
    {
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        // Tracked, unlike the other lookups, because it is saved below.
        var instance = await context.AtherInstance.FirstOrDefaultAsync(i => i.Id == instanceId);
        // A move to the address already stored does nothing, so moving back after a failed follow
        // is harmless.
        if (instance is null || instance.GrpcUri == grpcUri) return;

        instance.GrpcUri = grpcUri;
        await context.SaveChangesAsync();

        // The trust settings for the new address are registered before the worker is told, so its
        // reconnect finds them.
        CoreTrust.Set(instanceId, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);

        await _workers.WriteAsync(new AtherInstanceControllerToGrpcWorker
        {
            CrudOperation = CrudOperation.Update,
            AtherInstance = instance
        });

        _logger.LogWarning("Archer instance {InstanceId} now reached at {GrpcUri}", instanceId, grpcUri);
    }

    private void Set(long instanceId, ArcherNetworkChangePhase phase, string message)
    {
        // The update keeps StartedAt, the interface and the URIs. The fallback only runs if no
        // record exists, and then the interface is empty.
        _changes.AddOrUpdate(
            instanceId,
            _ => new ArcherNetworkChange(instanceId, "", phase, message, null, null, DateTimeOffset.UtcNow, null),
            (_, current) => current with { Phase = phase, Message = message });
    }

    private void Finish(long instanceId, ArcherNetworkChangePhase phase, string message)
    {
        // Setting FinishedAt and a phase that is not Active lets StartAsync accept the next change
        // for this unit.
        _changes.AddOrUpdate(
            instanceId,
            _ => new ArcherNetworkChange(instanceId, "", phase, message, null, null, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow),
            (_, current) => current with { Phase = phase, Message = message, FinishedAt = DateTimeOffset.UtcNow });

        _logger.LogWarning("Archer network change on instance {InstanceId} ended {Phase}: {Message}",
            instanceId, phase, message);
    }
}
