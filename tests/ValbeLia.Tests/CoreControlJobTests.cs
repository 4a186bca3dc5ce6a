extern alias CoreStandIn;

using System.Formats.Tar;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Services.Updates;

namespace ValbeLia.Tests;

// The control calls of a core through the server's routes, against the stand-in core: the auth
// mode a core may be switched to, its data folder restored, its gRPC port moved, an update pushed.
[Collection("Server")]
public class CoreControlJobTests : IAsyncLifetime
{
    private readonly int _port = GrpcCoreTests.FreeLoopbackPort();
    private readonly int _releasesPort = GrpcCoreTests.FreeLoopbackPort();
    private WebApplication _core = null!;
    private ServerFactory _server = null!;
    private HttpClient _api = null!;
    private long _id;

    public async Task InitializeAsync()
    {
        _core = CoreStandIn::CoreStandIn.StandInCore.Build(_port);
        await _core.StartAsync();
        _server = new ServerFactory(new() { ["Updates:ManifestBaseUrl"] = $"http://127.0.0.1:{_releasesPort}/" });
        _api = await _server.SignedInAsync();
        _id = await ServerFactory.RegisterCoreAsync(_api, _port);
        Assert.True(await FleetServer.Soon(async () => (await _api.GetAsync($"/api/CoreMaintenance/ListSourceRoutes/{_id}")).IsSuccessStatusCode));
    }

    public async Task DisposeAsync()
    {
        _api.Dispose();
        await _server.DisposeAsync();
        await _core.DisposeAsync();
    }

    private async Task<JsonNode?> Post(string path, object? body = null) => await ServerFactory.Json(await _api.PostAsJsonAsync(path, body));

    [Fact]
    public async Task KeysAreRequiredOnlyOnceTheCoreAcceptsAdminsOwn()
    {
        var early = await Post($"/api/AtherInstance/SetGrpcAuthMode/{_id}", new { Mode = "Required" });
        Assert.False((bool)early!["Success"]!);
        Assert.Equal("Off", (string)early["Status"]!["Mode"]!);

        Assert.True((bool)(await Post($"/api/AtherInstance/EnrollGrpcApiKey/{_id}"))!["Status"]!["AdminKeyAccepted"]!);
        var required = await Post($"/api/AtherInstance/SetGrpcAuthMode/{_id}", new { Mode = "Required" });
        Assert.Equal("Required", (string)required!["Status"]!["Mode"]!);
        // A signed-in user's call carries no key of its own, so the core refuses it.
        Assert.Equal(HttpStatusCode.Forbidden, (await _api.GetAsync($"/api/CoreMaintenance/ListSourceRoutes/{_id}")).StatusCode);
    }

    [Fact]
    public async Task ARestoredDataFolderDownloadsByteForByte()
    {
        using var archive = new MemoryStream();
        using (var gzip = new GZipStream(archive, CompressionLevel.Fastest, leaveOpen: true))
        using (var tar = new TarWriter(gzip))
            tar.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, "notes.txt") { DataStream = new MemoryStream(RandomNumberGenerator.GetBytes(300_000)) });
        using var form = new MultipartFormDataContent { { new ByteArrayContent(archive.ToArray()), "file", "data.tar.gz" }, { new StringContent("false"), "removeSpeechModels" } };
        var restored = await ServerFactory.Json(await _api.PostAsync($"/api/CoreMaintenance/UploadDataFolder/{_id}", form));
        Assert.Equal("Success", (string)restored!["Status"]!);

        var download = await _api.GetAsync($"/api/CoreMaintenance/DownloadDataFolder/{_id}");
        Assert.Equal(archive.ToArray(), await download.Content.ReadAsByteArrayAsync());
        Assert.Equal(Convert.ToHexString(SHA256.HashData(archive.ToArray())).ToLowerInvariant(), download.Headers.GetValues("X-Archive-Sha256").Single());
    }

    // Once the core is gone, loading its settings and reading its channels answer with errors,
    // not with success or an empty list.
    [Fact]
    public async Task AnUnreachableCoreIsReportedAsAnError()
    {
        await _core.StopAsync();
        Assert.Equal(HttpStatusCode.BadGateway, (await _api.PostAsync($"/api/AtherInstance/LoadConfiguration?id={_id}", null)).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, (await _api.GetAsync($"/api/AtherInstance/GetAudioChannels/{_id}/channels")).StatusCode);
    }

    [Fact]
    public async Task TheCoresAddressFollowsItsRpcPortOnlyWhenItMoved()
    {
        var busy = new TcpListener(IPAddress.Loopback, 0);
        busy.Start();
        var refused = await Post($"/api/AtherInstance/SetRpcPort/{_id}", new { RpcPort = ((IPEndPoint)busy.LocalEndpoint).Port, UpdateGrpcUri = true });
        busy.Stop();
        Assert.Equal("PortInUse", (string)refused!["Status"]!);
        Assert.Equal($"http://127.0.0.1:{_port}", (string)refused["GrpcUri"]!);

        var next = GrpcCoreTests.FreeLoopbackPort();
        var moved = await Post($"/api/AtherInstance/SetRpcPort/{_id}", new { RpcPort = next, UpdateGrpcUri = true });
        Assert.Equal($"http://127.0.0.1:{next}", (string)moved!["GrpcUri"]!);
        // The core moves once it has answered, so a first reconnect can come too soon; a recheck
        // tries again at once instead of after the worker's retry delay.
        Assert.True(await FleetServer.Soon(async () =>
            (await _api.PostAsync("/api/AtherInstance/ForceHeartbeatRecheck", null)).IsSuccessStatusCode
            && (await _api.GetAsync($"/api/CoreMaintenance/ListSourceRoutes/{_id}")).IsSuccessStatusCode));
    }

    [Fact]
    public async Task AnUpdateEndsOnTheNewVersionAndAPackageOffItsChecksumIsRefused()
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        Directory.CreateDirectory(ReleaseCatalog.Root);
        await File.WriteAllTextAsync(ReleaseManifestVerifier.TrustedKeyPath, key.ExportSubjectPublicKeyInfoPem());
        var package = RandomNumberGenerator.GetBytes(10_000);
        object Release(string version, string sha256) => new
        {
            version,
            packages = new[] { new { platform = OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsMacOS() ? "macos" : "linux",
                arch = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(), kind = "package", file = "core.tgz", size = package.Length, sha256 } },
        };
        var manifest = JsonSerializer.SerializeToUtf8Bytes(new
        {
            product = "core", sequence = 1,
            releases = new[] { Release("9.1.0", Convert.ToHexString(SHA256.HashData(package))), Release("9.2.0", new string('0', 64)) },
        });
        var files = new Dictionary<string, byte[]>
        {
            ["manifest-core.json"] = manifest,
            ["manifest-core.json.sig"] = System.Text.Encoding.ASCII.GetBytes(Convert.ToBase64String(key.SignData(manifest, HashAlgorithmName.SHA256))),
            ["core.tgz"] = package,
        };
        await using var releases = WebApplication.Create();
        releases.Urls.Add($"http://127.0.0.1:{_releasesPort}");
        releases.MapGet("/{name}", (string name) => files.TryGetValue(name, out var bytes) ? Results.Bytes(bytes) : Results.NotFound());
        await releases.StartAsync();

        foreach (var (version, state) in new[] { ("9.1.0", "Succeeded"), ("9.2.0", "Failed") })
        {
            await Post($"/api/Updates/UpdateCore/{_id}", new { Version = version, AllowDowngrade = false });
            Assert.True(await FleetServer.Soon(async () => (await _api.GetFromJsonAsync<JsonNode>($"/api/Updates/CoreStatus/{_id}"))!["Active"]!.GetValue<bool>() == false));
            var status = await _api.GetFromJsonAsync<JsonNode>($"/api/Updates/CoreStatus/{_id}");
            Assert.Equal(state, (string)status!["State"]!);
        }
    }

    // A browser on the server's HTTPS endpoint speaks HTTP/2 and opens the core's monitor socket
    // with CONNECT: the relay takes it, and closes it as the core's panel port (0) isn't served.
    [Fact]
    public async Task TheCoresMonitorSocketOpensOverHttp2()
    {
        _api.Dispose();
        await _server.DisposeAsync();
        using var key = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        var pfx = Path.GetTempFileName();
        await File.WriteAllBytesAsync(pfx, certificate.Export(X509ContentType.Pfx, "pw"));
        _server = new ServerFactory(new()
        {
            ["Kestrel:Endpoints:Http:Url"] = "http://127.0.0.1:0", ["Kestrel:Endpoints:Https:Url"] = "https://127.0.0.1:0",
            ["Kestrel:Endpoints:Https:Certificate:Path"] = pfx, ["Kestrel:Endpoints:Https:Certificate:Password"] = "pw",
        });
        _server.UseKestrel();
        _server.StartServer();
        var https = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.Single(a => a.StartsWith("https:"));
        var handler = new SocketsHttpHandler();
        handler.SslOptions.RemoteCertificateValidationCallback = (_, _, _, _) => true;
        _api = new HttpClient(handler) { BaseAddress = new Uri(https) };
        var login = await _api.PostAsJsonAsync("/api/Authentication/Login", new { username = "admin", password = "admin", domain = "local" });
        var cookie = string.Join("; ", login.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0]));
        _api.DefaultRequestHeaders.Add("Cookie", cookie);
        _id = await ServerFactory.RegisterCoreAsync(_api, _port);
        Assert.True(await FleetServer.Soon(async () => (await _api.GetAsync($"/api/CoreMaintenance/ListSourceRoutes/{_id}")).IsSuccessStatusCode));

        using var socket = new ClientWebSocket();
        socket.Options.HttpVersion = HttpVersion.Version20;
        socket.Options.HttpVersionPolicy = HttpVersionPolicy.RequestVersionExact;
        socket.Options.SetRequestHeader("Cookie", cookie);
        await socket.ConnectAsync(new Uri($"wss{https[5..]}/api/Websocket/Monitor/{_id}"), _api, CancellationToken.None);
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await socket.ReceiveAsync(new byte[64], timeout.Token);
        Assert.Equal("core monitor unavailable", socket.CloseStatusDescription);
    }
}
