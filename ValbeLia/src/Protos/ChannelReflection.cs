/*
 * Registers the protobuf descriptor for channel.proto so the protobuf runtime can describe, parse
 * and reflect over its messages. The static constructor decodes an embedded Base64 descriptor and
 * links it to the shared and permissions descriptors it depends on. It then binds the
 * ChannelActionStatus enum and the four channel-label request and response messages to their
 * parsers and C# property names. The listed warnings are disabled for the whole file.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from channel.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  public static partial class ChannelReflection {
    #region Descriptor
    /// <summary>File descriptor for channel.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor set by the static constructor. That constructor runs before the
      // first access, so callers always receive an initialized descriptor.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this static constructor once, before the first use of ChannelReflection, so
    /// the descriptor is built only once even when several threads reach it.
    /// </summary>
    static ChannelReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg1jaGFubmVsLnByb3RvEgxhdWRpb193b3JrZXIaDHNoYXJlZC5wcm90bxoR",
            "cGVybWlzc2lvbnMucHJvdG8iYQoXU2V0Q2hhbm5lbExhYmVsc1JlcXVlc3QS",
            "EQoJdXNlcl9kYXRhGAEgASgFEjMKCGNoYW5uZWxzGAIgAygLMiEuYXVkaW9f",
            "d29ya2VyLkxhYmVsZWRBdWRpb0NoYW5uZWwiYAoYU2V0Q2hhbm5lbExhYmVs",
            "c1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIxCgZzdGF0dXMYAiADKA4y",
            "IS5hdWRpb193b3JrZXIuQ2hhbm5lbEFjdGlvblN0YXR1cyIsChdHZXRDaGFu",
            "bmVsTGFiZWxzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUiYgoYR2V0Q2hh",
            "bm5lbExhYmVsc1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIzCghjaGFu",
            "bmVscxgCIAMoCzIhLmF1ZGlvX3dvcmtlci5MYWJlbGVkQXVkaW9DaGFubmVs",
            "KsQBChNDaGFubmVsQWN0aW9uU3RhdHVzEiEKHUNIQU5ORUxfQUNUSU9OX1NU",
            "QVRVU19VTktOT1dOEAASIQodQ0hBTk5FTF9BQ1RJT05fU1RBVFVTX1NVQ0NF",
            "U1MQARIeChpDSEFOTkVMX0FDVElPTl9TVEFUVVNfRkFJTBACEiEKHUNIQU5O",
            "RUxfQUNUSU9OX1NUQVRVU19JTlZBTElEEAMSJAogQ0hBTk5FTF9BQ1RJT05f",
            "U1RBVFVTX1VOTElDRU5TRUQQBDLkAQoOQ2hhbm5lbFNlcnZpY2USaAoQU2V0",
            "Q2hhbm5lbExhYmVscxIlLmF1ZGlvX3dvcmtlci5TZXRDaGFubmVsTGFiZWxz",
            "UmVxdWVzdBomLmF1ZGlvX3dvcmtlci5TZXRDaGFubmVsTGFiZWxzUmVzcG9u",
            "c2UiBergGAEDEmgKEEdldENoYW5uZWxMYWJlbHMSJS5hdWRpb193b3JrZXIu",
            "R2V0Q2hhbm5lbExhYmVsc1JlcXVlc3QaJi5hdWRpb193b3JrZXIuR2V0Q2hh",
            "bm5lbExhYmVsc1Jlc3BvbnNlIgXq4BgBAUIgqgIdU2lsdmVyRmlzaHN0aWNr",
            "U2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      // Reading SharedReflection.Descriptor and PermissionsReflection.Descriptor here initializes
      // those classes first, because FromGeneratedCode needs the descriptors of imported files.
      // The name arrays tell the runtime which C# property backs each message field, such as
      // UserData and Channels.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.ChannelActionStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetChannelLabelsRequest), global::ValbeLia.Protos.SetChannelLabelsRequest.Parser, new[]{ "UserData", "Channels" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetChannelLabelsResponse), global::ValbeLia.Protos.SetChannelLabelsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetChannelLabelsRequest), global::ValbeLia.Protos.GetChannelLabelsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetChannelLabelsResponse), global::ValbeLia.Protos.GetChannelLabelsResponse.Parser, new[]{ "UserData", "Channels" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
