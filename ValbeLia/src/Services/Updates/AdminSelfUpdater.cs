using System.Runtime.InteropServices;
using ValbeLia.Versioning;

namespace ValbeLia.Services.Updates;

/// <summary>What this Admin can do about its own update on the host it runs on.</summary>
public sealed record AdminUpdateCapability(string Platform, string Kind, bool CanSelfUpdate, bool InDocker, string Reason);

/// <summary>
/// The self-update seam behind the Updates page's Admin button. Admin does not replace its own
/// running files: Start fetches the Admin package for this host from the verified manifest into
/// the local cache (size and SHA-256 checked by ReleaseCatalog) and ends with where it is and that
/// it is installed by hand; in Docker it names the image to pull instead. Written from its callers
/// (UpdatesController, ServiceRegistration).
/// </summary>
public sealed class AdminSelfUpdater(ReleaseCatalog catalog, ILogger<AdminSelfUpdater> logger)
{
    private readonly object _gate = new();
    private CoreUpdateProgress? _progress;

    /// <summary>This Admin's version, three parts ("2.4.1").</summary>
    public static string CurrentVersion => AdminVersion.Current.ToString(3);

    /// <summary>The last or running update of Admin, null before the first.</summary>
    public CoreUpdateProgress? Progress
    {
        get { lock (_gate) return _progress; }
    }

    public AdminUpdateCapability Capability()
    {
        var platform = OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsMacOS() ? "macos" : "linux";
        var inDocker = File.Exists("/.dockerenv")
                       || string.Equals(Environment.GetEnvironmentVariable("DOTNET_RUNNING_IN_CONTAINER"), "true", StringComparison.OrdinalIgnoreCase);
        var kind = inDocker ? "docker" : Environment.GetEnvironmentVariable("WINDOWS_SERVICE") is not null || OperatingSystem.IsWindows() ? "service" : "package";
        var reason = inDocker
            ? "Admin runs in Docker: pull the new image and recreate the container."
            : "Admin does not replace its own running files: the package is downloaded and installed by hand.";
        return new AdminUpdateCapability(platform, kind, false, inDocker, reason);
    }

    /// <summary>Null when started; otherwise why not.</summary>
    public string? Start(string? version, string? user)
    {
        var manifest = catalog.Get(ReleaseCatalog.AdminProduct);
        if (manifest is null)
            return "No Admin release list has been read yet. Check for updates first.";
        var release = string.IsNullOrWhiteSpace(version)
            ? manifest.Latest(catalog.Options.Channel)
            : manifest.FindRelease(version.Trim());
        if (release?.Version is null)
            return string.IsNullOrWhiteSpace(version)
                ? $"The release list has no Admin release on the {catalog.Options.Channel} channel."
                : $"Admin {version} is not in the release list.";

        var capability = Capability();
        var now = DateTimeOffset.UtcNow;
        lock (_gate)
        {
            if (_progress is { FinishedAt: null })
                return "An Admin update is already running.";
            if (capability.InDocker)
            {
                var image = "atheraudio/bradavik:v" + release.Version;
                _progress = new CoreUpdateProgress(0, CoreUpdateState.DockerUpdateRequired,
                    $"Admin runs in Docker. Pull {image} and recreate the container with the same volumes and settings.",
                    release.Version, 0, 0, image, now, now);
                return null;
            }

            var package = release.Packages.FirstOrDefault(p => p.Platform == capability.Platform
                                                               && p.Arch == RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant());
            if (package is null)
                return $"Admin {release.Version} has no package for {capability.Platform}/{RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant()}.";
            _progress = new CoreUpdateProgress(0, CoreUpdateState.Downloading, "Downloading " + package.File, release.Version, 0, package.Size, null, now, null);
            logger.LogInformation("Admin update to {Version} started by {User}", release.Version, user ?? "unknown");
            _ = Task.Run(() => DownloadAsync(package, release.Version!));
        }
        return null;
    }

    private async Task DownloadAsync(ManifestPackage package, string version)
    {
        try
        {
            var progress = new Progress<long>(done => Update(p => p with { BytesDone = done }));
            var path = await catalog.EnsurePackageAsync(package, progress, CancellationToken.None);
            Update(p => p with
            {
                State = CoreUpdateState.ManualUpdateRequired,
                Message = $"Admin {version} is downloaded to {path}. Install it by hand; Admin restarts on the new version.",
                BytesDone = package.Size,
                FinishedAt = DateTimeOffset.UtcNow,
            });
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Admin update download failed");
            Update(p => p with { State = CoreUpdateState.Failed, Message = ex.Message, FinishedAt = DateTimeOffset.UtcNow });
        }
    }

    private void Update(Func<CoreUpdateProgress, CoreUpdateProgress> change)
    {
        lock (_gate)
        {
            if (_progress is not null) _progress = change(_progress);
        }
    }
}
