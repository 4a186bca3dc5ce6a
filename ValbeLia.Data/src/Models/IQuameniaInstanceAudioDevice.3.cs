/*
 * Contract for an instance's audio device record: a nullable Id, the owning instance id, the
 * device number, channel counts per direction, default-device flags, sample rates as JSON text and
 * current and preferred rates.
 */
namespace ValbeLia.Models;

public interface IQuameniaInstanceAudioDevice
{
    long? Id { get; set; }
    long QuameniaInstanceModelId { get; set; }
    int DeviceId { get; set; }
    string Name { get; set; }
    int OutputChannels { get; set; }
    int InputChannels { get; set; }
    int DuplexChannels { get; set; }
    bool IsDefaultOutput { get; set; }
    bool IsDefaultInput { get; set; }
    string SampleRatesJson { get; set; }
    int CurrentSampleRate { get; set; }
    int PreferredSampleRate { get; set; }
    long NativeFormats { get; set; }
}
