using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;

namespace ValbeLia.Tests;

// Which audio channels a disabled configuration item takes out of routing (and of the load).
public class ConfigurationDisabledItemsTests
{
    /// <summary>
    /// Only the session, type and junction feed the rule; the label just makes a failing assertion
    /// readable.
    /// </summary>
    private static AudioEntityModel Entity(long junction, EntityType type, uint session) => new()
    {
        AtherInstanceAudioNetworkConfigurationModelId = junction,
        Label = $"{type} {session}",
        EntityType = type,
        SessionId = session,
        AudioDirection = AudioDirection.Unassigned,
    };

    [Fact]
    public async Task DisabledStreamAndClusterLineMarkTheirChannels()
    {
        // A ":memory:" SQLite database lives only as long as its connection, so the connection is
        // opened before the schema is made and stays open for the rest of the test.
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=:memory:").Options;
        await using var context = new AppDbContext(options, NullLogger<AppDbContext>.Instance);
        await context.Database.OpenConnectionAsync();
        await context.Database.EnsureCreatedAsync();
        // Only the rows the rule reads are written; their owners are left out.
        await context.Database.ExecuteSqlRawAsync("PRAGMA foreign_keys = OFF");

        context.OutboundStream.Add(new OutboundStreamModel
        {
            Id = null, AtherInstanceAudioNetworkConfigurationModelId = 1, Codec = "L24", StreamName = "Out",
            SampleRate = 48000, PacketTimeMicroseconds = 1000, SessionId = 7, SessionVersion = 1, Enabled = false,
        });
        context.PartyLine.Add(new PartyLineModel { Id = 5, Label = "Line", Enabled = false, IntrameshClusterModelId = 3 });
        await context.SaveChangesAsync();

        var entities = new List<AudioEntityModel>
        {
            Entity(1, EntityType.OutboundChannel, 7),
            Entity(1, EntityType.InboundChannel, 7),
            Entity(2, EntityType.OutboundChannel, 7),
            Entity(2, EntityType.PartyLine, 5),
        };
        context.AudioEntity.AddRange(entities);
        await context.SaveChangesAsync();

        await DisabledConfigurationItems.MarkAsync(context, entities);

        Assert.Equal([true, false, false, true], entities.Select(e => e.OwnerDisabled));
    }
}
