/*
 * Runs a core update in the background. Start picks the target version and records a Preparing
 * entry. RunAsync then finds the release and asks the core what it can do. It downloads and
 * uploads the matching package, has the core apply it, and WaitForRestartAsync polls until the
 * core reports the new version. Per-core progress lives in one concurrent dictionary keyed by
 * instance id: Set and Advance update it as steps run, and Finish writes the end state. Start's
 * check-and-write runs under a lock so only one active run per core is launched, and cores in
 * containers or without self-update end in a state asking for a manual update.
 */
using System.Collections.Concurrent;
using Grpc.Core;
using ValbeLia.Protos;
using ValbeLia.Versioning;

namespace ValbeLia.Services.Updates
{
    public sealed record CoreUpdateProgress(
        long InstanceId,
        CoreUpdateState State,
        string Message,
        string TargetVersion,
        long BytesDone,
        long BytesTotal,
        string? DockerImage,
        DateTimeOffset StartedAt,
        DateTimeOffset? FinishedAt)
    {
        /// <summary>
        /// A run counts as active in these five states; any other state, such as Failed or
        /// Succeeded, lets a new Start replace the record.
        /// </summary>
        public bool Active => State is CoreUpdateState.Preparing
            or CoreUpdateState.Downloading or CoreUpdateState.Uploading
            or CoreUpdateState.Installing or CoreUpdateState.Restarting;
    }

    /// <summary>
    ///     Drives an QuameniaCore update from launch to "running the new version".
    ///     One update runs per core at a time. The work happens in the background; progress is kept
    ///     in memory.
    /// </summary>
    public sealed class CoreUpdateOrchestrator
    {
        /// <summary>
        /// One record per instance id holding its latest run; a finished run stays until the next
        /// Start for that core overwrites it.
        /// </summary>
        private readonly ConcurrentDictionary<long, CoreUpdateProgress> _progress = new();
        /// <summary>
        /// Guards only Start's check-then-write; Set, Advance and Finish rely on the dictionary's
        /// own atomic operations instead.
        /// </summary>
        private readonly object _startLock = new();
        private readonly ReleaseCatalog _catalog;
        private readonly AtherInstanceManager _instances;
        private readonly ILogger<CoreUpdateOrchestrator> _logger;

        /// <summary>
        ///     Docker Hub name of the QuameniaCore image. A core in a container cannot replace its own image, so Admin
        ///     shows the image to pull instead of running an update; this is that name.
        /// </summary>
        public const string CoreDockerImage = "atheraudio/athercore";

        /// <summary>
        ///     Where to download QuameniaCore by hand when the core cannot update itself.
        /// </summary>
        public const string ManualDownloadUrl = "https://downloads.example/downloads.php";

        public CoreUpdateOrchestrator(ReleaseCatalog catalog,
                                      AtherInstanceManager instances,
                                      ILogger<CoreUpdateOrchestrator> logger)
        {
            _catalog = catalog;
            _instances = instances;
            _logger = logger;
        }

        /// <summary>
        /// Null when no update has been started for the instance.
        /// </summary>
        public CoreUpdateProgress? Get(long instanceId)
            => _progress.GetValueOrDefault(instanceId);

        /// <summary>
        /// Returns a list copy, so callers can enumerate it while background runs keep writing to
        /// the dictionary.
        /// </summary>
        public IReadOnlyCollection<CoreUpdateProgress> All => _progress.Values.ToList();

        /// <summary>
        ///     The version a core should be running. Derived from Admin's own version.
        /// </summary>
        public static string? ExpectedCoreVersion()
        {
            // When Admin's version can't be verified, there is no expected core version and Start
            // asks the caller to choose one.
            if (!CoreVersionEvaluator.AdminIsVerifiable(AdminVersion.Current))
                return null;

            return CoreVersionEvaluator.ExpectedCoreVersion(AdminVersion.Current);
        }

        /// <summary>
        ///     Starts an update. Returns an error message, or null when it started.
        /// </summary>
        public string? Start(long instanceId, string? version, bool allowDowngrade, string user)
        {
            // A null or blank version means the version derived from Admin's own; otherwise the
            // given text is used with surrounding whitespace removed, e.g. " 2.3.1 " becomes
            // "2.3.1".
            var target = string.IsNullOrWhiteSpace(version) ? ExpectedCoreVersion() : version.Trim();

            if (target is null)
                return
                    "This Admin is a development build, so it cannot tell which core version to install. Choose a version.";

            // Built before the lock so the locked section stays short; StartedAt is taken here and
            // kept by every later update of the record.
            var progress = new CoreUpdateProgress(instanceId,
                                                  CoreUpdateState.Preparing,
                                                  "Preparing the update",
                                                  target,
                                                  0,
                                                  0,
                                                  null,
                                                  DateTimeOffset.UtcNow,
                                                  null);

            // The check and the write below are separate dictionary calls, so they run under one
            // lock to keep two Start calls for the same instance from both launching a run.
            lock (_startLock)
            {
                var existing = _progress.GetValueOrDefault(instanceId);

                // Only an active run blocks; a finished, failed or manual-update record is simply
                // replaced by the new one.
                if (existing is not null && existing.Active)
                    return "An update is already running for this core.";

                _progress[instanceId] = progress;
            }

            _logger.LogWarning("Core update to {Version} started for instance {InstanceId} by {User}",
                               target,
                               instanceId,
                               user);

            // Not awaited: RunAsync reports its outcome by writing the progress record through
            // Finish, so Start returns at once.
            _ = Task.Run(() => RunAsync(instanceId, target, allowDowngrade));

            return null;
        }

        /// <summary>
        ///     Cores whose reported version is behind the Admin they are paired with.
        /// </summary>
        public IReadOnlyList<long> CoresBehind()
            => _instances.GetAllAssessments()
                         .Where(a => a.Value.Drift == VersionDrift.CoreBehind)
                         .Select(a => a.Key)
                         .ToList();

        private async Task RunAsync(long instanceId, string target, bool allowDowngrade)
        {
            // One hour covers the whole run, including download, upload and the restart wait; when
            // it expires the next awaited call throws OperationCanceledException and the run ends
            // as timed out.
            using var cts = new CancellationTokenSource(TimeSpan.FromHours(1));
            var token = cts.Token;

            try
            {
                // A missing manifest triggers one catalog refresh before the run gives up.
                var manifest = _catalog.Get("core");

                if (manifest is null)
                {
                    await _catalog.RefreshAsync(token);
                    manifest   = _catalog.Get("core");
                }

                if (manifest is null)
                {
                    // The catalog's last error is appended so the message shows why the refresh
                    // did not produce a release list.
                    Finish(instanceId,
                           CoreUpdateState.Failed,
                           $"Admin has no QuameniaCore release list. Check that Admin can reach {_catalog.Options.ManifestBaseUrl}, or import an offline update bundle. {_catalog.LastError}");
                    return;
                }

                var release = manifest.FindRelease(target);

                if (release is null)
                {
                    Finish(instanceId, CoreUpdateState.Failed, $"QuameniaCore {target} is not in the release list yet.");
                    return;
                }

                var client = _instances.GetClient(instanceId);

                if (client is null || !client.IsAlive)
                {
                    Finish(instanceId, CoreUpdateState.Failed, "The core is not connected.");
                    return;
                }

                GetUpdateCapabilityResponse capability;

                try
                {
                    // Only an Unimplemented status is treated as an old core; any other RPC error
                    // falls to the outer handler and fails the run.
                    capability = await client.Updates.GetCapability(token);
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
                {
                    Finish(instanceId,
                           CoreUpdateState.ManualUpdateRequired,
                           $"This core is too old to update itself. Install QuameniaCore {release.Version} on it by hand from {ManualDownloadUrl}; later updates can then be done from Admin.");
                    return;
                }

                // Checked before CanSelfUpdate, so a container core always gets the Docker
                // instructions. The tag is "v" plus the release version, e.g. release 2.3.1 gives
                // the tag v2.3.1.
                if (capability.RunMode == UpdateRunMode.Container)
                {
                    var image = "atheraudio/athercore:v" + release.Version;

                    Finish(instanceId,
                           CoreUpdateState.DockerUpdateRequired,
                           $"This core runs in Docker, so it cannot update itself. Pull {image} and recreate the container with the same volumes, network and environment settings.",
                           dockerImage: image);
                    return;
                }

                if (!capability.CanSelfUpdate)
                {
                    Finish(instanceId,
                           CoreUpdateState.ManualUpdateRequired,
                           $"This core cannot update itself: {capability.Reason}. Install QuameniaCore {release.Version} by hand from {ManualDownloadUrl}.");
                    return;
                }

                // Takes the first package whose platform, architecture and kind all equal what the
                // core reported; when none matches, the run fails below.
                var package = release.Packages.FirstOrDefault(p => p.Platform == capability.Platform
                                                                   && p.Arch     == capability.Arch
                                                                   && p.Kind     == capability.PackageKind);

                if (package is null)
                {
                    Finish(instanceId,
                           CoreUpdateState.Failed,
                           $"QuameniaCore {release.Version} has no {capability.PackageKind} package for {capability.Platform}/{capability.Arch}.");
                    return;
                }

                // The total is the manifest's package size; download reports then move only
                // BytesDone.
                Set(instanceId, CoreUpdateState.Downloading, "Downloading " + package.File, 0, package.Size);

                // Each progress report goes through Advance, which drops it once the record has
                // left Downloading.
                var localPath = await _catalog.EnsurePackageAsync(
                                    package,
                                    new Progress<long>(done => Advance(instanceId, CoreUpdateState.Downloading, done)),
                                    token);

                Set(instanceId, CoreUpdateState.Uploading, "Sending the package to the core", 0, package.Size);

                UploadUpdatePackageResponse upload;

                // The local file is closed as soon as the upload call returns, before its result
                // is checked.
                await using (var stream = File.OpenRead(localPath))
                {
                    upload = await client.Updates.Upload(
                                 manifest,
                                 release.Version,
                                 package.File,
                                 allowDowngrade,
                                 stream,
                                 new Progress<long>(done => Advance(instanceId, CoreUpdateState.Uploading, done)),
                                 token);
                }

                if (!upload.Ok)
                {
                    Finish(instanceId, CoreUpdateState.Failed, "The core refused the package: " + upload.Error);
                    return;
                }

                // Done equals total here so the progress shows the transfer complete while the
                // core installs.
                Set(instanceId, CoreUpdateState.Installing, "Installing", package.Size, package.Size);

                var applied = await client.Updates.Apply(upload.PackageId, token);

                if (!applied.Ok)
                {
                    Finish(instanceId, CoreUpdateState.Failed, "The core could not start the installer: " + applied.Error);
                    return;
                }

                // Taken after Apply succeeds; WaitForRestartAsync uses it to tell this run's
                // result from an older one.
                var requestedAt = DateTimeOffset.UtcNow;

                Set(instanceId,
                    CoreUpdateState.Restarting,
                    "Waiting for the core to restart on the new version",
                    package.Size,
                    package.Size);

                await WaitForRestartAsync(instanceId, release.Version, requestedAt, token);
            }
            catch (OperationCanceledException)
            {
                // Reached when the one-hour token expires during any awaited step, including the
                // restart wait's delay.
                Finish(instanceId, CoreUpdateState.Failed, "The update timed out.");
            }
            catch (Exception ex) when (ex is RpcException or IOException or InvalidOperationException
                                           or HttpRequestException)
            {
                // Expected failures (RPC, I/O, HTTP, invalid operation) are logged as warnings;
                // for RPC errors the status detail is shown instead of the exception message.
                _logger.LogWarning(ex, "Core update for instance {InstanceId} failed", instanceId);
                Finish(instanceId,
                       CoreUpdateState.Failed,
                       ex is RpcException rpc ? "The core returned an error: " + rpc.Status.Detail : ex.Message);
            }
            catch (Exception ex)
            {
                // Anything else is logged as an error but still ends the run as Failed with the
                // exception message.
                _logger.LogError(ex, "Core update for instance {InstanceId} failed", instanceId);
                Finish(instanceId, CoreUpdateState.Failed, ex.Message);
            }
        }

        /// <summary>
        ///     Polls the core until it answers on the new version, or until it is clear it will not.
        ///     Also watches GetUpdateStatus, which a core that came back but did not apply the update
        ///     reports as <see cref="UpdateState.Failed" />.
        /// </summary>
        private async Task WaitForRestartAsync(long instanceId,
                                               string version,
                                               DateTimeOffset requestedAt,
                                               CancellationToken token)
        {
            // Separate from the one-hour token: whichever ends first stops the wait. The deadline
            // ends it with the message below, and the token ends it with the timed-out message.
            var deadline = DateTimeOffset.UtcNow + RestartTimeout;
            // Both sides are compared in numeric form, so the release version and the version the
            // core reports match when their numeric forms are equal.
            var target   = ReleaseVersions.Numeric(version);

            while (DateTimeOffset.UtcNow < deadline)
            {
                // Waits before every poll, so the first check is five seconds after Apply and at
                // most about 240 polls fit in 20 minutes.
                await Task.Delay(TimeSpan.FromSeconds(5), token);

                var client = _instances.GetClient(instanceId);

                // While the core is disconnected, both the status check and the reported-version
                // check are skipped until the next poll.
                if (client is null || !client.IsAlive)
                    continue;

                try
                {
                    var status = await client.Updates.GetStatus(token);

                    // A result stamped up to 60 seconds before the Apply request still counts. For
                    // example, with the request at 1,000,000 ms, a result at 940,000 ms counts and
                    // one at 939,999 ms does not.
                    var fromCurrentRun = status.LastResultUnixMs >= requestedAt.ToUnixTimeMilliseconds() - 60_000;

                    // A result for the target version from this run decides the outcome either
                    // way, by its own ok flag.
                    if (fromCurrentRun && ReleaseVersions.Numeric(status.LastResultVersion) == target)
                    {
                        Finish(instanceId,
                               status.LastResultOk ? CoreUpdateState.Succeeded : CoreUpdateState.Failed,
                               status.LastResultMessage);
                        return;
                    }

                    // A failed state ends the run even when the last result belongs to an earlier
                    // run or another version.
                    if (status.State == UpdateState.Failed)
                    {
                        Finish(instanceId, CoreUpdateState.Failed, status.Message);
                        return;
                    }
                }
                catch (RpcException)
                {
                    // The core is restarting right now. Keep polling.
                }

                // Fall back to the version the core reports. GetUpdateStatus is the better
                // signal, but the reported version still proves the new version runs.
                var assessment = _instances.GetAssessment(instanceId);

                // Reached after a status poll that decided nothing or after an RpcException; a
                // reported version equal to the target counts as success.
                if (assessment?.ReportedCoreVersion is not null
                    && ReleaseVersions.Numeric(assessment.ReportedCoreVersion) == target)
                {
                    Finish(instanceId, CoreUpdateState.Succeeded, "Updated to " + version);
                    return;
                }
            }

            // Reached only when the deadline passes without any check above finishing the run.
            Finish(instanceId,
                   CoreUpdateState.Failed,
                   "The core did not come back on the new version within 20 minutes. Check the core: its installer log is in the updates folder of its data directory.");
        }

        private void Set(long instanceId, CoreUpdateState state, string message, long done, long total)
        {
            // The update path keeps TargetVersion, StartedAt and DockerImage and replaces only
            // state, message and byte counts; the add path runs only if no record exists.
            _progress.AddOrUpdate(instanceId,
                                  _ => new CoreUpdateProgress(instanceId,
                                                              state,
                                                              message,
                                                              null!,
                                                              done,
                                                              total,
                                                              null,
                                                              DateTimeOffset.UtcNow,
                                                              null),
                                  (_, p) => p with {State = state, Message = message, BytesDone = done, BytesTotal = total});
        }

        /// <summary>
        /// A progress report counts only while the record is still in its step, so one that lands
        /// late can't take a record that has moved on back to that step.
        /// </summary>
        private void Advance(long instanceId, CoreUpdateState state, long done)
        {
            // Loops only when another writer replaced the record between the read and TryUpdate;
            // it stops when the record is gone, its state differs, or the update lands.
            while (_progress.TryGetValue(instanceId, out var current) && current.State == state
                   && !_progress.TryUpdate(instanceId, current with {BytesDone = done}, current))
            {
            }
        }

        private void Finish(long instanceId, CoreUpdateState state, string message, string? dockerImage = null)
        {
            // On update, StartedAt, TargetVersion and byte counts are kept, while DockerImage is
            // overwritten, so a non-Docker finish sets it to null.
            _progress.AddOrUpdate(instanceId,
                                  _ => new CoreUpdateProgress(instanceId,
                                                              state,
                                                              message,
                                                              null!,
                                                              0,
                                                              0,
                                                              dockerImage,
                                                              DateTimeOffset.UtcNow,
                                                              DateTimeOffset.UtcNow),
                                  (_, p) => p with
                                            {
                                                State = state, Message = message, DockerImage = dockerImage,
                                                FinishedAt = DateTimeOffset.UtcNow
                                            });

            // Only success logs at information level; every other end state, including the manual
            // and Docker ones, logs as a warning.
            if (state == CoreUpdateState.Succeeded)
                _logger.LogInformation("Core update for instance {InstanceId} finished: {Message}", instanceId, message);
            else
                _logger.LogWarning("Core update for instance {InstanceId} ended {State}: {Message}",
                                   instanceId,
                                   state,
                                   message);
        }

        /// <summary>
        /// Matches the 20 minutes named in WaitForRestartAsync's failure message.
        /// </summary>
        private static readonly TimeSpan RestartTimeout = TimeSpan.FromMinutes(20);
    }
}
