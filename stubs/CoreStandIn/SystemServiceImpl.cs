// CoreStandIn: the stand-in core's SystemService - server info, heartbeat, settings, the
// configuration it is sent and what it reads of this machine. See Program.cs.
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ValbeLia.Protos;
using NetInterface = System.Net.NetworkInformation.NetworkInterface;

namespace CoreStandIn;

public sealed partial class SystemServiceImpl(CoreState state, ControlState control, RpcEndpoint endpoint) : SystemService.SystemServiceBase
{
    private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan SystemInfoInterval = TimeSpan.FromSeconds(5);

    /// <summary>The version of this build, the one the schema it serves came with.</summary>
    private static readonly Version BuildVersion = typeof(SystemServiceImpl).Assembly.GetName().Version ?? new Version(0, 0, 0);

    /// <summary>The build's version, or the one an applied update recorded.</summary>
    private Version Running
    {
        get
        {
            lock (control.Gate) return control.Version is { } recorded && Version.TryParse(recorded.Split('-', '+')[0], out var version) ? version : BuildVersion;
        }
    }

    public override Task<ServerInfo> GetServerInfo(Empty request, ServerCallContext context) =>
        Task.FromResult(new ServerInfo
        {
            Semver = $"{Running.Major}.{Running.Minor}.{Math.Max(Running.Build, 0)}",
            BuildId = "CoreStandIn",
            // Not a release of the engine, so the server treats its version as unverified.
            IsRelease = false,
            StartUnixTime = state.StartedAt.ToUnixTimeSeconds(),
            UptimeSeconds = (long)(DateTimeOffset.UtcNow - state.StartedAt).TotalSeconds,
        });

    public override Task<GetSystemVersionResponse> GetSystemVersion(Empty request, ServerCallContext context) =>
        Task.FromResult(new GetSystemVersionResponse
        {
            Major = Running.Major,
            Minor = Running.Minor,
            Patch = Math.Max(Running.Build, 0),
        });

    /// <summary>Beats once a second until the caller cancels.</summary>
    public override async Task GetHeartbeatStream(Empty request, IServerStreamWriter<GetHeartbeatStreamResponse> responseStream,
        ServerCallContext context)
    {
        var token = context.CancellationToken;
        try
        {
            while (!token.IsCancellationRequested)
            {
                await responseStream.WriteAsync(new GetHeartbeatStreamResponse { Timestamp = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() }, token);
                await Task.Delay(HeartbeatInterval, token);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    public override Task<GetSystemSettingsResponse> GetSystemSettings(GetSystemSettingsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            return Task.FromResult(new GetSystemSettingsResponse { UserData = request.UserData, SystemSettings = state.Settings.Clone() });
    }

    public override Task<SetSystemSettingsResponse> SetSystemSettings(SetSystemSettingsRequest request, ServerCallContext context)
    {
        lock (state.Gate)
            state.Settings = request.SystemSettings?.Clone() ?? new SystemSettings();
        return Task.FromResult(new SetSystemSettingsResponse { UserData = request.UserData, Status = SystemActionStatus.Success });
    }

    public override Task<FullConfigurationResponse> FullConfiguration(FullConfigurationRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            state.Configuration = request.Clone();
            state.PartyLineMembers.Clear();
        }
        return Task.FromResult(new FullConfigurationResponse { UserData = request.UserData, Status = SystemActionStatus.Success });
    }

    public override Task<ApplyConfigurationChangesResponse> ApplyConfigurationChanges(ApplyConfigurationChangesRequest request,
        ServerCallContext context)
    {
        lock (state.Gate)
        {
            state.Configuration = request.Configuration?.Clone() ?? new FullConfigurationRequest();
            if (request.ReplacePartyLineMembers)
                state.PartyLineMembers.Clear();
            state.PartyLineMembers.AddRange(request.PartyLineMembers.Select(m => m.Clone()));
        }
        return Task.FromResult(new ApplyConfigurationChangesResponse { UserData = request.UserData, Status = SystemActionStatus.Success });
    }

    public override Task<GetFullConfigurationResponse> GetFullConfiguration(GetFullConfigurationRequest request, ServerCallContext context)
    {
        var response = new GetFullConfigurationResponse { UserData = request.UserData };
        lock (state.Gate)
        {
            CoreState.CopyByName(state.Configuration, response);
            response.PartyLineMembers.AddRange(state.PartyLineMembers.Select(m => m.Clone()));
        }
        return Task.FromResult(response);
    }

    /// <summary>This machine's network interfaces, as the operating system reports them.</summary>
    public override Task<GetNetworkInterfacesResponse> GetNetworkInterfaces(GetNetworkInterfacesRequest request, ServerCallContext context)
    {
        var response = new GetNetworkInterfacesResponse { UserData = request.UserData };
        var sampled = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1_000_000;
        foreach (var nic in NetInterface.GetAllNetworkInterfaces())
        {
            var properties = nic.GetIPProperties();
            var statistics = nic.GetIPStatistics();
            var item = new NetworkInterface
            {
                InterfaceName = nic.Name,
                RxBytes = Counter(() => statistics.BytesReceived),
                TxBytes = Counter(() => statistics.BytesSent),
                RxPackets = Counter(() => statistics.UnicastPacketsReceived) + Counter(() => statistics.NonUnicastPacketsReceived),
                TxPackets = Counter(() => statistics.UnicastPacketsSent) + Counter(() => statistics.NonUnicastPacketsSent),
                RxErrors = Counter(() => statistics.IncomingPacketsWithErrors),
                TxErrors = Counter(() => statistics.OutgoingPacketsWithErrors),
                RxDropped = Counter(() => statistics.IncomingPacketsDiscarded),
                TxDropped = Counter(() => statistics.OutgoingPacketsDiscarded),
                StatsSampleTimeUnixNs = sampled,
                MulticastCapable = nic.SupportsMulticast,
            };
            foreach (var unicast in properties.UnicastAddresses)
            {
                item.Addresses.Add(new NetworkInterfaceAddress { Address = unicast.Address.ToString(), PrefixLength = (uint)unicast.PrefixLength });
                if (item.IpAddress.Length == 0 && unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    item.IpAddress = unicast.Address.ToString();
                    item.PrefixLength = (uint)unicast.PrefixLength;
                }
            }
            foreach (var gateway in properties.GatewayAddresses)
            {
                if (gateway.Address.AddressFamily == AddressFamily.InterNetwork && item.Gateway.Length == 0)
                    item.Gateway = gateway.Address.ToString();
                else if (gateway.Address.AddressFamily == AddressFamily.InterNetworkV6 && item.GatewayV6.Length == 0)
                    item.GatewayV6 = gateway.Address.ToString();
            }
            response.Interfaces.Add(item);
        }
        return Task.FromResult(response);
    }

    /// <summary>A counter the platform doesn't keep reads as 0.</summary>
    private static ulong Counter(Func<long> read)
    {
        try { return (ulong)Math.Max(read(), 0); }
        catch (PlatformNotSupportedException) { return 0; }
    }

    /// <summary>This machine's operating system, processor count and memory, every five seconds until cancelled.</summary>
    public override async Task GetSystemInfoStream(Empty request, IServerStreamWriter<GetSystemInfoStreamResponse> responseStream,
        ServerCallContext context)
    {
        var token = context.CancellationToken;
        try
        {
            while (!token.IsCancellationRequested)
            {
                var memory = GC.GetGCMemoryInfo();
                await responseStream.WriteAsync(new GetSystemInfoStreamResponse
                {
                    TimestampUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    Os = new OperatingSystemInfo
                    {
                        OsName = RuntimeInformation.OSDescription,
                        OsVersion = Environment.OSVersion.VersionString,
                        Hostname = Environment.MachineName,
                        Architecture = RuntimeInformation.OSArchitecture.ToString(),
                        SystemUptimeSeconds = (ulong)(Environment.TickCount64 / 1000),
                    },
                    Cpu = new CpuInfo { LogicalCoreCount = (uint)Environment.ProcessorCount },
                    Memory = new MemoryInfo { TotalBytes = (ulong)memory.TotalAvailableMemoryBytes },
                }, token);
                await Task.Delay(SystemInfoInterval, token);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
    /// <summary>Hands out a token that ConfirmResetToDefault takes within a minute.</summary>
    public override Task<RequestResetToDefaultResponse> RequestResetToDefault(RequestResetToDefaultRequest request, ServerCallContext context)
    {
        var token = Guid.NewGuid().ToString("N");
        lock (state.Gate) state.PendingReset = (token, request.IncludeLicense);
        return Task.FromResult(new RequestResetToDefaultResponse { UserData = request.UserData, Status = SystemActionStatus.Success, Token = token,
            ExpiresUnixMs = DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds() });
    }

    /// <summary>Drops the configuration and settings held (and the licence when asked), as a reset core starts empty.</summary>
    public override Task<ConfirmResetToDefaultResponse> ConfirmResetToDefault(ConfirmResetToDefaultRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            if (state.PendingReset is not { } pending || pending.Token != request.Token)
                return Task.FromResult(new ConfirmResetToDefaultResponse { UserData = request.UserData, Status = SystemActionStatus.Fail, Error = "No reset was asked for with this token." });
            state.PendingReset = null;
            state.Configuration = new FullConfigurationRequest();
            state.PartyLineMembers.Clear();
            state.Settings = new SystemSettings();
            if (pending.IncludeLicense) state.License = null;
        }
        return Task.FromResult(new ConfirmResetToDefaultResponse { UserData = request.UserData, Status = SystemActionStatus.Success });
    }
}
