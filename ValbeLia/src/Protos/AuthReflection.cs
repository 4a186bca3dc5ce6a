#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from auth.proto</summary>
  public static class AuthReflection {

    #region Descriptor
    /// <summary>File descriptor for auth.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property first runs the static constructor, so callers never see the field
      // before it is assigned. If that constructor throws, this read and every later use of the
      // class raise TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never reassigned. The CLR runs that constructor
    /// at most once, so all callers share one FileDescriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this constructor exactly once, before the first access to any static member,
    /// and blocks other threads until it finishes. That gives Descriptor lazy initialization that
    /// is safe across threads without a lock. The steps inside must stay in order: decode the bytes
    /// first, then build the descriptor from them.
    /// </summary>
    static AuthReflection() {
      // The chunks are joined with no separators and decoded as a single Base64 text, so they are
      // only meaningful together and in this exact order. Editing, reordering or trimming any
      // chunk changes the decoded bytes; invalid Base64 makes Convert.FromBase64String throw
      // FormatException inside this constructor. The decoded bytes are only passed on as the
      // serialized descriptor; nothing here reads them directly.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgphdXRoLnByb3RvEgxhdWRpb193b3JrZXIaG2dvb2dsZS9wcm90b2J1Zi9l",
            "bXB0eS5wcm90bxoMc2hhcmVkLnByb3RvGhFwZXJtaXNzaW9ucy5wcm90byJg",
            "ChhTdHJlYW1QYXJ0bmVyQ2VydGlmaWNhdGUSEwoLZmluZ2VycHJpbnQYASAB",
            "KAkSDwoHc3ViamVjdBgCIAEoCRIRCglub3RfYWZ0ZXIYAyABKAkSCwoDcGVt",
            "GAQgASgJIkcKGFNldFN0cmVhbVBhcnRuZXJzUmVxdWVzdBIRCgl1c2VyX2Rh",
            "dGEYASABKAUSGAoQY2VydGlmaWNhdGVfcGVtcxgCIAMoCSKoAQoZU2V0U3Ry",
            "ZWFtUGFydG5lcnNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3Rh",
            "dHVzGAIgASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzEg0K",
            "BWVycm9yGAMgASgJEjgKCHBhcnRuZXJzGAQgAygLMiYuYXVkaW9fd29ya2Vy",
            "LlN0cmVhbVBhcnRuZXJDZXJ0aWZpY2F0ZSJWChpMaXN0U3RyZWFtUGFydG5l",
            "cnNSZXNwb25zZRI4CghwYXJ0bmVycxgBIAMoCzImLmF1ZGlvX3dvcmtlci5T",
            "dHJlYW1QYXJ0bmVyQ2VydGlmaWNhdGUikAIKD0FjdGl2ZVJwY1N0cmVhbRIK",
            "CgJpZBgBIAEoBBIOCgZtZXRob2QYAiABKAkSKQoEdHlwZRgDIAEoDjIbLmF1",
            "ZGlvX3dvcmtlci5ScGNTdHJlYW1UeXBlEgwKBHBlZXIYBCABKAkSEQoJdHJh",
            "bnNwb3J0GAUgASgJEg8KB2FkZHJlc3MYBiABKAkSDAoEcG9ydBgHIAEoDRIr",
            "CgZjYWxsZXIYCCABKAsyGy5hdWRpb193b3JrZXIuQXV0aFByaW5jaXBhbBIX",
            "Cg9zdGFydGVkX3VuaXhfbXMYCSABKAMSFQoNbWVzc2FnZXNfc2VudBgKIAEo",
            "BBIZChFtZXNzYWdlc19yZWNlaXZlZBgLIAEoBCJnChxMaXN0QWN0aXZlUnBj",
            "U3RyZWFtc1Jlc3BvbnNlEi4KB3N0cmVhbXMYASADKAsyHS5hdWRpb193b3Jr",
            "ZXIuQWN0aXZlUnBjU3RyZWFtEhcKD3NhbXBsZWRfdW5peF9tcxgCIAEoAyKn",
            "AQoNQXV0aFByaW5jaXBhbBItCgRraW5kGAEgASgOMh8uYXVkaW9fd29ya2Vy",
            "LkF1dGhQcmluY2lwYWxLaW5kEgoKAmlkGAIgASgJEgwKBG5hbWUYAyABKAkS",
            "JAoEcm9sZRgEIAEoDjIWLmF1ZGlvX3dvcmtlci5BdXRoUm9sZRIaChJjZXJ0",
            "aWZpY2F0ZV9zZXJpYWwYBSABKAkSCwoDdXJpGAYgASgJIoEECgpBdXRoU3Rh",
            "dHVzEigKBG1vZGUYASABKA4yGi5hdWRpb193b3JrZXIuR3JwY0F1dGhNb2Rl",
            "Eg8KB2NvcmVfaWQYAiABKAkSCwoDdGxzGAMgASgIEhkKEWxvY2FsX3NvY2tl",
            "dF9wYXRoGAQgASgJEhcKD2FjdGl2ZV9hcGlfa2V5cxgFIAEoBRIrCgZjYWxs",
            "ZXIYBiABKAsyGy5hdWRpb193b3JrZXIuQXV0aFByaW5jaXBhbBIeChZ0b2tl",
            "bl9saWZldGltZV9zZWNvbmRzGAcgASgDEisKI2NsaWVudF9jZXJ0aWZpY2F0",
            "ZV9saWZldGltZV9zZWNvbmRzGAggASgDEhoKEndvdWxkX3JlZnVzZV9jb3Vu",
            "dBgJIAEoBBIcChRiYWRfY3JlZGVudGlhbF9jb3VudBgKIAEoBBIbChNjbGll",
            "bnRfY2VydGlmaWNhdGVzGAsgASgIEhAKCGNvcmVfdXJpGAwgASgJEjQKEmNh",
            "bGxlcl9wZXJtaXNzaW9ucxgNIAMoDjIYLmF1ZGlvX3dvcmtlci5QZXJtaXNz",
            "aW9uEjAKCmNvbnRyb2xsZXIYDiABKAsyHC5hdWRpb193b3JrZXIuQ29udHJv",
            "bGxlckluZm8SLAoLdHJ1c3RlZF9jYXMYDyADKAsyFy5hdWRpb193b3JrZXIu",
            "VHJ1c3RlZENhIvUBCg5Db250cm9sbGVySW5mbxIQCghhZG1pbl9pZBgBIAEo",
            "CRISCgphZG1pbl9uYW1lGAIgASgJEhEKCWFkbWluX3VybBgDIAEoCRIPCgdj",
            "b250YWN0GAQgASgJEhEKCWNhX3NoYTI1NhgFIAMoCRITCgtzZXRfdW5peF9t",
            "cxgGIAEoAxIOCgZzZXRfYnkYByABKAkSHQoVcGFuZWxfYXV0aF9wdWJsaWNf",
            "a2V5GAggASgMEiIKGnBhbmVsX2F1dGhfa2V5X2VuZG9yc2VtZW50GAkgASgM",
            "Eh4KFnBhbmVsX2F1dGhfY29yZV9zZWNyZXQYCiABKAwiLAoJVHJ1c3RlZENh",
            "Eg8KB3N1YmplY3QYASABKAkSDgoGc2hhMjU2GAIgASgJIlsKFFNldENvbnRy",
            "b2xsZXJSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIwCgpjb250cm9sbGVy",
            "GAIgASgLMhwuYXVkaW9fd29ya2VyLkNvbnRyb2xsZXJJbmZvIpwBChVTZXRD",
            "b250cm9sbGVyUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1",
            "cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cxINCgVl",
            "cnJvchgDIAEoCRIwCgpjb250cm9sbGVyGAQgASgLMhwuYXVkaW9fd29ya2Vy",
            "LkNvbnRyb2xsZXJJbmZvIisKFkNsZWFyQ29udHJvbGxlclJlcXVlc3QSEQoJ",
            "dXNlcl9kYXRhGAEgASgFImwKF0NsZWFyQ29udHJvbGxlclJlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiABKA4yHy5hdWRpb193b3Jr",
            "ZXIuQXVkaW9BY3Rpb25TdGF0dXMSDQoFZXJyb3IYAyABKAkiUQoSU2V0QXV0",
            "aE1vZGVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIoCgRtb2RlGAIgASgO",
            "MhouYXVkaW9fd29ya2VyLkdycGNBdXRoTW9kZSJoChNTZXRBdXRoTW9kZVJl",
            "c3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiABKA4yHy5h",
            "dWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMSDQoFZXJyb3IYAyABKAki",
            "qgEKCkFwaUtleUluZm8SCgoCaWQYASABKAkSDAoEbmFtZRgCIAEoCRIkCgRy",
            "b2xlGAMgASgOMhYuYXVkaW9fd29ya2VyLkF1dGhSb2xlEhcKD2NyZWF0ZWRf",
            "dW5peF9tcxgEIAEoAxIXCg9leHBpcmVzX3VuaXhfbXMYBSABKAMSGQoRbGFz",
            "dF91c2VkX3VuaXhfbXMYBiABKAMSDwoHcmV2b2tlZBgHIAEoCCJ2ChNDcmVh",
            "dGVBcGlLZXlSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIMCgRuYW1lGAIg",
            "ASgJEiQKBHJvbGUYAyABKA4yFi5hdWRpb193b3JrZXIuQXV0aFJvbGUSGAoQ",
            "bGlmZXRpbWVfc2Vjb25kcxgEIAEoAyKiAQoUQ3JlYXRlQXBpS2V5UmVzcG9u",
            "c2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1ZGlv",
            "X3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cxINCgVlcnJvchgDIAEoCRIPCgdh",
            "cGlfa2V5GAQgASgJEiYKBGluZm8YBSABKAsyGC5hdWRpb193b3JrZXIuQXBp",
            "S2V5SW5mbyI9ChNMaXN0QXBpS2V5c1Jlc3BvbnNlEiYKBGtleXMYASADKAsy",
            "GC5hdWRpb193b3JrZXIuQXBpS2V5SW5mbyI0ChNSZXZva2VBcGlLZXlSZXF1",
            "ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIKCgJpZBgCIAEoCSJaChRSZXZva2VB",
            "cGlLZXlSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIg",
            "ASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIksKGFJldm9r",
            "ZUNlcnRpZmljYXRlUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSDgoGc2Vy",
            "aWFsGAIgASgJEgwKBG5vdGUYAyABKAkibgoZUmV2b2tlQ2VydGlmaWNhdGVS",
            "ZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgASgOMh8u",
            "YXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzEg0KBWVycm9yGAMgASgJ",
            "IksKElJldm9rZWRDZXJ0aWZpY2F0ZRIOCgZzZXJpYWwYASABKAkSDAoEbm90",
            "ZRgCIAEoCRIXCg9yZXZva2VkX3VuaXhfbXMYAyABKAMiWQofTGlzdFJldm9r",
            "ZWRDZXJ0aWZpY2F0ZXNSZXNwb25zZRI2CgxjZXJ0aWZpY2F0ZXMYASADKAsy",
            "IC5hdWRpb193b3JrZXIuUmV2b2tlZENlcnRpZmljYXRlIjoKFVJlcXVlc3RS",
            "ZXN0YXJ0UmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSDgoGcmVhc29uGAIg",
            "ASgJIpMBChZSZXF1ZXN0UmVzdGFydFJlc3BvbnNlEhEKCXVzZXJfZGF0YRgB",
            "IAEoBRIvCgZzdGF0dXMYAiABKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rp",
            "b25TdGF0dXMSDQoFZXJyb3IYAyABKAkSDQoFdG9rZW4YBCABKAkSFwoPZXhw",
            "aXJlc191bml4X21zGAUgASgDIjkKFUNvbmZpcm1SZXN0YXJ0UmVxdWVzdBIR",
            "Cgl1c2VyX2RhdGEYASABKAUSDQoFdG9rZW4YAiABKAkiawoWQ29uZmlybVJl",
            "c3RhcnRSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIg",
            "ASgOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzEg0KBWVycm9y",
            "GAMgASgJKqABCg1ScGNTdHJlYW1UeXBlEh8KG1JQQ19TVFJFQU1fVFlQRV9V",
            "TlNQRUNJRklFRBAAEiQKIFJQQ19TVFJFQU1fVFlQRV9DTElFTlRfU1RSRUFN",
            "SU5HEAESJAogUlBDX1NUUkVBTV9UWVBFX1NFUlZFUl9TVFJFQU1JTkcQAhIi",
            "Ch5SUENfU1RSRUFNX1RZUEVfQklESV9TVFJFQU1JTkcQAypiCgxHcnBjQXV0",
            "aE1vZGUSFgoSR1JQQ19BVVRIX01PREVfT0ZGEAASHQoZR1JQQ19BVVRIX01P",
            "REVfUEVSTUlTU0lWRRABEhsKF0dSUENfQVVUSF9NT0RFX1JFUVVJUkVEEAIq",
            "lAEKCEF1dGhSb2xlEhkKFUFVVEhfUk9MRV9VTlNQRUNJRklFRBAAEhQKEEFV",
            "VEhfUk9MRV9WSUVXRVIQARIWChJBVVRIX1JPTEVfT1BFUkFUT1IQAhIWChJB",
            "VVRIX1JPTEVfRU5HSU5FRVIQAxITCg9BVVRIX1JPTEVfQURNSU4QBBISCg5B",
            "VVRIX1JPTEVfUEVFUhAFKpsBChFBdXRoUHJpbmNpcGFsS2luZBIhCh1BVVRI",
            "X1BSSU5DSVBBTF9LSU5EX0FOT05ZTU9VUxAAEh8KG0FVVEhfUFJJTkNJUEFM",
            "X0tJTkRfQVBJX0tFWRABEh0KGUFVVEhfUFJJTkNJUEFMX0tJTkRfTE9DQUwQ",
            "AhIjCh9BVVRIX1BSSU5DSVBBTF9LSU5EX0NFUlRJRklDQVRFEAMy1AoKC0F1",
            "dGhTZXJ2aWNlEkgKDUdldEF1dGhTdGF0dXMSFi5nb29nbGUucHJvdG9idWYu",
            "RW1wdHkaGC5hdWRpb193b3JrZXIuQXV0aFN0YXR1cyIF6uAYAQYSWQoLU2V0",
            "QXV0aE1vZGUSIC5hdWRpb193b3JrZXIuU2V0QXV0aE1vZGVSZXF1ZXN0GiEu",
            "YXVkaW9fd29ya2VyLlNldEF1dGhNb2RlUmVzcG9uc2UiBergGAEEElwKDENy",
            "ZWF0ZUFwaUtleRIhLmF1ZGlvX3dvcmtlci5DcmVhdGVBcGlLZXlSZXF1ZXN0",
            "GiIuYXVkaW9fd29ya2VyLkNyZWF0ZUFwaUtleVJlc3BvbnNlIgXq4BgBBBJP",
            "CgtMaXN0QXBpS2V5cxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRohLmF1ZGlv",
            "X3dvcmtlci5MaXN0QXBpS2V5c1Jlc3BvbnNlIgXq4BgBBBJcCgxSZXZva2VB",
            "cGlLZXkSIS5hdWRpb193b3JrZXIuUmV2b2tlQXBpS2V5UmVxdWVzdBoiLmF1",
            "ZGlvX3dvcmtlci5SZXZva2VBcGlLZXlSZXNwb25zZSIF6uAYAQQSawoRUmV2",
            "b2tlQ2VydGlmaWNhdGUSJi5hdWRpb193b3JrZXIuUmV2b2tlQ2VydGlmaWNh",
            "dGVSZXF1ZXN0GicuYXVkaW9fd29ya2VyLlJldm9rZUNlcnRpZmljYXRlUmVz",
            "cG9uc2UiBergGAEEEmcKF0xpc3RSZXZva2VkQ2VydGlmaWNhdGVzEhYuZ29v",
            "Z2xlLnByb3RvYnVmLkVtcHR5Gi0uYXVkaW9fd29ya2VyLkxpc3RSZXZva2Vk",
            "Q2VydGlmaWNhdGVzUmVzcG9uc2UiBergGAEEEmIKDlJlcXVlc3RSZXN0YXJ0",
            "EiMuYXVkaW9fd29ya2VyLlJlcXVlc3RSZXN0YXJ0UmVxdWVzdBokLmF1ZGlv",
            "X3dvcmtlci5SZXF1ZXN0UmVzdGFydFJlc3BvbnNlIgXq4BgBBBJiCg5Db25m",
            "aXJtUmVzdGFydBIjLmF1ZGlvX3dvcmtlci5Db25maXJtUmVzdGFydFJlcXVl",
            "c3QaJC5hdWRpb193b3JrZXIuQ29uZmlybVJlc3RhcnRSZXNwb25zZSIF6uAY",
            "AQQSYQoUTGlzdEFjdGl2ZVJwY1N0cmVhbXMSFi5nb29nbGUucHJvdG9idWYu",
            "RW1wdHkaKi5hdWRpb193b3JrZXIuTGlzdEFjdGl2ZVJwY1N0cmVhbXNSZXNw",
            "b25zZSIF6uAYAQQSXwoNU2V0Q29udHJvbGxlchIiLmF1ZGlvX3dvcmtlci5T",
            "ZXRDb250cm9sbGVyUmVxdWVzdBojLmF1ZGlvX3dvcmtlci5TZXRDb250cm9s",
            "bGVyUmVzcG9uc2UiBergGAEEEmUKD0NsZWFyQ29udHJvbGxlchIkLmF1ZGlv",
            "X3dvcmtlci5DbGVhckNvbnRyb2xsZXJSZXF1ZXN0GiUuYXVkaW9fd29ya2Vy",
            "LkNsZWFyQ29udHJvbGxlclJlc3BvbnNlIgXq4BgBBBJrChFTZXRTdHJlYW1Q",
            "YXJ0bmVycxImLmF1ZGlvX3dvcmtlci5TZXRTdHJlYW1QYXJ0bmVyc1JlcXVl",
            "c3QaJy5hdWRpb193b3JrZXIuU2V0U3RyZWFtUGFydG5lcnNSZXNwb25zZSIF",
            "6uAYAQQSXQoSTGlzdFN0cmVhbVBhcnRuZXJzEhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5GiguYXVkaW9fd29ya2VyLkxpc3RTdHJlYW1QYXJ0bmVyc1Jlc3Bv",
            "bnNlIgXq4BgBAUIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3Ni",
            "BnByb3RvMw=="));
      // The dependency array reads the Descriptor of the Empty well-known type, SharedReflection
      // and PermissionsReflection, which runs their static constructors first. It must match the
      // imports recorded in the bytes in both count and order, or the library throws while
      // validating. The outer GeneratedClrTypeInfo lists four top-level enum types and thirty
      // message types in positional order, with null for file-level extensions. Each message entry
      // supplies its type, its static Parser and its C# property names in field order. The four
      // trailing nulls mean no oneofs, nested enums, extensions or nested messages. For example,
      // ActiveRpcStream lists eleven names that line up with its eleven fields. A name that does
      // not match a real property breaks reflection access.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.RpcStreamType), typeof(global::ValbeLia.Protos.GrpcAuthMode), typeof(global::ValbeLia.Protos.AuthRole), typeof(global::ValbeLia.Protos.AuthPrincipalKind), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamPartnerCertificate), global::ValbeLia.Protos.StreamPartnerCertificate.Parser, new[]{ "Fingerprint", "Subject", "NotAfter", "Pem" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetStreamPartnersRequest), global::ValbeLia.Protos.SetStreamPartnersRequest.Parser, new[]{ "UserData", "CertificatePems" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetStreamPartnersResponse), global::ValbeLia.Protos.SetStreamPartnersResponse.Parser, new[]{ "UserData", "Status", "Error", "Partners" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListStreamPartnersResponse), global::ValbeLia.Protos.ListStreamPartnersResponse.Parser, new[]{ "Partners" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ActiveRpcStream), global::ValbeLia.Protos.ActiveRpcStream.Parser, new[]{ "Id", "Method", "Type", "Peer", "Transport", "Address", "Port", "Caller", "StartedUnixMs", "MessagesSent", "MessagesReceived" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListActiveRpcStreamsResponse), global::ValbeLia.Protos.ListActiveRpcStreamsResponse.Parser, new[]{ "Streams", "SampledUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AuthPrincipal), global::ValbeLia.Protos.AuthPrincipal.Parser, new[]{ "Kind", "Id", "Name", "Role", "CertificateSerial", "Uri" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AuthStatus), global::ValbeLia.Protos.AuthStatus.Parser, new[]{ "Mode", "CoreId", "Tls", "LocalSocketPath", "ActiveApiKeys", "Caller", "TokenLifetimeSeconds", "ClientCertificateLifetimeSeconds", "WouldRefuseCount", "BadCredentialCount", "ClientCertificates", "CoreUri", "CallerPermissions", "Controller", "TrustedCas" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ControllerInfo), global::ValbeLia.Protos.ControllerInfo.Parser, new[]{ "AdminId", "AdminName", "AdminUrl", "Contact", "CaSha256", "SetUnixMs", "SetBy", "PanelAuthPublicKey", "PanelAuthKeyEndorsement", "PanelAuthCoreSecret" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.TrustedCa), global::ValbeLia.Protos.TrustedCa.Parser, new[]{ "Subject", "Sha256" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetControllerRequest), global::ValbeLia.Protos.SetControllerRequest.Parser, new[]{ "UserData", "Controller" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetControllerResponse), global::ValbeLia.Protos.SetControllerResponse.Parser, new[]{ "UserData", "Status", "Error", "Controller" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ClearControllerRequest), global::ValbeLia.Protos.ClearControllerRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ClearControllerResponse), global::ValbeLia.Protos.ClearControllerResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAuthModeRequest), global::ValbeLia.Protos.SetAuthModeRequest.Parser, new[]{ "UserData", "Mode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAuthModeResponse), global::ValbeLia.Protos.SetAuthModeResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ApiKeyInfo), global::ValbeLia.Protos.ApiKeyInfo.Parser, new[]{ "Id", "Name", "Role", "CreatedUnixMs", "ExpiresUnixMs", "LastUsedUnixMs", "Revoked" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CreateApiKeyRequest), global::ValbeLia.Protos.CreateApiKeyRequest.Parser, new[]{ "UserData", "Name", "Role", "LifetimeSeconds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CreateApiKeyResponse), global::ValbeLia.Protos.CreateApiKeyResponse.Parser, new[]{ "UserData", "Status", "Error", "ApiKey", "Info" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListApiKeysResponse), global::ValbeLia.Protos.ListApiKeysResponse.Parser, new[]{ "Keys" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevokeApiKeyRequest), global::ValbeLia.Protos.RevokeApiKeyRequest.Parser, new[]{ "UserData", "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevokeApiKeyResponse), global::ValbeLia.Protos.RevokeApiKeyResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevokeCertificateRequest), global::ValbeLia.Protos.RevokeCertificateRequest.Parser, new[]{ "UserData", "Serial", "Note" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevokeCertificateResponse), global::ValbeLia.Protos.RevokeCertificateResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RevokedCertificate), global::ValbeLia.Protos.RevokedCertificate.Parser, new[]{ "Serial", "Note", "RevokedUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListRevokedCertificatesResponse), global::ValbeLia.Protos.ListRevokedCertificatesResponse.Parser, new[]{ "Certificates" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RequestRestartRequest), global::ValbeLia.Protos.RequestRestartRequest.Parser, new[]{ "UserData", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RequestRestartResponse), global::ValbeLia.Protos.RequestRestartResponse.Parser, new[]{ "UserData", "Status", "Error", "Token", "ExpiresUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConfirmRestartRequest), global::ValbeLia.Protos.ConfirmRestartRequest.Parser, new[]{ "UserData", "Token" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConfirmRestartResponse), global::ValbeLia.Protos.ConfirmRestartResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
