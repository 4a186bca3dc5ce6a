// CoreStandIn: the stand-in core's UpdateService. An uploaded package is checked against the
// size and SHA-256 its manifest lists for it (the manifest's signature is not checked: the
// stand-in holds no publisher key) and held; applying it records its version as the core's own
// (GetServerInfo reports it from then on). Nothing is installed and nothing restarts. See
// Program.cs.
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

public sealed class UpdateServiceImpl(ControlState control) : UpdateService.UpdateServiceBase
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private sealed record Manifest(List<Release>? Releases);
    private sealed record Release(string? Version, List<Package>? Packages);
    private sealed record Package(string? File, long Size, string? Sha256);

    /// <summary>Named as the server names platforms and architectures in its release manifests.</summary>
    public override Task<GetUpdateCapabilityResponse> GetUpdateCapability(GetUpdateCapabilityRequest request, ServerCallContext context) =>
        Task.FromResult(new GetUpdateCapabilityResponse
        {
            UserData = request.UserData, CanSelfUpdate = true, RunMode = UpdateRunMode.Console,
            Platform = OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsMacOS() ? "macos" : "linux",
            Arch = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(), PackageKind = "package",
        });

    public override async Task<UploadUpdatePackageResponse> UploadUpdatePackage(IAsyncStreamReader<UploadUpdatePackageRequest> requestStream, ServerCallContext context)
    {
        using var received = new MemoryStream();
        UploadUpdatePackageRequest? first = null;
        await foreach (var chunk in requestStream.ReadAllAsync(context.CancellationToken))
        {
            first ??= chunk;
            chunk.Data.WriteTo(received);
        }
        if (first is null)
            return new UploadUpdatePackageResponse { Error = "No package was sent." };
        var response = new UploadUpdatePackageResponse { UserData = first.UserData, Version = first.Version };

        Package? listed;
        try
        {
            var manifest = JsonSerializer.Deserialize<Manifest>(first.Manifest.Span, Json);
            listed = manifest?.Releases?.FirstOrDefault(r => r.Version == first.Version)?.Packages?
                .FirstOrDefault(p => Path.GetFileName(p.File ?? "") == Path.GetFileName(first.FileName));
        }
        catch (JsonException e)
        {
            response.Error = "The manifest can't be read: " + e.Message;
            return response;
        }
        var package = received.ToArray();
        if (listed is null)
            response.Error = $"The manifest lists no package {first.FileName} for version {first.Version}.";
        else if (listed.Size != package.Length || !string.Equals(listed.Sha256, Convert.ToHexString(SHA256.HashData(package)), StringComparison.OrdinalIgnoreCase))
            response.Error = "The package doesn't match the size and SHA-256 its manifest gives.";
        else if (!first.AllowDowngrade && Numeric(first.Version) < Numeric(CurrentVersion()))
            response.Error = $"{first.Version} is older than the version this core runs; allow a downgrade to install it.";
        if (response.Error.Length > 0) return response;

        response.Ok = true;
        response.PackageId = Guid.NewGuid().ToString("N");
        lock (control.Gate)
        {
            control.StagedVersions[response.PackageId] = first.Version;
            control.Update.State = UpdateState.Staged;
            control.Update.TargetVersion = first.Version;
            control.Update.Message = $"{first.FileName} received and checked.";
        }
        return response;
    }

    /// <summary>Records the staged package's version as this core's own; nothing is installed.</summary>
    public override Task<ApplyUpdateResponse> ApplyUpdate(ApplyUpdateRequest request, ServerCallContext context)
    {
        lock (control.Gate)
        {
            if (!control.StagedVersions.Remove(request.PackageId, out var version))
                return Task.FromResult(new ApplyUpdateResponse { UserData = request.UserData, Error = "No package with this id is staged." });
            control.Version = version;
            var update = control.Update;
            update.State = UpdateState.Succeeded;
            update.Message = update.LastResultMessage = $"Version {version} recorded as this core's own; the stand-in installs nothing.";
            update.LastResultVersion = version;
            update.LastResultOk = true;
            update.LastResultUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
        return Task.FromResult(new ApplyUpdateResponse { UserData = request.UserData, Ok = true, CoreWillRestart = false });
    }

    public override Task<GetUpdateStatusResponse> GetUpdateStatus(GetUpdateStatusRequest request, ServerCallContext context)
    {
        lock (control.Gate)
        {
            var status = control.Update.Clone();
            status.UserData = request.UserData;
            return Task.FromResult(status);
        }
    }

    private string CurrentVersion()
    {
        lock (control.Gate)
            return control.Version ?? typeof(UpdateServiceImpl).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";
    }

    private static Version Numeric(string version) =>
        Version.TryParse(version.Split('-', '+')[0], out var parsed) ? parsed : new Version(0, 0);
}
