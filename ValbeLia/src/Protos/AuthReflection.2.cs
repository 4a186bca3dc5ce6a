#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from Auth.proto</summary>
  public static partial class AuthReflection {

    #region Descriptor
    /// <summary>
    /// Written in exactly one place, the static constructor below, and never reassigned afterwards.
    /// The runtime finishes that constructor before any static member of the class is read, so
    /// outside code cannot observe this field as null. If construction throws, the class as a whole
    /// becomes unusable instead of exposing a null descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Returns the same FileDescriptor instance on every call, so callers may compare descriptors
    /// by reference. The first read of this property is what triggers the static constructor; later
    /// reads cost only a field load. It plays the same role for this schema that
    /// SharedReflection.Descriptor and PermissionsReflection.Descriptor play for theirs when this
    /// class reads them as dependencies below.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No null check or lazy creation is needed here, because the runtime guarantees the static
      // constructor has completed and assigned the field before this body can run.
      get { return descriptor; }
    }

    /// <summary>
    /// The runtime runs this at most once, under its type-initialization lock, so concurrent first
    /// readers of Descriptor all wait and then see one shared instance. Any exception thrown inside
    /// is wrapped in a TypeInitializationException and rethrown on every later access to the class.
    /// Examples are a FormatException from malformed base64 or a parse or resolution failure inside
    /// FromGeneratedCode. The schema is therefore either fully loaded or not loaded at all, never
    /// partly.
    /// </summary>
    static AuthReflection() {
      // The chunks are joined into a single string before decoding, so the points where the
      // literal is split carry no meaning; only the full concatenation has to be valid base64. The
      // decoded bytes are a serialized file descriptor that FromGeneratedCode parses. Editing any
      // chunk by hand changes that binary schema and can break parsing, or shift the positional
      // pairing with the type table passed below. The string and the table have to be changed
      // together.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgphdXRoLnByb3RvEgxhdWRpb193b3JrZXIaG2dvb2dsZS9wcm90b2J1Zi9l",
            "bXB0eS5wcm90bxoMc2hhcmVkLnByb3RvGhFwZXJtaXNzaW9ucy5wcm90byKQ",
            "AgoPQWN0aXZlUnBjU3RyZWFtEgoKAmlkGAEgASgEEg4KBm1ldGhvZBgCIAEo",
            "CRIpCgR0eXBlGAMgASgOMhsuYXVkaW9fd29ya2VyLlJwY1N0cmVhbVR5cGUS",
            "DAoEcGVlchgEIAEoCRIRCgl0cmFuc3BvcnQYBSABKAkSDwoHYWRkcmVzcxgG",
            "IAEoCRIMCgRwb3J0GAcgASgNEisKBmNhbGxlchgIIAEoCzIbLmF1ZGlvX3dv",
            "cmtlci5BdXRoUHJpbmNpcGFsEhcKD3N0YXJ0ZWRfdW5peF9tcxgJIAEoAxIV",
            "Cg1tZXNzYWdlc19zZW50GAogASgEEhkKEW1lc3NhZ2VzX3JlY2VpdmVkGAsg",
            "ASgEImcKHExpc3RBY3RpdmVScGNTdHJlYW1zUmVzcG9uc2USLgoHc3RyZWFt",
            "cxgBIAMoCzIdLmF1ZGlvX3dvcmtlci5BY3RpdmVScGNTdHJlYW0SFwoPc2Ft",
            "cGxlZF91bml4X21zGAIgASgDIqcBCg1BdXRoUHJpbmNpcGFsEi0KBGtpbmQY",
            "ASABKA4yHy5hdWRpb193b3JrZXIuQXV0aFByaW5jaXBhbEtpbmQSCgoCaWQY",
            "AiABKAkSDAoEbmFtZRgDIAEoCRIkCgRyb2xlGAQgASgOMhYuYXVkaW9fd29y",
            "a2VyLkF1dGhSb2xlEhoKEmNlcnRpZmljYXRlX3NlcmlhbBgFIAEoCRILCgN1",
            "cmkYBiABKAkigQQKCkF1dGhTdGF0dXMSKAoEbW9kZRgBIAEoDjIaLmF1ZGlv",
            "X3dvcmtlci5HcnBjQXV0aE1vZGUSDwoHY29yZV9pZBgCIAEoCRILCgN0bHMY",
            "AyABKAgSGQoRbG9jYWxfc29ja2V0X3BhdGgYBCABKAkSFwoPYWN0aXZlX2Fw",
            "aV9rZXlzGAUgASgFEisKBmNhbGxlchgGIAEoCzIbLmF1ZGlvX3dvcmtlci5B",
            "dXRoUHJpbmNpcGFsEh4KFnRva2VuX2xpZmV0aW1lX3NlY29uZHMYByABKAMS",
            "KwojY2xpZW50X2NlcnRpZmljYXRlX2xpZmV0aW1lX3NlY29uZHMYCCABKAMS",
            "GgoSd291bGRfcmVmdXNlX2NvdW50GAkgASgEEhwKFGJhZF9jcmVkZW50aWFs",
            "X2NvdW50GAogASgEEhsKE2NsaWVudF9jZXJ0aWZpY2F0ZXMYCyABKAgSEAoI",
            "Y29yZV91cmkYDCABKAkSNAoSY2FsbGVyX3Blcm1pc3Npb25zGA0gAygOMhgu",
            "YXVkaW9fd29ya2VyLlBlcm1pc3Npb24SMAoKY29udHJvbGxlchgOIAEoCzIc",
            "LmF1ZGlvX3dvcmtlci5Db250cm9sbGVySW5mbxIsCgt0cnVzdGVkX2NhcxgP",
            "IAMoCzIXLmF1ZGlvX3dvcmtlci5UcnVzdGVkQ2EikgEKDkNvbnRyb2xsZXJJ",
            "bmZvEhAKCGFkbWluX2lkGAEgASgJEhIKCmFkbWluX25hbWUYAiABKAkSEQoJ",
            "YWRtaW5fdXJsGAMgASgJEg8KB2NvbnRhY3QYBCABKAkSEQoJY2Ffc2hhMjU2",
            "GAUgAygJEhMKC3NldF91bml4X21zGAYgASgDEg4KBnNldF9ieRgHIAEoCSIs",
            "CglUcnVzdGVkQ2ESDwoHc3ViamVjdBgBIAEoCRIOCgZzaGEyNTYYAiABKAki",
            "WwoUU2V0Q29udHJvbGxlclJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEjAK",
            "CmNvbnRyb2xsZXIYAiABKAsyHC5hdWRpb193b3JrZXIuQ29udHJvbGxlcklu",
            "Zm8inAEKFVNldENvbnRyb2xsZXJSZXNwb25zZRIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLwoGc3RhdHVzGAIgASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9u",
            "U3RhdHVzEg0KBWVycm9yGAMgASgJEjAKCmNvbnRyb2xsZXIYBCABKAsyHC5h",
            "dWRpb193b3JrZXIuQ29udHJvbGxlckluZm8iKwoWQ2xlYXJDb250cm9sbGVy",
            "UmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUibAoXQ2xlYXJDb250cm9sbGVy",
            "UmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIf",
            "LmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cxINCgVlcnJvchgDIAEo",
            "CSJRChJTZXRBdXRoTW9kZVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEigK",
            "BG1vZGUYAiABKA4yGi5hdWRpb193b3JrZXIuR3JwY0F1dGhNb2RlImgKE1Nl",
            "dEF1dGhNb2RlUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1",
            "cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cxINCgVl",
            "cnJvchgDIAEoCSKqAQoKQXBpS2V5SW5mbxIKCgJpZBgBIAEoCRIMCgRuYW1l",
            "GAIgASgJEiQKBHJvbGUYAyABKA4yFi5hdWRpb193b3JrZXIuQXV0aFJvbGUS",
            "FwoPY3JlYXRlZF91bml4X21zGAQgASgDEhcKD2V4cGlyZXNfdW5peF9tcxgF",
            "IAEoAxIZChFsYXN0X3VzZWRfdW5peF9tcxgGIAEoAxIPCgdyZXZva2VkGAcg",
            "ASgIInYKE0NyZWF0ZUFwaUtleVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgF",
            "EgwKBG5hbWUYAiABKAkSJAoEcm9sZRgDIAEoDjIWLmF1ZGlvX3dvcmtlci5B",
            "dXRoUm9sZRIYChBsaWZldGltZV9zZWNvbmRzGAQgASgDIqIBChRDcmVhdGVB",
            "cGlLZXlSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIg",
            "ASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzEg0KBWVycm9y",
            "GAMgASgJEg8KB2FwaV9rZXkYBCABKAkSJgoEaW5mbxgFIAEoCzIYLmF1ZGlv",
            "X3dvcmtlci5BcGlLZXlJbmZvIj0KE0xpc3RBcGlLZXlzUmVzcG9uc2USJgoE",
            "a2V5cxgBIAMoCzIYLmF1ZGlvX3dvcmtlci5BcGlLZXlJbmZvIjQKE1Jldm9r",
            "ZUFwaUtleVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEgoKAmlkGAIgASgJ",
            "IloKFFJldm9rZUFwaUtleVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIv",
            "CgZzdGF0dXMYAiABKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0",
            "dXMiSwoYUmV2b2tlQ2VydGlmaWNhdGVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgB",
            "IAEoBRIOCgZzZXJpYWwYAiABKAkSDAoEbm90ZRgDIAEoCSJuChlSZXZva2VD",
            "ZXJ0aWZpY2F0ZVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0",
            "dXMYAiABKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMSDQoF",
            "ZXJyb3IYAyABKAkiSwoSUmV2b2tlZENlcnRpZmljYXRlEg4KBnNlcmlhbBgB",
            "IAEoCRIMCgRub3RlGAIgASgJEhcKD3Jldm9rZWRfdW5peF9tcxgDIAEoAyJZ",
            "Ch9MaXN0UmV2b2tlZENlcnRpZmljYXRlc1Jlc3BvbnNlEjYKDGNlcnRpZmlj",
            "YXRlcxgBIAMoCzIgLmF1ZGlvX3dvcmtlci5SZXZva2VkQ2VydGlmaWNhdGUi",
            "OgoVUmVxdWVzdFJlc3RhcnRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIO",
            "CgZyZWFzb24YAiABKAkikwEKFlJlcXVlc3RSZXN0YXJ0UmVzcG9uc2USEQoJ",
            "dXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtl",
            "ci5BdWRpb0FjdGlvblN0YXR1cxINCgVlcnJvchgDIAEoCRINCgV0b2tlbhgE",
            "IAEoCRIXCg9leHBpcmVzX3VuaXhfbXMYBSABKAMiOQoVQ29uZmlybVJlc3Rh",
            "cnRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRINCgV0b2tlbhgCIAEoCSJr",
            "ChZDb25maXJtUmVzdGFydFJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIv",
            "CgZzdGF0dXMYAiABKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0",
            "dXMSDQoFZXJyb3IYAyABKAkqoAEKDVJwY1N0cmVhbVR5cGUSHwobUlBDX1NU",
            "UkVBTV9UWVBFX1VOU1BFQ0lGSUVEEAASJAogUlBDX1NUUkVBTV9UWVBFX0NM",
            "SUVOVF9TVFJFQU1JTkcQARIkCiBSUENfU1RSRUFNX1RZUEVfU0VSVkVSX1NU",
            "UkVBTUlORxACEiIKHlJQQ19TVFJFQU1fVFlQRV9CSURJX1NUUkVBTUlORxAD",
            "KmIKDEdycGNBdXRoTW9kZRIWChJHUlBDX0FVVEhfTU9ERV9PRkYQABIdChlH",
            "UlBDX0FVVEhfTU9ERV9QRVJNSVNTSVZFEAESGwoXR1JQQ19BVVRIX01PREVf",
            "UkVRVUlSRUQQAiqUAQoIQXV0aFJvbGUSGQoVQVVUSF9ST0xFX1VOU1BFQ0lG",
            "SUVEEAASFAoQQVVUSF9ST0xFX1ZJRVdFUhABEhYKEkFVVEhfUk9MRV9PUEVS",
            "QVRPUhACEhYKEkFVVEhfUk9MRV9FTkdJTkVFUhADEhMKD0FVVEhfUk9MRV9B",
            "RE1JThAEEhIKDkFVVEhfUk9MRV9QRUVSEAUqmwEKEUF1dGhQcmluY2lwYWxL",
            "aW5kEiEKHUFVVEhfUFJJTkNJUEFMX0tJTkRfQU5PTllNT1VTEAASHwobQVVU",
            "SF9QUklOQ0lQQUxfS0lORF9BUElfS0VZEAESHQoZQVVUSF9QUklOQ0lQQUxf",
            "S0lORF9MT0NBTBACEiMKH0FVVEhfUFJJTkNJUEFMX0tJTkRfQ0VSVElGSUNB",
            "VEUQAzKICQoLQXV0aFNlcnZpY2USSAoNR2V0QXV0aFN0YXR1cxIWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRoYLmF1ZGlvX3dvcmtlci5BdXRoU3RhdHVzIgXq",
            "4BgBBhJZCgtTZXRBdXRoTW9kZRIgLmF1ZGlvX3dvcmtlci5TZXRBdXRoTW9k",
            "ZVJlcXVlc3QaIS5hdWRpb193b3JrZXIuU2V0QXV0aE1vZGVSZXNwb25zZSIF",
            "6uAYAQQSXAoMQ3JlYXRlQXBpS2V5EiEuYXVkaW9fd29ya2VyLkNyZWF0ZUFw",
            "aUtleVJlcXVlc3QaIi5hdWRpb193b3JrZXIuQ3JlYXRlQXBpS2V5UmVzcG9u",
            "c2UiBergGAEEEk8KC0xpc3RBcGlLZXlzEhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5GiEuYXVkaW9fd29ya2VyLkxpc3RBcGlLZXlzUmVzcG9uc2UiBergGAEE",
            "ElwKDFJldm9rZUFwaUtleRIhLmF1ZGlvX3dvcmtlci5SZXZva2VBcGlLZXlS",
            "ZXF1ZXN0GiIuYXVkaW9fd29ya2VyLlJldm9rZUFwaUtleVJlc3BvbnNlIgXq",
            "4BgBBBJrChFSZXZva2VDZXJ0aWZpY2F0ZRImLmF1ZGlvX3dvcmtlci5SZXZv",
            "a2VDZXJ0aWZpY2F0ZVJlcXVlc3QaJy5hdWRpb193b3JrZXIuUmV2b2tlQ2Vy",
            "dGlmaWNhdGVSZXNwb25zZSIF6uAYAQQSZwoXTGlzdFJldm9rZWRDZXJ0aWZp",
            "Y2F0ZXMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaLS5hdWRpb193b3JrZXIu",
            "TGlzdFJldm9rZWRDZXJ0aWZpY2F0ZXNSZXNwb25zZSIF6uAYAQQSYgoOUmVx",
            "dWVzdFJlc3RhcnQSIy5hdWRpb193b3JrZXIuUmVxdWVzdFJlc3RhcnRSZXF1",
            "ZXN0GiQuYXVkaW9fd29ya2VyLlJlcXVlc3RSZXN0YXJ0UmVzcG9uc2UiBerg",
            "GAEEEmIKDkNvbmZpcm1SZXN0YXJ0EiMuYXVkaW9fd29ya2VyLkNvbmZpcm1S",
            "ZXN0YXJ0UmVxdWVzdBokLmF1ZGlvX3dvcmtlci5Db25maXJtUmVzdGFydFJl",
            "c3BvbnNlIgXq4BgBBBJhChRMaXN0QWN0aXZlUnBjU3RyZWFtcxIWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRoqLmF1ZGlvX3dvcmtlci5MaXN0QWN0aXZlUnBj",
            "U3RyZWFtc1Jlc3BvbnNlIgXq4BgBBBJfCg1TZXRDb250cm9sbGVyEiIuYXVk",
            "aW9fd29ya2VyLlNldENvbnRyb2xsZXJSZXF1ZXN0GiMuYXVkaW9fd29ya2Vy",
            "LlNldENvbnRyb2xsZXJSZXNwb25zZSIF6uAYAQQSZQoPQ2xlYXJDb250cm9s",
            "bGVyEiQuYXVkaW9fd29ya2VyLkNsZWFyQ29udHJvbGxlclJlcXVlc3QaJS5h",
            "dWRpb193b3JrZXIuQ2xlYXJDb250cm9sbGVyUmVzcG9uc2UiBergGAEEQiCq",
            "Ah1TaWx2ZXJGaXNoc3RpY2tTZXJ2aWNlLlByb3Rvc2IGcHJvdG8z"));
      // Cross-file type references in the schema resolve only against this dependency array, so
      // each imported file must appear here. The three entries supply the Empty well-known type,
      // the shared schema and the permissions schema. The type table is matched by position. The
      // four enum types pair with the top-level enums in declaration order, and the 26 message
      // entries pair with the top-level messages. Each name array lists one property per field in
      // field order; AuthPrincipal's six names, Kind through Uri, map to its six fields. The
      // trailing nulls mean no oneofs, nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, SharedReflection.Descriptor, PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(RpcStreamType), typeof(GrpcAuthMode), typeof(AuthRole), typeof(AuthPrincipalKind), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(ActiveRpcStream), ActiveRpcStream.Parser, new[]{ "Id", "Method", "Type", "Peer", "Transport", "Address", "Port", "Caller", "StartedUnixMs", "MessagesSent", "MessagesReceived" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ListActiveRpcStreamsResponse), ListActiveRpcStreamsResponse.Parser, new[]{ "Streams", "SampledUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(AuthPrincipal), AuthPrincipal.Parser, new[]{ "Kind", "Id", "Name", "Role", "CertificateSerial", "Uri" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(AuthStatus), AuthStatus.Parser, new[]{ "Mode", "CoreId", "Tls", "LocalSocketPath", "ActiveApiKeys", "Caller", "TokenLifetimeSeconds", "ClientCertificateLifetimeSeconds", "WouldRefuseCount", "BadCredentialCount", "ClientCertificates", "CoreUri", "CallerPermissions", "Controller", "TrustedCas" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ControllerInfo), ControllerInfo.Parser, new[]{ "AdminId", "AdminName", "AdminUrl", "Contact", "CaSha256", "SetUnixMs", "SetBy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(TrustedCa), TrustedCa.Parser, new[]{ "Subject", "Sha256" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SetControllerRequest), SetControllerRequest.Parser, new[]{ "UserData", "Controller" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SetControllerResponse), SetControllerResponse.Parser, new[]{ "UserData", "Status", "Error", "Controller" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ClearControllerRequest), ClearControllerRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ClearControllerResponse), ClearControllerResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SetAuthModeRequest), SetAuthModeRequest.Parser, new[]{ "UserData", "Mode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SetAuthModeResponse), SetAuthModeResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ApiKeyInfo), ApiKeyInfo.Parser, new[]{ "Id", "Name", "Role", "CreatedUnixMs", "ExpiresUnixMs", "LastUsedUnixMs", "Revoked" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreateApiKeyRequest), CreateApiKeyRequest.Parser, new[]{ "UserData", "Name", "Role", "LifetimeSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(CreateApiKeyResponse), CreateApiKeyResponse.Parser, new[]{ "UserData", "Status", "Error", "ApiKey", "Info" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ListApiKeysResponse), ListApiKeysResponse.Parser, new[]{ "Keys" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RevokeApiKeyRequest), RevokeApiKeyRequest.Parser, new[]{ "UserData", "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RevokeApiKeyResponse), RevokeApiKeyResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RevokeCertificateRequest), RevokeCertificateRequest.Parser, new[]{ "UserData", "Serial", "Note" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RevokeCertificateResponse), RevokeCertificateResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RevokedCertificate), RevokedCertificate.Parser, new[]{ "Serial", "Note", "RevokedUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ListRevokedCertificatesResponse), ListRevokedCertificatesResponse.Parser, new[]{ "Certificates" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RequestRestartRequest), RequestRestartRequest.Parser, new[]{ "UserData", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RequestRestartResponse), RequestRestartResponse.Parser, new[]{ "UserData", "Status", "Error", "Token", "ExpiresUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ConfirmRestartRequest), ConfirmRestartRequest.Parser, new[]{ "UserData", "Token" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(ConfirmRestartResponse), ConfirmRestartResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
