/*
 * Builds the protobuf file descriptor for the party-line messages a single time and exposes it to
 * the Google.Protobuf reflection runtime. A static constructor decodes an embedded Base64 payload
 * and passes the bytes to FileDescriptor.FromGeneratedCode. Along with them go the descriptors of
 * the three files this one depends on, and a table that binds one enum and 29 message types to
 * their CLR types, parsers and property names. Only the constructor writes the finished
 * descriptor, which it keeps in a private static field. Callers read it only through the read-only
 * Descriptor property, and no instance state exists.
 */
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
    /// <summary>
    /// Read-only entry point for the descriptor. The first access to any static member of this
    /// class runs the static constructor before the getter executes, so a caller never sees the
    /// field before it is assigned. If that constructor throws, for example on a malformed payload,
    /// every later access throws TypeInitializationException instead of returning a value.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the same object reference on every call, so all callers share one descriptor
      // instance and the message, field and enum lookups it holds.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, as the last step of the static constructor, from the value FromGeneratedCode
    /// returns; no other code in this class writes it. Its only reader is the Descriptor getter.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs before the first use of this class. Reading the Descriptor property of each dependency
    /// class, inside the argument list of FromGeneratedCode, starts that class's own type
    /// initialization first. As a result, the three dependency descriptors already exist when this
    /// file's descriptor is linked against them. The steps must stay in this order: decode the
    /// bytes, gather the dependencies, then build and store the result.
    /// </summary>
    static PartylineReflection() {
      // string.Concat joins the fragments into one Base64 string before decoding. The split points
      // carry no meaning and only keep each literal short. FromGeneratedCode parses the decoded
      // bytes as a serialized file description. Changing any character can make FromBase64String
      // throw FormatException or make that parsing fail, and either error leaves the whole class
      // unusable through TypeInitializationException. The payload and the type table that follows
      // must describe the same messages in the same order.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9wYXJ0eWxpbmUucHJvdG8SDGF1ZGlvX3dvcmtlchoMc2hhcmVkLnByb3Rv",
            "GhFwZXJtaXNzaW9ucy5wcm90bxoUc3BlZWNoX3RvX3RleHQucHJvdG8i7wIK",
            "CVBhcnR5TGluZRIVCg1wYXJ0eV9saW5lX2lkGAEgASgNEhcKD3BhcnR5X2xp",
            "bmVfbmFtZRgCIAEoCRI0CglsaXN0ZW5lcnMYAyADKAsyIS5hdWRpb193b3Jr",
            "ZXIuTGFiZWxlZEF1ZGlvQ2hhbm5lbBIyCgd0YWxrZXJzGAQgAygLMiEuYXVk",
            "aW9fd29ya2VyLkxhYmVsZWRBdWRpb0NoYW5uZWwSEgoKY2F0ZWdvcmllcxgF",
            "IAMoCRIMCgRwYWdlGAYgASgJEhgKEGludHJhbWVzaF9nbG9iYWwYByABKAgS",
            "OwoNdHJhbnNjcmlwdGlvbhgIIAEoCzIkLmF1ZGlvX3dvcmtlci5QYXJ0eUxp",
            "bmVUcmFuc2NyaXB0aW9uEjEKCmFjdGl2YXRvcnMYCiADKAsyHS5hdWRpb193",
            "b3JrZXIuU3RyZWFtQWN0aXZhdG9yEhYKDm1lc2hfbGluZV91dWlkGAsgASgJ",
            "SgQICRAKIsoCChZQYXJ0eUxpbmVUcmFuc2NyaXB0aW9uEg8KB2VuYWJsZWQY",
            "ASABKAgSEAoIbW9kZWxfaWQYAiABKAkSEAoIbGFuZ3VhZ2UYAyABKAkSJgoD",
            "dmFkGAQgASgLMhkuYXVkaW9fd29ya2VyLlZhZFNldHRpbmdzEhQKDHNhdmVf",
            "dG9fZGlzaxgFIAEoCBIzCgdmb3JtYXRzGAYgAygOMiIuYXVkaW9fd29ya2Vy",
            "LlRyYW5zY3JpcHRGaWxlRm9ybWF0EhYKDnJldGVudGlvbl9kYXlzGAcgASgF",
            "EhAKCGhvdHdvcmRzGAggAygJEhYKDm1pbl9jb25maWRlbmNlGAkgASgCEhcK",
            "D3BhcnRpYWxfcmVzdWx0cxgKIAEoCBIcChRwdW5jdHVhdGlvbl9tb2RlbF9p",
            "ZBgLIAEoCRIPCgd0aHJlYWRzGAwgASgFIr8BChxQYXJ0eUxpbmVUcmFuc2Ny",
            "aXB0aW9uU3RhdHVzEhUKDXBhcnR5X2xpbmVfaWQYASABKA0SOAoFc3RhdGUY",
            "AiABKA4yKS5hdWRpb193b3JrZXIuUGFydHlMaW5lVHJhbnNjcmlwdGlvblN0",
            "YXRlEg0KBWVycm9yGAMgASgJEhYKDmFjdGl2ZV90YWxrZXJzGAQgASgFEhYK",
            "DmZhbGxpbmdfYmVoaW5kGAUgASgIEg8KB2NvcmVfaWQYBiABKAUiwwEKGlBh",
            "cnR5TGluZVRyYW5zY3JpcHRTZWdtZW50EhUKDXBhcnR5X2xpbmVfaWQYASAB",
            "KA0SFwoPc3BlYWtlcl9jb3JlX2lkGAIgASgFEg8KB3NwZWFrZXIYAyABKAkS",
            "MgoOdGFsa2VyX2NoYW5uZWwYBCABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9D",
            "aGFubmVsEjAKB3NlZ21lbnQYBSABKAsyHy5hdWRpb193b3JrZXIuVHJhbnNj",
            "cmlwdFNlZ21lbnQingEKGFBhcnR5TGluZVRyYW5zY3JpcHRFdmVudBI7Cgdz",
            "ZWdtZW50GAEgASgLMiguYXVkaW9fd29ya2VyLlBhcnR5TGluZVRyYW5zY3Jp",
            "cHRTZWdtZW50SAASPAoGc3RhdHVzGAIgASgLMiouYXVkaW9fd29ya2VyLlBh",
            "cnR5TGluZVRyYW5zY3JpcHRpb25TdGF0dXNIAEIHCgVldmVudCJuCiFTdHJl",
            "YW1QYXJ0eUxpbmVUcmFuc2NyaXB0c1JlcXVlc3QSFgoOcGFydHlfbGluZV9p",
            "ZHMYASADKA0SGAoQaW5jbHVkZV9wYXJ0aWFscxgCIAEoCBIXCg9iYWNrbG9n",
            "X3NlY29uZHMYAyABKAUikAEKJVN0cmVhbVBlZXJQYXJ0eUxpbmVUcmFuc2Ny",
            "aXB0c1JlcXVlc3QSEQoJbGluZV91dWlkGAUgASgJEhgKEGluY2x1ZGVfcGFy",
            "dGlhbHMYAyABKAgSFwoPYmFja2xvZ19zZWNvbmRzGAQgASgFEhUKDXNpbmNl",
            "X3VuaXhfbXMYBiABKANKBAgBEAJKBAgCEAMiNgohU3RyZWFtUGVlclBhcnR5",
            "TGluZU1lbWJlcnNSZXF1ZXN0EhEKCWxpbmVfdXVpZBgBIAEoCSLnAQoOTWVz",
            "aExpbmVNZW1iZXISDAoEbmFtZRgBIAEoCRIMCgRraW5kGAIgASgJEg8KB3Vz",
            "ZXJfaWQYAyABKAkSDwoHdGFsa2luZxgEIAEoCBIRCglsaXN0ZW5pbmcYBSAB",
            "KAgSDgoGb25saW5lGAYgASgIEg8KB2NvcmVfaWQYByABKAUSEQoJY29yZV9u",
            "YW1lGAggASgJEhEKBHBhcnQYCSABKA1IAIgBARIUCgdjaGFubmVsGAogASgN",
            "SAGIAQESEgoKbWVtYmVyX2tleRgLIAEoCUIHCgVfcGFydEIKCghfY2hhbm5l",
            "bCJFChRQZWVyUGFydHlMaW5lTWVtYmVycxItCgdtZW1iZXJzGAEgAygLMhwu",
            "YXVkaW9fd29ya2VyLk1lc2hMaW5lTWVtYmVyIlYKFEFkZFBhcnR5TGluZXNS",
            "ZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIrCgpwYXJ0eWxpbmVzGAIgAygL",
            "MhcuYXVkaW9fd29ya2VyLlBhcnR5TGluZSJbChVBZGRQYXJ0eUxpbmVzUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyJDChdSZW1vdmVQYXJ0eUxp",
            "bmVzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSFQoNcGFydHlfbGluZV9p",
            "ZBgCIAMoDSJeChhSZW1vdmVQYXJ0eUxpbmVzUmVzcG9uc2USEQoJdXNlcl9k",
            "YXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRp",
            "b0FjdGlvblN0YXR1cyJZChdVcGRhdGVQYXJ0eUxpbmVzUmVxdWVzdBIRCgl1",
            "c2VyX2RhdGEYASABKAUSKwoKcGFydHlsaW5lcxgCIAMoCzIXLmF1ZGlvX3dv",
            "cmtlci5QYXJ0eUxpbmUiXgoYVXBkYXRlUGFydHlMaW5lc1Jlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5hdWRpb193b3Jr",
            "ZXIuQXVkaW9BY3Rpb25TdGF0dXMiPwoTR2V0UGFydHlMaW5lUmVxdWVzdBIR",
            "Cgl1c2VyX2RhdGEYASABKAUSFQoNcGFydHlfbGluZV9pZBgCIAEoDSJVChRH",
            "ZXRQYXJ0eUxpbmVSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSKgoJcGFy",
            "dHlsaW5lGAIgASgLMhcuYXVkaW9fd29ya2VyLlBhcnR5TGluZSIpChRHZXRQ",
            "YXJ0eUxpbmVzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUiVwoVR2V0UGFy",
            "dHlMaW5lc1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIrCgpwYXJ0eWxp",
            "bmVzGAIgAygLMhcuYXVkaW9fd29ya2VyLlBhcnR5TGluZSLFAQoUSm9pblBh",
            "cnR5TGluZVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhUKDXBhcnR5X2xp",
            "bmVfaWQYAiABKA0SMAoMdGFsa19jaGFubmVsGAQgASgLMhouYXVkaW9fd29y",
            "a2VyLkF1ZGlvQ2hhbm5lbBIyCg5saXN0ZW5fY2hhbm5lbBgFIAEoCzIaLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWwSFwoPbGlzdGVuX2RiX2xldmVsGAYg",
            "ASgFSgQIBxAIIlsKFUpvaW5QYXJ0eUxpbmVSZXNwb25zZRIRCgl1c2VyX2Rh",
            "dGEYASABKAUSLwoGc3RhdHVzGAIgASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlv",
            "QWN0aW9uU3RhdHVzIsYBChVMZWF2ZVBhcnR5TGluZVJlcXVlc3QSEQoJdXNl",
            "cl9kYXRhGAEgASgFEhUKDXBhcnR5X2xpbmVfaWQYAiABKA0SMAoMdGFsa19j",
            "aGFubmVsGAQgASgLMhouYXVkaW9fd29ya2VyLkF1ZGlvQ2hhbm5lbBIyCg5s",
            "aXN0ZW5fY2hhbm5lbBgFIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5u",
            "ZWwSFwoPbGlzdGVuX2RiX2xldmVsGAYgASgFSgQIBxAIIlwKFkxlYXZlUGFy",
            "dHlMaW5lUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgC",
            "IAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyJcChpHZXRQ",
            "YXJ0eUxpbmVNZW1iZXJzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSFQoN",
            "cGFydHlfbGluZV9pZBgCIAEoDRIUCgxpbmNsdWRlX21lc2gYAyABKAgiwgEK",
            "G0dldFBhcnR5TGluZU1lbWJlcnNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLQoJbGlzdGVuZXJzGAIgAygLMhouYXVkaW9fd29ya2VyLkF1ZGlvQ2hh",
            "bm5lbBIrCgd0YWxrZXJzGAMgAygLMhouYXVkaW9fd29ya2VyLkF1ZGlvQ2hh",
            "bm5lbBI0Cg5yZW1vdGVfbWVtYmVycxgEIAMoCzIcLmF1ZGlvX3dvcmtlci5N",
            "ZXNoTGluZU1lbWJlciKKAQoVUGFydHlMaW5lTWVtYmVyc0VudHJ5EhUKDXBh",
            "cnR5X2xpbmVfaWQYASABKA0SLQoJbGlzdGVuZXJzGAIgAygLMhouYXVkaW9f",
            "d29ya2VyLkF1ZGlvQ2hhbm5lbBIrCgd0YWxrZXJzGAMgAygLMhouYXVkaW9f",
            "d29ya2VyLkF1ZGlvQ2hhbm5lbCI1CiBTdHJlYW1BbGxQYXJ0eUxpbmVNZW1i",
            "ZXJzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUicAohU3RyZWFtQWxsUGFy",
            "dHlMaW5lTWVtYmVyc1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRI4Cgtt",
            "ZW1iZXJzaGlwcxgCIAMoCzIjLmF1ZGlvX3dvcmtlci5QYXJ0eUxpbmVNZW1i",
            "ZXJzRW50cnkq9gEKG1BhcnR5TGluZVRyYW5zY3JpcHRpb25TdGF0ZRIqCiZQ",
            "QVJUWV9MSU5FX1RSQU5TQ1JJUFRJT05fU1RBVEVfVU5LTk9XThAAEiYKIlBB",
            "UlRZX0xJTkVfVFJBTlNDUklQVElPTl9TVEFURV9PRkYQARIoCiRQQVJUWV9M",
            "SU5FX1RSQU5TQ1JJUFRJT05fU1RBVEVfUkVBRFkQAhIvCitQQVJUWV9MSU5F",
            "X1RSQU5TQ1JJUFRJT05fU1RBVEVfVFJBTlNDUklCSU5HEAMSKAokUEFSVFlf",
            "TElORV9UUkFOU0NSSVBUSU9OX1NUQVRFX0VSUk9SEAQywwsKEFBhcnR5TGlu",
            "ZVNlcnZpY2USXwoNQWRkUGFydHlMaW5lcxIiLmF1ZGlvX3dvcmtlci5BZGRQ",
            "YXJ0eUxpbmVzUmVxdWVzdBojLmF1ZGlvX3dvcmtlci5BZGRQYXJ0eUxpbmVz",
            "UmVzcG9uc2UiBergGAEDEmgKEFJlbW92ZVBhcnR5TGluZXMSJS5hdWRpb193",
            "b3JrZXIuUmVtb3ZlUGFydHlMaW5lc1JlcXVlc3QaJi5hdWRpb193b3JrZXIu",
            "UmVtb3ZlUGFydHlMaW5lc1Jlc3BvbnNlIgXq4BgBAxJoChBVcGRhdGVQYXJ0",
            "eUxpbmVzEiUuYXVkaW9fd29ya2VyLlVwZGF0ZVBhcnR5TGluZXNSZXF1ZXN0",
            "GiYuYXVkaW9fd29ya2VyLlVwZGF0ZVBhcnR5TGluZXNSZXNwb25zZSIF6uAY",
            "AQMSXAoMR2V0UGFydHlMaW5lEiEuYXVkaW9fd29ya2VyLkdldFBhcnR5TGlu",
            "ZVJlcXVlc3QaIi5hdWRpb193b3JrZXIuR2V0UGFydHlMaW5lUmVzcG9uc2Ui",
            "BergGAEBEl8KDUdldFBhcnR5TGluZXMSIi5hdWRpb193b3JrZXIuR2V0UGFy",
            "dHlMaW5lc1JlcXVlc3QaIy5hdWRpb193b3JrZXIuR2V0UGFydHlMaW5lc1Jl",
            "c3BvbnNlIgXq4BgBARJfCg1Kb2luUGFydHlMaW5lEiIuYXVkaW9fd29ya2Vy",
            "LkpvaW5QYXJ0eUxpbmVSZXF1ZXN0GiMuYXVkaW9fd29ya2VyLkpvaW5QYXJ0",
            "eUxpbmVSZXNwb25zZSIF6uAYAQISYgoOTGVhdmVQYXJ0eUxpbmUSIy5hdWRp",
            "b193b3JrZXIuTGVhdmVQYXJ0eUxpbmVSZXF1ZXN0GiQuYXVkaW9fd29ya2Vy",
            "LkxlYXZlUGFydHlMaW5lUmVzcG9uc2UiBergGAECEnEKE0dldFBhcnR5TGlu",
            "ZU1lbWJlcnMSKC5hdWRpb193b3JrZXIuR2V0UGFydHlMaW5lTWVtYmVyc1Jl",
            "cXVlc3QaKS5hdWRpb193b3JrZXIuR2V0UGFydHlMaW5lTWVtYmVyc1Jlc3Bv",
            "bnNlIgXq4BgBARJ2ChZTdHJlYW1QYXJ0eUxpbmVNZW1iZXJzEiguYXVkaW9f",
            "d29ya2VyLkdldFBhcnR5TGluZU1lbWJlcnNSZXF1ZXN0GikuYXVkaW9fd29y",
            "a2VyLkdldFBhcnR5TGluZU1lbWJlcnNSZXNwb25zZSIF6uAYAQEwARKFAQoZ",
            "U3RyZWFtQWxsUGFydHlMaW5lTWVtYmVycxIuLmF1ZGlvX3dvcmtlci5TdHJl",
            "YW1BbGxQYXJ0eUxpbmVNZW1iZXJzUmVxdWVzdBovLmF1ZGlvX3dvcmtlci5T",
            "dHJlYW1BbGxQYXJ0eUxpbmVNZW1iZXJzUmVzcG9uc2UiBergGAEBMAESfgoa",
            "U3RyZWFtUGFydHlMaW5lVHJhbnNjcmlwdHMSLy5hdWRpb193b3JrZXIuU3Ry",
            "ZWFtUGFydHlMaW5lVHJhbnNjcmlwdHNSZXF1ZXN0GiYuYXVkaW9fd29ya2Vy",
            "LlBhcnR5TGluZVRyYW5zY3JpcHRFdmVudCIF6uAYAQMwARKGAQoeU3RyZWFt",
            "UGVlclBhcnR5TGluZVRyYW5zY3JpcHRzEjMuYXVkaW9fd29ya2VyLlN0cmVh",
            "bVBlZXJQYXJ0eUxpbmVUcmFuc2NyaXB0c1JlcXVlc3QaJi5hdWRpb193b3Jr",
            "ZXIuUGFydHlMaW5lVHJhbnNjcmlwdEV2ZW50IgXq4BgBBTABEnoKGlN0cmVh",
            "bVBlZXJQYXJ0eUxpbmVNZW1iZXJzEi8uYXVkaW9fd29ya2VyLlN0cmVhbVBl",
            "ZXJQYXJ0eUxpbmVNZW1iZXJzUmVxdWVzdBoiLmF1ZGlvX3dvcmtlci5QZWVy",
            "UGFydHlMaW5lTWVtYmVycyIF6uAYAQUwAUIgqgIdU2lsdmVyRmlzaHN0aWNr",
            "U2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      // The outer GeneratedClrTypeInfo lists the one top-level enum, PartyLineTranscriptionState,
      // then null for extensions, then one entry for each message. Entries pair with the messages
      // in the payload by position, so their order matters. In each entry, the property names
      // follow field order and the next array names the oneofs. For example,
      // PartyLineTranscriptEvent gets a oneof named Event, and MeshLineMember gets Part and
      // Channel. Most entries pass null there because they have no oneofs. The three trailing
      // nulls in every entry mean no nested enums, extensions or nested message types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, global::ValbeLia.Protos.SpeechToTextReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.PartyLineTranscriptionState), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLine), global::ValbeLia.Protos.PartyLine.Parser, new[]{ "PartyLineId", "PartyLineName", "Listeners", "Talkers", "Categories", "Page", "IntrameshGlobal", "Transcription", "Activators", "MeshLineUuid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscription), global::ValbeLia.Protos.PartyLineTranscription.Parser, new[]{ "Enabled", "ModelId", "Language", "Vad", "SaveToDisk", "Formats", "RetentionDays", "Hotwords", "MinConfidence", "PartialResults", "PunctuationModelId", "Threads" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscriptionStatus), global::ValbeLia.Protos.PartyLineTranscriptionStatus.Parser, new[]{ "PartyLineId", "State", "Error", "ActiveTalkers", "FallingBehind", "CoreId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscriptSegment), global::ValbeLia.Protos.PartyLineTranscriptSegment.Parser, new[]{ "PartyLineId", "SpeakerCoreId", "Speaker", "TalkerChannel", "Segment" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineTranscriptEvent), global::ValbeLia.Protos.PartyLineTranscriptEvent.Parser, new[]{ "Segment", "Status" }, new[]{ "Event" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPartyLineTranscriptsRequest), global::ValbeLia.Protos.StreamPartyLineTranscriptsRequest.Parser, new[]{ "PartyLineIds", "IncludePartials", "BacklogSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPeerPartyLineTranscriptsRequest), global::ValbeLia.Protos.StreamPeerPartyLineTranscriptsRequest.Parser, new[]{ "LineUuid", "IncludePartials", "BacklogSeconds", "SinceUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPeerPartyLineMembersRequest), global::ValbeLia.Protos.StreamPeerPartyLineMembersRequest.Parser, new[]{ "LineUuid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshLineMember), global::ValbeLia.Protos.MeshLineMember.Parser, new[]{ "Name", "Kind", "UserId", "Talking", "Listening", "Online", "CoreId", "CoreName", "Part", "Channel", "MemberKey" }, new[]{ "Part", "Channel" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PeerPartyLineMembers), global::ValbeLia.Protos.PeerPartyLineMembers.Parser, new[]{ "Members" }, null, null, null, null),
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
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.JoinPartyLineRequest), global::ValbeLia.Protos.JoinPartyLineRequest.Parser, new[]{ "UserData", "PartyLineId", "TalkChannel", "ListenChannel", "ListenDbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.JoinPartyLineResponse), global::ValbeLia.Protos.JoinPartyLineResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LeavePartyLineRequest), global::ValbeLia.Protos.LeavePartyLineRequest.Parser, new[]{ "UserData", "PartyLineId", "TalkChannel", "ListenChannel", "ListenDbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LeavePartyLineResponse), global::ValbeLia.Protos.LeavePartyLineResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLineMembersRequest), global::ValbeLia.Protos.GetPartyLineMembersRequest.Parser, new[]{ "UserData", "PartyLineId", "IncludeMesh" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetPartyLineMembersResponse), global::ValbeLia.Protos.GetPartyLineMembersResponse.Parser, new[]{ "UserData", "Listeners", "Talkers", "RemoteMembers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineMembersEntry), global::ValbeLia.Protos.PartyLineMembersEntry.Parser, new[]{ "PartyLineId", "Listeners", "Talkers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamAllPartyLineMembersRequest), global::ValbeLia.Protos.StreamAllPartyLineMembersRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamAllPartyLineMembersResponse), global::ValbeLia.Protos.StreamAllPartyLineMembersResponse.Parser, new[]{ "UserData", "Memberships" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
