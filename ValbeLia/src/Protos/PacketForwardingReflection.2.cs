/*
 * Builds the protobuf file descriptor for the packet forwarding messages and the
 * PacketForwardingKind enum, and exposes it through a static property. The static constructor
 * decodes a base64 string into serialized descriptor bytes. It passes those bytes, the descriptors
 * of three dependency files and a table of CLR types to FileDescriptor.FromGeneratedCode. That
 * table ties each message class to its parser and to its property names, so the protobuf library
 * can map descriptor fields onto C# properties for reflection-based work.
 */
#pragma warning disable 1591, 0612, 3021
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
      // The getter does no work itself: any access to this property first triggers the static
      // constructor, so callers always see a fully built descriptor.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor and exposed read-only through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once, before the first use of any static member. If it throws,
    /// the type stays unusable and later accesses rethrow a TypeInitializationException.
    /// </summary>
    static PacketForwardingReflection() {
      // Concat rejoins the literal fragments into one base64 string before decoding, so every
      // fragment must stay intact and in order. A corrupted fragment makes FromBase64String throw
      // a FormatException during type initialization.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdwYWNrZXRfZm9yd2FyZGluZy5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29n",
            "bGUvcHJvdG9idWYvZW1wdHkucHJvdG8aDHNoYXJlZC5wcm90bxoRcGVybWlz",
            "c2lvbnMucHJvdG8irAUKFlBhY2tldEZvcndhcmRpbmdTdHJlYW0SEgoKc2Vz",
            "c2lvbl9pZBgBIAEoDRIzCg5zb3VyY2VfYWRkcmVzcxgCIAEoCzIbLmF1ZGlv",
            "X3dvcmtlci5SZW1vdGVBZGRyZXNzEjoKFWRlc3RpbmF0aW9uX2FkZHJlc3Nl",
            "cxgDIAMoCzIbLmF1ZGlvX3dvcmtlci5SZW1vdGVBZGRyZXNzEh8KE2ppdHRl",
            "cl9taWxsaXNlY29uZHMYBCABKAVCAhgBEhAKCGlkX2J5dGVzGAUgAygNEhMK",
            "C3N0cmVhbV9uYW1lGAYgASgJEiIKGnVwZGF0ZV9tZWRpYV9jbG9ja19vbl9z",
            "ZW5kGAcgASgIEhMKC3NhbXBsZV9yYXRlGAggASgFEi0KC3BhY2tldF90aW1l",
            "GAkgASgOMhguYXVkaW9fd29ya2VyLlBhY2tldFRpbWUSJwofcGFja2V0X3Rp",
            "bWVfY3VzdG9tX21pY3Jvc2Vjb25kcxgMIAEoDRIPCgdpc19kZWFkGAogASgI",
            "EiMKG3JlbGF5X2Rlc3RpbmF0aW9uX3Jlc3BvbnNlcxgLIAEoCBIWCg5wcm92",
            "aXNpb25lZF9hdBgNIAEoAxIgChNidWZmZXJfbWlsbGlzZWNvbmRzGA4gASgF",
            "SACIAQESGAoQYnVmZmVyX292ZXJmbG93cxgPIAEoBBJEChdwYWNrZXRfbG9z",
            "c19jb25jZWFsbWVudBgQIAEoCzIjLmF1ZGlvX3dvcmtlci5QYWNrZXRMb3Nz",
            "Q29uY2VhbG1lbnQSMAoEa2luZBgRIAEoDjIiLmF1ZGlvX3dvcmtlci5QYWNr",
            "ZXRGb3J3YXJkaW5nS2luZBIaChJudW1iZXJfb2ZfY2hhbm5lbHMYEiABKA1C",
            "FgoUX2J1ZmZlcl9taWxsaXNlY29uZHMifwohQWRkUGFja2V0Rm9yd2FyZGlu",
            "Z1N0cmVhbXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRJHChlwYWNrZXRf",
            "Zm9yd2FyZGluZ19zdHJlYW1zGAIgAygLMiQuYXVkaW9fd29ya2VyLlBhY2tl",
            "dEZvcndhcmRpbmdTdHJlYW0iaAoiQWRkUGFja2V0Rm9yd2FyZGluZ1N0cmVh",
            "bXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygO",
            "Mh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIk4KJFJlbW92ZVBh",
            "Y2tldEZvcndhcmRpbmdTdHJlYW1zUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUSEwoLc2Vzc2lvbl9pZHMYAiADKA0iawolUmVtb3ZlUGFja2V0Rm9yd2Fy",
            "ZGluZ1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3Rh",
            "dHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIm0K",
            "IkdldFBhY2tldEZvcndhcmRpbmdTdHJlYW1zUmVzcG9uc2USRwoZcGFja2V0",
            "X2ZvcndhcmRpbmdfc3RyZWFtcxgBIAMoCzIkLmF1ZGlvX3dvcmtlci5QYWNr",
            "ZXRGb3J3YXJkaW5nU3RyZWFtKp8BChRQYWNrZXRGb3J3YXJkaW5nS2luZBIi",
            "Ch5QQUNLRVRfRk9SV0FSRElOR19LSU5EX1VOS05PV04QABIgChxQQUNLRVRf",
            "Rk9SV0FSRElOR19LSU5EX0FVRElPEAESIAocUEFDS0VUX0ZPUldBUkRJTkdf",
            "S0lORF9WSURFTxACEh8KG1BBQ0tFVF9GT1JXQVJESU5HX0tJTkRfREFUQRAD",
            "MqIDChdQYWNrZXRGb3J3YXJkaW5nU2VydmljZRKGAQoaQWRkUGFja2V0Rm9y",
            "d2FyZGluZ1N0cmVhbXMSLy5hdWRpb193b3JrZXIuQWRkUGFja2V0Rm9yd2Fy",
            "ZGluZ1N0cmVhbXNSZXF1ZXN0GjAuYXVkaW9fd29ya2VyLkFkZFBhY2tldEZv",
            "cndhcmRpbmdTdHJlYW1zUmVzcG9uc2UiBergGAEDEo4BChxSZW1vdmVQYWNr",
            "ZXRGb3J3YXJkaW5nU3RyZWFtEjIuYXVkaW9fd29ya2VyLlJlbW92ZVBhY2tl",
            "dEZvcndhcmRpbmdTdHJlYW1zUmVxdWVzdBozLmF1ZGlvX3dvcmtlci5SZW1v",
            "dmVQYWNrZXRGb3J3YXJkaW5nU3RyZWFtc1Jlc3BvbnNlIgXq4BgBAxJtChpH",
            "ZXRQYWNrZXRGb3J3YXJkaW5nU3RyZWFtcxIWLmdvb2dsZS5wcm90b2J1Zi5F",
            "bXB0eRowLmF1ZGlvX3dvcmtlci5HZXRQYWNrZXRGb3J3YXJkaW5nU3RyZWFt",
            "c1Jlc3BvbnNlIgXq4BgBAUIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Q",
            "cm90b3NiBnByb3RvMw=="));
      // The dependency array lists the Empty, Shared and Permissions descriptors, and reading
      // their Descriptor properties forces those types to initialize first. The first
      // GeneratedClrTypeInfo argument registers the single top-level enum, and null means there
      // are no file-level extensions. Each message entry gives the class, its static Parser and
      // its property names, which the library pairs with the descriptor's fields by position, so
      // the names must stay in field order. PacketForwardingStream also passes
      // "BufferMilliseconds" as a oneof name. This is how a proto3 optional field gets its own
      // presence tracking, letting an unset value be told apart from zero. The messages are
      // registered in this order: the stream itself, the Add request and response, the Remove
      // request and response, and the Get response.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.PacketForwardingKind), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PacketForwardingStream), global::ValbeLia.Protos.PacketForwardingStream.Parser, new[]{ "SessionId", "SourceAddress", "DestinationAddresses", "JitterMilliseconds", "IdBytes", "StreamName", "UpdateMediaClockOnSend", "SampleRate", "PacketTime", "PacketTimeCustomMicroseconds", "IsDead", "RelayDestinationResponses", "ProvisionedAt", "BufferMilliseconds", "BufferOverflows", "PacketLossConcealment", "Kind", "NumberOfChannels" }, new[]{ "BufferMilliseconds" }, null, null, null),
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
