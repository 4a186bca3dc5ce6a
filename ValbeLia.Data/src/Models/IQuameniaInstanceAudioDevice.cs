/*
 * Declares the device properties shared by both reported audio device tables, so code can fill or
 * read an input or an output device row through one interface without knowing which table it
 * belongs to.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>Shape shared by the two reported audio device tables.</summary>
public interface IQuameniaInstanceAudioDevice
{
    int DeviceId { get; set; }
    string? DeviceUid { get; set; }
    int OutputChannels { get; set; }
    int InputChannels { get; set; }
    int DuplexChannels { get; set; }
    bool IsDefaultOutput { get; set; }
    bool IsDefaultInput { get; set; }
    string? SampleRatesJson { get; set; }
    int CurrentSampleRate { get; set; }
    int PreferredSampleRate { get; set; }
    long NativeFormats { get; set; }
}
