using System;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

/// <summary>
/// Shared gain / fade-level limits enforced in both the Core project.
/// Every gain-shaped value in the platform (per-channel recording up-mix,
/// feeder -> slot busses, composite-state gains, scale factors, clamp range,
/// fade-target levels) is validated as a finite dB number in [MinDb, MaxDb].
/// 18 dB is the DAW headroom maximum (Pro Tools / Logic / Cubase / Reaper);
/// -72 dB is the existing near-silence floor used by every fade-to-silence
/// endpoint on this platform. The Admin UI warns above WarnDb before save
/// so operators do not have to guess where the safe ceiling is — 12 dB is
/// a comfortable boost for level-matching contemporary listener-mix console
/// content without clipping the multi-source-mix headroom.
/// </summary>
public static class GainLimits
{
    /// <summary>
    /// Quietest allowed gain (and the lower bound of every fade-to-level
    /// target). -72 dB lines up with the embedded-source near-silence
    /// sentinel the rest of the platform's fade endpoints already treat
    /// as "fully lowered".
    /// </summary>
    public const int MinDb = -72;
    /// <summary>
    /// Loudest allowed gain. The same +18 dB ceiling on every fade-to-level
    /// endpoint, every scale-factor input, and every per-entity clamp range
    /// (DuplexChannelConfigurationStore, StreamConfigurationStore,
    /// OutputDeviceConfigStore, C# PerChannelAudioGain, Rust calibrate_db).
    /// </summary>
    public const int MaxDb = 18;
    /// <summary>
    /// Threshold above which the Admin UI shows an advisory warning so
    /// operators do not get surprised on save. 12 dB is a comfortable
    /// boost for most listener-mix console content; above this the
    /// operator should know the upmix or feeder bus is asking the Core to
    /// boost substantially before the saturate-clamp cap engages.
    /// </summary>
    public const int WarnDb = 12;

    /// <summary>
    /// NaN fails explicitly. Infinities fail the range comparison, because +infinity &gt; 18 and
    /// -infinity &lt; -72. For example, -72 and 18 pass, while 18.01 fails.
    /// </summary>
    public static bool IsValid(double db) =>
        !double.IsNaN(db) && db >= MinDb && db <= MaxDb;

    /// <summary>
    /// The "+" is written literally before MaxDb, so the text reads "-72 to +18 dB". A field "Gain"
    /// with 20 gives "Gain 20 dB is outside the allowed range of -72 to +18 dB."
    /// </summary>
    public static string OutOfRangeMessage(string field, double db)
        => $"{field} {db} dB is outside the allowed range of {MinDb} to +{MaxDb} dB.";

    /// <summary>
    /// Throws ArgumentOutOfRangeException if db is not a valid gain.
    /// Callers wrap this and translate into whatever they surface
    /// (400 BadRequest, log + skip, etc.). Field is used in the message
    /// so the operator can see which input was wrong at a glance.
    /// </summary>
    public static void EnsureValid(string field, double db)
    {
        // The same test IsValid uses, so the attribute, the bool check and the throwing path share
        // one range.
        if (!IsValid(db))
        {
            throw new ArgumentOutOfRangeException(field, db, OutOfRangeMessage(field, db));
        }
    }
}

/// <summary>
/// Attribute form of the gain limits above, drop-in for model-level
/// validation. Aliases Range helpers for the common [GainDb] field
/// pattern so downstream models stay readable. Applying this attribute
/// to any decibel int / float / double property on the wire keeps both the
/// Admin UI input bounds and the Core API validation in lockstep with the
/// shared limit constants, so the operator cannot pick a value outside the
/// supported range even if the marketing copy or per-feature script-level
/// caps need to change later.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter)]
public sealed class GainDbAttribute : System.ComponentModel.DataAnnotations.RangeAttribute
{
    /// <summary>
    /// RangeAttribute compares the value converted to double, so int, long and float gain
    /// properties share these inclusive -72 to 18 bounds.
    /// </summary>
    public GainDbAttribute()
        : base((double)GainLimits.MinDb, (double)GainLimits.MaxDb)
    {
        // The doubled braces produce a literal "{0}", which validation replaces with the member's
        // display name.
        ErrorMessage = $"{{0}} must be between {GainLimits.MinDb} and +{GainLimits.MaxDb} dB.";
    }
}
