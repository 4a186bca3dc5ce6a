extern alias CoreStandIn;

using System.Net;
using Microsoft.AspNetCore.Builder;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using ValbeLia.Protos;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

// Party lines, streams and media through the HTTP API, against the stand-in core: what is created, edited and
// deleted over REST is what the core holds after a load; media calls reach the core.
[Collection("Server")]
public class EntitiesJobTests : IAsyncLifetime
{
    private readonly int _port = GrpcCoreTests.FreeLoopbackPort();
    private WebApplication _core = null!;
    private ServerFactory _server = null!;
    private HttpClient _api = null!;
    private long _configId, _junction;

    public async Task InitializeAsync()
    {
        _core = CoreStandIn::CoreStandIn.StandInCore.Build(_port);
        await _core.StartAsync();
        _server = new ServerFactory();
        _api = await _server.SignedInAsync();
        var coreId = await ServerFactory.RegisterCoreAsync(_api, _port);
        _configId = (long)(await Post("/api/AudioNetworkConfiguration/PostItem", new { Id = (long?)null, Name = "Show", AtherInstances = Array.Empty<object>() }))!["Id"]!;
        _junction = (long)(await ServerFactory.Json(await _api.PostAsync($"/api/AudioNetworkConfiguration/AssociateInstance/{_configId}/{coreId}", null)))!["Id"]!;
        await Post("/api/Licensing/AssignLicense", new { MasterLicenseId = 1, LICENSE_ID = "DEMO", QUANTITIES = new { interface_channels = 4, sip_clients = 1, audio_pf_channels = 4 }, AtherInstanceModelId = coreId });
    }

    public async Task DisposeAsync()
    {
        _api.Dispose();
        await _server.DisposeAsync();
        await _core.DisposeAsync();
    }

    private async Task<JsonNode?> Post(string path, object body) => await ServerFactory.Json(await _api.PostAsJsonAsync(path, body));

    /// <summary>Loads the configuration (the worker connects the core in the background) and reads back what the core holds.</summary>
    private async Task<GetFullConfigurationResponse> LoadAndReadCore()
    {
        JsonNode? load = null;
        for (var i = 0; i < 100 && load?["Success"]?.GetValue<bool>() != true; i++, await Task.Delay(100))
            load = await ServerFactory.Json(await _api.PostAsync($"/api/AudioNetworkConfiguration/LoadConfiguration/{_configId}/load", null));
        Assert.True(load?["Success"]?.GetValue<bool>(), load?.ToJsonString());
        using var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{_port}", new WebsocketsService());
        return await client.GetFullConfiguration(CancellationToken.None);
    }

    [Fact]
    public async Task PartyLinesPanelsTonesSipForwardingAndRoutingReachTheCore()
    {
        foreach (var n in new[] { 1, 2 })
        {
            await Post("/api/PartyLine/PostItem", new { Label = $"Line {n}", AtherInstanceAudioNetworkConfigurationModelId = _junction });
            await Post("/api/ToneChannel/PostItem", new { Id = (long?)null, SessionId = 100 + n, StreamName = $"Tone {n}", Frequency = 1000, Gain = -20, SampleRate = 48000, Shape = 0, AtherInstanceAudioNetworkConfigurationModelId = _junction });
            await Post("/api/SipAccount/PostItem", new { Id = (long?)null, SessionId = 300 + n, Username = $"user{n}", Password = "pw", Domain = "127.0.0.1", TransportProtocol = "Udp", AtherInstanceAudioNetworkConfigurationModelId = _junction });
            await Post("/api/PacketForwarding/PostItem", new { SessionId = 900 + n, AtherInstanceAudioNetworkConfigurationModelId = _junction, StreamName = $"PF {n}", Kind = "Audio", NumberOfChannels = 1, SourceAddress = new { IpAddress = $"239.4.0.{n}", Port = 5004 } });
            await Post("/api/StreamRouting/PostIncomingStream", new { Id = (long?)null, StreamId = n, SourceIpAddress = $"239.5.0.{n}", Codec = "L24", StreamName = $"Routed {n}", NumberOfChannels = 2, SampleRate = 48000, PacketTimeMicroseconds = 1000, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        }
        var panel = (long)(await Post("/api/PanelConfiguration/PostItem", new
        {
            Id = 0, PanelName = "Desk", TalkSampleRate = 48000, TalkPacketTimeMicroseconds = 1000, ListenSampleRate = 48000, ListenPacketTimeMicroseconds = 1000,
            TalkCodec = "L24", ListenCodec = "L24", TalkPort = 6001, ListenPort = 6002, NumberOfKeys = 2, AtherInstanceAudioNetworkConfigurationModelId = _junction,
            KeyConfigurations = Array.Empty<object>(),
        }))!["id"]!;
        await Post("/api/PanelKey/PostItem", new { Id = (long?)null, PanelConfigurationModelId = panel, KeyPosition = 0, Label = "Key", Activation = 0, Channels = Array.Empty<object>() });
        var refused = await _api.PostAsJsonAsync("/api/PartyLine/PostItem", new { Label = "Nowhere" });
        Assert.Equal("Choose the core for a local party line, or the Intramesh cluster for a global one.", await refused.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.NoContent, (await _api.PutAsJsonAsync("/api/PartyLine/PutItem/2", new { Label = "Line 2b" })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await _api.DeleteAsync("/api/ToneChannel/DeleteItem/1")).StatusCode);

        var held = await LoadAndReadCore();
        Assert.Equal(["Line 1", "Line 2b"], held.PartyLines.Select(p => p.PartyLineName));
        Assert.Equal("Tone 2", Assert.Single(held.ToneChannels).StreamName);
        Assert.Equal(["user1", "user2"], held.SipAccounts.Select(s => s.Username));
        Assert.Equal(["PF 1", "PF 2"], held.PacketForwardingStreams.Select(s => s.StreamName));
        Assert.Equal(["Routed 1", "Routed 2"], held.StreamRoutingIncomingStreams.Select(s => s.StreamName));
        Assert.Equal("Key", Assert.Single(Assert.Single(held.Panels).KeyConfigurations).Label);
    }

    [Fact]
    public async Task InboundOutboundDuplexAndDeviceStreamsReachTheCore()
    {
        object Inbound(string name) => new
        {
            Id = (long?)null, RemoteAddress = "239.1.1.1", RemoteAddressPort = 5004, Codec = "L24", StreamName = name, SampleRate = 48000,
            PacketTimeMicroseconds = 1000, SessionId = 400, SessionVersion = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction,
        };
        var inbound = (long)(await Post("/api/InboundStream/PostItem", Inbound("In")))!["Id"]!;
        await Post("/api/OutboundStream/PostItem", new { Id = (long?)null, StreamName = "Out", SessionId = 500, Codec = "L24", SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionVersion = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        // No MulticastSenderIp: a duplex stream without a source-specific sender leaves it out.
        Assert.Equal(HttpStatusCode.Created, (await _api.PostAsJsonAsync("/api/DuplexStream/PostItem", new
        {
            Id = (long?)null, StreamName = "Duplex", SessionId = 600, Codec = "L24", NumberOfChannels = 1, SampleRate = 48000, PacketTimeMicroseconds = 1000,
            ReceiveAddress = "239.3.0.1", ReceivePort = 5004, SendAddress = "239.3.1.1", SendPort = 5004, AtherInstanceAudioNetworkConfigurationModelId = _junction,
        })).StatusCode);
        await Post("/api/InputDeviceAudioStream/PostItem", new { Id = (long?)null, DeviceId = 0, StreamName = "Mic", SampleRate = 48000, SessionId = 700, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/OutputDeviceAudio/PostItem", new { Id = (long?)null, DeviceId = 0, StreamName = "Speaker", SampleRate = 48000, SessionId = 800, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        var refused = await _api.PostAsJsonAsync("/api/OutboundStream/PostItem", new { Id = (long?)null, StreamName = "Lossy", SessionId = 501, Codec = "L24", SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionVersion = 1, PlcEnabled = true, PlcFadeAfterLostPackets = 0, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        Assert.Equal("Packet loss concealment needs at least 1 lost packet before fading.", await refused.Content.ReadAsStringAsync());
        var renamed = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(Inbound("In renamed")))!;
        renamed["Id"] = inbound;
        Assert.Equal(HttpStatusCode.NoContent, (await _api.PutAsJsonAsync($"/api/InboundStream/PutItem/{inbound}", renamed)).StatusCode);

        var held = await LoadAndReadCore();
        Assert.Equal("In renamed", Assert.Single(held.InboundStreams).StreamName);
        Assert.Equal("Out", Assert.Single(held.OutboundStreams).StreamName);
        Assert.Equal("Duplex", Assert.Single(held.DuplexStreams).StreamName);
        Assert.Equal("Mic", Assert.Single(held.InputDevices).StreamName);
        Assert.Equal("Speaker", Assert.Single(held.OutputDevices).StreamName);
    }

    [Fact]
    public async Task AudioFilePlaysVideoRecordingRunsAndTranscriptsStreamFromTheCore()
    {
        using var upload = new MultipartFormDataContent { { new ByteArrayContent(new byte[480]), "file", "beep.wav" } };
        Assert.Equal(HttpStatusCode.OK, (await _api.PostAsync("/api/AudioLibrary/Upload/1", upload)).StatusCode);
        Assert.Contains("beep.wav", await _api.GetStringAsync("/api/AudioLibrary/GetLibrary/1"));
        await Post("/api/AudioFile/PostItem", new { Id = (long?)null, SessionId = 1000, StreamName = "Beep", FileLocation = "beep.wav", Repeat = false, AutoPlay = false, Gain = 0, Duration = 0, StartTime = 0, ChannelCount = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/VideoFile/PostItem", new { Id = (long?)null, SessionId = 1300, StreamName = "Clip", FileName = "clip.mp4", SendCodec = "H264", DestinationAddresses = Array.Empty<object>(), AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/VideoRecording/PostItem", new { Id = (long?)null, SessionId = 1100, RecordingName = "Rec", Codec = "H264", SourceKind = "File", SourceSessionId = 1300, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/InboundStream/PostItem", new { Id = (long?)null, RemoteAddress = "239.1.1.1", RemoteAddressPort = 5004, Codec = "L24", StreamName = "Voice", SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionId = 400, SessionVersion = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        var channel = (await ServerFactory.Json(await _api.PutAsJsonAsync("/api/AudioEntity/SetChannels", new { AtherInstanceAudioNetworkConfigurationModelId = _junction, EntityType = "InboundChannel", SessionId = 400, Labels = new[] { "Voice" } })))![0]!["Id"]!;
        await Post("/api/Transcriber/PostItem", new { Id = (long?)null, AtherInstanceAudioNetworkConfigurationModelId = _junction, SessionId = 1400, Name = "Captions", SourceAudioEntityModelId = (long)channel, Engine = 1, ModelId = "whisper-base", Language = "en" });
        Assert.Equal(1400u, Assert.Single((await LoadAndReadCore()).Transcribers).SessionId);

        Assert.Equal("""{"Success":true}""", await (await _api.PostAsync("/api/AudioPlayback/Control/1?action=play&sessionId=1000", null)).Content.ReadAsStringAsync());
        Assert.True((bool)(await ServerFactory.Json(await _api.GetAsync("/api/AudioPlayback/GetStatus/1")))![0]!["IsPlaying"]!);
        foreach (var action in new[] { "start", "stop" })
            Assert.Equal("""{"Success":true}""", await (await _api.PostAsync($"/api/VideoRecordingLive/Control/1?action={action}&sessionId=1100", null)).Content.ReadAsStringAsync());
        Assert.Equal(1300, (int)(await ServerFactory.Json(await _api.GetAsync("/api/VideoLibrary/GetStatus/1")))![0]!["SessionId"]!);
        Assert.Equal(HttpStatusCode.OK, (await _api.GetAsync("/api/WebcamLive/GetDevices/1")).StatusCode);

        var events = await _api.GetStringAsync("/api/SpeechToText/StreamTranscripts/1");
        Assert.Contains("event: status\ndata: {\"SessionId\":1400", events);
        Assert.EndsWith("event: end\ndata: {}\n\n", events);
    }

    [Fact]
    public async Task StoredPartyLineMembersReachTheCoreAndASipMemberDeletes()
    {
        await Post("/api/PartyLine/PostItem", new { Label = "Line 1", AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/PartyLine/PostItem", new { Label = "Line 2", AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/SipAccount/PostItem", new { Id = (long?)null, SessionId = 301, Username = "user1", Password = "pw", Domain = "127.0.0.1", TransportProtocol = "Udp", AtherInstanceAudioNetworkConfigurationModelId = _junction });
        var channel = new Dictionary<int, long>();
        foreach (var (type, session) in new[] { ("ToneChannel", 101), ("ToneChannel", 102), ("SipChannel", 301) })
        {
            if (type == "ToneChannel")
                await Post("/api/ToneChannel/PostItem", new { Id = (long?)null, SessionId = session, StreamName = $"Tone {session}", Frequency = 1000, Gain = -20, SampleRate = 48000, Shape = 0, AtherInstanceAudioNetworkConfigurationModelId = _junction });
            channel[session] = (long)(await ServerFactory.Json(await _api.PutAsJsonAsync("/api/AudioEntity/SetChannels", new { AtherInstanceAudioNetworkConfigurationModelId = _junction, EntityType = type, SessionId = session, Labels = new[] { $"{session}" } })))![0]!["Id"]!;
        }
        foreach (var (line, talk, listen) in new[] { (1, 101, 301), (1, 102, 102), (2, 301, 101), (2, 102, 301) })
            await Post("/api/PartyLineChannelAssociation/PostItem", new { Id = (long?)null, PartyLineModelId = line, TalkAudioEntityModelId = channel[talk], ListenAudioEntityModelId = channel[listen] });
        static string Members(GetFullConfigurationResponse held) =>
            string.Join(" ", held.PartyLineMembers.Select(m => $"{m.PartyLineId}:{m.TalkChannel?.SessionId}>{m.ListenChannel?.SessionId}"));

        Assert.Equal("1:101>301 1:102>102 2:301>101 2:102>301", Members(await LoadAndReadCore()));
        Assert.Equal(HttpStatusCode.NoContent, (await _api.DeleteAsync("/api/PartyLineChannelAssociation/DeleteItem/2")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await _api.DeleteAsync("/api/SipAccount/DeleteItem/1")).StatusCode);
        Assert.Equal("1:101> 2:>101 2:102>", Members(await LoadAndReadCore()));
    }

    [Fact]
    public async Task ListsAndPanelKeyWritesAskForSignIn()
    {
        await Post("/api/PartyLine/PostItem", new { Label = "Line 1", AtherInstanceAudioNetworkConfigurationModelId = _junction });
        using var anonymous = _server.CreateClient();
        foreach (var list in new[] { "PartyLine/GetItems", $"PartyLine/GetItemsByParentId/{_junction}", "ToneChannel/GetItems", "SipAccount/GetItems", "PacketForwarding/GetItems",
                     "InboundStream/GetItems", "PanelConfiguration/GetItems", "StreamRouting/GetIncomingStreams", "StreamRouting/GetOutgoingStreams" })
            Assert.Equal((list, HttpStatusCode.Unauthorized), (list, (await anonymous.GetAsync("/api/" + list)).StatusCode));
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsJsonAsync("/api/PanelKey/PostItem", new { Id = (long?)null, PanelConfigurationModelId = 1, KeyPosition = 0, Label = "Key", Activation = 0 })).StatusCode);
    }

    [Fact]
    public async Task ANewVideoRecordingCarryingAStoredIdClashesOnItsSessionId()
    {
        var stored = (long)(await Post("/api/VideoRecording/PostItem", new { Id = (long?)null, SessionId = 1100, RecordingName = "Rec", Codec = "H264", SourceKind = "File", SourceSessionId = 1300, AtherInstanceAudioNetworkConfigurationModelId = _junction }))!["Id"]!;
        var again = await _api.PostAsJsonAsync("/api/VideoRecording/PostItem", new { Id = stored, SessionId = 1100, RecordingName = "Rec 2", Codec = "H264", SourceKind = "File", SourceSessionId = 1300, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
    }

    [Fact]
    public async Task ADuplicatedPanelRoleKeepsItsVideoSettings()
    {
        var role = (long)(await Post("/api/WebPanelRole/Create", new { Name = "Crew", QuameniaInstanceAudioNetworkConfigurationModelId = _junction }))!["Id"]!;
        (await _api.PostAsJsonAsync("/api/WebPanelRole/SetRoleVideo", new { RoleId = role, Video = new { AllowCameraShare = true, MaxVideoWindows = 6, MaxVideoKbps = 2000, Sources = Array.Empty<object>() } })).EnsureSuccessStatusCode();
        var copy = (long)(await Post($"/api/WebPanelRole/Duplicate/{role}", new { Name = "Crew copy" }))!["Id"]!;
        var video = (await ServerFactory.Json(await _api.GetAsync($"/api/WebPanelRole/GetItem/{copy}")))!["Video"]!;
        Assert.Equal((true, 6, 2000), ((bool)video["AllowCameraShare"]!, (int)video["MaxVideoWindows"]!, (int)video["MaxVideoKbps"]!));
    }

    #region Bodies naming related rows by id

    [Fact]
    public async Task PanelKeyBoundToAPartyLineByIdsCarriesItToTheCore()
    {
        await Post("/api/PartyLine/PostItem", new { Label = "Line", AtherInstanceAudioNetworkConfigurationModelId = _junction });
        var line = (await ServerFactory.Json(await _api.GetAsync($"/api/AudioEntity/GetItemByParent/{_junction}")))!.AsArray().Single(e => (string)e!["EntityType"]! == "PartyLine")!;
        var panel = (long)(await Post("/api/PanelConfiguration/PostItem", new
        {
            Id = 0, PanelName = "Desk", TalkSampleRate = 48000, TalkPacketTimeMicroseconds = 1000, ListenSampleRate = 48000, ListenPacketTimeMicroseconds = 1000,
            TalkCodec = "L24", ListenCodec = "L24", TalkPort = 6001, ListenPort = 6002, NumberOfKeys = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction,
        }))!["id"]!;
        var key = (long)(await Post("/api/PanelKey/PostItem", new { Id = (long?)null, PanelConfigurationModelId = panel, KeyPosition = 0, Label = "Key", Activation = 0 }))!["Id"]!;
        foreach (var direction in new[] { "Inbound", "Outbound" })
            Assert.True((bool)(await Post("/api/PanelKey/AssociatedAudioEntity", new { Id = (long?)null, PanelKeyModelId = key, AudioEntityModelId = (long)line["Id"]!, Direction = direction }))!);

        var held = Assert.Single(Assert.Single((await LoadAndReadCore()).Panels).KeyConfigurations);
        Assert.Equal((uint)line["SessionId"]!, Assert.Single(held.TalkChannels).SessionId);
        Assert.Equal(EntityType.Partyline, Assert.Single(held.ListenChannels).EntityType);
    }

    [Fact]
    public async Task CrosspointMadeByIdsReachesTheCore()
    {
        await Post("/api/InboundStream/PostItem", new { Id = (long?)null, RemoteAddress = "239.1.1.1", RemoteAddressPort = 5004, Codec = "L24", StreamName = "In", SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionId = 400, SessionVersion = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        await Post("/api/OutboundStream/PostItem", new { Id = (long?)null, StreamName = "Out", SessionId = 500, Codec = "L24", SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionVersion = 1, AtherInstanceAudioNetworkConfigurationModelId = _junction });
        async Task<long> Channel(string type, int session) => (long)(await ServerFactory.Json(await _api.PutAsJsonAsync("/api/AudioEntity/SetChannels", new { AtherInstanceAudioNetworkConfigurationModelId = _junction, EntityType = type, SessionId = session, Labels = new[] { type } })))![0]!["Id"]!;
        var (source, destination) = (await Channel("InboundChannel", 400), await Channel("OutboundChannel", 500));
        var crosspoint = (long)(await Post("/api/AudioStreamChannelAssociation/PostItem", new { Id = (long?)null, SourceEntityId = source, DestinationEntityId = destination, Gain = 0 }))!["Id"]!;
        Assert.Equal(HttpStatusCode.NoContent, (await _api.PutAsJsonAsync($"/api/AudioStreamChannelAssociation/PutItem/{crosspoint}", new { Id = crosspoint, SourceEntityId = source, DestinationEntityId = destination, Gain = -6 })).StatusCode);
        Assert.Equal("Source entity not found", await (await _api.PostAsJsonAsync("/api/AudioStreamChannelAssociation/PostItem", new { Id = (long?)null, SourceEntityId = 999, DestinationEntityId = destination, Gain = 0 })).Content.ReadAsStringAsync());

        var held = Assert.Single((await LoadAndReadCore()).OutboundChannelAssociations);
        Assert.Equal((400u, 500u, -6L), (held.SourceChannel.SessionId, held.DestinationChannel.SessionId, (long)held.Gain));
    }

    #endregion
}
