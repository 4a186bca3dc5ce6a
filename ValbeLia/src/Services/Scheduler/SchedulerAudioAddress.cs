/*
 * Pairs a scheduler core's audio address with its source; BindAddress returns the address only
 * when the source is not the enum default, otherwise an empty string.
 */
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;

namespace ValbeLia.Services.Scheduler;

public readonly record struct SchedulerAudioAddress(string Address, SchedulerAudioAddressSource Source)
{
    public string BindAddress => Source != default ? Address : string.Empty;

    public static SchedulerAudioAddress Of(SchedulerEventCoreModel core)
    {
        return new SchedulerAudioAddress(core.AudioIpAddress, core.AudioAddressSource);
    }
}
