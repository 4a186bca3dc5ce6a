using System.Collections.Concurrent;
using Google.Protobuf.WellKnownTypes;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services.Networking;
using DeviceSnapshot = ValbeLia.InstanceInventoryRefresher.DeviceSnapshot;
using InputAudioDeviceService =
    ValbeLia.Protos.InputDeviceAudioService.InputDeviceAudioServiceClient;
using OutputAudioDeviceService =
    ValbeLia.Protos.OutputDeviceAudioService.OutputDeviceAudioServiceClient;
using SystemServiceClient = ValbeLia.Protos.SystemService.SystemServiceClient;

namespace ValbeLia;

/// <summary>
/// Reconciles one ather.exe instance's host inventory - network interfaces and the audio
/// devices (with their reported sample rates) - serialized per instance.
/// </summary>
/// <remarks>
/// Calls run on a capped deadline rather than unbounded. An empty reply is preserved when
/// it arrives with rows already stored and preservation is requested, and the preservation
/// is logged. Reconciliation keys rows on their identity and updates every column on a
/// surviving row, so a rename or sample-rate change rewrites in place instead of
/// delete-and-insert. An explicit scan may still replace the list outright - an empty scan
/// from a host that still answers clears the stored rows.
/// </remarks>
public class InstanceInventoryRefresher
{
    private readonly ILogger<InstanceInventoryRefresher> _logger;

    /// <summary>
    /// Per-call deadline for inventory calls, in seconds.
    /// </summary>
    public const int FetchDeadlineSeconds = 30;

    /// <summary>
    /// Holds one semaphore per instance id, created on the first refresh and dropped only by
    /// Forget.
    /// </summary>
    private readonly ConcurrentDictionary<long, SemaphoreSlim> _instanceLocks = new();

    /// <summary>Initializes a new instance of <see cref="InstanceInventoryRefresher"/>.</summary>
    public InstanceInventoryRefresher(ILogger<InstanceInventoryRefresher> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Fetches the instance's network interfaces and reconciles them against the stored
    /// inventory in place, returning rows in canonical order - empty replies are preserved
    /// unless <paramref name="preserveOnEmpty"/> is false.
    /// </summary>
    public Task<List<AtherInstanceNetworkInterfaceModel>> RefreshNetworkInterfacesAsync(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        bool preserveOnEmpty,
        CancellationToken token)
        => WithInstanceLock(instanceId,
            () => RefreshNetworkInterfacesCore(context, instanceId, channel, preserveOnEmpty, token),
            token);

    /// <summary>
    /// Fetches the instance's input audio devices - sample rates included - and
    /// reconciles them in place, returning rows ordered by DeviceId.
    /// </summary>
    public Task<List<AtherInstanceInputAudioDeviceModel>> RefreshInputAudioDevicesAsync(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        bool preserveOnEmpty,
        CancellationToken token)
        => WithInstanceLock(instanceId,
            () => RefreshInputAudioDevicesCore(context, instanceId, channel, preserveOnEmpty, token),
            token);

    /// <summary>
    /// Fetches the instance's output audio devices - sample rates included -
    /// and reconciles them in place, returning rows ordered by DeviceId.
    /// </summary>
    public Task<List<AtherInstanceOutputAudioDeviceModel>> RefreshOutputAudioDevicesAsync(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        bool preserveOnEmpty,
        CancellationToken token)
        => WithInstanceLock(instanceId,
            () => RefreshOutputAudioDevicesCore(context, instanceId, channel, preserveOnEmpty, token),
            token);

    /// <summary>
    /// Reconciles all three inventory kinds - the automatic post-connect refresh, where an
    /// empty reply always preserves. Serialized per instance against every other refresh,
    /// so concurrent triggers and explicit fetches never interleave.
    /// </summary>
    public Task RefreshAllAsync(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        CancellationToken token)
        => WithInstanceLock(instanceId, async () =>
        {
            // These call the Core methods, not the public Refresh methods, because the
            // per-instance semaphore is not reentrant and a public method here would wait forever
            // on the lock this call already holds. Each kind saves on its own, so if one call
            // throws, the kinds before it stay saved and the ones after it are skipped.
            await RefreshNetworkInterfacesCore(context, instanceId, channel, true, token);
            await RefreshInputAudioDevicesCore(context, instanceId, channel, true, token);
            await RefreshOutputAudioDevicesCore(context, instanceId, channel, true, token);
            // WithInstanceLock needs a result type; this null is discarded.
            return (object?)null;
        }, token);

    /// <summary>
    /// Releases the per-instance lock for a forgotten instance. Harmless if the lock is
    /// still held - the holder keeps its reference and the next refresh mints a new one.
    /// </summary>
    public void Forget(long instanceId)
    {
        // A refresh that starts after this removal gets a new semaphore and does not wait for one
        // still running under the removed semaphore.
        _instanceLocks.TryRemove(instanceId, out _);
    }

    /// <summary>
    /// Runs the work with the instance's semaphore held. The work must not await another
    /// WithInstanceLock for the same instance, since a count of one admits no second entry.
    /// </summary>
    private async Task<T> WithInstanceLock<T>(
        long instanceId, Func<Task<T>> work, CancellationToken token)
    {
        // Under contention GetOrAdd may run the factory more than once, but every caller receives
        // the one semaphore stored for the id.
        var gate = _instanceLocks.GetOrAdd(instanceId, _ => new SemaphoreSlim(1, 1));
        // The wait sits outside the try, so a wait cancelled by the token throws without reaching
        // the finally and never releases a slot it did not take.
        await gate.WaitAsync(token);
        try
        {
            return await work();
        }
        finally
        {
            // Releases the semaphore captured above rather than looking it up again, so a Forget
            // during the work cannot make this release a different semaphore.
            gate.Release();
        }
    }

    /// <summary>
    /// The deadline is computed when each call starts, so every call gets its own 30 seconds.
    /// RefreshAllAsync makes three calls in a row and can spend up to 90 seconds on them.
    /// </summary>
    private static DateTime Deadline()
        => DateTime.UtcNow.AddSeconds(FetchDeadlineSeconds);

    /// <summary>
    /// Runs without taking the instance lock; callers reach it through WithInstanceLock.
    /// </summary>
    private async Task<List<AtherInstanceNetworkInterfaceModel>> RefreshNetworkInterfacesCore(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        bool preserveOnEmpty,
        CancellationToken token)
    {
        var client = new SystemServiceClient(channel);
        var response = await client.GetNetworkInterfacesAsync(
            new GetNetworkInterfacesRequest { UserData = 0 },
            deadline: Deadline(),
            cancellationToken: token);

        // One reported interface can give several rows, one per address, or none.
        var fetched = response.Interfaces
            .SelectMany(ReportedAddresses)
            .ToList();

        return await ReconcileNetworkInterfacesAsync(
            context, instanceId, fetched, preserveOnEmpty, token);
    }

    /// <summary>
    /// Reconciles the stored network interfaces against <paramref name="fetched"/> in
    /// place. Rows match on the (name, address) identity: surviving rows are updated,
    /// fetched-but-unstored rows inserted, and rows the host no longer reports deleted.
    /// </summary>
    public async Task<List<AtherInstanceNetworkInterfaceModel>> ReconcileNetworkInterfacesAsync(
        AppDbContext context,
        long instanceId,
        IReadOnlyList<ReportedInterfaceAddress> fetched,
        bool preserveOnEmpty,
        CancellationToken token)
    {
        var existing = await context.AtherInstanceNetworkInterface
            .Where(x => x.AtherInstanceModelId == instanceId)
            .ToListAsync(token);

        // Runs before any change is staged, so a preserved reply leaves the context untouched and
        // saves nothing.
        if (ShouldPreserve(fetched.Count, existing.Count, preserveOnEmpty, instanceId,
            "network interfaces"))
        {
            return OrderInterfaces(existing);
        }

        var rows = new Dictionary<(string Name, string IpAddress), AtherInstanceNetworkInterfaceModel>();
        var changed = false;
        foreach (var row in existing)
        {
            // The first row in query order keeps the identity, and no ordering is applied, so
            // which duplicate survives follows the order the database returns. Key equality is
            // ordinal and case-sensitive, and a null name is a valid part of the key.
            if (!rows.TryAdd((row.InterfaceName, row.IpAddress), row))
            {
                // Two stored rows claim one identity; the second is a stray duplicate.
                context.AtherInstanceNetworkInterface.Remove(row);
                changed = true;
            }
        }

        var kept = new List<AtherInstanceNetworkInterfaceModel>();
        var seen = new HashSet<(string Name, string IpAddress)>();
        foreach (var fetchedRow in fetched)
        {
            var identity = (fetchedRow.Name, fetchedRow.IpAddress);

            // The same (name, ip) reported twice is one inventory row, matching
            // the existing-rows dictionary above.
            if (!seen.Add(identity))
            {
                // Only the first occurrence supplies the prefix, gateway and multicast flag; later
                // repeats are ignored.
                continue;
            }

            if (!rows.TryGetValue(identity, out var row))
            {
                var created = new AtherInstanceNetworkInterfaceModel
                {
                    Id = null,
                    AtherInstanceModelId = instanceId,
                    InterfaceName = fetchedRow.Name,
                    IpAddress = fetchedRow.IpAddress,
                    PrefixLength = fetchedRow.PrefixLength,
                    Gateway = fetchedRow.Gateway,
                    MulticastCapable = fetchedRow.MulticastCapable
                };
                context.AtherInstanceNetworkInterface.Add(created);
                kept.Add(created);
                changed = true;
                continue;
            }

            // The compound |= always evaluates its right side, so the row is updated even once
            // changed is already true. A short-circuit form would skip those updates.
            changed |= ApplyNetworkRow(row, fetchedRow);
            kept.Add(row);
        }

        // Whatever the host no longer reports drops.
        foreach (var ((_, ipAddress), row) in rows)
        {
            // Rows removed above as duplicates are no longer in the dictionary, so they are not
            // removed a second time.
            if (!seen.Contains((row.InterfaceName, ipAddress)))
            {
                context.AtherInstanceNetworkInterface.Remove(row);
                changed = true;
            }
        }

        // Nothing is saved or logged when every fetched row matched and no field differed.
        if (changed)
        {
            await context.SaveChangesAsync(token);
            _logger.LogInformation(
                "Instance {AtherInstanceId}: stored {Count} network interfaces",
                instanceId, kept.Count);
        }

        return OrderInterfaces(kept);
    }

    /// <summary>
    /// Expands a merged host interface into one <see cref="ReportedInterfaceAddress"/>
    /// per carried address. A host that reports no address list yields the single flat
    /// row (if it carries an address), so older hosts keep working. The interface-level
    /// multicast flag rides on each address row.
    /// </summary>
    public static IEnumerable<ReportedInterfaceAddress> ReportedAddresses(NetworkInterface reported)
    {
        // An empty name is stored as null, so a missing name and an empty name give the same
        // identity.
        var name = string.IsNullOrEmpty(reported.InterfaceName) ? null : reported.InterfaceName;
        // Without presence the flag is stored as null, not false, so an unreported flag stays
        // distinct from a reported false.
        bool? multicast = reported.HasMulticastCapable ? reported.MulticastCapable : null;
        if (reported.Addresses.Count == 0)
        {
            // Flat rows carry no family marker; the family comes from the literal form.
            if (string.IsNullOrEmpty(reported.IpAddress))
            {
                yield break;
            }

            // Picks the IPv6 gateway for an IPv6 literal and the IPv4 gateway otherwise.
            var flatIpv6 = NetworkPolicy.IsIpv6Literal(reported.IpAddress);
            // A prefix length of 0 reads as not reported and is stored as null. A blank gateway is
            // also stored as null.
            yield return new ReportedInterfaceAddress(
                name,
                reported.IpAddress,
                reported.PrefixLength == 0 ? null : (int)reported.PrefixLength,
                string.IsNullOrWhiteSpace(flatIpv6 ? reported.GatewayV6 : reported.Gateway)
                    ? null
                    : (flatIpv6 ? reported.GatewayV6 : reported.Gateway),
                multicast);
            yield break;
        }

        foreach (var address in reported.Addresses)
        {
            // Once the Addresses list is non-empty the flat IpAddress is never read, so a list
            // holding only empty entries yields no rows at all.
            if (string.IsNullOrEmpty(address.Address))
            {
                continue;
            }

            // Family from the address literal (the domain's NetworkPolicy rule).
            var ipv6 = NetworkPolicy.IsIpv6Literal(address.Address);

            // Each row owns its family's default route.
            yield return new ReportedInterfaceAddress(
                name,
                address.Address,
                address.PrefixLength == 0 ? null : (int)address.PrefixLength,
                string.IsNullOrWhiteSpace(ipv6 ? reported.GatewayV6 : reported.Gateway)
                    ? null
                    : (ipv6 ? reported.GatewayV6 : reported.Gateway),
                multicast);
        }
    }

    private static List<AtherInstanceNetworkInterfaceModel> OrderInterfaces(
        List<AtherInstanceNetworkInterfaceModel> rows)
        => rows.OrderBy(x => x.IpAddress, StringComparer.Ordinal).ToList();

    /// <summary>
    /// Update-on-identity-match: copies the prefix length, gateway and multicast flag of
    /// the fetched row onto the stored one. Identity (name, address) stays matched on
    /// InterfaceName/IpAddress.
    /// </summary>
    /// <returns>Whether any field changed.</returns>
    private static bool ApplyNetworkRow(
        AtherInstanceNetworkInterfaceModel row,
        ReportedInterfaceAddress fetched)
    {
        var multicast = fetched.MulticastCapable;

        var changed = row.PrefixLength != fetched.PrefixLength ||
                      row.Gateway != fetched.Gateway ||
                      row.MulticastCapable != multicast;
        if (!changed)
        {
            return false;
        }

        row.PrefixLength = fetched.PrefixLength;
        row.Gateway = fetched.Gateway;
        row.MulticastCapable = multicast;
        return true;
    }

    private async Task<List<AtherInstanceInputAudioDeviceModel>> RefreshInputAudioDevicesCore(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        bool preserveOnEmpty,
        CancellationToken token)
    {
        var client = new InputAudioDeviceService(channel);
        var response = await client.GetInputAudioDevicesAsync(
            new Empty(),
            deadline: Deadline(),
            cancellationToken: token);

        // The sample-rate JSON keeps the host's order, so [44100,48000] and [48000,44100] compare
        // unequal and rewrite the row. An empty UID becomes null so the device falls back to the
        // DeviceId key.
        var fetched = response.Devices
            .Select(d => new DeviceSnapshot(
                d.Id, d.Name ?? string.Empty,
                d.OutputChannels, d.InputChannels, d.DuplexChannels,
                d.IsDefaultOuput, d.IsDefaultInput,
                SerializeSampleRates(d.SampleRates),
                d.CurrentSampleRate, d.PreferredSampleRate, d.NativeFormats,
                Uid: NullIfEmpty(d.Uid), Loopback: d.Loopback))
            .ToList();

        return await ReconcileInputAudioDevicesAsync(
            context, instanceId, fetched, preserveOnEmpty, token);
    }

    /// <summary>
    /// Reconciles the stored input audio devices against <paramref name="fetched"/> in
    /// place. Rows match on their identity - the device UID, falling back to DeviceId
    /// against hosts that do not report one.
    /// </summary>
    public async Task<List<AtherInstanceInputAudioDeviceModel>> ReconcileInputAudioDevicesAsync(
        AppDbContext context,
        long instanceId,
        IReadOnlyList<DeviceSnapshot> fetched,
        bool preserveOnEmpty,
        CancellationToken token)
    {
        var existing = await context.AtherInstanceInputAudioDevice
            .Where(x => x.AtherInstanceModelId == instanceId)
            .ToListAsync(token);

        if (ShouldPreserve(fetched.Count, existing.Count, preserveOnEmpty, instanceId,
            "input audio devices"))
        {
            // Returning here also skips the stream UID backfill below.
            return OrderDevices(existing);
        }

        var kept = new List<AtherInstanceInputAudioDeviceModel>();
        var changed = ReconcileDevices(
            existing,
            fetched,
            kept,
            create: snapshot => new AtherInstanceInputAudioDeviceModel
            {
                Id = null,
                AtherInstanceModelId = instanceId,
                DeviceId = snapshot.DeviceId,
                Name = snapshot.Name
            },
            add: row => context.AtherInstanceInputAudioDevice.Add(row),
            remove: row => context.AtherInstanceInputAudioDevice.Remove(row));

        // Streams belong to the instance through its audio-network configuration rows;
        // configurations without an Id are left out.
        var junctionIds = await JunctionIdsAsync(context, instanceId, token);
        var streams = await context.InputDeviceAudioStream
            .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync(token);
        // Runs against kept, which includes rows inserted above. It can trigger the save even when
        // no device row changed.
        changed |= BackfillDeviceIdentity(streams, kept,
            s => s.DeviceId, s => s.DeviceUid, (s, uid, name) => { s.DeviceUid = uid; s.DeviceName = name; });

        // One save commits both the device rows and any stream backfill.
        if (changed)
        {
            await context.SaveChangesAsync(token);
            _logger.LogInformation(
                "Instance {AtherInstanceId}: stored {Count} input audio devices",
                instanceId, kept.Count);
        }

        return OrderDevices(kept);
    }

    private async Task<List<AtherInstanceOutputAudioDeviceModel>> RefreshOutputAudioDevicesCore(
        AppDbContext context,
        long instanceId,
        GrpcChannel channel,
        bool preserveOnEmpty,
        CancellationToken token)
    {
        var client = new OutputAudioDeviceService(channel);
        var response = await client.GetOutputAudioDevicesAsync(
            new Empty(),
            deadline: Deadline(),
            cancellationToken: token);

        // Output snapshots leave Loopback at its default of false, so Apply writes false onto
        // every output row.
        var fetched = response.Devices
            .Select(d => new DeviceSnapshot(
                d.Id, d.Name ?? string.Empty,
                d.OutputChannels, d.InputChannels, d.DuplexChannels,
                d.IsDefaultOuput, d.IsDefaultInput,
                SerializeSampleRates(d.SampleRates),
                d.CurrentSampleRate, d.PreferredSampleRate, d.NativeFormats,
                Uid: NullIfEmpty(d.Uid)))
            .ToList();

        return await ReconcileOutputAudioDevicesAsync(
            context, instanceId, fetched, preserveOnEmpty, token);
    }

    /// <summary>
    /// Reconciles the stored output audio devices against <paramref name="fetched"/> in
    /// place, matching on the device UID (falling back to DeviceId).
    /// </summary>
    public async Task<List<AtherInstanceOutputAudioDeviceModel>> ReconcileOutputAudioDevicesAsync(
        AppDbContext context,
        long instanceId,
        IReadOnlyList<DeviceSnapshot> fetched,
        bool preserveOnEmpty,
        CancellationToken token)
    {
        var existing = await context.AtherInstanceOutputAudioDevice
            .Where(x => x.AtherInstanceModelId == instanceId)
            .ToListAsync(token);

        if (ShouldPreserve(fetched.Count, existing.Count, preserveOnEmpty, instanceId,
            "output audio devices"))
        {
            return OrderDevices(existing);
        }

        var kept = new List<AtherInstanceOutputAudioDeviceModel>();
        var changed = ReconcileDevices(
            existing,
            fetched,
            kept,
            create: snapshot => new AtherInstanceOutputAudioDeviceModel
            {
                Id = null,
                AtherInstanceModelId = instanceId,
                DeviceId = snapshot.DeviceId,
                Name = snapshot.Name
            },
            add: row => context.AtherInstanceOutputAudioDevice.Add(row),
            remove: row => context.AtherInstanceOutputAudioDevice.Remove(row));

        var junctionIds = await JunctionIdsAsync(context, instanceId, token);
        var streams = await context.OutputDeviceAudio
            .Where(s => junctionIds.Contains(s.AtherInstanceAudioNetworkConfigurationModelId))
            .ToListAsync(token);
        changed |= BackfillDeviceIdentity(streams, kept,
            s => s.DeviceId, s => s.DeviceUid, (s, uid, name) => { s.DeviceUid = uid; s.DeviceName = name; });

        if (changed)
        {
            await context.SaveChangesAsync(token);
            _logger.LogInformation(
                "Instance {AtherInstanceId}: stored {Count} output audio devices",
                instanceId, kept.Count);
        }

        return OrderDevices(kept);
    }

    private static Task<List<long>> JunctionIdsAsync(
        AppDbContext context, long instanceId, CancellationToken token)
        => context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AtherInstanceModelId == instanceId && j.Id != null)
            .Select(j => j.Id!.Value)
            .ToListAsync(token);

    /// <summary>
    /// A stream without a stored UID takes the UID and name of the device that still
    /// reports the stream's DeviceId and carries a UID.
    /// </summary>
    private static bool BackfillDeviceIdentity<TStream, TDevice>(
        IEnumerable<TStream> streams,
        IReadOnlyList<TDevice> devices,
        Func<TStream, int> deviceId,
        Func<TStream, string?> deviceUid,
        Action<TStream, string?, string> set)
        where TDevice : IAtherInstanceAudioDevice
    {
        var changed = false;
        foreach (var stream in streams)
        {
            // Streams that already hold a UID are never overwritten.
            if (!string.IsNullOrEmpty(deviceUid(stream)))
            {
                continue;
            }

            // When several kept devices share the DeviceId and carry a UID, the first in fetched
            // order wins.
            var match = devices.FirstOrDefault(d =>
                d.DeviceId == deviceId(stream) && !string.IsNullOrEmpty(d.DeviceUid));
            if (match is not null)
            {
                set(stream, match.DeviceUid, match.Name);
                changed = true;
            }
        }

        return changed;
    }

    private static string? NullIfEmpty(string? value)
        => string.IsNullOrEmpty(value) ? null : value;

    /// <summary>
    /// The prefixes keep a UID from colliding with a DeviceId key: UID "7" keys as "uid:7" and
    /// DeviceId 7 as "id:7". An empty UID counts as absent.
    /// </summary>
    private static string DeviceKey(string? uid, int deviceId)
        => uid is { Length: > 0 } ? "uid:" + uid : "id:" + deviceId;

    private static bool ReconcileDevices<TModel>(
        List<TModel> existing,
        IReadOnlyList<DeviceSnapshot> fetched,
        List<TModel> kept,
        Func<DeviceSnapshot, TModel> create,
        Action<TModel> add,
        Action<TModel> remove)
        where TModel : class, IAtherInstanceAudioDevice
    {
        // Compares and copies DeviceId and DeviceUid too, because a row matched by UID may carry a
        // new DeviceId, and a row matched by the DeviceId fallback gains its UID here.
        static bool Apply(TModel row, DeviceSnapshot snapshot)
        {
            var changed = row.DeviceId != snapshot.DeviceId ||
                          row.DeviceUid != snapshot.Uid ||
                          row.Name != snapshot.Name ||
                          row.OutputChannels != snapshot.OutputChannels ||
                          row.InputChannels != snapshot.InputChannels ||
                          row.DuplexChannels != snapshot.DuplexChannels ||
                          row.IsDefaultOutput != snapshot.IsDefaultOutput ||
                          row.IsDefaultInput != snapshot.IsDefaultInput ||
                          row.SampleRatesJson != snapshot.SampleRatesJson ||
                          row.CurrentSampleRate != snapshot.CurrentSampleRate ||
                          row.PreferredSampleRate != snapshot.PreferredSampleRate ||
                          row.NativeFormats != snapshot.NativeFormats ||
                          row.Loopback != snapshot.Loopback;
            if (!changed)
            {
                return false;
            }

            row.DeviceId = snapshot.DeviceId;
            row.DeviceUid = snapshot.Uid;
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
            row.Loopback = snapshot.Loopback;
            return true;
        }

        var changed = false;

        var stored = new Dictionary<string, TModel>(StringComparer.Ordinal);
        foreach (var row in existing)
        {
            if (!stored.TryAdd(DeviceKey(row.DeviceUid, row.DeviceId), row))
            {
                remove(row); // two stored rows claim one identity; the second is a stray
                changed = true;
            }
        }

        var fetchedKeys = new HashSet<string>(StringComparer.Ordinal);
        // Reference equality tracks the exact stored entity claimed, whatever equality the model
        // type defines.
        var assigned = new HashSet<TModel>(ReferenceEqualityComparer.Instance);
        foreach (var snapshot in fetched)
        {
            if (!fetchedKeys.Add(DeviceKey(snapshot.Uid, snapshot.DeviceId)))
            {
                continue; // defensive: a host should never report one identity twice
            }

            // A UID lookup miss falls back to a not-yet-assigned row stored under the
            // DeviceId key, so a device that starts reporting a UID is updated in place
            // instead of leaving an orphan row.
            if (!stored.TryGetValue(DeviceKey(snapshot.Uid, snapshot.DeviceId), out var row)
                && snapshot.Uid is not null
                && stored.TryGetValue(DeviceKey(null, snapshot.DeviceId), out var byDeviceId)
                && !assigned.Contains(byDeviceId))
            {
                row = byDeviceId;
            }

            // A row already claimed by an earlier snapshot is not reused, so the snapshot gets a
            // new row. Example: snapshot A (UID X, DeviceId 3) takes the row stored under id:3 by
            // fallback, then snapshot B (no UID, DeviceId 3) finds that same row under id:3 and is
            // inserted fresh.
            if (row is not null && assigned.Add(row))
            {
                changed |= Apply(row, snapshot);
                kept.Add(row);
                continue;
            }

            // create sets only the instance, DeviceId and Name, and Apply fills every other
            // column. Its return value is ignored because an insert is a change regardless.
            var created = create(snapshot);
            Apply(created, snapshot);
            add(created);
            kept.Add(created);
            changed = true;
        }

        // Walks the dictionary rather than existing, so stray duplicates already removed above are
        // not removed twice.
        foreach (var row in stored.Values)
        {
            if (!assigned.Contains(row))
            {
                remove(row);
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// OrderBy is stable, so devices sharing a DeviceId keep their order in the list.
    /// </summary>
    private static List<TModel> OrderDevices<TModel>(List<TModel> rows)
        where TModel : class, IAtherInstanceAudioDevice
        => rows.OrderBy(x => x.DeviceId).ToList();

    /// <summary>
    /// Device sample rates as the JSON array text the columns store
    /// (<c>[48000,44100,96000]</c>), or null when the host reported none.
    /// </summary>
    private static string? SerializeSampleRates(IReadOnlyList<int> sampleRates)
        => sampleRates.Count == 0
            ? null
            : System.Text.Json.JsonSerializer.Serialize(sampleRates.ToList());

    /// <summary>
    /// An empty reply may be preserved only when the stored list is non-empty: a dying
    /// host answers UNAVAILABLE (the channel raises), so rows on an empty reply are
    /// evidence of protocol trouble, never of an empty host. Preservation is logged.
    /// </summary>
    private bool ShouldPreserve(
        int fetchedCount, int existingCount, bool preserveOnEmpty, long instanceId, string kind)
    {
        // Preserves only when asked to, the reply is empty and rows are stored. Example:
        // preserveOnEmpty true with 0 fetched and 4 stored keeps the 4; 0 fetched with 0 stored
        // returns false, and the reconcile then finds nothing to change.
        if (!preserveOnEmpty || fetchedCount > 0 || existingCount == 0)
        {
            return false;
        }

        _logger.LogWarning(
            "Instance {AtherInstanceId} reported no {Kind} on connect; keeping the {Count} already stored. Use the fetch button in the instance editor to clear them deliberately.",
            instanceId, kind, existingCount);
        return true;
    }

    /// <summary>
    /// One audio device as reported by the host, ready to reconcile against a stored row.
    /// </summary>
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
        long NativeFormats,
        string? Uid = null,
        bool Loopback = false);
}
