/*
 * Declares the WebSocket subscription enums: the action, subscribe or unsubscribe, and the channel
 * it names. Channel members take implicit numbers in order, so inserting one mid-list shifts every
 * later value wherever channels travel as numbers.
 */
namespace ValbeLia.WebServer.Models;

public enum WebSocketSubscriptionAction
{
    Subscribe,

    Unsubscribe
}

public enum WebSocketChannel
{
    AtherInstancesStatus,

    PtpStatus,

    SystemStatus,

    AudioRecordingsInProgress,

    AudioMonitoringInProgress,

    ActiveOutboundStreams,

    AudioDbLevels,

    AtherInstancesMdns,

    InstanceLogs,

    AutomationEvents,

    SdpRecords,

    InstancePtpStatus,

    InstanceCrosspointActivators,

    InstancePartyLineMembers,

    InstanceNetworkInterfaces,

    InstanceSipStatus,

    InstanceIncomingCall,

    InstanceSystemInfo,

    InstanceDtmf,

    InstanceSystemEvents,

    ConfigurationDrift,

    ArcherGpio
}
