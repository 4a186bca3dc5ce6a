// CoreStandIn: the control calls of the stand-in core's SystemService - network settings held,
// its gRPC port moved, everything stopped, its public address asked of the lookup services set
// in CORE_STANDIN_PUBLIC_IP_URLS, source routes planned against this machine's interfaces and
// held (never applied: this machine's routing is left alone), its data folder sent and restored
// (held as the archive sent; nothing is unpacked) and its load. See Program.cs.
using System.Diagnostics;
using System.Formats.Tar;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;
using NetInterface = System.Net.NetworkInformation.NetworkInterface;

namespace CoreStandIn;

/// <summary>The address the stand-in listens on, which SetRpcPort moves while it runs.</summary>
public sealed class RpcEndpoint(int port)
{
    public IConfigurationRoot Kestrel { get; } = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["Endpoints:Rpc:Url"] = $"http://127.0.0.1:{port}",
        ["Endpoints:Rpc:Protocols"] = "Http2",
    }).Build();

    public int Port { get; private set; } = port;

    public void Move(int port)
    {
        Port = port;
        Kestrel["Endpoints:Rpc:Url"] = $"http://127.0.0.1:{port}";
        Kestrel.Reload();
    }
}

public sealed partial class SystemServiceImpl
{
    public const string PublicIpUrlsVariable = "CORE_STANDIN_PUBLIC_IP_URLS";
    private const string CannotApplyRoutes = "The stand-in core changes no routes on this machine.";
    private const int ChunkSize = 256 * 1024;

    /// <summary>Held as sent. The stand-in listens on IPv4 loopback only, so IPv6 is never active.</summary>
    public override Task<SetNetworkSettingsResponse> SetNetworkSettings(SetNetworkSettingsRequest request, ServerCallContext context)
    {
        lock (control.Gate) control.Network = request.Settings?.Clone() ?? new NetworkSettings();
        return Task.FromResult(new SetNetworkSettingsResponse { UserData = request.UserData, Status = SystemActionStatus.Success,
            Settings = request.Settings?.Clone() ?? new NetworkSettings(), Ipv6Active = false });
    }

    /// <summary>Moves the listener to the port once this answer has gone out on the old one.</summary>
    public override Task<SetRpcPortResponse> SetRpcPort(SetRpcPortRequest request, ServerCallContext context)
    {
        var port = (int)request.RpcPort;
        if (request.RpcPort is < 1 or > 65535)
            return Task.FromResult(new SetRpcPortResponse { UserData = request.UserData, Status = SystemActionStatus.Invalid, Error = "A port is 1 to 65535.", RpcPort = endpoint.Port });
        if (port != endpoint.Port)
        {
            try
            {
                var probe = new TcpListener(IPAddress.Loopback, port);
                probe.Start();
                probe.Stop();
            }
            catch (SocketException e)
            {
                return Task.FromResult(new SetRpcPortResponse { UserData = request.UserData, Status = SystemActionStatus.PortInUse, Error = e.Message, RpcPort = endpoint.Port });
            }
        }
#pragma warning disable CS0612 // deprecated in the contract, but where the server reads a core's port back
        lock (state.Gate) state.Settings.RpcPort = port;
#pragma warning restore CS0612
        context.GetHttpContext().Response.OnCompleted(() =>
        {
            _ = Task.Run(() => endpoint.Move(port));
            return Task.CompletedTask;
        });
        return Task.FromResult(new SetRpcPortResponse { UserData = request.UserData, Status = SystemActionStatus.Success, RpcPort = port });
    }

    /// <summary>Stops everything the core runs: the running configuration is dropped, its settings kept.</summary>
    public override Task<ReinitializeSystemResponse> ReinitializeSystem(Empty request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            state.Configuration = new FullConfigurationRequest();
            state.PartyLineMembers.Clear();
        }
        return Task.FromResult(new ReinitializeSystemResponse { Status = SystemActionStatus.Success });
    }

    /// <summary>Asks each lookup service in turn; the first that answers with an address wins.</summary>
    public override async Task<GetMyPublicIpResponse> GetMyPublicIp(GetMyPublicIpRequest request, ServerCallContext context)
    {
        var response = new GetMyPublicIpResponse { UserData = request.UserData, Status = SystemActionStatus.Fail };
        var urls = (Environment.GetEnvironmentVariable(PublicIpUrlsVariable) ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        foreach (var url in urls)
        {
            try
            {
                var text = (await http.GetStringAsync(url, context.CancellationToken)).Trim();
                if (IPAddress.TryParse(text, out var ip))
                {
                    response.Status = SystemActionStatus.Success;
                    response.Ip = ip.ToString();
                    response.Source = url;
                    return response;
                }
                response.Attempts.Add(new PublicIpAttempt { Url = url, Error = "The answer isn't an IP address." });
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidOperationException)
            {
                response.Attempts.Add(new PublicIpAttempt { Url = url, Error = e.Message });
            }
        }
        response.Error = urls.Length == 0 ? $"No address lookup service is set ({PublicIpUrlsVariable})." : "No lookup service gave an address.";
        return response;
    }

    public override Task<ListSourceRoutesResponse> ListSourceRoutes(ListSourceRoutesRequest request, ServerCallContext context)
    {
        var response = new ListSourceRoutesResponse { UserData = request.UserData, Supported = OperatingSystem.IsLinux(), CanApply = false, CannotApplyReason = CannotApplyRoutes };
        lock (control.Gate) response.Routes.AddRange(control.SourceRoutes.Select(r => r.Route.Clone()));
        return Task.FromResult(response);
    }

    public override Task<SourceRouteResponse> PlanSourceRoute(PlanSourceRouteRequest request, ServerCallContext context) =>
        Task.FromResult(Plan(request.UserData, request.SourceAddress, request.Gateway));

    /// <summary>Holds the planned route in place of any held for the same source; it is not applied.</summary>
    public override Task<SourceRouteResponse> ApplySourceRoute(ApplySourceRouteRequest request, ServerCallContext context)
    {
        var plan = Plan(request.UserData, request.SourceAddress, request.Gateway);
        if (plan.Status != SystemActionStatus.Success) return Task.FromResult(plan);
        plan.Route.Error = CannotApplyRoutes;
        lock (control.Gate)
        {
            control.SourceRoutes.RemoveAll(r => r.Route.SourceAddress == plan.Route.SourceAddress);
            control.SourceRoutes.Add((plan.Route.Clone(), plan.RemoveCommands.ToList()));
        }
        return Task.FromResult(plan);
    }

    public override Task<RemoveSourceRouteResponse> RemoveSourceRoute(RemoveSourceRouteRequest request, ServerCallContext context)
    {
        var response = new RemoveSourceRouteResponse { UserData = request.UserData, Status = SystemActionStatus.Fail, Error = $"No route is held for {request.SourceAddress}." };
        lock (control.Gate)
        {
            var at = control.SourceRoutes.FindIndex(r => r.Route.SourceAddress == request.SourceAddress);
            if (at < 0) return Task.FromResult(response);
            response.Commands.AddRange(control.SourceRoutes[at].RemoveCommands);
            control.SourceRoutes.RemoveAt(at);
        }
        response.Status = SystemActionStatus.Success;
        response.Error = "";
        return Task.FromResult(response);
    }

    /// <summary>
    /// The route that sends what leaves from <paramref name="source"/> out of the interface that
    /// holds it: its subnet and gateway in a table of its own, and the rule that picks the table.
    /// </summary>
    private static SourceRouteResponse Plan(int userData, string source, string gateway)
    {
        var response = new SourceRouteResponse { UserData = userData, Status = SystemActionStatus.Invalid, Supported = OperatingSystem.IsLinux(), CanApply = false, CannotApplyReason = CannotApplyRoutes };
        var interfaces = NetInterface.GetAllNetworkInterfaces();
        var index = IPAddress.TryParse(source, out var address)
            ? Array.FindIndex(interfaces, n => n.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(address)))
            : -1;
        if (index < 0)
        {
            response.Error = $"No interface of this core has the address '{source}'.";
            return response;
        }
        var nic = interfaces[index];
        var properties = nic.GetIPProperties();
        var prefix = properties.UnicastAddresses.First(u => u.Address.Equals(address)).PrefixLength;
        response.DetectedGateways.AddRange(properties.GatewayAddresses.Where(g => g.Address.AddressFamily == address!.AddressFamily).Select(g => g.Address.ToString()));
        var via = gateway.Length > 0 ? gateway : response.DetectedGateways.FirstOrDefault() ?? "";
        var bytes = address!.GetAddressBytes();
        for (var bit = prefix; bit < bytes.Length * 8; bit++) bytes[bit / 8] &= (byte)~(0x80 >> (bit % 8));
        var table = (uint)(100 + index);
        response.Route = new SourceRoute { InterfaceName = nic.Name, SourceAddress = address.ToString(), Subnet = $"{new IPAddress(bytes)}/{prefix}", Gateway = via, Table = table };
        response.Commands.Add($"ip route add {response.Route.Subnet} dev {nic.Name} src {address} table {table}");
        if (via.Length > 0) response.Commands.Add($"ip route add default via {via} dev {nic.Name} table {table}");
        response.Commands.Add($"ip rule add from {address} table {table}");
        response.RemoveCommands.Add($"ip rule del from {address} table {table}");
        response.RemoveCommands.Add($"ip route flush table {table}");
        response.Status = SystemActionStatus.Success;
        return response;
    }

    /// <summary>The archive last restored, or else one made now of the configuration and settings held.</summary>
    public override async Task DownloadDataFolder(DownloadDataFolderRequest request, IServerStreamWriter<DataFolderChunk> responseStream, ServerCallContext context)
    {
        byte[]? held;
        lock (control.Gate) held = control.DataFolder;
        var archive = held ?? CurrentDataFolder();
        var (files, fileBytes) = Contents(archive);
        for (var at = 0; at == 0 || at < archive.Length; at += ChunkSize)
        {
            var chunk = new DataFolderChunk { Data = ByteString.CopyFrom(archive, at, Math.Min(ChunkSize, archive.Length - at)) };
            if (at == 0)
            {
                chunk.TotalSize = archive.Length;
                chunk.Sha256 = Convert.ToHexString(SHA256.HashData(archive)).ToLowerInvariant();
                chunk.Files = files;
                chunk.FileBytes = fileBytes;
            }
            await responseStream.WriteAsync(chunk, context.CancellationToken);
        }
    }

    /// <summary>
    /// Takes a .tar.gz that matches the SHA-256 sent with it and holds it as the data folder; the
    /// running core goes on with what it runs, so it says a restart is needed.
    /// </summary>
    public override async Task<UploadDataFolderResponse> UploadDataFolder(IAsyncStreamReader<UploadDataFolderRequest> requestStream, ServerCallContext context)
    {
        using var received = new MemoryStream();
        UploadDataFolderRequest? first = null;
        await foreach (var chunk in requestStream.ReadAllAsync(context.CancellationToken))
        {
            first ??= chunk;
            chunk.Data.WriteTo(received);
        }
        var archive = received.ToArray();
        var response = new UploadDataFolderResponse { UserData = first?.UserData ?? 0, Status = SystemActionStatus.Fail };
        if (!string.Equals(Convert.ToHexString(SHA256.HashData(archive)), first?.Sha256, StringComparison.OrdinalIgnoreCase))
        {
            response.Error = "The archive doesn't match the SHA-256 sent with it; nothing was restored.";
            return response;
        }
        try
        {
            (response.Files, response.FileBytes) = Contents(archive);
        }
        catch (Exception e) when (e is InvalidDataException or FormatException or EndOfStreamException)
        {
            response.Status = SystemActionStatus.Invalid;
            response.Error = "The archive isn't a .tar.gz: " + e.Message;
            return response;
        }
        lock (control.Gate)
        {
            control.DataFolder = archive;
            if (first!.SpeechModels == SpeechModelsOnRestore.Remove) control.SpeechModels.Clear();
        }
        response.Status = SystemActionStatus.Success;
        response.RestartRequired = true;
        return response;
    }

    private static (int Files, long Bytes) Contents(byte[] archive)
    {
        using var gzip = new GZipStream(new MemoryStream(archive), CompressionMode.Decompress);
        using var tar = new TarReader(gzip);
        var (files, bytes) = (0, 0L);
        while (tar.GetNextEntry() is { } entry)
            if (entry.EntryType is TarEntryType.RegularFile or TarEntryType.V7RegularFile)
                (files, bytes) = (files + 1, bytes + entry.Length);
        return (files, bytes);
    }

    private byte[] CurrentDataFolder()
    {
        string configuration, settings;
        lock (state.Gate)
        {
            configuration = JsonFormatter.Default.Format(state.Configuration);
            settings = JsonFormatter.Default.Format(state.Settings);
        }
        using var archive = new MemoryStream();
        using (var gzip = new GZipStream(archive, CompressionLevel.Optimal, leaveOpen: true))
        using (var tar = new TarWriter(gzip))
            foreach (var (name, text) in new[] { ("configuration.json", configuration), ("settings.json", settings) })
                tar.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, name) { DataStream = new MemoryStream(Encoding.UTF8.GetBytes(text)) });
        return archive.ToArray();
    }

    /// <summary>This process's share of the processors and of the memory it may use, at the interval asked.</summary>
    public override async Task StreamLoad(StreamLoadRequest request, IServerStreamWriter<LoadSample> responseStream, ServerCallContext context)
    {
        var interval = TimeSpan.FromMilliseconds(request.IntervalMs > 0 ? request.IntervalMs : 1000);
        using var process = Process.GetCurrentProcess();
        var (cpuBefore, since) = (process.TotalProcessorTime, Stopwatch.GetTimestamp());
        try
        {
            while (!context.CancellationToken.IsCancellationRequested)
            {
                await Task.Delay(interval, context.CancellationToken);
                process.Refresh();
                var cpu = process.TotalProcessorTime;
                var limit = (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
                await responseStream.WriteAsync(new LoadSample
                {
                    TimestampUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    CpuPercent = 100 * (cpu - cpuBefore).TotalMilliseconds / Stopwatch.GetElapsedTime(since).TotalMilliseconds / Environment.ProcessorCount,
                    MemoryPercent = 100.0 * process.WorkingSet64 / limit,
                    CpuLimitMillicores = (uint)Environment.ProcessorCount * 1000,
                    MemoryLimitBytes = limit,
                    MemoryUsedBytes = (ulong)process.WorkingSet64,
                    Source = LoadSource.Host,
                    // No panel is served here, so no client is connected and none is turned away.
                    ClientConnections = 0,
                    AcceptingNewUsers = true,
                }, context.CancellationToken);
                (cpuBefore, since) = (cpu, Stopwatch.GetTimestamp());
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
