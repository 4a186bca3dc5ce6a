/*
 * Translates the admin's video settings, held as strings and signed integers, into the service's
 * proto messages, and checks codec, container and format choices before they are sent. The
 * name-to-enum switches are shared by every ToProto overload and by ApplyForwarding, and each one
 * maps unrecognised or null names to the Unknown member or to a fallback. Format clamps the
 * numeric parts once, and both ParseFormat and the JSON FormatProblem overload read the same camel
 * cased JSON through one set of serializer options. Nothing here keeps state between calls; the
 * arrays and the options are set once and only read afterwards.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.WebServer;

namespace ValbeLia.Services;

/// <summary>
/// Converts between the admin's video models and the service's proto messages.
///
/// The video model carries codec and format and sampling as the strings the
/// service reports them in. The strings only become proto enums here, on the
/// way down to the service.
/// </summary>
public static class VideoMapping
{
    /// <summary>Codec names as the service reports them in a session list.</summary>
    public static readonly string[] Codecs = ["Vc2", "H264", "H265", "Vp8", "Vp9", "Av1", "Raw"];

    /// <summary>Chroma sampling names as the service reports and takes them.</summary>
    public static readonly string[] Samplings = ["YCbCr422", "YCbCr420", "YCbCr444"];

    /// <summary>The proto codec for a codec name, Unknown for anything else.</summary>
    public static VideoCodec CodecToProto(string codec)
    {
        // Matching is case-insensitive, so "H264" and "h264" both map to H264. Null reaches the
        // default arm through the null-conditional and gives Unknown. The name "raw" becomes
        // St211020Raw.
        return codec?.ToLowerInvariant() switch
        {
            "vc2" => VideoCodec.Vc2,
            "h264" => VideoCodec.H264,
            "h265" => VideoCodec.H265,
            "raw" => VideoCodec.St211020Raw,
            "vp8" => VideoCodec.Vp8,
            "vp9" => VideoCodec.Vp9,
            "av1" => VideoCodec.Av1,
            _ => VideoCodec.Unknown,
        };
    }

    /// <summary>The codec name for a proto codec, null for Unknown.</summary>
    public static string CodecFromProto(VideoCodec codec)
    {
        // Reverses CodecToProto for each known codec, so a name given in any case comes back in
        // the capitalisation of the Codecs array, for example "h265" to H265 to "H265".
        return codec switch
        {
            VideoCodec.Vc2 => "Vc2",
            VideoCodec.H264 => "H264",
            VideoCodec.H265 => "H265",
            VideoCodec.St211020Raw => "Raw",
            VideoCodec.Vp8 => "Vp8",
            VideoCodec.Vp9 => "Vp9",
            VideoCodec.Av1 => "Av1",
            _ => null,
        };
    }

    /// <summary>The proto sampling for a sampling name, Unknown for anything else.</summary>
    public static VideoSampling SamplingToProto(string sampling)
    {
        // Case-insensitive like CodecToProto, so "YCBCR422" gives Ycbcr422. FormatProblem depends
        // on null and unknown names both giving Unknown.
        return sampling?.ToLowerInvariant() switch
        {
            "ycbcr420" => VideoSampling.Ycbcr420,
            "ycbcr444" => VideoSampling.Ycbcr444,
            "ycbcr422" => VideoSampling.Ycbcr422,
            _ => VideoSampling.Unknown,
        };
    }

    /// <summary>
    /// True exactly when CodecToProto recognises the name, so it has the same case-insensitivity
    /// and the same null handling.
    /// </summary>
    public static bool IsKnownCodec(string codec)
    {
        return CodecToProto(codec) != VideoCodec.Unknown;
    }

    /// <summary>The codecs the service recorder turns into each container.</summary>
    public static string[] RecordingCodecs(string container)
    {
        // The container is matched exactly and with case, so only "WebM" and "Mp4" pick their own
        // lists; any other value, including null, gets the MKV list. "Raw" appears in none of the
        // lists.
        return container switch
        {
            "WebM" => ["Vp8", "Vp9", "Av1"],
            "Mp4" => ["H264", "H265", "Av1"],
            _ => ["H264", "H265", "Vp9", "Av1"],
        };
    }

    /// <summary>What is wrong with a container and a codec together, null when
    /// they work as a pair.</summary>
    public static string ContainerCodecProblem(string container, string codec)
    {
        // The container and the codec are compared exactly and with case. A null codec always
        // passes. For example, ("Mkv", "Vp8"): Vp8 is not in the default list, the container is
        // neither WebM nor Mp4, and the codec is Vp8, so the answer is the WebM advice. ("Mp4",
        // "Vp9") gives the second message, and ("Mp4", "Raw") gives the third.
        return codec == null || Array.IndexOf(RecordingCodecs(container), codec) >= 0
            ? null
            : container == "WebM"
                ? "WebM files hold VP8, VP9 or AV1. Record as one of those, or choose MKV or MP4."
                : container == "Mp4" && (codec == "Vp8" || codec == "Vp9")
                    ? "MP4 files hold H.264, H.265 or AV1. Choose WebM or MKV for VP8 or VP9."
                    : container == "Mp4"
                        ? "MP4 files hold H.264, H.265 or AV1, or video as it arrives."
                        : codec == "Vp8"
                            ? "VP8 is recorded to WebM files. Choose WebM."
                            : "MKV files hold H.264, H.265, VP9 or AV1, or video as it arrives.";
    }

    /// <summary>
    /// A proto format from the parts the admin recorded. Negative numbers
    /// become zero and the frame rate denominator is at least one.
    /// </summary>
    public static VideoFormat Format(
        int width, int height, int fpsNum, int fpsDen,
        string sampling, int bitDepth, string colorimetry,
        int bitrateKbps, int gop)
    {
        // Clamping happens before each uint cast, so -5 becomes 0 and not a wrapped large value.
        // FpsDen has a floor of 1, so a denominator of 0 becomes 1. A blank colorimetry becomes
        // BT709, and an unknown sampling becomes Unknown.
        var format = new VideoFormat
        {
            Width = (uint)Math.Max(0, width),
            Height = (uint)Math.Max(0, height),
            FpsNum = (uint)Math.Max(0, fpsNum),
            FpsDen = (uint)Math.Max(1, fpsDen),
            Sampling = SamplingToProto(sampling),
            BitDepth = (uint)Math.Max(0, bitDepth),
            Colorimetry = string.IsNullOrWhiteSpace(colorimetry) ? "BT709" : colorimetry,
            BitrateKbps = (uint)Math.Max(0, bitrateKbps),
            Gop = (uint)Math.Max(0, gop),
        };

        return format;
    }

    /// <summary>A proto format from the camel cased JSON the video admin writes a
    /// format as, null when there is none.</summary>
    public static VideoFormat ParseFormat(string json)
    {
        // A blank string means no format at all, and callers test for null before they overwrite a
        // proto field.
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        // Malformed JSON throws JsonException here, and this method does not catch it. The JSON
        // literal null deserialises to null and also gives null. Properties that are absent keep
        // their defaults of 0 and null, and Format then clamps them.
        var format = JsonSerializer.Deserialize<VideoFormatJson>(json, Options);
        return format == null ? null : Format(
            format.Width, format.Height, format.FpsNum, format.FpsDen,
            format.Sampling, format.BitDepth, format.Colorimetry,
            format.BitrateKbps, format.Gop);
    }

    /// <summary>What is wrong with a format, null when it makes sense.</summary>
    public static string FormatProblem(string json, bool raw)
    {
        // Unlike ParseFormat, this overload turns bad JSON into a message instead of an exception.
        VideoFormatJson format;
        try
        {
            // A blank string is checked as an empty format, in which every number is zero and the
            // sampling is null. With raw set, that fails because it has no width and height;
            // without raw, it passes.
            format = string.IsNullOrWhiteSpace(json) ? new VideoFormatJson() : JsonSerializer.Deserialize<VideoFormatJson>(json, Options);
        }
        catch (JsonException e)
        {
            return "Video format is not valid JSON: " + e.Message;
        }

        // JSON that deserialises to null is treated the same way as a blank string.
        return FormatProblem(
            (format ?? new VideoFormatJson()).Width, (format ?? new VideoFormatJson()).Height,
            (format ?? new VideoFormatJson()).FpsNum, (format ?? new VideoFormatJson()).FpsDen,
            (format ?? new VideoFormatJson()).Sampling, (format ?? new VideoFormatJson()).BitDepth, raw);
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure is the one reported. Zero means "not
    /// given" for each number here, and bit depth 0 is accepted. The order decides the message:
    /// with width 0 and raw set, the missing-size message is returned before any frame rate check
    /// runs.
    /// </summary>
    public static string FormatProblem(int width, int height, int fpsNum, int fpsDen, string sampling, int bitDepth, bool raw)
    {
        // Both limits are inclusive, so 8192 x 8192 passes and 8193 fails.
        if (width < 0 || width > 8192 || height < 0 || height > 8192)
        {
            return "Video is limited to 8192 x 8192.";
        }

        // ST 2110-20 is a packing of a specific picture and nothing rides it
        // without the picture being specific.
        if (raw && (width == 0 || height == 0))
        {
            return "ST 2110-20 video needs its width and height.";
        }

        // A denominator of 0 only fails when raw is set. A negative numerator such as -1 is not 0,
        // so it passes this check and is caught by the next one.
        if (raw && (fpsNum == 0 || fpsDen == 0))
        {
            return "ST 2110-20 video needs its frame rate.";
        }

        if (fpsNum < 0 || fpsDen < 0)
        {
            return "The frame rate can't be negative.";
        }

        if (bitDepth != 0 && bitDepth != 8 && bitDepth != 10 && bitDepth != 12)
        {
            return "Video bit depth must be 8, 10 or 12.";
        }

        // A null sampling is allowed here, but it still matters to the width check below, because
        // it maps to Unknown.
        if (sampling != null && SamplingToProto(sampling) == VideoSampling.Unknown)
        {
            return "Video sampling must be 4:2:2, 4:2:0 or 4:4:4.";
        }

        // Chroma subsampling needs an even width.
        if (width % 2 != 0 && SamplingToProto(sampling) != VideoSampling.Ycbcr444)
        {
            return "The width must be even for chroma subsampled video.";
        }

        // ST 2110-20 is only supported for 4:2:2 and 4:4:4 sampling.
        if (raw && SamplingToProto(sampling) == VideoSampling.Ycbcr420)
        {
            return "ST 2110-20 here supports 4:2:2 and 4:4:4 sampling.";
        }

        return null;
    }

    /// <summary>source.kind as the service reports it in the session list.</summary>
    public static VideoSourceKind SourceKindToProto(string kind)
    {
        // Case-insensitive, with null and unknown kinds giving VideoSourceUnknown.
        return kind?.ToLowerInvariant() switch
        {
            "inboundstream" => VideoSourceKind.VideoSourceInboundStream,
            "file" => VideoSourceKind.VideoSourceFile,
            "webcam" => VideoSourceKind.VideoSourceWebcam,
            "webrtc" => VideoSourceKind.VideoSourceWebrtc,
            _ => VideoSourceKind.VideoSourceUnknown,
        };
    }

    /// <summary>
    /// Builds the receive address first, then the stream around it. An inbound stream's format has
    /// its bitrate and GOP set to zero.
    /// </summary>
    public static VideoInboundStream ToProto(VideoInboundStreamModel model)
    {
        // The address the stream receives on, with the transport and its
        // settings in it.
        var source = new RemoteAddress
        {
            IpAddress = model.RemoteAddress,
            Port = model.RemoteAddressPort,
            DestinationInterfaceAddress = model.DestinationInterfaceAddress ?? string.Empty,
            MulticastSenderIp = model.MulticastSenderIp ?? string.Empty,
            TransportProtocol = Utilities.StringToTransportProtocol(model.TransportProtocol ?? "Udp"),
            TcpRole = Utilities.StringToTcpRole(model.TcpRole),
        };

        // SRT settings are attached only when the transport is SRT and the settings JSON parses to
        // something. Otherwise the proto field is left unset.
        if (source.TransportProtocol == TransportProtocol.Srt)
        {
            var settings = SrtSettingsJsonHelper.Parse(model.SrtSettingsJson);
            if (settings != null)
            {
                source.SrtSettings = settings;
            }
        }

        // Runs after the transport is set, on the finished address.
        ConfigurationSnapshotBuilder.ApplySecurity(source, model.SecurityJson);

        // SessionId is cast from int to uint without clamping, while PayloadType is clamped to
        // zero before its cast.
        var proto = new VideoInboundStream
        {
            SessionId = (uint)model.SessionId,
            StreamName = model.StreamName,
            SourceAddress = source,
            Codec = CodecToProto(model.Codec),
            Format = Format(
                model.Width, model.Height, model.FpsNum, model.FpsDen,
                model.Sampling, model.BitDepth, model.Colorimetry,
                0, 0),
            PayloadType = (uint)Math.Max(0, model.PayloadType),
            ProvisionedAt = model.ProvisionedAt,
        };

        return proto;
    }

    /// <summary>
    /// Unlike the inbound stream, this carries the bitrate and GOP from the model, and it has a
    /// list of destinations instead of a single receive address.
    /// </summary>
    public static VideoOutboundStream ToProto(VideoOutboundStreamModel model)
    {
        var proto = new VideoOutboundStream
        {
            SessionId = (uint)model.SessionId,
            StreamName = model.StreamName,
            Codec = CodecToProto(model.Codec),
            Format = Format(
                model.Width, model.Height, model.FpsNum, model.FpsDen,
                model.Sampling, model.BitDepth, model.Colorimetry,
                model.BitrateKbps, model.Gop),
            PayloadType = (uint)Math.Max(0, model.PayloadType),

            // What it sends from.
            Source = new VideoSource
            {
                Kind = SourceKindToProto(model.SourceKind),
                SessionId = (uint)model.SourceSessionId,
            },
            ProvisionedAt = model.ProvisionedAt,
        };

        // A null destination list is treated as empty and leaves DestinationAddresses with no
        // entries. Each destination is built the same way as the inbound source, except that it
        // has no multicast sender.
        foreach (var destination in model.DestinationAddresses ?? [])
        {
            var address = new RemoteAddress
            {
                IpAddress = destination.IpAddress,
                Port = destination.Port,
                DestinationInterfaceAddress = destination.InterfaceAddress ?? string.Empty,
                TransportProtocol = Utilities.StringToTransportProtocol(destination.TransportProtocol ?? "Udp"),
                TcpRole = Utilities.StringToTcpRole(destination.TcpRole),
            };

            // The same rule as for inbound: SRT settings only go on when the transport is SRT and
            // the JSON parses.
            if (address.TransportProtocol == TransportProtocol.Srt)
            {
                var settings = SrtSettingsJsonHelper.Parse(destination.SrtSettingsJson);
                if (settings != null)
                {
                    address.SrtSettings = settings;
                }
            }

            ConfigurationSnapshotBuilder.ApplySecurity(address, destination.SecurityJson);

            proto.DestinationAddresses.Add(address);
        }

        return proto;
    }

    /// <summary>
    /// A file session sends in the file's own codec unless a send codec is named.
    /// </summary>
    public static VideoFile ToProto(VideoFileModel model)
    {
        var codec = CodecToProto(model.SendCodec);

        var proto = new VideoFile
        {
            SessionId = (uint)model.SessionId,
            StreamName = model.StreamName,
            FileName = model.FileName,
            Repeat = model.Repeat,
            AutoPlay = model.AutoPlay,
            SendCodec = codec,
            PayloadType = (uint)Math.Max(0, model.PayloadType),
            ProvisionedAt = model.ProvisionedAt,
        };

        // With a blank or unrecognised send codec, SendFormat stays unset, so the width, rate and
        // other model values are dropped.
        if (codec != VideoCodec.Unknown)
        {
            proto.SendFormat = Format(
                model.Width, model.Height, model.FpsNum, model.FpsDen,
                model.Sampling, model.BitDepth, model.Colorimetry,
                model.BitrateKbps, model.Gop);
        }

        // A null destination list is treated as empty. Each address is built exactly as in the
        // outbound stream overload.
        foreach (var destination in model.DestinationAddresses ?? [])
        {
            var address = new RemoteAddress
            {
                IpAddress = destination.IpAddress,
                Port = destination.Port,
                DestinationInterfaceAddress = destination.InterfaceAddress ?? string.Empty,
                TransportProtocol = Utilities.StringToTransportProtocol(destination.TransportProtocol ?? "Udp"),
                TcpRole = Utilities.StringToTcpRole(destination.TcpRole),
            };

            if (address.TransportProtocol == TransportProtocol.Srt)
            {
                var settings = SrtSettingsJsonHelper.Parse(destination.SrtSettingsJson);
                if (settings != null)
                {
                    address.SrtSettings = settings;
                }
            }

            // Applied to each address after its transport and SRT settings are in place.
            ConfigurationSnapshotBuilder.ApplySecurity(address, destination.SecurityJson);

            proto.DestinationAddresses.Add(address);
        }

        return proto;
    }

    /// <summary>A recording container name, falling back on MKV.</summary>
    public static VideoRecordingContainer ContainerToProto(string container)
    {
        // Case-insensitive; null, "mkv" and any unrecognised name all give Mkv.
        return container?.ToLowerInvariant() switch
        {
            "mp4" => VideoRecordingContainer.Mp4,
            "webm" => VideoRecordingContainer.Webm,
            _ => VideoRecordingContainer.Mkv,
        };
    }

    /// <summary>
    /// Every number is clamped to at least zero. FpsDen here has a floor of 0, not 1.
    /// </summary>
    public static Webcam ToProto(WebcamModel model)
    {
        return new Webcam
        {
            SessionId = (uint)model.SessionId,
            Name = model.Name,
            DeviceId = model.DeviceId ?? string.Empty,
            DeviceName = model.DeviceName ?? string.Empty,
            Width = (uint)Math.Max(0, model.Width),
            Height = (uint)Math.Max(0, model.Height),
            FpsNum = (uint)Math.Max(0, model.FpsNum),
            FpsDen = (uint)Math.Max(0, model.FpsDen),
            ProvisionedAt = model.ProvisionedAt,
        };
    }

    /// <summary>
    /// Container falls back to MKV through ContainerToProto, and the source session id is clamped
    /// before its cast.
    /// </summary>
    public static VideoRecording ToProto(VideoRecordingModel model)
    {
        var codec = CodecToProto(model.Codec);

        var proto = new VideoRecording
        {
            SessionId = (uint)model.SessionId,
            RecordingName = model.RecordingName,
            Source = new VideoSource
            {
                Kind = SourceKindToProto(model.SourceKind),
                SessionId = (uint)Math.Max(0, model.SourceSessionId),
            },
            Container = ContainerToProto(model.Container),
            Codec = codec,
            AutoStart = model.AutoStart,
            SplitMinutes = (uint)Math.Max(0, model.SplitMinutes),
            SplitMegabytes = (uint)Math.Max(0, model.SplitMegabytes),
            ProvisionedAt = model.ProvisionedAt,
        };

        // The encoder settings only mean something when a codec is chosen.
        if (codec != VideoCodec.Unknown)
        {
            // The format is built here directly and not through Format, so no sampling, bit depth
            // or colorimetry is set. FpsDen still has a floor of 1.
            proto.Format = new VideoFormat
            {
                Width = (uint)Math.Max(0, model.Width),
                Height = (uint)Math.Max(0, model.Height),
                FpsNum = (uint)Math.Max(0, model.FpsNum),
                FpsDen = (uint)Math.Max(1, model.FpsDen),
                BitrateKbps = (uint)Math.Max(0, model.BitrateKbps),
                Gop = (uint)Math.Max(0, model.Gop),
            };
        }

        return proto;
    }

    /// <summary>The video halves of a packet forwarding stream, set on a stream
    /// that already has its packet layer filled in. Leaves a packet stream alone.</summary>
    public static void ApplyForwarding(PacketForwardingStream proto, PacketForwardingStreamModel model)
    {
        // Only video streams carry video settings. Other kinds return with the packet layer
        // untouched.
        if (model.Kind != Models.Enums.PacketForwardingKind.Video)
        {
            return;
        }

        proto.ReceiveVideoCodec = CodecToProto(model.ReceiveVideoCodec);
        // A null send codec means sending in the received codec. An empty string is not null, so
        // it maps to Unknown instead.
        proto.SendVideoCodec = CodecToProto(model.SendVideoCodec ?? model.ReceiveVideoCodec);

        // A blank JSON string keeps any format that is already on the proto, while malformed JSON
        // throws from ParseFormat.
        var receiveFormat = ParseFormat(model.ReceiveVideoFormatJson);
        if (receiveFormat != null)
        {
            proto.ReceiveVideoFormat = receiveFormat;
        }

        var sendFormat = ParseFormat(model.SendVideoFormatJson);
        if (sendFormat != null)
        {
            proto.SendVideoFormat = sendFormat;
        }

        // A stream that re-stamps from its own clock needs the rate set so it
        // has one to re-stamp by.
        if (proto.UpdateMediaClockOnSend && proto.SampleRate == 0)
        {
            proto.SampleRate = 90000;
        }
    }

    /// <summary>
    /// Reads are case-insensitive, so "fpsNum" and "FpsNum" both bind. The ignore condition only
    /// affects writing and does nothing for the reads in this class.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    // The JSON shape of one format.
    private class VideoFormatJson
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int FpsNum { get; set; }

        public int FpsDen { get; set; }

        public string Sampling { get; set; }

        public int BitDepth { get; set; }

        public string Colorimetry { get; set; }

        public int BitrateKbps { get; set; }

        public int Gop { get; set; }
    }
}
