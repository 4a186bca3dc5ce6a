extern alias CoreStandIn;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.Services;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Tests;

// The event jobs through the scheduler's own services on a real (in-memory SQLite) database:
// an event whose end lies before its start is refused; an event created for a site is pushed to
// the site's core (the stand-in core on loopback) when it is due, and once its window has elapsed
// the pass ends it and the core no longer holds it; an invitation goes out to the invited peer and
// stays waiting for its answer once delivered; a site's firewall commands accept PTP and SAP sent
// to their multicast groups, and a peer's feed list that names one key twice is refused.
public class SchedulerJobTests
{
    /// <summary>Stores a core at <paramref name="grpcUri"/> and a site "Studio" of the local participant on it.</summary>
    private static async Task<(AtherInstanceModel Instance, SchedulerSiteModel Site)> AddStudioSiteAsync(AppDbContext context, string grpcUri)
    {
        // SdpAddress and SdpPort are the values the firewall test expects in its SAP rule.
        var instance = new AtherInstanceModel
        {
            Id = null, Name = "Core", GrpcUri = grpcUri, InstanceType = default, PtpInterfaceAddress = "",
            // Only handed to the core as the event's audio address; nothing is sent to it.
            AudioInterfaceAddress = "192.0.2.10", PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 60, AudioRecordingFilePathTemplate = "",
            MulticastTtl = 32, IgnoreMasterClock = true, RpcPort = 50051, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "",
            LogLevel = 2, AudioProvider = "", AudioDriftPackets = 0, InboundJitterMs = 10, OutboundJitterMs = 10,
            SdpAddress = "239.255.255.255", SdpPort = 9875,
        };
        context.AtherInstance.Add(instance);
        await context.SaveChangesAsync();
        var site = new SchedulerSiteModel
        {
            SchedulerParticipantModelId = context.SchedulerParticipant.Single().Id!.Value, Name = "Studio", Code = "ST",
            AtherInstanceModelId = instance.Id,
        };
        context.SchedulerSite.Add(site);
        await context.SaveChangesAsync();
        return (instance, site);
    }

    private static async Task<AppDbContext> NewDatabaseAsync()
    {
        // An in-memory SQLite database lives only while its connection is open. Opening it here
        // keeps one database for the schema, the seed rows and every later query.
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=:memory:").Options;
        var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
        await context.Database.OpenConnectionAsync();
        await context.Database.EnsureCreatedAsync();
        // Every event needs an origin participant, and the tests use this local one.
        context.SchedulerParticipant.Add(new SchedulerParticipantModel { Name = "Here", Abbreviation = "HR", IsLocal = true });
        await context.SaveChangesAsync();
        return context;
    }

    [Fact]
    public async Task EventEndingBeforeItStartsIsRefused()
    {
        await using var context = await NewDatabaseAsync();
        var events = new SchedulerEventService(context, NullLogger<SchedulerEventService>.Instance);
        // The start lies ten minutes ahead, so only the end before it can be the reason for the
        // refusal.
        long start = DateTimeOffset.UtcNow.AddMinutes(10).ToUnixTimeMilliseconds();

        var result = await events.CreateEvent(new SchedulerCreateEventDto
        {
            Name = "Briefing",
            StartUtcMs = start,
            EndUtcMs = start - 60_000,
            PartyLines = [],
            SiteIds = [],
        });

        Assert.False(result.Success);
        Assert.Equal("the event must end after it starts", result.Message);
        // A refused event stores nothing.
        Assert.Empty(context.SchedulerEvent);
    }

    [Fact]
    public async Task PassEndsAnEventWhoseWindowHasElapsed()
    {
        await using var context = await NewDatabaseAsync();
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var schedulerEvent = new SchedulerEventModel
        {
            EventGuid = Guid.NewGuid().ToString("N"),
            Name = "Briefing",
            Status = SchedulerEventStatus.Active,
            StartUtcMs = now - 120_000,
            EndUtcMs = now - 1_000,
            IsRecurring = false,
            OriginSchedulerParticipantModelId = context.SchedulerParticipant.Single().Id!.Value,
            IsRemoteOrigin = false,
            CreatedAtUtcMs = now - 600_000,
        };
        context.SchedulerEvent.Add(schedulerEvent);
        await context.SaveChangesAsync();

        // An elapsed event is ended before any peer or core would be contacted, so the pass runs
        // without a federation client, core manager or cluster resolver.
        var orchestrator = new SchedulerEventOrchestrator(context, null!, null!, null!,
            NullLogger<SchedulerEventOrchestrator>.Instance);
        await orchestrator.RunOnce();

        // AsNoTracking reads the saved row rather than the tracked instance, so the status is what
        // the pass wrote.
        Assert.Equal(SchedulerEventStatus.Completed, context.SchedulerEvent.AsNoTracking().Single().Status);
        Assert.Contains(context.SchedulerEventChange, c => c.ChangeType == SchedulerEventChangeType.Completed);
    }

    [Fact]
    public async Task DueEventIsPushedToTheSiteCoreAndEndedAfterItsWindow()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        await using var context = await NewDatabaseAsync();
        var (instance, site) = await AddStudioSiteAsync(context, $"http://127.0.0.1:{port}");

        // The start is one second ahead and the window lasts three seconds, so the event is due at
        // the first pass and elapsed after the wait below.
        long start = DateTimeOffset.UtcNow.AddSeconds(1).ToUnixTimeMilliseconds();
        var created = await new SchedulerEventService(context, NullLogger<SchedulerEventService>.Instance).CreateEvent(new SchedulerCreateEventDto
        {
            Name = "Briefing",
            StartUtcMs = start,
            EndUtcMs = start + 3_000,
            PartyLines = [new SchedulerCreatePartyLineDto { Label = "Net" }],
            SiteIds = [site.Id!.Value],
        });
        Assert.True(created.Success, created.Message);
        string guid = context.SchedulerEvent.Single().EventGuid;

        var instances = new AtherInstanceManager(NullLogger<AtherInstanceManager>.Instance);
        using var client = new AudioEngineGrpcClient((int)instance.Id!.Value, instance.GrpcUri, new WebsocketsService());
        instances.AddClient(instance.Id!.Value, client);
        // A standalone core is its own active core, so no failover status is asked for; the event
        // has no peers, so nothing goes to a federation partner.
        var orchestrator = new SchedulerEventOrchestrator(context, null!, instances,
            new ActiveCoreResolver(context, null!), NullLogger<SchedulerEventOrchestrator>.Instance);

        await orchestrator.RunOnce();
        // The single party line reaches the core under the key "pl-0".
        Assert.Equal(SchedulerCorePushState.Prepared, context.SchedulerEventCore.AsNoTracking().Single().PushState);
        var held = Assert.Single((await client.QueryEvents([guid])).Events);
        Assert.Equal("pl-0", Assert.Single(held.Materialized).PartyLineKey);

        // Waits until 200 ms past the end. Max keeps the delay from going negative if that moment
        // has already passed.
        await Task.Delay((int)Math.Max(0, start + 3_200 - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
        await orchestrator.RunOnce();
        Assert.Equal(SchedulerEventStatus.Completed, context.SchedulerEvent.AsNoTracking().Single().Status);
        // Once the event is ended, the core no longer holds it.
        Assert.Empty((await client.QueryEvents([guid])).Events);
    }

    [Fact]
    public async Task DeliveredInvitationWaitsForItsAnswer()
    {
        await using var context = await NewDatabaseAsync();
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // The handler below answers every request, so this base URL is never dialled.
        var peer = new SchedulerParticipantModel { Name = "There", Abbreviation = "TH", IsLocal = false, BaseUrl = "http://127.0.0.1:9" };
        context.SchedulerParticipant.Add(peer);
        var schedulerEvent = new SchedulerEventModel
        {
            EventGuid = Guid.NewGuid().ToString("N"), Name = "Shared", Status = SchedulerEventStatus.Planned,
            StartUtcMs = now + 3_600_000, EndUtcMs = now + 7_200_000, IsRecurring = false, IsRemoteOrigin = false,
            OriginSchedulerParticipantModelId = context.SchedulerParticipant.Single(p => p.IsLocal).Id!.Value, CreatedAtUtcMs = now,
        };
        context.SchedulerEvent.Add(schedulerEvent);
        // Saved first so the event has an id for the participant row to point at.
        await context.SaveChangesAsync();
        context.SchedulerEventParticipant.Add(new SchedulerEventParticipantModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value, SchedulerParticipantModelId = peer.Id!.Value,
            InviteStatus = SchedulerParticipantInviteStatus.Invited,
        });
        await context.SaveChangesAsync();

        // The peer answers the invitation as an Admin does: received, the answer comes later.
        var peerAdmin = new AnsweringHandler();
        var federation = new SchedulerFederationClient(new OneClientFactory(peerAdmin), NullLogger<SchedulerFederationClient>.Instance);
        await new SchedulerEventOrchestrator(context, federation, null!, null!, NullLogger<SchedulerEventOrchestrator>.Instance).RunOnce();

        // The pass makes exactly one request to the peer: the invitation.
        Assert.Equal("/api/SchedulerFederation/Invite", peerAdmin.Paths.Single());
        var invited = context.SchedulerEventParticipant.AsNoTracking().Single(s => s.SchedulerParticipantModelId == peer.Id);
        // An acknowledgement is not an acceptance, so the peer stays Invited and no error is kept.
        Assert.Equal((SchedulerParticipantInviteStatus.Invited, (string?)null), (invited.InviteStatus, invited.LastError));
    }

    [Fact]
    public async Task SiteFirewallAcceptsPtpAndSapSentToTheirMulticastGroups()
    {
        await using var context = await NewDatabaseAsync();
        var (_, site) = await AddStudioSiteAsync(context, "http://127.0.0.1:9");

        var firewall = await new SchedulerFirewallService(context).ForSite(site.Id!.Value);

        // Multicast packets carry the group as their destination, never as their source.
        Assert.Contains("iptables -A INPUT -p udp -d 224.0.1.129 --dport 319 -j ACCEPT", firewall.CommandText);
        Assert.Contains("iptables -A INPUT -p udp -d 224.0.1.129 --dport 320 -j ACCEPT", firewall.CommandText);
        Assert.Contains("iptables -A INPUT -p udp -d 239.255.255.255 --dport 9875 -j ACCEPT", firewall.CommandText);
    }

    [Fact]
    public async Task PeerFeedListNamingOneKeyTwiceIsRefusedAndWritesNothing()
    {
        await using var context = await NewDatabaseAsync();
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var peer = new SchedulerParticipantModel { Name = "There", Abbreviation = "TH", IsLocal = false, BaseUrl = "http://127.0.0.1:9" };
        context.SchedulerParticipant.Add(peer);
        var schedulerEvent = new SchedulerEventModel
        {
            EventGuid = Guid.NewGuid().ToString("N"), Name = "Shared", Status = SchedulerEventStatus.Planned,
            StartUtcMs = now + 3_600_000, EndUtcMs = now + 7_200_000, IsRecurring = false, IsRemoteOrigin = false,
            OriginSchedulerParticipantModelId = context.SchedulerParticipant.Single(p => p.IsLocal).Id!.Value, CreatedAtUtcMs = now,
        };
        context.SchedulerEvent.Add(schedulerEvent);
        await context.SaveChangesAsync();
        context.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value, PartyLineKey = "pl-0", Label = "Net", OrderIndex = 0,
        });
        // An accepted peer, whose feeds are then replaced.
        var joined = new SchedulerEventParticipantModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value, SchedulerParticipantModelId = peer.Id!.Value,
            InviteStatus = SchedulerParticipantInviteStatus.Accepted,
        };
        context.SchedulerEventParticipant.Add(joined);
        await context.SaveChangesAsync();

        var publisher = new SchedulerFederationParticipantDto { Name = "There", Abbreviation = "TH", BaseUrl = "http://127.0.0.1:9" };
        // Every feed built here has the key f-1, so any two collide whatever their labels.
        SchedulerFederationFeedDto Feed(string label) => new()
        {
            FeedKey = "f-1", Label = label, Publisher = publisher, PartyLineKey = "pl-0", OrderIndex = 0,
        };
        var (error, changed) = await new SchedulerRouting(context).ReplaceFeedsOf(schedulerEvent, joined, [Feed("Mic"), Feed("Mic 2")], default);

        // The whole list is refused. Changed is false, and no feed row is written.
        Assert.Equal(("feed key 'f-1' is listed twice", false), (error, changed));
        Assert.Empty(context.SchedulerEventFeed.AsNoTracking());
    }

    private sealed class AnsweringHandler : HttpMessageHandler
    {
        /// <summary>
        /// Paths are kept in the order the requests arrive.
        /// </summary>
        public List<string> Paths { get; } = [];

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Paths.Add(request.RequestUri!.AbsolutePath);
            return Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = System.Net.Http.Json.JsonContent.Create(SchedulerFederationAckDto.Ok("invitation received")),
            });
        }
    }

    private sealed class OneClientFactory(HttpMessageHandler handler) : IHttpClientFactory
    {
        /// <summary>
        /// The handler is shared and not disposed with each client, so its recorded paths outlive
        /// every client made from it.
        /// </summary>
        public HttpClient CreateClient(string name) => new(handler, disposeHandler: false);
    }
}
