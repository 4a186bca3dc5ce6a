using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Translates the per-device loss concealment settings between the web DTO / UI and
/// the wire message.
/// </summary>
public static class ConcealmentMapping
{
    /// <summary>The wire message an admin sends; <c>null</c> when every setting is at its
    /// default.</summary>
    public static PacketLossConcealment? Proto(
        bool enabled, int fadeAfterLostPackets, int restoreAfterPackets,
        int fadeMilliseconds, bool ltcEnabled, int ltcChannel)
        => IsDefault(enabled, fadeAfterLostPackets, restoreAfterPackets, fadeMilliseconds, ltcEnabled)
            ? null
            : new PacketLossConcealment
            {
                Enabled = enabled,
                FadeAfterLostPackets = (uint)Math.Max(0, fadeAfterLostPackets),
                RestoreAfterPackets = (uint)Math.Max(0, restoreAfterPackets),
                FadeMilliseconds = (uint)Math.Max(0, fadeMilliseconds),
                LtcEnabled = ltcEnabled,
                LtcChannel = ltcEnabled ? ltcChannel : 0
            };

    /// <summary>
    /// The defaults are: disabled, fade after 4 lost packets, restore after 8, a 20 ms fade, and
    /// LTC off. ltcChannel is not compared, so any channel with LTC off still counts as default,
    /// and Proto then sends null.
    /// </summary>
    public static bool IsDefault(bool enabled, int fadeAfterLostPackets, int restoreAfterPackets,
        int fadeMilliseconds, bool ltcEnabled)
        => !enabled
            && fadeAfterLostPackets == 4
            && restoreAfterPackets == 8
            && fadeMilliseconds == 20
            && !ltcEnabled;

    /// <summary>Why these settings can't be applied — <c>null</c> when they're fine.</summary>
    public static string? Problem(bool enabled, int fadeAfterLostPackets, int restoreAfterPackets,
        int fadeMilliseconds, bool ltcEnabled, int ltcChannel)
    {
        // Disabled settings are never rejected, even when negative. Proto clamps negatives to 0
        // before the uint cast, so -3 is sent as 0.
        if (!enabled) return null;
        // The first failing check decides the message. For example, a fade threshold of 0 is
        // reported even if other values are also negative.
        if (fadeAfterLostPackets < 1) return "Packet loss concealment needs at least 1 lost packet before fading.";
        if (restoreAfterPackets < 0 || fadeMilliseconds < 0) return "Packet loss concealment settings can't be negative.";
        // The LTC channel must be at least 1, and it is checked only while LTC is enabled.
        if (ltcEnabled && ltcChannel < 1) return "Choose the channel that carries LTC.";
        return null;
    }
}
