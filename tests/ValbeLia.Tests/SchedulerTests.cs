using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler;

namespace ValbeLia.Tests;

// The scheduler's rules that the event jobs rest on: where an event's port block goes on a core,
// which peer index a new core of the mesh gets, and which party line a feed is published on.
public class SchedulerTests
{
    [Fact]
    public void PortBlockGoesInTheFirstGapThatHoldsIt()
    {
        SchedulerPortBlock[] taken = [new(5064, 32), new(5000, 32), new(5140, 32)];

        // 5032-5063 is free and exactly one block wide; 5096-5139 would also hold it.
        Assert.Equal(5032, SchedulerPortAllocator.Allocate(5000, 5199, 32, taken));
        // A 40-port block does not fit in that gap, so it goes after the second block.
        Assert.Equal(5096, SchedulerPortAllocator.Allocate(5000, 5199, 40, taken));
        // No room is left for a block that would cross the end of the range.
        Assert.Null(SchedulerPortAllocator.Allocate(5000, 5199, 64, taken));
    }

    [Fact]
    public void NewCoreGetsTheLowestFreePeerIndex()
    {
        Assert.Equal(0, SchedulerPeerIndexAllocator.NextFree([]));
        Assert.Equal(2, SchedulerPeerIndexAllocator.NextFree([3, 0, 1]));
    }

    [Fact]
    public void FeedIsPublishedOnItsPartyLineOrItsHiddenLine()
    {
        SchedulerEventFeedModel Feed(string? partyLineKey, int? portSlot) => new()
        {
            SchedulerEventModelId = 1,
            FeedKey = "f-1",
            PublisherSchedulerParticipantModelId = 1,
            Label = "feed",
            OrderIndex = 0,
            PartyLineKey = partyLineKey,
            PortSlot = portSlot
        };

        Assert.Equal("pl-1", SchedulerRouting.LineOf(Feed("pl-1", 3)));
        Assert.Equal(SchedulerRouting.HiddenLineKeyPrefix + "f-1", SchedulerRouting.LineOf(Feed(null, 3)));
        Assert.Null(SchedulerRouting.LineOf(Feed(null, null)));
    }

    [Fact]
    public void DuplexStreamIsRoutedAsItsInboundAndOutboundHalves()
    {
        Assert.Equal(
            [(EntityType.InboundChannel, true, false), (EntityType.OutboundChannel, false, true)],
            SchedulerPairing.ExpandDuplex(EntityType.DuplexStream, true, true).ToList());
        Assert.Equal(
            [(EntityType.PartyLine, true, true)],
            SchedulerPairing.ExpandDuplex(EntityType.PartyLine, true, true).ToList());
    }
}
