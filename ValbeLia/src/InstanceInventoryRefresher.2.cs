using System.Collections.Concurrent;
using System.Text.Json;
using Google.Protobuf.WellKnownTypes;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia;

/// <summary>
/// Keeps an instance's persisted snapshot tables — network interfaces and input/output
/// audio devices — in step with what the engine actually reports, so the editor can show a
/// stored, predictable list (with an explicit fetch button) instead of filling in whatever
/// the last open returned.
///
/// The snapshots are reconciled by their natural per-instance keys — an interface by its
/// (name, address) pair, a device by its native device id — so the row's own id stays stable
/// across refreshes and re-fetching an engine with the same devices does not churn the list.
/// Rows whose fields did not change are not rewritten.
/// </summary>
public class InstanceInventoryRefresher
{
    private readonly ILogger<InstanceInventoryRefresher> _logger;

    public InstanceInventoryRefresher(ILogger<InstanceInventoryRefresher> logger)
    {
        _logger = logger;
    }

    /// Per-call deadline for the inventory fetches: long enough for a slow engine, short
    /// enough that a hung one cannot leave the "connect" call waiting out gRPC's 24-hour
    /// default (which pins an API worker thread for the whole stall).
    public const int FetchDeadlineSeconds = 30;

    /// The refresh reads the existing rows, calls the engine (awaiting — nothing is written
    /// before the answer, so a failed fetch can never leave the stored snapshot empty) and
    /// writes with a single <c>SaveChanges</c>. Two overlapping refreshes for the same
    /// instance — a manual fetch racing the startup connect, or two fast <c>configure</c>
    /// calls — would all read the same pre-write rows and each insert the new ones; the
    /// per-instance gate below serializes whole refreshes per instance (the engine call still
    /// runs inside it, which is a touch slower than a bare read-then-write but eliminates the
    /// race outright). Reconciliation's skip-unchanged updates guard the no-contention case at
    /// the row level too.
    private readonly ConcurrentDictionary<long, SemaphoreSlim> _instanceLocks = new();

    private async Task<T> WithInstanceLock<T>(long instanceId, Func<Task<T>> work, CancellationToken token)
    {
        // One gate is created per instance id the first time it is needed, with a count of one, so
        // later callers for that id queue behind it. Different instances never wait on each other.
        var gate = _instanceLocks.GetOrAdd(instanceId, _ => new SemaphoreSlim(1, 1));
        // The wait honours the token, so a cancelled caller can leave the queue without ever
        // holding the gate.
        await gate.WaitAsync(token);
        try
        {
            return await work();
        }
        finally
        {
            // The gate is released in finally, so a failed or cancelled fetch or save still lets
            // the next queued refresh run.
            gate.Release();
        }
    }

    /// <summary>Drops an instance's refresh gate once the instance is deleted so the map
    /// does not grow for the engine's lifetime.</summary>
    public void Forget(long instanceId)
    {
        // A refresh already holding or waiting on the removed gate keeps its own reference and can
        // still release it. A later call for the same id gets a new gate.
        _instanceLocks.TryRemove(instanceId, out _);
    }

    /// Absolute deadline for one inventory fetch.
    private static DateTime Deadline() => DateTime.UtcNow.AddSeconds(FetchDeadlineSeconds);

    /// <param name="preserveOnEmpty">
    /// When the engine reports an empty inventory but the instance already has stored rows,
    /// keep those rows and return them untouched instead of reconciling them away. Used for
    /// connect-on-startup / configure-time refreshes only — an engine that is still coming up
    /// often reports nothing yet, and its address usually just changed, so clearing here would
    /// wipe the snapshot the editor reads. Manual fetch buttons pass <see langword="false"/>:
    /// an explicit "fetch network interfaces" with an empty answer means the engine really has
    /// none.
    /// </param>
    public Task<List<AtherInstanceNetworkInterfaceModel>> RefreshNetworkInterfacesAsync(
        AppDbContext context, long instanceId, GrpcChannel channel, bool preserveOnEmpty, CancellationToken token)
    {
        return WithInstanceLock(instanceId, () => RefreshNetworkInterfacesCore(context, instanceId, channel, preserveOnEmpty, token), token);
    }

    /// <inheritdoc cref="RefreshNetworkInterfacesAsync"/>
    public Task<List<AtherInstanceInputAudioDeviceModel>> RefreshInputAudioDevicesAsync(
        AppDbContext context, long instanceId, GrpcChannel channel, bool preserveOnEmpty, CancellationToken token)
    {
        return WithInstanceLock(instanceId, () => RefreshInputAudioDevicesCore(context, instanceId, channel, preserveOnEmpty, token), token);
    }

    /// <inheritdoc cref="RefreshNetworkInterfacesAsync"/>
    public Task<List<AtherInstanceOutputAudioDeviceModel>> RefreshOutputAudioDevicesAsync(
        AppDbContext context, long instanceId, GrpcChannel channel, bool preserveOnEmpty, CancellationToken token)
    {
        return WithInstanceLock(instanceId, () => RefreshOutputAudioDevicesCore(context, instanceId, channel, preserveOnEmpty, token), token);
    }

    /// <summary>
    /// Refreshes all three inventories under one per-instance gate, so a manual fetch landing
    /// in between cannot interleave half of the snapshot. The engine calls are sequential;
    /// what this buys is the cross-call exclusion. Each snapshot still commits independently
    /// inside its core.
    /// </summary>
    public Task RefreshAllAsync(AppDbContext context, long instanceId, GrpcChannel channel, CancellationToken token)
    {
        // The three cores run one after another under a single acquisition of the gate. Calling
        // the public Refresh methods here instead would try to take the same gate again; with a
        // count of one, that wait could never finish.
        return WithInstanceLock<object?>(instanceId, async () =>
        {
            // Connect-time refreshes pass true, so an engine that comes up with an empty list does
            // not wipe the stored snapshot.
            await RefreshNetworkInterfacesCore(context, instanceId, channel, true, token);
            await RefreshInputAudioDevicesCore(context, instanceId, channel, true, token);
            await RefreshOutputAudioDevicesCore(context, instanceId, channel, true, token);
            // WithInstanceLock needs a result type, so this returns a null placeholder.
            return null;
        }, token);
    }

    private async Task<List<AtherInstanceNetworkInterfaceModel>> RefreshNetworkInterfacesCore(
        AppDbContext context, long instanceId, GrpcChannel channel, bool preserveOnEmpty, CancellationToken token)
    {
        // The client is built on the caller's channel. Creating or disposing the channel is left
        // to the caller.
        var client = new Protos.SystemService.SystemServiceClient(channel);
        // Every fetch has an absolute deadline of 30 seconds after the call starts. A hung engine
        // makes the call fail before anything is written, and the gate is still released.
        var response = await client.GetNetworkInterfacesAsync(
            new GetNetworkInterfacesRequest { UserData = 0 },
            deadline: Deadline(),
            cancellationToken: token);

        // An empty interface name becomes null so that a missing name always forms the same (null,
        // address) key. Without this, an empty string and a null would form two keys, and the same
        // interface could be seen as one row removed and another added.
        var fetched = response.Interfaces
            .Select(ni => (InterfaceName: string.IsNullOrEmpty(ni.InterfaceName) ? (string?)null : ni.InterfaceName,
                IpAddress: ni.IpAddress))
            .ToList();

        return await ReconcileNetworkInterfacesAsync(context, instanceId, fetched, preserveOnEmpty, token);
    }

    /// <summary>Reconciles an instance's network-interface rows against a fetched
    /// <c>(InterfaceName, IpAddress)</c> list, keyed by that compound natural key. Kept rows
    /// retain their ids; duplicate fetched keys are collapsed. Exposed without gRPC so the
    /// duplicate-key reconcile path can be exercised directly.</summary>
    public async Task<List<AtherInstanceNetworkInterfaceModel>> ReconcileNetworkInterfacesAsync(
        AppDbContext context, long instanceId,
        IReadOnlyList<(string? InterfaceName, string IpAddress)> fetched,
        bool preserveOnEmpty, CancellationToken token)
    {
        var existing = await context.AtherInstanceNetworkInterface
            .Where(x => x.AtherInstanceModelId == instanceId)
            .ToListAsync(token);

        // The check runs after the stored rows are read, because it needs their count. When it
        // holds, the method returns before any tracked change is made.
        if (ShouldPreserve(fetched.Count, existing.Count, preserveOnEmpty, instanceId, "network interfaces"))
        {
            // The preserved rows are returned in the same order as a reconciled result, so callers
            // cannot tell the two paths apart by ordering.
            return OrderInterfaces(existing);
        }

        // An interface has no stable engine-side id, so it is matched by its natural key
        // — (name, address) — reconciled like the audio devices below: kept rows retain their
        // ids, address changes surface as removed + added rows (each at most one retained old
        // row, so duplicate fetched keys never strand a duplicate), and the write is skipped
        // when nothing changed.
        var byKey = new Dictionary<(string, string), AtherInstanceNetworkInterfaceModel>();
        var anyChange = false;
        foreach (var row in existing)
        {
            // Only the first stored row for each (name, address) key goes into the map. Each later
            // row with the same key is removed, so a stored duplicate can never be matched or
            // kept.
            if (!byKey.TryAdd((row.InterfaceName, row.IpAddress), row))
            {
                // Two stored rows share a natural key: keep the first, drop the rest.
                context.AtherInstanceNetworkInterface.Remove(row);
                anyChange = true;
            }
        }

        var kept = new List<AtherInstanceNetworkInterfaceModel>();
        var seen = new HashSet<(string, string)>();
        foreach (var item in fetched)
        {
            var key = (item.InterfaceName, item.IpAddress);
            // A repeated (name, address) pair in the fetched list is skipped after its first
            // occurrence, so it never adds a second row.
            if (!seen.Add(key))
            {
                continue;
            }

            // A matched interface row is kept as it is and nothing on it is written. The key
            // covers both of the fields it stores, so a match means there is nothing to update.
            if (byKey.TryGetValue(key, out var row))
            {
                kept.Add(row);
            }
            else
            {
                var created = new AtherInstanceNetworkInterfaceModel
                {
                    Id = null,
                    AtherInstanceModelId = instanceId,
                    InterfaceName = item.InterfaceName,
                    IpAddress = item.IpAddress
                };
                context.AtherInstanceNetworkInterface.Add(created);
                kept.Add(created);
                anyChange = true;
            }
        }

        // Stored keys that were not in the fetched list are removed. This must run after seen is
        // complete.
        foreach (var (key, row) in byKey)
        {
            if (!seen.Contains(key))
            {
                context.AtherInstanceNetworkInterface.Remove(row);
                anyChange = true;
            }
        }

        if (anyChange)
        {
            // All removals and additions for this inventory are committed together in a single
            // save.
            await context.SaveChangesAsync(token);
            _logger.LogInformation("Instance {AtherInstanceId}: stored {Count} network interfaces", instanceId, kept.Count);
        }

        return OrderInterfaces(kept);
    }

    /// <summary>Orders the rows by address (ordinal comparison).</summary>
    private static List<AtherInstanceNetworkInterfaceModel> OrderInterfaces(
        List<AtherInstanceNetworkInterfaceModel> rows)
        => rows.OrderBy(x => x.IpAddress, StringComparer.Ordinal).ToList();

    private async Task<List<AtherInstanceInputAudioDeviceModel>> RefreshInputAudioDevicesCore(
        AppDbContext context, long instanceId, GrpcChannel channel, bool preserveOnEmpty, CancellationToken token)
    {
        var client = new Protos.InputDeviceAudioService.InputDeviceAudioServiceClient(channel);
        var response = await client.GetInputAudioDevicesAsync(
            new Google.Protobuf.WellKnownTypes.Empty(),
            deadline: Deadline(),
            cancellationToken: token);

        var fetched = response.Devices
            .Select(d => new DeviceSnapshot(
                d.Id, d.Name ?? string.Empty, d.OutputChannels, d.InputChannels, d.DuplexChannels,
                d.IsDefaultOuput, d.IsDefaultInput,
                SerializeSampleRates(d.SampleRates), d.CurrentSampleRate, d.PreferredSampleRate, d.NativeFormats))
            .ToList();

        return await ReconcileInputAudioDevicesAsync(context, instanceId, fetched, preserveOnEmpty, token);
    }

    /// <inheritdoc cref="ReconcileNetworkInterfacesAsync"/>
    public async Task<List<AtherInstanceInputAudioDeviceModel>> ReconcileInputAudioDevicesAsync(
        AppDbContext context, long instanceId, IReadOnlyList<DeviceSnapshot> fetched,
        bool preserveOnEmpty, CancellationToken token)
    {
        var existing = await context.AtherInstanceInputAudioDevice
            .Where(x => x.AtherInstanceModelId == instanceId)
            .ToListAsync(token);

        if (ShouldPreserve(fetched.Count, existing.Count, preserveOnEmpty, instanceId, "input audio devices"))
        {
            return OrderDevices(existing);
        }

        var kept = new List<AtherInstanceInputAudioDeviceModel>();
        // The create delegate sets only the key, the owner and the name. Apply fills in every
        // other field, so both device kinds share one comparison and one set of writes.
        var changed = ReconcileDevices(existing, fetched, kept,
            snapshot => new AtherInstanceInputAudioDeviceModel
            {
                Id = null,
                AtherInstanceModelId = instanceId,
                DeviceId = snapshot.DeviceId,
                Name = snapshot.Name
            },
            row => context.AtherInstanceInputAudioDevice.Add(row),
            row => context.AtherInstanceInputAudioDevice.Remove(row));
        if (changed)
        {
            await context.SaveChangesAsync(token);
            _logger.LogInformation("Instance {AtherInstanceId}: stored {Count} input audio devices", instanceId, kept.Count);
        }

        return OrderDevices(kept);
    }

    private async Task<List<AtherInstanceOutputAudioDeviceModel>> RefreshOutputAudioDevicesCore(
        AppDbContext context, long instanceId, GrpcChannel channel, bool preserveOnEmpty, CancellationToken token)
    {
        var client = new Protos.OutputDeviceAudioService.OutputDeviceAudioServiceClient(channel);
        var response = await client.GetOutputAudioDevicesAsync(
            new Google.Protobuf.WellKnownTypes.Empty(),
            deadline: Deadline(),
            cancellationToken: token);

        var fetched = response.Devices
            .Select(d => new DeviceSnapshot(
                d.Id, d.Name ?? string.Empty, d.OutputChannels, d.InputChannels, d.DuplexChannels,
                d.IsDefaultOuput, d.IsDefaultInput,
                SerializeSampleRates(d.SampleRates), d.CurrentSampleRate, d.PreferredSampleRate, d.NativeFormats))
            .ToList();

        return await ReconcileOutputAudioDevicesAsync(context, instanceId, fetched, preserveOnEmpty, token);
    }

    /// <inheritdoc cref="ReconcileNetworkInterfacesAsync"/>
    public async Task<List<AtherInstanceOutputAudioDeviceModel>> ReconcileOutputAudioDevicesAsync(
        AppDbContext context, long instanceId, IReadOnlyList<DeviceSnapshot> fetched,
        bool preserveOnEmpty, CancellationToken token)
    {
        var existing = await context.AtherInstanceOutputAudioDevice
            .Where(x => x.AtherInstanceModelId == instanceId)
            .ToListAsync(token);

        if (ShouldPreserve(fetched.Count, existing.Count, preserveOnEmpty, instanceId, "output audio devices"))
        {
            return OrderDevices(existing);
        }

        var kept = new List<AtherInstanceOutputAudioDeviceModel>();
        var changed = ReconcileDevices(existing, fetched, kept,
            snapshot => new AtherInstanceOutputAudioDeviceModel
            {
                Id = null,
                AtherInstanceModelId = instanceId,
                DeviceId = snapshot.DeviceId,
                Name = snapshot.Name
            },
            row => context.AtherInstanceOutputAudioDevice.Add(row),
            row => context.AtherInstanceOutputAudioDevice.Remove(row));
        if (changed)
        {
            await context.SaveChangesAsync(token);
            _logger.LogInformation("Instance {AtherInstanceId}: stored {Count} output audio devices", instanceId, kept.Count);
        }

        return OrderDevices(kept);
    }

    /// <summary>
    /// Reconciles a device list against the freshly fetched inventory on the natural key
    /// (native device id). Shared by the input and output device paths: mutates existing rows
    /// in place (keeping their ids), adds new rows and removes vanished ones. Returns whether
    /// the context has pending changes.
    /// </summary>
    private static bool ReconcileDevices<TModel>(
        List<TModel> existing,
        IReadOnlyList<DeviceSnapshot> fetched,
        List<TModel> kept,
        Func<DeviceSnapshot, TModel> create,
        Action<TModel> add,
        Action<TModel> remove) where TModel : class, IAtherInstanceAudioDevice
    {
        static bool Apply(TModel row, DeviceSnapshot snapshot)
        {
            // Every reconciled field is compared before any is assigned. Assigning equal values
            // could still mark the entity as modified, so the early return keeps unchanged rows
            // out of the update.
            var unchanged = row.Name == snapshot.Name
                            && row.OutputChannels == snapshot.OutputChannels
                            && row.InputChannels == snapshot.InputChannels
                            && row.DuplexChannels == snapshot.DuplexChannels
                            && row.IsDefaultOutput == snapshot.IsDefaultOutput
                            && row.IsDefaultInput == snapshot.IsDefaultInput
                            && row.SampleRatesJson == snapshot.SampleRatesJson
                            && row.CurrentSampleRate == snapshot.CurrentSampleRate
                            && row.PreferredSampleRate == snapshot.PreferredSampleRate
                            && row.NativeFormats == snapshot.NativeFormats;
            if (unchanged)
            {
                return false;
            }

            row.Name = snapshot.Name;
            row.OutputChannels = snapshot.OutputChannels;
            row.InputChannels = snapshot.InputChannels;
            row.DuplexChannels = snapshot.DuplexChannels;
            row.IsDefaultOutput = snapshot.IsDefaultOutput;
            row.IsDefaultInput = snapshot.IsDefaultInput;
            row.SampleRatesJson = snapshot.SampleRatesJson;
            row.CurrentSampleRate = snapshot.CurrentSampleRate;
            row.PreferredSampleRate = snapshot.PreferredSampleRate;
            row.NativeFormats = snapshot.NativeFormats;
            return true;
        }

        var anyChange = false;
        var byDeviceId = new Dictionary<int, TModel>();
        foreach (var row in existing)
        {
            // The existing rows are indexed by device id before any fetched snapshot is looked at.
            // Removing stored duplicates here means at most one row per id can be matched, kept or
            // removed in the later passes.
            if (byDeviceId.ContainsKey(row.DeviceId))
            {
                // Two stored rows share a native device id: keep the first, drop the rest.
                remove(row);
                anyChange = true;
            }
            else
            {
                byDeviceId[row.DeviceId] = row;
            }
        }

        var seen = new HashSet<int>();
        foreach (var snapshot in fetched)
        {
            // A repeated device id in the fetched list is skipped after its first occurrence, so
            // the first snapshot wins. This keeps one fetched id from matching the same stored row
            // twice and from adding two new rows with the same id.
            if (!seen.Add(snapshot.DeviceId))
            {
                continue;
            }

            if (byDeviceId.TryGetValue(snapshot.DeviceId, out var row))
            {
                // A matched row is kept whether or not Apply changed it, and the OR means one
                // modified row is enough to trigger the save. An untouched row leaves no pending
                // update for that entity.
                anyChange |= Apply(row, snapshot);
                kept.Add(row);
            }
            else
            {
                var created = create(snapshot);
                // A new row passes through Apply as well, because the create delegate sets only
                // the key, owner and name; without this call its channel counts, default flags,
                // sample rates and formats would be stored at their defaults.
                Apply(created, snapshot);
                add(created);
                kept.Add(created);
                anyChange = true;
            }
        }

        // Every stored id that no fetched snapshot claimed is removed here. This pass has to run
        // after the fetched loop has filled seen; run earlier, it would remove every stored row.
        foreach (var (deviceId, row) in byDeviceId)
        {
            if (!seen.Contains(deviceId))
            {
                remove(row);
                anyChange = true;
            }
        }

        // False only when no row was added, removed or modified. Callers use it to skip
        // SaveChanges and the log line, so an engine reporting the same devices causes no write.
        return anyChange;
    }

    /// <summary>Orders the rows by native device id.</summary>
    private static List<TModel> OrderDevices<TModel>(List<TModel> rows) where TModel : class, IAtherInstanceAudioDevice
        => rows.OrderBy(x => x.DeviceId).ToList();

    /// <summary>Serializes the reported sample rates as a JSON array, or null when the engine
    /// reports none.</summary>
    private static string? SerializeSampleRates(IReadOnlyList<int> sampleRates)
        => sampleRates.Count > 0 ? JsonSerializer.Serialize(sampleRates.ToList()) : null;

    /// <summary>
    /// True when an empty fetch should leave the existing rows untouched (connect-time only).
    /// </summary>
    private bool ShouldPreserve(int fetchedCount, int existingCount, bool preserveOnEmpty, long instanceId, string kind)
    {
        // Preserving needs all three conditions: the caller asked for it, the fetch came back
        // empty, and rows are already stored. With nothing stored there is nothing to lose, and
        // the normal reconcile of an empty fetch is already a no-op.
        if (!preserveOnEmpty || fetchedCount > 0 || existingCount == 0)
        {
            return false;
        }

        _logger.LogWarning(
            "Instance {AtherInstanceId} reported no {Kind} on connect; keeping the {Count} already stored. " +
            "Use the fetch button in the instance editor to clear them deliberately.",
            instanceId, kind, existingCount);
        return true;
    }

    /// <summary>The per-engine audio-device fields reconciliation compares and writes.</summary>
    public sealed record DeviceSnapshot(
        int DeviceId,
        string Name,
        int OutputChannels,
        int InputChannels,
        int DuplexChannels,
        bool IsDefaultOutput,
        bool IsDefaultInput,
        string? SampleRatesJson,
        int CurrentSampleRate,
        int PreferredSampleRate,
        long NativeFormats);
}
