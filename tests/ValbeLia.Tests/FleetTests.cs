extern alias CoreStandIn;

using System.Threading.Channels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.ChannelModels;
using ValbeLia.Compatibility;
using ValbeLia.Drift;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Versioning;
using ValbeLia.WebServer.Controllers;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

public class FleetTests
{
    // The capability check reads what the stand-in core serves through reflection; a core where
    // nothing listens gives a report without reflection that claims no support.
    [Fact]
    public async Task CapabilityCheckReadsWhatTheCoreServes()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        var registry = new CoreCapabilityRegistry(NullLogger<CoreCapabilityRegistry>.Instance);
        using var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{port}", new WebsocketsService());

        var report = await registry.RefreshAsync(1, client.Channel, CancellationToken.None);

        Assert.True(report.ReflectionAvailable, report.Error);
        Assert.True(report.Supports("audio_worker.SystemService/GetHeartbeatStream"));
        Assert.False(report.Supports("audio_worker.SystemService/NoSuchRpc"));
        Assert.Empty(report.Unsupported);
        Assert.Same(report, registry.Get(1));

        using var nowhere = new AudioEngineGrpcClient(2, $"http://127.0.0.1:{GrpcCoreTests.FreeLoopbackPort()}", new WebsocketsService());
        var offline = await registry.RefreshAsync(2, nowhere.Channel, CancellationToken.None);
        Assert.False(offline.ReflectionAvailable);
        Assert.NotNull(offline.Error);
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

    // An allowed grant gets a key created on the core and stored; once the grant is withdrawn the
    // key is revoked on the core and forgotten here. An offline core is reported unreachable.
    [Fact]
    public async Task SyncCreatesAndRevokesCredentialKeysOnTheCore()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        // API keys are stored encrypted, as the program does with its data folder's key ring.
        SecretColumns.Cipher ??= new Security.DataProtectionSecretCipher(Directory.CreateTempSubdirectory().FullName);
        using var connection = new SqliteConnection("Data Source=:memory:;Foreign Keys=False");
        connection.Open();
        var services = new ServiceCollection().AddLogging()
            .AddDbContext<AppDbContext>(o => o.UseSqlite(connection))
            .BuildServiceProvider();
        long credentialId;
        using (var scope = services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            context.Database.EnsureCreated();
            var credential = new GrpcCredentialModel { OwnerName = "operator" };
            context.GrpcCredential.Add(credential);
            await context.SaveChangesAsync();
            credentialId = credential.Id!.Value;
            context.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel { GrpcCredentialModelId = credentialId, AtherInstanceModelId = 1 });
            await context.SaveChangesAsync();
        }
        var manager = new AtherInstanceManager(NullLogger<AtherInstanceManager>.Instance);
        var client = new AudioEngineGrpcClient(1, $"http://127.0.0.1:{port}", new WebsocketsService());
        manager.AddClient(1, client);
        var provisioner = new GrpcCredentialProvisioner(services.GetRequiredService<IServiceScopeFactory>(), manager,
            NullLogger<GrpcCredentialProvisioner>.Instance);

        Assert.False((await provisioner.SyncInstanceAsync(1)).Reachable);
        client.SetAlive(true);

        var created = await provisioner.SyncInstanceAsync(1);
        Assert.Equal((true, 1, 0, 0), (created.Reachable, created.Provisioned, created.Revoked, created.Failed));
        var onCore = Assert.Single(await client.ListApiKeys());
        using (var scope = services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var access = await context.GrpcCredentialAccess.SingleAsync();
            Assert.Equal(onCore.Id, access.ApiKeyId);
            Assert.NotNull(access.ApiKey);
            access.Allowed = false;
            await context.SaveChangesAsync();
        }

        var revoked = await provisioner.SyncInstanceAsync(1);
        Assert.Equal((1, 0), (revoked.Revoked, revoked.Failed));
        Assert.Empty(await client.ListApiKeys());
        manager.ClearClients();
    }

    // A core registered by its gRPC address is stored with the settings read from it and handed to
    // the worker, which connects it and follows its PTP status, and a restart asked of it reaches it; one registered where
    // nothing listens stays offline until a core is started there and a recheck is asked for.
    [Fact]
    public async Task RegisteredCoreIsConnectedAndRestartedAndAnOfflineOneOnRecheck()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        var laterPort = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        SecretColumns.Cipher ??= new Security.DataProtectionSecretCipher(Directory.CreateTempSubdirectory().FullName);
        using var connection = new SqliteConnection("Data Source=:memory:;Foreign Keys=False");
        connection.Open();
        var requests = Channel.CreateUnbounded<AtherInstanceControllerToGrpcWorker>();
        // The services the fleet's controller and worker take, registered as ServiceRegistration does.
        await using var services = new ServiceCollection().AddLogging()
            .AddDbContext<AppDbContext>(o => o.UseSqlite(connection))
            .AddSingleton(requests.Reader).AddSingleton(requests.Writer)
            .AddSingleton<WebsocketsService>().AddSingleton(sp => new PtpModel(sp.GetRequiredService<WebsocketsService>()) { Synced = true })
            .AddSingleton<SystemEventMonitor>().AddSingleton<GrpcWorker>().AddSingleton<QuameniaInstanceMdnsScanService>()
            .AddSingleton<AtherInstanceManager>().AddSingleton<CoreCapabilityRegistry>().AddSingleton<ConfigurationDriftService>()
            .AddSingleton<GrpcCredentialProvisioner>().AddSingleton<CoreCertificateService>()
            .AddSingleton(sp => new AdminIdentityService(sp.GetRequiredService<IServiceScopeFactory>(), () => null!, NullLogger<AdminIdentityService>.Instance))
            .AddSingleton<CoreControllerService>().AddSingleton<CoreAccessMonitor>().AddSingleton<AdminDirectoryService>()
            .AddSingleton<LiveStreamViewers>().AddSingleton<InstanceInventoryRefresher>()
            .AddSingleton<IFailoverStatusSource, FailoverStatusSource>().AddSingleton(TimeProvider.System).AddScoped<ActiveCoreResolver>()
            .BuildServiceProvider();
        using (var scope = services.CreateScope())
            scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
        var worker = services.GetRequiredService<GrpcWorker>();
        await worker.StartAsync(CancellationToken.None);
        var manager = services.GetRequiredService<AtherInstanceManager>();

        async Task<(long Id, bool Retrieved)> Register(int corePort)
        {
            using var scope = services.CreateScope();
            var controller = ActivatorUtilities.CreateInstance<AtherInstanceController>(scope.ServiceProvider);
            var created = Assert.IsType<CreatedAtActionResult>((await controller.PostItem(
                new AtherInstanceModel
                {
                    Id = null, Name = $"Core {corePort}", GrpcUri = $"http://127.0.0.1:{corePort}", InstanceType = default, PtpInterfaceAddress = "",
                    AudioInterfaceAddress = "", PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 60, AudioRecordingFilePathTemplate = "",
                    MulticastTtl = 32, IgnoreMasterClock = true, RpcPort = corePort, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "",
                    LogLevel = 2, AudioProvider = "", AudioDriftPackets = 0, InboundJitterMs = 10, OutboundJitterMs = 10,
                    SdpAddress = "239.255.255.255", SdpPort = 9875,
                })).Result);
            var body = Assert.IsType<InstancePostItemResponseDto>(created.Value);
            return (body.Instance.Id!.Value, body.RetrievedSettingsFromInstance);
        }
        // The worker connects in the background: wait up to ten seconds for what it is to bring.
        static async Task<bool> Soon(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(100);
            return condition();
        }

        var online = await Register(port);
        Assert.True(online.Retrieved);
        Assert.True(await Soon(() => manager.GetClient(online.Id)?.IsAlive == true));
        Assert.True(await Soon(() => services.GetRequiredService<CoreCapabilityRegistry>().Get(online.Id)?.ReflectionAvailable == true));
        Assert.True(manager.GetClient(online.Id)!.LastHeartbeat > DateTime.MinValue);
        Assert.False(string.IsNullOrEmpty(manager.GetAssessment(online.Id)?.ReportedCoreVersion));
        // The inventory refresh stores the network interfaces the core reports (this machine's).
        Assert.True(await Soon(() =>
        {
            using var scope = services.CreateScope();
            return scope.ServiceProvider.GetRequiredService<AppDbContext>().AtherInstanceNetworkInterface.Any(n => n.AtherInstanceModelId == online.Id);
        }));
        // The core's PTP status is followed: the stand-in follows no clock, so PTP status reads unsynced.
        Assert.True(await Soon(() => manager.GetAllPtpStates().ContainsKey(online.Id)));
        Assert.False(manager.GetAllPtpStates()[online.Id].Synced);
        Assert.False(services.GetRequiredService<PtpModel>().Synced);

        using (var scope = services.CreateScope())
        {
            var restart = await ActivatorUtilities.CreateInstance<AtherInstanceController>(scope.ServiceProvider)
                .RestartCore(online.Id, new RestartCoreDto { Reason = "maintenance window" }, CancellationToken.None);
            Assert.True(restart.Value?.Success, restart.Value?.Error);
        }
        Assert.Equal(["maintenance window"], core.Services.GetRequiredService<CoreStandIn::CoreStandIn.CoreState>().Restarts);

        var offline = await Register(laterPort);
        Assert.False(offline.Retrieved);
        Assert.True(await Soon(() => manager.GetClient(offline.Id) != null));
        Assert.False(manager.GetClient(offline.Id)!.IsAlive);
        await using var later = CoreStandIn::CoreStandIn.StandInCore.Build(laterPort);
        await later.StartAsync();
        using (var scope = services.CreateScope())
            await ActivatorUtilities.CreateInstance<AtherInstanceController>(scope.ServiceProvider).ForceHeartbeatRecheck();
        Assert.True(manager.GetClient(offline.Id)?.IsAlive);

        await worker.StopAsync(CancellationToken.None);
    }
}
