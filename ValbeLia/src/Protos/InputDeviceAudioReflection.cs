/*
 * Builds the protobuf file descriptor for the input-device audio schema and exposes it through a
 * static property. The static constructor runs once per process. It decodes an embedded Base64
 * payload into descriptor bytes and links them against three dependency descriptors: the
 * well-known Empty type, Shared and Permissions. It also binds eleven message classes to their
 * parsers and property names. Nothing needs to be called first, because the first access to
 * Descriptor triggers construction, and message classes and reflection-based consumers then read
 * the shared instance.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from input_device_audio.proto</summary>
  public static partial class InputDeviceAudioReflection {

    #region Descriptor
    /// <summary>File descriptor for input_device_audio.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached field without any locking. The runtime finishes the static constructor
      // before this getter can run, so a caller never sees it unset unless construction threw. In
      // that case every access raises TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor below, and nothing in this class changes it
    /// afterwards. Every reader therefore shares one immutable descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once and blocks other threads until it finishes. Reading each
    /// dependency's Descriptor property inside it triggers that dependency's own static
    /// initialization first. So Empty, Shared and Permissions descriptors already exist when this
    /// one is linked against them.
    /// </summary>
    static InputDeviceAudioReflection() {
      // The payload is stored as short string pieces that string.Concat joins before decoding, so
      // the split points carry no meaning. If any piece were altered so the joined text is not
      // valid Base64, Convert.FromBase64String throws FormatException. That failure surfaces as
      // TypeInitializationException on first use of the class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChhpbnB1dF9kZXZpY2VfYXVkaW8ucHJvdG8SDGF1ZGlvX3dvcmtlchobZ29v",
            "Z2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGgxzaGFyZWQucHJvdG8aEXBlcm1p",
            "c3Npb25zLnByb3RvIpcDChZJbnB1dERldmljZUF1ZGlvU3RyZWFtEhIKCnNl",
            "c3Npb25faWQYASABKA0SEQoJZGV2aWNlX2lkGAIgASgFEhoKEm51bWJlcl9v",
            "Zl9jaGFubmVscxgDIAEoBRITCgtzYW1wbGVfcmF0ZRgEIAEoBRITCgtzdHJl",
            "YW1fbmFtZRgGIAEoCRIWCg5wcm92aXNpb25lZF9hdBgHIAEoAxIYChBpbnRy",
            "YW1lc2hfZ2xvYmFsGAggASgIEhIKCmRldmljZV91aWQYCSABKAkSEwoLZGV2",
            "aWNlX25hbWUYCiABKAkSMQoNZGV2aWNlX3N0YXR1cxgLIAEoDjIaLmF1ZGlv",
            "X3dvcmtlci5EZXZpY2VTdGF0dXMSHAoUcmVzb2x2ZWRfZGV2aWNlX25hbWUY",
            "DCABKAkSFQoNc3RhdHVzX2RldGFpbBgNIAEoCRIbChNyZXNvbHZlZF9kZXZp",
            "Y2VfdWlkGA4gASgJEjAKCmRpcmVjdF9vdXQYDyABKAsyHC5hdWRpb193b3Jr",
            "ZXIuSW5wdXREaXJlY3RPdXQioQIKDklucHV0RGlyZWN0T3V0Eg8KB2VuYWJs",
            "ZWQYASABKAgSEgoKc2Vzc2lvbl9pZBgCIAEoDRI6ChVkZXN0aW5hdGlvbl9h",
            "ZGRyZXNzZXMYAyADKAsyGy5hdWRpb193b3JrZXIuUmVtb3RlQWRkcmVzcxIi",
            "CgVjb2RlYxgEIAEoDjITLmF1ZGlvX3dvcmtlci5Db2RlYxItCgtwYWNrZXRf",
            "dGltZRgFIAEoDjIYLmF1ZGlvX3dvcmtlci5QYWNrZXRUaW1lEicKH3BhY2tl",
            "dF90aW1lX2N1c3RvbV9taWNyb3NlY29uZHMYBiABKA0SMgoKZW5jcnlwdGlv",
            "bhgHIAEoDjIeLmF1ZGlvX3dvcmtlci5FbmNyeXB0aW9uTWV0aG9kInMKIUFk",
            "ZElucHV0RGV2aWNlQXVkaW9TdHJlYW1zUmVxdWVzdBIRCgl1c2VyX2RhdGEY",
            "ASABKAUSOwoNaW5wdXRfc3RyZWFtcxgCIAMoCzIkLmF1ZGlvX3dvcmtlci5J",
            "bnB1dERldmljZUF1ZGlvU3RyZWFtImgKIkFkZElucHV0RGV2aWNlQXVkaW9T",
            "dHJlYW1zUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgC",
            "IAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyJOCiRSZW1v",
            "dmVJbnB1dERldmljZUF1ZGlvU3RyZWFtc1JlcXVlc3QSEQoJdXNlcl9kYXRh",
            "GAEgASgFEhMKC3Nlc3Npb25faWRzGAIgAygNImsKJVJlbW92ZUlucHV0RGV2",
            "aWNlQXVkaW9TdHJlYW1zUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8K",
            "BnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1",
            "cyKzAgoQSW5wdXRBdWRpb0RldmljZRIKCgJpZBgBIAEoBRIMCgRuYW1lGAIg",
            "ASgJEhcKD291dHB1dF9jaGFubmVscxgDIAEoBRIWCg5pbnB1dF9jaGFubmVs",
            "cxgEIAEoBRIXCg9kdXBsZXhfY2hhbm5lbHMYBSABKAUSGAoQaXNfZGVmYXVs",
            "dF9vdXB1dBgGIAEoCBIYChBpc19kZWZhdWx0X2lucHV0GAcgASgIEhQKDHNh",
            "bXBsZV9yYXRlcxgIIAMoBRIbChNjdXJyZW50X3NhbXBsZV9yYXRlGAkgASgF",
            "Eh0KFXByZWZlcnJlZF9zYW1wbGVfcmF0ZRgKIAEoBRIWCg5uYXRpdmVfZm9y",
            "bWF0cxgLIAEoAxILCgN1aWQYDCABKAkSEAoIbG9vcGJhY2sYDSABKAgiTwoc",
            "R2V0SW5wdXRBdWRpb0RldmljZXNSZXNwb25zZRIvCgdkZXZpY2VzGAEgAygL",
            "Mh4uYXVkaW9fd29ya2VyLklucHV0QXVkaW9EZXZpY2UiWwoiR2V0SW5wdXRE",
            "ZXZpY2VBdWRpb1N0cmVhbXNSZXNwb25zZRI1CgdzdHJlYW1zGAEgAygLMiQu",
            "YXVkaW9fd29ya2VyLklucHV0RGV2aWNlQXVkaW9TdHJlYW0iRQoeQWRqdXN0",
            "SW5wdXRNYXN0ZXJWb2x1bWVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIQ",
            "CghkYl9sZXZlbBgCIAEoBSJGCh9BZGp1c3RJbnB1dE1hc3RlclZvbHVtZVJl",
            "c3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIQCghkYl9sZXZlbBgCIAEoBTKF",
            "BQoXSW5wdXREZXZpY2VBdWRpb1NlcnZpY2UShgEKGkFkZElucHV0RGV2aWNl",
            "QXVkaW9TdHJlYW1zEi8uYXVkaW9fd29ya2VyLkFkZElucHV0RGV2aWNlQXVk",
            "aW9TdHJlYW1zUmVxdWVzdBowLmF1ZGlvX3dvcmtlci5BZGRJbnB1dERldmlj",
            "ZUF1ZGlvU3RyZWFtc1Jlc3BvbnNlIgXq4BgBAxKPAQodUmVtb3ZlSW5wdXRE",
            "ZXZpY2VBdWRpb1N0cmVhbXMSMi5hdWRpb193b3JrZXIuUmVtb3ZlSW5wdXRE",
            "ZXZpY2VBdWRpb1N0cmVhbXNSZXF1ZXN0GjMuYXVkaW9fd29ya2VyLlJlbW92",
            "ZUlucHV0RGV2aWNlQXVkaW9TdHJlYW1zUmVzcG9uc2UiBergGAEDEm0KGkdl",
            "dElucHV0RGV2aWNlQXVkaW9TdHJlYW1zEhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5GjAuYXVkaW9fd29ya2VyLkdldElucHV0RGV2aWNlQXVkaW9TdHJlYW1z",
            "UmVzcG9uc2UiBergGAEBEmEKFEdldElucHV0QXVkaW9EZXZpY2VzEhYuZ29v",
            "Z2xlLnByb3RvYnVmLkVtcHR5GiouYXVkaW9fd29ya2VyLkdldElucHV0QXVk",
            "aW9EZXZpY2VzUmVzcG9uc2UiBergGAEBEn0KF0FkanVzdElucHV0TWFzdGVy",
            "Vm9sdW1lEiwuYXVkaW9fd29ya2VyLkFkanVzdElucHV0TWFzdGVyVm9sdW1l",
            "UmVxdWVzdBotLmF1ZGlvX3dvcmtlci5BZGp1c3RJbnB1dE1hc3RlclZvbHVt",
            "ZVJlc3BvbnNlIgXq4BgBAkIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Q",
            "cm90b3NiBnByb3RvMw=="));
      // The dependency array supplies the files whose types the decoded bytes reference, and a
      // reference that cannot be resolved makes this call fail. The outer GeneratedClrTypeInfo
      // passes null for file-level enums and extensions, so only the nested message list is bound.
      // Each entry pairs a CLR type with its static Parser and the property names for its fields,
      // and the four trailing nulls mean no oneofs, nested enums, extensions or nested messages.
      // The entries are matched to the descriptor's messages by position, and each name list is
      // matched to its fields by position. For example, InputDeviceAudioStream lists fourteen
      // names starting with SessionId, while GetInputAudioDevicesResponse lists only Devices.
      // Reordering either list would attach accessors to the wrong fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.InputDeviceAudioStream), global::ValbeLia.Protos.InputDeviceAudioStream.Parser, new[]{ "SessionId", "DeviceId", "NumberOfChannels", "SampleRate", "StreamName", "ProvisionedAt", "IntrameshGlobal", "DeviceUid", "DeviceName", "DeviceStatus", "ResolvedDeviceName", "StatusDetail", "ResolvedDeviceUid", "DirectOut" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.InputDirectOut), global::ValbeLia.Protos.InputDirectOut.Parser, new[]{ "Enabled", "SessionId", "DestinationAddresses", "Codec", "PacketTime", "PacketTimeCustomMicroseconds", "Encryption" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInputDeviceAudioStreamsRequest), global::ValbeLia.Protos.AddInputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "InputStreams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInputDeviceAudioStreamsResponse), global::ValbeLia.Protos.AddInputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInputDeviceAudioStreamsRequest), global::ValbeLia.Protos.RemoveInputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInputDeviceAudioStreamsResponse), global::ValbeLia.Protos.RemoveInputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.InputAudioDevice), global::ValbeLia.Protos.InputAudioDevice.Parser, new[]{ "Id", "Name", "OutputChannels", "InputChannels", "DuplexChannels", "IsDefaultOuput", "IsDefaultInput", "SampleRates", "CurrentSampleRate", "PreferredSampleRate", "NativeFormats", "Uid", "Loopback" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetInputAudioDevicesResponse), global::ValbeLia.Protos.GetInputAudioDevicesResponse.Parser, new[]{ "Devices" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetInputDeviceAudioStreamsResponse), global::ValbeLia.Protos.GetInputDeviceAudioStreamsResponse.Parser, new[]{ "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustInputMasterVolumeRequest), global::ValbeLia.Protos.AdjustInputMasterVolumeRequest.Parser, new[]{ "UserData", "DbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustInputMasterVolumeResponse), global::ValbeLia.Protos.AdjustInputMasterVolumeResponse.Parser, new[]{ "UserData", "DbLevel" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
