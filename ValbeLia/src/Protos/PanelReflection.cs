#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from panel.proto</summary>
  public static partial class PanelReflection {

    #region Descriptor
    /// <summary>File descriptor for panel.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading Descriptor is a static member access, so the runtime first runs the static
      // constructor, which fills the field before this getter returns. Callers therefore never see
      // a half-built value. If construction throws, for example on a bad base64 payload or a
      // failed link against a dependency, every access to this type raises a
      // TypeInitializationException instead of returning null. Message classes in the namespace
      // can use this property as the root when they look up their own message descriptor.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only inside the static constructor and never written again, so after type
    /// initialization it holds one shared FileDescriptor for the life of the process. The runtime
    /// runs a static constructor at most once and blocks other threads until it finishes. Because
    /// of that, concurrent first readers all observe the same instance, and no explicit locking or
    /// lazy wrapper is needed around the field.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs exactly once, before the first use of any static member of this class. The order of its
    /// steps matters. The bytes must be decoded first, and the dependency descriptors must exist
    /// before the file can be built. Evaluating the three Descriptor properties inside the argument
    /// array triggers the static constructors of those reflection classes in turn. This ensures
    /// each imported file is fully built before this one links to it.
    /// </summary>
    static PanelReflection() {
      // The serialized descriptor is stored as many short base64 string literals joined by
      // string.Concat, then decoded in one call into the raw bytes. If any literal is altered so
      // the joined text is no longer valid base64, Convert.FromBase64String throws a
      // FormatException. That exception escapes the static constructor and leaves the whole class
      // unusable for the rest of the process, so edit this text only by replacing it as a whole.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgtwYW5lbC5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29nbGUvcHJvdG9idWYv",
            "ZW1wdHkucHJvdG8aDHNoYXJlZC5wcm90bxoRcGVybWlzc2lvbnMucHJvdG8i",
            "hgIKEEtleUNvbmZpZ3VyYXRpb24SFAoMa2V5X3Bvc2l0aW9uGAEgASgNEg0K",
            "BWxhYmVsGAIgASgJEjEKDXRhbGtfY2hhbm5lbHMYAyADKAsyGi5hdWRpb193",
            "b3JrZXIuQXVkaW9DaGFubmVsEjMKD2xpc3Rlbl9jaGFubmVscxgEIAMoCzIa",
            "LmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWwSLAoKYWN0aXZhdGlvbhgFIAEo",
            "DjIYLmF1ZGlvX3dvcmtlci5BY3RpdmF0aW9uEjcKEGFjdGl2YXRpb25fc3Rh",
            "dGUYBiABKA4yHS5hdWRpb193b3JrZXIuQWN0aXZhdGlvblN0YXRlIsQEChJQ",
            "YW5lbENvbmZpZ3VyYXRpb24SEAoIcGFuZWxfaWQYASABKAUSEgoKcGFuZWxf",
            "bmFtZRgCIAEoCRIaChJ0YWxrX2NoYW5uZWxfY291bnQYAyABKA0SGAoQdGFs",
            "a19zYW1wbGVfcmF0ZRgEIAEoBRInCgp0YWxrX2NvZGVjGAUgASgOMhMuYXVk",
            "aW9fd29ya2VyLkNvZGVjEjIKEHRhbGtfcGFja2V0X3RpbWUYBiABKA4yGC5h",
            "dWRpb193b3JrZXIuUGFja2V0VGltZRIRCgl0YWxrX3BvcnQYByABKAUSHAoU",
            "bGlzdGVuX2NoYW5uZWxfY291bnQYCCABKA0SGgoSbGlzdGVuX3NhbXBsZV9y",
            "YXRlGAkgASgFEikKDGxpc3Rlbl9jb2RlYxgKIAEoDjITLmF1ZGlvX3dvcmtl",
            "ci5Db2RlYxI0ChJsaXN0ZW5fcGFja2V0X3RpbWUYCyABKA4yGC5hdWRpb193",
            "b3JrZXIuUGFja2V0VGltZRITCgtsaXN0ZW5fcG9ydBgMIAEoBRI6ChJrZXlf",
            "Y29uZmlndXJhdGlvbnMYDSADKAsyHi5hdWRpb193b3JrZXIuS2V5Q29uZmln",
            "dXJhdGlvbhIsCiR0YWxrX3BhY2tldF90aW1lX2N1c3RvbV9taWNyb3NlY29u",
            "ZHMYDiABKA0SLgombGlzdGVuX3BhY2tldF90aW1lX2N1c3RvbV9taWNyb3Nl",
            "Y29uZHMYDyABKA0SGAoQaW50cmFtZXNoX2dsb2JhbBgQIAEoCCJwChxTZXRQ",
            "YW5lbENvbmZpZ3VyYXRpb25SZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRI9",
            "ChNwYW5lbF9jb25maWd1cmF0aW9uGAIgASgLMiAuYXVkaW9fd29ya2VyLlBh",
            "bmVsQ29uZmlndXJhdGlvbiJjCh1TZXRQYW5lbENvbmZpZ3VyYXRpb25SZXNw",
            "b25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgASgOMh8uYXVk",
            "aW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzInEKHVNldFBhbmVsQ29uZmln",
            "dXJhdGlvbnNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRI9ChNwYW5lbF9j",
            "b25maWd1cmF0aW9uGAIgAygLMiAuYXVkaW9fd29ya2VyLlBhbmVsQ29uZmln",
            "dXJhdGlvbiJkCh5TZXRQYW5lbENvbmZpZ3VyYXRpb25zUmVzcG9uc2USEQoJ",
            "dXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtl",
            "ci5BdWRpb0FjdGlvblN0YXR1cyJDChxHZXRQYW5lbENvbmZpZ3VyYXRpb25S",
            "ZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIQCghwYW5lbF9pZBgCIAEoBSJx",
            "Ch1HZXRQYW5lbENvbmZpZ3VyYXRpb25SZXNwb25zZRIRCgl1c2VyX2RhdGEY",
            "ASABKAUSPQoTcGFuZWxfY29uZmlndXJhdGlvbhgCIAEoCzIgLmF1ZGlvX3dv",
            "cmtlci5QYW5lbENvbmZpZ3VyYXRpb24iSwoiR2V0UGFuZWxDb25maWd1cmF0",
            "aW9uQnlOYW1lUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSEgoKcGFuZWxf",
            "bmFtZRgCIAEoCSJ3CiNHZXRQYW5lbENvbmZpZ3VyYXRpb25CeU5hbWVSZXNw",
            "b25zZRIRCgl1c2VyX2RhdGEYASABKAUSPQoTcGFuZWxfY29uZmlndXJhdGlv",
            "bhgCIAEoCzIgLmF1ZGlvX3dvcmtlci5QYW5lbENvbmZpZ3VyYXRpb24iMgod",
            "R2V0UGFuZWxDb25maWd1cmF0aW9uc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEg",
            "ASgFInIKHkdldFBhbmVsQ29uZmlndXJhdGlvbnNSZXNwb25zZRIRCgl1c2Vy",
            "X2RhdGEYASABKAUSPQoTcGFuZWxfY29uZmlndXJhdGlvbhgCIAMoCzIgLmF1",
            "ZGlvX3dvcmtlci5QYW5lbENvbmZpZ3VyYXRpb24iSAogUmVtb3ZlUGFuZWxD",
            "b25maWd1cmF0aW9uc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhEKCXBh",
            "bmVsX2lkcxgCIAMoBSJnCiFSZW1vdmVQYW5lbENvbmZpZ3VyYXRpb25zUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyKZAQoVQ2hhbmdlS2V5U3Rh",
            "dGVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIQCghwYW5lbF9pZBgCIAEo",
            "BRIUCgxrZXlfcG9zaXRpb24YAyABKA0SMgoKYWN0aXZhdGlvbhgEIAEoDjIe",
            "LmF1ZGlvX3dvcmtlci5BY3RpdmF0aW9uQWN0aW9uEhEKCW1vbWVudGFyeRgF",
            "IAEoCCJcChZDaGFuZ2VLZXlTdGF0ZVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgB",
            "IAEoBRIvCgZzdGF0dXMYAiABKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rp",
            "b25TdGF0dXMiZAoWQ2hhbmdlS2V5Vm9sdW1lUmVxdWVzdBIRCgl1c2VyX2Rh",
            "dGEYASABKAUSEAoIcGFuZWxfaWQYAiABKAUSFAoMa2V5X3Bvc2l0aW9uGAMg",
            "ASgNEg8KB2RiX2dhaW4YBCABKAUiXQoXQ2hhbmdlS2V5Vm9sdW1lUmVzcG9u",
            "c2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1ZGlv",
            "X3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyIzCh9TdHJlYW1QYW5lbENvbmZp",
            "Z3VyYXRpb25SZXF1ZXN0EhAKCHBhbmVsX2lkGAEgASgFIsABCiBTdHJlYW1Q",
            "YW5lbENvbmZpZ3VyYXRpb25SZXNwb25zZRIvCgZzdGF0dXMYASABKA4yHy5h",
            "dWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMSNwoNY29uZmlndXJhdGlv",
            "bhgCIAEoCzIgLmF1ZGlvX3dvcmtlci5QYW5lbENvbmZpZ3VyYXRpb24SFwoP",
            "dGFsa19zZXNzaW9uX2lkGAMgASgNEhkKEWxpc3Rlbl9zZXNzaW9uX2lkGAQg",
            "ASgNIi8KG1N0cmVhbVBhbmVsS2V5Q2hhbmdlUmVxdWVzdBIQCghwYW5lbF9p",
            "ZBgBIAEoBSJ+ChxTdHJlYW1QYW5lbEtleUNoYW5nZVJlc3BvbnNlEhQKDGtl",
            "eV9wb3NpdGlvbhgBIAEoDRI3ChBhY3RpdmF0aW9uX3N0YXRlGAIgASgOMh0u",
            "YXVkaW9fd29ya2VyLkFjdGl2YXRpb25TdGF0ZRIPCgdkYl9nYWluGAMgASgF",
            "Ii4KGUdldENvbm5lY3RlZFBhbmVsc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEg",
            "ASgFIkEKGkdldENvbm5lY3RlZFBhbmVsc1Jlc3BvbnNlEhEKCXVzZXJfZGF0",
            "YRgBIAEoBRIQCghwYW5lbF9pZBgCIAMoBSIxCh1TdHJlYW1Db25uZWN0ZWRQ",
            "YW5lbHNSZXNwb25zZRIQCghwYW5lbF9pZBgCIAMoBTKMDAoMUGFuZWxTZXJ2",
            "aWNlEncKFVNldFBhbmVsQ29uZmlndXJhdGlvbhIqLmF1ZGlvX3dvcmtlci5T",
            "ZXRQYW5lbENvbmZpZ3VyYXRpb25SZXF1ZXN0GisuYXVkaW9fd29ya2VyLlNl",
            "dFBhbmVsQ29uZmlndXJhdGlvblJlc3BvbnNlIgXq4BgBAxJ6ChZTZXRQYW5l",
            "bENvbmZpZ3VyYXRpb25zEisuYXVkaW9fd29ya2VyLlNldFBhbmVsQ29uZmln",
            "dXJhdGlvbnNSZXF1ZXN0GiwuYXVkaW9fd29ya2VyLlNldFBhbmVsQ29uZmln",
            "dXJhdGlvbnNSZXNwb25zZSIF6uAYAQMSdwoVR2V0UGFuZWxDb25maWd1cmF0",
            "aW9uEiouYXVkaW9fd29ya2VyLkdldFBhbmVsQ29uZmlndXJhdGlvblJlcXVl",
            "c3QaKy5hdWRpb193b3JrZXIuR2V0UGFuZWxDb25maWd1cmF0aW9uUmVzcG9u",
            "c2UiBergGAEBEokBChtHZXRQYW5lbENvbmZpZ3VyYXRpb25CeU5hbWUSMC5h",
            "dWRpb193b3JrZXIuR2V0UGFuZWxDb25maWd1cmF0aW9uQnlOYW1lUmVxdWVz",
            "dBoxLmF1ZGlvX3dvcmtlci5HZXRQYW5lbENvbmZpZ3VyYXRpb25CeU5hbWVS",
            "ZXNwb25zZSIF6uAYAQESgwEKGVJlbW92ZVBhbmVsQ29uZmlndXJhdGlvbnMS",
            "Li5hdWRpb193b3JrZXIuUmVtb3ZlUGFuZWxDb25maWd1cmF0aW9uc1JlcXVl",
            "c3QaLy5hdWRpb193b3JrZXIuUmVtb3ZlUGFuZWxDb25maWd1cmF0aW9uc1Jl",
            "c3BvbnNlIgXq4BgBAxJ6ChZHZXRQYW5lbENvbmZpZ3VyYXRpb25zEisuYXVk",
            "aW9fd29ya2VyLkdldFBhbmVsQ29uZmlndXJhdGlvbnNSZXF1ZXN0GiwuYXVk",
            "aW9fd29ya2VyLkdldFBhbmVsQ29uZmlndXJhdGlvbnNSZXNwb25zZSIF6uAY",
            "AQESYgoOQ2hhbmdlS2V5U3RhdGUSIy5hdWRpb193b3JrZXIuQ2hhbmdlS2V5",
            "U3RhdGVSZXF1ZXN0GiQuYXVkaW9fd29ya2VyLkNoYW5nZUtleVN0YXRlUmVz",
            "cG9uc2UiBergGAECEmUKD0NoYW5nZUtleVZvbHVtZRIkLmF1ZGlvX3dvcmtl",
            "ci5DaGFuZ2VLZXlWb2x1bWVSZXF1ZXN0GiUuYXVkaW9fd29ya2VyLkNoYW5n",
            "ZUtleVZvbHVtZVJlc3BvbnNlIgXq4BgBAhJlChdHZXRNeVBhbmVsQ29uZmln",
            "dXJhdGlvbhIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRorLmF1ZGlvX3dvcmtl",
            "ci5HZXRQYW5lbENvbmZpZ3VyYXRpb25SZXNwb25zZSIF6uAYAQESggEKGFN0",
            "cmVhbVBhbmVsQ29uZmlndXJhdGlvbhItLmF1ZGlvX3dvcmtlci5TdHJlYW1Q",
            "YW5lbENvbmZpZ3VyYXRpb25SZXF1ZXN0Gi4uYXVkaW9fd29ya2VyLlN0cmVh",
            "bVBhbmVsQ29uZmlndXJhdGlvblJlc3BvbnNlIgXq4BgBATABEnIKEFN0cmVh",
            "bUtleUNoYW5nZXMSKS5hdWRpb193b3JrZXIuU3RyZWFtUGFuZWxLZXlDaGFu",
            "Z2VSZXF1ZXN0GiouYXVkaW9fd29ya2VyLlN0cmVhbVBhbmVsS2V5Q2hhbmdl",
            "UmVzcG9uc2UiBergGAEBMAESbgoSR2V0Q29ubmVjdGVkUGFuZWxzEicuYXVk",
            "aW9fd29ya2VyLkdldENvbm5lY3RlZFBhbmVsc1JlcXVlc3QaKC5hdWRpb193",
            "b3JrZXIuR2V0Q29ubmVjdGVkUGFuZWxzUmVzcG9uc2UiBergGAEBEmUKFVN0",
            "cmVhbUNvbm5lY3RlZFBhbmVscxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRor",
            "LmF1ZGlvX3dvcmtlci5TdHJlYW1Db25uZWN0ZWRQYW5lbHNSZXNwb25zZSIF",
            "6uAYAQEwAUIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3NiBnBy",
            "b3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.KeyConfiguration), global::ValbeLia.Protos.KeyConfiguration.Parser, new[]{ "KeyPosition", "Label", "TalkChannels", "ListenChannels", "Activation", "ActivationState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PanelConfiguration), global::ValbeLia.Protos.PanelConfiguration.Parser, new[]{ "PanelId", "PanelName", "TalkChannelCount", "TalkSampleRate", "TalkCodec", "TalkPacketTime", "TalkPort", "ListenChannelCount", "ListenSampleRate", "ListenCodec", "ListenPacketTime", "ListenPort", "KeyConfigurations", "TalkPacketTimeCustomMicroseconds", "ListenPacketTimeCustomMicroseconds", "IntrameshGlobal" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetPanelConfigurationRequest), global::ValbeLia.Protos.SetPanelConfigurationRequest.Parser, new[]{ "UserData", "PanelConfiguration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetPanelConfigurationResponse), global::ValbeLia.Protos.SetPanelConfigurationResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetPanelConfigurationsRequest), global::ValbeLia.Protos.SetPanelConfigurationsRequest.Parser, new[]{ "UserData", "PanelConfiguration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetPanelConfigurationsResponse), global::ValbeLia.Protos.SetPanelConfigurationsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPanelConfigurationRequest), global::ValbeLia.Protos.GetPanelConfigurationRequest.Parser, new[]{ "UserData", "PanelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPanelConfigurationResponse), global::ValbeLia.Protos.GetPanelConfigurationResponse.Parser, new[]{ "UserData", "PanelConfiguration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPanelConfigurationByNameRequest), global::ValbeLia.Protos.GetPanelConfigurationByNameRequest.Parser, new[]{ "UserData", "PanelName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPanelConfigurationByNameResponse), global::ValbeLia.Protos.GetPanelConfigurationByNameResponse.Parser, new[]{ "UserData", "PanelConfiguration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPanelConfigurationsRequest), global::ValbeLia.Protos.GetPanelConfigurationsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPanelConfigurationsResponse), global::ValbeLia.Protos.GetPanelConfigurationsResponse.Parser, new[]{ "UserData", "PanelConfiguration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemovePanelConfigurationsRequest), global::ValbeLia.Protos.RemovePanelConfigurationsRequest.Parser, new[]{ "UserData", "PanelIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemovePanelConfigurationsResponse), global::ValbeLia.Protos.RemovePanelConfigurationsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ChangeKeyStateRequest), global::ValbeLia.Protos.ChangeKeyStateRequest.Parser, new[]{ "UserData", "PanelId", "KeyPosition", "Activation", "Momentary" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ChangeKeyStateResponse), global::ValbeLia.Protos.ChangeKeyStateResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ChangeKeyVolumeRequest), global::ValbeLia.Protos.ChangeKeyVolumeRequest.Parser, new[]{ "UserData", "PanelId", "KeyPosition", "DbGain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ChangeKeyVolumeResponse), global::ValbeLia.Protos.ChangeKeyVolumeResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPanelConfigurationRequest), global::ValbeLia.Protos.StreamPanelConfigurationRequest.Parser, new[]{ "PanelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPanelConfigurationResponse), global::ValbeLia.Protos.StreamPanelConfigurationResponse.Parser, new[]{ "Status", "Configuration", "TalkSessionId", "ListenSessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPanelKeyChangeRequest), global::ValbeLia.Protos.StreamPanelKeyChangeRequest.Parser, new[]{ "PanelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPanelKeyChangeResponse), global::ValbeLia.Protos.StreamPanelKeyChangeResponse.Parser, new[]{ "KeyPosition", "ActivationState", "DbGain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetConnectedPanelsRequest), global::ValbeLia.Protos.GetConnectedPanelsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetConnectedPanelsResponse), global::ValbeLia.Protos.GetConnectedPanelsResponse.Parser, new[]{ "UserData", "PanelId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamConnectedPanelsResponse), global::ValbeLia.Protos.StreamConnectedPanelsResponse.Parser, new[]{ "PanelId" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
