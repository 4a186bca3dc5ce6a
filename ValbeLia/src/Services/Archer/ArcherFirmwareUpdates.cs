using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using ValbeLia.Protos;
using ValbeLia.Services.Updates;

namespace ValbeLia.Services.Archer;

/// <summary>
/// Installs a firmware image onto a Archer 8x8 from the web UI.
/// </summary>
/// <remarks>
/// <para>
/// The work runs detached on the service host, so the request that starts it returns at once.
/// </para>
/// <para>
/// Progress is watched two ways once the unit is gone: the instance's connection drops
/// while it boots, and then <c>GetFirmwareStatus</c> answers from the new OS (its
/// <c>os_version</c> has changed, or it is on another slot). A unit that does not
/// return within the timeout is reported, not hung on.
/// </para>
/// </remarks>
public sealed class ArcherFirmwareUpdates
{
    /// <summary>
    /// The catalogue artifact kind. A release with one is offering firmware at all.
    /// </summary>
    public const string FirmwareKind = "swu";

    /// <summary>
    /// The package platform an Archer 8x8 supports.
    /// </summary>
    public const string FirmwarePlatform = "archer-8x8";

    /// <summary>
    /// How long a unit may take to come back on the new firmware.
    /// </summary>
    private static readonly TimeSpan RestartTimeout = TimeSpan.FromMinutes(20);

    private readonly ReleaseCatalog _catalog;
    private readonly AtherInstanceManager _instances;
    private readonly ILogger<ArcherFirmwareUpdates> _logger;
    private readonly ConcurrentDictionary<long, ArcherFirmwareProgress> _progress = new();
    private readonly object _startLock = new();

    public ArcherFirmwareUpdates(
        ReleaseCatalog catalog, AtherInstanceManager instances, ILogger<ArcherFirmwareUpdates> logger)
    {
        _catalog = catalog;
        _instances = instances;
        _logger = logger;
    }

    /// <summary>The newest recorded progress of an instance's update, if any was started here.</summary>
    public ArcherFirmwareProgress? Get(long instanceId)
        => _progress.GetValueOrDefault(instanceId);

    /// <summary>
    /// The firmware package a release offers, if it carries one for the Archer model.
    /// </summary>
    public static ManifestPackage? FirmwarePackage(ManifestRelease release)
        => release.Packages.FirstOrDefault(p => p.Kind == FirmwareKind && p.Platform == FirmwarePlatform);

    /// <summary>
    /// Every catalogue release carrying firmware for the Archer model, newest version first.
    /// </summary>
    public IReadOnlyList<(string Version, ManifestPackage Package)> CatalogFirmware()
    {
        var signed = _catalog.Get("core");
        // With no "core" catalogue loaded there is nothing to offer.
        if (signed is null) return [];

        return signed.Document.Releases
            .Select(r => (Version: r.Version, Pkg: FirmwarePackage(r)))
            .Where(r => r.Pkg is not null)
            .OrderByDescending(r => r.Version, Comparer<string>.Create(ReleaseVersions.Compare))
            .Select(r => (r.Version, r.Pkg!)).ToList();
    }

    /// <summary>
    /// Start installing a catalogue release, downloading its package first. The chosen
    /// release may be older than the one the unit runs.
    /// </summary>
    public string? StartFromCatalog(long instanceId, string version, string user)
    {
        var signed = _catalog.Get("core");
        // A missing "core" catalogue and an unknown version both end in the same error as a
        // release without Archer firmware.
        var release = signed?.FindRelease(version);
        var package = release is null ? null : FirmwarePackage(release);
        if (release is null || package is null)
        {
            return $"Release {version} has no Archer 8x8 firmware.";
        }

        return Start(instanceId, $"release {release.Version}", user, async (_, token) =>
        {
            Set(instanceId, ArcherFirmwareState.Downloading, $"Downloading {package.File}", 0, 0, package.Size);
            var path = await _catalog.EnsurePackageAsync(package, new Progress<long>(done =>
                Update(instanceId, p => p.State == ArcherFirmwareState.Downloading ? p with { BytesDone = done } : p)), token);
            // The hash is lowered so the unit receives the same lowercase hex form as for an
            // uploaded file.
            return (path, package.Size, package.Sha256.ToLowerInvariant(), package.File, false);
        });
    }

    /// <summary>
    /// Start a manual install of an image already written to disk.
    /// </summary>
    /// <param name="path">The finished file; it is deleted when the update ends.</param>
    /// <param name="fileName">
    /// The file name as the administrator chose it, passed on to the unit with the upload.
    /// </param>
    /// <returns>An error to return to the browser, or <c>null</c> when the install began.</returns>
    public string? StartFromFile(long instanceId, string path, string fileName, string user)
    {
        return Start(instanceId, fileName, user, async (_, token) =>
        {
            var size = new FileInfo(path).Length;
            await using var stream = File.OpenRead(path);
            // Convert.ToHexString yields uppercase hex, hence the lowering.
            var sha = Convert.ToHexString(await SHA256.HashDataAsync(stream, token)).ToLowerInvariant();
            return (path, size, sha, fileName, true);
        });
    }

    private string? Start(
        long instanceId, string source, string user,
        Func<IProgress<long>?, CancellationToken, Task<(string Path, long Size, string Sha, string FileName, bool TempFile)>> prepare)
    {
        // Only one running update per instance is allowed; a finished entry (Succeeded or Failed)
        // is not Active and is simply replaced by the new one below. The check and the write run
        // under one lock, so two Start calls for the same unit can't both pass.
        lock (_startLock)
        {
            if (_progress.GetValueOrDefault(instanceId) is { Active: true })
            {
                return "A firmware update is already running for this unit.";
            }

            var client = _instances.GetClient(instanceId);
            if (client is null || !client.IsAlive)
            {
                return "The unit is not connected.";
            }

            // Seeds the entry that Set, Update and Finish later amend; StartedAt is fixed here.
            _progress[instanceId] = new ArcherFirmwareProgress(instanceId, ArcherFirmwareState.Preparing,
                "Preparing the firmware", source, 0, 0, 0, null, null,
                DateTimeOffset.UtcNow, null);
        }
        _logger.LogWarning(
            "Archer firmware update from {Source} started for instance {InstanceId} by {User}",
            source, instanceId, user);

        // Runs detached; the caller only sees the outcome through Get.
        _ = Task.Run(() => RunAsync(instanceId, prepare));

        return null;
    }

    private async Task RunAsync(
        long instanceId,
        Func<IProgress<long>?, CancellationToken, Task<(string Path, long Size, string Sha, string FileName, bool TempFile)>> prepare)
    {
        // One overall cap of an hour covers download, hashing, upload, install and the restart
        // watch. When it fires, the cancellation lands in the OperationCanceledException branch
        // and is reported as a timeout.
        using var cts = new CancellationTokenSource(TimeSpan.FromHours(1));
        var token = cts.Token;
        string? cleanup = null;

        try
        {
            // No progress sink is passed; the catalogue path reports download progress through its
            // own Progress instance.
            var (path, size, sha, fileName, tempFile) = await prepare(null, token);
            // Only an uploaded image is deleted afterwards; the catalogue's package file is left
            // where EnsurePackageAsync put it.
            if (tempFile)
            {
                cleanup = path;
            }

            var client = _instances.GetClient(instanceId);
            if (client is null || !client.IsAlive)
            {
                Finish(instanceId, ArcherFirmwareState.Failed, "The unit is not connected.");
                return;
            }

            var before = await client.Archer.GetFirmwareStatus(token);
            // A MaxBytes of 0 means the unit states no limit. The shift gives whole MiB rounded
            // down, e.g. 268435456 >> 20 = 256.
            if (before.MaxBytes > 0 && size > before.MaxBytes)
            {
                Finish(instanceId, ArcherFirmwareState.Failed,
                    $"The firmware is larger than the unit accepts ({before.MaxBytes >> 20} MiB).");
                return;
            }

            // The starting version is recorded before the upload, so it is shown even when a later
            // step fails.
            Update(instanceId, p => p with { FromVersion = before.OsVersion });
            Set(instanceId, ArcherFirmwareState.Uploading, "Sending the firmware to the unit", 0, 0, size);

            UploadFirmwareResponse upload;
            await using (var stream = File.OpenRead(path))
            {
                upload = await client.Archer.UploadFirmware(
                    stream, size, sha, fileName,
                    new Progress<long>(done => Update(instanceId, p => p.State == ArcherFirmwareState.Uploading ? p with { BytesDone = done } : p)),
                    token);
            }

            if (!upload.Ok)
            {
                Finish(instanceId, ArcherFirmwareState.Failed, "The unit refused the firmware: " + upload.Error);
                return;
            }

            Set(instanceId, ArcherFirmwareState.Installing, "Installing", 0, size, size);
            var request = await client.Archer.InstallFirmware(upload.UploadId, token);
            if (!request.Ok)
            {
                Finish(instanceId, ArcherFirmwareState.Failed, "The unit could not start the install: " + request.Error);
                return;
            }

            await FollowAsync(instanceId, before.OsVersion, before.ActiveSlot, size, token);
        }
        catch (OperationCanceledException)
        {
            // Also covers the cancellation of the poll delay and any RPC waiting on the same
            // token.
            Finish(instanceId, ArcherFirmwareState.Failed, "The firmware update timed out.");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Archer firmware update for instance {InstanceId} failed", instanceId);
            Finish(instanceId, ArcherFirmwareState.Failed,
                ex is Grpc.Core.RpcException rpc ? "The unit returned an error: " + rpc.Status.Detail : ex.Message);
        }
        finally
        {
            if (cleanup is not null)
            {
                // A failed delete is ignored so that it never replaces the outcome already
                // recorded by Finish.
                try { File.Delete(cleanup); } catch (IOException) { }
            }
        }
    }

    /// <summary>
    /// Follow the update until the unit reports the new OS, or give up. The unit is
    /// readable while it installs; once it reboots, the instance is offline and the
    /// new-OS answer decides the outcome - either the version or slot changed (good)
    /// or the unit came back <c>NORMAL</c> on the old one (the boot failed and it fell back).
    /// </summary>
    private async Task FollowAsync(long instanceId, string? fromVersion, int fromSlot, long size, CancellationToken token)
    {
        // This 20-minute window starts only after the install was accepted. The hour-long token
        // still applies, so an upload that took 50 minutes leaves about 10.
        var deadline = DateTimeOffset.UtcNow + RestartTimeout;
        var installed = false;

        while (DateTimeOffset.UtcNow < deadline)
        {
            // Waiting first gives the unit 2 s after the install request before the first poll.
            await Task.Delay(TimeSpan.FromSeconds(2), token);

            var client = _instances.GetClient(instanceId);
            // Losing the connection before Installed was seen still counts as the reboot. From
            // then on, answers are compared against the pre-install version and slot instead of
            // being read as install progress.
            if (client is null || !client.IsAlive)
            {
                if (!installed)
                {
                    installed = true;
                    Set(instanceId, ArcherFirmwareState.Restarting,
                        "The unit is restarting into the new firmware", 100, size, size);
                }
                continue;
            }

            GetFirmwareStatusResponse status;
            try
            {
                // Only RpcException is retried here; any other exception ends the whole update in
                // RunAsync.
                status = await client.Archer.GetFirmwareStatus(token);
            }
            catch (Grpc.Core.RpcException)
            {
                // Reachable but not up yet after the reboot; keep trying.
                continue;
            }

            if (!installed)
            {
                if (status.State == FirmwareState.Installed)
                {
                    installed = true;
                    Set(instanceId, ArcherFirmwareState.Restarting, "Installed; the unit is restarting", 100, size, size);
                }
                else if (status.State == FirmwareState.Failed)
                {
                    Finish(instanceId, ArcherFirmwareState.Failed,
                        string.IsNullOrEmpty(status.Message) ? "The install failed." : status.Message);
                    return;
                }
                else
                {
                    var step = string.IsNullOrEmpty(status.Step) ? "Installing" : "Installing (" + status.Step + ")";
                    Set(instanceId, ArcherFirmwareState.Installing, step, status.Percent, size, size);
                }
                continue;
            }

            // Either a new slot or a different version string counts as success. Reinstalling the
            // same version still succeeds if it lands on the other slot.
            if (status.ActiveSlot != fromSlot || status.OsVersion != fromVersion)
            {
                Update(instanceId, p => p with { ToVersion = status.OsVersion });
                Finish(instanceId, ArcherFirmwareState.Succeeded,
                    $"The unit runs the new firmware{(string.IsNullOrEmpty(status.OsVersion) ? "" : " (" + status.OsVersion + ")")} from slot {status.ActiveSlot}.");
                return;
            }

            // Same slot and version but not Idle, for example still Installed, keeps polling
            // until the deadline.
            if (status.State == FirmwareState.Idle)
            {
                // Back on the old slot and not updating: this image did not boot and
                // the unit fell back. It is safe, it said so, and it is not a success.
                Finish(instanceId, ArcherFirmwareState.Failed,
                    "The unit restarted on its previous firmware. The new firmware did not boot, so the unit fell back.");
                return;
            }
        }

        // The 20 minutes in this text must match RestartTimeout.
        Finish(instanceId, ArcherFirmwareState.Failed,
            "The unit did not come back within 20 minutes. Check it locally; it may be in its rescue system.");
    }

    private void Update(long instanceId, Func<ArcherFirmwareProgress, ArcherFirmwareProgress> change)
    {
        // Does nothing when the instance has no entry.
        while (_progress.TryGetValue(instanceId, out var current)
               && !_progress.TryUpdate(instanceId, change(current), current))
        {
        }
    }

    private void Set(long instanceId, ArcherFirmwareState state, string message, int percent, long done, long total)
    {
        // The add branch runs only when no entry exists. Otherwise Source, FromVersion and
        // StartedAt set earlier are kept.
        _progress.AddOrUpdate(instanceId,
            _ => new ArcherFirmwareProgress(instanceId, state, message, null, percent, done, total, null, null, DateTimeOffset.UtcNow, null),
            (_, p) => p with { State = state, Message = message, Percent = percent, BytesDone = done, BytesTotal = total });
    }

    private void Finish(long instanceId, ArcherFirmwareState state, string message)
    {
        // Percent and byte counts keep their last values, so a failure shows how far the update
        // got.
        _progress.AddOrUpdate(instanceId,
            _ => new ArcherFirmwareProgress(instanceId, state, message, null, 0, 0, 0, null, null, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow),
            (_, p) => p with { State = state, Message = message, FinishedAt = DateTimeOffset.UtcNow });
        // Success is logged as information; every other ending is logged as a warning.
        if (state == ArcherFirmwareState.Succeeded)
        {
            _logger.LogInformation("Archer firmware update for instance {InstanceId} finished: {Message}",
                instanceId, message);
        }
        else
        {
            _logger.LogWarning("Archer firmware update for instance {InstanceId} ended {State}: {Message}",
                instanceId, state, message);
        }
    }
}

/// <summary>A firmware update's state as the web UI sees it.</summary>
public sealed record ArcherFirmwareProgress(
    long InstanceId,
    ArcherFirmwareState State,
    string Message,
    string? Source,
    int Percent,
    long BytesDone,
    long BytesTotal,
    string? FromVersion,
    string? ToVersion,
    DateTimeOffset StartedAt,
    DateTimeOffset? FinishedAt)
{
    /// <summary>True while the update is still running.</summary>
    public bool Active => State is ArcherFirmwareState.Preparing
        or ArcherFirmwareState.Downloading or ArcherFirmwareState.Uploading
        or ArcherFirmwareState.Installing or ArcherFirmwareState.Restarting;
}
