/*
 * Plain settable record of one audio device's channel counts, default flags, sample rates and
 * formats, filled from the protobuf device by OutputDeviceDtoExtensions.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class OutputAudioDeviceDto
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int OutputChannels { get; set; }
        public int InputChannels { get; set; }
        public int DuplexChannels { get; set; }
        public bool IsDefaultOutput { get; set; }
        public bool IsDefaultInput { get; set; }
        /// <summary>
        /// Starts empty, never null, until a mapper assigns it.
        /// </summary>
        public List<int> SampleRates { get; set; } = new();
        public int CurrentSampleRate { get; set; }
        public int PreferredSampleRate { get; set; }
        public long NativeFormats { get; set; }
        // Device UID; null when not set.
        public string? Uid { get; set; }
    }
}
