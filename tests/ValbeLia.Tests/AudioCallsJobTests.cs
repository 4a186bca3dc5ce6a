extern alias CoreStandIn;

using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.WebServer.Models;

namespace ValbeLia.Tests;

// Calls that act on what a core holds, through the HTTP API and the websocket, against
// the stand-in core: crosspoints and remote channels, a SIP call between two of its accounts, a web
// user's panel keys, a video file's loop and a recorded video file.
[Collection("Server")]
public class AudioCallsJobTests : IAsyncLifetime
{
    private const string Core = "/api/AtherInstance/";
    private readonly int _port = GrpcCoreTests.FreeLoopbackPort();
    private WebApplication _core = null!;
    private ServerFactory _server = null!;
    private HttpClient _api = null!;

    public async Task InitializeAsync()
    {
        _core = CoreStandIn::CoreStandIn.StandInCore.Build(_port);
        await _core.StartAsync();
        _server = new ServerFactory();
        _api = await _server.SignedInAsync();
        var coreId = await ServerFactory.RegisterCoreAsync(_api, _port);
        // Every path and body below addresses this configuration, and the association made next,
        // as 1.
        await Send(HttpMethod.Post, "/api/AudioNetworkConfiguration/PostItem", new { Id = (long?)null, Name = "Show", AtherInstances = Array.Empty<object>() });
        await Send(HttpMethod.Post, $"/api/AudioNetworkConfiguration/AssociateInstance/1/{coreId}");
        await Send(HttpMethod.Post, "/api/Licensing/AssignLicense", new { MasterLicenseId = 1, LICENSE_ID = "DEMO", QUANTITIES = new { interface_channels = 4, sip_clients = 1 }, AtherInstanceModelId = coreId });
    }

    public async Task DisposeAsync()
    {
        _api.Dispose();
        await _server.DisposeAsync();
        await _core.DisposeAsync();
    }

    /// <summary>
    /// This fails the test on any non-success status, naming the path, status and body. It returns
    /// the raw body so callers can compare exact JSON. A null body sends no content.
    /// </summary>
    private async Task<string> Send(HttpMethod method, string path, object? body = null)
    {
        using var response = await _api.SendAsync(new HttpRequestMessage(method, path) { Content = body == null ? null : JsonContent.Create(body) });
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{path}: {(int)response.StatusCode} {text}");
        return text;
    }

    private async Task<JsonNode> Get(string path) => JsonNode.Parse(await Send(HttpMethod.Get, path))!;

    /// <summary>Loads configuration 1 once the worker has connected the core.</summary>
    private async Task Load()
    {
        JsonNode? load = null;
        // This makes up to 100 tries, 100 ms apart, about 10 seconds in all. The delay sits in the
        // loop's step, so the first try is immediate.
        for (var i = 0; i < 100 && load?["Success"]?.GetValue<bool>() != true; i++, await Task.Delay(100))
            load = await ServerFactory.Json(await _api.PostAsync("/api/AudioNetworkConfiguration/LoadConfiguration/1/load", null));
        // The failure message carries the last response.
        Assert.True(load?["Success"]?.GetValue<bool>(), load?.ToJsonString());
    }

    [Fact]
    public async Task CrosspointsAndRemoteChannelsAreAddedReadBackAndRemoved()
    {
        await Send(HttpMethod.Post, "/api/OutboundStream/PostItem", new { Id = (long?)null, StreamName = "Out", SessionId = 500, Codec = "L24", SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionVersion = 1, AtherInstanceAudioNetworkConfigurationModelId = 1 });
        await Send(HttpMethod.Post, "/api/OutputDeviceAudio/PostItem", new { Id = (long?)null, DeviceId = 0, StreamName = "Speaker", SampleRate = 48000, SessionId = 800, AtherInstanceAudioNetworkConfigurationModelId = 1 });
        await Load();

        // One body serves add, gain change and remove, and only the gain differs. The remove must
        // therefore name the same source and destination channels.
        object[] Crosspoint(float gain) => [new { Gain = gain, SourceChannel = new { SessionId = 400, EntityType = "InboundChannel" }, DestinationChannel = new { SessionId = 500, EntityType = "OutboundChannel" } }];
        Assert.Equal("""[{"Status":"Success"}]""", await Send(HttpMethod.Post, Core + "AddOutboundStreamCrosspoints/1", Crosspoint(-6)));
        await Send(HttpMethod.Patch, Core + "AdjustOutboundStreamCrosspointGain/1", Crosspoint(-12));
        var crosspoints = Core + "GetOutboundStreamChannelAssociations/1/outbound-streams/channel-associations/500";
        // The gain reads back as -12, not the -6 it was added with.
        Assert.Equal(-12, (float)(await Get(crosspoints))[0]!["Gain"]!);
        await Send(HttpMethod.Delete, Core + "RemoveOutboundStreamCrosspoints/1", Crosspoint(-12));
        Assert.Equal("[]", await Send(HttpMethod.Get, crosspoints));

        var remote = new[] { new { AudioChannel = new { SessionId = 400, EntityType = "InboundChannel" }, DeviceId = 0, OutputDeviceChannelsIndex = 1, Gain = -3 } };
        await Send(HttpMethod.Post, Core + "AddRemoteChannelsToOutputDeviceAudioStreams/1/output-device-streams/remote-channels", remote);
        Assert.Equal(-3, (int)(await Get(Core + "GetRemoteChannelsToOutputDeviceAudioStream/1/output-device-streams/0/remote-channels"))["ChannelAssociations"]![0]!["Gain"]!);
        // Removing output device stream 0 also drops its remote channels, as the empty list that
        // follows shows.
        await Send(HttpMethod.Delete, Core + "RemoveOutputDeviceAudioStreams/1/output-device-streams", new[] { 0 });
        Assert.Equal("[]", await Send(HttpMethod.Get, Core + "GetRemoteChannelsToOutputDeviceAudioStreams/1/output-device-streams/remote-channels"));
        // The PUT echoes the volume it set.
        Assert.Equal("-10", await Send(HttpMethod.Put, Core + "AdjustOutputMasterVolume/1/output-master-volume", -10));
    }

    [Fact]
    public async Task ASipCallRingsOnTheWebsocketIsAnsweredCarriesDtmfAndEnds()
    {
        // Accounts 301 and 302 register as user1 and user2, so a call from 301 to user2 rings on
        // 302 from user1.
        foreach (var n in new[] { 1, 2 })
            await Send(HttpMethod.Post, "/api/SipAccount/PostItem", new { Id = (long?)null, SessionId = 300 + n, Username = $"user{n}", Password = "pw", Domain = "127.0.0.1", TransportProtocol = "Udp", AtherInstanceAudioNetworkConfigurationModelId = 1 });
        await Load();
        var client = _server.Server.CreateWebSocketClient();
        // The websocket handshake carries the sign-in cookie.
        client.ConfigureRequest = r => r.Headers.Cookie = _server.Cookie;
        using var socket = await client.ConnectAsync(new Uri(_server.Server.BaseAddress, "api/Websocket/GetWs"), CancellationToken.None);
        foreach (var channel in new[] { WebSocketChannel.InstanceIncomingCall, WebSocketChannel.InstanceDtmf })
            await socket.SendAsync(Encoding.UTF8.GetBytes($$"""{"Channel":{{(int)channel}},"Action":"Subscribe"}"""), WebSocketMessageType.Text, true, CancellationToken.None);
        // One 20-second budget is shared by every receive in this test.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        // Skips messages on other channels. Each message must arrive whole in one receive of at
        // most 64 KiB, because fragments are not joined.
        async Task<JsonNode> Next(WebSocketChannel channel)
        {
            var buffer = new byte[65536];
            JsonNode message;
            do message = JsonNode.Parse(buffer.AsSpan(0, (await socket.ReceiveAsync(buffer, timeout.Token)).Count))!;
            while ((int)message["Channel"]! != (int)channel);
            return message["Payload"]!;
        }

        await Send(HttpMethod.Post, Core + "StartIncomingCallsLive/1");
        await Send(HttpMethod.Post, Core + "StartDtmfLive/1");
        Assert.Equal("""{"Status":"Success"}""", await Send(HttpMethod.Post, Core + "MakeCall/1/sip-accounts/301/make-call", "sip:user2@127.0.0.1"));
        var incoming = await Next(WebSocketChannel.InstanceIncomingCall);
        Assert.Equal((302, "sip:user1@127.0.0.1"), ((int)incoming["SessionId"]!, (string)incoming["FromUri"]!));
        // The call is answered with the CallId from the ring event.
        Assert.Equal("""{"Status":"Success"}""", await Send(HttpMethod.Post, Core + "AnswerCall/1/sip-accounts/302/answer-call", (string)incoming["CallId"]!));

        // The DTMF stream opens in the background: a digit sent before it listens reaches no one.
        var dtmf = Next(WebSocketChannel.InstanceDtmf);
        // Resends the digit every 200 ms until one arrives on the DTMF channel; only the first
        // digit read is checked.
        while (!dtmf.IsCompleted)
        {
            await Send(HttpMethod.Post, Core + "SendDTMF/1/sip-accounts/301/send-dtmf", "7");
            await Task.WhenAny(dtmf, Task.Delay(200));
        }
        Assert.Equal((302, "7"), ((int)(await dtmf)["SessionId"]!, (string)(await dtmf)["Key"]!));
        Assert.Equal("""{"Status":"Success"}""", await Send(HttpMethod.Post, Core + "EndCall/1/sip-accounts/301/end-call"));
        // Once 301 has ended the call, ending it from 302 reports Fail.
        Assert.Equal("""{"Status":"Fail"}""", await Send(HttpMethod.Post, Core + "EndCall/1/sip-accounts/302/end-call"));
    }

    // A subscriber that starts the SIP status feed while the last one's stop still waits for the
    // old stream keeps a stream open on the core.
    [Fact]
    public async Task SipStatusFeedStartedDuringAStopStaysOpen()
    {
        await Load();
        var worker = _server.Services.GetRequiredService<GrpcWorker>();
        var auth = _core.Services.GetRequiredService<CoreStandIn::CoreStandIn.AuthState>();
        int Open() { lock (auth.Gate) return auth.Streams.Values.Count(s => s.Method.EndsWith("/ListenForSipStatus")); }
        worker.StartSipStatusLive(1);
        Assert.True(await FleetServer.Soon(() => Task.FromResult(Open() == 1)));

        // This stop is not awaited before the restart, so the new start lands while the stop still
        // waits for the old stream.
        var stop = worker.StopSipStatusLiveAsync(1);
        worker.StartSipStatusLive(1);
        await stop;

        Assert.True(await FleetServer.Soon(() => Task.FromResult(Open() == 1)));
        // This holds for a second so that a late close of the new stream, or a second open, would
        // show.
        await Task.Delay(1000);
        Assert.Equal(1, Open());
        await worker.StopSipStatusLiveAsync(1);
    }

    [Fact]
    public async Task AWebUsersPanelKeysAreReadFromTheCore()
    {
        await Send(HttpMethod.Post, "/api/PartyLine/PostItem", new { Label = "Line 1", AtherInstanceAudioNetworkConfigurationModelId = 1 });
        await Send(HttpMethod.Post, "/api/WebPanelRole/Create", new { Name = "Crew", QuameniaInstanceAudioNetworkConfigurationModelId = 1 });
        await Send(HttpMethod.Post, "/api/WebPanelRoleKey/CreateKey", new { RoleId = 1, Label = "Line 1", Talk = new[] { new { Kind = "PartyLine", RefId = 1 } }, Priority = "High" });
        // The configuration adds the created user's Id. The key lookup below goes by the username
        // instead.
        var user = (string)(await ServerFactory.Json(await _api.PostAsJsonAsync("/api/PanelUser/Create", new { Username = "anna", DisplayName = "Anna" })))!["Id"]!;
        await Send(HttpMethod.Post, "/api/ConfigurationPanelUser/Add/1", new { PanelUserIds = new[] { user }, JunctionId = 1 });
        await Send(HttpMethod.Put, "/api/ConfigurationPanelUser/SetRoles/1", new { Roles = new[] { new { RoleId = 1, IsDefault = true } } });
        await Load();

        var panel = (await Get(Core + "GetLivePanelUserKeys/1/web-panel-users/keys?userId=anna"))["Panels"]![0]!;
        Assert.Equal(("Crew", false), ((string)panel["RoleName"]!, (bool)panel["Live"]!));
        var key = panel["Keys"]![0]!;
        // The priority is posted as "High" and reads back lowercased. The key has a talk target
        // and no listen target.
        Assert.Equal(("Line 1", true, false, "high"), ((string)key["Label"]!, (bool)key["HasTalk"]!, (bool)key["HasListen"]!, (string)key["Priority"]!));
    }

    [Fact]
    public async Task AVideoFileLoopsAndARecordedVideoIsDownloadedAndDeleted()
    {
        await Send(HttpMethod.Post, "/api/VideoFile/PostItem", new { Id = (long?)null, SessionId = 1300, StreamName = "Clip", FileName = "clip.mp4", SendCodec = "H264", DestinationAddresses = Array.Empty<object>(), AtherInstanceAudioNetworkConfigurationModelId = 1 });
        await Send(HttpMethod.Post, "/api/VideoRecording/PostItem", new { Id = (long?)null, SessionId = 1100, RecordingName = "Rec", Codec = "H264", SourceKind = "File", SourceSessionId = 1300, AtherInstanceAudioNetworkConfigurationModelId = 1 });
        await Load();

        Assert.Equal("""{"Success":true}""", await Send(HttpMethod.Post, "/api/VideoLibrary/Seek/1?sessionId=1300&positionMs=5000"));
        // This session was never posted. The failure comes back with a success status and Success
        // false, since Send asserts the status.
        Assert.Equal("""{"Success":false,"Error":"The core has not loaded this video file. Apply the configuration first."}""",
            await Send(HttpMethod.Post, "/api/VideoLibrary/SetRepeat/1?sessionId=1301&repeat=false"));
        await Send(HttpMethod.Post, "/api/VideoLibrary/SetRepeat/1?sessionId=1300&repeat=false");
        Assert.False((bool)(await Get("/api/VideoLibrary/GetStatus/1"))[0]!["Repeat"]!);

        // Starting and then stopping yields the one recorded file listed next.
        foreach (var action in new[] { "start", "stop" })
            await Send(HttpMethod.Post, $"/api/VideoRecordingLive/Control/1?action={action}&sessionId=1100");
        var name = (string)(await Get("/api/VideoRecordingLive/GetFiles/1"))["Files"]![0]!["FileName"]!;
        using var download = await _api.GetAsync($"/api/VideoRecordingLive/Download/1?name={name}");
        Assert.Equal(("video/x-matroska", 0), (download.Content.Headers.ContentType!.MediaType, (await download.Content.ReadAsByteArrayAsync()).Length));
        Assert.Equal("""{"Success":true}""", await Send(HttpMethod.Delete, $"/api/VideoRecordingLive/DeleteFile/1?name={name}"));
        Assert.Equal("[]", (await Get("/api/VideoRecordingLive/GetFiles/1"))["Files"]!.ToJsonString());
    }
}
