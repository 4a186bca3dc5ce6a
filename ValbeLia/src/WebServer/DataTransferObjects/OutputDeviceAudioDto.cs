/*
 * Defines the REST-side classes for output audio devices, their streams, channel routings and
 * activators, along with static extension methods that copy fields between these classes and the
 * gRPC protocol types. ToDto converts protocol objects into these classes for devices, device
 * streams, channel associations, activators and action statuses. ToProto goes the other way, and
 * only for channel routings and removals. Each list overload calls the single-item overload on
 * every element, keeping the input order. Nested parts such as audio channels and concealment
 * status go through their own ToDto or ToProto extensions.
 */
using ValbeLia.Models;
using ValbeLia.Protos;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// REST form of a device activator: the target device plus its per-channel activators, filled
    /// by ToDto below.
    /// </summary>
    public class OutputDeviceAudioActivatorDto
    {
        public int DeviceId { get; set; }
        public List<OutboundChannelActivatorDto> ChannelActivators { get; set; } = [];
    }

    /// <summary>
    /// Extension methods to convert between protocol and REST models
    /// </summary>
    public static class OutputDeviceAudioActivatorDtoExtensions
    {
        /// <summary>
        /// Builds a new list in input order from the single-item ToDto; an empty list gives an
        /// empty list, while a null list makes Select throw ArgumentNullException.
        /// </summary>
        public static List<OutputDeviceAudioActivatorDto> ToDto(
            this List<OutputDeviceAudioActivator> activators)
        {
            return [.. activators.Select(a => a.ToDto())];
        }

        public static OutputDeviceAudioActivatorDto ToDto(
            this OutputDeviceAudioActivator activator)
        {
            // DeviceId is copied directly, while the channel activators go through their own list
            // ToDto extension.
            return new()
            {
                DeviceId = activator.DeviceId,
                ChannelActivators = activator.ChannelActivators.ToDto(),
            };
        }
    }

    /// <summary>
    /// Per-stream view of an output device; ConcealmentStatus is set only when the device's packet
    /// loss concealment is enabled, so callers must expect null here.
    /// </summary>
    public class OutputDeviceDto
    {
        public string StreamName { get; set; } = string.Empty;
        public int DeviceId { get; set; }
        public int OutChannels { get; set; }
        public int SampleRate { get; set; }

        /// <summary>
        /// The current status of the packet loss concealment operation for the 
        /// underlying audio stream. 
        /// </summary>
        public ConcealmentStatusDto ConcealmentStatus { get; set; } = null!;
    }

    /// <summary>
    /// Capabilities of one output audio device, copied field by field from OutputAudioDevice in
    /// ToDto below.
    /// </summary>
    public class OutputAudioDeviceDto
    {
        /// <summary>
        /// The zero based identifier of the device.
        /// </summary>
        public int Id { get; set; }
        public int OutputChannels { get; set; }
        public int InputChannels { get; set; }
        public int DuplexChannels { get; set; }
        public string Name { get; set; } = string.Empty;
        public bool IsDefaultOutput { get; set; }
        public bool IsDefaultInput { get; set; }
        public List<int> SampleRates { get; set; } = [];
        public int CurrentSampleRate { get; set; }
        public int PreferredSampleRate { get; set; }
        public long NativeFormats { get; set; }
    }

    /// <summary>
    /// Routes one remote audio channel to a channel slot of an output device; it is converted in
    /// both directions, and Gain passes through unchanged each way.
    /// </summary>
    public class RemoteChannelToOutputDeviceDto
    {
        public AudioChannelDto AudioChannel { get; set; } = new AudioChannelDto();
        public int DeviceId { get; set; }
        public int OutputDeviceChannelsIndex { get; set; }
        [GainDb]
        public int Gain { get; set; }
    }

    /// <summary>
    /// Request to detach a remote channel from a device channel; this file converts it only toward
    /// the protocol, carrying both the remote and the device channel index.
    /// </summary>
    public class RemoveRemoteChannelFromOutputDeviceDto
    {
        public AudioChannelDto AudioChannel { get; set; } = new AudioChannelDto();
        public int RemoteChannelsIndex { get; set; }
        public int DeviceId { get; set; }
        public int OutputDeviceChannelsIndex { get; set; }
    }

    /// <summary>
    /// An output device with the remote channels mapped onto it; each entry of ChannelAssociations
    /// is built by the RemoteChannelToOutputDeviceAudio ToDto further down.
    /// </summary>
    public class OutputDeviceAudioStreamsDto
    {
        public int DeviceId { get; set; }
        public string StreamName { get; set; } = string.Empty;
        public int OutChannels { get; set; }
        public int SampleRate { get; set; }
        public List<RemoteChannelToOutputDeviceDto> ChannelAssociations { get; set; } = [];
    }

    /// <summary>
    /// Wraps one OutputDeviceActionStatus so that it is returned as an object with a Status
    /// property and not as a bare value.
    /// </summary>
    public class OutputDeviceActionStatusDto
    {
        public OutputDeviceActionStatus Status { get; set; }
    }

    /// <summary>
    /// Extension methods to convert between protocol and REST models
    /// </summary>
    public static class OutputDeviceDtoExtensions
    {
        public static List<OutputDeviceDto> ToDto(this List<OutputDeviceAudio> devices)
        {
            return [.. devices.Select(d => d.ToDto())];
        }

        public static OutputDeviceDto ToDto(this OutputDeviceAudio device)
        {
            // A null PacketLossConcealment and one with Enabled false both fail the comparison
            // with true, so in either case ConcealmentStatus is left null, and null! silences the
            // warning for the non-nullable property.
            return new()
            {
                StreamName = device.StreamName,
                DeviceId = device.DeviceId,
                OutChannels = device.OutChannels,
                SampleRate = device.SampleRate,
                ConcealmentStatus = device.PacketLossConcealment?.Enabled == true ? 
                device.ConcealmentStatus.ToDto() : null!
            };
        }

        public static List<OutputAudioDeviceDto> ToDto(this List<OutputAudioDevice> devices)
        {
            return [.. devices.Select(d => d.ToDto())];
        }

        public static OutputAudioDeviceDto ToDto(this OutputAudioDevice device)
        {
            // IsDefaultOutput is read from the protocol member spelled IsDefaultOuput; SampleRates
            // is spread into a new list, so changing the DTO list leaves the protocol object
            // untouched.
            return new()
            {
                Id = device.Id,
                Name = device.Name,
                OutputChannels = device.OutputChannels,
                InputChannels = device.InputChannels,
                DuplexChannels = device.DuplexChannels,
                IsDefaultOutput = device.IsDefaultOuput,
                IsDefaultInput = device.IsDefaultInput,
                SampleRates = [.. device.SampleRates],
                CurrentSampleRate = device.CurrentSampleRate,
                PreferredSampleRate = device.PreferredSampleRate,
                NativeFormats = device.NativeFormats,
            };
        }

        public static List<OutputDeviceAudioStreamsDto> ToDto(
            this List<OutputDeviceAudioStreams> streams)
        {
            return [.. streams.Select(s => s.ToDto())];
        }

        public static OutputDeviceAudioStreamsDto ToDto(
            this OutputDeviceAudioStreams stream)
        {
            // Copies the scalar fields directly and converts every channel association into a new
            // list in its original order.
            return new()
            {
                DeviceId = stream.DeviceId,
                StreamName = stream.StreamName,
                OutChannels = stream.OutChannels,
                SampleRate = stream.SampleRate,
                ChannelAssociations = [.. stream.ChannelAssociations
                    .Select(c => c.ToDto())],
            };
        }

        public static RemoteChannelToOutputDeviceDto ToDto(
            this RemoteChannelToOutputDeviceAudio channel)
        {
            return new()
            {
                AudioChannel = channel.AudioChannel.ToDto(),
                DeviceId = channel.DeviceId,
                OutputDeviceChannelsIndex = channel.OutputDeviceChannelsIndex,
                Gain = channel.Gain,
            };
        }

        public static List<OutputDeviceActionStatusDto> ToDto(
            this List<OutputDeviceActionStatus> statuses)
        {
            return [.. statuses.Select(s => s.ToDto())];
        }

        public static OutputDeviceActionStatusDto ToDto(
            this OutputDeviceActionStatus status)
        {
            return new()
            {
                Status = status
            };
        }

        public static List<RemoteChannelToOutputDeviceAudio> ToProto(
            this List<RemoteChannelToOutputDeviceDto> channels)
        {
            return [.. channels.Select(c => c.ToProto())];
        }

        public static RemoteChannelToOutputDeviceAudio ToProto(
            this RemoteChannelToOutputDeviceDto channel)
        {
            // AudioChannel starts as a new AudioChannelDto, so a body that omits it still converts
            // and does not dereference null.
            return new()
            {
                AudioChannel = channel.AudioChannel.ToProto(),
                DeviceId = channel.DeviceId,
                OutputDeviceChannelsIndex = channel.OutputDeviceChannelsIndex,
                Gain = channel.Gain,
            };
        }

        public static List<RemoveRemoteChannelFromOutputDeviceAudio> ToProto(
            this List<RemoveRemoteChannelFromOutputDeviceDto> removals)
        {
            return [.. removals.Select(r => r.ToProto())];
        }

        public static RemoveRemoteChannelFromOutputDeviceAudio ToProto(
            this RemoveRemoteChannelFromOutputDeviceDto removal)
        {
            // Both indexes are copied as given; this layer does no range checking.
            return new()
            {
                AudioChannel = removal.AudioChannel.ToProto(),
                RemoteChannelsIndex = removal.RemoteChannelsIndex,
                DeviceId = removal.DeviceId,
                OutputDeviceChannelsIndex = removal.OutputDeviceChannelsIndex,
            };
        }
    }
}
