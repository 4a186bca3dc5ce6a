using ValbeLia.Models.Enums;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects.Scheduler
{
    /// <summary>
    /// A party line to create with its event.
    /// </summary>
    /// <param name="Label">The label.</param>
    /// <param name="Page">The Ather page.</param>
    public class SchedulerCreatePartyLineDto
    {
        /// <inheritdoc cref="SchedulerCreatePartyLineDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerCreatePartyLineDto" path="/param[@name='Page']"/>
        public string? Page { get; set; }
    }

    /// <summary>
    /// A feed to route when creating an event.
    /// </summary>
    /// <param name="FeedKey">The client-chosen key the routes refer to.</param>
    /// <param name="GroupId">The group.</param>
    /// <param name="ResourceId">The resource; the group's table value.</param>
    /// <param name="PartyLineKey">The party line, or null for "Other".</param>
    /// <param name="Label">The label, or null to use the group's.</param>
    public record SchedulerFeedInputDto
    {
        /// <inheritdoc cref="SchedulerFeedInputDto" path="/param[@name='FeedKey']"/>
        public string FeedKey { get; set; }

        /// <inheritdoc cref="SchedulerFeedInputDto" path="/param[@name='GroupId']"/>
        public required long GroupId { get; set; }

        /// <inheritdoc cref="SchedulerFeedInputDto" path="/param[@name='ResourceId']"/>
        public required long ResourceId { get; set; }

        /// <inheritdoc cref="SchedulerFeedInputDto" path="/param[@name='PartyLineKey']"/>
        public string? PartyLineKey { get; set; }

        /// <inheritdoc cref="SchedulerFeedInputDto" path="/param[@name='Label']"/>
        public string? Label { get; set; }
    }

    /// <summary>
    /// A receive to route when creating an event.
    /// </summary>
    /// <param name="FeedKey">The feed key the receive takes.</param>
    /// <param name="GroupId">The group.</param>
    /// <param name="ResourceId">The resource; the group's table value.</param>
    public class SchedulerReceiveInputDto
    {
        /// <inheritdoc cref="SchedulerReceiveInputDto" path="/param[@name='FeedKey']"/>
        public required string FeedKey { get; set; }

        /// <inheritdoc cref="SchedulerReceiveInputDto" path="/param[@name='GroupId']"/>
        public required long GroupId { get; set; }

        /// <inheritdoc cref="SchedulerReceiveInputDto" path="/param[@name='ResourceId']"/>
        public required long ResourceId { get; set; }

    }

    /// <summary>
    /// A participant to invite when creating an event, as its base URL paired with its use.
    /// </summary>
    /// <param name="BaseUrl">The participant's base URL, used to locate it.</param>
    /// <param name="CanPublishNonPartyLineAudio">True to let this participant publish audio with no association to any party, inviting it as an owner; false for a guest.</param>
    public class SchedulerInviteInputDto
    {
        /// <inheritdoc cref="SchedulerInviteInputDto" path="/param[@name='BaseUrl']"/>
        public required string BaseUrl { get; set; }

        /// <inheritdoc cref="SchedulerInviteInputDto" path="/param[@name='CanPublishNonPartyLineAudio']"/>
        [Required]
        public bool CanPublishNonPartyLineAudio { get; set; }

        /// <summary>
        /// The recipient's hub lists this site's administrators as invite
        /// targets.
        /// </summary>
        [Required]
        public bool CanInviteOthers { get; set; }
    }

    /// <summary>
    /// Creates a scheduler event.
    /// </summary>
    /// <param name="Name">The event's name.</param>
    /// <param name="PartitionId">The partition this event is presented under; null for the catch-all partition.</param>
    /// <param name="Description">Optional notes on the event.</param>
    /// <param name="OwnerName">Who runs the handover.</param>
    /// <param name="StartUtcMs">When the event is to start; a time already past starts it immediately.</param>
    /// <param name="EndUtcMs">When it is to finish.</param>
    /// <param name="IsOngoing">True for an open-ended event ending by handover, when there is no end time.</param>
    /// <param name="Timezone">The IANA timezone the event is shown in.</param>
    /// <param name="IsRecurring">True if the event recurs.</param>
    /// <param name="RecurringEvery">How often it recurs, in whole units; null for a one-off event.</param>
    /// <param name="RecurringUnit">The unit the recurrence is counted in.</param>
    /// <param name="IsLocked">True if the event is locked against re-binding.</param>
    /// <param name="MismatchedCorePolicy">How the start gate treats a participant on a different Core version; null for the default.</param>
    /// <param name="Tags">Free-form text to find the event by; no validation.</param>
    /// <param name="PartyLines">The event's party lines.</param>
    /// <param name="SiteIds">The participating sites; each contributes its hosts.</param>
    /// <param name="Invites">Participants to invite alongside the hosting sites, as base URLs paired with their use.</param>
    /// <param name="Feeds">Their feeds.</param>
    /// <param name="Receives">Who receives them.</param>
    public class SchedulerCreateEventDto
    {
        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='PartitionId']"/>
        public long? PartitionId { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Description']"/>
        public string? Description { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='OwnerName']"/>
        public string? OwnerName { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='StartUtcMs']"/>
        public required long StartUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='EndUtcMs']"/>
        [Required]
        public long EndUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='IsOngoing']"/>
        [Required]
        public bool IsOngoing { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Timezone']"/>
        public string? Timezone { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='IsRecurring']"/>
        [Required]
        public bool IsRecurring { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='RecurringEvery']"/>
        public int? RecurringEvery { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='RecurringUnit']"/>
        public SchedulerRecurringUnit? RecurringUnit { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='IsLocked']"/>
        [Required]
        public bool IsLocked { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='MismatchedCorePolicy']"/>
        public SchedulerMismatchedCorePolicy? MismatchedCorePolicy { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Tags']"/>
        [Required]
        public List<string> Tags { get; set; } = [];

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='PartyLines']"/>
        public required List<SchedulerCreatePartyLineDto> PartyLines { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='SiteIds']"/>
        public required List<long> SiteIds { get; set; }

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Invites']"/>
        [Required]
        public List<SchedulerInviteInputDto> Invites { get; set; } = [];

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Feeds']"/>
        [Required]
        public List<SchedulerFeedInputDto> Feeds { get; set; } = [];

        /// <inheritdoc cref="SchedulerCreateEventDto" path="/param[@name='Receives']"/>
        [Required]
        public List<SchedulerReceiveInputDto> Receives { get; set; } = [];
    }

    /// <summary>
    /// Accepts an invitation, with the guest's groups, feeds, and routings.
    /// </summary>
    /// <param name="SiteIds">The guest's sites that accept; the rest decline.</param>
    /// <param name="Feeds">Feeds to publish from the guest's sites.</param>
    /// <param name="Receives">Routings from those feeds to the guest's sites.</param>
    public class SchedulerAcceptInviteDto
    {
        /// <inheritdoc cref="SchedulerAcceptInviteDto" path="/param[@name='SiteIds']"/>
        public required List<long> SiteIds { get; set; }

        /// <inheritdoc cref="SchedulerAcceptInviteDto" path="/param[@name='Feeds']"/>
        public List<SchedulerFeedInputDto> Feeds { get; set; } = [];

        /// <inheritdoc cref="SchedulerAcceptInviteDto" path="/param[@name='Receives']"/>
        public List<SchedulerReceiveInputDto> Receives { get; set; } = [];
    }

    /// <summary>
    /// Replaces an event's feed and receive routing.
    /// </summary>
    /// <param name="Feeds">The event's feeds.</param>
    /// <param name="Receives">The routing among them.</param>
    public class SchedulerSetRoutingDto
    {
        /// <inheritdoc cref="SchedulerSetRoutingDto" path="/param[@name='Feeds']"/>
        public List<SchedulerFeedInputDto> Feeds { get; set; } = [];

        /// <inheritdoc cref="SchedulerSetRoutingDto" path="/param[@name='Receives']"/>
        public List<SchedulerReceiveInputDto> Receives { get; set; } = [];
    }

    /// <summary>
    /// The roles that may act while audio is on one party line.
    /// </summary>
    /// <param name="PartyLineKey">The party line.</param>
    /// <param name="RoleIds">The client's global roles allowed on the line.</param>
    public class SchedulerPartyLineRolesDto
    {

        /// <inheritdoc cref="SchedulerPartyLineRolesDto" path="/param[@name='PartyLineKey']"/>
        public required string PartyLineKey { get; set; }

        /// <inheritdoc cref="SchedulerPartyLineRolesDto" path="/param[@name='RoleIds']"/>
        [Required]
        public List<long> RoleIds { get; set; } = [];
    }

    /// <summary>
    /// Replaces an event's panel role selections.
    /// </summary>
    /// <param name="PartyLines">The allowed roles on each party line.</param>
    public class SchedulerSetPartyLineRolesDto
    {
        /// <inheritdoc cref="SchedulerSetPartyLineRolesDto" path="/param[@name='PartyLines']"/>
        public List<SchedulerPartyLineRolesDto> PartyLines { get; set; } = [];
    }

    /// <summary>
    /// Shows or hides one event feed in this client's own panel.
    /// </summary>
    /// <param name="FeedKey">The feed.</param>
    /// <param name="Show">True to show it.</param>
    public class SchedulerSetFeedInPanelDto
    {
        /// <inheritdoc cref="SchedulerSetFeedInPanelDto" path="/param[@name='FeedKey']"/>
        public required string FeedKey { get; set; }

        /// <inheritdoc cref="SchedulerSetFeedInPanelDto" path="/param[@name='Show']"/>
        public required bool Show { get; set; }
    }

    /// <summary>
    /// A client role that may choose which event feeds it hears.
    /// </summary>
    /// <param name="RoleId">The role.</param>
    /// <param name="Name">The role name.</param>
    /// <param name="IsAdmin">True on the client's administrator role.</param>
    /// <param name="AtherInstanceId">The Core Ather instance the role belongs to.</param>
    /// <param name="CoreName">That Core's name.</param>
    public class SchedulerPanelRoleChoiceDto
    {
        /// <inheritdoc cref="SchedulerPanelRoleChoiceDto" path="/param[@name='RoleId']"/>
        public required long RoleId { get; set; }

        /// <inheritdoc cref="SchedulerPanelRoleChoiceDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerPanelRoleChoiceDto" path="/param[@name='IsAdmin']"/>
        public required bool IsAdmin { get; set; }

        /// <inheritdoc cref="SchedulerPanelRoleChoiceDto" path="/param[@name='AtherInstanceId']"/>
        public required long AtherInstanceId { get; set; }

        /// <inheritdoc cref="SchedulerPanelRoleChoiceDto" path="/param[@name='CoreName']"/>
        public required string CoreName { get; set; }
    }

    /// <summary>
    /// Declines an invitation.
    /// </summary>
    /// <param name="Reason">Why.</param>
    public class SchedulerRejectInviteDto
    {
        /// <inheritdoc cref="SchedulerRejectInviteDto" path="/param[@name='Reason']"/>
        public string? Reason { get; set; }
    }

    /// <summary>
    /// Moves an event to a new start and end time.
    /// </summary>
    /// <param name="StartUtcMs">When the event starts, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="EndUtcMs">When the event finishes, in UTC milliseconds since the Unix epoch, greater than <see cref="StartUtcMs"/>.</param>
    public class SchedulerRescheduleDto
    {
        /// <inheritdoc cref="SchedulerRescheduleDto" path="/param[@name='StartUtcMs']"/>
        public required long StartUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerRescheduleDto" path="/param[@name='EndUtcMs']"/>
        public required long EndUtcMs { get; set; }
    }

    /// <summary>
    /// Cancels an event.
    /// </summary>
    /// <param name="Reason">Why.</param>
    public class SchedulerCancelEventDto
    {
        /// <inheritdoc cref="SchedulerCancelEventDto" path="/param[@name='Reason']"/>
        public string? Reason { get; set; }
    }

    /// <summary>
    /// A scheduler event, for the list.
    /// </summary>
    /// <param name="Id">The event.</param>
    /// <param name="EventGuid">The event's GUID, stable across participants.</param>
    /// <param name="Name">The event's name.</param>
    /// <param name="OwnerName">Who runs the handover.</param>
    /// <param name="Status">The event's status.</param>
    /// <param name="StartUtcMs">When the event starts, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="EndUtcMs">When the event finishes, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="IsRecurring">True if the event recurs.</param>
    /// <param name="IsOngoing">True for an open-ended event.</param>
    /// <param name="IsLocked">True if the event cannot be re-bound.</param>
    /// <param name="CanEdit">True if this client can edit the event now: it is the administrator, the event is unfrozen, the event has not been handed over away, and the client is live.</param>
    /// <param name="HandedOverToName">The participant it was handed to; null when it was not.</param>
    /// <param name="UnreadChangeCount">How many change records this client has not read.</param>
    /// <param name="IsRemoteOrigin">True when the broadcast originated elsewhere; false when this client broadcast it.</param>
    /// <param name="OriginParticipantName">The name of the remote participant the broadcast originated from, for display; meaningful only when <see cref="IsRemoteOrigin"/> is true.</param>
    /// <param name="IsAdministrator">True when this client is the administrator of the broadcast; false when it is a remote participant.</param>
    /// <param name="LocalInviteStatus">This client's own invite status; null when it did not hear the invitation.</param>
    /// <param name="LocalAcknowledged">True once this client's own acceptance was actioned.</param>
    /// <param name="LocalRejectReason">This client's own decline reason, when it declined.</param>
    /// <param name="LocalCanPublishNonPartyLineAudio">True if this client was invited as an owner, with leave on every party line of any event in this broadcast; false if as a guest, with publish restricted to party-line audio.</param>
    /// <param name="MeshFrozen">True once the event has been handed over: mesh destinations do not change from then on, however many party lines are added or removed.</param>
    /// <param name="PartitionId">The partition the event is presented under, or 1 for the catch-all partition.</param>
    /// <param name="MismatchedCorePolicy">How the start gate treats a participant on a different Core version; defaults to "Warn".</param>
    /// <param name="Timezone">The IANA timezone the event is shown in, captured at creation.</param>
    /// <param name="HostCancelledAtUtcMs">UTC milliseconds when the administrator's participant was lost in running or handover, or hard-cancelled outright, or null if the host is fine.</param>
    /// <param name="HostCancelReason">Why, or null.</param>
    /// <param name="HostCancelResolution">What the administrator did about it, or null while unresolved.</param>
    /// <param name="Tags">Free-form text the event can be found by.</param>
    /// <param name="PartyLineCount">The number of party lines.</param>
    /// <param name="SiteIds">The participating sites; the endpoints of each party line are their groups.</param>
    /// <param name="GroupIds">The participating groups, each at its site, aggregating its resources as feeds and receives.</param>
    /// <param name="FeedCount">The number of feeds; each is a group table value placed on a party line, with the current publish activation state.</param>
    /// <param name="AcceptedParticipantCount">The number of accepted participants.</param>
    /// <param name="InvitedParticipantCount">The number invited.</param>
    /// <param name="HostCoreVersions">The distinct reported Core versions across accepted participants and this client's own; empty when unknown.</param>
    /// <param name="AwaitingApprovalCount">The number of accepted participants on a mismatched Core this client has not yet approved.</param>
    /// <param name="HostAdminVersion">The scheduler library version this client reported; null when not its broadcast or not yet reported.</param>
    /// <param name="LocalAwaitingHostApproval">True when this client's own Core version mismatches and the host has not yet approved it.</param>
    public class SchedulerEventSummaryDto
    {
        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='Id']"/>
        public required long Id { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='EventGuid']"/>
        public required string EventGuid { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='OwnerName']"/>
        public string? OwnerName { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='Status']"/>
        public required SchedulerEventStatus Status { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='StartUtcMs']"/>
        public required long StartUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='EndUtcMs']"/>
        public required long EndUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='Timezone']"/>
        public string? Timezone { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='IsRecurring']"/>
        [Required]
        public bool IsRecurring { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='IsOngoing']"/>
        [Required]
        public bool IsOngoing { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='IsRemoteOrigin']"/>
        public required bool IsRemoteOrigin { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='OriginParticipantName']"/>
        public required string? OriginParticipantName { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='IsAdministrator']"/>
        [Required]
        public bool IsAdministrator { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='IsLocked']"/>
        [Required]
        public bool IsLocked { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='CanEdit']"/>
        [Required]
        public bool CanEdit { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='HandedOverToName']"/>
        public string? HandedOverToName { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='UnreadChangeCount']"/>
        [Required]
        public int UnreadChangeCount { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='LocalInviteStatus']"/>
        public SchedulerParticipantInviteStatus? LocalInviteStatus { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='LocalAcknowledged']"/>
        [Required]
        public bool LocalAcknowledged { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='LocalRejectReason']"/>
        public string? LocalRejectReason { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='LocalCanPublishNonPartyLineAudio']"/>
        [Required]
        public bool LocalCanPublishNonPartyLineAudio { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='MeshFrozen']"/>
        public required bool MeshFrozen { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='PartitionId']"/>
        public long PartitionId { get; set; } = 1;

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='MismatchedCorePolicy']"/>
        [Required]
        public SchedulerMismatchedCorePolicy MismatchedCorePolicy { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='HostCancelledAtUtcMs']"/>
        public long? HostCancelledAtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='HostCancelReason']"/>
        public string? HostCancelReason { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='HostCancelResolution']"/>
        public SchedulerHostCancelResolution? HostCancelResolution { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='Tags']"/>
        [Required]
        public List<string> Tags { get; set; } = [];

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='PartyLineCount']"/>
        public required int PartyLineCount { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='SiteIds']"/>
        public required List<long> SiteIds { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='GroupIds']"/>
        public required List<long> GroupIds { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='FeedCount']"/>
        public required int FeedCount { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='AcceptedParticipantCount']"/>
        public required int AcceptedParticipantCount { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='InvitedParticipantCount']"/>
        public required int InvitedParticipantCount { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='HostCoreVersions']"/>
        [Required]
        public List<string> HostCoreVersions { get; set; } = [];

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='AwaitingApprovalCount']"/>
        [Required]
        public int AwaitingApprovalCount { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='HostAdminVersion']"/>
        public string? HostAdminVersion { get; set; }

        /// <inheritdoc cref="SchedulerEventSummaryDto" path="/param[@name='LocalAwaitingHostApproval']"/>
        [Required]
        public bool LocalAwaitingHostApproval { get; set; }
    }

    /// <summary>
    /// A party line, for the event detail view. The same key identifies the line in feeds, receives, and handover messages.
    /// </summary>
    /// <param name="PartyLineKey">The unique key.</param>
    /// <param name="Label">The label.</param>
    /// <param name="Page">The Ather page whose display shows this line's panel.</param>
    /// <param name="OrderIndex">The position in the event's party line order.</param>
    public class SchedulerEventPartyLineDto
    {
        /// <inheritdoc cref="SchedulerEventPartyLineDto" path="/param[@name='PartyLineKey']"/>
        public required string PartyLineKey { get; set; }

        /// <inheritdoc cref="SchedulerEventPartyLineDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerEventPartyLineDto" path="/param[@name='Page']"/>
        public string? Page { get; set; }

        /// <inheritdoc cref="SchedulerEventPartyLineDto" path="/param[@name='OrderIndex']"/>
        public required int OrderIndex { get; set; }
    }

    /// <summary>
    /// One participant's response, as an event detail row.
    /// </summary>
    /// <param name="SchedulerParticipantModelId">The participant.</param>
    /// <param name="Name">The name as invited.</param>
    /// <param name="Abbreviation">The abbreviation as invited.</param>
    /// <param name="BaseUrl">The base URL used to reach it.</param>
    /// <param name="IsLocal">True if this is the local participant.</param>
    /// <param name="NameConfirmedAtUtcMs">UTC milliseconds when the human-readable name was last confirmed, or null until it is.</param>
    /// <param name="InviteStatus">The response.</param>
    /// <param name="RespondedAtUtcMs">When it responded, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="Acknowledged">True once the administrator has confirmed the change.</param>
    /// <param name="AcknowledgedAtUtcMs">When it was confirmed, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="RejectReason">Why it declined.</param>
    /// <param name="CanPublishNonPartyLineAudio">True if the participant was invited as an owner, with leave on every party line; false if as a guest, with publish restricted to party-line audio.</param>
    /// <param name="InviteOrder">The order in which it was invited, and the order it accepts in. Administration is handed to the participant with the lowest.</param>
    /// <param name="LastError">Whether the most recent attempt to reach it failed; null if the last attempt succeeded. Like LastPushedAtUtcMs, it persists until another attempt replaces it.</param>
    /// <param name="AdminVersion">The scheduler library version it reported in its accept, or revised acceptance.</param>
    /// <param name="MismatchedCoreVersions">Its Core versions this client, as administrator, has seen that differ from this client's.</param>
    /// <param name="AdmittedDespiteMismatch">True once this client, as administrator, admitted it despite a mismatched Core version.</param>
    public class SchedulerEventParticipantStatusDto
    {
        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='SchedulerParticipantModelId']"/>
        public required long SchedulerParticipantModelId { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='Abbreviation']"/>
        public required string Abbreviation { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='BaseUrl']"/>
        public string? BaseUrl { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='IsLocal']"/>
        public required bool IsLocal { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='NameConfirmedAtUtcMs']"/>
        public long? NameConfirmedAtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='InviteStatus']"/>
        public required SchedulerParticipantInviteStatus InviteStatus { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='RespondedAtUtcMs']"/>
        public long? RespondedAtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='Acknowledged']"/>
        [Required]
        public bool Acknowledged { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='AcknowledgedAtUtcMs']"/>
        public long? AcknowledgedAtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='RejectReason']"/>
        public string? RejectReason { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='CanPublishNonPartyLineAudio']"/>
        [Required]
        public bool CanPublishNonPartyLineAudio { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='InviteOrder']"/>
        [Required]
        public int InviteOrder { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='LastError']"/>
        public string? LastError { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='AdminVersion']"/>
        public string? AdminVersion { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='MismatchedCoreVersions']"/>
        public string? MismatchedCoreVersions { get; set; }

        /// <inheritdoc cref="SchedulerEventParticipantStatusDto" path="/param[@name='AdmittedDespiteMismatch']"/>
        [Required]
        public bool AdmittedDespiteMismatch { get; set; }
    }

    /// <summary>
    /// A feed, as an event detail row.
    /// </summary>
    /// <param name="FeedKey">The client-chosen key the routings refer to.</param>
    /// <param name="Label">The label.</param>
    /// <param name="PublisherParticipantId">The participant publishing it.</param>
    /// <param name="PublisherName">Its publisher's name.</param>
    /// <param name="IsLocal">True if published here.</param>
    /// <param name="PartyLineKey">The party line it is on, or null for "Other".</param>
    /// <param name="OrderIndex">Its position in its party line's feed list.</param>
    /// <param name="LineKey">The stable key for this feed's row: the publishing group's id.</param>
    /// <param name="ShownInPanel">True when this client's feed panel shows this feed to operators.</param>
    /// <param name="SiteId">The site this feed's resource belongs to; null when the group or resource is not known locally (a remote publisher, or removed).</param>
    /// <param name="GroupId">The group this feed aggregates here; null when not known locally.</param>
    /// <param name="ResourceId">The resource (Ather participant) within <paramref name="GroupId"/>; null when not known locally.</param>
    public class SchedulerEventFeedDto
    {
        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='FeedKey']"/>
        public required string FeedKey { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='PublisherParticipantId']"/>
        public required long PublisherParticipantId { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='PublisherName']"/>
        public required string PublisherName { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='IsLocal']"/>
        public required bool IsLocal { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='PartyLineKey']"/>
        public string? PartyLineKey { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='OrderIndex']"/>
        public required int OrderIndex { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='LineKey']"/>
        public string? LineKey { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='ShownInPanel']"/>
        public bool ShownInPanel { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='SiteId']"/>
        public long? SiteId { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='GroupId']"/>
        public long? GroupId { get; set; }

        /// <inheritdoc cref="SchedulerEventFeedDto" path="/param[@name='ResourceId']"/>
        public long? ResourceId { get; set; }
    }

    /// <summary>
    /// One routing among feeds and receives, as a wire pair.
    /// </summary>
    /// <param name="FeedKey">The feed.</param>
    /// <param name="GroupId">The receiving group.</param>
    /// <param name="ResourceId">The receiving resource (the group aggregates its resources).</param>
    public class SchedulerEventReceiveDto
    {
        /// <inheritdoc cref="SchedulerEventReceiveDto" path="/param[@name='FeedKey']"/>
        public required string FeedKey { get; set; }

        /// <inheritdoc cref="SchedulerEventReceiveDto" path="/param[@name='GroupId']"/>
        public required long GroupId { get; set; }

        /// <inheritdoc cref="SchedulerEventReceiveDto" path="/param[@name='ResourceId']"/>
        public required long ResourceId { get; set; }
    }

    /// <summary>
    /// An invitation as heard by this participant, to accept or to decline.
    /// </summary>
    /// <param name="EventId">The event.</param>
    /// <param name="EventName">The event's name.</param>
    /// <param name="HostName">The participant that sent it.</param>
    /// <param name="StartUtcMs">When the event starts, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="EndUtcMs">When the event finishes, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="Status">Its response.</param>
    /// <param name="Acknowledged">Whether it has been actioned.</param>
    /// <param name="AtUtcMs">When it responded, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="Reason">The decline reason, when it declined.</param>
    /// <param name="LastError">Whether its acknowledgement reached the broadcast's administrator; null if it has since landed.</param>
    public class SchedulerInviteResponseDto
    {
        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='EventId']"/>
        public required long EventId { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='EventName']"/>
        public required string EventName { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='HostName']"/>
        public required string HostName { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='StartUtcMs']"/>
        public required long StartUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='EndUtcMs']"/>
        public required long EndUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='Status']"/>
        public required SchedulerParticipantInviteStatus Status { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='Acknowledged']"/>
        public required bool Acknowledged { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='AtUtcMs']"/>
        public required long AtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='Reason']"/>
        public string? Reason { get; set; }

        /// <inheritdoc cref="SchedulerInviteResponseDto" path="/param[@name='LastError']"/>
        public string? LastError { get; set; }
    }

    /// <summary>
    /// A core negotiated for an event, with whether it has been confirmed.
    /// </summary>
    /// <param name="PeerKey">The peer's key.</param>
    /// <param name="DisplayName">Whose Core this is.</param>
    /// <param name="AudioIpAddress">The audio address it was reached at; local to its own network.</param>
    /// <param name="PublicIpAddress">The address other participants reach it at.</param>
    /// <param name="PortBase">The start of its port block.</param>
    /// <param name="PeerIndex">Its sequential index.</param>
    /// <param name="IsLocal">True if provisioned by this client; false if from a received brief.</param>
    /// <param name="PushState">Its state as Control has pushed the event to it.</param>
    /// <param name="LastError">What failed, when push failed.</param>
    /// <param name="LastPushedAtUtcMs">When state was last pushed; null until it has been.</param>
    /// <param name="CoreVersion">The Core version, when reported; null until then.</param>
    public class SchedulerEventCoreDto
    {
        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='PeerKey']"/>
        public required string PeerKey { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='DisplayName']"/>
        public required string DisplayName { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='AudioIpAddress']"/>
        public required string AudioIpAddress { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='PublicIpAddress']"/>
        public string? PublicIpAddress { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='PortBase']"/>
        public required int PortBase { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='PeerIndex']"/>
        public required int PeerIndex { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='IsLocal']"/>
        public required bool IsLocal { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='PushState']"/>
        public SchedulerCorePushState? PushState { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='LastError']"/>
        public string? LastError { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='LastPushedAtUtcMs']"/>
        public long? LastPushedAtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventCoreDto" path="/param[@name='CoreVersion']"/>
        public string? CoreVersion { get; set; }
    }

    /// <summary>
    /// One entry in an event's authoritative change list.
    /// </summary>
    /// <param name="Id">The entry.</param>
    /// <param name="ChangeType">What changed.</param>
    /// <param name="UserName">Who made the change, where attributable.</param>
    /// <param name="AtUtcMs">When, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="Note">Where the details are, where there are any.</param>
    /// <param name="Read">True once seen.</param>
    public class SchedulerEventChangeDto
    {
        /// <inheritdoc cref="SchedulerEventChangeDto" path="/param[@name='Id']"/>
        [Required]
        public long Id { get; set; }

        /// <inheritdoc cref="SchedulerEventChangeDto" path="/param[@name='ChangeType']"/>
        public required SchedulerEventChangeType ChangeType { get; set; }

        /// <inheritdoc cref="SchedulerEventChangeDto" path="/param[@name='UserName']"/>
        public string? UserName { get; set; }

        /// <inheritdoc cref="SchedulerEventChangeDto" path="/param[@name='AtUtcMs']"/>
        public required long AtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerEventChangeDto" path="/param[@name='Note']"/>
        public string? Note { get; set; }

        /// <inheritdoc cref="SchedulerEventChangeDto" path="/param[@name='Read']"/>
        [Required]
        public bool Read { get; set; }
    }

    /// <summary>
    /// One entry in the system-wide activity log.
    /// </summary>
    /// <param name="Id">The entry.</param>
    /// <param name="EventId">The event the change was recorded against.</param>
    /// <param name="EventName">That event's name.</param>
    /// <param name="ChangeType">What changed.</param>
    /// <param name="UserName">Who made the change, where attributable.</param>
    /// <param name="AtUtcMs">When, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="Note">Where the details are, where there are any.</param>
    /// <param name="Read">True once seen.</param>
    public class SchedulerActivityDto
    {
        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='Id']"/>
        public required long Id { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='EventId']"/>
        public required long EventId { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='EventName']"/>
        public required string EventName { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='ChangeType']"/>
        public required SchedulerEventChangeType ChangeType { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='UserName']"/>
        public string? UserName { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='AtUtcMs']"/>
        public required long AtUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='Note']"/>
        public string? Note { get; set; }

        /// <inheritdoc cref="SchedulerActivityDto" path="/param[@name='Read']"/>
        [Required]
        public bool Read { get; set; }
    }

    /// <summary>
    /// Renames an event, and changes its description.
    /// </summary>
    /// <param name="Name">The new name.</param>
    /// <param name="Description">Optional notes on the event.</param>
    public class SchedulerRenameEventDto
    {
        /// <inheritdoc cref="SchedulerRenameEventDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerRenameEventDto" path="/param[@name='Description']"/>
        public string? Description { get; set; }
    }

    /// <summary>
    /// Adds a party line to an event.
    /// </summary>
    /// <param name="Label">The label Ather shows on the panel; defaulted from the 1-based position in the event's party line order when omitted.</param>
    /// <param name="Page">The Ather page whose display shows it; null to use the instance's sole page.</param>
    public class SchedulerAddPartyLineDto
    {
        /// <inheritdoc cref="SchedulerAddPartyLineDto" path="/param[@name='Label']"/>
        public string? Label { get; set; }

        /// <inheritdoc cref="SchedulerAddPartyLineDto" path="/param[@name='Page']"/>
        public string? Page { get; set; }
    }

    /// <summary>
    /// Locks or unlocks an event against re-binding.
    /// </summary>
    /// <param name="Locked">True to lock.</param>
    public class SchedulerSetLockDto
    {
        /// <inheritdoc cref="SchedulerSetLockDto" path="/param[@name='Locked']"/>
        [Required]
        public bool Locked { get; set; }
    }

    /// <summary>
    /// Sets an event's mismatched-Core-version policy.
    /// </summary>
    /// <param name="Policy">The policy.</param>
    public class SchedulerSetMismatchedCorePolicyDto
    {
        /// <inheritdoc cref="SchedulerSetMismatchedCorePolicyDto" path="/param[@name='Policy']"/>
        [Required]
        public SchedulerMismatchedCorePolicy Policy { get; set; }
    }

    /// <summary>
    /// A binding of one party line to a resource at a site.
    /// </summary>
    /// <param name="Id">The unique identifier. Null for a new entry.</param>
    /// <param name="SiteId">The participating site.</param>
    /// <param name="SiteName">The site's name.</param>
    /// <param name="PartyLineKey">The party line's key; the same key identifies it in feeds, receives, and handover messages.</param>
    /// <param name="PartyLineLabel">The party line's label Ather shows on the panel.</param>
    /// <param name="ResourceId">The resource the party line is bound to at this site.</param>
    /// <param name="Label">The resource's label at this site.</param>
    /// <param name="EntityType">Whether it is a Participant or a Link.</param>
    /// <param name="SessionId">The Ather session identifier.</param>
    /// <param name="ChannelIndex">The Ather channel number.</param>
    /// <param name="Inbound">True if it may take from the party line.</param>
    /// <param name="Outbound">True if it may feed the party line.</param>
    /// <param name="AttachState">Where this binding stands with Control: "Pending", "Attached", or "Failed".</param>
    /// <param name="AttachMessage">Why an attach failed, and what was done about it.</param>
    public class SchedulerEventBindingDto
    {
        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='Id']"/>
        public required long Id { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='SiteId']"/>
        public required long SiteId { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='SiteName']"/>
        public required string SiteName { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='PartyLineKey']"/>
        public required string PartyLineKey { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='PartyLineLabel']"/>
        public required string PartyLineLabel { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='ResourceId']"/>
        public required long ResourceId { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='EntityType']"/>
        public required EntityType EntityType { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='SessionId']"/>
        public required uint SessionId { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='ChannelIndex']"/>
        public required int ChannelIndex { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='Inbound']"/>
        public required bool Inbound { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='Outbound']"/>
        public required bool Outbound { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='AttachState']"/>
        public string? AttachState { get; set; }

        /// <inheritdoc cref="SchedulerEventBindingDto" path="/param[@name='AttachMessage']"/>
        public string? AttachMessage { get; set; }
    }

    /// <summary>
    /// An event, in full, for the detail view.
    /// </summary>
    /// <param name="Description">Notes on the event.</param>
    /// <param name="PartyLines">Its party lines.</param>
    /// <param name="Feeds">Its feeds.</param>
    /// <param name="Receives">Its routing.</param>
    /// <param name="Participants">Each participant's response.</param>
    /// <param name="Cores">Its cores, with push state.</param>
    /// <param name="PartyLineRoles">Each party line's selectable client roles.</param>
    /// <param name="Bindings">Every participant's binding of each party line, so routing among feeds and receives can be drawn across participants.</param>
    /// <param name="Changes">The record of changes to the event and its objects.</param>
    /// <param name="StreamCodec">The on-wire codec of the event's scheduled lines.</param>
    /// <param name="StreamSampleRate">The output sample rate.</param>
    /// <param name="StreamPacketTimeMicroseconds">The output packet time.</param>
    /// <param name="Firewall">The firewall plan this client's event needs; null when it is not the broadcast.</param>
    public class SchedulerEventDetailDto : SchedulerEventSummaryDto
    {
        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Description']"/>
        public string? Description { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='PartyLines']"/>
        public required List<SchedulerEventPartyLineDto> PartyLines { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Feeds']"/>
        public required List<SchedulerEventFeedDto> Feeds { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Receives']"/>
        public required List<SchedulerEventReceiveDto> Receives { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Participants']"/>
        public required List<SchedulerEventParticipantStatusDto> Participants { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Cores']"/>
        public required List<SchedulerEventCoreDto> Cores { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='PartyLineRoles']"/>
        public List<SchedulerPartyLineRolesDto>? PartyLineRoles { get; set; } = [];

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='StreamCodec']"/>
        [Required]
        public string StreamCodec { get; set; } = "L16";

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='StreamSampleRate']"/>
        [Required]
        public int StreamSampleRate { get; set; } = 48000;

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='StreamPacketTimeMicroseconds']"/>
        [Required]
        public int StreamPacketTimeMicroseconds { get; set; } = 10000;

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Bindings']"/>
        [Required]
        public List<SchedulerEventBindingDto> Bindings { get; set; } = [];

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Changes']"/>
        public required List<SchedulerEventChangeDto> Changes { get; set; }

        /// <inheritdoc cref="SchedulerEventDetailDto" path="/param[@name='Firewall']"/>
        public SchedulerFirewallDto? Firewall { get; set; }
    }

    /// <summary>
    /// What a scheduler client needs to render the schedule without polling: its participant, its sites with their groups, and its events.
    /// </summary>
    /// <param name="Participants">Every scheduler participant, with its online state and, where known, its failover cluster; the local one first.</param>
    /// <param name="Sites">Every site on every participant reachable from here.</param>
    /// <param name="Groups">The same, at group detail.</param>
    /// <param name="Events">The same, as events aggregating them.</param>
    /// <param name="ServerNowUtcMs">The server's clock, in UTC milliseconds since the Unix epoch, at the moment of the request. Present the timeline "now" relative to it rather than the client's own clock, which may differ; event times are UTC milliseconds and unaffected.</param>
    public class SchedulerScheduleDto
    {
        /// <inheritdoc cref="SchedulerScheduleDto" path="/param[@name='Participants']"/>
        public required List<SchedulerParticipantDto> Participants { get; set; }

        /// <inheritdoc cref="SchedulerScheduleDto" path="/param[@name='Sites']"/>
        public required List<SchedulerSiteDto> Sites { get; set; }

        /// <inheritdoc cref="SchedulerScheduleDto" path="/param[@name='Groups']"/>
        public required List<SchedulerGroupDto> Groups { get; set; }

        /// <inheritdoc cref="SchedulerScheduleDto" path="/param[@name='Events']"/>
        public required List<SchedulerEventSummaryDto> Events { get; set; }

        /// <inheritdoc cref="SchedulerScheduleDto" path="/param[@name='ServerNowUtcMs']"/>
        public required long ServerNowUtcMs { get; set; }
    }
}
