#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from video_recording.proto</summary>
  public static class VideoRecordingReflection {
    #region Descriptor
    /// <summary>File descriptor for video_recording.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property makes the runtime run the static constructor first, so callers never
      // see the field before it is assigned. If that constructor throws, for example because of a
      // dependency mismatch, every later access throws a TypeInitializationException instead of
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor assigns this field exactly once, and nothing shown here writes it
    /// again.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this constructor at most once and serializes concurrent first accesses to it,
    /// so the descriptor is built only once even under multithreaded startup.
    /// </summary>
    static VideoRecordingReflection() {
      // The chunks are concatenated before decoding, so a line break may fall anywhere inside the
      // base64 text. Any edit must still yield valid base64 that parses as a serialized
      // FileDescriptorProto, or type initialization fails for this class and for every message
      // that reaches its descriptor through it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChV2aWRlb19yZWNvcmRpbmcucHJvdG8SDGF1ZGlvX3dvcmtlchobZ29vZ2xl",
            "L3Byb3RvYnVmL2VtcHR5LnByb3RvGgxzaGFyZWQucHJvdG8aEXBlcm1pc3Np",
            "b25zLnByb3RvGhJ2aWRlb19zdHJlYW0ucHJvdG8i5wIKGFZpZGVvUmVjb3Jk",
            "aW5nTGl2ZVN0YXR1cxIRCglyZWNvcmRpbmcYASABKAgSHAoUd2FpdGluZ19m",
            "b3Jfa2V5ZnJhbWUYAiABKAgSFAoMY3VycmVudF9maWxlGAMgASgJEhcKD2Zp",
            "bGVfZWxhcHNlZF9tcxgEIAEoAxISCgplbGFwc2VkX21zGAUgASgDEhIKCmZp",
            "bGVfYnl0ZXMYBiABKAMSEAoIcGljdHVyZXMYByABKAQSGAoQcGljdHVyZXNf",
            "ZHJvcHBlZBgIIAEoBBINCgVmaWxlcxgJIAEoBBITCgtwYXNzdGhyb3VnaBgK",
            "IAEoCBIPCgdlbmNvZGVyGAsgASgJEjAKDnJlY29yZGVkX2NvZGVjGAwgASgO",
            "MhguYXVkaW9fd29ya2VyLlZpZGVvQ29kZWMSEgoKbGFzdF9lcnJvchgNIAEo",
            "CRIcChRsYXN0X3BpY3R1cmVfdW5peF9tcxgOIAEoAyKOAwoOVmlkZW9SZWNv",
            "cmRpbmcSEgoKc2Vzc2lvbl9pZBgBIAEoDRIWCg5yZWNvcmRpbmdfbmFtZRgC",
            "IAEoCRIpCgZzb3VyY2UYAyABKAsyGS5hdWRpb193b3JrZXIuVmlkZW9Tb3Vy",
            "Y2USOAoJY29udGFpbmVyGAQgASgOMiUuYXVkaW9fd29ya2VyLlZpZGVvUmVj",
            "b3JkaW5nQ29udGFpbmVyEicKBWNvZGVjGAUgASgOMhguYXVkaW9fd29ya2Vy",
            "LlZpZGVvQ29kZWMSKQoGZm9ybWF0GAYgASgLMhkuYXVkaW9fd29ya2VyLlZp",
            "ZGVvRm9ybWF0EhIKCmF1dG9fc3RhcnQYByABKAgSFQoNc3BsaXRfbWludXRl",
            "cxgIIAEoDRIXCg9zcGxpdF9tZWdhYnl0ZXMYCSABKA0SFgoOcHJvdmlzaW9u",
            "ZWRfYXQYCiABKAMSOwoLbGl2ZV9zdGF0dXMYCyABKAsyJi5hdWRpb193b3Jr",
            "ZXIuVmlkZW9SZWNvcmRpbmdMaXZlU3RhdHVzIk0KGUFkZFZpZGVvUmVjb3Jk",
            "aW5nc1JlcXVlc3QSMAoKcmVjb3JkaW5ncxgBIAMoCzIcLmF1ZGlvX3dvcmtl",
            "ci5WaWRlb1JlY29yZGluZyIvChhWaWRlb1JlY29yZGluZ0lkc1JlcXVlc3QS",
            "EwoLc2Vzc2lvbl9pZHMYASADKA0iXwocVmlkZW9SZWNvcmRpbmdBY3Rpb25S",
            "ZXNwb25zZRIvCgZzdGF0dXMYASADKA4yHy5hdWRpb193b3JrZXIuQXVkaW9B",
            "Y3Rpb25TdGF0dXMSDgoGZXJyb3JzGAIgAygJIk4KGkdldFZpZGVvUmVjb3Jk",
            "aW5nc1Jlc3BvbnNlEjAKCnJlY29yZGluZ3MYASADKAsyHC5hdWRpb193b3Jr",
            "ZXIuVmlkZW9SZWNvcmRpbmci8wEKEVJlY29yZGVkVmlkZW9GaWxlEhEKCWZp",
            "bGVfbmFtZRgBIAEoCRISCgpzaXplX2J5dGVzGAIgASgDEhgKEG1vZGlmaWVk",
            "X3VuaXhfbXMYAyABKAMSEQoJY29udGFpbmVyGAQgASgJEhIKCmNvZGVjX25h",
            "bWUYBSABKAkSKQoGZm9ybWF0GAYgASgLMhkuYXVkaW9fd29ya2VyLlZpZGVv",
            "Rm9ybWF0EhMKC2R1cmF0aW9uX21zGAcgASgDEhMKC2luX3Byb2dyZXNzGAgg",
            "ASgIEhIKCnNlc3Npb25faWQYCSABKA0SDQoFZXJyb3IYCiABKAkicwodR2V0",
            "UmVjb3JkZWRWaWRlb0ZpbGVzUmVzcG9uc2USLgoFZmlsZXMYASADKAsyHy5h",
            "dWRpb193b3JrZXIuUmVjb3JkZWRWaWRlb0ZpbGUSDgoGZm9sZGVyGAIgASgJ",
            "EhIKCmZyZWVfYnl0ZXMYAyABKAMiLQoYUmVjb3JkZWRWaWRlb0ZpbGVSZXF1",
            "ZXN0EhEKCWZpbGVfbmFtZRgBIAEoCSJJChZSZWNvcmRlZFZpZGVvRmlsZUNo",
            "dW5rEgwKBGRhdGEYASABKAwSEgoKdG90YWxfc2l6ZRgCIAEoAxINCgVlcnJv",
            "chgDIAEoCSJhCh9EZWxldGVSZWNvcmRlZFZpZGVvRmlsZVJlc3BvbnNlEi8K",
            "BnN0YXR1cxgBIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1",
            "cxINCgVlcnJvchgCIAEoCSqqAQoXVmlkZW9SZWNvcmRpbmdDb250YWluZXIS",
            "JQohVklERU9fUkVDT1JESU5HX0NPTlRBSU5FUl9VTktOT1dOEAASIQodVklE",
            "RU9fUkVDT1JESU5HX0NPTlRBSU5FUl9NS1YQARIhCh1WSURFT19SRUNPUkRJ",
            "TkdfQ09OVEFJTkVSX01QNBACEiIKHlZJREVPX1JFQ09SRElOR19DT05UQUlO",
            "RVJfV0VCTRADMpMHChVWaWRlb1JlY29yZGluZ1NlcnZpY2UScAoSQWRkVmlk",
            "ZW9SZWNvcmRpbmdzEicuYXVkaW9fd29ya2VyLkFkZFZpZGVvUmVjb3JkaW5n",
            "c1JlcXVlc3QaKi5hdWRpb193b3JrZXIuVmlkZW9SZWNvcmRpbmdBY3Rpb25S",
            "ZXNwb25zZSIF6uAYAQMScgoVUmVtb3ZlVmlkZW9SZWNvcmRpbmdzEiYuYXVk",
            "aW9fd29ya2VyLlZpZGVvUmVjb3JkaW5nSWRzUmVxdWVzdBoqLmF1ZGlvX3dv",
            "cmtlci5WaWRlb1JlY29yZGluZ0FjdGlvblJlc3BvbnNlIgXq4BgBAxJdChJH",
            "ZXRWaWRlb1JlY29yZGluZ3MSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaKC5h",
            "dWRpb193b3JrZXIuR2V0VmlkZW9SZWNvcmRpbmdzUmVzcG9uc2UiBergGAEB",
            "EnEKFFN0YXJ0VmlkZW9SZWNvcmRpbmdzEiYuYXVkaW9fd29ya2VyLlZpZGVv",
            "UmVjb3JkaW5nSWRzUmVxdWVzdBoqLmF1ZGlvX3dvcmtlci5WaWRlb1JlY29y",
            "ZGluZ0FjdGlvblJlc3BvbnNlIgXq4BgBAhJwChNTdG9wVmlkZW9SZWNvcmRp",
            "bmdzEiYuYXVkaW9fd29ya2VyLlZpZGVvUmVjb3JkaW5nSWRzUmVxdWVzdBoq",
            "LmF1ZGlvX3dvcmtlci5WaWRlb1JlY29yZGluZ0FjdGlvblJlc3BvbnNlIgXq",
            "4BgBAhJjChVHZXRSZWNvcmRlZFZpZGVvRmlsZXMSFi5nb29nbGUucHJvdG9i",
            "dWYuRW1wdHkaKy5hdWRpb193b3JrZXIuR2V0UmVjb3JkZWRWaWRlb0ZpbGVz",
            "UmVzcG9uc2UiBergGAEBEnIKGURvd25sb2FkUmVjb3JkZWRWaWRlb0ZpbGUS",
            "Ji5hdWRpb193b3JrZXIuUmVjb3JkZWRWaWRlb0ZpbGVSZXF1ZXN0GiQuYXVk",
            "aW9fd29ya2VyLlJlY29yZGVkVmlkZW9GaWxlQ2h1bmsiBergGAECMAESdwoX",
            "RGVsZXRlUmVjb3JkZWRWaWRlb0ZpbGUSJi5hdWRpb193b3JrZXIuUmVjb3Jk",
            "ZWRWaWRlb0ZpbGVSZXF1ZXN0Gi0uYXVkaW9fd29ya2VyLkRlbGV0ZVJlY29y",
            "ZGVkVmlkZW9GaWxlUmVzcG9uc2UiBergGAEDQiCqAh1TaWx2ZXJGaXNoc3Rp",
            "Y2tTZXJ2aWNlLlByb3Rvc2IGcHJvdG8z"));
      // FromGeneratedCode parses the bytes and resolves the imports from the dependency array.
      // That array must list the imported files in the same order the serialized descriptor
      // declares them, or building the descriptor fails. Reaching each dependency's Descriptor
      // property also triggers that file's own static initialization first. The outer
      // GeneratedClrTypeInfo lists the single file-level enum, VideoRecordingContainer, and passes
      // null because the file declares no extensions. The eleven nested entries bind to the
      // descriptor's messages by position, in declaration order, so reordering them would attach
      // the wrong parser and properties to a message. Inside each entry, the property names map to
      // the message's fields by position. For example, VideoRecordingLiveStatus lists 14 names, so
      // "Recording" serves its first field and "LastPictureUnixMs" its fourteenth. The four
      // trailing nulls in each entry state that the message has no oneofs, nested enums,
      // extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, global::ValbeLia.Protos.VideoStreamReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.VideoRecordingContainer), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoRecordingLiveStatus), global::ValbeLia.Protos.VideoRecordingLiveStatus.Parser, new[]{ "Recording", "WaitingForKeyframe", "CurrentFile", "FileElapsedMs", "ElapsedMs", "FileBytes", "Pictures", "PicturesDropped", "Files", "Passthrough", "Encoder", "RecordedCodec", "LastError", "LastPictureUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoRecording), global::ValbeLia.Protos.VideoRecording.Parser, new[]{ "SessionId", "RecordingName", "Source", "Container", "Codec", "Format", "AutoStart", "SplitMinutes", "SplitMegabytes", "ProvisionedAt", "LiveStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddVideoRecordingsRequest), global::ValbeLia.Protos.AddVideoRecordingsRequest.Parser, new[]{ "Recordings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoRecordingIdsRequest), global::ValbeLia.Protos.VideoRecordingIdsRequest.Parser, new[]{ "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.VideoRecordingActionResponse), global::ValbeLia.Protos.VideoRecordingActionResponse.Parser, new[]{ "Status", "Errors" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetVideoRecordingsResponse), global::ValbeLia.Protos.GetVideoRecordingsResponse.Parser, new[]{ "Recordings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RecordedVideoFile), global::ValbeLia.Protos.RecordedVideoFile.Parser, new[]{ "FileName", "SizeBytes", "ModifiedUnixMs", "Container", "CodecName", "Format", "DurationMs", "InProgress", "SessionId", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetRecordedVideoFilesResponse), global::ValbeLia.Protos.GetRecordedVideoFilesResponse.Parser, new[]{ "Files", "Folder", "FreeBytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RecordedVideoFileRequest), global::ValbeLia.Protos.RecordedVideoFileRequest.Parser, new[]{ "FileName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RecordedVideoFileChunk), global::ValbeLia.Protos.RecordedVideoFileChunk.Parser, new[]{ "Data", "TotalSize", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DeleteRecordedVideoFileResponse), global::ValbeLia.Protos.DeleteRecordedVideoFileResponse.Parser, new[]{ "Status", "Error" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
