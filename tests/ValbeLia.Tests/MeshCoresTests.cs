extern alias CoreStandIn;

using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

// The mesh and web panel jobs against two stand-in cores: an intramesh cluster of both is applied
// (one joins the other's mesh, both get the cluster's audio encryption), and a core's web panel is
// switched on and given a certificate.
public class MeshCoresTests
{
    internal static AtherInstanceModel Instance(long id, string grpcUri) => new()
    {
        Id = id, Name = "core" + id, GrpcUri = grpcUri, PtpInterfaceAddress = "", AudioInterfaceAddress = "",
        PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 0, AudioRecordingFilePathTemplate = "",
        InstanceType = InstanceType.QuameniaCore, MulticastTtl = 16, IgnoreMasterClock = false, RpcPort = 50051,
        WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "", LogLevel = 0, AudioProvider = "",
        AudioDriftPackets = 0, InboundJitterMs = 0, OutboundJitterMs = 0, SdpAddress = "", SdpPort = 0
    };

    private sealed class Fleet : IAsyncDisposable
    {
        public readonly SqliteConnection Connection = new("Data Source=:memory:");
        public readonly ServiceProvider Services;
        public readonly AtherInstanceManager Manager = new(NullLogger<AtherInstanceManager>.Instance);
        public readonly List<Microsoft.AspNetCore.Builder.WebApplication> Cores = [];

        public Fleet()
        {
            Connection.Open();
            Services = new ServiceCollection().AddLogging().AddDbContext<AppDbContext>(o => o.UseSqlite(Connection)).BuildServiceProvider();
        }

        public AppDbContext Context() => Services.CreateScope().ServiceProvider.GetRequiredService<AppDbContext>();

        public async Task<AppDbContext> StartAsync(int cores)
        {
            var context = Context();
            context.Database.EnsureCreated();
            context.AudioNetworkConfiguration.Add(new AudioNetworkConfigurationModel { Id = 1, Name = "Studio" });
            for (long id = 1; id <= cores; id++)
            {
                var port = GrpcCoreTests.FreeLoopbackPort();
                var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
                await core.StartAsync();
                Cores.Add(core);
                context.AtherInstance.Add(Instance(id, $"http://127.0.0.1:{port}"));
                context.AtherInstanceAudioNetworkConfiguration.Add(new AtherInstanceAudioNetworkConfigurationModel
                    { Id = id, AtherInstanceModelId = id, AudioNetworkConfigurationModelId = 1 });
                var client = new AudioEngineGrpcClient((int)id, $"http://127.0.0.1:{port}", new WebsocketsService());
                client.SetAlive(true);
                Manager.AddClient(id, client);
            }
            await context.SaveChangesAsync();
            return context;
        }

        public async ValueTask DisposeAsync()
        {
            Manager.ClearClients();
            foreach (var core in Cores) await core.DisposeAsync();
            await Services.DisposeAsync();
            Connection.Dispose();
        }
    }

    [Fact]
    public async Task AnIntrameshClusterOfTwoCoresMeshesThemWithItsEncryption()
    {
        await using var fleet = new Fleet();
        var context = await fleet.StartAsync(2);
        context.IntrameshCluster.Add(new IntrameshClusterModel
        {
            Id = 1, AudioNetworkConfigurationModelId = 1, Name = "Mesh", AudioEncryption = IntrameshAudioEncryption.Mlkem,
            Members = [new() { Id = 1, IntrameshClusterModelId = 1, AtherInstanceModelId = 1 }, new() { Id = 2, IntrameshClusterModelId = 1, AtherInstanceModelId = 2 }]
        });
        await context.SaveChangesAsync();

        var notes = await new IntrameshClusterService(fleet.Context(), fleet.Manager, NullLogger<IntrameshClusterService>.Instance).ApplyAsync(1);

        Assert.Contains(notes, n => n.EndsWith("is joining"));
        foreach (var id in new long[] { 1, 2 })
        {
            var core = fleet.Manager.GetClient(id)!.Intermesh;
            Assert.Equal(2, (await core.GetRaftIdentity(CancellationToken.None)).MemberIds.Count);
            Assert.Equal(MeshAudioEncryption.Mlkem, (await core.GetSettings(CancellationToken.None)).Settings.AudioEncryption);
        }
    }

    // The topology of a configuration lists both cores live, the intramesh link between them and
    // an outbound stream drawn from the sending core to the one that owns its destination address.
    [Fact]
    public async Task TheTopologyListsBothCoresTheirMeshLinkAndAStreamBetweenThem()
    {
        await using var fleet = new Fleet();
        var context = await fleet.StartAsync(2);
        (await context.AtherInstance.FindAsync(2L))!.AudioInterfaceAddress = "10.9.9.2";
        context.IntrameshCluster.Add(new IntrameshClusterModel
        {
            Id = 1, AudioNetworkConfigurationModelId = 1, Name = "Mesh",
            Members = [new() { Id = 1, IntrameshClusterModelId = 1, AtherInstanceModelId = 1 }, new() { Id = 2, IntrameshClusterModelId = 1, AtherInstanceModelId = 2 }]
        });
        context.OutboundStream.Add(new OutboundStreamModel
        {
            Id = 1, AtherInstanceAudioNetworkConfigurationModelId = 1, Codec = "L24", StreamName = "Program", SampleRate = 48000,
            PacketTimeMicroseconds = 1000, SessionId = 1, SessionVersion = 1,
            DestinationAddresses = [new() { Id = 1, OutboundStreamModelId = 1, IpAddress = "10.9.9.2", Port = 5004, InterfaceAddress = "" }]
        });
        await context.SaveChangesAsync();

        var topology = (await new NetworkTopologyService(fleet.Context(), fleet.Manager,
            new ValbeLia.Compatibility.CoreCapabilityRegistry(NullLogger<ValbeLia.Compatibility.CoreCapabilityRegistry>.Instance),
            NullLogger<NetworkTopologyService>.Instance).BuildAsync(1, true, CancellationToken.None))!;

        Assert.Equal([true, true], topology.Cores.Select(c => c.Online));
        Assert.Single(topology.Edges, e => e.Kind == NetworkEdgeKind.MeshLink);
        var flow = Assert.Single(topology.Edges, e => e.Kind == NetworkEdgeKind.Stream);
        Assert.Equal((1L, 2L, "Program"), (flow.FromInstanceId!.Value, flow.ToInstanceId!.Value, flow.Name));
    }

    // A core gets the roles of its junction and the panel users linked to it, and no one linked
    // only to another core; what it holds afterwards is read back over gRPC.
    [Fact]
    public async Task PanelUsersAndRolesOfACoreAreSyncedToIt()
    {
        await using var fleet = new Fleet();
        var context = await fleet.StartAsync(2);
        context.WebPanelRole.Add(new WebPanelRoleModel { Id = 5, AudioNetworkConfigurationModelId = 1, AtherInstanceAudioNetworkConfigurationModelId = 1, Name = "Crew" });
        foreach (var (name, junction) in new[] { ("anna", 1L), ("bob", 2L) })
        {
            var user = new PanelUserModel { Id = Guid.NewGuid(), Username = name, DisplayName = name, NeedsSetup = true };
            context.PanelUser.Add(user);
            var link = new ConfigurationPanelUserModel { AudioNetworkConfigurationModelId = 1, AtherInstanceAudioNetworkConfigurationModelId = junction, PanelUserId = user.Id };
            context.ConfigurationPanelUser.Add(link);
            await context.SaveChangesAsync();
            if (junction == 1) context.WebPanelUserRole.Add(new WebPanelUserRoleModel { ConfigurationPanelUserId = link.Id, WebPanelRoleId = 5 });
        }
        await context.SaveChangesAsync();

        var snapshot = await ValbeLia.Services.PanelUsers.PanelUserSnapshot.BuildAsync(fleet.Context(), 1);
        var core = fleet.Manager.GetClient(1)!.WebUsers;
        Task<WebPanelReconcileResult> Sync() => WebPanelCoreReconciler.Reconcile(new GrpcWebUserCore(core), snapshot.Roles,
            snapshot.Users.Select(u => new DesiredWebUser(u.UserId, u.RoleIds.ToList(), u.ForcedRoleId, u.AllowEmptyPassword,
                u.PasswordIsReset, u.DefaultRoleId, u.AuthSource)).ToList(), CancellationToken.None);
        var result = await Sync();

        Assert.True(result.Ok, string.Join("; ", result.Errors));
        var anna = Assert.Single((await core.GetUsers(CancellationToken.None)).Users);
        Assert.Equal(("anna", true), (anna.UserId, anna.PasswordIsReset));
        Assert.Equal([5u], anna.RoleIds);
        Assert.Equal("Crew", Assert.Single((await core.GetRoles(CancellationToken.None)).Roles).Name);

        // A user still awaiting a password is reset on the core again at the next sync.
        Assert.True((await Sync()).Ok);
        Assert.NotEqual(anna.ResetToken, Assert.Single((await core.GetUsers(CancellationToken.None)).Users).ResetToken);
    }

    // A remote mic kill of one panel user is sent to the core as a kill of that user, by the operator.
    [Fact]
    public async Task ARemoteMicKillOfAPanelUserReachesTheCore()
    {
        await using var fleet = new Fleet();
        var context = await fleet.StartAsync(1);
        var anna = new PanelUserModel { Id = Guid.NewGuid(), Username = "anna", DisplayName = "Anna" };
        context.PanelUser.Add(anna);
        await context.SaveChangesAsync();

        var (target, error) = await ValbeLia.Services.PanelUsers.RemoteMicKillCommand.BuildAsync(context,
            new RemoteMicKillRequestDto { Scope = RemoteMicKillScope.User, PanelUserId = anna.Id }, "operator");
        Assert.Null(error);
        await fleet.Manager.GetClient(1)!.WebUsers.RemoteMicKill(target!.Request, CancellationToken.None);

        var kill = Assert.Single(fleet.Cores[0].Services.GetRequiredService<CoreStandIn::CoreStandIn.CoreState>().RemoteMicKills);
        Assert.Equal(("anna", "Admin: operator"), (kill.WebUserId, kill.ByName));
        Assert.Equal("anna on all party lines", target.Description);
    }

    // Without a master licence that covers redundancy clusters, none is set up: the cores stay alone.
    [Fact]
    public async Task AnUnlicensedRedundancyClusterIsNotSetUp()
    {
        await using var fleet = new Fleet();
        var context = await fleet.StartAsync(2);
        context.RedundancyCluster.Add(new RedundancyClusterModel
            { Id = 1, AudioNetworkConfigurationModelId = 1, Name = "Pair", ActiveInstanceId = 1, StandbyInstanceId = 2, WitnessInstanceId = 0 });
        await context.SaveChangesAsync();

        var notes = await new RedundancyClusterService(fleet.Context(), fleet.Manager, NullLogger<RedundancyClusterService>.Instance).ApplyAsync(1);

        Assert.Contains("Pair: not set up, because the license covers 0 redundancy clusters and this configuration has 1", notes);
        Assert.Equal("ALONE", (await fleet.Manager.GetClient(2)!.Intermesh.GetFailoverStatus(CancellationToken.None)).Role);
    }

    [Fact]
    public async Task AWebPanelSwitchedOnServesTheCertificateGeneratedForIt()
    {
        await using var fleet = new Fleet();
        await fleet.StartAsync(1);
        var webPanels = new WebPanelService(fleet.Services.GetRequiredService<IServiceScopeFactory>(), fleet.Manager,
            NullLogger<WebPanelService>.Instance, new Microsoft.Extensions.Configuration.ConfigurationBuilder().Build());

        Assert.True((await webPanels.SetEnabledAsync(1, true, CancellationToken.None)).Success);
        Assert.Equal(WebPanelStateDto.NoTls, (await webPanels.GetAsync(1, CancellationToken.None)).Status!.State);
        Assert.True((await webPanels.GenerateCertificateAsync(1, new GenerateCertificatesDto { CommonName = "panel.local" }, CancellationToken.None)).Success);

        var panel = await webPanels.GetAsync(1, CancellationToken.None);
        Assert.Equal((true, WebPanelStateDto.Running), (panel.Settings!.Enabled == true, panel.Status!.State));
        Assert.Contains("panel.local", panel.Status.Certificate!.Certificate!.Subject);
    }
}
