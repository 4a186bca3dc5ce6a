/*
 * Two read-only query helpers for scheduler events. The first loads an event's resource bindings
 * with their site resources, attaches a display name per scheduler core, and merges bindings that
 * share a party line and resource key. The second loads a federation event's participant links,
 * keeps only authorized or pending invitations, and maps them to ordered roster DTOs. Both run one
 * database query, load the result, and do the rest of the shaping in memory.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Models.Server;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Collections.Concurrent;

namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerEventOrchestrator
    {
        /// <summary>
        /// Distinct scheduler resource bindings of one event, one per party
        /// line and resource. The human-readable
        /// <see cref="SchedulerResourceBindingDefinition.Label"/> joins the
        /// distinct names of the bindings that share them.
        /// </summary>
        public async Task<IReadOnlyList<SchedulerResourceBindingDefinition>> GetUniqueResourceBindingsAsync(
            long eventCoreId, AppDbContext context, CancellationToken cancellationToken)
        {
            // The inner join drops any binding whose site resource id has no matching row. The
            // list is loaded at this point, so the naming and grouping below run in memory.
            var bindings = await context.SchedulerEventResourceBinding
                .Where(b => b.SchedulerEventCoreModelId == eventCoreId)
                .Join(
                    context.SchedulerSiteResource,
                    b => b.SchedulerSiteResourceModelId,
                    r => r.Id,
                    (b, r) => new { Binding = b, Resource = r })
                .ToListAsync(cancellationToken);

            // Names come back keyed by scheduler core id. One lookup covers every joined resource,
            // so there is no query per row.
            var names = await SchedulerResourceNames.Of(
                context, bindings.Select(b => b.Resource), cancellationToken);

            // When a core has no resolved name, the label falls back to its id, so core 7 becomes
            // "Core #7". The resource key is built from the entity type, session id and channel
            // index.
            var rows = bindings
                .Select(x => new
                {
                    x.Binding.PartyLineKey,
                    ResourceKey = SchedulerPrepareRequestFactory.ResourceKeyOf(
                        x.Binding.EntityType, x.Binding.SessionId, x.Binding.ChannelIndex),
                    Label = names.TryGetValue(x.Resource.SchedulerCoreModelId, out var coreName)
                        ? coreName
                        : $"Core #{x.Resource.SchedulerCoreModelId}",
                    x.Binding.EntityType,
                    x.Binding.SessionId,
                    x.Binding.ChannelIndex,
                    x.Binding.Inbound,
                    x.Binding.Outbound,
                    x.Binding.ExclusionKeys
                })
                .ToList();

            // Labels are joined without repeats, so bindings on cores named A, A and B give "A,
            // B". Entity type, session and channel are taken from the group's first row. Inbound
            // and outbound are true if any row in the group has them set. Exclusion keys from all
            // rows are split, pooled, joined and split again. No bindings gives an empty list.
            return rows
                .GroupBy(r => (r.PartyLineKey, r.ResourceKey))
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

        /// <summary>
        /// The roster of one federation event's participants, ordered by
        /// invite order and then by participant id.
        /// </summary>
        public async Task<List<SchedulerFederationRosterEntryDto>> GetFederationRosterAsync(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
        {
            // This uses the class's own context, not one passed in. The status filter runs after
            // loading, so links with every status are read from the database.
            var participants = await _context.SchedulerEventParticipant
                .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value)
                .Join(
                    _context.SchedulerParticipant,
                    s => s.SchedulerParticipantModelId,
                    participant => participant.Id,
                    (s, participant) => new { s.InviteStatus, s.InviteOrder, Participant = participant })
                .ToListAsync(cancellationToken);

            // Rows with equal invite order are sorted by participant id, so (1, id 5), (1, id 3),
            // (2, id 9) becomes 3, 5, 9. The entity type is sent as its numeric value in text,
            // such as "2". The status fields are sent as enum names.
            return participants
                .Where(p => p.InviteStatus == SchedulerParticipantInviteStatus.AUTHORIZED
                    || p.InviteStatus == SchedulerParticipantInviteStatus.PENDING)
                .Select(p => new
                {
                    p.Participant,
                    p.InviteOrder,
                    p.InviteStatus
                })
                .OrderBy(p => p.InviteOrder)
                .ThenBy(p => p.Participant.Id)
                .Select(p => new SchedulerFederationRosterEntryDto
                {
                    Id = p.Participant.Id,
                    CommonName = p.Participant.CommonName,
                    GovernmentId = p.Participant.GovernmentId,
                    OrganizationName = p.Participant.OrganizationName,
                    OrganizationalEntityType = ((int)p.Participant.OrganizationalEntityType).ToString(),
                    AccessStatus = p.Participant.AccessStatus.ToString(),
                    InviteOrder = p.InviteOrder,
                    InviteStatus = p.InviteStatus.ToString()
                })
                .ToList();
        }
    }
}
