extern alias CoreStandIn;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Drift;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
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
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=:memory:").Options;
        await using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
        await context.Database.OpenConnectionAsync();
        await context.Database.EnsureCreatedAsync();

        var instance = new AtherInstanceModel
        {
            Id = null, Name = "Core", GrpcUri = $"http://127.0.0.1:{port}", InstanceType = default, PtpInterfaceAddress = "",
            AudioInterfaceAddress = "", PtpDomain = 0, SyncInterval = 0, AudioRecordingLength = 60, AudioRecordingFilePathTemplate = "",
            MulticastTtl = 32, IgnoreMasterClock = true, RpcPort = port, WsPort = 0, HttpPort = 0, WebRtcUdpPort = 0, LogFile = "",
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
        var junctionId = junction.Id!.Value;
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

        var changed = FullConfigurationRequest.Parser.ParseFrom(junction.LastAppliedSnapshot);
        changed.OutboundStreams[0].StreamName = "Renamed on the core";
        Assert.Equal(SystemActionStatus.Success, await client.FullConfiguration(changed));
        var drifted = await Check();
        Assert.Equal((DriftState.Differs, 0, 1), (drifted.State, drifted.PendingChanges, drifted.CoreChanges));

        await AudioEngineGrpcClient.LoadConfigurationDetailed(context, junctionId, websockets, instance);
        Assert.Equal(DriftState.InSync, (await Check()).State);
    }
}
