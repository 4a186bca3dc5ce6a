#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from stream_routing.proto</summary>
  public static partial class StreamRoutingReflection {

    #region Descriptor
    /// <summary>File descriptor for stream_routing.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field that the static constructor sets. The runtime completes the type
      // initializer before any static member is read, so a caller never sees the field unassigned.
      // If initialization threw, every read raises TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only once, in the static constructor below, and read only through Descriptor.
    /// Nothing else in this class assigns it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once, under its own lock, so concurrent first accesses from
    /// several threads are safe to race. If any step throws, such as decoding or descriptor
    /// construction, the whole class becomes unusable for the life of the process. Every later
    /// access then throws TypeInitializationException.
    /// </summary>
    static StreamRoutingReflection() {
      // string.Concat joins the pieces before decoding, so splitting the payload across lines does
      // not change the bytes. Convert.FromBase64String throws FormatException if the joined text
      // is not valid Base64. Any hand edit to a piece changes the serialized descriptor, which
      // must stay consistent with the type table below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRzdHJlYW1fcm91dGluZy5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29nbGUv",
            "cHJvdG9idWYvZW1wdHkucHJvdG8aDHNoYXJlZC5wcm90bxoRcGVybWlzc2lv",
            "bnMucHJvdG8isgIKDkluY29taW5nU3RyZWFtEhEKCXN0cmVhbV9pZBgBIAEo",
            "DRIzCg5zb3VyY2VfYWRkcmVzcxgCIAEoCzIbLmF1ZGlvX3dvcmtlci5SZW1v",
            "dGVBZGRyZXNzEhoKEm51bWJlcl9vZl9jaGFubmVscxgDIAEoBRITCgtzYW1w",
            "bGVfcmF0ZRgEIAEoBRIiCgVjb2RlYxgFIAEoDjITLmF1ZGlvX3dvcmtlci5D",
            "b2RlYxItCgtwYWNrZXRfdGltZRgGIAEoDjIYLmF1ZGlvX3dvcmtlci5QYWNr",
            "ZXRUaW1lEhMKC3N0cmVhbV9uYW1lGAcgASgJEhYKDmNoYW5uZWxfbGFiZWxz",
            "GAggAygJEicKH3BhY2tldF90aW1lX2N1c3RvbV9taWNyb3NlY29uZHMYCSAB",
            "KA0i0gIKDk91dGdvaW5nU3RyZWFtEhEKCXN0cmVhbV9pZBgBIAEoDRI6ChVk",
            "ZXN0aW5hdGlvbl9hZGRyZXNzZXMYAiADKAsyGy5hdWRpb193b3JrZXIuUmVt",
            "b3RlQWRkcmVzcxIaChJudW1iZXJfb2ZfY2hhbm5lbHMYAyABKAUSEwoLc2Ft",
            "cGxlX3JhdGUYBCABKAUSIgoFY29kZWMYBSABKA4yEy5hdWRpb193b3JrZXIu",
            "Q29kZWMSLQoLcGFja2V0X3RpbWUYBiABKA4yGC5hdWRpb193b3JrZXIuUGFj",
            "a2V0VGltZRIXCg9zZXNzaW9uX3ZlcnNpb24YByABKA0SEwoLc3RyZWFtX25h",
            "bWUYCCABKAkSFgoOY2hhbm5lbF9sYWJlbHMYCSADKAkSJwofcGFja2V0X3Rp",
            "bWVfY3VzdG9tX21pY3Jvc2Vjb25kcxgKIAEoDSKcAQoUU3RyZWFtQ2hhbm5l",
            "bE1hcHBpbmcSGgoSaW5jb21pbmdfc3RyZWFtX2lkGAEgASgNEh4KFmluY29t",
            "aW5nX2NoYW5uZWxfaW5kZXgYAiABKAUSGgoSb3V0Z29pbmdfc3RyZWFtX2lk",
            "GAMgASgNEh4KFm91dGdvaW5nX2NoYW5uZWxfaW5kZXgYBCABKAUSDAoEZ2Fp",
            "bhgFIAEoAiJdChlBZGRJbmNvbWluZ1N0cmVhbXNSZXF1ZXN0EhEKCXVzZXJf",
            "ZGF0YRgBIAEoBRItCgdzdHJlYW1zGAIgAygLMhwuYXVkaW9fd29ya2VyLklu",
            "Y29taW5nU3RyZWFtImAKGkFkZEluY29taW5nU3RyZWFtc1Jlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5hdWRpb193b3Jr",
            "ZXIuQXVkaW9BY3Rpb25TdGF0dXMiRQocUmVtb3ZlSW5jb21pbmdTdHJlYW1z",
            "UmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSEgoKc3RyZWFtX2lkcxgCIAMo",
            "DSJjCh1SZW1vdmVJbmNvbWluZ1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2Rh",
            "dGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlv",
            "QWN0aW9uU3RhdHVzIksKGkdldEluY29taW5nU3RyZWFtc1Jlc3BvbnNlEi0K",
            "B3N0cmVhbXMYASADKAsyHC5hdWRpb193b3JrZXIuSW5jb21pbmdTdHJlYW0i",
            "XQoZQWRkT3V0Z29pbmdTdHJlYW1zUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLQoHc3RyZWFtcxgCIAMoCzIcLmF1ZGlvX3dvcmtlci5PdXRnb2luZ1N0",
            "cmVhbSJgChpBZGRPdXRnb2luZ1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2Rh",
            "dGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlv",
            "QWN0aW9uU3RhdHVzIkUKHFJlbW92ZU91dGdvaW5nU3RyZWFtc1JlcXVlc3QS",
            "EQoJdXNlcl9kYXRhGAEgASgFEhIKCnN0cmVhbV9pZHMYAiADKA0iYwodUmVt",
            "b3ZlT3V0Z29pbmdTdHJlYW1zUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgF",
            "Ei8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0",
            "YXR1cyJLChpHZXRPdXRnb2luZ1N0cmVhbXNSZXNwb25zZRItCgdzdHJlYW1z",
            "GAEgAygLMhwuYXVkaW9fd29ya2VyLk91dGdvaW5nU3RyZWFtImgKHUNvbmZp",
            "Z3VyZVN0cmVhbVJvdXRpbmdSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRI0",
            "CghtYXBwaW5ncxgCIAMoCzIiLmF1ZGlvX3dvcmtlci5TdHJlYW1DaGFubmVs",
            "TWFwcGluZyJkCh5Db25maWd1cmVTdHJlYW1Sb3V0aW5nUmVzcG9uc2USEQoJ",
            "dXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtl",
            "ci5BdWRpb0FjdGlvblN0YXR1cyJIChdHZXRTdHJlYW1Sb3V0aW5nUmVxdWVz",
            "dBIRCgl1c2VyX2RhdGEYASABKAUSGgoSb3V0Z29pbmdfc3RyZWFtX2lkGAIg",
            "ASgNImMKGEdldFN0cmVhbVJvdXRpbmdSZXNwb25zZRIRCgl1c2VyX2RhdGEY",
            "ASABKAUSNAoIbWFwcGluZ3MYAiADKAsyIi5hdWRpb193b3JrZXIuU3RyZWFt",
            "Q2hhbm5lbE1hcHBpbmcyjAcKFFN0cmVhbVJvdXRpbmdTZXJ2aWNlEm4KEkFk",
            "ZEluY29taW5nU3RyZWFtcxInLmF1ZGlvX3dvcmtlci5BZGRJbmNvbWluZ1N0",
            "cmVhbXNSZXF1ZXN0GiguYXVkaW9fd29ya2VyLkFkZEluY29taW5nU3RyZWFt",
            "c1Jlc3BvbnNlIgXq4BgBAxJ3ChVSZW1vdmVJbmNvbWluZ1N0cmVhbXMSKi5h",
            "dWRpb193b3JrZXIuUmVtb3ZlSW5jb21pbmdTdHJlYW1zUmVxdWVzdBorLmF1",
            "ZGlvX3dvcmtlci5SZW1vdmVJbmNvbWluZ1N0cmVhbXNSZXNwb25zZSIF6uAY",
            "AQMSXQoSR2V0SW5jb21pbmdTdHJlYW1zEhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5GiguYXVkaW9fd29ya2VyLkdldEluY29taW5nU3RyZWFtc1Jlc3BvbnNl",
            "IgXq4BgBARJuChJBZGRPdXRnb2luZ1N0cmVhbXMSJy5hdWRpb193b3JrZXIu",
            "QWRkT3V0Z29pbmdTdHJlYW1zUmVxdWVzdBooLmF1ZGlvX3dvcmtlci5BZGRP",
            "dXRnb2luZ1N0cmVhbXNSZXNwb25zZSIF6uAYAQMSdwoVUmVtb3ZlT3V0Z29p",
            "bmdTdHJlYW1zEiouYXVkaW9fd29ya2VyLlJlbW92ZU91dGdvaW5nU3RyZWFt",
            "c1JlcXVlc3QaKy5hdWRpb193b3JrZXIuUmVtb3ZlT3V0Z29pbmdTdHJlYW1z",
            "UmVzcG9uc2UiBergGAEDEl0KEkdldE91dGdvaW5nU3RyZWFtcxIWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRooLmF1ZGlvX3dvcmtlci5HZXRPdXRnb2luZ1N0",
            "cmVhbXNSZXNwb25zZSIF6uAYAQESegoWQ29uZmlndXJlU3RyZWFtUm91dGlu",
            "ZxIrLmF1ZGlvX3dvcmtlci5Db25maWd1cmVTdHJlYW1Sb3V0aW5nUmVxdWVz",
            "dBosLmF1ZGlvX3dvcmtlci5Db25maWd1cmVTdHJlYW1Sb3V0aW5nUmVzcG9u",
            "c2UiBergGAEDEmgKEEdldFN0cmVhbVJvdXRpbmcSJS5hdWRpb193b3JrZXIu",
            "R2V0U3RyZWFtUm91dGluZ1JlcXVlc3QaJi5hdWRpb193b3JrZXIuR2V0U3Ry",
            "ZWFtUm91dGluZ1Jlc3BvbnNlIgXq4BgBAUIgqgIdU2lsdmVyRmlzaHN0aWNr",
            "U2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      // Reading each dependency's Descriptor runs that class's own initializer first, so the
      // Empty, Shared and Permissions descriptors exist before this one is built. In the outer
      // info, the first two nulls register no file-level enums or extensions. Its nested array
      // pairs with the descriptor's messages by position, and each property-name array pairs with
      // that message's fields by position; IncomingStream, for example, lists nine names for nine
      // fields. Reordering entries or names would bind properties to the wrong fields. The four
      // trailing nulls on each entry declare no oneofs, nested enums, extensions or nested
      // messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IncomingStream), global::ValbeLia.Protos.IncomingStream.Parser, new[]{ "StreamId", "SourceAddress", "NumberOfChannels", "SampleRate", "Codec", "PacketTime", "StreamName", "ChannelLabels", "PacketTimeCustomMicroseconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutgoingStream), global::ValbeLia.Protos.OutgoingStream.Parser, new[]{ "StreamId", "DestinationAddresses", "NumberOfChannels", "SampleRate", "Codec", "PacketTime", "SessionVersion", "StreamName", "ChannelLabels", "PacketTimeCustomMicroseconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamChannelMapping), global::ValbeLia.Protos.StreamChannelMapping.Parser, new[]{ "IncomingStreamId", "IncomingChannelIndex", "OutgoingStreamId", "OutgoingChannelIndex", "Gain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddIncomingStreamsRequest), global::ValbeLia.Protos.AddIncomingStreamsRequest.Parser, new[]{ "UserData", "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddIncomingStreamsResponse), global::ValbeLia.Protos.AddIncomingStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveIncomingStreamsRequest), global::ValbeLia.Protos.RemoveIncomingStreamsRequest.Parser, new[]{ "UserData", "StreamIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveIncomingStreamsResponse), global::ValbeLia.Protos.RemoveIncomingStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetIncomingStreamsResponse), global::ValbeLia.Protos.GetIncomingStreamsResponse.Parser, new[]{ "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddOutgoingStreamsRequest), global::ValbeLia.Protos.AddOutgoingStreamsRequest.Parser, new[]{ "UserData", "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddOutgoingStreamsResponse), global::ValbeLia.Protos.AddOutgoingStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutgoingStreamsRequest), global::ValbeLia.Protos.RemoveOutgoingStreamsRequest.Parser, new[]{ "UserData", "StreamIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutgoingStreamsResponse), global::ValbeLia.Protos.RemoveOutgoingStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutgoingStreamsResponse), global::ValbeLia.Protos.GetOutgoingStreamsResponse.Parser, new[]{ "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConfigureStreamRoutingRequest), global::ValbeLia.Protos.ConfigureStreamRoutingRequest.Parser, new[]{ "UserData", "Mappings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConfigureStreamRoutingResponse), global::ValbeLia.Protos.ConfigureStreamRoutingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetStreamRoutingRequest), global::ValbeLia.Protos.GetStreamRoutingRequest.Parser, new[]{ "UserData", "OutgoingStreamId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetStreamRoutingResponse), global::ValbeLia.Protos.GetStreamRoutingResponse.Parser, new[]{ "UserData", "Mappings" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
