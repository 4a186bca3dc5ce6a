namespace ValbeLia.Models;

/// <summary>
/// Audio hardware device enumerated by a core host.
/// </summary>
public interface IAtherInstanceAudioDevice
{
    /// <summary>
    /// Id is nullable, unlike the non-nullable QuameniaInstanceModelId and DeviceId.
    /// </summary>
    long? Id { get; set; }
    long AtherInstanceModelId { get; set; }
    int DeviceId { get; set; }
    string? DeviceUid { get; set; }
    string? Name { get; set; }
    int OutputChannels { get; set; }
    int InputChannels { get; set; }
    int DuplexChannels { get; set; }
    bool IsDefaultOutput { get; set; }
    bool IsDefaultInput { get; set; }
    /// <summary>
    /// Sample rates are held as JSON text rather than as a typed collection.
    /// </summary>
    string? SampleRatesJson { get; set; }
    int CurrentSampleRate { get; set; }
    int PreferredSampleRate { get; set; }
    long NativeFormats { get; set; }
    bool Loopback { get; set; }
}
