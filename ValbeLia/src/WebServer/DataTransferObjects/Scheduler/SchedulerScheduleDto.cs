using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>Everything the scheduling screens need to draw a list in one call - Events and the people and rooms they refer to.</summary>
public class SchedulerScheduleDto
{
    /// <summary>
    /// Everything the Events rows refer to by id, so the screen resolves them without more calls.
    /// </summary>
    public required List<SchedulerParticipantDto> Participants { get; set; }
    public required List<SchedulerSiteDto> Sites { get; set; }
    public required List<SchedulerGroupDto> Groups { get; set; }
    public required List<SchedulerEventSummaryDto> Events { get; set; }

    /// <summary>Unix time in milliseconds, UTC, as this Core's clock reads now.</summary>
    public required long ServerNowUtcMs { get; set; }
}

/// <summary>Who a message is from - Name and Abbreviation identify the participant, BaseUrl is where its admin is reached.</summary>
public class SchedulerFederationParticipantDto
{
    /// <summary>
    /// Name together with Abbreviation identifies the participant, so the pair should match what
    /// that station reports about itself.
    /// </summary>
    public required string Name { get; set; }
    public required string Abbreviation { get; set; }
    public required string BaseUrl { get; set; }
}

/// <summary>One participant in the roster that comes with the invite, with their state where this station knows it.</summary>
public class SchedulerFederationRosterEntryDto
{
    /// <summary>
    /// The participant this entry is about.
    /// </summary>
    public required SchedulerFederationParticipantDto Participant { get; set; }
    /// <summary>
    /// Only as far as the sending station knows; it may lag the participant's real answer.
    /// </summary>
    public required SchedulerParticipantInviteStatus Status { get; set; }
}

/// <summary>One Virtual Core on the event's mesh.</summary>
public class SchedulerFederationCoreDto
{
    /// <summary>
    /// Stable key that names this Core across every station on the mesh.
    /// </summary>
    public required string PeerKey { get; set; }
    public required string DisplayName { get; set; }
    public required string AudioIpAddress { get; set; }
    /// <summary>
    /// First port of this Core's range; each station adds its own slot from PeerIndex.
    /// </summary>
    public required int PortBase { get; set; }

    /// <summary>Alphabetical position from 0, for deriving the port slot here.</summary>
    public int PeerIndex { get; set; }
}

/// <summary>One Party Line as the origin designed it.</summary>
public class SchedulerFederationPartyLineDto
{
    public required string PartyLineKey { get; set; }
    public required string Label { get; set; }

    /// <summary>
    /// Null when the page follows from the Label.
    /// </summary>
    public string? Page { get; set; }
    /// <summary>
    /// Position of the line in the origin's design, from the top.
    /// </summary>
    public required int OrderIndex { get; set; }

    /// <summary>The origin's own slot for it; the receiver derives its own from peer index.</summary>
    public int? PortSlot { get; set; }
}

/// <summary>One Feed as the origin designed it.</summary>
public class SchedulerFederationFeedDto
{
    /// <summary>
    /// Shared across stations, so a feed is matched by this key and not by a local id.
    /// </summary>
    public required string FeedKey { get; set; }
    public required string Label { get; set; }
    public required SchedulerFederationParticipantDto Publisher { get; set; }
    /// <summary>
    /// Null for a feed outside any Party Line, which stays off the mesh.
    /// </summary>
    public string? PartyLineKey { get; set; }
    public required int OrderIndex { get; set; }

    /// <summary>Rederived by the receiver - Here only as the origin's own record of where it sits.</summary>
    public int? PortSlot { get; set; }
}

/// <summary>An event invitation - Everything the invited participant needs to show the event and answer it.</summary>
public class SchedulerFederationInviteDto
{
    /// <summary>
    /// The shared identity every later message for this event carries.
    /// </summary>
    public required string EventGuid { get; set; }
    public required string Name { get; set; }
    public string? Description { get; set; }
    public string? OwnerName { get; set; }
    public required long StartUtcMs { get; set; }

    /// <summary>Zero for an open-ended run.</summary>
    public required long EndUtcMs { get; set; }
    /// <summary>
    /// Display zone only; the times above stay in UTC.
    /// </summary>
    public string? Timezone { get; set; }
    public bool IsRecurring { get; set; }
    /// <summary>
    /// Used only when IsRecurring; together with RecurringUnit it gives the interval, for example 2
    /// and Week for every two weeks.
    /// </summary>
    public int? RecurringEvery { get; set; }
    public SchedulerRecurringUnit? RecurringUnit { get; set; }
    public bool IsOngoing { get; set; }
    /// <summary>
    /// The host station that the reply goes back to.
    /// </summary>
    public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
    public required List<SchedulerFederationPartyLineDto> PartyLines { get; set; }
    /// <summary>
    /// Defaults to empty, so an invite without tags still arrives with an empty list rather than a
    /// null one.
    /// </summary>
    public List<string> Tags { get; set; } = new();
    public List<SchedulerFederationFeedDto> Feeds { get; set; } = new();

    /// <summary>The origin's upper bound - The receiver uses what it finds locally, never more than this.</summary>
    public int? ReservedPortSlots { get; set; }

    /// <summary>This invited participant's operator's cap on non Party Line publishing, set by its rosterer.</summary>
    public bool CanPublishNonPartyLineAudio { get; set; }

    /// <summary>This invited participant's operator's cap on inviting others.</summary>
    public bool CanInviteOthers { get; set; }

    /// <summary>The event's declared ST 2110 audio shape.</summary>
    public string? StreamCodec { get; set; }
    /// <summary>
    /// Null when the origin declared no stream shape.
    /// </summary>
    public int? StreamSampleRate { get; set; }
    public int? StreamPacketTimeMicroseconds { get; set; }

    /// <summary>The whole roster when the sender can see it.</summary>
    public List<SchedulerFederationRosterEntryDto>? Participants { get; set; }
}

/// <summary>An invited participant's answer to the host.</summary>
public class SchedulerFederationResponseDto
{
    /// <summary>
    /// Ties the reply to the host's event by its shared identity.
    /// </summary>
    public required string EventGuid { get; set; }
    public required SchedulerFederationParticipantDto RespondingParticipant { get; set; }
    /// <summary>
    /// False means a decline, and Reason may carry why.
    /// </summary>
    public required bool Accepted { get; set; }

    /// <summary>The responding participant's Virtual Cores.</summary>
    public List<SchedulerFederationCoreDto> Cores { get; set; } = new();
    /// <summary>
    /// Feeds the responding participant will publish into the event.
    /// </summary>
    public List<SchedulerFederationFeedDto> Feeds { get; set; } = new();
    public string? Reason { get; set; }

    /// <summary>A free text note from the responding participant for the host - Kept separate from <see cref="Reason"/>, which is reserved for a decline.</summary>
    public string? Message { get; set; }
}

/// <summary>The host confirming receipt of a response.</summary>
public class SchedulerFederationAcknowledgeDto
{
    /// <summary>
    /// Names the event whose response is being acknowledged.
    /// </summary>
    public required string EventGuid { get; set; }
    public required SchedulerFederationParticipantDto Participant { get; set; }
}

/// <summary>A request that the invite for an event be sent to a target participant.</summary>
public class SchedulerFederationRequestInviteDto
{
    /// <summary>
    /// The event the invite is asked for.
    /// </summary>
    public required string EventGuid { get; set; }
    public required SchedulerFederationParticipantDto RequestingParticipant { get; set; }

    /// <summary>The BaseUrl of the participant asked for.</summary>
    public required string TargetBaseUrl { get; set; }
}

/// <summary>The frozen mesh - Sent to every invited participant once everything has answered.</summary>
public class SchedulerFederationMeshDto
{
    /// <summary>
    /// The event this mesh belongs to.
    /// </summary>
    public required string EventGuid { get; set; }
    public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
    public required List<SchedulerFederationCoreDto> Cores { get; set; }
    /// <summary>
    /// When the mesh stopped taking changes; answers after this are too late.
    /// </summary>
    public required long FrozenAtUtcMs { get; set; }

    /// <summary>Carried on the mesh and not just the invite - The origin can re-time an event before it freezes.</summary>
    public required long StartUtcMs { get; set; }
    /// <summary>
    /// Zero for an open-ended run, as on the invite.
    /// </summary>
    public required long EndUtcMs { get; set; }

    /// <summary>The roster, so a participant can see every member.</summary>
    public List<SchedulerFederationRosterEntryDto>? Participants { get; set; }
}

/// <summary>An origin's re-timed schedule, passed on to each participant.</summary>
public class SchedulerFederationScheduleDto
{
    /// <summary>
    /// The event being re-timed.
    /// </summary>
    public required string EventGuid { get; set; }
    public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
    /// <summary>
    /// The new window replaces the old one in full.
    /// </summary>
    public required long StartUtcMs { get; set; }
    public required long EndUtcMs { get; set; }

    /// <summary>The event's whole feed list, so a receiver never holds stale feeds.</summary>
    public List<SchedulerFederationFeedDto>? Feeds { get; set; }

    /// <summary>The roster as the sender knows it.</summary>
    public List<SchedulerFederationRosterEntryDto>? Participants { get; set; }
}

/// <summary>An origin's cancellation, passed on to each participant.</summary>
public class SchedulerFederationCancelDto
{
    /// <summary>
    /// The event being cancelled.
    /// </summary>
    public required string EventGuid { get; set; }
    public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
    /// <summary>
    /// Null when the origin gave no reason.
    /// </summary>
    public string? Reason { get; set; }

    /// <summary>Whether this message removes an already cancelled event.</summary>
    public bool Removed { get; set; }
}

/// <summary>A plain acknowledgement for the federation endpoints.</summary>
public class SchedulerFederationAckDto
{
    /// <summary>
    /// False only from Refused; a too-late answer is still accepted.
    /// </summary>
    public required bool Accepted { get; set; }
    public string? Message { get; set; }

    /// <summary>True when a response was accepted after the host had already frozen the mesh.</summary>
    public bool TooLate { get; set; }

    /// <summary>
    /// Accepts without flags; a message is optional.
    /// </summary>
    public static SchedulerFederationAckDto Ok(string? message = null) =>
        new() { Accepted = true, Message = message };

    /// <summary>
    /// Still accepts, but flags that the mesh was already frozen so the caller knows its answer
    /// came too late.
    /// </summary>
    public static SchedulerFederationAckDto AnsweredTooLate(string message) =>
        new() { Accepted = true, TooLate = true, Message = message };

    /// <summary>
    /// The only factory that refuses, and it always carries a message explaining why.
    /// </summary>
    public static SchedulerFederationAckDto Refused(string message) =>
        new() { Accepted = false, Message = message };
}
