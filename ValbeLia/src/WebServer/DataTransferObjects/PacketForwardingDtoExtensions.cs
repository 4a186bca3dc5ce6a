/*
 * Converts packet-forwarding stream settings between three shapes: the web DTOs, the protobuf
 * messages sent to the core, and the stored PacketForwardingStreamModel rows. Stream kinds and
 * packet-loss-concealment settings have their own small converters, and the stream-level methods
 * call them so that a stream and its concealment block move together. On the way in, optional DTO
 * values become protobuf defaults: a null sample rate becomes 0 and a null packet time becomes
 * PacketTime.Unknown. On the way out they come back as null. PacketLossConcealmentProblem checks a
 * model's concealment settings and returns the first problem as a message for the user, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using PacketForwardingKind = ValbeLia.Protos.PacketForwardingKind;
using PacketForwardingStreamKind = ValbeLia.Models.Enums.PacketForwardingKind;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// The protobuf enum and the model enum are both called PacketForwardingKind. The aliases above
    /// name the protobuf one PacketForwardingKind and the model one PacketForwardingStreamKind, and
    /// the signatures below must be read with that in mind.
    /// </summary>
    public static class PacketForwardingDtoExtensions
    {
        /// <summary>
        /// Any kind other than Video or Data, Unknown included, is sent as Audio.
        /// </summary>
        public static PacketForwardingKind KindToProto(PacketForwardingStreamKind kind)
        {
            return kind switch
            {
                PacketForwardingStreamKind.Video => PacketForwardingKind.Video,
                PacketForwardingStreamKind.Data => PacketForwardingKind.Data,
                _ => PacketForwardingKind.Audio
            };
        }

        /// <summary>
        /// Like KindToProto, anything but Video or Data reads back as Audio, so an Unknown kind
        /// never survives a round trip.
        /// </summary>
        public static PacketForwardingStreamKind KindFromProto(PacketForwardingKind kind)
        {
            return kind switch
            {
                PacketForwardingKind.Video => PacketForwardingStreamKind.Video,
                PacketForwardingKind.Data => PacketForwardingStreamKind.Data,
                _ => PacketForwardingStreamKind.Audio
            };
        }

        /// <summary>
        /// Negative counts and durations are clamped to 0 before the uint cast, so a DTO value of
        /// -5 is sent as 0 rather than wrapping. A null codec is handed to StringToCodec as an
        /// empty string.
        /// </summary>
        public static PacketLossConcealment ToProto(this PacketLossConcealmentDto dto)
        {
            return new PacketLossConcealment
            {
                Enabled = dto.Enabled,
                Codec = Utilities.StringToCodec(dto.Codec ?? string.Empty),
                NumberOfChannels = dto.NumberOfChannels,
                FadeAfterLostPackets = (uint)Math.Max(0, dto.FadeAfterLostPackets),
                RestoreAfterPackets = (uint)Math.Max(0, dto.RestoreAfterPackets),
                FadeMilliseconds = (uint)Math.Max(0, dto.FadeMilliseconds),
                LtcEnabled = dto.LtcEnabled,
                LtcChannel = dto.LtcChannel
            };
        }

        /// <summary>
        /// The codec's default enum value comes back as a null codec, which pairs with ToProto's
        /// handling of a missing codec. The unsigned counters are cast straight to int.
        /// </summary>
        public static PacketLossConcealmentDto ToDto(this PacketLossConcealment proto)
        {
            return new PacketLossConcealmentDto
            {
                Enabled = proto.Enabled,
                Codec = proto.Codec == default ? null : Utilities.CodecToString(proto.Codec),
                NumberOfChannels = proto.NumberOfChannels,
                FadeAfterLostPackets = (int)proto.FadeAfterLostPackets,
                RestoreAfterPackets = (int)proto.RestoreAfterPackets,
                FadeMilliseconds = (int)proto.FadeMilliseconds,
                LtcEnabled = proto.LtcEnabled,
                LtcChannel = proto.LtcChannel
            };
        }

        /// <summary>
        /// Gathers the model's flat Plc* columns into a DTO. ApplyTo does the reverse, so a field
        /// added to one must also be added to the other.
        /// </summary>
        public static PacketLossConcealmentDto PacketLossConcealmentOf(PacketForwardingStreamModel model)
        {
            return new PacketLossConcealmentDto
            {
                Enabled = model.PlcEnabled,
                Codec = model.PlcCodec,
                NumberOfChannels = model.PlcNumberOfChannels,
                FadeAfterLostPackets = model.PlcFadeAfterLostPackets,
                RestoreAfterPackets = model.PlcRestoreAfterPackets,
                FadeMilliseconds = model.PlcFadeMilliseconds,
                LtcEnabled = model.PlcLtcEnabled,
                LtcChannel = model.PlcLtcChannel
            };
        }

        /// <summary>
        /// Returns null when concealment is off or when every check passes. Otherwise it returns
        /// the message of the first failing check, in the order below, so a model with several
        /// faults reports only the earliest one.
        /// </summary>
        public static string? PacketLossConcealmentProblem(this PacketForwardingStreamModel model)
        {
            if (!model.PlcEnabled)
            {
                return null;
            }

            // The pattern `is not > 0` is true for null as well as for zero or negative values. A
            // missing sample rate or packet time therefore fails here, and so does turning clock
            // rewriting off.
            if (!model.UpdateMediaClockOnSend || model.SampleRate is not > 0 || model.PacketTimeMicroseconds is not > 0)
            {
                return "Packet loss concealment needs \"Rewrite timestamps to this core's clock\" with a sample rate and packet time.";
            }

            var codec = model.PlcCodec;
            // Only these two exact, case-sensitive strings pass. A null codec fails.
            if (codec != "L16" && codec != "L24")
            {
                return "Packet loss concealment needs the codec, L16 or L24.";
            }

            var channels = model.PlcNumberOfChannels;
            // Accepts 1 through 256 channels, so 0 and 257 both fail.
            if (channels is < 1 or > 256)
            {
                return "Packet loss concealment needs the number of channels.";
            }

            // This one check covers three fields. Fading needs at least one lost packet, while the
            // restore count and fade time may be 0 but not negative.
            if (model.PlcFadeAfterLostPackets < 1 || model.PlcRestoreAfterPackets < 0 || model.PlcFadeMilliseconds < 0)
            {
                return "Packet loss concealment needs at least 1 lost packet before fading.";
            }

            // Checked only when Ltc is enabled. The channel is 1-based: with 2 channels, 1 and 2
            // pass and 0 or 3 fail.
            if (model.PlcLtcEnabled && (model.PlcLtcChannel < 1 || model.PlcLtcChannel > model.PlcNumberOfChannels))
            {
                return "The LTC channel must be one of the stream's channels.";
            }

            return null;
        }

        /// <summary>
        /// Written as an extension on a nullable DTO so callers can pass a missing concealment
        /// block straight in. Null leaves the model's Plc* fields unchanged.
        /// </summary>
        public static void ApplyTo(this PacketLossConcealmentDto? dto, PacketForwardingStreamModel model)
        {
            if (dto == null)
            {
                return;
            }

            model.PlcEnabled = dto.Enabled;
            model.PlcCodec = dto.Codec;
            model.PlcNumberOfChannels = dto.NumberOfChannels;
            model.PlcFadeAfterLostPackets = dto.FadeAfterLostPackets;
            model.PlcRestoreAfterPackets = dto.RestoreAfterPackets;
            model.PlcFadeMilliseconds = dto.FadeMilliseconds;
            model.PlcLtcEnabled = dto.LtcEnabled;
            model.PlcLtcChannel = dto.LtcChannel;
        }

        /// <summary>
        /// Utilities splits the packet time into an enum value plus a custom microsecond count.
        /// With no packet time, the enum stays Unknown and the custom count stays 0.
        /// </summary>
        public static PacketForwardingStream ToProto(this PacketForwardingStreamDto dto)
        {
            var packetTime = PacketTime.Unknown;
            uint customMicroseconds = 0;
            if (dto.PacketTimeMicroseconds.HasValue)
            {
                packetTime = Utilities.MicrosecondsToPacketTime(dto.PacketTimeMicroseconds.Value, out customMicroseconds);
            }

            // ProvisionedAt gets a fresh stamp on every conversion and is not copied from the DTO.
            // A null sample rate is sent as 0, which ToDto reads back as null.
            var proto = new PacketForwardingStream
            {
                SessionId = dto.SessionId,
                SourceAddress = dto.SourceAddress.ToProto(),
                JitterMilliseconds = dto.JitterMilliseconds,
                StreamName = dto.StreamName,
                UpdateMediaClockOnSend = dto.UpdateMediaClockOnSend,
                SampleRate = dto.SampleRate ?? 0,
                PacketTime = packetTime,
                PacketTimeCustomMicroseconds = customMicroseconds,
                ProvisionedAt = Utilities.ProvisionedAtNow(),
                Kind = KindToProto(dto.Kind),
                NumberOfChannels = (uint)Math.Max(0, dto.NumberOfChannels)
            };
            // With no concealment block the field stays unset, and ToDto later reads it as null.
            if (dto.PacketLossConcealment != null)
            {
                proto.PacketLossConcealment = dto.PacketLossConcealment.ToProto();
            }
            // Destinations and id bytes are added to the message's repeated fields, because
            // generated repeated fields are get-only and cannot be assigned in the initializer.
            foreach (var d in dto.DestinationAddresses)
            {
                proto.DestinationAddresses.Add(d.ToProto());
            }

            proto.IdBytes.AddRange(dto.IdBytes);
            return proto;
        }

        /// <summary>
        /// Reverses ToProto: a zero sample rate and an Unknown packet time become null, and
        /// Utilities joins the enum and the custom count back into microseconds. Enabled and the
        /// video codec fields are not set here.
        /// </summary>
        public static PacketForwardingStreamDto ToDto(this PacketForwardingStream proto)
        {
            var dto = new PacketForwardingStreamDto
            {
                SessionId = proto.SessionId,
                SourceAddress = proto.SourceAddress.ToDto(),
                DestinationAddresses = proto.DestinationAddresses.Select(a => a.ToDto()).ToList(),
                JitterMilliseconds = proto.JitterMilliseconds,
                IdBytes = proto.IdBytes.ToList(),
                StreamName = proto.StreamName,
                UpdateMediaClockOnSend = proto.UpdateMediaClockOnSend,
                SampleRate = proto.SampleRate > 0 ? proto.SampleRate : null,
                PacketTimeMicroseconds = proto.PacketTime == PacketTime.Unknown
                    ? null
                    : Utilities.PacketTimeToMicroseconds(proto.PacketTime, proto.PacketTimeCustomMicroseconds),
                PacketLossConcealment = proto.PacketLossConcealment?.ToDto(),
                Kind = KindFromProto(proto.Kind),
                NumberOfChannels = (int)proto.NumberOfChannels
            };
            return dto;
        }

        /// <summary>
        /// Builds a new storage row with a null Id, linked to the given parent id. Only an Avb
        /// media transport is recorded, and Avb settings are kept only in that case. Id bytes are
        /// stored as a JSON array. A blank multicast sender becomes null and a padded one is
        /// trimmed. A null Enabled counts as true, an Unknown kind becomes Audio, and a negative
        /// channel count becomes 0.
        /// </summary>
        public static PacketForwardingStreamModel ToModel(this PacketForwardingStreamDto dto, long quameniaInstanceAudioNetworkConfigurationModelId)
        {
            // ClockReference is cast between the protobuf and model enums by numeric value, so the
            // two enums must keep matching numbers.
            var model = new PacketForwardingStreamModel
            {
                Id = null,
                SessionId = dto.SessionId,
                SourceIpAddress = dto.SourceAddress.IpAddress,
                SourcePort = dto.SourceAddress.Port,
                DestinationInterfaceAddress = dto.SourceAddress.DestinationInterfaceAddress,
                TransportProtocol = Utilities.TransportProtocolToString(dto.SourceAddress.TransportProtocol),
                TcpRole = Utilities.TcpRoleToString(dto.SourceAddress.TcpRole),
                SrtSettingsJson = dto.SourceAddress.SrtSettingsJson,
                SecurityJson = dto.SourceAddress.SecurityJson,
                MediaTransport = AvbSettingsJsonHelper.IsAvb(dto.SourceAddress.MediaTransport) ? "Avb" : null,
                AvbSettingsJson = AvbSettingsJsonHelper.IsAvb(dto.SourceAddress.MediaTransport) ? dto.SourceAddress.AvbSettingsJson : null,
                MulticastSenderIp = string.IsNullOrWhiteSpace(dto.SourceAddress.MulticastSenderIp) ? null : dto.SourceAddress.MulticastSenderIp.Trim(),
                ClockReference = (ValbeLia.Models.Enums.ClockReference)dto.SourceAddress.ClockReference,
                JitterMilliseconds = dto.JitterMilliseconds,
                IdBytesJson = JsonSerializer.Serialize(dto.IdBytes),
                StreamName = dto.StreamName,
                UpdateMediaClockOnSend = dto.UpdateMediaClockOnSend,
                SampleRate = dto.SampleRate,
                PacketTimeMicroseconds = dto.PacketTimeMicroseconds,
                Enabled = dto.Enabled ?? true,
                Kind = dto.Kind == PacketForwardingStreamKind.Unknown ? PacketForwardingStreamKind.Audio : dto.Kind,
                NumberOfChannels = Math.Max(0, dto.NumberOfChannels),
                ReceiveVideoCodec = dto.ReceiveVideoCodec,
                SendVideoCodec = dto.SendVideoCodec,
                ReceiveVideoFormatJson = dto.ReceiveVideoFormatJson,
                SendVideoFormatJson = dto.SendVideoFormatJson,
                AtherInstanceAudioNetworkConfigurationModelId = quameniaInstanceAudioNetworkConfigurationModelId
            };
            // Runs after the initializer so that, when the DTO has a concealment block, its values
            // overwrite the model's Plc* defaults.
            dto.PacketLossConcealment.ApplyTo(model);
            return model;
        }

        /// <summary>
        /// Uses the parent id the DTO already carries.
        /// </summary>
        public static PacketForwardingStreamModel ToModel(this PacketForwardingStreamDto dto)
        {
            return dto.ToModel(dto.AtherInstanceAudioNetworkConfigurationModelId);
        }

        /// <summary>
        /// A null media transport reads back as Aes67, and null interface and multicast fields
        /// become empty strings. A null destination list gives an empty list, as do empty or
        /// JSON-null id bytes. Concealment is always rebuilt from the Plc* columns, so it is never
        /// null here.
        /// </summary>
        public static PacketForwardingStreamDto ToDto(this PacketForwardingStreamModel model)
        {
            return new PacketForwardingStreamDto
            {
                SessionId = model.SessionId,
                SourceAddress = new RemoteAddressDto
                {
                    IpAddress = model.SourceIpAddress,
                    Port = model.SourcePort,
                    DestinationInterfaceAddress = model.DestinationInterfaceAddress ?? string.Empty,
                    TransportProtocol = Utilities.StringToTransportProtocol(model.TransportProtocol ?? string.Empty),
                    TcpRole = Utilities.StringToTcpRole(model.TcpRole),
                    SrtSettingsJson = model.SrtSettingsJson,
                    SecurityJson = model.SecurityJson,
                    MulticastSenderIp = model.MulticastSenderIp ?? string.Empty,
                    ClockReference = (Protos.ClockReference)model.ClockReference,
                    MediaTransport = model.MediaTransport ?? "Aes67",
                    AvbSettingsJson = model.AvbSettingsJson
                },
                DestinationAddresses = (model.DestinationAddresses ?? [])
                    .Select(a => new RemoteAddressDto
                    {
                        IpAddress = a.IpAddress,
                        Port = a.Port,
                        DestinationInterfaceAddress = a.DestinationInterfaceAddress ?? string.Empty,
                        TransportProtocol = Utilities.StringToTransportProtocol(a.TransportProtocol ?? string.Empty),
                        TcpRole = Utilities.StringToTcpRole(a.TcpRole),
                        SrtSettingsJson = a.SrtSettingsJson,
                        SecurityJson = a.SecurityJson,
                        MediaTransport = a.MediaTransport ?? "Aes67",
                        AvbSettingsJson = a.AvbSettingsJson
                    })
                    .ToList(),
                JitterMilliseconds = model.JitterMilliseconds,
                IdBytes = string.IsNullOrEmpty(model.IdBytesJson)
                    ? []
                    : System.Text.Json.JsonSerializer.Deserialize<List<uint>>(model.IdBytesJson) ?? [],
                StreamName = model.StreamName,
                UpdateMediaClockOnSend = model.UpdateMediaClockOnSend,
                SampleRate = model.SampleRate,
                PacketTimeMicroseconds = model.PacketTimeMicroseconds,
                PacketLossConcealment = PacketLossConcealmentOf(model),
                Enabled = model.Enabled,
                Kind = model.Kind,
                NumberOfChannels = model.NumberOfChannels,
                ReceiveVideoCodec = model.ReceiveVideoCodec,
                SendVideoCodec = model.SendVideoCodec,
                ReceiveVideoFormatJson = model.ReceiveVideoFormatJson,
                SendVideoFormatJson = model.SendVideoFormatJson
            };
        }

        /// <summary>
        /// Each list helper maps every element with the single-item converter above and returns a
        /// new list.
        /// </summary>
        public static List<PacketForwardingStreamDto> ToDto(this IEnumerable<PacketForwardingStream> protos)
        {
            return protos.Select(p => p.ToDto()).ToList();
        }

        public static List<PacketForwardingStreamDto> ToDto(this IEnumerable<PacketForwardingStreamModel> models)
        {
            return models.Select(m => m.ToDto()).ToList();
        }

        public static List<PacketForwardingStream> ToProto(this IEnumerable<PacketForwardingStreamDto> dtos)
        {
            return dtos.Select(d => d.ToProto()).ToList();
        }
    }
}
