using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using ValbeLia.Security;

namespace ValbeLia.Tests;

// The data-folder variable is process-wide, so these tests run alone.
[CollectionDefinition(nameof(OperationsServerTests), DisableParallelization = true)]
public sealed class OperationsServerCollection;

// The operations jobs through the started program's HTTP API, over an empty data folder.
[Collection(nameof(OperationsServerTests))]
public sealed class OperationsServerTests : IDisposable
{
    /// <summary>
    /// ManifestBaseUrl is listed so Dispose clears the value the updates test sets.
    /// </summary>
    private static readonly string[] Variables = [AppDataPaths.DataDirectoryOverrideVariable, "Workers__Enabled", "Updates__AutoCheck", "Updates__ManifestBaseUrl"];
    private readonly string _data = Directory.CreateTempSubdirectory("ops-server-").FullName;
    /// <summary>
    /// Not readonly, because the restore test replaces the server mid-test.
    /// </summary>
    private WebApplicationFactory<Program> _server;

    public OperationsServerTests()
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

    private async Task<HttpClient> SignIn()
    {
        var api = _server.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });
        var login = await api.PostAsJsonAsync("/api/Authentication/Login", new { Username = "admin", Password = "admin", Domain = "local" });
        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
        // Each Set-Cookie is cut to its name=value part, since cookies are not handled
        // automatically.
        api.DefaultRequestHeaders.Add("Cookie", string.Join("; ", login.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0])));
        return api;
    }

    /// <summary>A listener on a free loopback port that answers every request with handle.</summary>
    private static HttpListener Listen(Func<HttpListenerContext, Task> handle)
    {
        var listener = new HttpListener { Prefixes = { $"http://127.0.0.1:{GrpcCoreTests.FreeLoopbackPort()}/" } };
        listener.Start();
        // Requests are answered one at a time. Once the listener is disposed, the pending
        // GetContextAsync throws and this discarded task ends.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                await handle(context);
                // Closing sends whatever the handler wrote, with its status code.
                context.Response.Close();
            }
        });
        return listener;
    }

    private static async Task<JsonElement> Json(Task<HttpResponseMessage> request)
    {
        var response = await request;
        // The failure message carries the status and the body, so the server's reason shows.
        Assert.True(response.IsSuccessStatusCode, $"{response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    // With no Kubernetes here, a cluster's autoscale policy reads with its defaults and says there is
    // no cluster to scale; a policy whose fewest cores exceed its most is refused.
    [Fact]
    public async Task Autoscale_reports_no_cluster_and_refuses_a_policy_it_cannot_keep()
    {
        var api = await SignIn();
        // A cluster hangs off a configuration, so one is created first.
        var configuration = await Json(api.PostAsJsonAsync("/api/AudioNetworkConfiguration/PostItem", new { Id = (long?)null, Name = "Main", AtherInstances = Array.Empty<object>() }));
        var cluster = await Json(api.PostAsJsonAsync($"/api/IntrameshCluster/{configuration.GetProperty("Id").GetInt64()}",
            new { Name = "Mesh", InstanceIds = Array.Empty<long>() }));
        var path = $"/api/Autoscale/{cluster.GetProperty("Id").GetInt64()}";

        var status = await Json(api.GetAsync(path));
        Assert.False(status.GetProperty("KubernetesAvailable").GetBoolean());
        // A cluster with no saved policy reads the defaults, with at least one core.
        Assert.Equal(1, status.GetProperty("Policy").GetProperty("MinReplicas").GetInt32());

        // MinReplicas 3 is above MaxReplicas 2, which can't be kept.
        var refused = await api.PutAsJsonAsync(path, new { Enabled = true, CpuThresholdPercent = 60, MemoryThresholdPercent = 60, SustainSeconds = 5,
            CooldownSeconds = 180, MinReplicas = 3, MaxReplicas = 2, Namespace = "ather", StatefulSetName = "athercore",
            HeadlessServiceName = "athercore-hl", GrpcPort = 50051, WebPortBase = 30443 });
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await api.GetAsync("/api/Autoscale/999")).StatusCode);
    }

    // TURN settings save with blank addresses, first with TURN off (no secret yet), then on; where
    // coturn is missing the server says so.
    [Fact]
    public async Task Turn_settings_save_with_blank_addresses()
    {
        var api = await SignIn();
        JsonElement overview = default;
        // TURN off is saved first, then on; overview holds the answer to the last save.
        foreach (var enabled in new[] { false, true })
            overview = await Json(api.PutAsJsonAsync("/api/TurnServer/PutSettings", new { Enabled = enabled, ListenPort = 3478, TlsPort = 5349,
                RelayPortMin = 49160, RelayPortMax = 49260, ListeningAddress = "", ExternalAddress = " ", Realm = "ather", AllowPrivatePeers = true }));

        // Turning TURN on leaves a secret configured.
        Assert.True(overview.GetProperty("SecretConfigured").GetBoolean());
        // The state is only checked where coturn is missing, so the test holds either way.
        if (!overview.GetProperty("Installed").GetBoolean())
            Assert.Equal("NotInstalled", overview.GetProperty("Status").GetProperty("State").GetString());
    }

    // An HTTPS endpoint's certificate password is kept in the settings but not sent back out, and
    // the settings as read back save again.
    [Fact]
    public async Task Kestrel_settings_keep_the_certificate_password_without_showing_it()
    {
        var api = await SignIn();
        using var key = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        // The PFX is locked with the same password that goes with the upload.
        var pfx = Convert.ToBase64String(certificate.Export(X509ContentType.Pfx, "pw"));
        var thumbprint = (await Json(api.PostAsJsonAsync("/api/KestrelConfiguration/UploadCertificate", new { FileName = "site.pfx", Base64Content = pfx, Password = "pw" })))
            .GetProperty("Thumbprint").GetString();
        await Json(api.PostAsJsonAsync("/api/KestrelConfiguration/UpdateConfiguration", new { Endpoints = new object[]
        {
            new { Name = "Http", Enabled = true, Url = "http://127.0.0.1:5010" },
            new { Name = "Https", Enabled = true, Url = "https://127.0.0.1:5011", CertificateThumbprint = thumbprint, CertificatePassword = "pw" },
        } }));

        var read = await api.GetStringAsync("/api/KestrelConfiguration/GetConfiguration");
        // No value of "pw" appears in what is read back.
        Assert.DoesNotContain("\"pw\"", read);
        // The password is still stored in the data folder's appsettings.json.
        Assert.Contains("\"Password\": \"pw\"", await File.ReadAllTextAsync(Path.Join(_data, "appsettings.json")));
        // Saving exactly what was read, without the password, must still succeed.
        await Json(api.PostAsync("/api/KestrelConfiguration/UpdateConfiguration", new StringContent(read, Encoding.UTF8, "application/json")));
    }

    // "Check now" reads the admin manifest signed with the trusted key from a listener on this
    // machine (Updates:ManifestBaseUrl) and shows its newer release; a core manifest it can't get
    // is reported as the check's error.
    [Fact]
    public async Task Updates_check_reads_a_signed_manifest_from_a_local_listener_and_shows_the_newer_release()
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        Directory.CreateDirectory(Path.Join(_data, "updates"));
        // The public half goes where the server looks for the trusted signing key; the private
        // half signs below.
        File.WriteAllText(Path.Join(_data, "updates", "manifest-signing-key.pem"), key.ExportSubjectPublicKeyInfoPem());
        var manifest = Encoding.UTF8.GetBytes("""{"manifestVersion":1,"sequence":1,"channel":"stable","product":"admin","publishedAt":"2026-12-01T00:00:00Z","releases":[{"version":"9.1.0","packages":[]}]}""");
        var files = new Dictionary<string, byte[]>
        {
            ["/manifest-admin.json"] = manifest,
            ["/manifest-admin.json.sig"] = Encoding.ASCII.GetBytes(Convert.ToBase64String(key.SignData(manifest, HashAlgorithmName.SHA256))),
        };
        using var listener = Listen(async context =>
        {
            // Any other path gets a 404, the core manifest included, which is why the check
            // reports a "core:" error.
            if (files.TryGetValue(context.Request.Url!.AbsolutePath, out var body)) await context.Response.OutputStream.WriteAsync(body);
            else context.Response.StatusCode = 404;
        });
        // The factory starts the program on its first client, so this is set before the server
        // reads its settings.
        Environment.SetEnvironmentVariable("Updates__ManifestBaseUrl", listener.Prefixes.Single());

        var overview = await Json((await SignIn()).PostAsync("/api/Updates/Check", null));
        Assert.Equal("9.1.0", overview.GetProperty("LatestAdmin").GetProperty("Version").GetString());
        Assert.True(overview.GetProperty("AdminUpdateAvailable").GetBoolean());
        Assert.StartsWith("core:", overview.GetProperty("LastError").GetString());
    }

    // A backup downloaded from one server and restored into a server on a fresh data folder brings
    // its configurations; a file that isn't a SQLite database is refused.
    [Fact]
    public async Task A_backup_is_restored_into_a_fresh_data_folder()
    {
        var api = await SignIn();
        await Json(api.PostAsJsonAsync("/api/AudioNetworkConfiguration/PostItem", new { Id = (long?)null, Name = "Kept", AtherInstances = Array.Empty<object>() }));
        var backup = await (await api.GetAsync("/api/Backup/Download")).Content.ReadAsByteArrayAsync();
        // The first server is stopped before the data folder is repointed.
        _server.Dispose();

        // The fresh folder sits inside _data, so Dispose's recursive delete removes it too.
        Environment.SetEnvironmentVariable(Variables[0], Directory.CreateDirectory(Path.Join(_data, "fresh")).FullName);
        _server = new WebApplicationFactory<Program>();
        // The fresh folder gives a new database that again holds admin/admin.
        api = await SignIn();
        static MultipartFormDataContent Upload(byte[] bytes) => new() { { new ByteArrayContent(bytes), "file", "backup.db" } };
        // Bytes that aren't a SQLite database are refused before anything is restored.
        Assert.Equal(HttpStatusCode.BadRequest, (await api.PostAsync("/api/Backup/Restore", Upload("not a database"u8.ToArray()))).StatusCode);
        (await api.PostAsync("/api/Backup/Restore", Upload(backup))).EnsureSuccessStatusCode();

        var configurations = await Json(api.GetAsync("/api/AudioNetworkConfiguration/GetAll"));
        Assert.Contains("Kept", configurations.EnumerateArray().Select(c => c.GetProperty("Name").GetString()));
    }

    // A webhook channel's test message reaches a listener on this machine, signed with the
    // channel's secret.
    [Fact]
    public async Task A_webhook_channels_test_message_arrives_signed()
    {
        // The listener fills this in on its own thread; TrySetResult keeps a second request from
        // throwing.
        var received = new TaskCompletionSource<(string Body, string? Signature, string? Timestamp)>();
        using var listener = Listen(async context =>
        {
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            received.TrySetResult((body, context.Request.Headers["X-Quamenia-Signature"], context.Request.Headers["X-Quamenia-Timestamp"]));
        });
        var api = await SignIn();
        var channel = await Json(api.PostAsJsonAsync("/api/Notifications/CreateChannel",
            new { Name = "Hook", Provider = "Webhook", Settings = new { Url = listener.Prefixes.Single() + "hook" }, Secret = "hook-secret" }));
        var channelId = channel.GetProperty("Id").GetInt64();
        // A recipient is added so the test message has somewhere to go.
        await Json(api.PostAsJsonAsync("/api/Notifications/CreateRecipient", new { ChannelId = channelId, Name = "Ops", Address = "ops" }));

        var result = Assert.Single((await Json(api.PostAsync($"/api/Notifications/Test/{channelId}", null))).EnumerateArray());
        Assert.True(result.GetProperty("Success").GetBoolean(), result.ToString());
        // The timeout makes a message that never arrives fail the test instead of hanging it.
        var (sent, signature, timestamp) = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // The signature is recomputed from the secret, the timestamp header and the body exactly
        // as received.
        Assert.Equal(ValbeLia.Services.Notifications.Senders.WebhookSender.Signature("hook-secret", timestamp!, sent), signature);
    }
}
