/*
 * Maps protobuf output-device messages to web DTOs and back. Each list overload projects element
 * by element through its single-item overload, keeping order and building a new list. Incoming
 * protobuf strings pass through NullIfEmpty, so empty values become null in the DTO, and on the
 * way out nulls become empty strings. OutputDeviceDto.ToProto copies only stream format and
 * configured identity; status, resolved identity and concealment data travel only toward the DTO.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public static class OutputDeviceDtoExtensions
    {
        // Treat empty protobuf strings as "absent" so the DTO's optional fields stay null.
        private static string? NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;

        public static List<OutputDeviceDto> ToDto(this List<OutputDeviceAudio> devices)
        {
            return devices.Select(d => d.ToDto()).ToList();
        }

        public static OutputDeviceDto ToDto(this OutputDeviceAudio device)
        {
            // ConcealmentStatus is built only when PacketLossConcealment exists and its Enabled is
            // true. With no message, ?. yields null, which fails == true, so both a missing
            // message and Enabled false give a null ConcealmentStatus and ConcealmentStatus.ToDto
            // is never called.
            return new OutputDeviceDto
            {
                StreamName = device.StreamName,
                DeviceId = device.DeviceId,
                OutChannels = device.OutChannels,
                SampleRate = device.SampleRate,
                DeviceUid = NullIfEmpty(device.DeviceUid),
                DeviceName = NullIfEmpty(device.DeviceName),
                DeviceStatus = device.DeviceStatus,
                ResolvedDeviceName = NullIfEmpty(device.ResolvedDeviceName),
                ResolvedDeviceUid = NullIfEmpty(device.ResolvedDeviceUid),
                StatusDetail = NullIfEmpty(device.StatusDetail),
                ConcealmentStatus = device.PacketLossConcealment?.Enabled == true
                    ? device.ConcealmentStatus.ToDto()
                    : null
            };
        }

        public static List<OutputDeviceAudio> ToProto(this List<OutputDeviceDto> devices)
        {
            return devices.Select(d => d.ToProto()).ToList();
        }

        public static OutputDeviceAudio ToProto(this OutputDeviceDto device)
        {
            // ProvisionedAt is not read from the DTO but stamped from Utilities.ProvisionedAtNow()
            // at conversion time.
            return new OutputDeviceAudio
            {
                DeviceId = device.DeviceId,
                OutChannels = device.OutChannels,
                SampleRate = device.SampleRate,
                StreamName = device.StreamName,
                DeviceUid = device.DeviceUid ?? string.Empty,
                DeviceName = device.DeviceName ?? string.Empty,
                ProvisionedAt = Utilities.ProvisionedAtNow()
            };
        }

        public static List<OutputAudioDeviceDto> ToDto(this List<OutputAudioDevice> devices)
        {
            return devices.Select(d => d.ToDto()).ToList();
        }

        public static OutputAudioDeviceDto ToDto(this OutputAudioDevice device)
        {
            // SampleRates is copied into a new list via ToList, so later changes to the DTO list
            // leave the protobuf message untouched. Only Uid passes through NullIfEmpty; Name is
            // copied as-is, even when empty.
            return new OutputAudioDeviceDto
            {
                Id = device.Id,
                Name = device.Name,
                OutputChannels = device.OutputChannels,
                InputChannels = device.InputChannels,
                DuplexChannels = device.DuplexChannels,
                IsDefaultOutput = device.IsDefaultOuput,
                IsDefaultInput = device.IsDefaultInput,
                SampleRates = device.SampleRates.ToList(),
                CurrentSampleRate = device.CurrentSampleRate,
                PreferredSampleRate = device.PreferredSampleRate,
                NativeFormats = device.NativeFormats,
                Uid = NullIfEmpty(device.Uid)
            };
        }

        public static List<OutputDeviceAudioStreamsDto> ToDto(this List<OutputDeviceAudioStreams> streams)
        {
            return streams.Select(s => s.ToDto()).ToList();
        }

        public static OutputDeviceAudioStreamsDto ToDto(this OutputDeviceAudioStreams stream)
        {
            // Each channel association is converted through the single
            // RemoteChannelToOutputDeviceAudio overload below, keeping protobuf order.
            return new OutputDeviceAudioStreamsDto
            {
                DeviceId = stream.DeviceId,
                StreamName = stream.StreamName,
                OutChannels = stream.OutChannels,
                SampleRate = stream.SampleRate,
                ChannelAssociations = stream.ChannelAssociations.Select(c => c.ToDto()).ToList()
            };
        }

        public static RemoteChannelToOutputDeviceDto ToDto(this RemoteChannelToOutputDeviceAudio channel)
        {
            // Gain is copied unchanged as a signed int, and ToProto mirrors this mapping field for
            // field.
            return new RemoteChannelToOutputDeviceDto
            {
                AudioChannel = channel.AudioChannel.ToDto(),
                DeviceId = channel.DeviceId,
                OutputDeviceChannelsIndex = channel.OutputDeviceChannelsIndex,
                Gain = channel.Gain
            };
        }

        public static List<OutputDeviceActionStatusDto> ToDto(this List<OutputDeviceActionStatus> statuses)
        {
            return statuses.Select(s => s.ToDto()).ToList();
        }

        public static OutputDeviceActionStatusDto ToDto(this OutputDeviceActionStatus status)
        {
            // The DTO only wraps the enum value; nothing is validated or translated.
            return new OutputDeviceActionStatusDto
            {
                Status = status
            };
        }

        public static List<RemoteChannelToOutputDeviceAudio> ToProto(this List<RemoteChannelToOutputDeviceDto> channels)
        {
            return channels.Select(c => c.ToProto()).ToList();
        }

        public static RemoteChannelToOutputDeviceAudio ToProto(this RemoteChannelToOutputDeviceDto channel)
        {
            return new RemoteChannelToOutputDeviceAudio
            {
                AudioChannel = channel.AudioChannel.ToProto(),
                DeviceId = channel.DeviceId,
                OutputDeviceChannelsIndex = channel.OutputDeviceChannelsIndex,
                Gain = channel.Gain
            };
        }

        public static List<RemoveRemoteChannelFromOutputDeviceAudio> ToProto(this List<RemoveRemoteChannelFromOutputDeviceDto> removals)
        {
            return removals.Select(r => r.ToProto()).ToList();
        }

        public static RemoveRemoteChannelFromOutputDeviceAudio ToProto(this RemoveRemoteChannelFromOutputDeviceDto removal)
        {
            // Both RemoteChannelsIndex and OutputDeviceChannelsIndex pass through unchanged, so
            // the message carries both positions as given.
            return new RemoveRemoteChannelFromOutputDeviceAudio
            {
                AudioChannel = removal.AudioChannel.ToProto(),
                RemoteChannelsIndex = removal.RemoteChannelsIndex,
                DeviceId = removal.DeviceId,
                OutputDeviceChannelsIndex = removal.OutputDeviceChannelsIndex
            };
        }
    }
}
