using ValbeLia.Models.Enums;
using ValbeLia.WebServer.Models;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects.Scheduler
{
    /// <summary>
    /// A registered scheduler site.
    /// </summary>
    /// <param name="Id">The unique identifier. Null for a new entry.</param>
    /// <param name="SchedulerParticipantModelId">The associated scheduler participant.</param>
    /// <param name="Name">The name.</param>
    /// <param name="Code">The IFB code; unique.</param>
    /// <param name="AtherInstanceModelId">The Ather instance.</param>
    /// <param name="AtherInstanceAudioNetworkConfigurationModelId">The audio network configuration.</param>
    /// <param name="ConfigurationNotActive">True if the audio network configuration is not active.</param>
    /// <param name="SchedulingNotLicensed">True if the Ather instance does not have scheduling.</param>
    /// <param name="SchedulerPortRangeStart">The operator's inbound UDP port range start; null if unset.</param>
    /// <param name="SchedulerPortRangeEnd">The operator's inbound UDP port range end; null if unset.</param>
    /// <param name="SchedulerAudioAddress">The operator's audio address override; null to use the system's audio interface address.</param>
    /// <param name="Failover">The site's cluster/failover definition; null when unclustered.</param>
    /// <param name="AllowedResourceCount">The number of owned resources offered to events.</param>
    /// <param name="Description">The description.</param>
    /// <param name="OpusBitrate">The Opus bitrate in bits per second; null to use the Ather default.</param>
    /// <param name="OpusFec">Whether Opus inband forward error correction is enabled.</param>
    /// <param name="OpusExpectedLossPercent">The expected packet loss percentage used for FEC; null to use the Ather default.</param>
    /// <param name="OpusComplexity">The encoder complexity, 0 (lowest) to 10 (best quality); null to use the Ather default.</param>
    /// <param name="StreamCodec">The on-wire codec for the secondary audio channel.</param>
    /// <param name="StreamSampleRate">The secondary audio channel sample rate in Hz.</param>
    /// <param name="StreamPacketTimeMicroseconds">The secondary audio channel packet time.</param>
    public class SchedulerSiteDto
    {
        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='Id']"/>
        public long? Id { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='SchedulerParticipantModelId']"/>
        public required long SchedulerParticipantModelId { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='Code']"/>
        public required string Code { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='AtherInstanceModelId']"/>
        public long? AtherInstanceModelId { get; set; }

        /// <summary>
        /// The Ather instance label.
        /// </summary>
        public string? AtherInstanceName { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='AtherInstanceAudioNetworkConfigurationModelId']"/>
        public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <summary>
        /// The audio network configuration label.
        /// </summary>
        public string? AudioNetworkConfigurationName { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='ConfigurationNotActive']"/>
        public bool ConfigurationNotActive { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='SchedulingNotLicensed']"/>
        public bool SchedulingNotLicensed { get; set; }

        /// <summary>
        /// The Core version of the participant, refreshed by a heartbeat.
        /// </summary>
        public string? CoreVersion { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='SchedulerPortRangeStart']"/>
        public int? SchedulerPortRangeStart { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='SchedulerPortRangeEnd']"/>
        public int? SchedulerPortRangeEnd { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='SchedulerAudioAddress']"/>
        public string? SchedulerAudioAddress { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='Failover']"/>
        public SchedulerSiteFailoverDto? Failover { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='AllowedResourceCount']"/>
        public int AllowedResourceCount { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='Description']"/>
        public string? Description { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='StreamCodec']"/>
        [Required]
        public string StreamCodec { get; set; } = "L16";

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='OpusBitrate']"/>
        public int? OpusBitrate { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='OpusFec']"/>
        [Required]
        public bool OpusFec { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='OpusExpectedLossPercent']"/>
        public int? OpusExpectedLossPercent { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='OpusComplexity']"/>
        public int? OpusComplexity { get; set; }

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='StreamSampleRate']"/>
        [Required]
        public int StreamSampleRate { get; set; } = 48000;

        /// <inheritdoc cref="SchedulerSiteDto" path="/param[@name='StreamPacketTimeMicroseconds']"/>
        [Required]
        public int StreamPacketTimeMicroseconds { get; set; } = 10000;
    }

    /// <summary>
    /// A resource owned by a site, with its group role assigned.
    /// </summary>
    /// <param name="ResourceId">The owned resource.</param>
    /// <param name="Label">The display label.</param>
    /// <param name="EntityType">The entity type.</param>
    /// <param name="CanFeed">True if the resource may be a feed here.</param>
    /// <param name="CanTake">True if the resource may be a receive here.</param>
    public class SchedulerGroupResourceDto
    {
        /// <inheritdoc cref="SchedulerGroupResourceDto" path="/param[@name='ResourceId']"/>
        public required long ResourceId { get; set; }

        /// <inheritdoc cref="SchedulerGroupResourceDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerGroupResourceDto" path="/param[@name='EntityType']"/>
        public required EntityType EntityType { get; set; }

        /// <inheritdoc cref="SchedulerGroupResourceDto" path="/param[@name='CanFeed']"/>
        public required bool CanFeed { get; set; }

        /// <inheritdoc cref="SchedulerGroupResourceDto" path="/param[@name='CanTake']"/>
        public required bool CanTake { get; set; }
    }

    /// <summary>
    /// A group at a site.
    /// </summary>
    /// <param name="Id">The unique identifier. Null for a new entry.</param>
    /// <param name="SiteId">The site.</param>
    /// <param name="Name">The name.</param>
    /// <param name="Description">The description.</param>
    /// <param name="Prefix">The event-scoped namespace prefix.</param>
    /// <param name="OrderIndex">The position among the site's groups.</param>
    /// <param name="Resources">Every owned resource, with its role assigned (possibly empty).</param>
    public class SchedulerGroupDto
    {
        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='Id']"/>
        public long? Id { get; set; }

        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='SiteId']"/>
        public required long SiteId { get; set; }

        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='Name']"/>
        public required string Name { get; set; }

        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='Description']"/>
        public string? Description { get; set; }

        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='Prefix']"/>
        public string? Prefix { get; set; }

        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='OrderIndex']"/>
        public int OrderIndex { get; set; }

        /// <inheritdoc cref="SchedulerGroupDto" path="/param[@name='Resources']"/>
        [Required]
        public List<SchedulerGroupResourceDto> Resources { get; set; } = [];
    }

    /// <summary>
    /// A resource as seen by a site's admin, merging the owned resources with the locally enumerated configuration.
    /// </summary>
    /// <param name="Id">The owned resource; null for a configuration-only resource.</param>
    /// <param name="EntityType">The entity type.</param>
    /// <param name="SessionId">The Ather session.</param>
    /// <param name="ChannelIndex">The Ather channel.</param>
    /// <param name="Label">The configuration label.</param>
    /// <param name="ConfigurationLabel">The configuration label, when different.</param>
    /// <param name="Allowed">True if offered to events.</param>
    /// <param name="CanFeed">True if the resource may be a feed here.</param>
    /// <param name="CanTake">True if the resource may be a receive here.</param>
    /// <param name="MissingFromConfiguration">True if the resource is allowed but no longer in the configuration.</param>
    /// <param name="GroupIds">The groups this resource belongs to here.</param>
    /// <param name="PartnerResourceId">The partner resource; null when there is none.</param>
    /// <param name="PartnerLabel">The partner resource's label.</param>
    public class SchedulerSiteResourceDto
    {
        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='Id']"/>
        public long? Id { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='EntityType']"/>
        public required EntityType EntityType { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='SessionId']"/>
        public required uint SessionId { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='ChannelIndex']"/>
        public required int ChannelIndex { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='ConfigurationLabel']"/>
        public required string ConfigurationLabel { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='Allowed']"/>
        [Required]
        public bool Allowed { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='CanFeed']"/>
        [Required]
        public bool CanFeed { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='CanTake']"/>
        [Required]
        public bool CanTake { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='MissingFromConfiguration']"/>
        [Required]
        public bool MissingFromConfiguration { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='GroupIds']"/>
        public List<long>? GroupIds { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='PartnerResourceId']"/>
        public long? PartnerResourceId { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourceDto" path="/param[@name='PartnerLabel']"/>
        public string? PartnerLabel { get; set; }

        /// <summary>
        /// The other resources derived as this resource's partner ("X").
        /// </summary>
        public List<SchedulerResourcePartnerDto> AutomaticPartners { get; set; } = [];

        /// <summary>
        /// The live events and slots this resource is used or reserved by.
        /// </summary>
        [Required]
        public List<SchedulerResourceUsageDto> UsedBy { get; set; } = [];
    }

    /// <summary>
    /// A resource partner, either persisted or derived from the X/Y activation pairs.
    /// </summary>
    /// <param name="Label">The partner's label, for the interface.</param>
    /// <param name="Source">What the other end is: "Core", "Receive only", or "Feed only".</param>
    /// <param name="PartyLineLabel">The party line label, where the users are together on a party line.</param>
    public class SchedulerResourcePartnerDto
    {
        /// <inheritdoc cref="SchedulerResourcePartnerDto" path="/param[@name='Label']"/>
        public required string Label { get; set; }

        /// <inheritdoc cref="SchedulerResourcePartnerDto" path="/param[@name='Source']"/>
        public required string Source { get; set; }

        /// <inheritdoc cref="SchedulerResourcePartnerDto" path="/param[@name='PartyLineLabel']"/>
        public string? PartyLineLabel { get; set; }
    }

    /// <summary>
    /// Sets a resource's partner, or turns automatic pairing off.
    /// </summary>
    /// <param name="PartnerResourceId">The partner resource; null to turn pairing off.</param>
    public class SchedulerResourcePartnerSetDto
    {
        /// <inheritdoc cref="SchedulerResourcePartnerSetDto" path="/param[@name='PartnerResourceId']"/>
        public long? PartnerResourceId { get; set; }
    }

    /// <summary>
    /// A resource's configuration at a site, for the selection grid.
    /// </summary>
    /// <param name="SiteId">The site being administered.</param>
    /// <param name="AtherInstanceAudioNetworkConfigurationModelId">The audio network configuration in effect.</param>
    /// <param name="Resources">The resources, with their current state.</param>
    public class SchedulerSiteResourcesDto
    {
        /// <inheritdoc cref="SchedulerSiteResourcesDto" path="/param[@name='SiteId']"/>
        public required long SiteId { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourcesDto" path="/param[@name='AtherInstanceAudioNetworkConfigurationModelId']"/>
        public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }

        /// <inheritdoc cref="SchedulerSiteResourcesDto" path="/param[@name='Resources']"/>
        public required List<SchedulerSiteResourceDto> Resources { get; set; }
    }

    /// <summary>
    /// A live event, or a future event holding a reservation, that uses or reserves a resource.
    /// </summary>
    /// <param name="EventId">The event.</param>
    /// <param name="EventName">The event's name.</param>
    /// <param name="StartUtcMs">When the event starts, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="EndUtcMs">When the event finishes, in UTC milliseconds since the Unix epoch.</param>
    /// <param name="EventGuid">The event's GUID, present only when the brief came from a remote host.</param>
    /// <param name="Running">True while the event is running.</param>
    /// <param name="Usage">What the event uses the resource for.</param>
    public class SchedulerResourceUsageDto
    {
        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='EventId']"/>
        public required long EventId { get; set; }

        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='EventName']"/>
        public required string EventName { get; set; }

        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='StartUtcMs']"/>
        public required long StartUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='EndUtcMs']"/>
        public required long EndUtcMs { get; set; }

        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='EventGuid']"/>
        public string EventGuid { get; set; } = string.Empty;

        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='Running']"/>
        public required bool Running { get; set; }

        /// <inheritdoc cref="SchedulerResourceUsageDto" path="/param[@name='Usage']"/>
        public required string Usage { get; set; }
    }

    /// <summary>
    /// The full set of resources being overwritten, to confirm a configuration switch.
    /// </summary>
    /// <param name="Resources">The full replacement set, including the roles and groups of unchanged resources.</param>
    /// <param name="Confirmed">True to go through with detaching from affected events.</param>
    public class SchedulerSetSiteResourcesDto
    {
        /// <inheritdoc cref="SchedulerSetSiteResourcesDto" path="/param[@name='Resources']"/>
        public required List<SchedulerSiteResourceDto> Resources { get; set; }

        /// <inheritdoc cref="SchedulerSetSiteResourcesDto" path="/param[@name='Confirmed']"/>
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// The result of setting a site's resources.
    /// </summary>
    /// <param name="Success">True if the resources were stored.</param>
    /// <param name="Message">Why they were not, or a note on what was detached.</param>
    /// <param name="NeedsConfirmation">True if the switch needs confirming because events would be torn down.</param>
    /// <param name="DetachedFromLiveEvents">How many live-event bindings were detached.</param>
    /// <param name="AffectedEvents">Each affected event and its start and end, in order of starting.</param>
    public class SchedulerSetSiteResourcesResultDto
    {
        /// <inheritdoc cref="SchedulerSetSiteResourcesResultDto" path="/param[@name='Success']"/>
        public required bool Success { get; set; }

        /// <inheritdoc cref="SchedulerSetSiteResourcesResultDto" path="/param[@name='Message']"/>
        public string? Message { get; set; }

        /// <inheritdoc cref="SchedulerSetSiteResourcesResultDto" path="/param[@name='NeedsConfirmation']"/>
        [Required]
        public bool NeedsConfirmation { get; set; }

        /// <inheritdoc cref="SchedulerSetSiteResourcesResultDto" path="/param[@name='DetachedFromLiveEvents']"/>
        [Required]
        public int DetachedFromLiveEvents { get; set; }

        /// <inheritdoc cref="SchedulerSetSiteResourcesResultDto" path="/param[@name='AffectedEvents']"/>
        [Required]
        public List<SchedulerResourceUsageDto> AffectedEvents { get; set; } = [];
    }

    /// <summary>
    /// An audio network address configured to carry audio to this participant.
    /// </summary>
    /// <param name="SchedulerAudioAddress">The address; null to use whatever the system arrangement offers.</param>
    public class SchedulerAudioAddressDto
    {
        /// <inheritdoc cref="SchedulerAudioAddressDto" path="/param[@name='SchedulerAudioAddress']"/>
        public string? SchedulerAudioAddress { get; set; }
    }

    /// <summary>
    /// A participant's failover cluster identity and its per-peer reachability.
    /// </summary>
    /// <param name="ClusterName">The cluster's network name.</param>
    /// <param name="StandbyName">The standby node's name; null for a single-site cluster.</param>
    /// <param name="WitnessName">The witness's name.</param>
    /// <param name="VirtualIp">The cluster virtual IP.</param>
    /// <param name="CarriesEvents">True if this site carries the scheduler event workflow.</param>
    public class SchedulerSiteFailoverDto
    {
        /// <inheritdoc cref="SchedulerSiteFailoverDto" path="/param[@name='ClusterName']"/>
        public required string ClusterName { get; set; }

        /// <inheritdoc cref="SchedulerSiteFailoverDto" path="/param[@name='StandbyName']"/>
        public string? StandbyName { get; set; }

        /// <inheritdoc cref="SchedulerSiteFailoverDto" path="/param[@name='WitnessName']"/>
        public string? WitnessName { get; set; }

        /// <inheritdoc cref="SchedulerSiteFailoverDto" path="/param[@name='VirtualIp']"/>
        public string? VirtualIp { get; set; }

        /// <inheritdoc cref="SchedulerSiteFailoverDto" path="/param[@name='CarriesEvents']"/>
        [Required]
        public bool CarriesEvents { get; set; }
    }

    /// <summary>
    /// A participant's reserved inbound UDP port block and the control verdict on it.
    /// </summary>
    /// <param name="SchedulerPortRangeStart">The block's first port.</param>
    /// <param name="SchedulerPortRangeEnd">The block's last port, inclusive.</param>
    /// <param name="CorePushed">True when Control has the range pushed to the participant's Core.</param>
    public class SchedulerPortRangeDto
    {
        /// <inheritdoc cref="SchedulerPortRangeDto" path="/param[@name='SchedulerPortRangeStart']"/>
        public required int SchedulerPortRangeStart { get; set; }

        /// <inheritdoc cref="SchedulerPortRangeDto" path="/param[@name='SchedulerPortRangeEnd']"/>
        public required int SchedulerPortRangeEnd { get; set; }

        /// <inheritdoc cref="SchedulerPortRangeDto" path="/param[@name='CorePushed']"/>
        public bool CorePushed { get; set; }
    }

    /// <summary>
    /// One Windows Firewall rule.
    /// </summary>
    /// <param name="Direction">"Inbound" or "Outbound".</param>
    /// <param name="Protocol">"UDP" or "TCP"; handshake carries both.</param>
    /// <param name="Port">The local port, or the first of a range for inbound.</param>
    /// <param name="PortEnd">The last port of an inbound range; zero when outbound.</param>
    /// <param name="Peer">The remote IP; null for the administration origin.</param>
    /// <param name="Purpose">What the hole is for, for the interface list.</param>
    public class SchedulerFirewallRuleDto
    {
        /// <inheritdoc cref="SchedulerFirewallRuleDto" path="/param[@name='Direction']"/>
        public required string Direction { get; set; }

        /// <inheritdoc cref="SchedulerFirewallRuleDto" path="/param[@name='Protocol']"/>
        public required string Protocol { get; set; }

        /// <inheritdoc cref="SchedulerFirewallRuleDto" path="/param[@name='Port']"/>
        public required int Port { get; set; }

        /// <inheritdoc cref="SchedulerFirewallRuleDto" path="/param[@name='PortEnd']"/>
        public required int PortEnd { get; set; }

        /// <inheritdoc cref="SchedulerFirewallRuleDto" path="/param[@name='Peer']"/>
        public string? Peer { get; set; }

        /// <inheritdoc cref="SchedulerFirewallRuleDto" path="/param[@name='Purpose']"/>
        public required string Purpose { get; set; }
    }

    /// <summary>
    /// The firewall plan an event needs, and a script that opens it on Windows.
    /// </summary>
    /// <param name="Rules">The rules, for the interface list.</param>
    /// <param name="CommandText">The netsh script; run it from an administrator prompt to open the holes.</param>
    public class SchedulerFirewallDto
    {
        /// <inheritdoc cref="SchedulerFirewallDto" path="/param[@name='Rules']"/>
        public required List<SchedulerFirewallRuleDto> Rules { get; set; }

        /// <inheritdoc cref="SchedulerFirewallDto" path="/param[@name='CommandText']"/>
        public required string CommandText { get; set; }
    }
}
