using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using PeldaRen;
using ValbeLia.Configuration;
using ValbeLia.Security;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

// The data-folder variable is process-wide and read on every request, so these tests run alone.
[CollectionDefinition(nameof(StartServerTests), DisableParallelization = true)]
public sealed class StartServerCollection;

// The server as a new user meets it: Program starts over an empty data folder that the data-folder
// variable points at (as the desktop hands it over), and every step goes through the HTTP API.
// The background workers and the release check stay off through the program's own settings.
[Collection(nameof(StartServerTests))]
public sealed class StartServerTests : IDisposable
{
    private static readonly string[] Variables =
        [AppDataPaths.DataDirectoryOverrideVariable, "Workers__Enabled", "Updates__AutoCheck", "Database__Provider", "ConnectionStrings__DefaultConnection"];
    private readonly string _data = Directory.CreateTempSubdirectory("server-").FullName;
    private WebApplicationFactory<Program> _server;

    public StartServerTests()
    {
        Environment.SetEnvironmentVariable(Variables[0], _data);
        Environment.SetEnvironmentVariable(Variables[1], "false");
        Environment.SetEnvironmentVariable(Variables[2], "false");
        AdminPolicyCache.Invalidate();
        _server = new WebApplicationFactory<Program>();
    }

    public void Dispose()
    {
        _server.Dispose();
        foreach (var variable in Variables) Environment.SetEnvironmentVariable(variable, null);
        AdminPolicyCache.Invalidate();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_data, true);
    }

    private HttpClient Client() => _server.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });

    private static Task<HttpResponseMessage> Login(HttpClient client, string user, string password) =>
        client.PostAsJsonAsync("/api/Authentication/Login", new { Username = user, Password = password, Domain = "local" });

    private async Task<(HttpClient Client, string Cookie)> SignIn(string user, string password)
    {
        var client = Client();
        var response = await Login(client, user, password);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var cookie = string.Join("; ", response.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0]));
        client.DefaultRequestHeaders.Add("Cookie", cookie);
        return (client, cookie);
    }

    private static async Task<JsonElement> Json(Task<HttpResponseMessage> request)
    {
        var response = await request;
        Assert.True(response.IsSuccessStatusCode, $"{response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task AFreshFolderStartsAndTheAdminSignsInChangesThePasswordAndCompletesOnboarding()
    {
        var anonymous = Client();
        Assert.Equal(HttpStatusCode.Unauthorized, (await Login(anonymous, "admin", "wrong")).StatusCode);
        Assert.True(File.Exists(Path.Combine(_data, "appsettings.json")));
        Assert.True(File.Exists(Path.Combine(_data, "setup-pending")));

        var (admin, _) = await SignIn("admin", "admin");
        var status = await Json(admin.GetAsync("/api/Onboarding/Status"));
        Assert.True(status.GetProperty("DefaultPasswordInUse").GetBoolean());
        Assert.True(status.GetProperty("IsLocalUser").GetBoolean());
        (await admin.GetAsync("/api/About/Get")).EnsureSuccessStatusCode();

        var refused = await admin.PostAsJsonAsync("/api/Authentication/ChangePassword",
            new { CurrentPassword = "admin", NewPassword = "admin", ConfirmPassword = "admin" });
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        (await admin.PostAsJsonAsync("/api/Authentication/ChangePassword",
            new { CurrentPassword = "admin", NewPassword = "s3cret-pass", ConfirmPassword = "s3cret-pass" })).EnsureSuccessStatusCode();

        var completed = await Json(admin.PostAsJsonAsync("/api/Onboarding/Complete", new { Skipped = false }));
        Assert.True(completed.GetProperty("Completed").GetBoolean());
        Assert.False(completed.GetProperty("DefaultPasswordInUse").GetBoolean());
        Assert.Equal(HttpStatusCode.Unauthorized, (await Login(anonymous, "admin", "admin")).StatusCode);
    }

    [Fact]
    public async Task AnApiKeySignsInUntilItIsRevoked()
    {
        var (admin, _) = await SignIn("admin", "admin");
        var groups = await Json(admin.GetAsync("/api/AdminAccess/GetGroups"));
        var administrators = groups.EnumerateArray().Single(g => g.GetProperty("IsAdministrators").GetBoolean()).GetProperty("Id").GetInt64();
        var created = await Json(admin.PostAsJsonAsync("/api/AdminApiKey/Create", new { Name = "ci", GroupIds = new[] { administrators } }));

        var keyed = Client();
        keyed.DefaultRequestHeaders.Add("X-Api-Key", created.GetProperty("Token").GetString());
        Assert.Equal(HttpStatusCode.OK, (await keyed.GetAsync("/api/Partition/GetItems")).StatusCode);

        (await admin.PostAsync($"/api/AdminApiKey/Revoke/{created.GetProperty("Key").GetProperty("Id").GetInt64()}", null)).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.Unauthorized, (await keyed.GetAsync("/api/Partition/GetItems")).StatusCode);
    }

    [Fact]
    public async Task AGroupWithoutSystemSettingsIsRefusedWhereAnAdministratorPasses()
    {
        var (admin, _) = await SignIn("admin", "admin");
        var group = await Json(admin.PostAsJsonAsync("/api/AdminAccess/CreateGroup",
            new { Name = "Operators", Permissions = new Dictionary<string, string> { ["EventLog"] = "Read" } }));
        await Json(admin.PostAsJsonAsync("/api/AdminAccess/CreateUser",
            new { Kind = "Local", UserName = "operator", Password = "operator-pass", GroupIds = new[] { group.GetProperty("Id").GetInt64() } }));

        var (operatorUser, _) = await SignIn("operator", "operator-pass");
        Assert.Equal(HttpStatusCode.Forbidden, (await operatorUser.GetAsync("/api/AdminIdentity/GetSettings")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await operatorUser.GetAsync("/api/EventLog/Log")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/api/AdminIdentity/GetSettings")).StatusCode);
    }

    [Fact]
    public async Task PartitionsAndTagsAreKeptOverASecondStartOnTheSameFolder()
    {
        var (admin, _) = await SignIn("admin", "admin");
        var id = (await Json(admin.PostAsJsonAsync("/api/Partition/PostItem", new { Name = "Studio A", IsEnabled = true }))).GetProperty("Id").GetInt64();
        await Json(admin.PutAsJsonAsync($"/api/Tag/SetEntityTags/Partition/{id}", new { Tags = new[] { "Rack 1" } }));
        var settings = File.ReadAllText(Path.Combine(_data, "appsettings.json"));

        _server.Dispose();
        _server = new WebApplicationFactory<Program>();
        (admin, _) = await SignIn("admin", "admin");

        var partitions = await Json(admin.GetAsync("/api/Partition/GetItems"));
        Assert.Contains(partitions.EnumerateArray(), p => p.GetProperty("Name").GetString() == "Studio A");
        var tags = await Json(admin.GetAsync($"/api/Tag/GetEntityTags/Partition?keys={id}"));
        Assert.Equal("Rack 1", tags.GetProperty(id.ToString())[0].GetString());
        Assert.Equal(settings, File.ReadAllText(Path.Combine(_data, "appsettings.json")));
    }

    [Fact]
    public async Task TheEventLogShowsTheServersLinesAndTheWebsocketSendsSystemStatus()
    {
        var (admin, cookie) = await SignIn("admin", "admin");
        var log = await Json(admin.GetAsync("/api/EventLog/Log?count=500"));
        Assert.Contains(log.EnumerateArray(), e => e.GetProperty("Event").GetString()!.Contains("signed in"));

        (await admin.GetAsync("/api/SystemStatus/GetStatus")).EnsureSuccessStatusCode();
        var websockets = _server.Server.CreateWebSocketClient();
        websockets.ConfigureRequest = request => request.Headers.Cookie = cookie;
        using var socket = await websockets.ConnectAsync(new Uri(_server.Server.BaseAddress, "api/Websocket/GetWs"), CancellationToken.None);
        await socket.SendAsync(Encoding.UTF8.GetBytes("""{"Channel":2,"Action":"Subscribe"}"""), WebSocketMessageType.Text, true, CancellationToken.None);

        var buffer = new byte[4096];
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var received = await socket.ReceiveAsync(buffer, timeout.Token);
        var message = JsonDocument.Parse(buffer.AsMemory(0, received.Count)).RootElement;
        Assert.Equal(2, message.GetProperty("Channel").GetInt32());
        Assert.True(message.GetProperty("Payload").TryGetProperty("GrpcWorkerRunning", out _));
    }

    // A new subscriber's replay of the cached payload and a broadcast of a newer one reach its
    // socket one after the other, the newer one last.
    [Fact]
    public async Task ASubscribersReplayAndABroadcastReachItsSocketInTurn()
    {
        var hub = new WebsocketsService();
        await hub.BroadcastMessage(WebSocketChannel.SystemStatus, "old");
        var socket = new HeldSocket();
        var connection = hub.HandleConnection(socket);
        await socket.ReplayHeld.Task;

        var broadcast = hub.BroadcastMessage(WebSocketChannel.SystemStatus, "new");
        socket.Release.SetResult();
        await broadcast;
        socket.Closed.SetResult();
        await connection;
        Assert.Equal(["old", "new"], socket.Sent);
    }

    // A socket that receives one subscription to SystemStatus and then its close; it holds its
    // first send until released and keeps the payloads of the sends it finished, in order.
    private sealed class HeldSocket : WebSocket
    {
        public readonly TaskCompletionSource ReplayHeld = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public readonly TaskCompletionSource Release = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public readonly TaskCompletionSource Closed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public readonly List<string> Sent = [];
        private bool _subscribed;

        public override WebSocketState State => WebSocketState.Open;
        public override WebSocketCloseStatus? CloseStatus => null;
        public override string? CloseStatusDescription => null;
        public override string? SubProtocol => null;
        public override void Abort() { }
        public override void Dispose() { }
        public override Task CloseAsync(WebSocketCloseStatus status, string? description, CancellationToken token) => Task.CompletedTask;
        public override Task CloseOutputAsync(WebSocketCloseStatus status, string? description, CancellationToken token) => Task.CompletedTask;

        public override async Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken token)
        {
            if (_subscribed)
            {
                await Closed.Task;
                return new WebSocketReceiveResult(0, WebSocketMessageType.Close, true, WebSocketCloseStatus.NormalClosure, null);
            }
            _subscribed = true;
            var count = Encoding.UTF8.GetBytes("""{"Channel":2,"Action":"Subscribe"}""".AsSpan(), buffer.AsSpan());
            return new WebSocketReceiveResult(count, WebSocketMessageType.Text, true);
        }

        public override async Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken token)
        {
            var payload = JsonDocument.Parse(buffer.AsMemory()).RootElement.GetProperty("Payload").GetString()!;
            if (ReplayHeld.TrySetResult())
            {
                await Release.Task;
            }
            Sent.Add(payload);
        }
    }

    // The build puts the server (QuameniaAdmin) next to the desktop program, where its locator looks
    // first; the desktop starts it over the data folder, and --stop-server stops it.
    [Fact]
    public async Task TheDesktopStartsTheBuiltServerAndStopServerStopsIt()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        File.WriteAllText(Path.Combine(_data, "appsettings.json"), $$"""{ "Urls": "http://127.0.0.1:{{port}}" }""");
        var desktopData = Path.Combine(_data, "desktop");
        Environment.SetEnvironmentVariable(ServerLocator.ServerPathOverrideVariable, null);

        using (var supervisor = new ServerSupervisor(Path.Combine(desktopData, "garretor")))
        {
            await supervisor.EnsureRunningAsync(_ => { });
            Assert.True(supervisor.OwnsServer);
            using var http = new HttpClient();
            Assert.Equal("{\"Version\":\"1.0.0\"}", await http.GetStringAsync($"http://127.0.0.1:{port}/api/SystemStatus/GetApplicationVersion"));

            var stop = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "PeldaRen.dll"), "--stop-server"])
                { Environment = { ["XDG_DATA_HOME"] = desktopData } })!;
            Assert.True(stop.WaitForExit(60_000));
            Assert.Equal(0, stop.ExitCode);
            Assert.False(supervisor.OwnsServer);
        }
    }

    // The same start on MariaDB (the server the test command starts on loopback, named by
    // VALBELIA_TEST_MYSQL): the configured provider migrates its database and the admin signs in there.
    [Fact]
    public async Task AStartOnMySqlMigratesMariaDbAndTheAdminSignsIn()
    {
        var server = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("VALBELIA_TEST_MYSQL")
            ?? "Server=127.0.0.1;Port=3307;User=valbelia;Password=valbelia");
        Environment.SetEnvironmentVariable("Database__Provider", "MySql");
        Environment.SetEnvironmentVariable("ConnectionStrings__DefaultConnection",
            new MySqlConnectionStringBuilder(server.ConnectionString) { Database = "valbelia_start_test" }.ConnectionString);
        try
        {
            await SignIn("admin", "admin");
            Assert.Equal(DatabaseProvider.MySql, _server.Services.GetRequiredService<DatabaseRuntimeState>().EffectiveProvider);
        }
        finally
        {
            _server.Dispose();
            using var connection = new MySqlConnection(server.ConnectionString);
            connection.Open();
            new MySqlCommand("DROP DATABASE IF EXISTS valbelia_start_test", connection).ExecuteNonQuery();
        }
    }
}
