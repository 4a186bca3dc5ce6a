#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from panel.proto</summary>
  public static class PanelReflection {
    /// <summary>
    /// Holds the single descriptor instance and is assigned only in the static constructor, so
    /// every reader gets the same object. If construction throws, this field is never observed,
    /// because the runtime raises TypeInitializationException on each later access to the class
    /// instead.
    /// </summary>
    static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Reading this property is what triggers the static constructor on first use, so it returns a
    /// fully linked descriptor rather than a partly built one. The entries of its MessageTypes list
    /// follow the order of the GeneratedClrTypeInfo array below. For example, index 0 is
    /// KeyConfiguration, index 1 is PanelConfiguration and index 24 is
    /// StreamConnectedPanelsResponse, so inserting or removing a message shifts every later index.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No lock or null check is needed here, because the runtime runs the static constructor
      // exactly once and thread-safely before this getter executes.
      get { return descriptor; }
    }

    /// <summary>
    /// Runs once, before the first use of the class. Reading the three dependency Descriptor
    /// properties runs their own static constructors first, so the imported files are fully built
    /// before this one links against them. Any exception thrown here, whether from decoding or from
    /// linking, is wrapped in TypeInitializationException, and every later use of PanelReflection
    /// fails with that same error for the rest of the process.
    /// </summary>
    static PanelReflection() {
      // string.Concat joins the literals into one base64 string, so splitting them across lines
      // has no effect on the decoded bytes, which form a serialized FileDescriptorProto. Changing
      // any character changes those bytes, and an invalid character or length makes
      // FromBase64String throw FormatException inside the static constructor. The bytes must stay
      // consistent with the type registrations passed in the next step, since the library pairs
      // the messages they declare with those entries by position.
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
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyKGAQoVQ2hhbmdlS2V5U3Rh",
            "dGVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIQCghwYW5lbF9pZBgCIAEo",
            "BRIUCgxrZXlfcG9zaXRpb24YAyABKA0SMgoKYWN0aXZhdGlvbhgEIAEoDjIe",
            "LmF1ZGlvX3dvcmtlci5BY3RpdmF0aW9uQWN0aW9uIlwKFkNoYW5nZUtleVN0",
            "YXRlUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEo",
            "DjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyJkChZDaGFuZ2VL",
            "ZXlWb2x1bWVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIQCghwYW5lbF9p",
            "ZBgCIAEoBRIUCgxrZXlfcG9zaXRpb24YAyABKA0SDwoHZGJfZ2FpbhgEIAEo",
            "BSJdChdDaGFuZ2VLZXlWb2x1bWVSZXNwb25zZRIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLwoGc3RhdHVzGAIgASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9u",
            "U3RhdHVzIjMKH1N0cmVhbVBhbmVsQ29uZmlndXJhdGlvblJlcXVlc3QSEAoI",
            "cGFuZWxfaWQYASABKAUiwAEKIFN0cmVhbVBhbmVsQ29uZmlndXJhdGlvblJl",
            "c3BvbnNlEi8KBnN0YXR1cxgBIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0Fj",
            "dGlvblN0YXR1cxI3Cg1jb25maWd1cmF0aW9uGAIgASgLMiAuYXVkaW9fd29y",
            "a2VyLlBhbmVsQ29uZmlndXJhdGlvbhIXCg90YWxrX3Nlc3Npb25faWQYAyAB",
            "KA0SGQoRbGlzdGVuX3Nlc3Npb25faWQYBCABKA0iLwobU3RyZWFtUGFuZWxL",
            "ZXlDaGFuZ2VSZXF1ZXN0EhAKCHBhbmVsX2lkGAEgASgFIn4KHFN0cmVhbVBh",
            "bmVsS2V5Q2hhbmdlUmVzcG9uc2USFAoMa2V5X3Bvc2l0aW9uGAEgASgNEjcK",
            "EGFjdGl2YXRpb25fc3RhdGUYAiABKA4yHS5hdWRpb193b3JrZXIuQWN0aXZh",
            "dGlvblN0YXRlEg8KB2RiX2dhaW4YAyABKAUiLgoZR2V0Q29ubmVjdGVkUGFu",
            "ZWxzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUiQQoaR2V0Q29ubmVjdGVk",
            "UGFuZWxzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEhAKCHBhbmVsX2lk",
            "GAIgAygFIjEKHVN0cmVhbUNvbm5lY3RlZFBhbmVsc1Jlc3BvbnNlEhAKCHBh",
            "bmVsX2lkGAIgAygFMowMCgxQYW5lbFNlcnZpY2USdwoVU2V0UGFuZWxDb25m",
            "aWd1cmF0aW9uEiouYXVkaW9fd29ya2VyLlNldFBhbmVsQ29uZmlndXJhdGlv",
            "blJlcXVlc3QaKy5hdWRpb193b3JrZXIuU2V0UGFuZWxDb25maWd1cmF0aW9u",
            "UmVzcG9uc2UiBergGAEDEnoKFlNldFBhbmVsQ29uZmlndXJhdGlvbnMSKy5h",
            "dWRpb193b3JrZXIuU2V0UGFuZWxDb25maWd1cmF0aW9uc1JlcXVlc3QaLC5h",
            "dWRpb193b3JrZXIuU2V0UGFuZWxDb25maWd1cmF0aW9uc1Jlc3BvbnNlIgXq",
            "4BgBAxJ3ChVHZXRQYW5lbENvbmZpZ3VyYXRpb24SKi5hdWRpb193b3JrZXIu",
            "R2V0UGFuZWxDb25maWd1cmF0aW9uUmVxdWVzdBorLmF1ZGlvX3dvcmtlci5H",
            "ZXRQYW5lbENvbmZpZ3VyYXRpb25SZXNwb25zZSIF6uAYAQESiQEKG0dldFBh",
            "bmVsQ29uZmlndXJhdGlvbkJ5TmFtZRIwLmF1ZGlvX3dvcmtlci5HZXRQYW5l",
            "bENvbmZpZ3VyYXRpb25CeU5hbWVSZXF1ZXN0GjEuYXVkaW9fd29ya2VyLkdl",
            "dFBhbmVsQ29uZmlndXJhdGlvbkJ5TmFtZVJlc3BvbnNlIgXq4BgBARKDAQoZ",
            "UmVtb3ZlUGFuZWxDb25maWd1cmF0aW9ucxIuLmF1ZGlvX3dvcmtlci5SZW1v",
            "dmVQYW5lbENvbmZpZ3VyYXRpb25zUmVxdWVzdBovLmF1ZGlvX3dvcmtlci5S",
            "ZW1vdmVQYW5lbENvbmZpZ3VyYXRpb25zUmVzcG9uc2UiBergGAEDEnoKFkdl",
            "dFBhbmVsQ29uZmlndXJhdGlvbnMSKy5hdWRpb193b3JrZXIuR2V0UGFuZWxD",
            "b25maWd1cmF0aW9uc1JlcXVlc3QaLC5hdWRpb193b3JrZXIuR2V0UGFuZWxD",
            "b25maWd1cmF0aW9uc1Jlc3BvbnNlIgXq4BgBARJiCg5DaGFuZ2VLZXlTdGF0",
            "ZRIjLmF1ZGlvX3dvcmtlci5DaGFuZ2VLZXlTdGF0ZVJlcXVlc3QaJC5hdWRp",
            "b193b3JrZXIuQ2hhbmdlS2V5U3RhdGVSZXNwb25zZSIF6uAYAQISZQoPQ2hh",
            "bmdlS2V5Vm9sdW1lEiQuYXVkaW9fd29ya2VyLkNoYW5nZUtleVZvbHVtZVJl",
            "cXVlc3QaJS5hdWRpb193b3JrZXIuQ2hhbmdlS2V5Vm9sdW1lUmVzcG9uc2Ui",
            "BergGAECEmUKF0dldE15UGFuZWxDb25maWd1cmF0aW9uEhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5GisuYXVkaW9fd29ya2VyLkdldFBhbmVsQ29uZmlndXJh",
            "dGlvblJlc3BvbnNlIgXq4BgBARKCAQoYU3RyZWFtUGFuZWxDb25maWd1cmF0",
            "aW9uEi0uYXVkaW9fd29ya2VyLlN0cmVhbVBhbmVsQ29uZmlndXJhdGlvblJl",
            "cXVlc3QaLi5hdWRpb193b3JrZXIuU3RyZWFtUGFuZWxDb25maWd1cmF0aW9u",
            "UmVzcG9uc2UiBergGAEBMAEScgoQU3RyZWFtS2V5Q2hhbmdlcxIpLmF1ZGlv",
            "X3dvcmtlci5TdHJlYW1QYW5lbEtleUNoYW5nZVJlcXVlc3QaKi5hdWRpb193",
            "b3JrZXIuU3RyZWFtUGFuZWxLZXlDaGFuZ2VSZXNwb25zZSIF6uAYAQEwARJu",
            "ChJHZXRDb25uZWN0ZWRQYW5lbHMSJy5hdWRpb193b3JrZXIuR2V0Q29ubmVj",
            "dGVkUGFuZWxzUmVxdWVzdBooLmF1ZGlvX3dvcmtlci5HZXRDb25uZWN0ZWRQ",
            "YW5lbHNSZXNwb25zZSIF6uAYAQESZQoVU3RyZWFtQ29ubmVjdGVkUGFuZWxz",
            "EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GisuYXVkaW9fd29ya2VyLlN0cmVh",
            "bUNvbm5lY3RlZFBhbmVsc1Jlc3BvbnNlIgXq4BgBATABQiCqAh1TaWx2ZXJG",
            "aXNoc3RpY2tTZXJ2aWNlLlByb3Rvc2IGcHJvdG8z"));
      // FromGeneratedCode parses the bytes, resolves imports against the three dependency
      // descriptors, which must correspond to the files the serialized data imports, and attaches
      // CLR types. The outer entry's two nulls mean no top-level enums or extensions, followed by
      // one entry per message in declaration order. In each entry, property names map by position
      // to that message's fields, and the four trailing nulls mean no oneofs, nested enums,
      // extensions or nested types. For example, ChangeKeyStateRequest lists four names, so its
      // four fields bind to UserData, PanelId, KeyPosition and Activation in that order.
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
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ChangeKeyStateRequest), global::ValbeLia.Protos.ChangeKeyStateRequest.Parser, new[]{ "UserData", "PanelId", "KeyPosition", "Activation" }, null, null, null, null),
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
  }
}

#endregion Designer generated code
