using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>One row of the schedule list - The event itself plus what the screen shows beside it: Who owns it and where, whether it is live right now, and whether this station still needs to answer it.</summary>
public class SchedulerEventSummaryDto
{
    /// <summary>
    /// Local database id; EventGuid is the identity shared with other stations.
    /// </summary>
    public required long Id { get; set; }
    /// <summary>
    /// The same value travels in every federation message for this event, so stations match on it
    /// rather than on Id.
    /// </summary>
    public required string EventGuid { get; set; }
    public required string Name { get; set; }

    /// <summary>Name of the administrator who created it, for the schedule list.</summary>
    public string? OwnerName { get; set; }
    /// <summary>
    /// The event's own lifecycle state; a remote participant's answer is kept apart in
    /// LocalInviteStatus.
    /// </summary>
    public required SchedulerEventStatus Status { get; set; }

    /// <summary>Unix time in milliseconds, UTC.</summary>
    public required long StartUtcMs { get; set; }

    /// <summary>Unix time in milliseconds, UTC.</summary>
    public required long EndUtcMs { get; set; }
    /// <summary>
    /// Display zone only; StartUtcMs and EndUtcMs stay in UTC regardless.
    /// </summary>
    public string? Timezone { get; set; }

    /// <summary>
    /// Marked Required so the schema always lists it, even though a bool already defaults to false.
    /// </summary>
    [Required]
    public bool IsRecurring { get; set; }

    /// <summary>
    /// True while the event is live right now, which the list shows beside the row.
    /// </summary>
    [Required]
    public bool IsOngoing { get; set; }

    /// <summary>True when this station is a remote participant in somebody else's event.</summary>
    public required bool IsRemoteOrigin { get; set; }
    /// <summary>
    /// Required even for local events, where it names this station itself.
    /// </summary>
    public required string OriginParticipantName { get; set; }

    /// <summary>This station's own answer, when it is a remote participant.</summary>
    public SchedulerParticipantInviteStatus? LocalInviteStatus { get; set; }

    /// <summary>
    /// Whether the host has confirmed receipt of this station's answer; meaningful only when
    /// IsRemoteOrigin.
    /// </summary>
    [Required]
    public bool LocalAcknowledged { get; set; }
    /// <summary>
    /// Set only when this station declined, as a remote participant.
    /// </summary>
    public string? LocalRejectReason { get; set; }

    /// <summary>This station's own publish cap, when it is a remote participant: whether non Party Line Faceplate feeds are released to be transmitted on. Party Line feeds are unaffected.</summary>
    [Required]
    public bool LocalCanPublishNonPartyLineAudio { get; set; }

    /// <summary>This station's own rosterer cap, when it is a remote participant: whether it may invite further participants.</summary>
    [Required]
    public bool LocalCanInviteOthers { get; set; }

    /// <summary>
    /// Once frozen, the set of Cores on the mesh has been sent to every participant and later
    /// answers arrive too late.
    /// </summary>
    public required bool MeshFrozen { get; set; }
    /// <summary>
    /// Counts rather than lists keep the schedule list light; the detail call carries the full
    /// lists.
    /// </summary>
    public required int PartyLineCount { get; set; }
    /// <summary>
    /// Sites and groups the event touches, resolved by the Sites and Groups lists of the schedule
    /// call.
    /// </summary>
    public required List<long> SiteIds { get; set; }
    public required List<long> GroupIds { get; set; }
    public required int FeedCount { get; set; }
    /// <summary>
    /// Accepted and invited are counted separately so the row can show, for example, 2 of 5
    /// answered.
    /// </summary>
    public required int AcceptedParticipantCount { get; set; }
    public required int InvitedParticipantCount { get; set; }

    /// <summary>User supplied tags, as an array in the response.</summary>
    [Required]
    public List<string> Tags { get; set; } = new();

    /// <summary>Host side: when the host cancelled the event, Unix time in milliseconds UTC; null while it is live.</summary>
    public long? HostCancelledAtUtcMs { get; set; }

    /// <summary>Host side: the reason the host gave when cancelling; null while the event is live.</summary>
    public string? HostCancelReason { get; set; }

    /// <summary>Host side: how the host resolved the event when it cancelled; null while the event is live.</summary>
    public SchedulerHostCancelResolution? HostCancelResolution { get; set; }
}

/// <summary>One Party Line on the panel, in order down the left edge.</summary>
public class SchedulerEventPartyLineDto
{
    /// <summary>Key of this line.</summary>
    public required string PartyLineKey { get; set; }
    /// <summary>
    /// The label also gives the line's page unless Page overrides it.
    /// </summary>
    public required string Label { get; set; }

    /// <summary>Set only when the operator put this line on a different page than its Label gives it.</summary>
    public string? Page { get; set; }
    /// <summary>
    /// Position down the panel's left edge, from the top.
    /// </summary>
    public required int OrderIndex { get; set; }
}

/// <summary>One participant and where it stands.</summary>
public class SchedulerEventParticipantStatusDto
{
    /// <summary>
    /// Local row id for this participant on this station.
    /// </summary>
    public required long SchedulerParticipantModelId { get; set; }
    public required string Name { get; set; }
    public required string Abbreviation { get; set; }
    /// <summary>
    /// Where the participant's admin is reached; null when none is recorded.
    /// </summary>
    public string? BaseUrl { get; set; }
    /// <summary>
    /// True for this station's own entry among the participants.
    /// </summary>
    public required bool IsLocal { get; set; }

    /// <summary>When the participant's name was confirmed. Null for the local Core - The host knows its own name.</summary>
    public long? NameConfirmedAtUtcMs { get; set; }
    public required SchedulerParticipantInviteStatus InviteStatus { get; set; }
    /// <summary>
    /// Null until the participant has answered.
    /// </summary>
    public long? RespondedAtUtcMs { get; set; }

    [Required]
    public bool Acknowledged { get; set; }
    /// <summary>
    /// Null until Acknowledged is true.
    /// </summary>
    public long? AcknowledgedAtUtcMs { get; set; }
    public string? RejectReason { get; set; }

    /// <summary>This participant's operator's cap on non Party Line publishing.</summary>
    [Required]
    public bool CanPublishNonPartyLineAudio { get; set; }

    /// <summary>This participant operator's cap on inviting others.</summary>
    [Required]
    public bool CanInviteOthers { get; set; }
    /// <summary>
    /// The last delivery failure to this participant, shown so the operator can retry.
    /// </summary>
    public string? LastError { get; set; }
}

/// <summary>One Feed on the panel, through to its destination.</summary>
public class SchedulerEventFeedDto
{
    public required string FeedKey { get; set; }
    public required string Label { get; set; }
    /// <summary>
    /// Refers to SchedulerParticipantModelId in the Participants list.
    /// </summary>
    public required long PublisherParticipantId { get; set; }

    /// <summary>Whose Core publishes it.</summary>
    public required string PublisherName { get; set; }
    /// <summary>
    /// True when this station publishes the feed itself.
    /// </summary>
    public required bool IsLocal { get; set; }

    /// <summary>Null for a non Party Line feed, which stays off the mesh.</summary>
    public string? PartyLineKey { get; set; }
    /// <summary>
    /// Position of the feed in the panel list.
    /// </summary>
    public required int OrderIndex { get; set; }

    /// <summary>The Faceplate line this feed belongs to.</summary>
    public string? LineKey { get; set; }

    /// <summary>Whether this feed is shown in the local Faceplate VPL panel - The explicit show/hide choice.</summary>
    public bool ShownInPanel { get; set; }

    /// <summary>The site this feed is on. Null when ungrouped.</summary>
    public long? SiteId { get; set; }

    /// <summary>The Group this feed is published into. Null when ungrouped.</summary>
    public long? GroupId { get; set; }

    /// <summary>The destination resource this feed is published to.</summary>
    public long? ResourceId { get; set; }
}

/// <summary>One Receive on the panel: A remote feed landing on a local site.</summary>
public class SchedulerEventReceiveDto
{
    /// <summary>
    /// Matches a FeedKey in the Feeds list.
    /// </summary>
    public required string FeedKey { get; set; }

    /// <summary>The group chosen for this feed - The feed's friendly label comes from the Feeds list.</summary>
    public required long GroupId { get; set; }

    /// <summary>The destination resource the feed's audio lands on.</summary>
    public required long ResourceId { get; set; }
}

/// <summary>A reply to an event invite, with the event's window.</summary>
public class SchedulerInviteResponseDto
{
    /// <summary>
    /// The event's local id on this station.
    /// </summary>
    public required long EventId { get; set; }
    public required string EventName { get; set; }
    public required string HostName { get; set; }
    public required long StartUtcMs { get; set; }
    public required long EndUtcMs { get; set; }
    public required SchedulerParticipantInviteStatus Status { get; set; }
    /// <summary>
    /// Whether the host has already confirmed this reply.
    /// </summary>
    public required bool Acknowledged { get; set; }

    /// <summary>When the reply was recorded.</summary>
    public required long AtUtcMs { get; set; }
    /// <summary>
    /// Decline reason; null for an acceptance.
    /// </summary>
    public string? Reason { get; set; }
    public string? LastError { get; set; }
}

/// <summary>One Virtual Core on the mesh and how far mesh networking has gone there.</summary>
public class SchedulerEventCoreDto
{
    /// <summary>
    /// Stable key for this Core on the mesh.
    /// </summary>
    public required string PeerKey { get; set; }
    public required string DisplayName { get; set; }
    public required string AudioIpAddress { get; set; }
    /// <summary>
    /// First port of this Core's range; the slot from PeerIndex is counted from here.
    /// </summary>
    public required int PortBase { get; set; }
    /// <summary>
    /// Alphabetical position from 0 among the mesh's Cores.
    /// </summary>
    public required int PeerIndex { get; set; }
    public required bool IsLocal { get; set; }
    /// <summary>
    /// Null until a push to this Core has been attempted.
    /// </summary>
    public SchedulerCorePushState? PushState { get; set; }
    public string? LastError { get; set; }
    public long? LastPushedAtUtcMs { get; set; }
}

/// <summary>One audited change to the event - Names, not ids, so the entry stays with the person who made it.</summary>
public class SchedulerEventChangeDto
{
    /// <summary>
    /// What kind of change it was; Note adds any free text.
    /// </summary>
    public required SchedulerEventChangeType ChangeType { get; set; }
    public string? UserName { get; set; }
    public required long AtUtcMs { get; set; }
    public string? Note { get; set; }
}

/// <summary>One live binding, for showing what each will attach to.</summary>
public class SchedulerEventBindingDto
{
    /// <summary>
    /// Local id of the binding.
    /// </summary>
    public required long Id { get; set; }

    /// <summary>The destination's own site.</summary>
    public required long SiteId { get; set; }

    /// <summary>
    /// Resolved with the row so the picker needs no lookup.
    /// </summary>
    public required string SiteName { get; set; }
    public required string PartyLineKey { get; set; }
    public required string PartyLineLabel { get; set; }
    public required long ResourceId { get; set; }

    /// <summary>
    /// The destination resource's own label.
    /// </summary>
    public required string Label { get; set; }
    /// <summary>
    /// What kind of entity the destination resource is.
    /// </summary>
    public required EntityType EntityType { get; set; }

    /// <summary>The Ather session the scheduler assigns - Nonzero only after the bindings have been attached.</summary>
    public required uint SessionId { get; set; }

    /// <summary>The channel of <see cref="SessionId"/> that the destination lands on.</summary>
    public required int ChannelIndex { get; set; }

    /// <summary>True for a feed - What the destination publishes.</summary>
    public required bool Inbound { get; set; }

    /// <summary>True for a receive - What the destination hears.</summary>
    public required bool Outbound { get; set; }

    /// <summary>How the binding stands - Empty until something has been attached to it.</summary>
    public string? AttachState { get; set; }

    /// <summary>The specific reason a binding will not attach.</summary>
    public string? AttachMessage { get; set; }
}

/// <summary>An event in full, for the editor and the Ready screen.</summary>
public class SchedulerEventDetailDto : SchedulerEventSummaryDto
{
    /// <summary>
    /// Full description; the summary carries only the name.
    /// </summary>
    public string? Description { get; set; }
    /// <summary>
    /// The event's Party Lines in their panel order.
    /// </summary>
    public required List<SchedulerEventPartyLineDto> PartyLines { get; set; }
    public required List<SchedulerEventFeedDto> Feeds { get; set; }
    public required List<SchedulerEventReceiveDto> Receives { get; set; }
    public required List<SchedulerEventParticipantStatusDto> Participants { get; set; }
    public required List<SchedulerEventCoreDto> Cores { get; set; }
    public required List<SchedulerEventChangeDto> Changes { get; set; }

    /// <summary>The local Core's whole port requirement, or null when it would not parse.</summary>
    public SchedulerFirewallDto? Firewall { get; set; }

    /// <summary>Each Party Line's operator's roles in faceplate order, for the editor's role fillers.</summary>
    public List<SchedulerPartyLineRolesDto> PartyLineRoles { get; set; } = new();

    /// <summary>Each live binding's destination with its label and type, so the destination pickers fill from the event rather than needing a second call.</summary>
    [Required]
    public List<SchedulerEventBindingDto> Bindings { get; set; } = new();

    /// <summary>Codec of the declared ST 2110 resource set; L16 when nothing has been persisted.</summary>
    [Required]
    public string StreamCodec { get; set; } = "L16";

    /// <summary>Sample rate of the declared ST 2110 resource set; 48000 Hz when nothing has been persisted.</summary>
    [Required]
    public int StreamSampleRate { get; set; } = 48000;

    /// <summary>Packet time of the declared ST 2110 resource set, in microseconds; 10000 (10 ms) when nothing has been persisted.</summary>
    [Required]
    public int StreamPacketTimeMicroseconds { get; set; } = 10000;
}
