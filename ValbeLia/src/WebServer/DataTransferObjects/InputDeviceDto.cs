/*
 * Maps audio-device data between gRPC messages and web DTOs. InputDeviceDto mirrors an
 * InputDeviceAudioStream and converts both ways, with ToProto stamping ProvisionedAt at call time.
 * InputAudioDeviceDto describes a device's channel counts, default flags and sample rates and is
 * only built from InputAudioDevice, with no reverse mapping. The list overloads apply the
 * single-item converters in order.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InputDeviceDto
    {
        public int DeviceId { get; set; }
        public string StreamName { get; set; } = string.Empty;
        /// <summary>
        /// SessionId is int here but uint on the message; the casts in ToDto and ToProto leave
        /// values unchanged only from 0 to int.MaxValue.
        /// </summary>
        public int SessionId { get; set; }
        public int NumberOfChannels { get; set; }
        public int SampleRate { get; set; }
    }

    public class InputAudioDeviceDto
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int OutputChannels { get; set; }
        public int InputChannels { get; set; }
        public int DuplexChannels { get; set; }
        public bool IsDefaultOutput { get; set; }
        public bool IsDefaultInput { get; set; }
        /// <summary>
        /// ToDto fills this with ToList, so the DTO holds its own new list, separate from the
        /// message's repeated field.
        /// </summary>
        public List<int> SampleRates { get; set; } = new List<int>();
        public int CurrentSampleRate { get; set; }
        public int PreferredSampleRate { get; set; }
        public long NativeFormats { get; set; }
    }

    public static class InputDeviceDtoExtensions
    {
        /// <summary>
        /// Output keeps the input order, and an empty list gives an empty list.
        /// </summary>
        public static List<InputDeviceDto> ToDto(this List<InputDeviceAudioStream> devices)
        {
            return devices.Select(device => device.ToDto()).ToList();
        }

        public static InputDeviceDto ToDto(this InputDeviceAudioStream device)
        {
            return new InputDeviceDto
            {
                DeviceId = device.DeviceId,
                StreamName = device.StreamName,
                SessionId = (int)device.SessionId,
                NumberOfChannels = device.NumberOfChannels,
                SampleRate = device.SampleRate
            };
        }

        public static List<InputAudioDeviceDto> ToDto(this List<InputAudioDevice> devices)
        {
            return devices.Select(d => d.ToDto()).ToList();
        }

        public static InputAudioDeviceDto ToDto(this InputAudioDevice device)
        {
            return new InputAudioDeviceDto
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
                NativeFormats = device.NativeFormats
            };
        }

        public static List<InputDeviceAudioStream> ToProto(this List<InputDeviceDto> devices)
        {
            return devices.Select(d => d.ToProto()).ToList();
        }

        /// <summary>
        /// ProvisionedAt is the conversion time, not something carried by the DTO, so it differs on
        /// each call.
        /// </summary>
        public static InputDeviceAudioStream ToProto(this InputDeviceDto device)
        {
            return new InputDeviceAudioStream
            {
                DeviceId = device.DeviceId,
                StreamName = device.StreamName,
                SessionId = (uint)device.SessionId,
                NumberOfChannels = device.NumberOfChannels,
                SampleRate = device.SampleRate,
                ProvisionedAt = Utilities.ProvisionedAtNow()
            };
        }
    }
}
