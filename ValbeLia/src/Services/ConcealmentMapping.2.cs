namespace ValbeLia.Services;

using System;
using ValbeLia.Protos;

/// Maps packet-loss concealment settings onto the service's message. Negative
/// counts are sent as zero, and the LTC channel is only sent when LTC is enabled.
/// The LTC channel is one-based, like the audio channels.
public static class ConcealmentMapping
{
    /// <summary>
    /// Negative counts become 0 before the unsigned cast; for example, -5 is sent as 0 rather than
    /// wrapping to a very large value.
    /// </summary>
    public static PacketLossConcealment Proto(
        bool enabled,
        int fadeAfterLostPackets,
        int restoreAfterPackets,
        int fadeMilliseconds,
        bool ltcEnabled,
        int ltcChannel) => new PacketLossConcealment
        {
            Enabled              = enabled,
            FadeAfterLostPackets = (uint)Math.Max( 0, fadeAfterLostPackets ),
            RestoreAfterPackets  = (uint)Math.Max( 0, restoreAfterPackets ),
            FadeMilliseconds     = (uint)Math.Max( 0, fadeMilliseconds ),
            LtcEnabled           = ltcEnabled,
            LtcChannel           = ltcEnabled ? ltcChannel : 0,
        };

    /// A reason the settings would be refused, or null if they are usable.
    public static string? Problem(
        bool enabled,
        int fadeAfterLostPackets,
        int restoreAfterPackets,
        int fadeMilliseconds,
        bool ltcEnabled,
        int ltcChannel)
    {
        // Disabled settings are never refused, even if some values are out of range.
        if ( !enabled )
        {
            return null;
        }
        // Fading needs at least one lost packet, so 0 is refused here even though Proto would send
        // it.
        if ( fadeAfterLostPackets < 1 )
        {
            return "Packet loss concealment needs at least 1 lost packet before fading.";
        }
        if ( restoreAfterPackets < 0 || fadeMilliseconds < 0 )
        {
            return "Packet loss concealment settings can't be negative.";
        }
        // LTC channels are one-based, so 0 means no channel has been chosen yet.
        if ( ltcEnabled && ltcChannel < 1 )
        {
            return "Choose the channel that carries LTC.";
        }
        return null;
    }
}
