extern alias CoreStandIn;

using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using ValbeLia.Security;

namespace ValbeLia.Tests;

// The scheduler job as a user meets it through the HTTP API of the started program: the local
// participant is set up, a core (the stand-in on loopback) is registered and given a site, an event
// a minute ahead is created, moved and read back in the schedule, and an event that ends before it
// starts is refused. The background workers stay off; the push itself is in SchedulerJobTests.
[Collection(nameof(StartServerTests))]
public sealed class SchedulerApiTests : IDisposable
{
    private static readonly string[] Variables = [AppDataPaths.DataDirectoryOverrideVariable, "Workers__Enabled", "Updates__AutoCheck"];
    private readonly string _data = Directory.CreateTempSubdirectory("scheduler-").FullName;
    private readonly WebApplicationFactory<Program> _server;

    public SchedulerApiTests()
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

    private static async Task<JsonElement> Json(Task<HttpResponseMessage> request)
    {
        var response = await request;
        Assert.True(response.IsSuccessStatusCode, $"{response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task EventIsCreatedForASiteMovedAndListedAndOneEndingBeforeItStartsIsRefused()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        var client = _server.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });
        var login = await client.PostAsJsonAsync("/api/Authentication/Login", new { Username = "admin", Password = "admin", Domain = "local" });
        client.DefaultRequestHeaders.Add("Cookie", string.Join("; ", login.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0])));

        await Json(client.PostAsJsonAsync("/api/Scheduler/SetLocalParticipant", new { Name = "Here", Abbreviation = "HR", BaseUrl = client.BaseAddress!.ToString() }));
        await Json(client.PostAsJsonAsync("/api/AtherInstance/PostItem", new
        {
            Id = (long?)null, Name = "Core", GrpcUri = $"http://127.0.0.1:{port}", InstanceType = 0, PtpInterfaceAddress = "-",
            AudioInterfaceAddress = "-", PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 60, AudioRecordingFilePathTemplate = "rec",
            MulticastTtl = 32, IgnoreMasterClock = true, RpcPort = port, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "",
            LogLevel = 2, AudioProvider = "-", AudioDriftPackets = 0, InboundJitterMs = 10, OutboundJitterMs = 10, SdpAddress = "239.255.255.255", SdpPort = 9875,
        }));
        // The address peers reach the core's audio on; only handed to cores, nothing is sent to it.
        // The registration took the core's own (empty) settings, so the required ones are set again.
        var instance = JsonNode.Parse((await Json(client.GetAsync("/api/AtherInstance/GetItem/1"))).GetRawText())!;
        instance["AudioInterfaceAddress"] = "192.0.2.10";
        instance["PtpInterfaceAddress"] = "192.0.2.10";
        instance["AudioProvider"] = "-";
        var put = await client.PutAsJsonAsync("/api/AtherInstance/PutItem/1", instance);
        Assert.True(put.IsSuccessStatusCode, await put.Content.ReadAsStringAsync());
        var site = await Json(client.PostAsJsonAsync("/api/Scheduler/CreateSite", new
        {
            SchedulerParticipantModelId = 1, Name = "Studio", Code = "ST", AtherInstanceModelId = 1,
            StreamCodec = "L16", OpusFec = false, StreamSampleRate = 48000, StreamPacketTimeMicroseconds = 10000,
        }));

        long start = DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds();
        object Event(long from, long to) => new { Name = "Briefing", StartUtcMs = from, EndUtcMs = to, PartyLines = new[] { new { Label = "Net" } }, SiteIds = new[] { site.GetProperty("Id").GetInt64() } };
        var refused = await client.PostAsJsonAsync("/api/Scheduler/CreateEvent", Event(start, start - 60_000));
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        long id = (await Json(client.PostAsJsonAsync("/api/Scheduler/CreateEvent", Event(start, start + 60_000)))).GetProperty("EventId").GetInt64();
        await Json(client.PostAsJsonAsync($"/api/Scheduler/Reschedule/{id}", new { StartUtcMs = start, EndUtcMs = start + 120_000 }));

        var listed = Assert.Single((await Json(client.GetAsync("/api/Scheduler/GetSchedule"))).GetProperty("Events").EnumerateArray());
        Assert.Equal(("Briefing", start + 120_000), (listed.GetProperty("Name").GetString(), listed.GetProperty("EndUtcMs").GetInt64()));
        var detail = await Json(client.GetAsync($"/api/Scheduler/GetEvent/{id}"));
        Assert.Equal("HR-ST", Assert.Single(detail.GetProperty("Cores").EnumerateArray()).GetProperty("PeerKey").GetString());
    }
}
