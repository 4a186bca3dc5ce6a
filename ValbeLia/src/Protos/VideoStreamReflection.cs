/*
 * Builds the protobuf reflection descriptor for the video stream schema once per process and
 * exposes it through a read-only static property. The static constructor joins the Base64 chunks
 * and decodes them into the serialized descriptor bytes. It then passes those bytes to
 * FileDescriptor.FromGeneratedCode, together with the descriptors of the three files this schema
 * depends on and a table tying each enum and message to its CLR type, parser and property names.
 * Under CLR type-initialization rules, reading Descriptor runs the static constructor first, so
 * the backing field is never observed unset.
 */
using pbr = global::Google.Protobuf.Reflection;
namespace ValbeLia.Protos
{
    /// <summary>Holder for reflection information generated from video_stream.proto</summary>
    public static partial class VideoStreamReflection
    {

        #region Descriptor

        /// <summary>File descriptor for video_stream.proto</summary>
        public static pbr::FileDescriptor Descriptor
        {
            // Returns the field that the static constructor filled in. The CLR runs that
            // constructor to completion, at most once, before this getter first executes, so
            // callers on any thread get the same descriptor instance.
            get { return descriptor; }
        }
        /// <summary>
        /// Backing store for Descriptor. It is assigned only by the static constructor and has no
        /// other writer, so it holds one fixed value for the lifetime of the process.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        /// <summary>
        /// Type initializer that does all the work of this class. If anything inside it throws, the
        /// CLR marks the type as failed. Every later access to Descriptor then throws
        /// TypeInitializationException rather than retrying. Examples are Base64 text that does not
        /// decode, or a descriptor that does not match its dependencies or the CLR type table.
        /// </summary>
        static VideoStreamReflection()
        {
            // The chunks are joined with no separators and must form exactly one valid Base64
            // string. Convert.FromBase64String throws FormatException on any invalid character or
            // on a length that is not a multiple of four. Changing, dropping or reordering a
            // single chunk yields different descriptor bytes. The result would then no longer
            // agree with the CLR type table passed below.
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                  "ChJ2aWRlb19zdHJlYW0ucHJvdG8SDGF1ZGlvX3dvcmtlchobZ29vZ2xlL3By",
                  "b3RvYnVmL2VtcHR5LnByb3RvGgxzaGFyZWQucHJvdG8aEXBlcm1pc3Npb25z",
                  "LnByb3RvIu0BCgtWaWRlb0Zvcm1hdBINCgV3aWR0aBgBIAEoDRIOCgZoZWln",
                  "aHQYAiABKA0SDwoHZnBzX251bRgDIAEoDRIPCgdmcHNfZGVuGAQgASgNEi0K",
                  "CHNhbXBsaW5nGAUgASgOMhsuYXVkaW9fd29ya2VyLlZpZGVvU2FtcGxpbmcS",
                  "EQoJYml0X2RlcHRoGAYgASgNEhMKC2NvbG9yaW1ldHJ5GAcgASgJEhQKDGJp",
                  "dHJhdGVfa2JwcxgIIAEoDRILCgNnb3AYCSABKA0SDwoHcHJvZmlsZRgKIAEo",
                  "CRISCgppbnRlcmxhY2VkGAsgASgIIk4KC1ZpZGVvU291cmNlEisKBGtpbmQY",
                  "ASABKA4yHS5hdWRpb193b3JrZXIuVmlkZW9Tb3VyY2VLaW5kEhIKCnNlc3Np",
                  "b25faWQYAiABKA0ipAIKFVZpZGVvU3RyZWFtTGl2ZVN0YXR1cxIPCgdwYWNr",
                  "ZXRzGAEgASgEEhQKDHBhY2tldHNfbG9zdBgCIAEoBBIQCghwaWN0dXJlcxgD",
                  "IAEoBBIYChBwaWN0dXJlc19kcm9wcGVkGAQgASgEEhsKE3BpY3R1cmVzX3Ry",
                  "YW5zY29kZWQYBSABKAQSEwoLcGFzc3Rocm91Z2gYBiABKAgSDwoHZW5jb2Rl",
                  "chgHIAEoCRIPCgdkZWNvZGVyGAggASgJEhIKCmxhc3RfZXJyb3IYCSABKAkS",
                  "MgoPcmVjZWl2ZWRfZm9ybWF0GAogASgLMhkuYXVkaW9fd29ya2VyLlZpZGVv",
                  "Rm9ybWF0EhwKFGxhc3RfcGljdHVyZV91bml4X21zGAsgASgDIq4CChJWaWRl",
                  "b0luYm91bmRTdHJlYW0SEgoKc2Vzc2lvbl9pZBgBIAEoDRITCgtzdHJlYW1f",
                  "bmFtZRgCIAEoCRIzCg5zb3VyY2VfYWRkcmVzcxgDIAEoCzIbLmF1ZGlvX3dv",
                  "cmtlci5SZW1vdGVBZGRyZXNzEicKBWNvZGVjGAQgASgOMhguYXVkaW9fd29y",
                  "a2VyLlZpZGVvQ29kZWMSKQoGZm9ybWF0GAUgASgLMhkuYXVkaW9fd29ya2Vy",
                  "LlZpZGVvRm9ybWF0EhQKDHBheWxvYWRfdHlwZRgGIAEoDRIWCg5wcm92aXNp",
                  "b25lZF9hdBgHIAEoAxI4CgtsaXZlX3N0YXR1cxgIIAEoCzIjLmF1ZGlvX3dv",
                  "cmtlci5WaWRlb1N0cmVhbUxpdmVTdGF0dXMi4QIKE1ZpZGVvT3V0Ym91bmRT",
                  "dHJlYW0SEgoKc2Vzc2lvbl9pZBgBIAEoDRITCgtzdHJlYW1fbmFtZRgCIAEo",
                  "CRI6ChVkZXN0aW5hdGlvbl9hZGRyZXNzZXMYAyADKAsyGy5hdWRpb193b3Jr",
                  "ZXIuUmVtb3RlQWRkcmVzcxInCgVjb2RlYxgEIAEoDjIYLmF1ZGlvX3dvcmtl",
                  "ci5WaWRlb0NvZGVjEikKBmZvcm1hdBgFIAEoCzIZLmF1ZGlvX3dvcmtlci5W",
                  "aWRlb0Zvcm1hdBIUCgxwYXlsb2FkX3R5cGUYBiABKA0SKQoGc291cmNlGAcg",
                  "ASgLMhkuYXVkaW9fd29ya2VyLlZpZGVvU291cmNlEhYKDnByb3Zpc2lvbmVk",
                  "X2F0GAggASgDEjgKC2xpdmVfc3RhdHVzGAkgASgLMiMuYXVkaW9fd29ya2Vy",
                  "LlZpZGVvU3RyZWFtTGl2ZVN0YXR1cyKUAQoUVmlkZW9Db2RlY0NhcGFiaWxp",
                  "dHkSJwoFY29kZWMYASABKA4yGC5hdWRpb193b3JrZXIuVmlkZW9Db2RlYxIS",
                  "CgpjYW5fZGVjb2RlGAIgASgIEhIKCmNhbl9lbmNvZGUYAyABKAgSDwoHYmFj",
                  "a2VuZBgEIAEoCRIaChJ1bmF2YWlsYWJsZV9yZWFzb24YBSABKAkiUgodQWRk",
                  "VmlkZW9JbmJvdW5kU3RyZWFtc1JlcXVlc3QSMQoHc3RyZWFtcxgBIAMoCzIg",
                  "LmF1ZGlvX3dvcmtlci5WaWRlb0luYm91bmRTdHJlYW0iVAoeQWRkVmlkZW9P",
                  "dXRib3VuZFN0cmVhbXNSZXF1ZXN0EjIKB3N0cmVhbXMYASADKAsyIS5hdWRp",
                  "b193b3JrZXIuVmlkZW9PdXRib3VuZFN0cmVhbSIwChlSZW1vdmVWaWRlb1N0",
                  "cmVhbXNSZXF1ZXN0EhMKC3Nlc3Npb25faWRzGAEgAygNIlwKGVZpZGVvU3Ry",
                  "ZWFtQWN0aW9uUmVzcG9uc2USLwoGc3RhdHVzGAEgAygOMh8uYXVkaW9fd29y",
                  "a2VyLkF1ZGlvQWN0aW9uU3RhdHVzEg4KBmVycm9ycxgCIAMoCSKRAQoXR2V0",
                  "VmlkZW9TdHJlYW1zUmVzcG9uc2USOQoPaW5ib3VuZF9zdHJlYW1zGAEgAygL",
                  "MiAuYXVkaW9fd29ya2VyLlZpZGVvSW5ib3VuZFN0cmVhbRI7ChBvdXRib3Vu",
                  "ZF9zdHJlYW1zGAIgAygLMiEuYXVkaW9fd29ya2VyLlZpZGVvT3V0Ym91bmRT",
                  "dHJlYW0iVwohR2V0VmlkZW9Db2RlY0NhcGFiaWxpdGllc1Jlc3BvbnNlEjIK",
                  "BmNvZGVjcxgBIAMoCzIiLmF1ZGlvX3dvcmtlci5WaWRlb0NvZGVjQ2FwYWJp",
                  "bGl0eSrEAQoKVmlkZW9Db2RlYxIXChNWSURFT19DT0RFQ19VTktOT1dOEAAS",
                  "EwoPVklERU9fQ09ERUNfVkMyEAESFAoQVklERU9fQ09ERUNfSDI2NBACEhQK",
                  "EFZJREVPX0NPREVDX0gyNjUQAxIdChlWSURFT19DT0RFQ19TVDIxMTBfMjBf",
                  "UkFXEAQSEwoPVklERU9fQ09ERUNfVlA4EAUSEwoPVklERU9fQ09ERUNfVlA5",
                  "EAYSEwoPVklERU9fQ09ERUNfQVYxEAcqhQEKDVZpZGVvU2FtcGxpbmcSGgoW",
                  "VklERU9fU0FNUExJTkdfVU5LTk9XThAAEhwKGFZJREVPX1NBTVBMSU5HX1lD",
                  "QkNSXzQyMhABEhwKGFZJREVPX1NBTVBMSU5HX1lDQkNSXzQyMBACEhwKGFZJ",
                  "REVPX1NBTVBMSU5HX1lDQkNSXzQ0NBADKpUBCg9WaWRlb1NvdXJjZUtpbmQS",
                  "GAoUVklERU9fU09VUkNFX1VOS05PV04QABIfChtWSURFT19TT1VSQ0VfSU5C",
                  "T1VORF9TVFJFQU0QARIVChFWSURFT19TT1VSQ0VfRklMRRACEhcKE1ZJREVP",
                  "X1NPVVJDRV9XRUJDQU0QAxIXChNWSURFT19TT1VSQ0VfV0VCUlRDEAQytwUK",
                  "ElZpZGVvU3RyZWFtU2VydmljZRJ1ChZBZGRWaWRlb0luYm91bmRTdHJlYW1z",
                  "EisuYXVkaW9fd29ya2VyLkFkZFZpZGVvSW5ib3VuZFN0cmVhbXNSZXF1ZXN0",
                  "GicuYXVkaW9fd29ya2VyLlZpZGVvU3RyZWFtQWN0aW9uUmVzcG9uc2UiBerg",
                  "GAEDEnQKGVJlbW92ZVZpZGVvSW5ib3VuZFN0cmVhbXMSJy5hdWRpb193b3Jr",
                  "ZXIuUmVtb3ZlVmlkZW9TdHJlYW1zUmVxdWVzdBonLmF1ZGlvX3dvcmtlci5W",
                  "aWRlb1N0cmVhbUFjdGlvblJlc3BvbnNlIgXq4BgBAxJ3ChdBZGRWaWRlb091",
                  "dGJvdW5kU3RyZWFtcxIsLmF1ZGlvX3dvcmtlci5BZGRWaWRlb091dGJvdW5k",
                  "U3RyZWFtc1JlcXVlc3QaJy5hdWRpb193b3JrZXIuVmlkZW9TdHJlYW1BY3Rp",
                  "b25SZXNwb25zZSIF6uAYAQMSdQoaUmVtb3ZlVmlkZW9PdXRib3VuZFN0cmVh",
                  "bXMSJy5hdWRpb193b3JrZXIuUmVtb3ZlVmlkZW9TdHJlYW1zUmVxdWVzdBon",
                  "LmF1ZGlvX3dvcmtlci5WaWRlb1N0cmVhbUFjdGlvblJlc3BvbnNlIgXq4BgB",
                  "AxJXCg9HZXRWaWRlb1N0cmVhbXMSFi5nb29nbGUucHJvdG9idWYuRW1wdHka",
                  "JS5hdWRpb193b3JrZXIuR2V0VmlkZW9TdHJlYW1zUmVzcG9uc2UiBergGAEB",
                  "EmsKGUdldFZpZGVvQ29kZWNDYXBhYmlsaXRpZXMSFi5nb29nbGUucHJvdG9i",
                  "dWYuRW1wdHkaLy5hdWRpb193b3JrZXIuR2V0VmlkZW9Db2RlY0NhcGFiaWxp",
                  "dGllc1Jlc3BvbnNlIgXq4BgBAUIgqgIdU2lsdmVyRmlzaHN0aWNrU2Vydmlj",
                  "ZS5Qcm90b3NiBnByb3RvMw=="));
            // The dependency array supplies the Empty well-known type, Shared and Permissions
            // descriptors, in the order the serialized file declares its imports. Reading each of
            // their Descriptor properties initializes those types first. The CLR type info gives
            // the three top-level enums (VideoCodec, VideoSampling, VideoSourceKind), null for
            // extensions, and twelve message entries. These are matched by position against the
            // enums and messages in the descriptor. In each message entry, the property-name array
            // lines up with that message's fields in declaration order; for example, VideoFormat
            // lists eleven names, Width through Interlaced. The four trailing nulls mean that
            // message has no oneofs, nested enums, extensions or nested messages. Adding a field
            // or message requires updating the bytes and these arrays together, or initialization
            // fails.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
                new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
                new pbr::GeneratedClrTypeInfo(new[] { typeof(global::ValbeLia.Protos.VideoCodec), typeof(global::ValbeLia.Protos.VideoSampling), typeof(global::ValbeLia.Protos.VideoSourceKind), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoFormat), global::ValbeLia.Protos.VideoFormat.Parser, new[]{ "Width", "Height", "FpsNum", "FpsDen", "Sampling", "BitDepth", "Colorimetry", "BitrateKbps", "Gop", "Profile", "Interlaced" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoSource), global::ValbeLia.Protos.VideoSource.Parser, new[]{ "Kind", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoStreamLiveStatus), global::ValbeLia.Protos.VideoStreamLiveStatus.Parser, new[]{ "Packets", "PacketsLost", "Pictures", "PicturesDropped", "PicturesTranscoded", "Passthrough", "Encoder", "Decoder", "LastError", "ReceivedFormat", "LastPictureUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoInboundStream), global::ValbeLia.Protos.VideoInboundStream.Parser, new[]{ "SessionId", "StreamName", "SourceAddress", "Codec", "Format", "PayloadType", "ProvisionedAt", "LiveStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoOutboundStream), global::ValbeLia.Protos.VideoOutboundStream.Parser, new[]{ "SessionId", "StreamName", "DestinationAddresses", "Codec", "Format", "PayloadType", "Source", "ProvisionedAt", "LiveStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoCodecCapability), global::ValbeLia.Protos.VideoCodecCapability.Parser, new[]{ "Codec", "CanDecode", "CanEncode", "Backend", "UnavailableReason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddVideoInboundStreamsRequest), global::ValbeLia.Protos.AddVideoInboundStreamsRequest.Parser, new[]{ "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddVideoOutboundStreamsRequest), global::ValbeLia.Protos.AddVideoOutboundStreamsRequest.Parser, new[]{ "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveVideoStreamsRequest), global::ValbeLia.Protos.RemoveVideoStreamsRequest.Parser, new[]{ "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoStreamActionResponse), global::ValbeLia.Protos.VideoStreamActionResponse.Parser, new[]{ "Status", "Errors" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetVideoStreamsResponse), global::ValbeLia.Protos.GetVideoStreamsResponse.Parser, new[]{ "InboundStreams", "OutboundStreams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetVideoCodecCapabilitiesResponse), global::ValbeLia.Protos.GetVideoCodecCapabilitiesResponse.Parser, new[]{ "Codecs" }, null, null, null, null)
                      }));
        }

        #endregion Descriptor
    }
}
