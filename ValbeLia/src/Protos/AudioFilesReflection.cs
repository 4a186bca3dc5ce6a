#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from audio_files.proto</summary>
  public static partial class AudioFilesReflection {

    #region Descriptor
    /// <summary>File descriptor for audio_files.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor built by the static constructor. The runtime runs that constructor
      // before this getter's first call, so a reader never sees the field unassigned. If
      // construction threw, every read fails with a TypeInitializationException instead of
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards. It holds the finished
    /// descriptor, with its dependencies linked and its CLR message types bound, that callers read
    /// through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per type, on first access to a static member, and blocks other
    /// threads until it finishes. The argument list reads the three dependency Descriptor
    /// properties first, which triggers their own static constructors. Those descriptors are
    /// therefore complete before this one is cross-linked against them. Any exception here, such as
    /// malformed base64 or a dependency mismatch, leaves the type unusable for the rest of the
    /// process.
    /// </summary>
    static AudioFilesReflection() {
      // The serialized descriptor is kept as base64 split into short literals. string.Concat
      // rejoins them in order, and Convert.FromBase64String turns the text back into bytes,
      // throwing FormatException if the text is not valid base64. The bytes are parsed as one
      // descriptor message, so the chunks must keep their exact content and order. Editing any
      // single chunk corrupts the whole descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFhdWRpb19maWxlcy5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29nbGUvcHJv",
            "dG9idWYvZW1wdHkucHJvdG8aDHNoYXJlZC5wcm90bxoRcGVybWlzc2lvbnMu",
            "cHJvdG8icwoWVXBsb2FkQXVkaW9GaWxlUmVxdWVzdBIMCgRkYXRhGAEgASgM",
            "EhEKCXVzZXJfZGF0YRgCIAEoBRIRCglmaWxlX25hbWUYAyABKAkSEgoKdG90",
            "YWxfc2l6ZRgEIAEoAxIRCglvdmVyd3JpdGUYBSABKAgi4wEKEEF1ZGlvTGli",
            "cmFyeUZpbGUSEQoJZmlsZV9uYW1lGAEgASgJEhUKDWZpbGVfbG9jYXRpb24Y",
            "AiABKAkSEgoKc2l6ZV9ieXRlcxgDIAEoAxIVCg1jaGFubmVsX2NvdW50GAQg",
            "ASgNEhMKC3NhbXBsZV9yYXRlGAUgASgNEhcKD2JpdHNfcGVyX3NhbXBsZRgG",
            "IAEoDRITCgtkdXJhdGlvbl9tcxgHIAEoAxIYChBtb2RpZmllZF91bml4X21z",
            "GAggASgDEg0KBWVycm9yGAkgASgJEg4KBmluX3VzZRgKIAEoCCKaAQoXVXBs",
            "b2FkQXVkaW9GaWxlUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0",
            "YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cxIN",
            "CgVlcnJvchgDIAEoCRIsCgRmaWxlGAQgASgLMh4uYXVkaW9fd29ya2VyLkF1",
            "ZGlvTGlicmFyeUZpbGUihgEKF0dldEF1ZGlvTGlicmFyeVJlc3BvbnNlEi0K",
            "BWZpbGVzGAEgAygLMh4uYXVkaW9fd29ya2VyLkF1ZGlvTGlicmFyeUZpbGUS",
            "DgoGZm9sZGVyGAIgASgJEhIKCmZyZWVfYnl0ZXMYAyABKAMSGAoQbWF4X3Vw",
            "bG9hZF9ieXRlcxgEIAEoAyJFCh1EZWxldGVBdWRpb0xpYnJhcnlGaWxlUmVx",
            "dWVzdBIRCgl1c2VyX2RhdGEYASABKAUSEQoJZmlsZV9uYW1lGAIgASgJInMK",
            "HkRlbGV0ZUF1ZGlvTGlicmFyeUZpbGVSZXNwb25zZRIRCgl1c2VyX2RhdGEY",
            "ASABKAUSLwoGc3RhdHVzGAIgASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0",
            "aW9uU3RhdHVzEg0KBWVycm9yGAMgASgJIr4BCglBdWRpb0ZpbGUSEgoKc2Vz",
            "c2lvbl9pZBgBIAEoDRIVCg1maWxlX2xvY2F0aW9uGAIgASgJEg4KBnJlcGVh",
            "dBgDIAEoCBIRCglhdXRvX3BsYXkYBCABKAgSDAoEZ2FpbhgFIAEoBRIQCghk",
            "dXJhdGlvbhgGIAEoBRISCgpzdGFydF90aW1lGAcgASgEEhUKDWNoYW5uZWxf",
            "Y291bnQYCCABKA0SGAoQaW50cmFtZXNoX2dsb2JhbBgJIAEoCCJRChRBZGRB",
            "dWRpb0ZpbGVzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSJgoFZmlsZXMY",
            "AiADKAsyFy5hdWRpb193b3JrZXIuQXVkaW9GaWxlIlsKFUFkZEF1ZGlvRmls",
            "ZXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygO",
            "Mh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIkEKF1JlbW92ZUF1",
            "ZGlvRmlsZXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRITCgtzZXNzaW9u",
            "X2lkcxgCIAMoDSJeChhSZW1vdmVBdWRpb0ZpbGVzUmVzcG9uc2USEQoJdXNl",
            "cl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5B",
            "dWRpb0FjdGlvblN0YXR1cyI/ChVHZXRBdWRpb0ZpbGVzUmVzcG9uc2USJgoF",
            "ZmlsZXMYASADKAsyFy5hdWRpb193b3JrZXIuQXVkaW9GaWxlIjsKF0FkanVz",
            "dExldmVsT2ZBdWRpb0ZpbGVzEhIKCnNlc3Npb25faWQYASABKA0SDAoEZ2Fp",
            "bhgCIAEoBSJtCiFBZGp1c3RMZXZlbE9mQXVkaW9DaGFubmVsc1JlcXVlc3QS",
            "EQoJdXNlcl9kYXRhGAEgASgFEjUKBmxldmVscxgCIAMoCzIlLmF1ZGlvX3dv",
            "cmtlci5BZGp1c3RMZXZlbE9mQXVkaW9GaWxlcyJoCiJBZGp1c3RMZXZlbE9m",
            "QXVkaW9DaGFubmVsc1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZz",
            "dGF0dXMYAiADKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMi",
            "PQoUUGxheUF1ZGlvRmlsZVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhIK",
            "CnNlc3Npb25faWQYAiADKA0iWwoVUGxheUF1ZGlvRmlsZVJlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5hdWRpb193b3Jr",
            "ZXIuQXVkaW9BY3Rpb25TdGF0dXMiPgoVUGF1c2VBdWRpb0ZpbGVSZXF1ZXN0",
            "EhEKCXVzZXJfZGF0YRgBIAEoBRISCgpzZXNzaW9uX2lkGAIgAygNIlwKFlBh",
            "dXNlQXVkaW9GaWxlUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0",
            "YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyI/",
            "ChZSZXN1bWVBdWRpb0ZpbGVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIS",
            "CgpzZXNzaW9uX2lkGAIgAygNIl0KF1Jlc3VtZUF1ZGlvRmlsZVJlc3BvbnNl",
            "EhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5hdWRpb193",
            "b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMiPQoUU3RvcEF1ZGlvRmlsZVJlcXVl",
            "c3QSEQoJdXNlcl9kYXRhGAEgASgFEhIKCnNlc3Npb25faWQYAiADKA0iWwoV",
            "U3RvcEF1ZGlvRmlsZVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZz",
            "dGF0dXMYAiADKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMi",
            "cgoMU2Vla1Bvc2l0aW9uEhIKCnNlc3Npb25faWQYASABKA0SEQoHdGltZV9t",
            "cxgCIAEoDUgAEhkKD3NhbXBsZV9wb3NpdGlvbhgDIAEoDUgAEhQKCnBlcmNl",
            "bnRhZ2UYBCABKAJIAEIKCghwb3NpdGlvbiJYChRTZWVrQXVkaW9GaWxlUmVx",
            "dWVzdBIRCgl1c2VyX2RhdGEYASABKAUSLQoJcG9zaXRpb25zGAIgAygLMhou",
            "YXVkaW9fd29ya2VyLlNlZWtQb3NpdGlvbiJbChVTZWVrQXVkaW9GaWxlUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyL3AQoRQXVkaW9GaWxlUG9z",
            "aXRpb24SEgoKc2Vzc2lvbl9pZBgBIAEoDRIXCg9jdXJyZW50X3RpbWVfbXMY",
            "AiABKA0SGQoRdG90YWxfZHVyYXRpb25fbXMYAyABKA0SFgoOY3VycmVudF9z",
            "YW1wbGUYBCABKA0SFQoNdG90YWxfc2FtcGxlcxgFIAEoDRIbChNwZXJjZW50",
            "YWdlX2NvbXBsZXRlGAYgASgCEhIKCmlzX3BsYXlpbmcYByABKAgSEQoJaXNf",
            "cGF1c2VkGAggASgIEhcKD2N1cnJlbnRfZ2Fpbl9kYhgJIAEoAhIOCgZyZXBl",
            "YXQYCiABKAgiRQobR2V0QXVkaW9GaWxlUG9zaXRpb25SZXF1ZXN0EhEKCXVz",
            "ZXJfZGF0YRgBIAEoBRITCgtzZXNzaW9uX2lkcxgCIAMoDSJlChxHZXRBdWRp",
            "b0ZpbGVQb3NpdGlvblJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIyCglw",
            "b3NpdGlvbnMYAiADKAsyHy5hdWRpb193b3JrZXIuQXVkaW9GaWxlUG9zaXRp",
            "b24iNQoPQXVkaW9GaWxlUmVwZWF0EhIKCnNlc3Npb25faWQYASABKA0SDgoG",
            "cmVwZWF0GAIgASgIIlwKGVNldEF1ZGlvRmlsZVJlcGVhdFJlcXVlc3QSEQoJ",
            "dXNlcl9kYXRhGAEgASgFEiwKBWZpbGVzGAIgAygLMh0uYXVkaW9fd29ya2Vy",
            "LkF1ZGlvRmlsZVJlcGVhdCJgChpTZXRBdWRpb0ZpbGVSZXBlYXRSZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9f",
            "d29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzMs0LChBBdWRpb0ZpbGVTZXJ2aWNl",
            "El8KDUFkZEF1ZGlvRmlsZXMSIi5hdWRpb193b3JrZXIuQWRkQXVkaW9GaWxl",
            "c1JlcXVlc3QaIy5hdWRpb193b3JrZXIuQWRkQXVkaW9GaWxlc1Jlc3BvbnNl",
            "IgXq4BgBAxJoChBSZW1vdmVBdWRpb0ZpbGVzEiUuYXVkaW9fd29ya2VyLlJl",
            "bW92ZUF1ZGlvRmlsZXNSZXF1ZXN0GiYuYXVkaW9fd29ya2VyLlJlbW92ZUF1",
            "ZGlvRmlsZXNSZXNwb25zZSIF6uAYAQMShgEKGkFkanVzdExldmVsT2ZBdWRp",
            "b0NoYW5uZWxzEi8uYXVkaW9fd29ya2VyLkFkanVzdExldmVsT2ZBdWRpb0No",
            "YW5uZWxzUmVxdWVzdBowLmF1ZGlvX3dvcmtlci5BZGp1c3RMZXZlbE9mQXVk",
            "aW9DaGFubmVsc1Jlc3BvbnNlIgXq4BgBAhJTCg1HZXRBdWRpb0ZpbGVzEhYu",
            "Z29vZ2xlLnByb3RvYnVmLkVtcHR5GiMuYXVkaW9fd29ya2VyLkdldEF1ZGlv",
            "RmlsZXNSZXNwb25zZSIF6uAYAQESXwoNUGxheUF1ZGlvRmlsZRIiLmF1ZGlv",
            "X3dvcmtlci5QbGF5QXVkaW9GaWxlUmVxdWVzdBojLmF1ZGlvX3dvcmtlci5Q",
            "bGF5QXVkaW9GaWxlUmVzcG9uc2UiBergGAECEmIKDlBhdXNlQXVkaW9GaWxl",
            "EiMuYXVkaW9fd29ya2VyLlBhdXNlQXVkaW9GaWxlUmVxdWVzdBokLmF1ZGlv",
            "X3dvcmtlci5QYXVzZUF1ZGlvRmlsZVJlc3BvbnNlIgXq4BgBAhJlCg9SZXN1",
            "bWVBdWRpb0ZpbGUSJC5hdWRpb193b3JrZXIuUmVzdW1lQXVkaW9GaWxlUmVx",
            "dWVzdBolLmF1ZGlvX3dvcmtlci5SZXN1bWVBdWRpb0ZpbGVSZXNwb25zZSIF",
            "6uAYAQISXwoNU3RvcEF1ZGlvRmlsZRIiLmF1ZGlvX3dvcmtlci5TdG9wQXVk",
            "aW9GaWxlUmVxdWVzdBojLmF1ZGlvX3dvcmtlci5TdG9wQXVkaW9GaWxlUmVz",
            "cG9uc2UiBergGAECEl8KDVNlZWtBdWRpb0ZpbGUSIi5hdWRpb193b3JrZXIu",
            "U2Vla0F1ZGlvRmlsZVJlcXVlc3QaIy5hdWRpb193b3JrZXIuU2Vla0F1ZGlv",
            "RmlsZVJlc3BvbnNlIgXq4BgBAhJ0ChRHZXRBdWRpb0ZpbGVQb3NpdGlvbhIp",
            "LmF1ZGlvX3dvcmtlci5HZXRBdWRpb0ZpbGVQb3NpdGlvblJlcXVlc3QaKi5h",
            "dWRpb193b3JrZXIuR2V0QXVkaW9GaWxlUG9zaXRpb25SZXNwb25zZSIF6uAY",
            "AQESbgoSU2V0QXVkaW9GaWxlUmVwZWF0EicuYXVkaW9fd29ya2VyLlNldEF1",
            "ZGlvRmlsZVJlcGVhdFJlcXVlc3QaKC5hdWRpb193b3JrZXIuU2V0QXVkaW9G",
            "aWxlUmVwZWF0UmVzcG9uc2UiBergGAECEmcKD1VwbG9hZEF1ZGlvRmlsZRIk",
            "LmF1ZGlvX3dvcmtlci5VcGxvYWRBdWRpb0ZpbGVSZXF1ZXN0GiUuYXVkaW9f",
            "d29ya2VyLlVwbG9hZEF1ZGlvRmlsZVJlc3BvbnNlIgXq4BgBAygBElcKD0dl",
            "dEF1ZGlvTGlicmFyeRIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRolLmF1ZGlv",
            "X3dvcmtlci5HZXRBdWRpb0xpYnJhcnlSZXNwb25zZSIF6uAYAQESegoWRGVs",
            "ZXRlQXVkaW9MaWJyYXJ5RmlsZRIrLmF1ZGlvX3dvcmtlci5EZWxldGVBdWRp",
            "b0xpYnJhcnlGaWxlUmVxdWVzdBosLmF1ZGlvX3dvcmtlci5EZWxldGVBdWRp",
            "b0xpYnJhcnlGaWxlUmVzcG9uc2UiBergGAEDQiCqAh1TaWx2ZXJGaXNoc3Rp",
            "Y2tTZXJ2aWNlLlByb3Rvc2IGcHJvdG8z"));
      // FromGeneratedCode parses the bytes, resolves imports against the dependency array and
      // builds the descriptor tree. That array must match the imports recorded in the bytes in
      // number and order, or building throws. The outer GeneratedClrTypeInfo passes null enums and
      // extensions, so this file binds neither. Its inner array is matched to messages purely by
      // position: entry k binds to message k, and each property name to the same-numbered field.
      // Reordering entries or names attaches classes or properties to the wrong descriptors.
      // SeekPosition is the only entry that supplies a oneof name, Position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UploadAudioFileRequest), global::ValbeLia.Protos.UploadAudioFileRequest.Parser, new[]{ "Data", "UserData", "FileName", "TotalSize", "Overwrite" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioLibraryFile), global::ValbeLia.Protos.AudioLibraryFile.Parser, new[]{ "FileName", "FileLocation", "SizeBytes", "ChannelCount", "SampleRate", "BitsPerSample", "DurationMs", "ModifiedUnixMs", "Error", "InUse" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UploadAudioFileResponse), global::ValbeLia.Protos.UploadAudioFileResponse.Parser, new[]{ "UserData", "Status", "Error", "File" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioLibraryResponse), global::ValbeLia.Protos.GetAudioLibraryResponse.Parser, new[]{ "Files", "Folder", "FreeBytes", "MaxUploadBytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DeleteAudioLibraryFileRequest), global::ValbeLia.Protos.DeleteAudioLibraryFileRequest.Parser, new[]{ "UserData", "FileName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DeleteAudioLibraryFileResponse), global::ValbeLia.Protos.DeleteAudioLibraryFileResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioFile), global::ValbeLia.Protos.AudioFile.Parser, new[]{ "SessionId", "FileLocation", "Repeat", "AutoPlay", "Gain", "Duration", "StartTime", "ChannelCount", "IntrameshGlobal" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddAudioFilesRequest), global::ValbeLia.Protos.AddAudioFilesRequest.Parser, new[]{ "UserData", "Files" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddAudioFilesResponse), global::ValbeLia.Protos.AddAudioFilesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveAudioFilesRequest), global::ValbeLia.Protos.RemoveAudioFilesRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveAudioFilesResponse), global::ValbeLia.Protos.RemoveAudioFilesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioFilesResponse), global::ValbeLia.Protos.GetAudioFilesResponse.Parser, new[]{ "Files" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfAudioFiles), global::ValbeLia.Protos.AdjustLevelOfAudioFiles.Parser, new[]{ "SessionId", "Gain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfAudioChannelsRequest), global::ValbeLia.Protos.AdjustLevelOfAudioChannelsRequest.Parser, new[]{ "UserData", "Levels" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfAudioChannelsResponse), global::ValbeLia.Protos.AdjustLevelOfAudioChannelsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PlayAudioFileRequest), global::ValbeLia.Protos.PlayAudioFileRequest.Parser, new[]{ "UserData", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PlayAudioFileResponse), global::ValbeLia.Protos.PlayAudioFileResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PauseAudioFileRequest), global::ValbeLia.Protos.PauseAudioFileRequest.Parser, new[]{ "UserData", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PauseAudioFileResponse), global::ValbeLia.Protos.PauseAudioFileResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResumeAudioFileRequest), global::ValbeLia.Protos.ResumeAudioFileRequest.Parser, new[]{ "UserData", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResumeAudioFileResponse), global::ValbeLia.Protos.ResumeAudioFileResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StopAudioFileRequest), global::ValbeLia.Protos.StopAudioFileRequest.Parser, new[]{ "UserData", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StopAudioFileResponse), global::ValbeLia.Protos.StopAudioFileResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SeekPosition), global::ValbeLia.Protos.SeekPosition.Parser, new[]{ "SessionId", "TimeMs", "SamplePosition", "Percentage" }, new[]{ "Position" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SeekAudioFileRequest), global::ValbeLia.Protos.SeekAudioFileRequest.Parser, new[]{ "UserData", "Positions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SeekAudioFileResponse), global::ValbeLia.Protos.SeekAudioFileResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioFilePosition), global::ValbeLia.Protos.AudioFilePosition.Parser, new[]{ "SessionId", "CurrentTimeMs", "TotalDurationMs", "CurrentSample", "TotalSamples", "PercentageComplete", "IsPlaying", "IsPaused", "CurrentGainDb", "Repeat" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioFilePositionRequest), global::ValbeLia.Protos.GetAudioFilePositionRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioFilePositionResponse), global::ValbeLia.Protos.GetAudioFilePositionResponse.Parser, new[]{ "UserData", "Positions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioFileRepeat), global::ValbeLia.Protos.AudioFileRepeat.Parser, new[]{ "SessionId", "Repeat" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAudioFileRepeatRequest), global::ValbeLia.Protos.SetAudioFileRepeatRequest.Parser, new[]{ "UserData", "Files" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAudioFileRepeatResponse), global::ValbeLia.Protos.SetAudioFileRepeatResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
