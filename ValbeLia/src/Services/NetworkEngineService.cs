namespace ValbeLia.Services
{
    /// <summary>Input data for building a NetworkCore model.</summary>
    public sealed record NetworkCoreInput(
        long                              InstanceId,
        string                            Name,
        bool                              Online,
        IReadOnlyList<long>               ConfigurationIds,
        string                            GrpcUri,
        bool                              GrpcTlsActive,
        int                               RpcPort,
        int?                              SipPort,
        int?                              MeshCoreId,
        string                            PublicIpAddress,
        string                            PtpInterfaceAddress,
        string                            AudioInterfaceAddress,
        int                               PtpDomain,
        bool                              IgnoreMasterClock,
        string                            SdpAddress,
        int                               SdpPort,
        int                               MulticastTtl,
        int                               AudioDscp,
        int                               VideoDscp,
        bool                              NmosEnabled,
        int                               NmosPort,
        int                               NmosEventsPort,
        bool                              NmosControllerEnabled,
        int                               NmosControllerPort,
        IReadOnlyList<(string Name, string IpAddress)> StoredInterfaces,
        PtpState                          Ptp,
        NetworkCoreLive                   Live,
        IReadOnlyList<MulticastInterfaceFact>? StoredInterfaceFacts = null,
        string?                           CloudPlatform = null);

    /// <summary>Input data for building a NetworkGroup model.</summary>
    public sealed record NetworkGroupInput(
        long                ConfigurationId,
        string              Name,
        bool                IntrameshEnabled,
        IReadOnlyList<long> InstanceIds,
        IReadOnlyList<string> VirtualIps);
}
