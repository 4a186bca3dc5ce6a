/*
 * Message shapes for federating one scheduler event across several servers: an invite, the reply
 * to it, acknowledgements, requests to invite or change, administrator handover, mesh and schedule
 * updates, cancellation, and the generic ack each one can get back. Each event is identified by
 * its EventGuid string, and each server by a SchedulerFederationParticipantDto nested in most of
 * the other shapes. Times are long millisecond counts in fields whose names end in UtcMs. The ack
 * class has no logic beyond static factories, and each one fixes a particular combination of its
 * flags.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects.Scheduler
{
    /// <summary>
    /// Identity of one participating server: display name, abbreviation and base URL are required,
    /// while AdminVersion may be null when the version is not sent.
    /// </summary>
    public class SchedulerFederationParticipantDto
    {
        public required string Name { get; set; }
        public required string Abbreviation { get; set; }
        public required string BaseUrl { get; set; }
        public string? AdminVersion { get; set; }
    }

    /// <summary>
    /// One roster row pairing a participant with its invite status; InviteOrder is nullable here,
    /// unlike in the handover participant below.
    /// </summary>
    public class SchedulerFederationRosterEntryDto
    {
        public required SchedulerFederationParticipantDto Participant { get; set; }
        public required SchedulerParticipantInviteStatus Status { get; set; }
        public int? InviteOrder { get; set; }
    }

    /// <summary>
    /// One entry of an event's change history, keyed by ChangeGuid; ActorName and Note are
    /// optional.
    /// </summary>
    public class SchedulerFederationChangeDto
    {
        public required string ChangeGuid { get; set; }
        public required SchedulerEventChangeType ChangeType { get; set; }
        public string? ActorName { get; set; }
        public required long AtUtcMs { get; set; }
        public string? Note { get; set; }
    }

    /// <summary>
    /// One Core contributed by a participant, addressed by AudioIpAddress plus a required PortBase.
    /// PeerIndex is not required, so it is 0 when a sender leaves it out.
    /// </summary>
    public class SchedulerFederationCoreDto
    {
        public required string PeerKey { get; set; }
        public required string DisplayName { get; set; }
        public required string AudioIpAddress { get; set; }
        public string? PublicIpAddress { get; set; }
        public required int PortBase { get; set; }
        public int PeerIndex { get; set; }
        public string? CoreVersion { get; set; }
    }

    /// <summary>
    /// A party line, keyed by PartyLineKey and placed by OrderIndex; Page and PortSlot are
    /// optional.
    /// </summary>
    public class SchedulerFederationPartyLineDto
    {
        public required string PartyLineKey { get; set; }
        public required string Label { get; set; }
        public string? Page { get; set; }
        public required int OrderIndex { get; set; }
        public int? PortSlot { get; set; }
    }

    /// <summary>
    /// An audio feed published by one participant; PartyLineKey is null for a feed not tied to a
    /// party line.
    /// </summary>
    public class SchedulerFederationFeedDto
    {
        public required string FeedKey { get; set; }
        public required string Label { get; set; }
        public required SchedulerFederationParticipantDto Publisher { get; set; }
        public string? PartyLineKey { get; set; }
        public required int OrderIndex { get; set; }
        public int? PortSlot { get; set; }
    }

    /// <summary>
    /// The full event as sent to an invited participant. Members marked required must be set in the
    /// object initializer, and a deserializer rejects a payload that lacks them. Tags and Feeds
    /// start as empty lists, so an invite that omits them yields empty lists, not null.
    /// Participants and CoreVersions have no default and stay null when absent.
    /// </summary>
    public class SchedulerFederationInviteDto
    {
        public required string EventGuid { get; set; }
        public required string Name { get; set; }
        public string? Description { get; set; }
        public string? OwnerName { get; set; }
        public required long StartUtcMs { get; set; }
        public required long EndUtcMs { get; set; }
        public string? Timezone { get; set; }
        public bool IsRecurring { get; set; }
        /// <summary>
        /// RecurringEvery and RecurringUnit are nullable, so a non-recurring invite can leave both
        /// unset.
        /// </summary>
        public int? RecurringEvery { get; set; }
        public SchedulerRecurringUnit? RecurringUnit { get; set; }
        public bool IsOngoing { get; set; }
        public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
        public required List<SchedulerFederationPartyLineDto> PartyLines { get; set; }
        public List<SchedulerFederationFeedDto> Feeds { get; set; } = new List<SchedulerFederationFeedDto>();
        public int? ReservedPortSlots { get; set; }
        public bool CanPublishNonPartyLineAudio { get; set; }

        /// <summary>This invited participant's operator's cap on inviting others.</summary>
        public bool CanInviteOthers { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// The stream settings are nullable, so any of codec, sample rate or packet time can be
        /// left unstated.
        /// </summary>
        public string? StreamCodec { get; set; }
        public int? StreamSampleRate { get; set; }
        public int? StreamPacketTimeMicroseconds { get; set; }
        public List<SchedulerFederationRosterEntryDto>? Participants { get; set; }
        public List<string>? CoreVersions { get; set; }
        public string? MismatchedCorePolicy { get; set; }
    }

    /// <summary>
    /// An invited participant's answer. Accepted is required, Reason and Message are optional, and
    /// Cores and Feeds default to empty lists.
    /// </summary>
    public class SchedulerFederationResponseDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto RespondingParticipant { get; set; }
        public required bool Accepted { get; set; }
        public string? Reason { get; set; }
        public string? Message { get; set; }
        public List<SchedulerFederationCoreDto> Cores { get; set; } = new List<SchedulerFederationCoreDto>();
        public List<SchedulerFederationFeedDto> Feeds { get; set; } = new List<SchedulerFederationFeedDto>();
    }

    /// <summary>
    /// Names the event and the participant that is acknowledging it.
    /// </summary>
    public class SchedulerFederationAcknowledgeDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto Participant { get; set; }
    }

    /// <summary>
    /// Asks for an invite to be sent on the requester's behalf to the server at TargetBaseUrl.
    /// </summary>
    public class SchedulerFederationRequestInviteDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto RequestingParticipant { get; set; }
        public required string TargetBaseUrl { get; set; }
    }

    /// <summary>
    /// Only EventGuid, RequestingParticipant and Kind are required; the nullable fields after them
    /// carry whatever values the requested change uses.
    /// </summary>
    public class SchedulerFederationRequestChangeDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto RequestingParticipant { get; set; }
        public required SchedulerFederationChangeKind Kind { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public long? EndUtcMs { get; set; }
        public string? TargetBaseUrl { get; set; }
        public string? PartyLineLabel { get; set; }
        public string? PartyLinePage { get; set; }
    }

    /// <summary>
    /// A participant's full standing as passed to a new administrator; InviteOrder is required
    /// here, and CoreKeys defaults to an empty list.
    /// </summary>
    public class SchedulerFederationHandoverParticipantDto
    {
        public required SchedulerFederationParticipantDto Participant { get; set; }
        public required SchedulerParticipantInviteStatus Status { get; set; }
        public required int InviteOrder { get; set; }
        public bool CanPublishNonPartyLineAudio { get; set; }
        public bool Acknowledged { get; set; }
        public List<string> CoreKeys { get; set; } = new List<string>();
        public string? MismatchedCoreVersions { get; set; }
        public bool AdmittedDespiteMismatch { get; set; }
    }

    /// <summary>
    /// The whole event state handed to a new administrator. Unlike the invite, every collection
    /// here is required, so the receiver gets party lines, feeds, Cores and participants in full.
    /// </summary>
    public class SchedulerFederationHandoverDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto FormerAdministrator { get; set; }
        public required string Name { get; set; }
        public string? Description { get; set; }
        public required long StartUtcMs { get; set; }
        public required long EndUtcMs { get; set; }
        public required bool IsLocked { get; set; }
        public required int ReservedPortSlots { get; set; }
        /// <summary>
        /// Null when the mesh has not been frozen.
        /// </summary>
        public long? MeshFrozenAtUtcMs { get; set; }
        public required List<SchedulerFederationPartyLineDto> PartyLines { get; set; }
        public required List<SchedulerFederationFeedDto> Feeds { get; set; }
        public required List<SchedulerFederationCoreDto> Cores { get; set; }
        public required List<SchedulerFederationHandoverParticipantDto> Participants { get; set; }
        public SchedulerFederationChangeDto? Change { get; set; }
        public string? MismatchedCorePolicy { get; set; }
    }

    /// <summary>
    /// Tells participants which server took over from which, with an optional change record.
    /// </summary>
    public class SchedulerFederationAdministratorChangedDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto FormerAdministrator { get; set; }
        public required SchedulerFederationParticipantDto NewAdministrator { get; set; }
        public SchedulerFederationChangeDto? Change { get; set; }
    }

    /// <summary>
    /// The frozen Core mesh: FrozenAtUtcMs and the Cores list are required, and the roster is
    /// optional.
    /// </summary>
    public class SchedulerFederationMeshDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
        public required List<SchedulerFederationCoreDto> Cores { get; set; }
        public List<SchedulerFederationRosterEntryDto>? Participants { get; set; }
        public required long FrozenAtUtcMs { get; set; }
        public required long StartUtcMs { get; set; }
        public required long EndUtcMs { get; set; }
    }

    /// <summary>
    /// A schedule update in which only the event, origin and times are required. Every other member
    /// is nullable, so a null member means the sender left it out.
    /// </summary>
    public class SchedulerFederationScheduleDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
        public required long StartUtcMs { get; set; }
        public required long EndUtcMs { get; set; }
        public List<SchedulerFederationFeedDto>? Feeds { get; set; }
        public List<SchedulerFederationRosterEntryDto>? Participants { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public bool? IsLocked { get; set; }
        public List<SchedulerFederationPartyLineDto>? PartyLines { get; set; }
        public List<SchedulerFederationChangeDto>? Changes { get; set; }
        public List<string>? CoreVersions { get; set; }
        public string? MismatchedCorePolicy { get; set; }
    }

    /// <summary>
    /// Cancellation notice; Removed and ForceEnd default to false when omitted.
    /// </summary>
    public class SchedulerFederationCancelDto
    {
        public required string EventGuid { get; set; }
        public required SchedulerFederationParticipantDto OriginParticipant { get; set; }
        public string? Reason { get; set; }
        public bool Removed { get; set; }
        public bool ForceEnd { get; set; }
    }

    /// <summary>
    /// The generic reply to a federation message. Accepted alone does not give the outcome, because
    /// several factories set it to true together with another flag.
    /// </summary>
    public class SchedulerFederationAckDto
    {
        public required bool Accepted { get; set; }
        public string? Message { get; set; }
        public bool TooLate { get; set; }
        public SchedulerFederationParticipantDto? CurrentAdministrator { get; set; }
        public bool PendingApproval { get; set; }
        public bool NotAdmitted { get; set; }

        /// <summary>
        /// Plain success: Accepted is true and no other flag is set.
        /// </summary>
        public static SchedulerFederationAckDto Ok(string? message = null)
        {
            return new SchedulerFederationAckDto { Accepted = true, Message = message };
        }

        /// <summary>
        /// Accepted is true but PendingApproval is also set, so a caller that checks only Accepted
        /// would treat a pending request as done.
        /// </summary>
        public static SchedulerFederationAckDto AwaitingApproval(string message)
        {
            return new SchedulerFederationAckDto { Accepted = true, PendingApproval = true, Message = message };
        }

        /// <summary>
        /// Accepted is true here as well, so NotAdmitted is the only thing that tells this apart
        /// from Ok.
        /// </summary>
        public static SchedulerFederationAckDto Declined(string message)
        {
            return new SchedulerFederationAckDto { Accepted = true, NotAdmitted = true, Message = message };
        }

        /// <summary>
        /// Accepted with TooLate set, for an answer that arrived too late.
        /// </summary>
        public static SchedulerFederationAckDto AnsweredTooLate(string message)
        {
            return new SchedulerFederationAckDto { Accepted = true, TooLate = true, Message = message };
        }

        /// <summary>
        /// The only factory other than Redirect that sets Accepted to false, and it sets no other
        /// flag.
        /// </summary>
        public static SchedulerFederationAckDto Refused(string message)
        {
            return new SchedulerFederationAckDto { Accepted = false, Message = message };
        }

        /// <summary>
        /// Reads administrator.Name to build the message, so administrator must not be null.
        /// CurrentAdministrator carries the server the sender should go to instead.
        /// </summary>
        public static SchedulerFederationAckDto Redirect(SchedulerFederationParticipantDto administrator)
        {
            return new SchedulerFederationAckDto
            {
                Accepted = false,
                Message = "this participant handed the event to " + administrator.Name,
                CurrentAdministrator = administrator
            };
        }
    }
}
