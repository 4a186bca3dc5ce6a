using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventService
{
    /// <summary>
    /// Books the given sites of the local participant into the event. Every selected site needs
    /// an ather-core, because that core is what carries the audio peers send it.
    /// </summary>
    private async Task<SchedulerEventResult> AddParticipantSitesAsync(
        SchedulerEventModel schedulerEvent,
        SchedulerEventParticipantModel eventParticipant,
        SchedulerParticipantModel localParticipant,
        IReadOnlyList<long> siteIds,
        IReadOnlyDictionary<long, int>? keptPortBases,
        CancellationToken cancellationToken)
    {
        var blockSize = SchedulerPortMath.BlockSize(schedulerEvent.ReservedPortSlots);
        var booked = new List<(SchedulerSiteModel Site, AtherInstanceModel Core, SchedulerAudioAddress Address)>();

        // Distinct makes a repeated site id book once, so the event never gets two rows for one
        // site.
        foreach (var siteId in siteIds.Distinct())
        {
            var site = await db.SchedulerSite.FirstOrDefaultAsync(r => r.Id == siteId, cancellationToken);
            if (site == null)
                return SchedulerEventResult.Fail($"site {siteId} does not exist");
            if (site.SchedulerParticipantModelId != localParticipant.Id!.Value)
                return SchedulerEventResult.Fail($"site '{site.Name}' belongs to another participant");
            if (site.AtherInstanceModelId == null)
                return SchedulerEventResult.Fail($"site '{site.Name}' has no ather-core, so it cannot carry audio");

            var core = await db.AtherInstance.FirstOrDefaultAsync(
                i => i.Id == site.AtherInstanceModelId!.Value, cancellationToken);
            if (core == null)
                return SchedulerEventResult.Fail($"site '{site.Name}' points at a missing ather-core");

            var failover = await SchedulerFailover.PairOfSiteAsync(
                db, core.Id!.Value, site.AtherInstanceAudioNetworkConfigurationModelId, cancellationToken);

            var problem = SchedulerFailover.BookingProblem(failover, core.Id!.Value);
            if (problem != null)
                return SchedulerEventResult.Fail($"site '{site.Name}': {problem}");

            // The address every peer dials, together with the source it was learned from.
            var resolved = SchedulerFailover.Resolve(site, core, failover);
            // A null result means no reachable audio address, and the site is rejected.
            if (resolved is not { } peerAddress)
                return SchedulerEventResult.Fail(
                    $"the core for site '{site.Name}' has no audio address peers could reach");

            // Nothing is saved in this loop, so every site passes its checks before any event core
            // is written.
            booked.Add((site, core, peerAddress));

            db.SchedulerEventSite.Add(new SchedulerEventSiteModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                SchedulerSiteModelId = siteId
            });
        }

        var portBases = new Dictionary<long, int>();

        // One event core per ather-core: a port block lives on the core, however many of the
        // participant's sites it carries.
        foreach (var group in booked.GroupBy(b => b.Core.Id!.Value))
        {
            // The first site in the group supplies the peer key, audio address and error name. The
            // others sharing this core appear only in the display name.
            var (site, core, peerAddress) = group.First();

            int? portBase;
            // A kept block is reused only if it is still free for this block size. Otherwise a new
            // one is allocated.
            if (keptPortBases != null &&
                keptPortBases.TryGetValue(core.Id!.Value, out var keptPortBase) &&
                await PortBaseStillFree(core, keptPortBase, blockSize, schedulerEvent, cancellationToken))
                portBase = keptPortBase;
            else
                portBase = await AllocatePortBase(core, blockSize, schedulerEvent, cancellationToken);

            if (portBase == null)
                return SchedulerEventResult.Fail(
                    $"the core for site '{site.Name}' has no free ports left in its scheduler port range");

            portBases[core.Id!.Value] = portBase.Value;
        }

        // Every core has its port block before anything below is saved.
        foreach (var group in booked.GroupBy(b => b.Core.Id!.Value))
        {
            var (site, core, peerAddress) = group.First();
            int? portBase = portBases[core.Id!.Value];

            // Indexes already on the event, including cores saved in earlier passes of this loop.
            var taken = await db.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .Select(c => c.PeerIndex)
                .ToListAsync(cancellationToken);

            db.SchedulerEventCore.Add(new SchedulerEventCoreModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                SchedulerEventParticipantModelId = eventParticipant.Id!.Value,
                SchedulerSiteModelId = site.Id,
                AtherInstanceModelId = core.Id,
                PeerKey = $"{localParticipant.Abbreviation}-{site.Code}",
                DisplayName = $"{localParticipant.Abbreviation} / {string.Join(", ", group.Select(b => b.Site.Name))}",
                AudioIpAddress = peerAddress.Address,
                AudioAddressSource = peerAddress.Source,
                PublicIpAddress = core.PublicIpAddress?.Trim(),
                PortBase = portBase.Value,
                PeerIndex = SchedulerPeerIndexAllocator.NextFree(taken),
                PushState = SchedulerCorePushState.NotPushed
            });

            // Saving per core lets the next pass's peer-index query see this core's index. Port
            // blocks were all found above, so no core fails for lack of ports after another is saved.
            await db.SaveChangesAsync(cancellationToken);
        }

        return SchedulerEventResult.Ok(schedulerEvent.Id);
    }
}
