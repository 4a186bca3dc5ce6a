/*
 * Converts a SIP account's configuration between the web DTO, the proto message and the persisted
 * model. Proto and DTO both hold the transport as an enum, while the model holds a string, so
 * Utilities converts it in each direction. Allow lists are copied into new lists on each
 * conversion, so no two forms share a list. A null allow list in a DTO or model becomes empty.
 */
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// A SIP account's configuration. The counterpart of <see cref="ValbeLia.Models.SipAccountModel"/>
    /// on the proto surface; the model stores the transport as a string — see
    /// <see cref="SipUserAgentDtoExtensions"/> below.
    /// </summary>
    public class SipAccountDto
    {
        public uint SessionId { get; set; }
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string Domain { get; set; } = string.Empty;
        public string OutboundProxy { get; set; } = string.Empty;
        /// <summary>
        /// Starts empty, though a caller or deserializer can still set it to null; the converters
        /// below check for that.
        /// </summary>
        public List<string> AllowList { get; set; } = new();

        public int Port { get; set; }
        public TransportProtocol TransportProtocol { get; set; }

        public bool AutoAnswer { get; set; }

        public bool StrictAllowList { get; set; }

        public bool SkipRegistration { get; set; }
    }

    public static class SipUserAgentDtoExtensions
    {
        /// <summary>
        /// The proto's repeated AllowList has no setter, so entries are added after the object is
        /// built.
        /// </summary>
        public static SipAccount ToProto(this SipAccountDto dto)
        {
            var proto = new SipAccount
            {
                SessionId = dto.SessionId,
                Username = dto.Username,
                Password = dto.Password,
                DisplayName = dto.DisplayName,
                Domain = dto.Domain,
                Port = dto.Port,
                TransportProtocol = dto.TransportProtocol,
                OutboundProxy = dto.OutboundProxy,
                AutoAnswer = dto.AutoAnswer,
                StrictAllowList = dto.StrictAllowList,
                SkipRegistration = dto.SkipRegistration,
            };
            // Guards against a null list, which AddRange would reject; a null list leaves the
            // proto's list empty.
            if (dto.AllowList != null) proto.AllowList.AddRange(dto.AllowList);
            return proto;
        }

        /// <summary>
        /// Copies every field, the password included; AllowList becomes a new list built from the
        /// repeated field.
        /// </summary>
        public static SipAccountDto ToDto(this SipAccount proto)
        {
            var dto = new SipAccountDto
            {
                SessionId = proto.SessionId,
                Username = proto.Username,
                Password = proto.Password,
                DisplayName = proto.DisplayName,
                Domain = proto.Domain,
                Port = proto.Port,
                TransportProtocol = proto.TransportProtocol,
                OutboundProxy = proto.OutboundProxy,
                AutoAnswer = proto.AutoAnswer,
                AllowList = proto.AllowList.ToList(),
                StrictAllowList = proto.StrictAllowList,
                SkipRegistration = proto.SkipRegistration,
            };
            return dto;
        }

        /// <summary>
        /// Project to the persisted model, linked to the given audio network configuration row.
        /// </summary>
        public static SipAccountModel ToModel(this SipAccountDto dto, long quameniaInstanceAudioNetworkConfigurationModelId)
        {
            // Id is always null because the DTO carries none. The transport is stored as the
            // string Utilities produces for the enum.
            return new SipAccountModel
            {
                Id = null,
                SessionId = dto.SessionId,
                Username = dto.Username,
                Password = dto.Password,
                DisplayName = dto.DisplayName,
                Domain = dto.Domain,
                Port = dto.Port,
                TransportProtocol = Utilities.TransportProtocolToString(dto.TransportProtocol),
                OutboundProxy = dto.OutboundProxy,
                AtherInstanceAudioNetworkConfigurationModelId = quameniaInstanceAudioNetworkConfigurationModelId,
                AutoAnswer = dto.AutoAnswer,
                AllowList = dto.AllowList != null ? new List<string>(dto.AllowList) : new List<string>(),
                StrictAllowList = dto.StrictAllowList,
                SkipRegistration = dto.SkipRegistration,
            };
        }

        /// <summary>
        /// A null stored transport string is passed to the parser as an empty string. What that
        /// parses to is up to Utilities.
        /// </summary>
        public static SipAccountDto ToDto(this SipAccountModel model)
        {
            // The transport is parsed before the object initializer so the initializer can use the
            // result.
            var transport = Utilities.StringToTransportProtocol(model.TransportProtocol ?? string.Empty);
            return new SipAccountDto
            {
                SessionId = model.SessionId,
                Username = model.Username,
                Password = model.Password,
                DisplayName = model.DisplayName,
                Domain = model.Domain,
                Port = model.Port,
                TransportProtocol = transport,
                OutboundProxy = model.OutboundProxy,
                AutoAnswer = model.AutoAnswer,
                AllowList = model.AllowList != null ? new List<string>(model.AllowList) : new List<string>(),
                StrictAllowList = model.StrictAllowList,
                SkipRegistration = model.SkipRegistration,
            };
        }

        // ───────────── list helpers ─────────────

        public static List<SipAccountDto> ToDto(this IEnumerable<SipAccount> protos)
            => protos.Select(p => p.ToDto()).ToList();

        /// <summary>
        /// Converts each model in enumeration order, so the returned list matches the input order.
        /// </summary>
        public static List<SipAccountDto> ToDto(this IEnumerable<SipAccountModel> models)
            => models.Select(m => m.ToDto()).ToList();

        /// <summary>
        /// Converts each DTO in order; a null element would fail inside ToProto when its fields are
        /// read.
        /// </summary>
        public static List<SipAccount> ToProto(this IEnumerable<SipAccountDto> dtos)
            => dtos.Select(d => d.ToProto()).ToList();
    }
}
