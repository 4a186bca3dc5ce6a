// CoreStandIn: the stand-in core's Archer network and firmware services. Network: the ports are
// this machine's interfaces with their live addresses; a configuration sent is held in memory
// (this machine's network is never changed) as pending until confirmed, or reverted when asked or
// when its revert time runs out. Firmware: an upload is received and checked against its SHA-256
// and kept as a byte count; the stand-in installs no firmware and says so. See Program.cs.
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Grpc.Core;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>One for the life of the stand-in (registered as a singleton), as it holds the configurations.</summary>
public sealed class ArcherNetworkServiceImpl : ArcherNetworkService.ArcherNetworkServiceBase
{
    private readonly Dictionary<string, ArcherNetworkConfig> _saved = new();
    private readonly Dictionary<string, (ArcherNetworkConfig Config, DateTimeOffset RevertAt)> _pending = new();

    public override Task<GetArcherNetworkResponse> GetArcherNetwork(GetArcherNetworkRequest request, ServerCallContext context)
    {
        var response = new GetArcherNetworkResponse { UserData = request.UserData, Persistent = false };
        lock (_saved)
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                var properties = nic.GetIPProperties();
                var saved = _saved.GetValueOrDefault(nic.Name) ?? new ArcherNetworkConfig { Mode = ArcherNetworkMode.Default };
                var pending = Pending(nic.Name);
                response.Ports.Add(new ArcherNetworkPort
                {
                    Interface = nic.Name, Present = true, Carrier = nic.OperationalStatus == OperationalStatus.Up,
                    SpeedMbps = (int)Math.Max(0, nic.Speed / 1_000_000), Mac = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2"))),
                    Addresses = { properties.UnicastAddresses.Select(a => $"{a.Address}/{a.PrefixLength}") },
                    LiveGateway = properties.GatewayAddresses.FirstOrDefault()?.Address.ToString() ?? "",
                    LiveDns = { properties.DnsAddresses.Select(a => a.ToString()) },
                    Saved = saved.Clone(), Config = (pending?.Config ?? saved).Clone(), Pending = pending != null,
                    RevertInS = pending is { } p ? (int)Math.Max(0, (p.RevertAt - DateTimeOffset.UtcNow).TotalSeconds) : 0,
                });
            }
        }
        return Task.FromResult(response);
    }

    public override Task<SetArcherNetworkResponse> SetArcherNetwork(SetArcherNetworkRequest request, ServerCallContext context)
    {
        if (NetworkInterface.GetAllNetworkInterfaces().All(n => n.Name != request.Interface))
            return Task.FromResult(new SetArcherNetworkResponse { UserData = request.UserData, Error = $"There is no interface '{request.Interface}'." });
        lock (_saved)
            _pending[request.Interface] = (request.Config?.Clone() ?? new ArcherNetworkConfig(), DateTimeOffset.UtcNow.AddSeconds(Math.Max(0, request.RevertAfterS)));
        return Task.FromResult(new SetArcherNetworkResponse { UserData = request.UserData, Ok = true, RevertInS = request.RevertAfterS });
    }

    public override Task<ConfirmArcherNetworkResponse> ConfirmArcherNetwork(ConfirmArcherNetworkRequest request, ServerCallContext context)
    {
        lock (_saved)
        {
            if (Pending(request.Interface) is not { } pending)
                return Task.FromResult(new ConfirmArcherNetworkResponse { UserData = request.UserData, Error = "No change is waiting to be confirmed." });
            _saved[request.Interface] = pending.Config;
            _pending.Remove(request.Interface);
        }
        return Task.FromResult(new ConfirmArcherNetworkResponse { UserData = request.UserData, Ok = true });
    }

    public override Task<RevertArcherNetworkResponse> RevertArcherNetwork(RevertArcherNetworkRequest request, ServerCallContext context)
    {
        lock (_saved)
        {
            var reverted = Pending(request.Interface) != null;
            _pending.Remove(request.Interface);
            return Task.FromResult(reverted
                ? new RevertArcherNetworkResponse { UserData = request.UserData, Ok = true }
                : new RevertArcherNetworkResponse { UserData = request.UserData, Error = "No change is waiting to be reverted." });
        }
    }

    /// <summary>The change waiting on an interface; one whose revert time ran out is reverted here.</summary>
    private (ArcherNetworkConfig Config, DateTimeOffset RevertAt)? Pending(string name)
    {
        if (!_pending.TryGetValue(name, out var pending)) return null;
        if (pending.RevertAt > DateTimeOffset.UtcNow) return pending;
        _pending.Remove(name);
        return null;
    }
}

/// <summary>One for the life of the stand-in (registered as a singleton), as it holds the uploads.</summary>
public sealed class ArcherFirmwareServiceImpl : ArcherFirmwareService.ArcherFirmwareServiceBase
{
    private const long MaxBytes = 512L * 1024 * 1024;
    private readonly Dictionary<string, long> _uploads = new();

    public override Task<GetFirmwareStatusResponse> GetFirmwareStatus(GetFirmwareStatusRequest request, ServerCallContext context)
    {
        var release = File.Exists("/etc/os-release") ? File.ReadAllLines("/etc/os-release") : [];
        lock (_uploads)
            return Task.FromResult(new GetFirmwareStatusResponse
            {
                UserData = request.UserData, State = _uploads.Count > 0 ? FirmwareState.Received : FirmwareState.Idle,
                OsVersion = release.FirstOrDefault(l => l.StartsWith("VERSION_ID="))?.Split('=', 2)[1].Trim('"') ?? Environment.OSVersion.Version.ToString(),
                UploadId = _uploads.Keys.LastOrDefault() ?? "", MaxBytes = MaxBytes,
                FreeBytes = new DriveInfo(Path.GetTempPath()).AvailableFreeSpace,
            });
    }

    /// <summary>Takes the chunks, checks size and SHA-256 of the whole, and keeps the upload's size under a new id.</summary>
    public override async Task<UploadFirmwareResponse> UploadFirmware(IAsyncStreamReader<UploadFirmwareRequest> requestStream, ServerCallContext context)
    {
        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        long received = 0, size = 0;
        var expected = "";
        await foreach (var chunk in requestStream.ReadAllAsync(context.CancellationToken))
        {
            if (chunk.Size > 0) size = chunk.Size;
            if (chunk.Sha256.Length > 0) expected = chunk.Sha256;
            hash.AppendData(chunk.Data.Span);
            received += chunk.Data.Length;
            if (received > MaxBytes) return new UploadFirmwareResponse { Error = "The firmware is larger than the unit takes." };
        }
        var actual = Convert.ToHexString(hash.GetHashAndReset());
        if (size > 0 && size != received) return new UploadFirmwareResponse { Error = $"Received {received} of {size} bytes." };
        if (expected.Length > 0 && !expected.Equals(actual, StringComparison.OrdinalIgnoreCase))
            return new UploadFirmwareResponse { Error = "The firmware's SHA-256 doesn't match." };
        var id = Guid.NewGuid().ToString("N");
        lock (_uploads) _uploads[id] = received;
        return new UploadFirmwareResponse { Ok = true, UploadId = id };
    }

    public override Task<InstallFirmwareResponse> InstallFirmware(InstallFirmwareRequest request, ServerCallContext context)
    {
        // Always answers with an error. A held upload is never installed here, where the core this
        // stands in for would install it.
        lock (_uploads)
            return Task.FromResult(_uploads.ContainsKey(request.UploadId)
                ? new InstallFirmwareResponse { UserData = request.UserData, Error = "The stand-in core installs no firmware." }
                : new InstallFirmwareResponse { UserData = request.UserData, Error = "No upload has this id." });
    }
}
