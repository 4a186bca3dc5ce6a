#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from audio_files.proto</summary>
  public static class AudioFilesReflection {

    #region Descriptor
    /// <summary>File descriptor for audio_files.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field directly, with no lock and no null check. Touching this property first
      // runs the static constructor. By the time the getter body executes, the field therefore
      // holds the finished descriptor. If initialization failed, the getter is never reached,
      // because the access throws instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor. It stays null only if that
    /// constructor throws before the assignment. In that case the type is unusable, and every later
    /// access to the class throws TypeInitializationException rather than returning null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per process, before the first use of any static member, in two fixed steps: decode
    /// the embedded text into bytes, then build the descriptor from those bytes and the dependency
    /// descriptors. Any exception raised here does not appear at a clear call site. Examples are a
    /// FormatException from malformed base64 or a descriptor error reported by Google.Protobuf.
    /// Such an exception reaches whichever code first touched the class, wrapped in
    /// TypeInitializationException.
    /// </summary>
    static AudioFilesReflection() {
      // string.Concat rejoins the literals in their written order into one base64 text before
      // decoding. Dropping, reordering or editing any chunk therefore changes the resulting bytes,
      // or makes the text invalid base64. Base64 turns every four characters into three bytes, so
      // the decoded array is about three quarters of the joined length. For example, 8 characters
      // decode to 6 bytes, or to fewer when the text ends in padding.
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
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyLnAQoRQXVkaW9GaWxlUG9z",
            "aXRpb24SEgoKc2Vzc2lvbl9pZBgBIAEoDRIXCg9jdXJyZW50X3RpbWVfbXMY",
            "AiABKA0SGQoRdG90YWxfZHVyYXRpb25fbXMYAyABKA0SFgoOY3VycmVudF9z",
            "YW1wbGUYBCABKA0SFQoNdG90YWxfc2FtcGxlcxgFIAEoDRIbChNwZXJjZW50",
            "YWdlX2NvbXBsZXRlGAYgASgCEhIKCmlzX3BsYXlpbmcYByABKAgSEQoJaXNf",
            "cGF1c2VkGAggASgIEhcKD2N1cnJlbnRfZ2Fpbl9kYhgJIAEoAiJFChtHZXRB",
            "dWRpb0ZpbGVQb3NpdGlvblJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhMK",
            "C3Nlc3Npb25faWRzGAIgAygNImUKHEdldEF1ZGlvRmlsZVBvc2l0aW9uUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjIKCXBvc2l0aW9ucxgCIAMoCzIf",
            "LmF1ZGlvX3dvcmtlci5BdWRpb0ZpbGVQb3NpdGlvbjLdCgoQQXVkaW9GaWxl",
            "U2VydmljZRJfCg1BZGRBdWRpb0ZpbGVzEiIuYXVkaW9fd29ya2VyLkFkZEF1",
            "ZGlvRmlsZXNSZXF1ZXN0GiMuYXVkaW9fd29ya2VyLkFkZEF1ZGlvRmlsZXNS",
            "ZXNwb25zZSIF6uAYAQMSaAoQUmVtb3ZlQXVkaW9GaWxlcxIlLmF1ZGlvX3dv",
            "cmtlci5SZW1vdmVBdWRpb0ZpbGVzUmVxdWVzdBomLmF1ZGlvX3dvcmtlci5S",
            "ZW1vdmVBdWRpb0ZpbGVzUmVzcG9uc2UiBergGAEDEoYBChpBZGp1c3RMZXZl",
            "bE9mQXVkaW9DaGFubmVscxIvLmF1ZGlvX3dvcmtlci5BZGp1c3RMZXZlbE9m",
            "QXVkaW9DaGFubmVsc1JlcXVlc3QaMC5hdWRpb193b3JrZXIuQWRqdXN0TGV2",
            "ZWxPZkF1ZGlvQ2hhbm5lbHNSZXNwb25zZSIF6uAYAQISUwoNR2V0QXVkaW9G",
            "aWxlcxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRojLmF1ZGlvX3dvcmtlci5H",
            "ZXRBdWRpb0ZpbGVzUmVzcG9uc2UiBergGAEBEl8KDVBsYXlBdWRpb0ZpbGUS",
            "Ii5hdWRpb193b3JrZXIuUGxheUF1ZGlvRmlsZVJlcXVlc3QaIy5hdWRpb193",
            "b3JrZXIuUGxheUF1ZGlvRmlsZVJlc3BvbnNlIgXq4BgBAhJiCg5QYXVzZUF1",
            "ZGlvRmlsZRIjLmF1ZGlvX3dvcmtlci5QYXVzZUF1ZGlvRmlsZVJlcXVlc3Qa",
            "JC5hdWRpb193b3JrZXIuUGF1c2VBdWRpb0ZpbGVSZXNwb25zZSIF6uAYAQIS",
            "ZQoPUmVzdW1lQXVkaW9GaWxlEiQuYXVkaW9fd29ya2VyLlJlc3VtZUF1ZGlv",
            "RmlsZVJlcXVlc3QaJS5hdWRpb193b3JrZXIuUmVzdW1lQXVkaW9GaWxlUmVz",
            "cG9uc2UiBergGAECEl8KDVN0b3BBdWRpb0ZpbGUSIi5hdWRpb193b3JrZXIu",
            "U3RvcEF1ZGlvRmlsZVJlcXVlc3QaIy5hdWRpb193b3JrZXIuU3RvcEF1ZGlv",
            "RmlsZVJlc3BvbnNlIgXq4BgBAhJfCg1TZWVrQXVkaW9GaWxlEiIuYXVkaW9f",
            "d29ya2VyLlNlZWtBdWRpb0ZpbGVSZXF1ZXN0GiMuYXVkaW9fd29ya2VyLlNl",
            "ZWtBdWRpb0ZpbGVSZXNwb25zZSIF6uAYAQISdAoUR2V0QXVkaW9GaWxlUG9z",
            "aXRpb24SKS5hdWRpb193b3JrZXIuR2V0QXVkaW9GaWxlUG9zaXRpb25SZXF1",
            "ZXN0GiouYXVkaW9fd29ya2VyLkdldEF1ZGlvRmlsZVBvc2l0aW9uUmVzcG9u",
            "c2UiBergGAEBEmcKD1VwbG9hZEF1ZGlvRmlsZRIkLmF1ZGlvX3dvcmtlci5V",
            "cGxvYWRBdWRpb0ZpbGVSZXF1ZXN0GiUuYXVkaW9fd29ya2VyLlVwbG9hZEF1",
            "ZGlvRmlsZVJlc3BvbnNlIgXq4BgBAygBElcKD0dldEF1ZGlvTGlicmFyeRIW",
            "Lmdvb2dsZS5wcm90b2J1Zi5FbXB0eRolLmF1ZGlvX3dvcmtlci5HZXRBdWRp",
            "b0xpYnJhcnlSZXNwb25zZSIF6uAYAQESegoWRGVsZXRlQXVkaW9MaWJyYXJ5",
            "RmlsZRIrLmF1ZGlvX3dvcmtlci5EZWxldGVBdWRpb0xpYnJhcnlGaWxlUmVx",
            "dWVzdBosLmF1ZGlvX3dvcmtlci5EZWxldGVBdWRpb0xpYnJhcnlGaWxlUmVz",
            "cG9uc2UiBergGAEDQiCqAh1TaWx2ZXJGaXNoc3RpY2tTZXJ2aWNlLlByb3Rv",
            "c2IGcHJvdG8z"));
      // Reading each dependency's Descriptor first runs that holder's static constructor, so the
      // Empty, Shared and Permissions descriptors are built before this one. The outer
      // GeneratedClrTypeInfo passes null for enum types and extensions, then gives one entry per
      // message with its C# type, parser and property names. Google.Protobuf pairs entries with
      // messages, and names with fields, by position. Reordering or renaming here without matching
      // the encoded data therefore makes reflection fail or bind fields to the wrong properties.
      // Only SeekPosition also names a oneof, Position, which the library uses to find that
      // oneof's C# accessors by name.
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
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioFilePosition), global::ValbeLia.Protos.AudioFilePosition.Parser, new[]{ "SessionId", "CurrentTimeMs", "TotalDurationMs", "CurrentSample", "TotalSamples", "PercentageComplete", "IsPlaying", "IsPaused", "CurrentGainDb" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioFilePositionRequest), global::ValbeLia.Protos.GetAudioFilePositionRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioFilePositionResponse), global::ValbeLia.Protos.GetAudioFilePositionResponse.Parser, new[]{ "UserData", "Positions" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
