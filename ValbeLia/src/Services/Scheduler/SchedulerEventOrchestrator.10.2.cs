/*
 * Builds scheduler data from the database for the orchestrator: resource binding definitions for
 * an event core, merged per party line and resource key; a federation roster for an event; and a
 * notes push to every core event that shares the event's admin reference, followed by an immediate
 * sync. The binding builder queries a context passed in by the caller, the roster queries the
 * orchestrator's own context, and the notes update opens its own service scope, so that context
 * lasts only for that call.
 */
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler.ActiveEvents;
using ValbeLia.WebServer.DataTransferObjects.Quamenia;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Runtime.CompilerServices;
using SchedulerSynopticClassification = ValbeLia.Services.Scheduler.SchedulerLiveState.SchedulerSynopticClassification;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventOrchestrator
{
    private async Task<IReadOnlyList<SchedulerResourceBindingDefinition>> BuildBindingDefinitionsAsync(
        long eventCoreId,
        AppDbContext context,
        CancellationToken cancellationToken)
    {
        // Each binding of the event core is paired with its site resource, and the pairs are
        // loaded into memory before labels are resolved.
        var rows = await context.SchedulerEventResourceBinding
            .Where(b => b.SchedulerEventCoreModelId == eventCoreId)
            .Join(
                context.SchedulerSiteResource,
                b => b.SchedulerSiteResourceModelId,
                r => r.Id,
                (b, r) => new { Binding = b, Resource = r })
            .ToListAsync(cancellationToken);

        var names = await SchedulerResourceNames.Of(context, rows.Select(r => r.Resource), cancellationToken);
        // Wrapping each row in a one-element array makes SelectMany emit exactly one flattened
        // projection per row, with its label resolved by resource id; a null id is looked up as 0,
        // and a missing name gives an empty label.
        var derived = rows.SelectMany(r => new[]
        {
            new
            {
                PartyLineKey = r.Binding.PartyLineKey,
                Label = names.GetValueOrDefault(r.Resource.Id ?? 0, string.Empty),
                EntityType = r.Binding.EntityType,
                SessionId = r.Binding.SessionId,
                ChannelIndex = r.Binding.ChannelIndex,
                Inbound = r.Binding.Inbound,
                Outbound = r.Binding.Outbound,
                r.Binding.ExclusionKeys
            }
        }).ToList();

        // Rows that share a party line and resource key collapse into one definition. For example,
        // two rows on the same key, one inbound-only labelled "A" and one outbound-only also
        // labelled "A", give Label "A" with both flags true. Entity type, session and channel come
        // from the first row, and exclusion keys from all rows are split, joined and split again
        // into one list.
        return derived
            .GroupBy(r => (r.PartyLineKey, ResourceKey: SchedulerPrepareRequestFactory.ResourceKeyOf(r.EntityType, r.SessionId, r.ChannelIndex)))
            .Select(g => new SchedulerResourceBindingDefinition
            {
                PartyLineKey = g.Key.PartyLineKey,
                ResourceKey = g.Key.ResourceKey,
                Label = string.Join(", ", g.Select(r => r.Label).Distinct()),
                EntityType = g.First().EntityType,
                SessionId = g.First().SessionId,
                ChannelIndex = g.First().ChannelIndex,
                Inbound = g.Any(r => r.Inbound),
                Outbound = g.Any(r => r.Outbound),
                ExclusionKeys = SchedulerRouting.SplitExclusionKeys(
                    SchedulerRouting.JoinExclusionKeys(g.SelectMany(r => SchedulerRouting.SplitExclusionKeys(r.ExclusionKeys))))
            })
            .ToList();
    }

    private async Task<List<SchedulerFederationRosterEntryDto>> BuildFederationRosterAsync(
        SchedulerEventModel schedulerEvent,
        CancellationToken cancellationToken)
    {
        var rows = await _context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value)
            .Join(
                _context.SchedulerParticipant,
                s => s.SchedulerParticipantModelId,
                participant => participant.Id,
                (s, participant) => new
                {
                    InviteStatus = s.InviteStatus,
                    Participant = participant
                })
            .ToListAsync(cancellationToken);

        // Rows with no participant or no invite status are dropped. Ordering by participant id
        // keeps the roster order stable, and every entry is built with the current hub authid and
        // the local participant.
        return rows
            .Where(row => row.Participant != null)
            .Select(row => (
                row.Participant,
                InviteStatus: (SchedulerParticipantInviteStatus?)row.InviteStatus))
            .Where(row => row.InviteStatus.HasValue)
            .OrderBy(row => row.Participant.Id)
            .Select(row => SchedulerFederationHubClient.BuildRosterEntry(
                _authidRegistry.CurrentHubAuthid,
                _localParticipant,
                row.Participant,
                row.InviteStatus!.Value))
            .ToList();
    }

    private async Task UpdateNotesAndDispatchAsync(
        SchedulerEventModel schedulerEvent,
        CancellationToken cancellationToken)
    {
        // The scope, and the context it resolves, is disposed when the method returns.
        using var scope = _serviceScopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var coreEvents = await context.SchedulerEventCore
            .Where(e => e.AdminReferenceNcid == schedulerEvent.AdminReferenceNcid)
            .ToListAsync(cancellationToken);

        // The notes are pushed one core event at a time, each call awaited before the next, using
        // that core event's own redirect URI.
        foreach (var coreEvent in coreEvents)
        {
            var result = await _coreClient.SetEventNotesAsync(
                coreEvent.SchedulerCoreEventId,
                BuildCoreEventNotesPayload(schedulerEvent),
                coreEvent.SchedulerEngineRedirectUri,
                cancellationToken);
            // A failed push is only logged, and the loop continues. When no error text is
            // returned, the status code is logged instead.
            if (!result.Success)
                _logger.LogWarning("Scheduler notes update failed for eventId {EventId}, coreEventId {CoreEventId}: {Error}.",
                    schedulerEvent.Id,
                    coreEvent.SchedulerCoreEventId,
                    result.Error ?? $"status {result.StatusCode}");
        }

        // The sync runs once, after all pushes have been attempted, whether or not any of them
        // failed.
        await _syncEngine.SyncNowAsync();
    }
}
