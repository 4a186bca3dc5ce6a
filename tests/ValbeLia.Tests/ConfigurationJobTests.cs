extern alias CoreStandIn;

using System.Net;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Protos;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

/// <summary>
/// The server as its program starts it, on a fresh data folder of its own, signed in as the
/// local admin. The data folder is read from the environment, so the classes that use this run
/// in the "Server" collection, one at a time.
/// </summary>
public sealed class ServerFactory : WebApplicationFactory<Program>
{
    private readonly Dictionary<string, string?> _settings;

    public ServerFactory(Dictionary<string, string?>? settings = null)
    {
        _settings = settings ?? [];
        // The data folder variable is process-wide, so two factories alive at once would share it.
        // The "Server" collection keeps them one at a time.
        Environment.SetEnvironmentVariable(AppDataPaths.DataDirectoryOverrideVariable, Directory.CreateTempSubdirectory("server-").FullName);
        // The policies cached from a server started before in this process are not this one's.
        Security.AdminPolicyCache.Invalidate();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration(c => c.AddInMemoryCollection(_settings));

    public string Cookie { get; private set; } = "";

    public async Task<HttpClient> SignedInAsync()
    {
        // Cookies are handled by hand, so the same cookie string can also be given to the
        // websocket client, which does not share this client's headers.
        var client = CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });
        var login = await client.PostAsJsonAsync("/api/Authentication/Login", new { username = "admin", password = "admin", domain = "local" });
        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
        // Only each cookie's name=value pair is kept; attributes such as Path follow the first ';'
        // and must not be sent back.
        Cookie = string.Join("; ", login.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0]));
        client.DefaultRequestHeaders.Add("Cookie", Cookie);
        return client;
    }

    /// <summary>Registers a core by its gRPC address, as the fleet page does; gives its id.</summary>
    public static async Task<long> RegisterCoreAsync(HttpClient client, int port)
    {
        var created = await client.PostAsJsonAsync("/api/AtherInstance/PostItem", new
        {
            Id = (long?)null, Name = $"Core {port}", GrpcUri = $"http://127.0.0.1:{port}", InstanceType = 0, PtpInterfaceAddress = "127.0.0.1",
            AudioInterfaceAddress = "127.0.0.1", PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 60, AudioRecordingFilePathTemplate = "rec",
            MulticastTtl = 32, IgnoreMasterClock = true, RpcPort = port, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "",
            LogLevel = 2, AudioProvider = "none", AudioDriftPackets = 0, InboundJitterMs = 10, OutboundJitterMs = 10,
            SdpAddress = "239.255.255.255", SdpPort = 9875,
        });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        // The created core is nested under "Instance" in the response, not at the top level.
        return (long)(await Json(created))!["Instance"]!["Id"]!;
    }

    public static async Task<JsonNode?> Json(HttpResponseMessage response) =>
        JsonNode.Parse(await response.Content.ReadAsStringAsync());
}

/// <summary>
/// Every class in this collection runs alone, because each one sets the process-wide data folder
/// variable.
/// </summary>
[CollectionDefinition("Server", DisableParallelization = true)]
public sealed class ServerCollection;

[Collection("Server")]
public class ConfigurationJobTests
{
    // Audio network configurations through the HTTP API: a configuration with a tone channel and two streams sending to one
    // multicast address and port is warned about until one moves; it is loaded, with its automation
    // rule, HTTP auth profile and stream security, onto the stand-in core, which then holds it; a
    // change made on the core is drift (REST and websocket) until a reload.
    [Fact]
    public async Task ConfigurationIsValidatedLoadedAndItsDriftClearedByAReload()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        await using var server = new ServerFactory();
        using var api = await server.SignedInAsync();
        async Task<JsonNode?> Post(string path, object body) => await ServerFactory.Json(await api.PostAsJsonAsync(path, body));

        var coreId = await ServerFactory.RegisterCoreAsync(api, port);
        var configId = (long)(await Post("/api/AudioNetworkConfiguration/PostItem", new { Id = (long?)null, Name = "Show", AtherInstances = Array.Empty<object>() }))!["Id"]!;
        // The junction links the configuration to the core. Every entity below hangs off the
        // junction, not off the configuration.
        var junction = (long)(await ServerFactory.Json(await api.PostAsync($"/api/AudioNetworkConfiguration/AssociateInstance/{configId}/{coreId}", null)))!["Id"]!;
        // The streams take interface channels, which the demo licence assigns to the core.
        await Post("/api/Licensing/AssignLicense", new { MasterLicenseId = 1, LICENSE_ID = "DEMO", QUANTITIES = new { interface_channels = 4 }, AtherInstanceModelId = coreId });
        await Post("/api/ToneChannel/PostItem", new { Id = (long?)null, SessionId = 100, StreamName = "Tone", Frequency = 1000, Gain = -20, SampleRate = 48000, Shape = 0, AtherInstanceAudioNetworkConfigurationModelId = junction });
        foreach (var n in new[] { 1, 2 })
            await Post("/api/OutboundStream/PostItem", new
            {
                Id = (long?)null, AtherInstanceAudioNetworkConfigurationModelId = junction, Codec = "L24", StreamName = $"Out {n}", SampleRate = 48000,
                PacketTimeMicroseconds = 1000, SessionId = 200 + n, SessionVersion = 1,
                DestinationAddresses = new[] { new { Id = (long?)null, OutboundStreamModelId = 0, IpAddress = "239.10.0.1", Port = 5004, InterfaceAddress = "127.0.0.1" } },
            });
        await Post("/api/HTTPAuthProfile/PostItem", new { InstanceAudioNetworkConfigurationModelId = junction, ProfileDefinitionJson = """{"profileId":"lights","loginUrl":"http://127.0.0.1:9/login"}""" });
        await Post("/api/AutomationRule/PostItem", new { AtherInstanceAudioNetworkConfigurationModelId = junction, RuleDefinitionJson = """{"ruleName":"Cue","actions":[{"type":"ACTION_TYPE_HTTP_REQUEST","httpRequest":{"url":"http://127.0.0.1:9/cue","authProfileId":"lights"}}]}""" });
        async Task<string> Problems() => await api.GetStringAsync($"/api/AudioNetworkConfiguration/Validate/{configId}");
        // Both streams send to the same multicast address and port, so validation reports this
        // clash until one of them moves.
        const string collision = "Out 1 and Out 2 all send to 239.10.0.1:5004";
        Assert.Contains(collision, await Problems());

        var key = (string)(await ServerFactory.Json(await api.PostAsync("/api/StreamSecurity/GenerateKey", null)))!["Key"]!;
        // In the fresh data folder, Out 2 and its one destination address are both row 2. The move
        // also gives the address AES-256 stream security with a key generated on the server.
        var moved = await api.PutAsJsonAsync("/api/OutboundStream/UpdateDestinationAddress/2", new
        {
            Id = 2, OutboundStreamModelId = 2, IpAddress = "239.10.0.2", Port = 5004, InterfaceAddress = "127.0.0.1",
            SecurityJson = $$"""{"encryption":"STREAM_ENCRYPTION_AES256","key":"{{key}}"}""",
        });
        Assert.Equal(HttpStatusCode.NoContent, moved.StatusCode);
        var mended = await Problems();
        Assert.DoesNotContain(collision, mended);
        // With the clash gone, validation reports no errors at all, not just this one less.
        Assert.Contains("\"Errors\":0", mended);

        // The worker connects the core in the background; the load waits for it.
        JsonNode? load = null;
        // The load is retried up to 100 times, 100 ms apart (about 10 s), because the core may not
        // be connected yet.
        for (var i = 0; i < 100 && load?["Success"]?.GetValue<bool>() != true; i++, await Task.Delay(100))
            load = await ServerFactory.Json(await api.PostAsync($"/api/AudioNetworkConfiguration/LoadConfiguration/{configId}/load", null));
        Assert.True(load?["Success"]?.GetValue<bool>(), load?.ToJsonString());
        // This reads the core's state over gRPC directly, apart from the server, so the asserts
        // check what the core really holds.
        using var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{port}", new WebsocketsService());
        var held = await client.GetFullConfiguration(CancellationToken.None);
        Assert.Equal("Show", held.ConfigurationName);
        Assert.Equal("Tone", Assert.Single(held.ToneChannels).StreamName);
        Assert.Equal(["Out 1", "Out 2"], held.OutboundStreams.Select(s => s.StreamName));
        // Index 1 is Out 2, the stream whose address was given the key.
        Assert.Equal(key, held.OutboundStreams[1].DestinationAddresses[0].Security.Key);
        Assert.Equal("Cue", Assert.Single(held.AutomationRules).RuleName);
        Assert.Equal("lights", Assert.Single(held.HttpAuthProfiles).ProfileId);

        var socketClient = server.Server.CreateWebSocketClient();
        socketClient.ConfigureRequest = r => r.Headers.Cookie = server.Cookie;
        // The subscription is made before the core is changed, so the drift push is not sent
        // before anyone listens.
        using var socket = await socketClient.ConnectAsync(new Uri(server.Server.BaseAddress, "api/Websocket/GetWs"), CancellationToken.None);
        await socket.SendAsync(Encoding.UTF8.GetBytes($$"""{"Channel":{{(int)WebSocketChannel.ConfigurationDrift}},"Action":"Subscribe"}"""),
            WebSocketMessageType.Text, true, CancellationToken.None);
        byte[] snapshot;
        using (var scope = server.Services.CreateScope())
            snapshot = (await scope.ServiceProvider.GetRequiredService<AppDbContext>().AtherInstanceAudioNetworkConfiguration.FindAsync(junction))!.LastAppliedSnapshot!;
        var changed = FullConfigurationRequest.Parser.ParseFrom(snapshot);
        changed.OutboundStreams[0].StreamName = "Renamed on the core";
        Assert.Equal(SystemActionStatus.Success, await client.FullConfiguration(changed));

        async Task<JsonNode> Drift() => (await ServerFactory.Json(await api.GetAsync($"/api/ConfigurationDrift/GetDiff/{coreId}")))!["Summary"]!;
        var drift = await Drift();
        // The rename counts as one change made on the core.
        Assert.Equal(("Differs", 1), ((string)drift["State"]!, (int)drift["CoreChanges"]!));
        var buffer = new byte[65536];
        // If no drift message arrives, the test fails after 10 s instead of waiting forever.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        string message;
        // Other messages on the channel are skipped. Each receive is read as one whole message,
        // which the 64 KiB buffer must hold.
        do message = Encoding.UTF8.GetString(buffer, 0, (await socket.ReceiveAsync(buffer, timeout.Token)).Count);
        while (!message.Contains("\"State\":\"Differs\""));

        // The reload puts this server's configuration back on the core, so the drift clears.
        await api.PostAsync($"/api/AudioNetworkConfiguration/LoadConfiguration/{configId}/load", null);
        Assert.Equal("InSync", (string)(await Drift())["State"]!);
    }
}
