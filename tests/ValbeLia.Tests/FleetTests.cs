extern alias CoreStandIn;

using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Versioning;
using ValbeLia.WebServer.Services;
using StandIn = CoreStandIn::CoreStandIn;

namespace ValbeLia.Tests;

/// <summary>
/// The server as the program starts it (on a data folder of its own), signed in as admin, with
/// the fleet's stand-in cores on loopback.
/// </summary>
public sealed class FleetServer : IAsyncLifetime
{
    private readonly WebApplicationFactory<Program> _factory;
    public HttpClient Http { get; }
    private readonly List<WebApplication> _cores = new();
    private string _cookie = "";

    public FleetServer()
    {
        Environment.SetEnvironmentVariable(AppDataPaths.DataDirectoryOverrideVariable, Directory.CreateTempSubdirectory("fleet-").FullName);
        _factory = new WebApplicationFactory<Program>();
        Http = _factory.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });
    }

    public async Task InitializeAsync()
    {
        var login = await Http.PostAsJsonAsync("/api/Authentication/Login", new { username = "admin", password = "admin", domain = "local" });
        login.EnsureSuccessStatusCode();
        _cookie = login.Headers.GetValues("Set-Cookie").First().Split(';')[0];
        Http.DefaultRequestHeaders.Add("Cookie", _cookie);
    }

    public async Task DisposeAsync()
    {
        foreach (var core in _cores) await core.DisposeAsync();
        await _factory.DisposeAsync();
    }

    public async Task<WebApplication> StartCore(int port)
    {
        var core = StandIn.StandInCore.Build(port);
        await core.StartAsync();
        _cores.Add(core);
        return core;
    }

    /// <summary>Registers a core by its gRPC address, as the add-core form does; its id.</summary>
    public async Task<long> Register(int port, int instanceType = 0, string? grpcUri = null)
    {
        var response = await Http.PostAsJsonAsync("/api/AtherInstance/PostItem", new
        {
            Id = (long?)null, Name = $"Core {port}", GrpcUri = grpcUri ?? $"http://127.0.0.1:{port}", PtpInterfaceAddress = "127.0.0.1",
            AudioInterfaceAddress = "127.0.0.1", AudioRecordingFilePathTemplate = "rec", AudioRecordingLength = 60, MulticastTtl = 32,
            IgnoreMasterClock = true, RpcPort = port, LogFile = "core.log", LogLevel = 2, AudioProvider = "LINUX_ALSA",
            InboundJitterMs = 10, OutboundJitterMs = 10, SdpAddress = "239.255.255.255", SdpPort = 9875, PtpDomain = 0, SyncInterval = 0,
            InstanceType = instanceType, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, AudioDriftPackets = 0,
        });
        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Instance").GetProperty("Id").GetInt64();
    }

    public async Task<JsonElement> Get(string path) => await Http.GetFromJsonAsync<JsonElement>(path);

    public async Task<JsonElement> Post(string path, object? body = null)
    {
        var response = await Http.PostAsJsonAsync(path, body ?? new { });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>The payload the websocket sends first on <paramref name="channel"/> once subscribed.</summary>
    public async Task<JsonElement> FirstOnWebSocket(int channel)
    {
        var client = _factory.Server.CreateWebSocketClient();
        client.ConfigureRequest = request => request.Headers.Cookie = _cookie;
        using var socket = await client.ConnectAsync(new Uri(_factory.Server.BaseAddress, "/api/Websocket/GetWs"), CancellationToken.None);
        await socket.SendAsync(Encoding.UTF8.GetBytes($"{{\"Channel\":{channel},\"Action\":\"Subscribe\"}}"), WebSocketMessageType.Text, true, CancellationToken.None);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var buffer = new byte[1 << 20];
        var length = 0;
        while (true)
        {
            var read = await socket.ReceiveAsync(buffer.AsMemory(length), timeout.Token);
            length += read.Count;
            if (!read.EndOfMessage) continue;
            var message = JsonDocument.Parse(buffer.AsMemory(0, length)).RootElement;
            if (message.GetProperty("Channel").GetInt32() == channel) return message.GetProperty("Payload");
            length = 0;
        }
    }

    /// <summary>Waits up to ten seconds for what the worker brings in the background.</summary>
    public static async Task<bool> Soon(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 100; i++)
        {
            if (await condition()) return true;
            await Task.Delay(100);
        }
        return await condition();
    }
}

/// <summary>
/// The server takes its data folder from the process environment, which other tests set for
/// themselves: the fleet's tests run on their own.
/// </summary>
[CollectionDefinition(nameof(FleetTests), DisableParallelization = true)]
public sealed class FleetCollection;

[Collection(nameof(FleetTests))]
public class FleetTests(FleetServer server) : IClassFixture<FleetServer>
{
    private static Func<long, bool> Online(JsonElement statuses) => id => Online(statuses, id);

    private static bool Online(JsonElement statuses, long id) =>
        statuses.EnumerateArray().Any(s => s.GetProperty("Key").GetInt64() == id && s.GetProperty("Value").GetBoolean());

    // A core registered by its gRPC address is connected: online with its version and capabilities on
    // the websocket, its network interfaces stored by the inventory refresh, its PTP status followed.
    [Fact]
    public async Task RegisteredCoreIsConnectedAndItsInventoryListed()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await server.StartCore(port);
        var id = await server.Register(port);

        Assert.True(await FleetServer.Soon(async () => Online(await server.FirstOnWebSocket(0), id)));
        var status = (await server.FirstOnWebSocket(0)).EnumerateArray().Single(s => s.GetProperty("Key").GetInt64() == id);
        Assert.False(string.IsNullOrEmpty(status.GetProperty("Version").GetProperty("ReportedCoreVersion").GetString()));
        Assert.True(await FleetServer.Soon(async () =>
            (await server.Get($"/api/AtherInstance/GetCapabilities/{id}")).GetProperty("ReflectionAvailable").GetBoolean()));
        Assert.True(await FleetServer.Soon(async () =>
            (await server.Get($"/api/AtherInstanceNetworkInterface/GetByAtherInstanceId/{id}")).GetArrayLength() > 0));
        Assert.Equal(0, (await server.Get($"/api/AudioDevice/GetInputAudioDevices/{id}")).GetArrayLength());
        // The stand-in follows no clock, so its PTP status reads unsynced.
        Assert.False((await server.Get($"/api/AtherInstance/GetPtpStatusSnapshot/{id}")).GetProperty("Synced").GetBoolean());
    }

    // A core registered where nothing listens stays offline until one is started there and a recheck is asked for.
    [Fact]
    public async Task OfflineCoreComesOnlineOnRecheck()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var id = await server.Register(port);
        Assert.False(Online(await server.FirstOnWebSocket(0), id));

        await server.StartCore(port);
        await server.Post("/api/AtherInstance/ForceHeartbeatRecheck");

        Assert.True(Online(await server.FirstOnWebSocket(0), id));
    }

    // A core registered under a mistyped address comes online once the address is corrected.
    [Fact]
    public async Task CorrectedAddressIsFollowed()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await server.StartCore(port);
        var id = await server.Register(port, grpcUri: $"http//127.0.0.1:{port}");
        var item = System.Text.Json.Nodes.JsonNode.Parse((await server.Get($"/api/AtherInstance/GetItem/{id}")).GetRawText())!;
        item["GrpcUri"] = $"http://127.0.0.1:{port}";

        (await server.Http.PutAsJsonAsync($"/api/AtherInstance/PutItem/{id}", item)).EnsureSuccessStatusCode();

        Assert.True(await FleetServer.Soon(async () => Online(await server.FirstOnWebSocket(0), id)));
    }

    // A restart and a reset to defaults asked through the server reach the core.
    [Fact]
    public async Task RestartAndResetReachTheCore()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var core = await server.StartCore(port);
        var id = await server.Register(port);
        Assert.True(await FleetServer.Soon(async () => Online(await server.FirstOnWebSocket(0), id)));
        var state = core.Services.GetRequiredService<StandIn.CoreState>();

        var restart = await server.Post($"/api/AtherInstance/RestartCore/{id}", new { Reason = "maintenance window" });
        Assert.True(restart.GetProperty("Success").GetBoolean());
        Assert.Equal(["maintenance window"], state.Restarts);

        state.Configuration.InboundStreams.Add(new CoreStandIn::ValbeLia.Protos.InboundAudioStream { SessionId = 5 });
        var token = (await server.Post($"/api/CoreMaintenance/RequestResetToDefault/{id}", new { Reason = "fresh start" })).GetProperty("Token").GetString();
        var reset = await server.Post($"/api/CoreMaintenance/ConfirmResetToDefault/{id}", new { Token = token });
        Assert.Equal("Success", reset.GetProperty("Status").GetString());
        Assert.Empty(state.Configuration.InboundStreams);
    }

    // Diagnostics read what the core holds: the media clock of each stream it runs and its log of the calls it was sent.
    [Fact]
    public async Task DiagnosticsReadTheCore()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var core = await server.StartCore(port);
        var id = await server.Register(port);
        Assert.True(await FleetServer.Soon(async () => Online(await server.FirstOnWebSocket(0), id)));
        core.Services.GetRequiredService<StandIn.CoreState>().Configuration.InboundStreams.Add(new CoreStandIn::ValbeLia.Protos.InboundAudioStream { SessionId = 7, SampleRate = 48000 });

        var clock = Assert.Single((await server.Get($"/api/AtherInstance/GetCurrentMediaClocks/{id}")).EnumerateArray());
        Assert.Equal(7u, clock.GetProperty("SessionId").GetUInt32());

        (await server.Http.PostAsJsonAsync($"/api/AtherDiagnostic/{id}/logs/start", new { MinSeverity = 1 })).EnsureSuccessStatusCode();
        var entry = await server.FirstOnWebSocket(8);
        Assert.Equal(id, entry.GetProperty("AtherInstanceId").GetInt64());
        Assert.Contains("/audio_worker.", entry.GetProperty("Message").GetString());
    }

    // A first credential is granted on every core: an API key is created on the core and listed by the
    // server; the grant withdrawn, the key is revoked on the core.
    [Fact]
    public async Task CredentialKeyIsPushedToTheCoreAndRevoked()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var core = await server.StartCore(port);
        var id = await server.Register(port);
        Assert.True(await FleetServer.Soon(async () => Online(await server.FirstOnWebSocket(0), id)));
        var keys = core.Services.GetRequiredService<StandIn.CoreState>().ApiKeys;
        await server.Post("/api/GrpcSecurity/CreateCertificateAuthority", new { Name = $"CA {port}", ValidityDays = 30, MakeDefault = true });
        var credential = (await server.Post("/api/GrpcSecurity/CreateCredential", new { OwnerKind = 0, OwnerName = "admin", Role = 2 }))
            .GetProperty("Credential").GetProperty("Id").GetInt64();

        var onCore = Assert.Single(keys);
        Assert.Contains((await server.Get("/api/GrpcSecurity/GetCoreApiKeys")).EnumerateArray(),
            k => k.GetProperty("InstanceId").GetInt64() == id && k.GetProperty("KeyId").GetString() == onCore.Id);

        var withdrawn = await server.Post("/api/GrpcSecurity/SetAccess", new { CredentialId = credential, InstanceId = id, Allowed = false });
        Assert.Equal(1, withdrawn.GetProperty("Revoked").GetInt32());
        Assert.Empty(keys);
        // Cores registered by the next tests aren't put under this CA when they first connect.
        await server.Post("/api/GrpcSecurity/ClearDefaultCertificateAuthority");
    }

    // A CA of the server's applied to a core issues it a certificate it then answers TLS with, and
    // the server switches the core to https verified against that CA.
    [Fact]
    public async Task CertificateAuthorityIsAppliedToTheCore()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var core = await server.StartCore(port);
        var id = await server.Register(port);
        Assert.True(await FleetServer.Soon(async () => Online(await server.FirstOnWebSocket(0), id)));
        await server.Post("/api/GrpcSecurity/CreateCertificateAuthority", new { Name = $"Applied CA {port}", ValidityDays = 30 });
        var ca = (await server.Get("/api/GrpcSecurity/GetCertificateAuthorities")).EnumerateArray()
            .Single(c => c.GetProperty("Name").GetString() == $"Applied CA {port}");

        var applied = await server.Post("/api/GrpcSecurity/ApplyCertificateAuthority",
            new { CertificateAuthorityId = ca.GetProperty("Id").GetInt64(), InstanceIds = new[] { id }, ValidityDays = 30 });

        var result = applied[0].GetProperty("Result");
        Assert.True(result.GetProperty("Success").GetBoolean(), result.GetRawText());
        Assert.Contains($"Applied CA {port}", core.Services.GetRequiredService<StandIn.CoreCertificates>().Server!.Issuer);
        Assert.Equal($"https://127.0.0.1:{port}", (await server.Get($"/api/AtherInstance/GetItem/{id}")).GetProperty("GrpcUri").GetString());
        Assert.True((await server.Get($"/api/AtherInstance/GetCertificates/{id}")).GetProperty("Reachable").GetBoolean());
        // The live link follows without a restart: online over TLS verified against the CA.
        Assert.True(await FleetServer.Soon(async () => (await server.FirstOnWebSocket(0)).EnumerateArray().Any(s =>
            s.GetProperty("Key").GetInt64() == id && s.GetProperty("Value").GetBoolean() && s.GetProperty("GrpcTlsVerified").GetBoolean())));
        await server.Post("/api/GrpcSecurity/ClearDefaultCertificateAuthority");
    }

    // An Archer 8x8 unit is read and its stored analogue settings pushed to it.
    [Fact]
    public async Task ArcherUnitIsReadAndItsAnalogueSettingsPushed()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var core = await server.StartCore(port);
        var id = await server.Register(port, instanceType: 2);
        Assert.True(await FleetServer.Soon(async () => (await server.Http.GetAsync($"/api/Archer/GetDevice/{id}")).IsSuccessStatusCode));

        Assert.Equal(core.Services.GetRequiredService<StandIn.CoreState>().CoreId, (await server.Get($"/api/Archer/GetDevice/{id}")).GetProperty("Serial").GetString());
        var pushed = await server.Post($"/api/Archer/PushAnalog/{id}");
        var live = (await server.Get($"/api/Archer/GetAnalog/{id}")).GetProperty("Live");
        Assert.Equal(pushed.GetProperty("Stored").GetProperty("Inputs").GetArrayLength(), live.GetProperty("Inputs").GetArrayLength());
    }

    // A link test between two cores runs each protocol's step on both and ends in a report kept by the source.
    [Fact]
    public async Task LinkTestBetweenTwoCoresIsReported()
    {
        int[] ports = [GrpcCoreTests.FreeLoopbackPort(), GrpcCoreTests.FreeLoopbackPort()];
        var ids = new List<long>();
        foreach (var port in ports)
        {
            await server.StartCore(port);
            ids.Add(await server.Register(port));
        }
        Assert.True(await FleetServer.Soon(async () => ids.All(Online(await server.FirstOnWebSocket(0)).Invoke)));

        var testId = (await server.Post("/api/LinkTest/Start", new
        {
            SourceInstanceId = ids[0], DestinationInstanceId = ids[1], Protocols = new[] { "Udp", "Tcp" },
            Source = new { Address = "127.0.0.1", Port = GrpcCoreTests.FreeLoopbackPort() }, Destination = new { Address = "127.0.0.1", Port = GrpcCoreTests.FreeLoopbackPort() },
        })).GetProperty("TestId").GetString();

        Assert.True(await FleetServer.Soon(async () => (await server.Get($"/api/LinkTest/Get/{testId}")).GetProperty("State").GetString() == "Completed"));
        var report = Assert.Single((await server.Get($"/api/LinkTest/Reports/{ids[0]}")).EnumerateArray());
        Assert.All(report.GetProperty("Steps").EnumerateArray(), step => Assert.Equal("Connected", step.GetProperty("Outcome").GetString()));
        Assert.Equal(2, report.GetProperty("Steps").GetArrayLength());
    }

    // The defaults new cores start from are read, saved and read back.
    [Fact]
    public async Task CoreInstanceDefaultsAreSaved()
    {
        var defaults = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>((await server.Get("/api/CoreInstanceDefaults/GetDefaults")).GetRawText())!;
        defaults["Id"] = JsonDocument.Parse("null").RootElement;
        defaults["JitterMilliseconds"] = JsonDocument.Parse("25").RootElement;
        (await server.Http.PutAsJsonAsync("/api/CoreInstanceDefaults/SaveDefaults", defaults)).EnsureSuccessStatusCode();

        Assert.Equal(25, (await server.Get("/api/CoreInstanceDefaults/GetDefaults")).GetProperty("JitterMilliseconds").GetInt32());
        Assert.True((await server.Get("/api/LocalCore/Detect")).TryGetProperty("SuggestedAddress", out _));
    }

    // The capability check reads what the stand-in core serves through reflection; a core where
    // nothing listens gives a report without reflection that claims no support.
    [Fact]
    public async Task CapabilityCheckReadsWhatTheCoreServes()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = StandIn.StandInCore.Build(port);
        await core.StartAsync();
        var registry = new CoreCapabilityRegistry(NullLogger<CoreCapabilityRegistry>.Instance);
        using var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{port}", new WebsocketsService());

        var report = await registry.RefreshAsync(1, client.Channel, CancellationToken.None);

        Assert.True(report.ReflectionAvailable, report.Error);
        Assert.True(report.Supports("audio_worker.SystemService/GetHeartbeatStream"));
        Assert.False(report.Supports("audio_worker.SystemService/NoSuchRpc"));
        Assert.Empty(report.Unsupported);

        using var nowhere = new AudioEngineGrpcClient(2, $"http://127.0.0.1:{GrpcCoreTests.FreeLoopbackPort()}", new WebsocketsService());
        var offline = await registry.RefreshAsync(2, nowhere.Channel, CancellationToken.None);
        Assert.False(offline.ReflectionAvailable);
        Assert.False(offline.Supports("audio_worker.SystemService/GetHeartbeatStream"));
    }

    // Only an exact release match is compatible; an incompatible core is administered only while
    // the operator's override names its reported version.
    [Fact]
    public void IncompatibleCoreIsOperableOnlyUnderItsReviewedOverride()
    {
        var admin = new Version(1, 4, 2, 0);
        Assert.Equal(VersionCompatibility.Compatible, CoreVersionEvaluator.Evaluate(admin, true, "4.2.0", true).Compatibility);
        var behind = CoreVersionEvaluator.Evaluate(admin, true, "4.1.9", true);
        Assert.Equal((VersionCompatibility.Incompatible, VersionDrift.CoreBehind), (behind.Compatibility, behind.Drift));
        Assert.Equal(VersionCompatibility.Incompatible, CoreVersionEvaluator.Evaluate(admin, false, null, true).Compatibility);

        var manager = new AtherInstanceManager(NullLogger<AtherInstanceManager>.Instance);
        manager.SetAssessment(7, behind);
        Assert.False(manager.IsOperable(7));
        manager.SetOverride(7, "4.1.9", AdminVersion.Current.ToString());
        Assert.True(manager.IsOperable(7));
        manager.SetAssessment(7, CoreVersionEvaluator.Evaluate(admin, true, "4.1.8", true));
        Assert.False(manager.IsOperable(7));
    }
}
