using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Tests;

public class ConfigurationLoadTests
{
    // Two inbound streams of one core receiving one address and port are an error; once one moves
    // to another port that error is gone and nothing else changes.
    [Fact]
    public async Task TwoStreamsReceivingOneAddressAndPortAreAnErrorUntilOneMoves()
    {
        // The in-memory database exists only while this connection is open. Handing the open
        // connection to EF keeps it open across every context in the scope.
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        // These are the services the validation service depends on, licensing included, registered
        // without a running server.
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
        // The reference is kept so the port can be changed on the tracked row and saved back.
        var moved = Receive("B", 2);
        context.InboundStream.AddRange(Receive("A", 1), moved);
        await context.SaveChangesAsync();
        var validation = scope.ServiceProvider.GetRequiredService<ConfigurationValidationService>();
        // AddCoreAsync makes the only configuration in this database.
        var configurationId = context.AudioNetworkConfiguration.Single().Id!.Value;

        var clashing = await validation.ValidateAsync(configurationId);
        moved.RemoteAddressPort = 5006;
        await context.SaveChangesAsync();
        var mended = await validation.ValidateAsync(configurationId);

        // The clash is the one problem present before the move and gone after it. This relies on
        // problems comparing equal by value in Except.
        var clash = Assert.Single(clashing.Except(mended));
        Assert.Equal((ConfigurationProblemSeverity.Error, "A and B all receive 239.1.1.1:5004. The core can only start one of them."),
            (clash.Severity, clash.Message));
        // Moving the port created no new problem.
        Assert.Empty(mended.Except(clashing));
    }

    // A core (nothing but its gRPC address set) in a new configuration "Studio"; gives its junction.
    private static async Task<(AtherInstanceModel Instance, long JunctionId)> AddCoreAsync(AppDbContext context, string grpcUri)
    {
        // Only the gRPC address varies; the other fields are just filled to satisfy the model.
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
        // Saving first gives the core and the configuration their ids, which the junction needs.
        await context.SaveChangesAsync();
        var junction = new AtherInstanceAudioNetworkConfigurationModel
        {
            Id = null, AtherInstanceModelId = instance.Id!.Value, AudioNetworkConfigurationModelId = configuration.Id!.Value,
        };
        context.Add(junction);
        await context.SaveChangesAsync();
        return (instance, junction.Id!.Value);
    }
}
