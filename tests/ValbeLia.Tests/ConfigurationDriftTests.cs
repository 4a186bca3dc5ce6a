using ValbeLia.Drift;
using ValbeLia.Protos;

namespace ValbeLia.Tests;

// The drift comparison: what this server holds, what the core reports and what was last loaded.
public class ConfigurationDriftTests
{
    private static InboundAudioStream Stream(uint sessionId, string name, int channels) =>
        new() { SessionId = sessionId, StreamName = name, NumberOfChannels = channels };

    private static FullConfigurationRequest Admin(params InboundAudioStream[] streams)
    {
        var request = new FullConfigurationRequest();
        request.InboundStreams.AddRange(streams);
        return request;
    }

    private static GetFullConfigurationResponse Core(params InboundAudioStream[] streams)
    {
        var response = new GetFullConfigurationResponse();
        response.InboundStreams.AddRange(streams);
        return response;
    }

    [Fact]
    public void SameStreamOnBothSidesIsNoChange()
    {
        // Arguments are what this server holds, what the core reports, the last load, and which
        // sections the core has; all three sides agree here.
        var diff = ConfigurationDiff.Compare(Admin(Stream(1, "A", 2)), Core(Stream(1, "A", 2)), Admin(Stream(1, "A", 2)), _ => true);

        Assert.Empty(diff.Changes);
    }

    [Fact]
    public void ChangeMadeOnCoreAfterLoadIsACoreChange()
    {
        var loaded = Admin(Stream(1, "A", 2));
        // The last load equals what this server holds, so the difference came from the core: it is
        // counted as a core change, not as pending.
        var diff = ConfigurationDiff.Compare(loaded, Core(Stream(1, "A", 4)), loaded, _ => true);

        var change = Assert.Single(diff.Changes);
        Assert.Equal(ConfigurationChangeKind.ChangedOnCore, change.Kind);
        Assert.Equal(0, diff.PendingCount);
        Assert.Equal(1, diff.CoreChangeCount);
        Assert.Contains(change.Fields, f => f.Field.Contains("number_of_channels") && f.Admin == "2" && f.Core == "4");
    }

    [Fact]
    public void ChangeMadeHereSinceLoadIsPending()
    {
        // The core still matches the last load, so the rename was made here and is waiting to be
        // loaded.
        var diff = ConfigurationDiff.Compare(Admin(Stream(1, "B", 2)), Core(Stream(1, "A", 2)), Admin(Stream(1, "A", 2)), _ => true);

        var change = Assert.Single(diff.Changes);
        Assert.Equal(ConfigurationChangeKind.Changed, change.Kind);
        Assert.False(change.AlsoChangedOnCore);
        Assert.Equal(1, diff.PendingCount);
    }

    [Fact]
    public void OneSidedItemsAreToldApartByTheLastLoad()
    {
        // 1 was loaded and dropped on the core, 2 was made here since, 3 was made on the core, 4 was loaded and dropped here.
        var loaded = Admin(Stream(1, "A", 2), Stream(4, "D", 2));
        // Without a last load, these four one-sided items could not be told apart by direction.
        var diff = ConfigurationDiff.Compare(Admin(Stream(1, "A", 2), Stream(2, "B", 2)), Core(Stream(3, "C", 2), Stream(4, "D", 2)), loaded, _ => true);

        Assert.Equal([ConfigurationChangeKind.RemovedOnCore, ConfigurationChangeKind.Added, ConfigurationChangeKind.AddedOnCore, ConfigurationChangeKind.Removed],
            diff.Changes.Select(c => c.Kind));
        // Only the two changes made on this side (added 2, removed 4) are pending; the two made on
        // the core are not.
        Assert.Equal(2, diff.PendingCount);
    }

    [Fact]
    public void SectionTheCoreLacksIsSkipped()
    {
        // There is no last load, and the predicate says the core has no inbound streams section,
        // so nothing there can be compared.
        var diff = ConfigurationDiff.Compare(Admin(Stream(1, "A", 2)), Core(), null,
            name => !name.EndsWith(".inbound_streams", StringComparison.Ordinal));

        Assert.Empty(diff.Changes);
        // A skipped section is reported by its display name, not by its field name.
        Assert.Contains("Inbound streams", diff.SkippedSections);
    }
}
