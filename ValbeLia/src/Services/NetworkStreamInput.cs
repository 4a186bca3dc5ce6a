using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Payload for creating or updating a network stream.
/// </summary>
/// <param name="Entity">Network stream entity.</param>
/// <param name="EntityId">ID of the linked entity.</param>
/// <param name="DestinationId">Optional ID of a destination entity to link to.</param>
/// <param name="InstanceId">Instance the stream belongs to.</param>
/// <param name="ConfigurationId">Configuration the stream belongs to.</param>
/// <param name="Name">Stream name.</param>
/// <param name="Sending">True = sender, false = receiver.</param>
/// <param name="Address">Address of the stream endpoint.</param>
/// <param name="Port">Port of the stream endpoint.</param>
/// <param name="Transport">Transport type.</param>
/// <param name="TcpRole">TCP role.</param>
/// <param name="MulticastSenderIp">Multicast sender IP.</param>
/// <param name="Codec">Audio codec.</param>
/// <param name="Channels">Channel count.</param>
/// <param name="Enabled">Enable / disable flag.</param>
/// <param name="SecurityMethod">The stream's security method (StreamSecrets.Method of its security JSON); null when unsecured.</param>
public sealed record NetworkStreamInput(
    NetworkStreamEntity         Entity,
    long?                       EntityId,
    long?                       DestinationId,
    long                        InstanceId,
    long                         ConfigurationId,
    string                      Name,
    bool                        Sending,
    string                      Address,
    int?                        Port,
    string                      Transport,
    string                      TcpRole,
    string                      MulticastSenderIp,
    string                      Codec,
    int?                        Channels,
    bool                        Enabled,
    string?                     SecurityMethod = null);
