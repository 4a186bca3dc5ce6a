#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from scheduler.proto</summary>
  public static class SchedulerReflection {

    #region Descriptor
    /// <summary>File descriptor for scheduler.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached descriptor. Reaching this getter makes the runtime finish the static
      // constructor first, so callers never see the field unassigned unless the constructor threw.
      // If it did, every access, this one included, raises TypeInitializationException wrapping
      // the original failure, because the runtime never retries a failed type initializer.
      get { return descriptor; }
    }
    /// <summary>
    /// Holds the single FileDescriptor for this schema. Only the static constructor below assigns
    /// it, and the getter above is its only reader here. It therefore behaves as a write-once value
    /// even though it is not marked readonly.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor once per application domain and blocks other threads that
    /// touch the class until it completes, so the one-time build needs no locks. The steps must
    /// stay in this order. The bytes are decoded first. The dependency descriptors are then read,
    /// which runs the static constructors of those classes. This ensures the shared and permissions
    /// schemas exist before this schema refers to them.
    /// </summary>
    static SchedulerReflection() {
      // string.Concat joins the literal pieces into one Base64 text, and Convert.FromBase64String
      // turns each group of four characters into three bytes. The trailing == padding makes the
      // final group yield a single byte. The result is the serialized schema that
      // FromGeneratedCode parses. Changing even one character changes the bytes, and malformed
      // Base64 throws FormatException here, failing the whole type initializer.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9zY2hlZHVsZXIucHJvdG8SDGF1ZGlvX3dvcmtlchoMc2hhcmVkLnByb3Rv",
            "GhFwZXJtaXNzaW9ucy5wcm90byLbAQoRRXZlbnRTdHJlYW1Gb3JtYXQSGgoS",
            "bnVtYmVyX29mX2NoYW5uZWxzGAEgASgFEhMKC3NhbXBsZV9yYXRlGAIgASgF",
            "EiIKBWNvZGVjGAMgASgOMhMuYXVkaW9fd29ya2VyLkNvZGVjEi0KC3BhY2tl",
            "dF90aW1lGAQgASgOMhguYXVkaW9fd29ya2VyLlBhY2tldFRpbWUSJwofcGFj",
            "a2V0X3RpbWVfY3VzdG9tX21pY3Jvc2Vjb25kcxgFIAEoDUoECAYQB1ITaml0",
            "dGVyX21pbGxpc2Vjb25kcyLbAQoNRXZlbnRQZWVyTGluaxIQCghwZWVyX2tl",
            "eRgBIAEoCRISCgpwZWVyX2xhYmVsGAIgASgJEhoKEnNlbmRfdG9faXBfYWRk",
            "cmVzcxgDIAEoCRIUCgxzZW5kX3RvX3BvcnQYBCABKAUSEwoLbGlzdGVuX3Bv",
            "cnQYBSABKAUSIAoYZXhwZWN0X3NvdXJjZV9pcF9hZGRyZXNzGAYgASgJEjsK",
            "EnRyYW5zcG9ydF9wcm90b2NvbBgHIAEoDjIfLmF1ZGlvX3dvcmtlci5UcmFu",
            "c3BvcnRQcm90b2NvbCKjAQoURXZlbnRSZXNvdXJjZUJpbmRpbmcSFAoMcmVz",
            "b3VyY2Vfa2V5GAEgASgJEg0KBWxhYmVsGAIgASgJEisKB2NoYW5uZWwYAyAB",
            "KAsyGi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVsEg8KB2luYm91bmQYBCAB",
            "KAgSEAoIb3V0Ym91bmQYBSABKAgSFgoOZXhjbHVzaW9uX2tleXMYBiADKAki",
            "jwIKDkV2ZW50UGFydHlMaW5lEhYKDnBhcnR5X2xpbmVfa2V5GAEgASgJEg0K",
            "BWxhYmVsGAIgASgJEgwKBHBhZ2UYAyABKAkSEgoKY2F0ZWdvcmllcxgEIAMo",
            "CRIqCgVwZWVycxgFIAMoCzIbLmF1ZGlvX3dvcmtlci5FdmVudFBlZXJMaW5r",
            "Ei8KBmZvcm1hdBgGIAEoCzIfLmF1ZGlvX3dvcmtlci5FdmVudFN0cmVhbUZv",
            "cm1hdBI1CglyZXNvdXJjZXMYByADKAsyIi5hdWRpb193b3JrZXIuRXZlbnRS",
            "ZXNvdXJjZUJpbmRpbmcSEAoIcm9sZV9pZHMYCCADKA0SDgoGaGlkZGVuGAkg",
            "ASgIIocBChRSZXNvdXJjZUF0dGFjaFN0YXR1cxIWCg5wYXJ0eV9saW5lX2tl",
            "eRgBIAEoCRIUCgxyZXNvdXJjZV9rZXkYAiABKAkSMAoFc3RhdGUYAyABKA4y",
            "IS5hdWRpb193b3JrZXIuUmVzb3VyY2VBdHRhY2hTdGF0ZRIPCgdtZXNzYWdl",
            "GAQgASgJIvIBChNQcmVwYXJlRXZlbnRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgB",
            "IAEoBRIQCghldmVudF9pZBgCIAEoCRISCgpldmVudF9uYW1lGAMgASgJEhgK",
            "EGFkbWluX25vd191dGNfbXMYBCABKAMSFAoMc3RhcnRfdXRjX21zGAUgASgD",
            "Eh4KFnRvdGFsX2R1cmF0aW9uX3NlY29uZHMYBiABKAMSMQoLcGFydHlfbGlu",
            "ZXMYByADKAsyHC5hdWRpb193b3JrZXIuRXZlbnRQYXJ0eUxpbmUSHwoXYXVk",
            "aW9faW50ZXJmYWNlX2FkZHJlc3MYCCABKAkibwoUTWF0ZXJpYWxpemVkUGVl",
            "ckxpbmsSEAoIcGVlcl9rZXkYASABKAkSIQoZaW5ib3VuZF9zdHJlYW1fc2Vz",
            "c2lvbl9pZBgCIAEoDRIiChpvdXRib3VuZF9zdHJlYW1fc2Vzc2lvbl9pZBgD",
            "IAEoDSJ5ChVNYXRlcmlhbGl6ZWRQYXJ0eUxpbmUSFgoOcGFydHlfbGluZV9r",
            "ZXkYASABKAkSFQoNcGFydHlfbGluZV9pZBgCIAEoDRIxCgVwZWVycxgDIAMo",
            "CzIiLmF1ZGlvX3dvcmtlci5NYXRlcmlhbGl6ZWRQZWVyTGluayLfAgoUUHJl",
            "cGFyZUV2ZW50UmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1",
            "cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5FdmVudEFjdGlvblN0YXR1cxIPCgdt",
            "ZXNzYWdlGAMgASgJEicKBXN0YXRlGAQgASgOMhguYXVkaW9fd29ya2VyLkV2",
            "ZW50U3RhdGUSFwoPY2xvY2tfb2Zmc2V0X21zGAUgASgDEh8KF2VmZmVjdGl2",
            "ZV9zdGFydF91bml4X21zGAYgASgDEh0KFWVmZmVjdGl2ZV9lbmRfdW5peF9t",
            "cxgHIAEoAxI5CgxtYXRlcmlhbGl6ZWQYCCADKAsyIy5hdWRpb193b3JrZXIu",
            "TWF0ZXJpYWxpemVkUGFydHlMaW5lEjUKCXJlc291cmNlcxgJIAMoCzIiLmF1",
            "ZGlvX3dvcmtlci5SZXNvdXJjZUF0dGFjaFN0YXR1cyKJAQoSRXh0ZW5kRXZl",
            "bnRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIQCghldmVudF9pZBgCIAEo",
            "CRIYChBhZG1pbl9ub3dfdXRjX21zGAMgASgDEhQKDHN0YXJ0X3V0Y19tcxgE",
            "IAEoAxIeChZ0b3RhbF9kdXJhdGlvbl9zZWNvbmRzGAUgASgDIuwBChNFeHRl",
            "bmRFdmVudFJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMY",
            "AiABKA4yHy5hdWRpb193b3JrZXIuRXZlbnRBY3Rpb25TdGF0dXMSDwoHbWVz",
            "c2FnZRgDIAEoCRInCgVzdGF0ZRgEIAEoDjIYLmF1ZGlvX3dvcmtlci5FdmVu",
            "dFN0YXRlEhcKD2Nsb2NrX29mZnNldF9tcxgFIAEoAxIfChdlZmZlY3RpdmVf",
            "c3RhcnRfdW5peF9tcxgGIAEoAxIdChVlZmZlY3RpdmVfZW5kX3VuaXhfbXMY",
            "ByABKAMiOQoSQ2FuY2VsRXZlbnRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEo",
            "BRIQCghldmVudF9pZBgCIAEoCSJqChNDYW5jZWxFdmVudFJlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiABKA4yHy5hdWRpb193b3Jr",
            "ZXIuRXZlbnRBY3Rpb25TdGF0dXMSDwoHbWVzc2FnZRgDIAEoCSI6ChJRdWVy",
            "eUV2ZW50c1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhEKCWV2ZW50X2lk",
            "cxgCIAMoCSL1AwoPRXZlbnRTdGF0dXNJbmZvEhAKCGV2ZW50X2lkGAEgASgJ",
            "EhIKCmV2ZW50X25hbWUYAiABKAkSJwoFc3RhdGUYAyABKA4yGC5hdWRpb193",
            "b3JrZXIuRXZlbnRTdGF0ZRIUCgxzdGFydF91dGNfbXMYBCABKAMSHgoWdG90",
            "YWxfZHVyYXRpb25fc2Vjb25kcxgFIAEoAxIXCg9jbG9ja19vZmZzZXRfbXMY",
            "BiABKAMSHwoXZWZmZWN0aXZlX3N0YXJ0X3VuaXhfbXMYByABKAMSHQoVZWZm",
            "ZWN0aXZlX2VuZF91bml4X21zGAggASgDEhsKE3ByZXBhcmVkX2F0X3VuaXhf",
            "bXMYCSABKAMSFQoNcmVzdGFydF9jb3VudBgKIAEoBRIVCg1sb2FkX2F0dGVt",
            "cHRzGAsgASgFEhsKE2NyYXNoZWRfZHVyaW5nX2xvYWQYDCABKAgSFgoOZmFp",
            "bHVyZV9yZWFzb24YDSABKAkSOQoMbWF0ZXJpYWxpemVkGA4gAygLMiMuYXVk",
            "aW9fd29ya2VyLk1hdGVyaWFsaXplZFBhcnR5TGluZRI1CglyZXNvdXJjZXMY",
            "DyADKAsyIi5hdWRpb193b3JrZXIuUmVzb3VyY2VBdHRhY2hTdGF0dXMSEgoK",
            "cGFuZWxfcGFnZRgQIAEoCSJxChNRdWVyeUV2ZW50c1Jlc3BvbnNlEhEKCXVz",
            "ZXJfZGF0YRgBIAEoBRItCgZldmVudHMYAiADKAsyHS5hdWRpb193b3JrZXIu",
            "RXZlbnRTdGF0dXNJbmZvEhgKEGNvcmVfbm93X3VuaXhfbXMYAyABKAMiaAoX",
            "RXZlbnRQYXJ0eUxpbmVSZXNvdXJjZXMSFgoOcGFydHlfbGluZV9rZXkYASAB",
            "KAkSNQoJcmVzb3VyY2VzGAIgAygLMiIuYXVkaW9fd29ya2VyLkV2ZW50UmVz",
            "b3VyY2VCaW5kaW5nInsKGFNldEV2ZW50UmVzb3VyY2VzUmVxdWVzdBIRCgl1",
            "c2VyX2RhdGEYASABKAUSEAoIZXZlbnRfaWQYAiABKAkSOgoLcGFydHlfbGlu",
            "ZXMYAyADKAsyJS5hdWRpb193b3JrZXIuRXZlbnRQYXJ0eUxpbmVSZXNvdXJj",
            "ZXMipwEKGVNldEV2ZW50UmVzb3VyY2VzUmVzcG9uc2USEQoJdXNlcl9kYXRh",
            "GAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5FdmVudEFj",
            "dGlvblN0YXR1cxIPCgdtZXNzYWdlGAMgASgJEjUKCXJlc291cmNlcxgEIAMo",
            "CzIiLmF1ZGlvX3dvcmtlci5SZXNvdXJjZUF0dGFjaFN0YXR1cyqCAgoRRXZl",
            "bnRBY3Rpb25TdGF0dXMSHwobRVZFTlRfQUNUSU9OX1NUQVRVU19VTktOT1dO",
            "EAASHwobRVZFTlRfQUNUSU9OX1NUQVRVU19TVUNDRVNTEAESHAoYRVZFTlRf",
            "QUNUSU9OX1NUQVRVU19GQUlMEAISHwobRVZFTlRfQUNUSU9OX1NUQVRVU19J",
            "TlZBTElEEAMSHwobRVZFTlRfQUNUSU9OX1NUQVRVU19FWFBJUkVEEAQSJQoh",
            "RVZFTlRfQUNUSU9OX1NUQVRVU19VTktOT1dOX0VWRU5UEAUSJAogRVZFTlRf",
            "QUNUSU9OX1NUQVRVU19OT1RfTElDRU5TRUQQBiqHAQoKRXZlbnRTdGF0ZRIX",
            "ChNFVkVOVF9TVEFURV9VTktOT1dOEAASGQoVRVZFTlRfU1RBVEVfU0NIRURV",
            "TEVEEAESFgoSRVZFTlRfU1RBVEVfTE9BREVEEAISFQoRRVZFTlRfU1RBVEVf",
            "RU5ERUQQAxIWChJFVkVOVF9TVEFURV9GQUlMRUQQBCrEAQoTUmVzb3VyY2VB",
            "dHRhY2hTdGF0ZRIhCh1SRVNPVVJDRV9BVFRBQ0hfU1RBVEVfVU5LTk9XThAA",
            "EiEKHVJFU09VUkNFX0FUVEFDSF9TVEFURV9QRU5ESU5HEAESIgoeUkVTT1VS",
            "Q0VfQVRUQUNIX1NUQVRFX0FUVEFDSEVEEAISIQodUkVTT1VSQ0VfQVRUQUNI",
            "X1NUQVRFX01JU1NJTkcQAxIgChxSRVNPVVJDRV9BVFRBQ0hfU1RBVEVfRkFJ",
            "TEVEEAQy7gMKEFNjaGVkdWxlclNlcnZpY2USXAoMUHJlcGFyZUV2ZW50EiEu",
            "YXVkaW9fd29ya2VyLlByZXBhcmVFdmVudFJlcXVlc3QaIi5hdWRpb193b3Jr",
            "ZXIuUHJlcGFyZUV2ZW50UmVzcG9uc2UiBergGAEDElkKC0V4dGVuZEV2ZW50",
            "EiAuYXVkaW9fd29ya2VyLkV4dGVuZEV2ZW50UmVxdWVzdBohLmF1ZGlvX3dv",
            "cmtlci5FeHRlbmRFdmVudFJlc3BvbnNlIgXq4BgBAxJZCgtDYW5jZWxFdmVu",
            "dBIgLmF1ZGlvX3dvcmtlci5DYW5jZWxFdmVudFJlcXVlc3QaIS5hdWRpb193",
            "b3JrZXIuQ2FuY2VsRXZlbnRSZXNwb25zZSIF6uAYAQMSWQoLUXVlcnlFdmVu",
            "dHMSIC5hdWRpb193b3JrZXIuUXVlcnlFdmVudHNSZXF1ZXN0GiEuYXVkaW9f",
            "d29ya2VyLlF1ZXJ5RXZlbnRzUmVzcG9uc2UiBergGAEBEmsKEVNldEV2ZW50",
            "UmVzb3VyY2VzEiYuYXVkaW9fd29ya2VyLlNldEV2ZW50UmVzb3VyY2VzUmVx",
            "dWVzdBonLmF1ZGlvX3dvcmtlci5TZXRFdmVudFJlc291cmNlc1Jlc3BvbnNl",
            "IgXq4BgBA0IgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3NiBnBy",
            "b3RvMw=="));
      // FromGeneratedCode pairs the CLR type table with the descriptor's enums and messages by
      // position. The three enum types and nineteen message entries must therefore keep the order
      // the schema declares, and each property-name array must list properties in field order. For
      // example, the first message entry names five properties, NumberOfChannels through
      // PacketTimeCustomMicroseconds. The four trailing nulls in each entry mean no oneofs, nested
      // enums, extensions or nested messages, and the null after the enum array means no
      // file-level extensions are registered.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.EventActionStatus), typeof(global::ValbeLia.Protos.EventState), typeof(global::ValbeLia.Protos.ResourceAttachState), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventStreamFormat), global::ValbeLia.Protos.EventStreamFormat.Parser, new[]{ "NumberOfChannels", "SampleRate", "Codec", "PacketTime", "PacketTimeCustomMicroseconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventPeerLink), global::ValbeLia.Protos.EventPeerLink.Parser, new[]{ "PeerKey", "PeerLabel", "SendToIpAddress", "SendToPort", "ListenPort", "ExpectSourceIpAddress", "TransportProtocol" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventResourceBinding), global::ValbeLia.Protos.EventResourceBinding.Parser, new[]{ "ResourceKey", "Label", "Channel", "Inbound", "Outbound", "ExclusionKeys" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventPartyLine), global::ValbeLia.Protos.EventPartyLine.Parser, new[]{ "PartyLineKey", "Label", "Page", "Categories", "Peers", "Format", "Resources", "RoleIds", "Hidden" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResourceAttachStatus), global::ValbeLia.Protos.ResourceAttachStatus.Parser, new[]{ "PartyLineKey", "ResourceKey", "State", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PrepareEventRequest), global::ValbeLia.Protos.PrepareEventRequest.Parser, new[]{ "UserData", "EventId", "EventName", "AdminNowUtcMs", "StartUtcMs", "TotalDurationSeconds", "PartyLines", "AudioInterfaceAddress" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MaterializedPeerLink), global::ValbeLia.Protos.MaterializedPeerLink.Parser, new[]{ "PeerKey", "InboundStreamSessionId", "OutboundStreamSessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MaterializedPartyLine), global::ValbeLia.Protos.MaterializedPartyLine.Parser, new[]{ "PartyLineKey", "PartyLineId", "Peers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PrepareEventResponse), global::ValbeLia.Protos.PrepareEventResponse.Parser, new[]{ "UserData", "Status", "Message", "State", "ClockOffsetMs", "EffectiveStartUnixMs", "EffectiveEndUnixMs", "Materialized", "Resources" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ExtendEventRequest), global::ValbeLia.Protos.ExtendEventRequest.Parser, new[]{ "UserData", "EventId", "AdminNowUtcMs", "StartUtcMs", "TotalDurationSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ExtendEventResponse), global::ValbeLia.Protos.ExtendEventResponse.Parser, new[]{ "UserData", "Status", "Message", "State", "ClockOffsetMs", "EffectiveStartUnixMs", "EffectiveEndUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CancelEventRequest), global::ValbeLia.Protos.CancelEventRequest.Parser, new[]{ "UserData", "EventId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CancelEventResponse), global::ValbeLia.Protos.CancelEventResponse.Parser, new[]{ "UserData", "Status", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.QueryEventsRequest), global::ValbeLia.Protos.QueryEventsRequest.Parser, new[]{ "UserData", "EventIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventStatusInfo), global::ValbeLia.Protos.EventStatusInfo.Parser, new[]{ "EventId", "EventName", "State", "StartUtcMs", "TotalDurationSeconds", "ClockOffsetMs", "EffectiveStartUnixMs", "EffectiveEndUnixMs", "PreparedAtUnixMs", "RestartCount", "LoadAttempts", "CrashedDuringLoad", "FailureReason", "Materialized", "Resources", "PanelPage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.QueryEventsResponse), global::ValbeLia.Protos.QueryEventsResponse.Parser, new[]{ "UserData", "Events", "CoreNowUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventPartyLineResources), global::ValbeLia.Protos.EventPartyLineResources.Parser, new[]{ "PartyLineKey", "Resources" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetEventResourcesRequest), global::ValbeLia.Protos.SetEventResourcesRequest.Parser, new[]{ "UserData", "EventId", "PartyLines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetEventResourcesResponse), global::ValbeLia.Protos.SetEventResourcesResponse.Parser, new[]{ "UserData", "Status", "Message", "Resources" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
