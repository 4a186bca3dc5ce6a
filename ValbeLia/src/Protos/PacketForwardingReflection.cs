#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from packet_forwarding.proto</summary>
  public static class PacketForwardingReflection {

    #region Descriptor
    /// <summary>File descriptor for packet_forwarding.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached field with no further work. If the static constructor threw, each read
      // raises TypeInitializationException instead of returning null, so a bad descriptor shows up
      // on first use rather than later.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards. Every message type
    /// registered below is bound to this one descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per process and holds other threads until it finishes. It reads
    /// the Descriptor property of each imported file's reflection class, which runs their static
    /// constructors first, so imported descriptors exist before this one is built.
    /// </summary>
    static PacketForwardingReflection() {
      // string.Concat joins the chunks into one base64 text before decoding, so a chunk can be
      // split anywhere without changing the result. If any chunk is malformed, FromBase64String
      // throws FormatException, and the type cannot be initialized.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdwYWNrZXRfZm9yd2FyZGluZy5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29n",
            "bGUvcHJvdG9idWYvZW1wdHkucHJvdG8aDHNoYXJlZC5wcm90bxoSdmlkZW9f",
            "c3RyZWFtLnByb3RvGhFwZXJtaXNzaW9ucy5wcm90byLBBwoWUGFja2V0Rm9y",
            "d2FyZGluZ1N0cmVhbRISCgpzZXNzaW9uX2lkGAEgASgNEjMKDnNvdXJjZV9h",
            "ZGRyZXNzGAIgASgLMhsuYXVkaW9fd29ya2VyLlJlbW90ZUFkZHJlc3MSOgoV",
            "ZGVzdGluYXRpb25fYWRkcmVzc2VzGAMgAygLMhsuYXVkaW9fd29ya2VyLlJl",
            "bW90ZUFkZHJlc3MSHwoTaml0dGVyX21pbGxpc2Vjb25kcxgEIAEoBUICGAES",
            "EAoIaWRfYnl0ZXMYBSADKA0SEwoLc3RyZWFtX25hbWUYBiABKAkSIgoadXBk",
            "YXRlX21lZGlhX2Nsb2NrX29uX3NlbmQYByABKAgSEwoLc2FtcGxlX3JhdGUY",
            "CCABKAUSLQoLcGFja2V0X3RpbWUYCSABKA4yGC5hdWRpb193b3JrZXIuUGFj",
            "a2V0VGltZRInCh9wYWNrZXRfdGltZV9jdXN0b21fbWljcm9zZWNvbmRzGAwg",
            "ASgNEg8KB2lzX2RlYWQYCiABKAgSIwobcmVsYXlfZGVzdGluYXRpb25fcmVz",
            "cG9uc2VzGAsgASgIEhYKDnByb3Zpc2lvbmVkX2F0GA0gASgDEiAKE2J1ZmZl",
            "cl9taWxsaXNlY29uZHMYDiABKAVIAIgBARIYChBidWZmZXJfb3ZlcmZsb3dz",
            "GA8gASgEEkQKF3BhY2tldF9sb3NzX2NvbmNlYWxtZW50GBAgASgLMiMuYXVk",
            "aW9fd29ya2VyLlBhY2tldExvc3NDb25jZWFsbWVudBIwCgRraW5kGBEgASgO",
            "MiIuYXVkaW9fd29ya2VyLlBhY2tldEZvcndhcmRpbmdLaW5kEhoKEm51bWJl",
            "cl9vZl9jaGFubmVscxgSIAEoDRI1ChNyZWNlaXZlX3ZpZGVvX2NvZGVjGBMg",
            "ASgOMhguYXVkaW9fd29ya2VyLlZpZGVvQ29kZWMSMgoQc2VuZF92aWRlb19j",
            "b2RlYxgUIAEoDjIYLmF1ZGlvX3dvcmtlci5WaWRlb0NvZGVjEjcKFHJlY2Vp",
            "dmVfdmlkZW9fZm9ybWF0GBUgASgLMhkuYXVkaW9fd29ya2VyLlZpZGVvRm9y",
            "bWF0EjQKEXNlbmRfdmlkZW9fZm9ybWF0GBYgASgLMhkuYXVkaW9fd29ya2Vy",
            "LlZpZGVvRm9ybWF0EjkKDHZpZGVvX3N0YXR1cxgXIAEoCzIjLmF1ZGlvX3dv",
            "cmtlci5WaWRlb1N0cmVhbUxpdmVTdGF0dXNCFgoUX2J1ZmZlcl9taWxsaXNl",
            "Y29uZHMifwohQWRkUGFja2V0Rm9yd2FyZGluZ1N0cmVhbXNSZXF1ZXN0EhEK",
            "CXVzZXJfZGF0YRgBIAEoBRJHChlwYWNrZXRfZm9yd2FyZGluZ19zdHJlYW1z",
            "GAIgAygLMiQuYXVkaW9fd29ya2VyLlBhY2tldEZvcndhcmRpbmdTdHJlYW0i",
            "aAoiQWRkUGFja2V0Rm9yd2FyZGluZ1N0cmVhbXNSZXNwb25zZRIRCgl1c2Vy",
            "X2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1",
            "ZGlvQWN0aW9uU3RhdHVzIk4KJFJlbW92ZVBhY2tldEZvcndhcmRpbmdTdHJl",
            "YW1zUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSEwoLc2Vzc2lvbl9pZHMY",
            "AiADKA0iawolUmVtb3ZlUGFja2V0Rm9yd2FyZGluZ1N0cmVhbXNSZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9f",
            "d29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIm0KIkdldFBhY2tldEZvcndhcmRp",
            "bmdTdHJlYW1zUmVzcG9uc2USRwoZcGFja2V0X2ZvcndhcmRpbmdfc3RyZWFt",
            "cxgBIAMoCzIkLmF1ZGlvX3dvcmtlci5QYWNrZXRGb3J3YXJkaW5nU3RyZWFt",
            "Kp8BChRQYWNrZXRGb3J3YXJkaW5nS2luZBIiCh5QQUNLRVRfRk9SV0FSRElO",
            "R19LSU5EX1VOS05PV04QABIgChxQQUNLRVRfRk9SV0FSRElOR19LSU5EX0FV",
            "RElPEAESIAocUEFDS0VUX0ZPUldBUkRJTkdfS0lORF9WSURFTxACEh8KG1BB",
            "Q0tFVF9GT1JXQVJESU5HX0tJTkRfREFUQRADMqIDChdQYWNrZXRGb3J3YXJk",
            "aW5nU2VydmljZRKGAQoaQWRkUGFja2V0Rm9yd2FyZGluZ1N0cmVhbXMSLy5h",
            "dWRpb193b3JrZXIuQWRkUGFja2V0Rm9yd2FyZGluZ1N0cmVhbXNSZXF1ZXN0",
            "GjAuYXVkaW9fd29ya2VyLkFkZFBhY2tldEZvcndhcmRpbmdTdHJlYW1zUmVz",
            "cG9uc2UiBergGAEDEo4BChxSZW1vdmVQYWNrZXRGb3J3YXJkaW5nU3RyZWFt",
            "EjIuYXVkaW9fd29ya2VyLlJlbW92ZVBhY2tldEZvcndhcmRpbmdTdHJlYW1z",
            "UmVxdWVzdBozLmF1ZGlvX3dvcmtlci5SZW1vdmVQYWNrZXRGb3J3YXJkaW5n",
            "U3RyZWFtc1Jlc3BvbnNlIgXq4BgBAxJtChpHZXRQYWNrZXRGb3J3YXJkaW5n",
            "U3RyZWFtcxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRowLmF1ZGlvX3dvcmtl",
            "ci5HZXRQYWNrZXRGb3J3YXJkaW5nU3RyZWFtc1Jlc3BvbnNlIgXq4BgBAUIg",
            "qgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves imported types against the four listed
      // descriptors. The outer GeneratedClrTypeInfo registers PacketForwardingKind as the file's
      // only enum and passes null for extensions. It then gives one entry per message, which the
      // library matches to the messages in the descriptor by position, so reordering the entries
      // would bind parsers and properties to the wrong messages. Each name array lists C# property
      // names in field order. For example, PacketForwardingStream lists 23 names and has a second
      // array naming BufferMilliseconds as its single oneof, while the other five messages pass
      // null there.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.VideoStreamReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.PacketForwardingKind), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PacketForwardingStream), global::ValbeLia.Protos.PacketForwardingStream.Parser, new[]{ "SessionId", "SourceAddress", "DestinationAddresses", "JitterMilliseconds", "IdBytes", "StreamName", "UpdateMediaClockOnSend", "SampleRate", "PacketTime", "PacketTimeCustomMicroseconds", "IsDead", "RelayDestinationResponses", "ProvisionedAt", "BufferMilliseconds", "BufferOverflows", "PacketLossConcealment", "Kind", "NumberOfChannels", "ReceiveVideoCodec", "SendVideoCodec", "ReceiveVideoFormat", "SendVideoFormat", "VideoStatus" }, new[]{ "BufferMilliseconds" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddPacketForwardingStreamsRequest), global::ValbeLia.Protos.AddPacketForwardingStreamsRequest.Parser, new[]{ "UserData", "PacketForwardingStreams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddPacketForwardingStreamsResponse), global::ValbeLia.Protos.AddPacketForwardingStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemovePacketForwardingStreamsRequest), global::ValbeLia.Protos.RemovePacketForwardingStreamsRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemovePacketForwardingStreamsResponse), global::ValbeLia.Protos.RemovePacketForwardingStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPacketForwardingStreamsResponse), global::ValbeLia.Protos.GetPacketForwardingStreamsResponse.Parser, new[]{ "PacketForwardingStreams" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
