/*
 * Converts remote-address proto messages to web DTOs and back, one address or a whole list at a
 * time. SRT settings travel as a JSON string on the DTO side and as a settings message on the
 * proto side, and SrtSettingsJsonHelper converts between the two. That conversion happens only
 * when the transport is SRT. Live status flows from proto to DTO only.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Conversions between the remote connection (address) proto messages and the web‑interface DTOs.
    /// </summary>
    public static class RemoteAddressDtoExtensions
    {
        /// <summary>
        /// SrtSettingsJson is filled only for SRT transports and is null for every other transport.
        /// LiveStatus stays null when the proto has no status message.
        /// </summary>
        public static RemoteAddressDto ToDto(this RemoteAddress address) => new()
        {
            IpAddress = address.IpAddress,
            Port = address.Port,
            DestinationInterfaceAddress = address.DestinationInterfaceAddress,
            TransportProtocol = address.TransportProtocol,
            TcpRole = address.TcpRole,
            SrtSettingsJson = address.TransportProtocol == TransportProtocol.Srt ? SrtSettingsJsonHelper.Format(address.SrtSettings) : null,
            MulticastSenderIp = address.MulticastSenderIp,
            ClockReference = address.ClockReference,
            LiveStatus = address.LiveStatus?.ToDto()
        };

        public static List<RemoteAddressDto> ToDtos(this List<RemoteAddress> addresses)
            => addresses.Select(s => s.ToDto()).ToList();

        public static RemoteAddress ToProto(this RemoteAddressDto address)
        {
            var proto = new RemoteAddress()
            {
                IpAddress = address.IpAddress,
                Port = address.Port,
                DestinationInterfaceAddress = address.DestinationInterfaceAddress,
                TransportProtocol = address.TransportProtocol,
                TcpRole = address.TcpRole,
                MulticastSenderIp = address.MulticastSenderIp ?? string.Empty,
                ClockReference = address.ClockReference
            };

            // SRT settings are read only for SRT transports, so JSON left on a DTO with another
            // transport is ignored.
            if (address.TransportProtocol == TransportProtocol.Srt)
            {
                var settings = SrtSettingsJsonHelper.Parse(address.SrtSettingsJson);
                // When the JSON yields no settings, SrtSettings is left unset rather than assigned
                // null.
                if (settings != null)
                    proto.SrtSettings = settings;
            }

            return proto;
        }

        public static List<RemoteAddress> ToProto(this List<RemoteAddressDto> addresses)
            => addresses.Select(s => s.ToProto()).ToList();
    }
}
