using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.DesignTime;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.WebServer.Controllers;

namespace ValbeLia.Tests;

// The rules the audio entity, party line and stream controllers rest on: which item owns which
// channel rows of a junction (core × configuration), and which party lines a junction sees.
public class EntitiesRulesTests : IDisposable
{
    private readonly AppDbContext _context;

    public EntitiesRulesTests()
    {
        // Both variables are set before the factory runs, so the context it builds points at a
        // private in-memory SQLite database.
        Environment.SetEnvironmentVariable("DATABASE_PROVIDER", null);
        Environment.SetEnvironmentVariable("DOTNET_CONNECTION_STRING", "Data Source=:memory:");
        _context = new AppDbContextFactory().CreateDbContext([]);
        // An in-memory SQLite database lives only while its connection is open. Opening it here
        // keeps the schema and rows alive for the whole test.
        _context.Database.OpenConnection();
        _context.Database.EnsureCreated();
        // Cores and configurations are left out: the rules only read the junction rows.
        _context.Database.ExecuteSqlRaw("PRAGMA foreign_keys = OFF");
        // Junctions 1 and 2 put cores 10 and 20 on configuration 100. Junction 3 puts core 30 on
        // configuration 200. The party line test depends on this split.
        _context.AtherInstanceAudioNetworkConfiguration.AddRange(
            new AtherInstanceAudioNetworkConfigurationModel { Id = 1, AtherInstanceModelId = 10, AudioNetworkConfigurationModelId = 100 },
            new AtherInstanceAudioNetworkConfigurationModel { Id = 2, AtherInstanceModelId = 20, AudioNetworkConfigurationModelId = 100 },
            new AtherInstanceAudioNetworkConfigurationModel { Id = 3, AtherInstanceModelId = 30, AudioNetworkConfigurationModelId = 200 });
        _context.SaveChanges();
    }

    public void Dispose() => _context.Dispose();

    /// <summary>
    /// Id is null so the database assigns it. The row is saved at once so it is stored before any
    /// ownership lookup runs.
    /// </summary>
    private void AddInboundStream(long junctionId, long sessionId, string name)
    {
        _context.InboundStream.Add(new InboundStreamModel
        {
            Id = null, AtherInstanceAudioNetworkConfigurationModelId = junctionId, RemoteAddress = "239.1.1.1",
            RemoteAddressPort = 5004, Codec = "L24", StreamName = name, SampleRate = 48000,
            PacketTimeMicroseconds = 1000, SessionId = sessionId, SessionVersion = 1,
        });
        _context.SaveChanges();
    }

    [Fact]
    public async Task ChannelSetOfAnInboundStreamGrowsShrinksAndTakesDefaultLabels()
    {
        AddInboundStream(1, 7, "Mic");
        // The owner key is (junction, entity type, session id). Changing any one of them finds
        // nothing.
        var key = new AudioEntityOwnerKey(1, EntityType.InboundChannel, 7);

        var owner = await AudioEntityOwnership.FindAsync(_context, key);
        Assert.NotNull(owner);
        Assert.Equal("InboundStreams_Write", owner.WritePolicy);

        // A blank label takes the default "{stream name} - Channel {n}", with n counted from 1.
        // Index 1 becomes "Mic - Channel 2".
        var channels = await AudioEntityOwnership.SetChannelsAsync(_context, owner, ["Left", " ", "Right"]);
        Assert.Equal(["Left", "Mic - Channel 2", "Right"], channels.Select(c => c.Label));
        Assert.All(channels, c => Assert.Equal(AudioDirection.Inbound, c.AudioDirection));

        // A shorter list drops the extra rows. Three channels become one, and the one kept has
        // index 0.
        await AudioEntityOwnership.SetChannelsAsync(_context, owner, ["Mono"]);
        var stored = await AudioEntityOwnership.EntitiesOf(_context, key).ToListAsync();
        Assert.Equal("Mono", Assert.Single(stored).Label);
        Assert.Equal(0u, stored[0].ChannelIndex);
    }

    [Fact]
    public async Task NothingOwnsTheChannelsOfAStreamOnAnotherJunctionOrSession()
    {
        AddInboundStream(1, 7, "Mic");

        Assert.Null(await AudioEntityOwnership.FindAsync(_context, new AudioEntityOwnerKey(2, EntityType.InboundChannel, 7)));
        Assert.Null(await AudioEntityOwnership.FindAsync(_context, new AudioEntityOwnerKey(1, EntityType.InboundChannel, 8)));
        Assert.Null(await AudioEntityOwnership.FindAsync(_context, new AudioEntityOwnerKey(1, EntityType.OutboundChannel, 7)));
    }

    [Fact]
    public async Task ChannelsFollowAStreamToItsNewSessionAndOrphansAreRepaired()
    {
        AddInboundStream(1, 7, "Mic");
        var before = new AudioEntityOwnerKey(1, EntityType.InboundChannel, 7);
        var owner = (await AudioEntityOwnership.FindAsync(_context, before))!;
        await AudioEntityOwnership.SetChannelsAsync(_context, owner, ["A", "B"]);

        var after = new AudioEntityOwnerKey(1, EntityType.InboundChannel, 9);
        // FollowAsync only stages the move, and the save on the next line writes it.
        await AudioEntityOwnership.FollowAsync(_context, before, after);
        await _context.SaveChangesAsync();
        Assert.Equal(2, await AudioEntityOwnership.EntitiesOf(_context, after).CountAsync());
        Assert.Empty(await AudioEntityOwnership.EntitiesOf(_context, before).ToListAsync());

        // The stream row still says session 7, so the moved rows are orphans until it is saved.
        var check = await AudioEntityOwnership.CheckAsync(_context, 1);
        Assert.Equal(2, check.Orphans.Count);
        // The first count matches the two orphans found above. After the repair, no rows are left
        // under the new key.
        Assert.Equal((2, 0), await AudioEntityOwnership.RepairAsync(_context));
        Assert.Empty(await AudioEntityOwnership.EntitiesOf(_context, after).ToListAsync());
    }

    [Fact]
    public async Task AClusterPartyLineIsSeenByTheJunctionsOfItsMemberCoresOnItsConfiguration()
    {
        // Cluster 5 runs on configuration 100, and its members are core 10 (junction 1) and core
        // 30 (junction 3, on configuration 200).
        _context.IntrameshCluster.Add(new IntrameshClusterModel { Id = 5, AudioNetworkConfigurationModelId = 100, Name = "Mesh" });
        _context.IntrameshClusterMember.AddRange(
            new IntrameshClusterMemberModel { Id = null, IntrameshClusterModelId = 5, AtherInstanceModelId = 10 },
            new IntrameshClusterMemberModel { Id = null, IntrameshClusterModelId = 5, AtherInstanceModelId = 30 });
        var meshLine = new PartyLineModel { Label = "Mesh line", IntrameshClusterModelId = 5 };
        var localLine = new PartyLineModel { Label = "Local line", AtherInstanceAudioNetworkConfigurationModelId = 2 };
        _context.PartyLine.AddRange(meshLine, localLine);
        await _context.SaveChangesAsync();

        Assert.Equal(["Mesh line"], await PartyLineScope.ForJunction(_context, 1).Select(l => l.Label).ToListAsync());
        // Core 20 is not a cluster member, so junction 2 sees only the line bound directly to it.
        Assert.Equal(["Local line"], await PartyLineScope.ForJunction(_context, 2).Select(l => l.Label).ToListAsync());
        // Core 30 is a member, but its junction 3 runs another configuration.
        Assert.Empty(await PartyLineScope.ForJunction(_context, 3).ToListAsync());
        // Only junction 1 counts, because core 30's junction runs configuration 200.
        Assert.Equal([1L], await PartyLineScope.JunctionsOfAsync(_context, meshLine));
    }
    [Fact]
    public void APartyLineTranscribesOnTheCoreOnlyWithARealModelAndNormalisedSettings()
    {
        var dto = new PartyLineTranscriptionDto
        {
            Enabled = true, ModelId = " ../escape ", Language = "en", SaveToDisk = true,
            FileFormats = [2, 1, 2], Hotwords = [" cue ", "go"],
        };
        // This model id is refused with the message below. The plain id set next passes.
        Assert.Equal("Choose a real-time speech model for the party line.", PartyLineTranscriptionMapping.Problem(dto));

        dto.ModelId = "streaming-en.v1";
        Assert.Null(PartyLineTranscriptionMapping.Problem(dto));
        var line = new PartyLineModel { Label = "Line" };
        PartyLineTranscriptionMapping.Apply(dto, line);

        var proto = PartyLineTranscriptionMapping.ToProto(line)!;
        Assert.Equal("streaming-en.v1", proto.ModelId);
        // The formats [2, 1, 2] lose the duplicate and come out in ascending order. The hotwords
        // are trimmed.
        Assert.Equal(2, proto.Formats.Count);
        Assert.True(proto.Formats[0] < proto.Formats[1]);
        Assert.Equal(["cue", "go"], proto.Hotwords);

        // With transcription off, no settings are produced for the core.
        line.TranscriptionEnabled = false;
        Assert.Null(PartyLineTranscriptionMapping.ToProto(line));
    }

    [Fact]
    public async Task AVideoRecordingIsSavedNormalisedAndRefusedForAWrongContainerOrATakenSession()
    {
        var controller = new VideoRecordingController(_context);
        // The codec is nullable here so that a recording without a codec can be posted.
        VideoRecordingModel Recording(string container, string? codec) => new()
        {
            Id = null, AtherInstanceAudioNetworkConfigurationModelId = 1, SessionId = 9, RecordingName = " Stage ",
            SourceSessionId = 4, Container = container, Codec = codec!,
        };

        var refused = Assert.IsType<BadRequestObjectResult>((await controller.PostItem(Recording("mp4", "vp9"))).Result);
        Assert.Equal("MP4 files hold H.264, H.265 or AV1. Choose WebM or MKV for VP8 or VP9.", refused.Value);

        Assert.IsType<CreatedAtActionResult>((await controller.PostItem(Recording("mp4", "h264"))).Result);
        var saved = await _context.VideoRecording.SingleAsync();
        // The name is trimmed, and the container and codec come back in enum casing ("mp4" becomes
        // "Mp4", "h264" becomes "H264").
        Assert.Equal(("Stage", "Mp4", "H264"), (saved.RecordingName, saved.Container, saved.Codec));

        // Session 9 is already used by the recording saved above on the same junction, and that is
        // the refusal reported.
        var taken = Assert.IsType<BadRequestObjectResult>((await controller.PostItem(Recording("Mkv", null))).Result);
        Assert.Equal("Session id 9 is already used by another video recording on this core.", taken.Value);
    }
}
