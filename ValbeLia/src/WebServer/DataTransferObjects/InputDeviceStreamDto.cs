/*
 * Maps input-device audio streams and the host's input audio devices from gRPC messages to REST
 * DTOs, and maps streams back to messages. Empty text fields are shown as null in the DTOs. Only
 * the configured identity and format of a stream go back into the message: resolved names, status
 * and direct-out settings are read-only in this direction.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class InputDeviceDto {
    public int DeviceId { get; set; }
    public string StreamName { get; set; } = string.Empty;
    public int SessionId { get; set; }
    public int NumberOfChannels { get; set; }
    public int SampleRate { get; set; }
    public string? DeviceUid { get; set; }
    public string? DeviceName { get; set; }
    public DeviceStatus DeviceStatus { get; set; }
    public string? ResolvedDeviceName { get; set; }
    public string? ResolvedDeviceUid { get; set; }
    public string? StatusDetail { get; set; }
    public bool DirectOutEnabled { get; set; }
    public int DirectOutSessionId { get; set; }
    public List<RemoteAddressDto> DirectOutDestinations { get; set; } = new();
}

public class InputAudioDeviceDto {
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int OutputChannels { get; set; }
    public int InputChannels { get; set; }
    public int DuplexChannels { get; set; }
    public bool IsDefaultOutput { get; set; }
    public bool IsDefaultInput { get; set; }
    public List<int> SampleRates { get; set; } = new();
    public int CurrentSampleRate { get; set; }
    public int PreferredSampleRate { get; set; }
    public long NativeFormats { get; set; }
    public string? Uid { get; set; }
    public bool Loopback { get; set; }
}

public static class InputDeviceDtoExtensions {
    /// <summary>
    /// Turns "" into null, so that a text field left unset in the message serializes as null rather
    /// than as an empty string.
    /// </summary>
    private static string? NullIfEmpty(string? value) => string.IsNullOrEmpty(value) ? null : value;

    public static List<InputDeviceDto> ToDto(this List<InputDeviceAudioStream> devices) =>
        devices.Select(d => d.ToDto()).ToList();

    /// <summary>
    /// DirectOut may be absent. In that case the DTO shows it disabled, with session id 0 and no
    /// destinations. SessionId is cast from uint to int without a range check, so values above
    /// int.MaxValue turn negative: 4294967295 becomes -1.
    /// </summary>
    public static InputDeviceDto ToDto(this InputDeviceAudioStream device) =>
        new InputDeviceDto() {
            DeviceId = device.DeviceId,
            StreamName = device.StreamName,
            SessionId = (int)device.SessionId,
            NumberOfChannels = device.NumberOfChannels,
            DeviceUid = NullIfEmpty(device.DeviceUid),
            DeviceName = NullIfEmpty(device.DeviceName),
            DeviceStatus = device.DeviceStatus,
            ResolvedDeviceName = NullIfEmpty(device.ResolvedDeviceName),
            ResolvedDeviceUid = NullIfEmpty(device.ResolvedDeviceUid),
            StatusDetail = NullIfEmpty(device.StatusDetail),
            SampleRate = device.SampleRate,
            DirectOutEnabled = device.DirectOut?.Enabled ?? false,
            DirectOutSessionId = (int)(device.DirectOut?.SessionId ?? 0u),
            DirectOutDestinations = device.DirectOut?.DestinationAddresses.Select(a => a.ToDto()).ToList() ?? new List<RemoteAddressDto>(),
        };

    public static List<InputAudioDeviceDto> ToDto(this List<InputAudioDevice> devices) =>
        devices.Select(d => d.ToDto()).ToList();

    /// <summary>
    /// SampleRates is copied into a new List so the DTO does not hold the message's own collection.
    /// </summary>
    public static InputAudioDeviceDto ToDto(this InputAudioDevice device) =>
        new InputAudioDeviceDto() {
            Id = device.Id,
            Name = device.Name,
            OutputChannels = device.OutputChannels,
            InputChannels = device.InputChannels,
            DuplexChannels = device.DuplexChannels,
            IsDefaultOutput = device.IsDefaultOuput,
            IsDefaultInput = device.IsDefaultInput,
            SampleRates = new List<int>(device.SampleRates),
            CurrentSampleRate = device.CurrentSampleRate,
            PreferredSampleRate = device.PreferredSampleRate,
            NativeFormats = device.NativeFormats,
            Uid = NullIfEmpty(device.Uid),
            Loopback = device.Loopback,
        };

    public static List<InputDeviceAudioStream> ToProto(this List<InputDeviceDto> devices) =>
        devices.Select(d => d.ToProto()).ToList();

    /// <summary>
    /// Only device id, name, session, channels, sample rate, uid and device name are sent. A null
    /// uid or name becomes "". Casting SessionId back to uint restores a value that was wrapped
    /// negative by ToDto. ProvisionedAt is stamped with the current time.
    /// </summary>
    public static InputDeviceAudioStream ToProto(this InputDeviceDto device) =>
        new InputDeviceAudioStream() {
            DeviceId = device.DeviceId,
            StreamName = device.StreamName,
            SessionId = (uint)device.SessionId,
            NumberOfChannels = device.NumberOfChannels,
            SampleRate = device.SampleRate,
            DeviceUid = device.DeviceUid ?? string.Empty,
            DeviceName = device.DeviceName ?? string.Empty,
            ProvisionedAt = Utilities.ProvisionedAtNow(),
        };
}
