using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Configuration;

namespace ValbeLia.Tests;

public class SqliteMigrationTests
{
    // An empty SQLite file is migrated with the options and migrations assembly the program uses.
    // It must then match the model, answer a query on every entity set, and hold admin/admin in
    // the Administrators group.
    [Fact]
    public void FreshSqliteDatabaseMigratesToTheModel()
    {
        var file = Path.Combine(Path.GetTempPath(), $"sqlite-migration-{Guid.NewGuid():N}.db");
        var options = new DbContextOptionsBuilder<AppDbContext>()
            .UseSqlite($"Data Source={file};Pooling=False", b => b.MigrationsAssembly(DatabaseMigrationAssemblies.Sqlite))
            .Options;
        try
        {
            using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
            context.Database.Migrate();

            MigratedDatabase.AssertReachesModel(context);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // A database at the migration before ReworkingSystem holds two instances in one network
    // configuration; B's audio configuration was made first, and a tone channel and an output
    // device sit on A's. Migrated, both rows must still be there and belong to A's link row.
    [Fact]
    public void ItemsKeepTheirInstanceThroughReworkingSystem()
    {
        var file = Path.Combine(Path.GetTempPath(), $"sqlite-migration-{Guid.NewGuid():N}.db");
        var options = new DbContextOptionsBuilder<AppDbContext>()
            .UseSqlite($"Data Source={file};Pooling=False", b => b.MigrationsAssembly(DatabaseMigrationAssemblies.Sqlite))
            .Options;
        try
        {
            using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
            context.GetService<IMigrator>().Migrate("20250531232758_ChangedAudioAssociationLogic");
            context.Database.ExecuteSqlRaw(
                "INSERT INTO \"AudioNetworkConfiguration\" (\"Id\", \"Name\", \"IntrameshEnabled\") VALUES (1, 'Net', 0); " +
                "INSERT INTO \"AtherInstance\" (\"Id\", \"Name\", \"PtpInterfaceAddress\", \"AudioInterfaceAddress\", \"PtpDomain\", \"SyncInterval\", " +
                "\"AudioRecordingLength\", \"AudioRecordingFilePathTemplate\", \"InstanceType\", \"MulticastTtl\", \"RpcPort\", \"LogFile\", \"LogLevel\", " +
                "\"IgnoreMasterClock\", \"AudioProvider\", \"AudioDriftPackets\", \"InboundJitterMs\", \"OutboundJitterMs\", \"SdpAddress\", \"SdpPort\", " +
                "\"GrpcUri\", \"AudioNetworkConfigurationModelId1\") VALUES " +
                "(1, 'A', '', '', 0, 0, 0, '', 0, 0, 0, '', 0, 0, '', 0, 0, 0, '', 0, 'http://a', 1), " +
                "(2, 'B', '', '', 0, 0, 0, '', 0, 0, 0, '', 0, 0, '', 0, 0, 0, '', 0, 'http://b', 1); " +
                "INSERT INTO \"AudioConfiguration\" (\"Id\", \"AtherInstanceModelId\", \"Name\", \"FirstChannel\") VALUES (1, 2, 'B', 0), (2, 1, 'A', 0); " +
                "INSERT INTO \"ToneChannel\" (\"SessionId\", \"StreamName\", \"Frequency\", \"Gain\", \"SampleRate\", \"Shape\", " +
                "\"AudioConfigurationModelId\", \"Enabled\") VALUES (1, 'Tone', 1000, 0, 48000, 0, 2, 1); " +
                "INSERT INTO \"OutputDeviceAudio\" (\"AudioConfigurationModelId\", \"DeviceId\", \"SampleRate\", \"SessionId\") VALUES (2, 1, 48000, 1);");

            context.Database.Migrate();

            var links = context.AtherInstanceAudioNetworkConfiguration.ToDictionary(l => l.Id!.Value, l => l.AtherInstanceModelId);
            Assert.Equal(1L, links[context.ToneChannel.Single().AtherInstanceAudioNetworkConfigurationModelId]);
            Assert.Equal(1L, links[context.OutputDeviceAudio.Single().AtherInstanceAudioNetworkConfigurationModelId]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
