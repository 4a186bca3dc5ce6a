#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from partyline.proto</summary>
  public static class PartylineReflection {
    #region Descriptor
    /// <summary>File descriptor for partyline.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached descriptor without further work. The language runs the static
      // constructor before this getter's first read, so callers see a fully built descriptor. If
      // that constructor threw, every later access throws TypeInitializationException instead of
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only once, at the end of the static constructor, and read-only after that. Keeping
    /// it static means the Base64 decode and the descriptor build happen once per application
    /// domain, however many messages or callers read Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, in a thread-safe way, before the first access to any static
    /// member. So concurrent first readers of Descriptor all wait for the same initialization and
    /// do not race to build duplicates. The steps have a fixed order: decode the bytes first, then
    /// build the descriptor from them.
    /// </summary>
    static PartylineReflection() {
      // The concatenated chunks form one Base64 string that encodes a serialized file descriptor.
      // Splitting it across lines only keeps each literal short; the pieces must stay byte-exact
      // and in order. A changed character can make FromBase64String throw FormatException, for
      // example on an invalid character or on a total length that isn't a multiple of four. A
      // change can also decode to bytes that no longer match the type lists below. Any schema
      // change therefore means regenerating the whole literal together with the CLR type
      // information that follows it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9wYXJ0eWxpbmUucHJvdG8SDGF1ZGlvX3dvcmtlchoMc2hhcmVkLnByb3Rv",
            "GhFwZXJtaXNzaW9ucy5wcm90bxoUc3BlZWNoX3RvX3RleHQucHJvdG8i1wIK",
            "CVBhcnR5TGluZRIVCg1wYXJ0eV9saW5lX2lkGAEgASgNEhcKD3BhcnR5X2xp",
            "bmVfbmFtZRgCIAEoCRI0CglsaXN0ZW5lcnMYAyADKAsyIS5hdWRpb193b3Jr",
            "ZXIuTGFiZWxlZEF1ZGlvQ2hhbm5lbBIyCgd0YWxrZXJzGAQgAygLMiEuYXVk",
            "aW9fd29ya2VyLkxhYmVsZWRBdWRpb0NoYW5uZWwSEgoKY2F0ZWdvcmllcxgF",
            "IAMoCRIMCgRwYWdlGAYgASgJEhgKEGludHJhbWVzaF9nbG9iYWwYByABKAgS",
            "OwoNdHJhbnNjcmlwdGlvbhgIIAEoCzIkLmF1ZGlvX3dvcmtlci5QYXJ0eUxp",
            "bmVUcmFuc2NyaXB0aW9uEjEKCmFjdGl2YXRvcnMYCiADKAsyHS5hdWRpb193",
            "b3JrZXIuU3RyZWFtQWN0aXZhdG9ySgQICRAKIsoCChZQYXJ0eUxpbmVUcmFu",
            "c2NyaXB0aW9uEg8KB2VuYWJsZWQYASABKAgSEAoIbW9kZWxfaWQYAiABKAkS",
            "EAoIbGFuZ3VhZ2UYAyABKAkSJgoDdmFkGAQgASgLMhkuYXVkaW9fd29ya2Vy",
            "LlZhZFNldHRpbmdzEhQKDHNhdmVfdG9fZGlzaxgFIAEoCBIzCgdmb3JtYXRz",
            "GAYgAygOMiIuYXVkaW9fd29ya2VyLlRyYW5zY3JpcHRGaWxlRm9ybWF0EhYK",
            "DnJldGVudGlvbl9kYXlzGAcgASgFEhAKCGhvdHdvcmRzGAggAygJEhYKDm1p",
            "bl9jb25maWRlbmNlGAkgASgCEhcKD3BhcnRpYWxfcmVzdWx0cxgKIAEoCBIc",
            "ChRwdW5jdHVhdGlvbl9tb2RlbF9pZBgLIAEoCRIPCgd0aHJlYWRzGAwgASgF",
            "Ir8BChxQYXJ0eUxpbmVUcmFuc2NyaXB0aW9uU3RhdHVzEhUKDXBhcnR5X2xp",
            "bmVfaWQYASABKA0SOAoFc3RhdGUYAiABKA4yKS5hdWRpb193b3JrZXIuUGFy",
            "dHlMaW5lVHJhbnNjcmlwdGlvblN0YXRlEg0KBWVycm9yGAMgASgJEhYKDmFj",
            "dGl2ZV90YWxrZXJzGAQgASgFEhYKDmZhbGxpbmdfYmVoaW5kGAUgASgIEg8K",
            "B2NvcmVfaWQYBiABKAUiwwEKGlBhcnR5TGluZVRyYW5zY3JpcHRTZWdtZW50",
            "EhUKDXBhcnR5X2xpbmVfaWQYASABKA0SFwoPc3BlYWtlcl9jb3JlX2lkGAIg",
            "ASgFEg8KB3NwZWFrZXIYAyABKAkSMgoOdGFsa2VyX2NoYW5uZWwYBCABKAsy",
            "Gi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVsEjAKB3NlZ21lbnQYBSABKAsy",
            "Hy5hdWRpb193b3JrZXIuVHJhbnNjcmlwdFNlZ21lbnQingEKGFBhcnR5TGlu",
            "ZVRyYW5zY3JpcHRFdmVudBI7CgdzZWdtZW50GAEgASgLMiguYXVkaW9fd29y",
            "a2VyLlBhcnR5TGluZVRyYW5zY3JpcHRTZWdtZW50SAASPAoGc3RhdHVzGAIg",
            "ASgLMiouYXVkaW9fd29ya2VyLlBhcnR5TGluZVRyYW5zY3JpcHRpb25TdGF0",
            "dXNIAEIHCgVldmVudCJuCiFTdHJlYW1QYXJ0eUxpbmVUcmFuc2NyaXB0c1Jl",
            "cXVlc3QSFgoOcGFydHlfbGluZV9pZHMYASADKA0SGAoQaW5jbHVkZV9wYXJ0",
            "aWFscxgCIAEoCBIXCg9iYWNrbG9nX3NlY29uZHMYAyABKAUigQEKJVN0cmVh",
            "bVBlZXJQYXJ0eUxpbmVUcmFuc2NyaXB0c1JlcXVlc3QSFAoMbGluZV9jb3Jl",
            "X2lkGAEgASgFEg8KB2xpbmVfaWQYAiABKA0SGAoQaW5jbHVkZV9wYXJ0aWFs",
            "cxgDIAEoCBIXCg9iYWNrbG9nX3NlY29uZHMYBCABKAUiVgoUQWRkUGFydHlM",
            "aW5lc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEisKCnBhcnR5bGluZXMY",
            "AiADKAsyFy5hdWRpb193b3JrZXIuUGFydHlMaW5lIlsKFUFkZFBhcnR5TGlu",
            "ZXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygO",
            "Mh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIkMKF1JlbW92ZVBh",
            "cnR5TGluZXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIVCg1wYXJ0eV9s",
            "aW5lX2lkGAIgAygNIl4KGFJlbW92ZVBhcnR5TGluZXNSZXNwb25zZRIRCgl1",
            "c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2Vy",
            "LkF1ZGlvQWN0aW9uU3RhdHVzIlkKF1VwZGF0ZVBhcnR5TGluZXNSZXF1ZXN0",
            "EhEKCXVzZXJfZGF0YRgBIAEoBRIrCgpwYXJ0eWxpbmVzGAIgAygLMhcuYXVk",
            "aW9fd29ya2VyLlBhcnR5TGluZSJeChhVcGRhdGVQYXJ0eUxpbmVzUmVzcG9u",
            "c2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlv",
            "X3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyI/ChNHZXRQYXJ0eUxpbmVSZXF1",
            "ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIVCg1wYXJ0eV9saW5lX2lkGAIgASgN",
            "IlUKFEdldFBhcnR5TGluZVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIq",
            "CglwYXJ0eWxpbmUYAiABKAsyFy5hdWRpb193b3JrZXIuUGFydHlMaW5lIikK",
            "FEdldFBhcnR5TGluZXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSJXChVH",
            "ZXRQYXJ0eUxpbmVzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEisKCnBh",
            "cnR5bGluZXMYAiADKAsyFy5hdWRpb193b3JrZXIuUGFydHlMaW5lItABChRK",
            "b2luUGFydHlMaW5lUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSFQoNcGFy",
            "dHlfbGluZV9pZBgCIAEoDRIPCgdjb3JlX2lkGAcgASgFEjAKDHRhbGtfY2hh",
            "bm5lbBgEIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWwSMgoObGlz",
            "dGVuX2NoYW5uZWwYBSABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVs",
            "EhcKD2xpc3Rlbl9kYl9sZXZlbBgGIAEoBSJbChVKb2luUGFydHlMaW5lUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyLRAQoVTGVhdmVQYXJ0eUxp",
            "bmVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIVCg1wYXJ0eV9saW5lX2lk",
            "GAIgASgNEg8KB2NvcmVfaWQYByABKAUSMAoMdGFsa19jaGFubmVsGAQgASgL",
            "MhouYXVkaW9fd29ya2VyLkF1ZGlvQ2hhbm5lbBIyCg5saXN0ZW5fY2hhbm5l",
            "bBgFIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWwSFwoPbGlzdGVu",
            "X2RiX2xldmVsGAYgASgFIlwKFkxlYXZlUGFydHlMaW5lUmVzcG9uc2USEQoJ",
            "dXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtl",
            "ci5BdWRpb0FjdGlvblN0YXR1cyJGChpHZXRQYXJ0eUxpbmVNZW1iZXJzUmVx",
            "dWVzdBIRCgl1c2VyX2RhdGEYASABKAUSFQoNcGFydHlfbGluZV9pZBgCIAEo",
            "DSKMAQobR2V0UGFydHlMaW5lTWVtYmVyc1Jlc3BvbnNlEhEKCXVzZXJfZGF0",
            "YRgBIAEoBRItCglsaXN0ZW5lcnMYAiADKAsyGi5hdWRpb193b3JrZXIuQXVk",
            "aW9DaGFubmVsEisKB3RhbGtlcnMYAyADKAsyGi5hdWRpb193b3JrZXIuQXVk",
            "aW9DaGFubmVsIooBChVQYXJ0eUxpbmVNZW1iZXJzRW50cnkSFQoNcGFydHlf",
            "bGluZV9pZBgBIAEoDRItCglsaXN0ZW5lcnMYAiADKAsyGi5hdWRpb193b3Jr",
            "ZXIuQXVkaW9DaGFubmVsEisKB3RhbGtlcnMYAyADKAsyGi5hdWRpb193b3Jr",
            "ZXIuQXVkaW9DaGFubmVsIjUKIFN0cmVhbUFsbFBhcnR5TGluZU1lbWJlcnNS",
            "ZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSJwCiFTdHJlYW1BbGxQYXJ0eUxp",
            "bmVNZW1iZXJzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjgKC21lbWJl",
            "cnNoaXBzGAIgAygLMiMuYXVkaW9fd29ya2VyLlBhcnR5TGluZU1lbWJlcnNF",
            "bnRyeSr2AQobUGFydHlMaW5lVHJhbnNjcmlwdGlvblN0YXRlEioKJlBBUlRZ",
            "X0xJTkVfVFJBTlNDUklQVElPTl9TVEFURV9VTktOT1dOEAASJgoiUEFSVFlf",
            "TElORV9UUkFOU0NSSVBUSU9OX1NUQVRFX09GRhABEigKJFBBUlRZX0xJTkVf",
            "VFJBTlNDUklQVElPTl9TVEFURV9SRUFEWRACEi8KK1BBUlRZX0xJTkVfVFJB",
            "TlNDUklQVElPTl9TVEFURV9UUkFOU0NSSUJJTkcQAxIoCiRQQVJUWV9MSU5F",
            "X1RSQU5TQ1JJUFRJT05fU1RBVEVfRVJST1IQBDLHCgoQUGFydHlMaW5lU2Vy",
            "dmljZRJfCg1BZGRQYXJ0eUxpbmVzEiIuYXVkaW9fd29ya2VyLkFkZFBhcnR5",
            "TGluZXNSZXF1ZXN0GiMuYXVkaW9fd29ya2VyLkFkZFBhcnR5TGluZXNSZXNw",
            "b25zZSIF6uAYAQMSaAoQUmVtb3ZlUGFydHlMaW5lcxIlLmF1ZGlvX3dvcmtl",
            "ci5SZW1vdmVQYXJ0eUxpbmVzUmVxdWVzdBomLmF1ZGlvX3dvcmtlci5SZW1v",
            "dmVQYXJ0eUxpbmVzUmVzcG9uc2UiBergGAEDEmgKEFVwZGF0ZVBhcnR5TGlu",
            "ZXMSJS5hdWRpb193b3JrZXIuVXBkYXRlUGFydHlMaW5lc1JlcXVlc3QaJi5h",
            "dWRpb193b3JrZXIuVXBkYXRlUGFydHlMaW5lc1Jlc3BvbnNlIgXq4BgBAxJc",
            "CgxHZXRQYXJ0eUxpbmUSIS5hdWRpb193b3JrZXIuR2V0UGFydHlMaW5lUmVx",
            "dWVzdBoiLmF1ZGlvX3dvcmtlci5HZXRQYXJ0eUxpbmVSZXNwb25zZSIF6uAY",
            "AQESXwoNR2V0UGFydHlMaW5lcxIiLmF1ZGlvX3dvcmtlci5HZXRQYXJ0eUxp",
            "bmVzUmVxdWVzdBojLmF1ZGlvX3dvcmtlci5HZXRQYXJ0eUxpbmVzUmVzcG9u",
            "c2UiBergGAEBEl8KDUpvaW5QYXJ0eUxpbmUSIi5hdWRpb193b3JrZXIuSm9p",
            "blBhcnR5TGluZVJlcXVlc3QaIy5hdWRpb193b3JrZXIuSm9pblBhcnR5TGlu",
            "ZVJlc3BvbnNlIgXq4BgBAhJiCg5MZWF2ZVBhcnR5TGluZRIjLmF1ZGlvX3dv",
            "cmtlci5MZWF2ZVBhcnR5TGluZVJlcXVlc3QaJC5hdWRpb193b3JrZXIuTGVh",
            "dmVQYXJ0eUxpbmVSZXNwb25zZSIF6uAYAQIScQoTR2V0UGFydHlMaW5lTWVt",
            "YmVycxIoLmF1ZGlvX3dvcmtlci5HZXRQYXJ0eUxpbmVNZW1iZXJzUmVxdWVz",
            "dBopLmF1ZGlvX3dvcmtlci5HZXRQYXJ0eUxpbmVNZW1iZXJzUmVzcG9uc2Ui",
            "BergGAEBEnYKFlN0cmVhbVBhcnR5TGluZU1lbWJlcnMSKC5hdWRpb193b3Jr",
            "ZXIuR2V0UGFydHlMaW5lTWVtYmVyc1JlcXVlc3QaKS5hdWRpb193b3JrZXIu",
            "R2V0UGFydHlMaW5lTWVtYmVyc1Jlc3BvbnNlIgXq4BgBATABEoUBChlTdHJl",
            "YW1BbGxQYXJ0eUxpbmVNZW1iZXJzEi4uYXVkaW9fd29ya2VyLlN0cmVhbUFs",
            "bFBhcnR5TGluZU1lbWJlcnNSZXF1ZXN0Gi8uYXVkaW9fd29ya2VyLlN0cmVh",
            "bUFsbFBhcnR5TGluZU1lbWJlcnNSZXNwb25zZSIF6uAYAQEwARJ+ChpTdHJl",
            "YW1QYXJ0eUxpbmVUcmFuc2NyaXB0cxIvLmF1ZGlvX3dvcmtlci5TdHJlYW1Q",
            "YXJ0eUxpbmVUcmFuc2NyaXB0c1JlcXVlc3QaJi5hdWRpb193b3JrZXIuUGFy",
            "dHlMaW5lVHJhbnNjcmlwdEV2ZW50IgXq4BgBAzABEoYBCh5TdHJlYW1QZWVy",
            "UGFydHlMaW5lVHJhbnNjcmlwdHMSMy5hdWRpb193b3JrZXIuU3RyZWFtUGVl",
            "clBhcnR5TGluZVRyYW5zY3JpcHRzUmVxdWVzdBomLmF1ZGlvX3dvcmtlci5Q",
            "YXJ0eUxpbmVUcmFuc2NyaXB0RXZlbnQiBergGAEFMAFCIKoCHVNpbHZlckZp",
            "c2hzdGlja1NlcnZpY2UuUHJvdG9zYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, global::ValbeLia.Protos.SpeechToTextReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.PartyLineTranscriptionState), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLine), global::ValbeLia.Protos.PartyLine.Parser, new[]{ "PartyLineId", "PartyLineName", "Listeners", "Talkers", "Categories", "Page", "IntrameshGlobal", "Transcription", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscription), global::ValbeLia.Protos.PartyLineTranscription.Parser, new[]{ "Enabled", "ModelId", "Language", "Vad", "SaveToDisk", "Formats", "RetentionDays", "Hotwords", "MinConfidence", "PartialResults", "PunctuationModelId", "Threads" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscriptionStatus), global::ValbeLia.Protos.PartyLineTranscriptionStatus.Parser, new[]{ "PartyLineId", "State", "Error", "ActiveTalkers", "FallingBehind", "CoreId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscriptSegment), global::ValbeLia.Protos.PartyLineTranscriptSegment.Parser, new[]{ "PartyLineId", "SpeakerCoreId", "Speaker", "TalkerChannel", "Segment" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscriptEvent), global::ValbeLia.Protos.PartyLineTranscriptEvent.Parser, new[]{ "Segment", "Status" }, new[]{ "Event" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPartyLineTranscriptsRequest), global::ValbeLia.Protos.StreamPartyLineTranscriptsRequest.Parser, new[]{ "PartyLineIds", "IncludePartials", "BacklogSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPeerPartyLineTranscriptsRequest), global::ValbeLia.Protos.StreamPeerPartyLineTranscriptsRequest.Parser, new[]{ "LineCoreId", "LineId", "IncludePartials", "BacklogSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddPartyLinesRequest), global::ValbeLia.Protos.AddPartyLinesRequest.Parser, new[]{ "UserData", "Partylines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddPartyLinesResponse), global::ValbeLia.Protos.AddPartyLinesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemovePartyLinesRequest), global::ValbeLia.Protos.RemovePartyLinesRequest.Parser, new[]{ "UserData", "PartyLineId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemovePartyLinesResponse), global::ValbeLia.Protos.RemovePartyLinesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UpdatePartyLinesRequest), global::ValbeLia.Protos.UpdatePartyLinesRequest.Parser, new[]{ "UserData", "Partylines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UpdatePartyLinesResponse), global::ValbeLia.Protos.UpdatePartyLinesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLineRequest), global::ValbeLia.Protos.GetPartyLineRequest.Parser, new[]{ "UserData", "PartyLineId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLineResponse), global::ValbeLia.Protos.GetPartyLineResponse.Parser, new[]{ "UserData", "Partyline" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLinesRequest), global::ValbeLia.Protos.GetPartyLinesRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLinesResponse), global::ValbeLia.Protos.GetPartyLinesResponse.Parser, new[]{ "UserData", "Partylines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.JoinPartyLineRequest), global::ValbeLia.Protos.JoinPartyLineRequest.Parser, new[]{ "UserData", "PartyLineId", "CoreId", "TalkChannel", "ListenChannel", "ListenDbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.JoinPartyLineResponse), global::ValbeLia.Protos.JoinPartyLineResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LeavePartyLineRequest), global::ValbeLia.Protos.LeavePartyLineRequest.Parser, new[]{ "UserData", "PartyLineId", "CoreId", "TalkChannel", "ListenChannel", "ListenDbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LeavePartyLineResponse), global::ValbeLia.Protos.LeavePartyLineResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLineMembersRequest), global::ValbeLia.Protos.GetPartyLineMembersRequest.Parser, new[]{ "UserData", "PartyLineId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLineMembersResponse), global::ValbeLia.Protos.GetPartyLineMembersResponse.Parser, new[]{ "UserData", "Listeners", "Talkers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineMembersEntry), global::ValbeLia.Protos.PartyLineMembersEntry.Parser, new[]{ "PartyLineId", "Listeners", "Talkers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamAllPartyLineMembersRequest), global::ValbeLia.Protos.StreamAllPartyLineMembersRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamAllPartyLineMembersResponse), global::ValbeLia.Protos.StreamAllPartyLineMembersResponse.Parser, new[]{ "UserData", "Memberships" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
