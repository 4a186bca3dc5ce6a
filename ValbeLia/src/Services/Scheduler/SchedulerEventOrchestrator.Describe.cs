using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Owns scheduled-event state transitions and publishes the AudioEngine-facing room snapshot that
/// the audio core actuates by sync.
/// </summary>
public partial class SchedulerEventOrchestrator {
    /// <summary>
    /// How far ahead of an event's start the server proactively pushes every accepted participant a prepare request, so cores
    /// actuate early and the scheduled part's audio is up the moment the event begins.
    /// </summary>
    public static readonly TimeSpan PushLead = TimeSpan.FromMinutes(2);

    public static SchedulerStreamFormat StreamFormatOf(SchedulerEventModel schedulerEvent) => new() {
        Codec = schedulerEvent.StreamCodec,
        SampleRate = schedulerEvent.StreamSampleRate,
        PacketTimeMicroseconds = schedulerEvent.StreamPacketTimeMicroseconds
    };

    /// <summary>
    /// The (party-line, resource) bindings an event actually uses, derived from the resource bindings on one of its cores.
    /// One binding per distinct party-line+resource — this is what a core allocates into the candidate allowlist, so a peer doesn't
    /// reserve a port for a connection that won't happen. Static and DB-taking so a geo site resolves them for whoever it relays an
    /// invite to without needing its own ports.
    /// </summary>
    public static async Task<IReadOnlyList<SchedulerResourceBindingDefinition>> ResourceBindingsOf(AppDbContext context, long eventCoreId, CancellationToken cancellationToken) {
        // Each binding carries its own direction flags and exclusion keys; its label is the
        // resource's name.
        var bound = await (from b in context.SchedulerEventResourceBinding
                          join r in context.SchedulerSiteResource on b.SchedulerSiteResourceModelId equals r.Id
                          where b.SchedulerEventCoreModelId == eventCoreId
                          select new { b.PartyLineKey, Resource = r, b.Inbound, b.Outbound, b.ExclusionKeys }).ToListAsync(cancellationToken);
        var names = await SchedulerResourceNames.Of(context, bound.Select(x => x.Resource), cancellationToken);
        var rows = bound.Select(x => new { x.PartyLineKey, Label = names[x.Resource.Id!.Value], x.Resource.EntityType, x.Resource.SessionId, x.Resource.ChannelIndex, x.Inbound, x.Outbound, x.ExclusionKeys }).ToList();
        // Several bindings of one party line to the same resource collapse into one entry. Its
        // labels are the distinct labels joined by ", ", its direction flags are OR'ed across the
        // rows, and its exclusion keys are the union of every row's keys, passed through the
        // shared join and split. Entity type, session and channel come from the group's first row.
        return rows.GroupBy(r => (r.PartyLineKey, ResourceKey: SchedulerPrepareRequestFactory.ResourceKeyOf(r.EntityType, r.SessionId, r.ChannelIndex))).Select(g => new SchedulerResourceBindingDefinition {
            PartyLineKey = g.Key.PartyLineKey,
            ResourceKey = g.Key.ResourceKey,
            Label = string.Join(", ", g.Select(r => r.Label).Distinct()),
            EntityType = g.First().EntityType,
            SessionId = g.First().SessionId,
            ChannelIndex = g.First().ChannelIndex,
            Inbound = g.Any(r => r.Inbound),
            Outbound = g.Any(r => r.Outbound),
            ExclusionKeys = SchedulerRouting.SplitExclusionKeys(SchedulerRouting.JoinExclusionKeys(g.SelectMany(r => SchedulerRouting.SplitExclusionKeys(r.ExclusionKeys))))
        }).ToList();
    }

    private Task<IReadOnlyDictionary<string, IReadOnlyList<long>>> PartyLineRolesOf(long eventId, long quameniaInstanceId, CancellationToken cancellationToken)
        => GetRolesByPartyLineKeyAsync(eventId, quameniaInstanceId, context, cancellationToken);

    private Task<IReadOnlyList<SchedulerResourceBindingDefinition>> ResourceBindingsOf(long eventCoreId, CancellationToken cancellationToken) => ResourceBindingsOf(context, eventCoreId, cancellationToken);

    private static SchedulerFederationParticipantDto Describe(SchedulerParticipantModel participant) => SchedulerFederationClient.Describe(participant);

    /// <summary>
    /// A core bound to a local instance reports the version read through the instance manager. A
    /// remote core reports the version stored on its row.
    /// </summary>
    private SchedulerFederationCoreDto ToFederationCore(SchedulerEventCoreModel core) => new() {
        PeerKey = core.PeerKey,
        DisplayName = core.DisplayName,
        AudioIpAddress = core.AudioIpAddress,
        PublicIpAddress = core.PublicIpAddress,
        PortBase = core.PortBase,
        PeerIndex = core.PeerIndex,
        CoreVersion = core.AtherInstanceModelId is { } coreId ? SchedulerCoreVersions.OfLocalCore(instanceManager, core.AtherInstanceModelId) : core.CoreVersion
    };

    /// <summary>
    /// The distinct core versions among the event's local cores.
    /// </summary>
    private async Task<List<string>> LocalCoreVersions(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken) {
        // Only cores bound to a local instance are read. Remote cores carry no instance id and are
        // left out.
        var ids = await context.SchedulerEventCore.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value && c.AtherInstanceModelId != null).Select(c => c.AtherInstanceModelId).ToListAsync(cancellationToken);
        return SchedulerCoreVersions.Known(ids.Select(id => SchedulerCoreVersions.OfLocalCore(instanceManager, id)));
    }

    /// <summary>
    /// Unlike the federation form, this carries no core version.
    /// </summary>
    private static SchedulerMeshCore ToMeshCore(SchedulerEventCoreModel core) => new() {
        PeerKey = core.PeerKey,
        DisplayName = core.DisplayName,
        AudioIpAddress = core.AudioIpAddress,
        PublicIpAddress = core.PublicIpAddress,
        PortBase = core.PortBase,
        PeerIndex = core.PeerIndex
    };

    /// <summary>
    /// Every remote site in the event with its status as THIS site holds it — the site's own row is the source of truth about
    /// itself. Sites whose status has no roster counterpart are left out; the rest are ordered by invite order.
    /// </summary>
    private async Task<List<SchedulerFederationRosterEntryDto>> Roster(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken) {
        // Local sites and sites lacking a base URL can never appear in the roster.
        var rows = await (from s in context.SchedulerEventParticipant
                          join participant in context.SchedulerParticipant on s.SchedulerParticipantModelId equals participant.Id
                          where s.SchedulerEventModelId == schedulerEvent.Id!.Value && !participant.IsLocal
                              && participant.BaseUrl != null
                          select new { s.InviteStatus, s.InviteOrder, Participant = participant }).ToListAsync(cancellationToken);
        // A base URL of only whitespace passes the null check above, so it is dropped here. Only
        // Invited, Accepted, Rejected and Unreachable survive the status filter, with Unreachable
        // shown as Rejected. The other statuses are left out. Participant id breaks ties in invite
        // order, so sites sharing an order always list the same way.
        return rows
            .Where(x => !string.IsNullOrWhiteSpace(x.Participant.BaseUrl))
            .Select(x => (Participant: x.Participant, InviteOrder: x.InviteOrder, Status: RosterStatus(x.InviteStatus)))
            .Where(x => x.Status.HasValue)
            .OrderBy(x => x.InviteOrder)
            .ThenBy(x => x.Participant.Id)
            .Select(x => new SchedulerFederationRosterEntryDto { Participant = Describe(x.Participant), Status = x.Status!.Value, InviteOrder = x.InviteOrder })
            .ToList();
    }

    /// <summary>
    /// Maps a per-site participant invite status to the roster status everyone else sees. Unreachable ones are reported as rejected;
    /// statuses without a roster counterpart map to null.
    /// </summary>
    private static SchedulerParticipantInviteStatus? RosterStatus(SchedulerParticipantInviteStatus status) => status switch {
        SchedulerParticipantInviteStatus.Invited => SchedulerParticipantInviteStatus.Invited,
        SchedulerParticipantInviteStatus.Rejected or SchedulerParticipantInviteStatus.Unreachable => SchedulerParticipantInviteStatus.Rejected,
        SchedulerParticipantInviteStatus.Accepted => SchedulerParticipantInviteStatus.Accepted,
        _ => null
    };

    /// <summary>
    /// Accepted peer (remote) participants — the set the mesh connects to regardless of whether this admin actually runs a core,
    /// so the globals/routes broadcast and the version/link checks consider every peer of the mesh, not just those that have one.
    /// </summary>
    private async Task<List<SchedulerParticipantModel>> AcceptedPeerParticipants(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken) =>
        await context.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value && s.InviteStatus == SchedulerParticipantInviteStatus.Accepted)
            .Join(context.SchedulerParticipant, s => s.SchedulerParticipantModelId, participant => participant.Id, (s, participant) => participant)
            .Where(participant => !participant.IsLocal && participant.BaseUrl != null)
            .ToListAsync(cancellationToken);

    /// <summary>
    /// Only adds the change to the context; it is written when the caller saves.
    /// schedulerEvent.Id must already have a value.
    /// </summary>
    private void AddChange(
        SchedulerEventModel schedulerEvent,
        SchedulerEventChangeType type,
        string userName,
        string note)
    {
        context.SchedulerEventChange.Add(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = schedulerEvent.Id.Value,
            ChangeType = type,
            UserName = userName,
            AtUtcMs = Now(),
            Note = note
        });
    }
}
