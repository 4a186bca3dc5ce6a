/*
 * Builds the protobuf reflection descriptor for the inbound audio stream messages and service the
 * first time the class is used. The static constructor turns an embedded base64 blob into bytes.
 * It hands those bytes to the protobuf runtime together with the descriptors this file depends on
 * and a table that links each declared type to its C# class, parser and property names. The
 * Descriptor property then gives every caller the same finished object. Message classes elsewhere
 * in the namespace reach their own descriptors through it, so nothing here needs an explicit call
 * order.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from inbound_stream.proto</summary>
  public static partial class InboundStreamReflection {
    #region Descriptor
    /// <summary>File descriptor for inbound_stream.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The CLR runs the static constructor before the first access to any static member, so this
      // getter never returns the field before it has been assigned.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, inside the static constructor, and read only through the Descriptor
    /// property after that.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this once per application domain and makes other threads wait until it
    /// finishes. If it throws, the CLR wraps the error in a TypeInitializationException, and every
    /// later use of this class fails the same way.
    /// </summary>
    static InboundStreamReflection() {
      // string.Concat joins the pieces into one base64 string, which is decoded into the
      // serialized file descriptor bytes that the protobuf runtime expects. Malformed base64 would
      // throw a FormatException here, which then becomes a type initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRpbmJvdW5kX3N0cmVhbS5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29nbGUv",
            "cHJvdG9idWYvZW1wdHkucHJvdG8aDHNoYXJlZC5wcm90bxoRcGVybWlzc2lv",
            "bnMucHJvdG8i2gQKEkluYm91bmRBdWRpb1N0cmVhbRISCgpzZXNzaW9uX2lk",
            "GAEgASgNEjMKDnJlbW90ZV9hZGRyZXNzGAIgASgLMhsuYXVkaW9fd29ya2Vy",
            "LlJlbW90ZUFkZHJlc3MSFgoOc3RyZWFtX3ZlcnNpb24YAyABKAMSGgoSbnVt",
            "YmVyX29mX2NoYW5uZWxzGAQgASgFEhMKC3NhbXBsZV9yYXRlGAUgASgFEiIK",
            "BWNvZGVjGAYgASgOMhMuYXVkaW9fd29ya2VyLkNvZGVjEi0KC3BhY2tldF90",
            "aW1lGAcgASgOMhguYXVkaW9fd29ya2VyLlBhY2tldFRpbWUSJwofcGFja2V0",
            "X3RpbWVfY3VzdG9tX21pY3Jvc2Vjb25kcxgMIAEoDRIWCg5jaGFubmVsX2xh",
            "YmVscxgJIAMoCRIyCg5hdWRpb19jaGFubmVscxgKIAMoCzIaLmF1ZGlvX3dv",
            "cmtlci5BdWRpb0NoYW5uZWwSEwoLc3RyZWFtX25hbWUYCyABKAkSFgoOcHJv",
            "dmlzaW9uZWRfYXQYDSABKAMSGAoQaW50cmFtZXNoX2dsb2JhbBgOIAEoCBIV",
            "Cg1yZWR1bmRhbnRfbGVnGA8gASgIEjIKCmVuY3J5cHRpb24YECABKA4yHi5h",
            "dWRpb193b3JrZXIuRW5jcnlwdGlvbk1ldGhvZBIxCgphY3RpdmF0b3JzGBMg",
            "AygLMh0uYXVkaW9fd29ya2VyLlN0cmVhbUFjdGl2YXRvckoECAgQCUoECBEQ",
            "EkoECBIQE1ITaml0dGVyX21pbGxpc2Vjb25kcyJtCh1BZGRJbmJvdW5kQXVk",
            "aW9TdHJlYW1zUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSOQoPaW5ib3Vu",
            "ZF9zdHJlYW1zGAIgAygLMiAuYXVkaW9fd29ya2VyLkluYm91bmRBdWRpb1N0",
            "cmVhbSJkCh5BZGRJbmJvdW5kQXVkaW9TdHJlYW1zUmVzcG9uc2USEQoJdXNl",
            "cl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5B",
            "dWRpb0FjdGlvblN0YXR1cyJsCiBSZW1vdmVJbmJvdW5kQXVkaW9TdHJlYW1z",
            "UmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSNQoQcmVtb3RlX2FkZHJlc3Nl",
            "cxgCIAMoCzIbLmF1ZGlvX3dvcmtlci5SZW1vdGVBZGRyZXNzImcKIVJlbW92",
            "ZUluYm91bmRBdWRpb1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9u",
            "U3RhdHVzIlsKHkdldEluYm91bmRBdWRpb1N0cmVhbXNSZXNwb25zZRI5Cg9p",
            "bmJvdW5kX3N0cmVhbXMYASADKAsyIC5hdWRpb193b3JrZXIuSW5ib3VuZEF1",
            "ZGlvU3RyZWFtIjkKJEdldEluYm91bmRBdWRpb1N0cmVhbUFjdGl2aXR5UmVx",
            "dWVzdBIRCgl1c2VyX2RhdGEYASABKAUisQEKJkdldEluYm91bmRBdWRpb1N0",
            "cmVhbXNBY3Rpdml0eVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIzCg5y",
            "ZW1vdGVfYWRkcmVzcxgCIAEoCzIbLmF1ZGlvX3dvcmtlci5SZW1vdGVBZGRy",
            "ZXNzEj8KBnN0YXR1cxgDIAEoDjIvLmF1ZGlvX3dvcmtlci5JbmJvdW5kQXVk",
            "aW9TdHJlYW1zQWN0aXZpdHlTdGF0dXMqdAohSW5ib3VuZEF1ZGlvU3RyZWFt",
            "c0FjdGl2aXR5U3RhdHVzEicKI0lOQk9VTkRfQVVESU9fU1RSRUFNX0FDVElW",
            "SVRZX0FMSVZFEAASJgoiSU5CT1VORF9BVURJT19TVFJFQU1fQUNUSVZJVFlf",
            "REVBRBABMpQEChRJbmJvdW5kU3RyZWFtU2VydmljZRJ6ChZBZGRJbmJvdW5k",
            "QXVkaW9TdHJlYW1zEisuYXVkaW9fd29ya2VyLkFkZEluYm91bmRBdWRpb1N0",
            "cmVhbXNSZXF1ZXN0GiwuYXVkaW9fd29ya2VyLkFkZEluYm91bmRBdWRpb1N0",
            "cmVhbXNSZXNwb25zZSIF6uAYAQMSggEKGFJlbW92ZUluYm91bmRBdWRpb1N0",
            "cmVhbRIuLmF1ZGlvX3dvcmtlci5SZW1vdmVJbmJvdW5kQXVkaW9TdHJlYW1z",
            "UmVxdWVzdBovLmF1ZGlvX3dvcmtlci5SZW1vdmVJbmJvdW5kQXVkaW9TdHJl",
            "YW1zUmVzcG9uc2UiBergGAEDEmUKFkdldEluYm91bmRBdWRpb1N0cmVhbXMS",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkaLC5hdWRpb193b3JrZXIuR2V0SW5i",
            "b3VuZEF1ZGlvU3RyZWFtc1Jlc3BvbnNlIgXq4BgBARKTAQoeR2V0SW5ib3Vu",
            "ZEF1ZGlvU3RyZWFtc0FjdGl2aXR5EjIuYXVkaW9fd29ya2VyLkdldEluYm91",
            "bmRBdWRpb1N0cmVhbUFjdGl2aXR5UmVxdWVzdBo0LmF1ZGlvX3dvcmtlci5H",
            "ZXRJbmJvdW5kQXVkaW9TdHJlYW1zQWN0aXZpdHlSZXNwb25zZSIF6uAYAQEw",
            "AUIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and links them against the dependency descriptors for
      // Empty, Shared and Permissions. Reading each dependency's Descriptor property makes sure
      // that class has finished initializing first. The outer type info lists the one top-level
      // enum, passes null for extensions, and gives eight message entries. Those entries must
      // match the message order inside the descriptor bytes, because the runtime pairs them by
      // position. Each entry's name array maps fields, in descriptor order, to the C# properties
      // the reflection API will read. For example, InboundAudioStream lists 16 properties, from
      // SessionId through Activators. The four trailing nulls on each message entry mean it
      // declares no oneofs, nested enums, extensions or nested messages. Each message's static
      // Parser is read here too, so it is available as soon as the descriptor exists.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.InboundAudioStreamsActivityStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.InboundAudioStream), global::ValbeLia.Protos.InboundAudioStream.Parser, new[]{ "SessionId", "RemoteAddress", "StreamVersion", "NumberOfChannels", "SampleRate", "Codec", "PacketTime", "PacketTimeCustomMicroseconds", "ChannelLabels", "AudioChannels", "StreamName", "ProvisionedAt", "IntrameshGlobal", "RedundantLeg", "Encryption", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInboundAudioStreamsRequest), global::ValbeLia.Protos.AddInboundAudioStreamsRequest.Parser, new[]{ "UserData", "InboundStreams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInboundAudioStreamsResponse), global::ValbeLia.Protos.AddInboundAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInboundAudioStreamsRequest), global::ValbeLia.Protos.RemoveInboundAudioStreamsRequest.Parser, new[]{ "UserData", "RemoteAddresses" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInboundAudioStreamsResponse), global::ValbeLia.Protos.RemoveInboundAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetInboundAudioStreamsResponse), global::ValbeLia.Protos.GetInboundAudioStreamsResponse.Parser, new[]{ "InboundStreams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetInboundAudioStreamActivityRequest), global::ValbeLia.Protos.GetInboundAudioStreamActivityRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetInboundAudioStreamsActivityResponse), global::ValbeLia.Protos.GetInboundAudioStreamsActivityResponse.Parser, new[]{ "UserData", "RemoteAddress", "Status" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
