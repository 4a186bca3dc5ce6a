using System.Text.Json;
using System.Text.Json.Serialization;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// JSON wire format for a role's media profile, and the default values the browser panel uses.
///
/// Validation, storage, merging and conversion to and from Ather's own messages live in one
/// place so the dialog, the server and the client all agree on the same values.
/// </summary>
public static class PanelMediaProfiles
{
    /// <summary>
    /// How the JSON is written: enums as their own names, and nulls left out, so a profile holds
    /// only the values it sets.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>The audio values a stored profile falls back to where it does not set its own.</summary>
    public static PanelAudioProfileDto DefaultAudio() => new()
    {
        Codec = PanelAudioCodecDto.Opus,
        Application = PanelOpusApplicationDto.LowDelay,
        BitrateKbps = 0,
        Complexity = 9,
        PacketTimeMs = 10,
        Fec = true,
        Dtx = false,
        PacketLossPercent = 0
    };

    /// <inheritdoc cref="DefaultAudio"/>
    public static PanelVideoProfileDto DefaultVideo() => new()
    {
        Codec = PanelVideoCodecDto.Vp8,
        MaxKbps = 1500,
        MaxHeight = 0,
        MaxFps = 0
    };

    // --- validation -----------------------------------------------------------------------------

    /// <summary>
    /// Checks the values that were sent against the ranges the encoder accepts, so the dialog can
    /// say what is wrong instead of saving a profile that cannot be used.
    /// </summary>
    /// <param name="audio">The profile to check; only the values that were sent are.</param>
    /// <returns>What is wrong with it, or null if nothing is.</returns>
    public static string Problem(PanelAudioProfileDto audio)
    {
        // A missing profile sends no values, so there is nothing to reject.
        if (audio is null) return null;

        // A number in the JSON that names no enum member still deserializes, so it is caught here.
        if (audio.Codec is { } codec && !Enum.IsDefined(codec))
            return "Panels can use Opus or G.711 audio.";
        if (audio.Application is { } application && !Enum.IsDefined(application))
            return "That Opus mode isn't valid.";

        // Unset values skip every check. 0 is allowed outside the range, so 0 and 6-510 pass while
        // 5 or 511 fail.
        if (audio.BitrateKbps is { } bitrate and not 0 and (< 6 or > 510))
            return "The audio bitrate must be 6-510 kbps, or 0 to let the encoder choose.";
        if (audio.Complexity is { } complexity and (< 0 or > 10))
            return "The encoder complexity must be 0-10.";
        // Only these four values pass; 30 fails even though it lies between them.
        if (audio.PacketTimeMs is { } packet and (not (10 or 20 or 40 or 60)))
            return "The audio packet time must be 10, 20, 40 or 60 ms.";
        if (audio.PacketLossPercent is { } loss and (< 0 or > 100))
            return "The expected packet loss must be 0-100%.";
        return null;
    }

    /// <param name="video">As <see cref="Problem(PanelAudioProfileDto)"/>.</param>
    /// <returns>What is wrong with it, or null.</returns>
    public static string Problem(PanelVideoProfileDto video)
    {
        if (video is null) return null;

        if (video.Codec is { } codec && !Enum.IsDefined(codec))
            return "That video codec isn't valid.";

        if (video.MaxKbps is { } kbps and (< 100 or > 20000))
            return "The video bitrate must be 100-20000 kbps.";
        // 0 is allowed outside the range, so 0 and 144-2160 pass while 100 fails.
        if (video.MaxHeight is { } height and not 0 and (< 144 or > 2160))
            return "The video height must be 144-2160 pixels, or 0 to keep the source's.";
        // 0 falls inside the checked range, so every value from 0 to 60 is accepted.
        if (video.MaxFps is { } fps and (< 0 or > 60))
            return "The frame rate must be 1-60, or 0 to keep the source's.";

        return null;
    }

    /// <summary>
    /// Every part of <paramref name="media"/>, so the save handler checks the whole thing in one
    /// call.
    /// </summary>
    public static string Problem(PanelMediaProfileDto media)
    {
        if (media is null) return null;
        // Audio is checked first and only the first problem found is reported. The result is null
        // when neither part has one.
        return Problem(media.Audio) ?? Problem(media.Video);
    }

    // --- storage --------------------------------------------------------------------------------

    /// <summary>Turns a value into the text stored in the database, or null if there is nothing to store.</summary>
    public static string Write(PanelAudioProfileDto audio) =>
        audio is null ? null : JsonSerializer.Serialize(Complete(audio, DefaultAudio()), Json);

    /// <inheritdoc cref="Write(PanelAudioProfileDto)"/>
    public static string Write(PanelVideoProfileDto video) =>
        video is null ? null : JsonSerializer.Serialize(Complete(video, DefaultVideo()), Json);

    /// <summary>Reads what <see cref="Write(PanelAudioProfileDto)"/> produced, or null if the text is empty or is not such a document.</summary>
    public static T Read<T>(string json) where T : class
    {
        // Empty or whitespace text means nothing is stored, so it reads as null without reaching
        // the deserializer.
        if (string.IsNullOrWhiteSpace(json)) return null;
        // Malformed JSON reads as null rather than throwing, so a bad stored value looks like no
        // profile. The literal text "null" also reads as null.
        try { return JsonSerializer.Deserialize<T>(json, Json); }
        catch (JsonException) { return null; }
    }

    // --- shape ----------------------------------------------------------------------------------

    /// <summary>
    /// A copy of <paramref name="over"/> with every value it does not send filled in from
    /// <paramref name="baseline"/>.
    ///
    /// Null means unset, not zero: a real zero is a value someone can mean (the 0 to keep the
    /// source's height), so the two stay distinguishable.
    /// </summary>
    /// <param name="over">What the client sent; only the values it sent are overridden.</param>
    /// <param name="baseline">The effective profile those are laid over.</param>
    public static PanelAudioProfileDto Complete(PanelAudioProfileDto over, PanelAudioProfileDto baseline) =>
        new()
        {
            Codec = over?.Codec ?? baseline.Codec.GetValueOrDefault(),
            Application = over?.Application ?? baseline.Application,
            BitrateKbps = over?.BitrateKbps ?? baseline.BitrateKbps,
            Complexity = over?.Complexity ?? baseline.Complexity,
            PacketTimeMs = over?.PacketTimeMs ?? baseline.PacketTimeMs,
            Fec = over?.Fec ?? baseline.Fec,
            Dtx = over?.Dtx ?? baseline.Dtx,
            PacketLossPercent = over?.PacketLossPercent ?? baseline.PacketLossPercent
        };

    /// <inheritdoc cref="Complete(PanelAudioProfileDto,PanelAudioProfileDto)"/>
    public static PanelVideoProfileDto Complete(PanelVideoProfileDto over, PanelVideoProfileDto baseline) =>
        new()
        {
            Codec = over?.Codec ?? baseline.Codec,
            MaxKbps = over?.MaxKbps ?? baseline.MaxKbps,
            MaxHeight = over?.MaxHeight ?? baseline.MaxHeight,
            MaxFps = over?.MaxFps ?? baseline.MaxFps
        };

    // --- wire format ----------------------------------------------------------------------------

    /// <summary>The DTO as Ather's own message.</summary>
    public static PanelAudioProfile ToProto(PanelAudioProfileDto audio)
    {
        // Codec is always set, falling back to the enum's default value when unset. The other
        // fields are set only when sent, so the message can still tell unset from zero.
        var proto = new PanelAudioProfile { Codec = (PanelAudioCodec)(audio.Codec ?? default) };
        if (audio.Application is { } application) proto.Application = (PanelOpusApplication)application;
        // Negatives are raised to 0 before the unsigned cast here and below; without that, -1
        // would become 4294967295.
        if (audio.BitrateKbps is { } bitrate) proto.BitrateKbps = (uint)Math.Max(0, bitrate);
        if (audio.Complexity is { } complexity) proto.Complexity = (uint)Math.Max(0, complexity);
        if (audio.PacketTimeMs is { } packet) proto.PacketTimeMs = (uint)Math.Max(0, packet);
        if (audio.Fec is { } fec) proto.Fec = fec;
        if (audio.Dtx is { } dtx) proto.Dtx = dtx;
        if (audio.PacketLossPercent is { } loss) proto.PacketLossPercent = (uint)Math.Max(0, loss);
        return proto;
    }

    /// <inheritdoc cref="ToProto(PanelAudioProfileDto)"/>
    public static PanelVideoProfile ToProto(PanelVideoProfileDto video)
    {
        // Unlike audio, no field is set here unless it was sent, codec included.
        var proto = new PanelVideoProfile();
        if (video.Codec is { } codec) proto.Codec = (PanelVideoCodec)codec;
        if (video.MaxKbps is { } kbps) proto.MaxKbps = (uint)Math.Max(0, kbps);
        if (video.MaxHeight is { } height) proto.MaxHeight = (uint)Math.Max(0, height);
        if (video.MaxFps is { } fps) proto.MaxFps = (uint)Math.Max(0, fps);
        return proto;
    }

    /// <summary>The message Ather sent back, as the DTO the browser receives.</summary>
    public static PanelAudioProfileDto FromProto(PanelAudioProfile proto) =>
        new()
        {
            Codec = proto.HasCodec ? (PanelAudioCodecDto?)proto.Codec : null,
            Application = proto.HasApplication ? (PanelOpusApplicationDto?)proto.Application : null,
            BitrateKbps = proto.HasBitrateKbps ? (int)proto.BitrateKbps : null,
            Complexity = proto.HasComplexity ? (int)proto.Complexity : null,
            PacketTimeMs = proto.HasPacketTimeMs ? (int)proto.PacketTimeMs : null,
            Fec = proto.HasFec ? proto.Fec : null,
            Dtx = proto.HasDtx ? proto.Dtx : null,
            PacketLossPercent = proto.HasPacketLossPercent ? (int)proto.PacketLossPercent : null
        };

    /// <inheritdoc cref="FromProto(PanelAudioProfile)"/>
    public static PanelVideoProfileDto FromProto(PanelVideoProfile proto) =>
        new()
        {
            Codec = proto.HasCodec ? (PanelVideoCodecDto?)proto.Codec : null,
            MaxKbps = proto.HasMaxKbps ? (int)proto.MaxKbps : null,
            MaxHeight = proto.HasMaxHeight ? (int)proto.MaxHeight : null,
            MaxFps = proto.HasMaxFps ? (int)proto.MaxFps : null
        };

    /// <summary>
    /// Maps Ather's "which level asked" word onto the DTO's enum. An unknown word is "core".
    /// </summary>
    public static PanelMediaSourceDto Source(string from) => from switch
    {
        "role" => PanelMediaSourceDto.Role,
        "user" => PanelMediaSourceDto.User,
        _ => PanelMediaSourceDto.Core
    };

    /// <summary>The stored text as Ather's message, or null if it is not such a document.</summary>
    public static PanelAudioProfile AudioProto(string json) =>
        Read<PanelAudioProfileDto>(json) is { } profile ? ToProto(profile) : null;

    /// <inheritdoc cref="AudioProto(string)"/>
    public static PanelVideoProfile VideoProto(string json) =>
        Read<PanelVideoProfileDto>(json) is { } profile ? ToProto(profile) : null;
}
