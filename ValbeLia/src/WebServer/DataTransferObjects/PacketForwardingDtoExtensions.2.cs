/*
 * Converts packet-forwarding stream settings between three shapes: the gRPC proto messages, the
 * web DTOs, and the stored model. On the wire, absent optional numbers travel as 0 or as an
 * Unknown packet time, and reading a proto turns them back into null. Going to the model, the
 * source address and the loss-concealment block are flattened into the model's own fields, and the
 * id bytes are stored as one JSON string. Going from the model, the address is rebuilt and the
 * JSON is parsed back. PacketLossConcealmentProblem validates the flattened concealment fields and
 * returns a message instead of throwing.
 */
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public static class PacketForwardingDtoExtensions
    {
        // --- PacketForwardingKind <-> proto enum ---

        public static Protos.PacketForwardingKind KindToProto(Models.Enums.PacketForwardingKind kind) =>
            kind switch
            {
                Models.Enums.PacketForwardingKind.Video => Protos.PacketForwardingKind.Video,
                Models.Enums.PacketForwardingKind.Data => Protos.PacketForwardingKind.Data,
                _ => Protos.PacketForwardingKind.Audio,
            };

        /// <summary>
        /// As in KindToProto, every value other than Video or Data falls through to Audio, so an
        /// unset or unrecognised wire kind reads back as Audio and never as Unspecified.
        /// </summary>
        public static Models.Enums.PacketForwardingKind KindFromProto(Protos.PacketForwardingKind kind) =>
            kind switch
            {
                Protos.PacketForwardingKind.Video => Models.Enums.PacketForwardingKind.Video,
                Protos.PacketForwardingKind.Data => Models.Enums.PacketForwardingKind.Data,
                _ => Models.Enums.PacketForwardingKind.Audio,
            };

        // --- PacketLossConcealmentDto <-> proto ---

        public static Protos.PacketLossConcealment ToProto(this PacketLossConcealmentDto dto)
        {
            // Negative counts and times are clamped to 0 before the cast to uint; without Math.Max
            // a -1 would wrap to 4294967295. A null codec is passed to StringToCodec as an empty
            // string.
            return new Protos.PacketLossConcealment
            {
                Enabled = dto.Enabled,
                Codec = Utilities.StringToCodec(dto.Codec ?? string.Empty),
                NumberOfChannels = dto.NumberOfChannels,
                FadeAfterLostPackets = (uint)Math.Max(0, dto.FadeAfterLostPackets),
                RestoreAfterPackets = (uint)Math.Max(0, dto.RestoreAfterPackets),
                FadeMilliseconds = (uint)Math.Max(0, dto.FadeMilliseconds),
                LtcEnabled = dto.LtcEnabled,
                LtcChannel = dto.LtcChannel,
            };
        }

        /// <summary>
        /// Reverses ToProto. Because ToProto clamps negatives, a DTO sent with FadeMilliseconds =
        /// -5 comes back with 0.
        /// </summary>
        public static PacketLossConcealmentDto ToDto(this Protos.PacketLossConcealment proto)
        {
            return new PacketLossConcealmentDto
            {
                Enabled = proto.Enabled,
                // An unspecified codec shows as nothing rather than as L16.
                Codec = proto.Codec == Protos.Codec.Unspecified ? null : Utilities.CodecToString(proto.Codec),
                NumberOfChannels = proto.NumberOfChannels,
                FadeAfterLostPackets = (int)proto.FadeAfterLostPackets,
                RestoreAfterPackets = (int)proto.RestoreAfterPackets,
                FadeMilliseconds = (int)proto.FadeMilliseconds,
                LtcEnabled = proto.LtcEnabled,
                LtcChannel = proto.LtcChannel,
            };
        }

        /// <summary>The stream's error concealment, for showing, built even when it's off.</summary>
        public static PacketLossConcealmentDto PacketLossConcealmentOf(PacketForwardingStreamModel model)
        {
            // Copies the model's Plc fields as they stand, with no checks;
            // PacketLossConcealmentProblem does the checking. Model ToDto calls this, so a stream
            // DTO built from a model carries a concealment block even when concealment is off.
            return new PacketLossConcealmentDto
            {
                Enabled = model.PlcEnabled,
                Codec = model.PlcCodec,
                NumberOfChannels = model.PlcNumberOfChannels,
                FadeAfterLostPackets = model.PlcFadeAfterLostPackets,
                RestoreAfterPackets = model.PlcRestoreAfterPackets,
                FadeMilliseconds = model.PlcFadeMilliseconds,
                LtcEnabled = model.PlcLtcEnabled,
                LtcChannel = model.PlcLtcChannel,
            };
        }

        /// <summary>
        /// Why error concealment can't run on this stream. Null when it can run, or when it's
        /// off and there's nothing to say.
        /// </summary>
        public static string? PacketLossConcealmentProblem(this PacketForwardingStreamModel model)
        {
            // Disabled concealment is reported as no problem, whatever its other fields hold.
            if (!model.PlcEnabled)
            {
                return null;
            }
            // The pattern "is not > 0" also matches null, so a null sample rate fails here just as
            // 0 does. The checks run in order and the first failure wins. For example, with
            // timestamp rewriting off and codec "OPUS", only the timestamp message is returned.
            if (!model.UpdateMediaClockOnSend || model.SampleRate is not > 0
                || model.PacketTimeMicroseconds is not > 0)
            {
                return "Packet loss concealment needs \"Rewrite timestamps to this core's clock\" "
                       + "with a sample rate and packet time.";
            }
            // An exact, case-sensitive match: "l16", "L20" and null all fail.
            if (model.PlcCodec is not ("L16" or "L24"))
            {
                return "Packet loss concealment needs the codec, L16 or L24.";
            }
            // The range is 1 to 256 inclusive, so 0 and 257 fail.
            if (model.PlcNumberOfChannels is < 1 or > 256)
            {
                return "Packet loss concealment needs the number of channels.";
            }
            // Fading needs at least 1 lost packet, while the restore count and fade time may be 0.
            // This one message covers all three conditions.
            if (model.PlcFadeAfterLostPackets < 1 || model.PlcRestoreAfterPackets < 0
                || model.PlcFadeMilliseconds < 0)
            {
                return "Packet loss concealment needs at least 1 lost packet before fading.";
            }
            // The LTC channel is 1-based and only checked when LTC is on: with 8 channels, 1 to 8
            // pass, and 0 or 9 fail.
            if (model.PlcLtcEnabled
                && (model.PlcLtcChannel < 1 || model.PlcLtcChannel > model.PlcNumberOfChannels))
            {
                return "The LTC channel must be one of the stream's channels.";
            }
            return null;
        }

        /// <summary>
        /// A null DTO leaves the model untouched, so a stream sent without a concealment block
        /// keeps its stored settings. Otherwise every Plc field is overwritten, including with a
        /// null codec.
        /// </summary>
        public static void ApplyTo(this PacketLossConcealmentDto? dto, PacketForwardingStreamModel model)
        {
            if (dto is null)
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

        // --- PacketForwardingStreamDto <-> proto ---

        public static Protos.PacketForwardingStream ToProto(this PacketForwardingStreamDto dto)
        {
            // With no packet time, the proto carries Unknown and a custom value of 0, and ToDto
            // reads Unknown back as null.
            var packetTime = Protos.PacketTime.Unknown;
            uint customMicroseconds = 0;
            if (dto.PacketTimeMicroseconds.HasValue)
            {
                // customMicroseconds is filled through the out parameter of this call.
                packetTime = Utilities.MicrosecondsToPacketTime(dto.PacketTimeMicroseconds.Value, out customMicroseconds);
            }

            // ProvisionedAt is stamped at conversion time, not taken from the DTO. A null
            // SampleRate becomes 0, which ToDto maps back to null.
            var proto = new Protos.PacketForwardingStream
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
                NumberOfChannels = (uint)Math.Max(0, dto.NumberOfChannels),
            };
            // When the DTO has no concealment block, the proto field stays unset, and ToDto turns
            // that back into null.
            if (dto.PacketLossConcealment != null)
            {
                proto.PacketLossConcealment = dto.PacketLossConcealment.ToProto();
            }
            // Repeated proto fields have no setter, so addresses and id bytes are added to the
            // message's existing collections.
            foreach (var addr in dto.DestinationAddresses)
            {
                proto.DestinationAddresses.Add(addr.ToProto());
            }

            proto.IdBytes.AddRange(dto.IdBytes);
            return proto;
        }

        /// <summary>
        /// Reverses ToProto: an Unknown packet time and a sample rate of 0 become null, and the
        /// uint channel count is cast to int.
        /// </summary>
        public static PacketForwardingStreamDto ToDto(this Protos.PacketForwardingStream proto)
        {
            // An unknown packet time is "unspecified" — the gRPC wire has no null.
            int? packetMicroseconds = proto.PacketTime == Protos.PacketTime.Unknown
                ? null
                : Utilities.PacketTimeToMicroseconds(proto.PacketTime, proto.PacketTimeCustomMicroseconds);

            // The property pattern matches only when the concealment message is present.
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
                PacketTimeMicroseconds = packetMicroseconds,
                PacketLossConcealment = proto.PacketLossConcealment is { } pluProto ? pluProto.ToDto() : null,
                Kind = KindFromProto(proto.Kind),
                NumberOfChannels = (int)proto.NumberOfChannels,
            };
            return dto;
        }

        /// <summary>
        /// Builds a new row, so Id is null. A blank MulticastSenderIp is stored as null and any
        /// other value is trimmed. A null Enabled becomes true, an Unspecified kind becomes Audio,
        /// and a negative channel count becomes 0.
        /// </summary>
        public static PacketForwardingStreamModel ToModel(
            this PacketForwardingStreamDto dto,
            long atherInstanceAudioNetworkConfigurationModelId)
        {
            // IdBytes are stored as one JSON array string, so [1, 2, 3] becomes "[1,2,3]", and
            // model ToDto parses it back.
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
                MulticastSenderIp = string.IsNullOrWhiteSpace(dto.SourceAddress.MulticastSenderIp)
                    ? null
                    : dto.SourceAddress.MulticastSenderIp.Trim(),
                ClockReference = dto.SourceAddress.ClockReference,
                JitterMilliseconds = dto.JitterMilliseconds,
                IdBytesJson = JsonSerializer.Serialize(dto.IdBytes),
                StreamName = dto.StreamName,
                UpdateMediaClockOnSend = dto.UpdateMediaClockOnSend,
                SampleRate = dto.SampleRate,
                PacketTimeMicroseconds = dto.PacketTimeMicroseconds,
                Enabled = dto.Enabled ?? true,
                Kind = dto.Kind == Models.Enums.PacketForwardingKind.Unspecified ? Models.Enums.PacketForwardingKind.Audio : dto.Kind,
                NumberOfChannels = Math.Max(0, dto.NumberOfChannels),
                AtherInstanceAudioNetworkConfigurationModelId = atherInstanceAudioNetworkConfigurationModelId,
            };
            // Runs after construction so the Plc fields come from the DTO's block; a null block
            // leaves the new model's defaults.
            dto.PacketLossConcealment.ApplyTo(model);
            return model;
        }

        /// <summary>
        /// Takes the configuration id from the DTO itself instead of from a separate argument.
        /// </summary>
        public static PacketForwardingStreamModel ToModel(this PacketForwardingStreamDto dto) =>
            dto.ToModel(dto.AtherInstanceAudioNetworkConfigurationModelId);

        /// <summary>
        /// Reverses ToModel. Null strings become empty strings, null DestinationAddresses becomes
        /// an empty list, and a null, empty or JSON-null IdBytesJson becomes an empty list.
        /// Destination entries are mapped without a multicast sender or clock reference.
        /// </summary>
        public static PacketForwardingStreamDto ToDto(this PacketForwardingStreamModel model)
        {
            var dto = new PacketForwardingStreamDto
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
                    MulticastSenderIp = model.MulticastSenderIp ?? string.Empty,
                    ClockReference = model.ClockReference,
                },
                DestinationAddresses = (model.DestinationAddresses ?? Array.Empty<PacketForwardingDestinationAddressModel>())
                    .Select(a => new RemoteAddressDto
                    {
                        IpAddress = a.IpAddress,
                        Port = a.Port,
                        DestinationInterfaceAddress = a.DestinationInterfaceAddress ?? string.Empty,
                        TransportProtocol = Utilities.StringToTransportProtocol(a.TransportProtocol ?? string.Empty),
                        TcpRole = Utilities.StringToTcpRole(a.TcpRole),
                        SrtSettingsJson = a.SrtSettingsJson,
                    })
                    .ToList(),
                JitterMilliseconds = model.JitterMilliseconds,
                IdBytes = string.IsNullOrEmpty(model.IdBytesJson)
                    ? new List<uint>()
                    : JsonSerializer.Deserialize<List<uint>>(model.IdBytesJson) ?? new List<uint>(),
                StreamName = model.StreamName,
                UpdateMediaClockOnSend = model.UpdateMediaClockOnSend,
                SampleRate = model.SampleRate,
                PacketTimeMicroseconds = model.PacketTimeMicroseconds,
                PacketLossConcealment = PacketLossConcealmentOf(model),
                Enabled = model.Enabled,
                Kind = model.Kind,
                NumberOfChannels = model.NumberOfChannels,
            };
            return dto;
        }

        /// <summary>
        /// Each list overload keeps input order and returns a new list built by the single-item
        /// conversion.
        /// </summary>
        public static List<PacketForwardingStreamDto> ToDto(this IEnumerable<Protos.PacketForwardingStream> protos) =>
            protos.Select(p => p.ToDto()).ToList();

        public static List<PacketForwardingStreamDto> ToDto(this IEnumerable<PacketForwardingStreamModel> models) =>
            models.Select(m => m.ToDto()).ToList();

        public static List<Protos.PacketForwardingStream> ToProto(this IEnumerable<PacketForwardingStreamDto> dtos) =>
            dtos.Select(d => d.ToProto()).ToList();
    }
}
