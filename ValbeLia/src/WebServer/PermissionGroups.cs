namespace ValbeLia.WebServer;

/// <summary>
/// Section names of <see cref="AuthorizationPolicies.Policies"/>; a policy name is a section
/// followed by <see cref="Access.ReadSuffix"/> or <see cref="Access.WriteSuffix"/>.
/// </summary>
public static class PermissionGroups
{
    /// <summary>
    /// A policy name is one of these values plus a suffix from Access, and it must equal an
    /// AppPermission member name. A new section therefore needs a constant here and both a _Read
    /// and a _Write member in AppPermission.
    /// </summary>
    public const string AudioNetworkConfigurations = "AudioNetworkConfigurations";
    public const string SystemSettings = "SystemSettings";
    public const string UserSettings = "UserSettings";
    public const string EventLog = "EventLog";
    public const string PanelConfigurations = "PanelConfigurations";
    public const string AtherInstances = "AtherInstances";
    public const string InboundStreams = "InboundStreams";
    public const string OutboundStreams = "OutboundStreams";
    public const string OutputDeviceAudio = "OutputDeviceAudio";
    public const string RemoteChannelToOutputDeviceAudio = "RemoteChannelToOutputDeviceAudio";
    public const string AudioStreamChannelAssociation = "AudioStreamChannelAssociation";
    public const string InputDeviceAudioStream = "InputDeviceAudioStream";
    public const string PartyLines = "PartyLines";
    public const string AudioFiles = "AudioFiles";
    public const string ToneChannels = "ToneChannels";
    public const string AudioRecordings = "AudioRecordings";
    public const string Transcribers = "Transcribers";
    public const string SipAccounts = "SipAccounts";
    public const string StreamRouting = "StreamRouting";
    public const string PacketForwarding = "PacketForwarding";
    public const string SystemConfiguration = "SystemConfiguration";
}

/// <summary>The suffixes that SectionAuthorizationRegistration appends to a section.</summary>
public static class Access
{
    /// <summary>
    /// AppPermission spells these suffixes out in its member names, so a changed suffix no longer
    /// matches any member.
    /// </summary>
    public const string ReadSuffix = "_Read";
    public const string WriteSuffix = "_Write";
}

/// <summary>Every section policy as a name (use with nameof).</summary>
public enum AppPermission
{
    /// <summary>
    /// Only the member names matter, through nameof. Each name must be a PermissionGroups value
    /// followed by ReadSuffix or WriteSuffix. The numeric values shift whenever a member is
    /// inserted.
    /// </summary>
    AudioNetworkConfigurations_Read, AudioNetworkConfigurations_Write,
    SystemSettings_Read, SystemSettings_Write,
    UserSettings_Read, UserSettings_Write,
    EventLog_Read, EventLog_Write,
    PanelConfigurations_Read, PanelConfigurations_Write,
    AtherInstances_Read, AtherInstances_Write,
    InboundStreams_Read, InboundStreams_Write,
    OutboundStreams_Read, OutboundStreams_Write,
    OutputDeviceAudio_Read, OutputDeviceAudio_Write,
    RemoteChannelToOutputDeviceAudio_Read, RemoteChannelToOutputDeviceAudio_Write,
    AudioStreamChannelAssociation_Read, AudioStreamChannelAssociation_Write,
    InputDeviceAudioStream_Read, InputDeviceAudioStream_Write,
    PartyLines_Read, PartyLines_Write,
    AudioFiles_Read, AudioFiles_Write,
    ToneChannels_Read, ToneChannels_Write,
    AudioRecordings_Read, AudioRecordings_Write,
    Transcribers_Read, Transcribers_Write,
    SipAccounts_Read, SipAccounts_Write,
    StreamRouting_Read, StreamRouting_Write,
    PacketForwarding_Read, PacketForwarding_Write,
    SystemConfiguration_Read, SystemConfiguration_Write,
}

/// <summary>Policies that are not sections.</summary>
public static class IdentityPolicies
{
    /// <summary>The "Administrators" policy: the LocalAdministrator role.</summary>
    public const string Admin = ValbeLia.Security.AccessScope.AdministratorPolicy;
}
