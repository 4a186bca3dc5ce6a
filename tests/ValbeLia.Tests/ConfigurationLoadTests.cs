extern alias CoreStandIn;

using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Drift;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using AudioDirection = ValbeLia.Models.Enums.AudioDirection;
using EntityType = ValbeLia.Models.Enums.EntityType;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

public class ConfigurationLoadTests
{
    // A configuration loaded onto the stand-in core is held there; a change made on the core then
    // shows as drift, and a reload clears it.
    [Fact]
    public async Task LoadReachesTheCoreAndACoreChangeIsDriftUntilReloaded()
    {
        var port = GrpcCoreTests.FreeLoopbackPort();
        await using var core = CoreStandIn::CoreStandIn.StandInCore.Build(port);
        await core.StartAsync();
        await using var context = await NewDatabaseAsync();

        var (instance, junctionId) = await AddCoreAsync(context, $"http://127.0.0.1:{port}");
        context.OutboundStream.Add(new OutboundStreamModel
        {
            Id = null, AtherInstanceAudioNetworkConfigurationModelId = junctionId, Codec = "L24", StreamName = "Out",
            SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionId = 7, SessionVersion = 1, Enabled = true,
        });
        context.AudioEntity.AddRange(new uint[] { 1, 2 }.Select(i => new AudioEntityModel
        {
            AtherInstanceAudioNetworkConfigurationModelId = junctionId, Label = $"Out {i}",
            EntityType = EntityType.OutboundChannel, SessionId = 7, ChannelIndex = i, AudioDirection = AudioDirection.Outbound,
        }));
        await context.SaveChangesAsync();

        var websockets = new WebsocketsService();
        var load = await AudioEngineGrpcClient.LoadConfigurationDetailed(context, junctionId, websockets, instance);
        Assert.Equal(LoadConfigurationOutcome.Success, load.Outcome);
        using var client = new AudioEngineGrpcClient(1, instance.GrpcUri, websockets);
        var running = await client.GetFullConfiguration(CancellationToken.None);
        var stream = Assert.Single(running.OutboundStreams);
        Assert.Equal(("Out", 2, "Studio"), (stream.StreamName, stream.NumberOfChannels, running.ConfigurationName));

        var drift = new ConfigurationDriftService(null!, websockets);
        async Task<InstanceDriftSummary> Check() =>
            (await drift.ComputeAsync(context, instance.Id.Value, null, forceRefresh: true, CancellationToken.None)).Summary;
        Assert.Equal(DriftState.InSync, (await Check()).State);

        var changed = FullConfigurationRequest.Parser.ParseFrom((await context.AtherInstanceAudioNetworkConfiguration.FindAsync(junctionId))!.LastAppliedSnapshot);
        changed.OutboundStreams[0].StreamName = "Renamed on the core";
        Assert.Equal(SystemActionStatus.Success, await client.FullConfiguration(changed));
        var drifted = await Check();
        Assert.Equal((DriftState.Differs, 0, 1), (drifted.State, drifted.PendingChanges, drifted.CoreChanges));

        await AudioEngineGrpcClient.LoadConfigurationDetailed(context, junctionId, websockets, instance);
        Assert.Equal(DriftState.InSync, (await Check()).State);
    }

    // Two inbound streams of one core receiving one address and port are an error; once one moves
    // to another port that error is gone and nothing else changes.
    [Fact]
    public async Task TwoStreamsReceivingOneAddressAndPortAreAnErrorUntilOneMoves()
    {
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        var services = new ServiceCollection().AddLogging()
            .AddDbContext<AppDbContext>(o => o.UseSqlite(connection))
            .AddLicensing(new ConfigurationBuilder().Build())
            .AddSingleton<AtherInstanceManager>().AddSingleton<WebsocketsService>()
            .AddSingleton(new LicenseAllocationStateStore(Directory.CreateTempSubdirectory().FullName))
            .AddScoped<LicenseAllocationService>().AddScoped<LicenseProfileService>().AddScoped<ConfigurationValidationService>()
            .BuildServiceProvider();
        using var scope = services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        context.Database.EnsureCreated();
        var (_, junctionId) = await AddCoreAsync(context, "http://127.0.0.1:1");
        InboundStreamModel Receive(string name, long session) => new()
        {
            Id = null, AtherInstanceAudioNetworkConfigurationModelId = junctionId, RemoteAddress = "239.1.1.1", RemoteAddressPort = 5004,
            Codec = "L24", StreamName = name, SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionId = session, SessionVersion = 1, Enabled = true,
        };
        var moved = Receive("B", 2);
        context.InboundStream.AddRange(Receive("A", 1), moved);
        await context.SaveChangesAsync();
        var validation = scope.ServiceProvider.GetRequiredService<ConfigurationValidationService>();
        var configurationId = context.AudioNetworkConfiguration.Single().Id!.Value;

        var clashing = await validation.ValidateAsync(configurationId);
        moved.RemoteAddressPort = 5006;
        await context.SaveChangesAsync();
        var mended = await validation.ValidateAsync(configurationId);

        var clash = Assert.Single(clashing.Except(mended));
        Assert.Equal((ConfigurationProblemSeverity.Error, "A and B all receive 239.1.1.1:5004. The core can only start one of them."),
            (clash.Severity, clash.Message));
        Assert.Empty(mended.Except(clashing));
    }

    // A core (nothing but its gRPC address set) in a new configuration "Studio"; gives its junction.
    private static async Task<(AtherInstanceModel Instance, long JunctionId)> AddCoreAsync(AppDbContext context, string grpcUri)
    {
        var instance = new AtherInstanceModel
        {
            Id = null, Name = "Core", GrpcUri = grpcUri, InstanceType = default, PtpInterfaceAddress = "",
            AudioInterfaceAddress = "", PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 60, AudioRecordingFilePathTemplate = "",
            MulticastTtl = 32, IgnoreMasterClock = true, RpcPort = 50051, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "",
            LogLevel = 2, AudioProvider = "", AudioDriftPackets = 0, InboundJitterMs = 10, OutboundJitterMs = 10,
            SdpAddress = "239.255.255.255", SdpPort = 9875,
        };
        var configuration = new AudioNetworkConfigurationModel { Id = null, Name = "Studio" };
        context.AddRange(instance, configuration);
        await context.SaveChangesAsync();
        var junction = new AtherInstanceAudioNetworkConfigurationModel
        {
            Id = null, AtherInstanceModelId = instance.Id!.Value, AudioNetworkConfigurationModelId = configuration.Id!.Value,
        };
        context.Add(junction);
        await context.SaveChangesAsync();
        return (instance, junction.Id!.Value);
    }

    private static async Task<AppDbContext> NewDatabaseAsync()
    {
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=:memory:").Options;
        var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
        await context.Database.OpenConnectionAsync();
        await context.Database.EnsureCreatedAsync();
        return context;
    }
}
