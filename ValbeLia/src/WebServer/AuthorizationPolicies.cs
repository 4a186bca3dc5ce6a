/*
 * Holds the names used to gate endpoints. Paired string constants cover the sections that have
 * read and write policies, and a list gives the section names for which policies are made. Each
 * constant's value is its section name, an underscore, and Read or Write, and every section named
 * in a constant also appears in Policies.
 */
using System.Collections.Generic;

namespace ValbeLia.WebServer;

/// <summary>
/// Authorization policy names for every section an endpoint can be gated on.
/// </summary>
public static class AuthorizationPolicies
{
    /// <summary>
    /// Identifiers drop the underscore but values keep it, e.g. InboundStreamsRead holds
    /// "InboundStreams_Read". The string value, not the identifier, is the policy name.
    /// </summary>
    public const string InboundStreamsRead = "InboundStreams_Read";
    public const string InboundStreamsWrite = "InboundStreams_Write";

    public const string AudioNetworkConfigurationsRead = "AudioNetworkConfigurations_Read";
    public const string AudioNetworkConfigurationsWrite = "AudioNetworkConfigurations_Write";

    public const string AtherInstancesRead = "AtherInstances_Read";
    public const string AtherInstancesWrite = "AtherInstances_Write";

    public const string AudioFilesRead = "AudioFiles_Read";
    public const string AudioFilesWrite = "AudioFiles_Write";

    public const string ToneChannelsRead = "ToneChannels_Read";
    public const string ToneChannelsWrite = "ToneChannels_Write";

    public const string AudioRecordingsRead = "AudioRecordings_Read";
    public const string AudioRecordingsWrite = "AudioRecordings_Write";

    public const string TranscribersRead = "Transcribers_Read";
    public const string TranscribersWrite = "Transcribers_Write";

    public const string SipAccountsRead = "SipAccounts_Read";
    public const string SipAccountsWrite = "SipAccounts_Write";

    public const string StreamRoutingRead = "StreamRouting_Read";
    public const string StreamRoutingWrite = "StreamRouting_Write";

    public const string PacketForwardingRead = "PacketForwarding_Read";
    public const string PacketForwardingWrite = "PacketForwarding_Write";

    /// <summary>
    /// Below, Policies holds 21 section names, more than the 11 that have constants here. The
    /// property has no setter, but the list it returns is shared by all callers and can still be
    /// changed.
    /// </summary>
    public const string SystemConfigurationRead = "SystemConfiguration_Read";
    public const string SystemConfigurationWrite = "SystemConfiguration_Write";

    /// <summary>
    /// Section names that authorization policies are made for.
    /// </summary>
    public static List<string> Policies { get; } = new List<string>
    {
        "AudioNetworkConfigurations",
        "SystemSettings",
        "UserSettings",
        "EventLog",
        "PanelConfigurations",
        "AtherInstances",
        "InboundStreams",
        "OutboundStreams",
        "OutputDeviceAudio",
        "RemoteChannelToOutputDeviceAudio",
        "AudioStreamChannelAssociation",
        "InputDeviceAudioStream",
        "PartyLines",
        "AudioFiles",
        "ToneChannels",
        "AudioRecordings",
        "Transcribers",
        "SipAccounts",
        "StreamRouting",
        "PacketForwarding",
        "SystemConfiguration"
    };
}
