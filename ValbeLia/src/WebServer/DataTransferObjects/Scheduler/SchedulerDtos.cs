using System.ComponentModel.DataAnnotations;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects.Scheduler;

/// <summary>
/// Last-known details of the local scheduler participant.
/// </summary>
public class SchedulerLocalParticipantDto
{
    public long? Id { get; set; }
    public required string Name { get; set; }
    public required string Abbreviation { get; set; }
    public required string BaseUrl { get; set; }
}

public class SchedulerParticipantDto
{
    public required long Id { get; set; }
    public required string Name { get; set; }
    public required string Abbreviation { get; set; }
    public required bool IsLocal { get; set; }
    public string? BaseUrl { get; set; }
    /// <summary>
    /// LastSeenAtUtcMs is Unix milliseconds in UTC and stays null until the participant has been
    /// seen.
    /// </summary>
    public long? LastSeenAtUtcMs { get; set; }

    /// <summary>
    /// Null while this name was taken from an invitation and not yet confirmed
    /// by the scheduler it came from.
    /// </summary>
    public long? NameConfirmedAtUtcMs { get; set; }
    public string? AdminId { get; set; }
    /// <summary>
    /// CaFingerprint is reported with the participant so its certificate authority can be
    /// identified; this DTO only carries the value.
    /// </summary>
    public string? CaFingerprint { get; set; }
}

/// <summary>
/// Creating or editing a scheduler site.
/// </summary>
public class SchedulerSiteDto
{
    public long? Id { get; set; }
    public required long SchedulerParticipantModelId { get; set; }
    public required string Name { get; set; }
    public required string Code { get; set; }

    public long? AtherInstanceModelId { get; set; }

    /// <summary>
    /// Read-only display of <see cref="AtherInstanceModelId" />.
    /// </summary>
    public string? AtherInstanceName { get; set; }
    /// <summary>
    /// Null means schedulerless for ATHER instance administration.
    /// </summary>
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

    /// <summary>
    /// Readonly display: last synced configuration name for this binding.
    /// </summary>
    public string? AudioNetworkConfigurationName { get; set; }

    /// <summary>
    /// The ANC is no longer the core's active configuration.
    /// </summary>
    public bool ConfigurationNotActive { get; set; }
    public bool SchedulingNotLicensed { get; set; }
    /// <summary>
    /// The port range bounds are both null or both set, and with both set, 40000 and 40009 give ten
    /// ports.
    /// </summary>
    public int? SchedulerPortRangeStart { get; set; }
    public int? SchedulerPortRangeEnd { get; set; }
    /// <summary>
    /// AllowedResourceCount limits how many resources of the site can be marked Allowed.
    /// </summary>
    public int AllowedResourceCount { get; set; }
    public string? Description { get; set; }

    public int? OpusBitrate { get; set; }
    /// <summary>
    /// OpusFec is required where the other Opus settings may be null, because a bool has no unset
    /// state to fall back on.
    /// </summary>
    [Required]
    public bool OpusFec { get; set; }
    public int? OpusExpectedLossPercent { get; set; }
    public int? OpusComplexity { get; set; }

    /// <summary>
    /// Encoding of audio exchanged with this scheduler's peers.
    /// </summary>
    [Required]
    public string StreamCodec { get; set; } = "L16";
    [Required]
    public int StreamSampleRate { get; set; } = 48000;
    [Required]
    public int StreamPacketTimeMicroseconds { get; set; } = 10000;
}

public class SchedulerGroupResourceDto
{
    public required long ResourceId { get; set; }
    public required string Label { get; set; }
    public required EntityType EntityType { get; set; }
    public required bool CanFeed { get; set; }
    public required bool CanTake { get; set; }
}

public class SchedulerGroupDto
{
    public long? Id { get; set; }
    public required long SiteId { get; set; }
    public required string Name { get; set; }
    public string? Description { get; set; }
    public string? Prefix { get; set; }
    public int OrderIndex { get; set; }
    [Required]
    public List<SchedulerGroupResourceDto> Resources { get; set; } = new();
}

/// <summary>
/// A resource on a site.
/// </summary>
public class SchedulerSiteResourceDto
{
    public long? Id { get; set; }
    public required EntityType EntityType { get; set; }
    /// <summary>
    /// SessionId and ChannelIndex together locate the resource in the core configuration, and Label
    /// can change without affecting that location.
    /// </summary>
    public required uint SessionId { get; set; }
    public required int ChannelIndex { get; set; }
    public required string Label { get; set; }
    public required string ConfigurationLabel { get; set; }

    [Required]
    public bool Allowed { get; set; }
    [Required]
    public bool CanFeed { get; set; }
    [Required]
    public bool CanTake { get; set; }
    /// <summary>
    /// MissingFromConfiguration keeps a stored resource visible after it has disappeared from the
    /// active configuration, so events still pointing at it can be shown.
    /// </summary>
    [Required]
    public bool MissingFromConfiguration { get; set; }

    /// <summary>
    /// Every slot group this resource belongs to. Empty means none.
    /// </summary>
    public List<long>? GroupIds { get; set; }
    /// <summary>
    /// PartnerResourceId is the partner chosen by hand, while AutomaticPartners lists the ones
    /// derived by the server and reported separately.
    /// </summary>
    public long? PartnerResourceId { get; set; }
    public string? PartnerLabel { get; set; }

    /// <summary>
    /// Events that use this resource.
    /// </summary>
    [Required]
    public List<SchedulerResourceUsageDto> UsedBy { get; set; } = new();

    public List<SchedulerResourcePartnerDto> AutomaticPartners { get; set; } = new();
}

public class SchedulerResourcePartnerDto
{
    public required string Label { get; set; }
    public required string Source { get; set; }
    public string? PartyLineLabel { get; set; }
}

public class SchedulerResourcePartnerSetDto
{
    public long? PartnerResourceId { get; set; }
}

/// <summary>
/// The stored resources of a site.
/// </summary>
public class SchedulerSiteResourcesDto
{
    public required long SiteId { get; set; }
    /// <summary>
    /// Null when this entry is schedulerless for ATHER administration
    /// (<see cref="SchedulerSiteDto.AtherInstanceAudioNetworkConfigurationModelId" />).
    /// </summary>
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public required List<SchedulerSiteResourceDto> Resources { get; set; }
}

public class SchedulerResourceUsageDto
{
    public required long EventId { get; set; }
    public required string EventName { get; set; }
    public required long StartUtcMs { get; set; }
    public required long EndUtcMs { get; set; }
    public required bool Running { get; set; }
    public required string Usage { get; set; }
}

/// <summary>
/// The whole site as it should look afterwards; <see cref="Confirmed"/> is false
/// until the operator has seen
/// <see cref="SchedulerSetSiteResourcesResultDto.AffectedEvents"/> and agrees.
/// </summary>
public class SchedulerSetSiteResourcesDto
{
    public required List<SchedulerSiteResourceDto> Resources { get; set; }
    /// <summary>
    /// Sending with Confirmed false only previews the change. The result reports NeedsConfirmation
    /// together with AffectedEvents, and the operator then resends with Confirmed true to apply it.
    /// </summary>
    public bool Confirmed { get; set; }
}

public class SchedulerSetSiteResourcesResultDto
{
    public required bool Success { get; set; }
    public string? Message { get; set; }
    [Required]
    public bool NeedsConfirmation { get; set; }
    [Required]
    public int DetachedFromLiveEvents { get; set; }

    [Required]
    public List<SchedulerResourceUsageDto> AffectedEvents { get; set; } = new();
}

public class SchedulerPortRangeDto
{
    public required int SchedulerPortRangeStart { get; set; }
    public required int SchedulerPortRangeEnd { get; set; }

    /// <summary>
    /// False when the live core was not reachable.
    /// </summary>
    public bool CorePushed { get; set; }
}

public class SchedulerFirewallRuleDto
{
    public required string Direction { get; set; }
    public required string Protocol { get; set; }
    public required int Port { get; set; }
    /// <summary>
    /// Port and PortEnd give an inclusive span, and a single port has both set to the same value.
    /// </summary>
    public required int PortEnd { get; set; }
    public string? Peer { get; set; }
    public required string Purpose { get; set; }
}

/// <summary>
/// The rules a scheduler-side core needs opened, and the Windows command that
/// opens them.
/// </summary>
public class SchedulerFirewallDto
{
    public required List<SchedulerFirewallRuleDto> Rules { get; set; }
    public required string CommandText { get; set; }
}

public class SchedulerCreatePartyLineDto
{
    public required string Label { get; set; }
    public string? Page { get; set; }
}

/// <summary>
/// A feed declared on an event. With no <see cref="PartyLineKey"/>
/// it is an anyway-line.
/// </summary>
public record SchedulerFeedInputDto
{
    /// <summary>
    /// FeedKey may be null on a new feed; SchedulerReceiveInputDto must refer to an existing feed
    /// by its key.
    /// </summary>
    public string? FeedKey { get; set; }
    public required long GroupId { get; set; }
    public required long ResourceId { get; set; }
    /// <summary>
    /// PartyLineKey ties the feed to a party line of the event, such as one created from
    /// PartyLines.
    /// </summary>
    public string? PartyLineKey { get; set; }
    public string? Label { get; set; }
}

public class SchedulerReceiveInputDto
{
    public required string FeedKey { get; set; }
    public required long GroupId { get; set; }
    public required long ResourceId { get; set; }
}

public class SchedulerInviteInputDto
{
    /// <summary>
    /// Where the recipient's hub can reach this core over HTTPS.
    /// </summary>
    public required string BaseUrl { get; set; }

    /// <summary>
    /// Send this invite's party's feeds even off their party line.
    /// </summary>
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
/// Creating a scheduled event.
/// </summary>
public class SchedulerCreateEventDto
{
    public required string Name { get; set; }
    public string? Description { get; set; }
    public string? OwnerName { get; set; }
    public required long StartUtcMs { get; set; }
    /// <summary>
    /// EndUtcMs is required and has no default. It is Unix milliseconds in UTC like StartUtcMs, and
    /// its meaning for an ongoing event depends on the server.
    /// </summary>
    [Required]
    public long EndUtcMs { get; set; }
    [Required]
    public bool IsOngoing { get; set; }
    public string? Timezone { get; set; }
    [Required]
    public bool IsRecurring { get; set; }
    /// <summary>
    /// RecurringEvery and RecurringUnit are read together, so 2 with a weekly unit means every
    /// second week, and both are read only when IsRecurring is set.
    /// </summary>
    public int? RecurringEvery { get; set; }
    public SchedulerRecurringUnit? RecurringUnit { get; set; }
    public required List<SchedulerCreatePartyLineDto> PartyLines { get; set; }
    public required List<long> SiteIds { get; set; }
    [Required]
    public List<string> Tags { get; set; } = new();
    [Required]
    public List<SchedulerInviteInputDto> Invites { get; set; } = new();
    [Required]
    public List<SchedulerFeedInputDto> Feeds { get; set; } = new();
    [Required]
    public List<SchedulerReceiveInputDto> Receives { get; set; } = new();
}

public class SchedulerAcceptInviteDto
{
    /// <summary>
    /// Accepting an invitation picks the local sites and routing in a single request, using the
    /// same feed and receive shapes as event creation.
    /// </summary>
    public required List<long> SiteIds { get; set; }
    public List<SchedulerFeedInputDto> Feeds { get; set; } = new();
    public List<SchedulerReceiveInputDto> Receives { get; set; } = new();
}

public class SchedulerSetRoutingDto
{
    /// <summary>
    /// Feeds and Receives replace the event's routing as a whole, so anything left out is dropped.
    /// </summary>
    public List<SchedulerFeedInputDto> Feeds { get; set; } = new();
    public List<SchedulerReceiveInputDto> Receives { get; set; } = new();
}

public class SchedulerPartyLineRolesDto
{
    public required string PartyLineKey { get; set; }
    [Required]
    public List<long> RoleIds { get; set; } = new();
}
