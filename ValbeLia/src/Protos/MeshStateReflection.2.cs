#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from mesh_state.proto</summary>
  public static class MeshStateReflection {

    #region Descriptor
    /// <summary>
    /// Callers get the descriptor only here; message types and reflection-based tools such as JSON
    /// formatting or type registries read it to learn field names, numbers and types. Any access
    /// runs the static constructor first, so the value is set before it is returned. If that
    /// constructor threw, every access throws TypeInitializationException instead.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the same instance on every call, because the backing field is written only in the
      // static constructor.
      get { return descriptor; }
    }
    /// <summary>
    /// Has exactly one writer in this class, the static constructor below, and nothing replaces it
    /// afterwards, so everything that reads the descriptor shares one object.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain and blocks other threads until it
    /// finishes, so concurrent first readers never see a half-built descriptor. The order inside is
    /// fixed: the bytes must be decoded before FromGeneratedCode can parse them.
    /// </summary>
    static MeshStateReflection() {
      // The Base64 text is split into many short literals and joined back with string.Concat
      // before decoding, so the pieces must stay byte-exact and in order. Editing one character
      // changes or corrupts the serialized descriptor. A bad length or an invalid character makes
      // FromBase64String throw FormatException, which surfaces as a type initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChBtZXNoX3N0YXRlLnByb3RvEgxhdWRpb193b3JrZXIaDHNoYXJlZC5wcm90",
            "bxoOd2ViX3VzZXIucHJvdG8aD3BhcnR5bGluZS5wcm90byL7AQoKTWVzaEV4",
            "cG9ydBItCgtlbnRpdHlfdHlwZRgBIAEoDjIYLmF1ZGlvX3dvcmtlci5FbnRp",
            "dHlUeXBlEhIKCnNlc3Npb25faWQYAiABKA0SFQoNY2hhbm5lbF9jb3VudBgD",
            "IAEoDRIMCgRuYW1lGAQgASgJEhYKDm11bHRpY2FzdF9wb3J0GAUgASgNEhQK",
            "DGxpbmVfY29yZV9pZBgGIAEoBRIPCgdsaW5lX2lkGAcgASgNEkYKGHBhcnR5",
            "X2xpbmVfdHJhbnNjcmlwdGlvbhgIIAEoCzIkLmF1ZGlvX3dvcmtlci5QYXJ0",
            "eUxpbmVUcmFuc2NyaXB0aW9uIoIBCgpNZXNoSW1wb3J0EhUKDW93bmVyX2Nv",
            "cmVfaWQYASABKAUSLQoLZW50aXR5X3R5cGUYAiABKA4yGC5hdWRpb193b3Jr",
            "ZXIuRW50aXR5VHlwZRISCgpzZXNzaW9uX2lkGAMgASgNEhQKDHJlY2VpdmVf",
            "cG9ydBgFIAEoDUoECAQQBSKbAgoNTWVzaENvcmVTdGF0ZRIPCgdjb3JlX2lk",
            "GAEgASgFEhoKEmFjdGl2ZV9pbnN0YW5jZV9pZBgCIAEoBRIWCg5mYWlsb3Zl",
            "cl9lcG9jaBgDIAEoBBIpCgdleHBvcnRzGAogAygLMhguYXVkaW9fd29ya2Vy",
            "Lk1lc2hFeHBvcnQSKQoHaW1wb3J0cxgLIAMoCzIYLmF1ZGlvX3dvcmtlci5N",
            "ZXNoSW1wb3J0EhUKDWNvbmZpZ3VyYXRpb24YDCABKAwSHgoWY29uZmlndXJh",
            "dGlvbl9yZXZpc2lvbhgNIAEoBBIaChJhY3RpdmF0aW9uX3BsYW5uZWQYDiAB",
            "KAgSHAoUcHJldmlvdXNfaW5zdGFuY2VfaWQYDyABKAUifwoNRmFpbG92ZXJH",
            "cm91cBIPCgdjb3JlX2lkGAEgASgFEhsKE3ByaW1hcnlfaW5zdGFuY2VfaWQY",
            "AiABKAUSGwoTc3RhbmRieV9pbnN0YW5jZV9pZBgDIAEoBRIPCgdob2xkX21z",
            "GAQgASgNEhIKCnZpcnR1YWxfaXAYBSABKAkidQoQU3RhbmRieVJlYWRpbmVz",
            "cxITCgtpbnN0YW5jZV9pZBgBIAEoBRINCgVyZWFkeRgCIAEoCBIOCgZyZWFz",
            "b24YAyABKAkSHgoWY29uZmlndXJhdGlvbl9yZXZpc2lvbhgEIAEoBBINCgVl",
            "cG9jaBgFIAEoBCJvCgxNZXNoV2ViVXNlcnMSEwoLaW5pdGlhbGl6ZWQYASAB",
            "KAgSJAoFdXNlcnMYAiADKAsyFS5hdWRpb193b3JrZXIuV2ViVXNlchIkCgVy",
            "b2xlcxgDIAMoCzIVLmF1ZGlvX3dvcmtlci5XZWJSb2xlIkAKCUNvcmVSb3V0",
            "ZRIWCg5wdWJsaWNfd2ViX3VybBgBIAEoCRIbChNhY2NlcHRpbmdfbmV3X3Vz",
            "ZXJzGAIgASgIIr0BCg1DbGllbnRSb3V0aW5nEhAKCHJldmlzaW9uGAEgASgE",
            "EhkKEXByZWZlcnJlZF9jb3JlX2lkGAIgASgFEjcKBnJvdXRlcxgDIAMoCzIn",
            "LmF1ZGlvX3dvcmtlci5DbGllbnRSb3V0aW5nLlJvdXRlc0VudHJ5GkYKC1Jv",
            "dXRlc0VudHJ5EgsKA2tleRgBIAEoBRImCgV2YWx1ZRgCIAEoCzIXLmF1ZGlv",
            "X3dvcmtlci5Db3JlUm91dGU6AjgBIkAKEFNldENsaWVudFJvdXRpbmcSLAoH",
            "cm91dGluZxgBIAEoCzIbLmF1ZGlvX3dvcmtlci5DbGllbnRSb3V0aW5nIsEE",
            "CglNZXNoU3RhdGUSFQoNYXBwbGllZF9pbmRleBgBIAEoBBIxCgVjb3JlcxgC",
            "IAMoCzIiLmF1ZGlvX3dvcmtlci5NZXNoU3RhdGUuQ29yZXNFbnRyeRItCgl3",
            "ZWJfdXNlcnMYAyABKAsyGi5hdWRpb193b3JrZXIuTWVzaFdlYlVzZXJzEkQK",
            "D2ZhaWxvdmVyX2dyb3VwcxgEIAMoCzIrLmF1ZGlvX3dvcmtlci5NZXNoU3Rh",
            "dGUuRmFpbG92ZXJHcm91cHNFbnRyeRJIChFzdGFuZGJ5X3JlYWRpbmVzcxgF",
            "IAMoCzItLmF1ZGlvX3dvcmtlci5NZXNoU3RhdGUuU3RhbmRieVJlYWRpbmVz",
            "c0VudHJ5EjMKDmNsaWVudF9yb3V0aW5nGAYgASgLMhsuYXVkaW9fd29ya2Vy",
            "LkNsaWVudFJvdXRpbmcaSQoKQ29yZXNFbnRyeRILCgNrZXkYASABKAUSKgoF",
            "dmFsdWUYAiABKAsyGy5hdWRpb193b3JrZXIuTWVzaENvcmVTdGF0ZToCOAEa",
            "UgoTRmFpbG92ZXJHcm91cHNFbnRyeRILCgNrZXkYASABKAUSKgoFdmFsdWUY",
            "AiABKAsyGy5hdWRpb193b3JrZXIuRmFpbG92ZXJHcm91cDoCOAEaVwoVU3Rh",
            "bmRieVJlYWRpbmVzc0VudHJ5EgsKA2tleRgBIAEoBRItCgV2YWx1ZRgCIAEo",
            "CzIeLmF1ZGlvX3dvcmtlci5TdGFuZGJ5UmVhZGluZXNzOgI4ASJwCg5TZXRD",
            "b3JlRXhwb3J0cxIPCgdjb3JlX2lkGAEgASgFEg0KBWVwb2NoGAIgASgEEikK",
            "B2V4cG9ydHMYAyADKAsyGC5hdWRpb193b3JrZXIuTWVzaEV4cG9ydBITCgtp",
            "bnN0YW5jZV9pZBgEIAEoBSJwCg5TZXRDb3JlSW1wb3J0cxIPCgdjb3JlX2lk",
            "GAEgASgFEg0KBWVwb2NoGAIgASgEEikKB2ltcG9ydHMYAyADKAsyGC5hdWRp",
            "b193b3JrZXIuTWVzaEltcG9ydBITCgtpbnN0YW5jZV9pZBgEIAEoBSJiChRT",
            "ZXRDb3JlQ29uZmlndXJhdGlvbhIPCgdjb3JlX2lkGAEgASgFEg0KBWVwb2No",
            "GAIgASgEEhMKC2luc3RhbmNlX2lkGAMgASgFEhUKDWNvbmZpZ3VyYXRpb24Y",
            "BCABKAwiPgoQU2V0RmFpbG92ZXJHcm91cBIqCgVncm91cBgBIAEoCzIbLmF1",
            "ZGlvX3dvcmtlci5GYWlsb3Zlckdyb3VwIiYKE1JlbW92ZUZhaWxvdmVyR3Jv",
            "dXASDwoHY29yZV9pZBgBIAEoBSJYChBGYWlsb3ZlckFjdGl2YXRlEg8KB2Nv",
            "cmVfaWQYASABKAUSEwoLaW5zdGFuY2VfaWQYAiABKAUSDQoFZXBvY2gYAyAB",
            "KAQSDwoHcGxhbm5lZBgEIAEoCCJCCg1SZXBvcnRTdGFuZGJ5EjEKCXJlYWRp",
            "bmVzcxgBIAEoCzIeLmF1ZGlvX3dvcmtlci5TdGFuZGJ5UmVhZGluZXNzIloK",
            "DFdlYlVzZXJzU2VlZBIkCgV1c2VycxgBIAMoCzIVLmF1ZGlvX3dvcmtlci5X",
            "ZWJVc2VyEiQKBXJvbGVzGAIgAygLMhUuYXVkaW9fd29ya2VyLldlYlJvbGUi",
            "zAEKDVdlYlVzZXJVcGRhdGUSDwoHdXNlcl9pZBgBIAEoCRIQCghyb2xlX2lk",
            "cxgCIAMoDRIWCg5mb3JjZWRfcm9sZV9pZBgDIAEoDRIcChRhbGxvd19lbXB0",
            "eV9wYXNzd29yZBgEIAEoCBIXCg9kZWZhdWx0X3JvbGVfaWQYBSABKA0SNAoL",
            "YXV0aF9zb3VyY2UYBiABKA4yHy5hdWRpb193b3JrZXIuV2ViVXNlckF1dGhT",
            "b3VyY2USEwoLcmVzZXRfdG9rZW4YByABKAkiMwoLV2ViUm9sZXNTZXQSJAoF",
            "cm9sZXMYASADKAsyFS5hdWRpb193b3JrZXIuV2ViUm9sZSIiCg5XZWJSb2xl",
            "c1JlbW92ZRIQCghyb2xlX2lkcxgBIAMoDSKXAQoSV2ViVXNlclNldFBhc3N3",
            "b3JkEg8KB3VzZXJfaWQYASABKAkSFQoNcGFzc3dvcmRfaGFzaBgCIAEoCRIb",
            "ChNleHBlY3RlZF9nZW5lcmF0aW9uGAMgASgNEhwKFGV4cGVjdGVkX3Jlc2V0",
            "X3Rva2VuGAQgASgJEh4KFmV4cGVjdGVkX3Bhc3N3b3JkX2hhc2gYBSABKAki",
            "NAoNV2ViVXNlckNyZWF0ZRIjCgR1c2VyGAEgASgLMhUuYXVkaW9fd29ya2Vy",
            "LldlYlVzZXIiNAoMV2ViVXNlclJlc2V0Eg8KB3VzZXJfaWQYASABKAkSEwoL",
            "cmVzZXRfdG9rZW4YAiABKAkiIAoNV2ViVXNlckRlbGV0ZRIPCgd1c2VyX2lk",
            "GAEgASgJItMHCglNZXNoRW50cnkSOAoQc2V0X2NvcmVfZXhwb3J0cxgBIAEo",
            "CzIcLmF1ZGlvX3dvcmtlci5TZXRDb3JlRXhwb3J0c0gAEjgKEHNldF9jb3Jl",
            "X2ltcG9ydHMYAiABKAsyHC5hdWRpb193b3JrZXIuU2V0Q29yZUltcG9ydHNI",
            "ABI0Cg53ZWJfdXNlcnNfc2VlZBgDIAEoCzIaLmF1ZGlvX3dvcmtlci5XZWJV",
            "c2Vyc1NlZWRIABJBChV3ZWJfdXNlcl9zZXRfcGFzc3dvcmQYBCABKAsyIC5h",
            "dWRpb193b3JrZXIuV2ViVXNlclNldFBhc3N3b3JkSAASNgoPd2ViX3VzZXJf",
            "Y3JlYXRlGAUgASgLMhsuYXVkaW9fd29ya2VyLldlYlVzZXJDcmVhdGVIABI0",
            "Cg53ZWJfdXNlcl9yZXNldBgGIAEoCzIaLmF1ZGlvX3dvcmtlci5XZWJVc2Vy",
            "UmVzZXRIABI2Cg93ZWJfdXNlcl9kZWxldGUYByABKAsyGy5hdWRpb193b3Jr",
            "ZXIuV2ViVXNlckRlbGV0ZUgAEkQKFnNldF9jb3JlX2NvbmZpZ3VyYXRpb24Y",
            "CCABKAsyIi5hdWRpb193b3JrZXIuU2V0Q29yZUNvbmZpZ3VyYXRpb25IABI8",
            "ChJzZXRfZmFpbG92ZXJfZ3JvdXAYCSABKAsyHi5hdWRpb193b3JrZXIuU2V0",
            "RmFpbG92ZXJHcm91cEgAEkIKFXJlbW92ZV9mYWlsb3Zlcl9ncm91cBgKIAEo",
            "CzIhLmF1ZGlvX3dvcmtlci5SZW1vdmVGYWlsb3Zlckdyb3VwSAASOwoRZmFp",
            "bG92ZXJfYWN0aXZhdGUYCyABKAsyHi5hdWRpb193b3JrZXIuRmFpbG92ZXJB",
            "Y3RpdmF0ZUgAEjUKDnJlcG9ydF9zdGFuZGJ5GAwgASgLMhsuYXVkaW9fd29y",
            "a2VyLlJlcG9ydFN0YW5kYnlIABI2Cg93ZWJfdXNlcl91cGRhdGUYDSABKAsy",
            "Gy5hdWRpb193b3JrZXIuV2ViVXNlclVwZGF0ZUgAEjIKDXdlYl9yb2xlc19z",
            "ZXQYDiABKAsyGS5hdWRpb193b3JrZXIuV2ViUm9sZXNTZXRIABI4ChB3ZWJf",
            "cm9sZXNfcmVtb3ZlGBAgASgLMhwuYXVkaW9fd29ya2VyLldlYlJvbGVzUmVt",
            "b3ZlSAASPAoSc2V0X2NsaWVudF9yb3V0aW5nGBEgASgLMh4uYXVkaW9fd29y",
            "a2VyLlNldENsaWVudFJvdXRpbmdIABINCgVtYWdpYxgPIAEoB0IECgJvcEIg",
            "qgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90b3NiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.WebUserReflection.Descriptor, global::ValbeLia.Protos.PartylineReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshExport), global::ValbeLia.Protos.MeshExport.Parser, new[]{ "EntityType", "SessionId", "ChannelCount", "Name", "MulticastPort", "LineCoreId", "LineId", "PartyLineTranscription" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshImport), global::ValbeLia.Protos.MeshImport.Parser, new[]{ "OwnerCoreId", "EntityType", "SessionId", "ReceivePort" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshCoreState), global::ValbeLia.Protos.MeshCoreState.Parser, new[]{ "CoreId", "ActiveInstanceId", "FailoverEpoch", "Exports", "Imports", "Configuration", "ConfigurationRevision", "ActivationPlanned", "PreviousInstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.FailoverGroup), global::ValbeLia.Protos.FailoverGroup.Parser, new[]{ "CoreId", "PrimaryInstanceId", "StandbyInstanceId", "HoldMs", "VirtualIp" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StandbyReadiness), global::ValbeLia.Protos.StandbyReadiness.Parser, new[]{ "InstanceId", "Ready", "Reason", "ConfigurationRevision", "Epoch" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshWebUsers), global::ValbeLia.Protos.MeshWebUsers.Parser, new[]{ "Initialized", "Users", "Roles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CoreRoute), global::ValbeLia.Protos.CoreRoute.Parser, new[]{ "PublicWebUrl", "AcceptingNewUsers" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ClientRouting), global::ValbeLia.Protos.ClientRouting.Parser, new[]{ "Revision", "PreferredCoreId", "Routes" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetClientRouting), global::ValbeLia.Protos.SetClientRouting.Parser, new[]{ "Routing" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshState), global::ValbeLia.Protos.MeshState.Parser, new[]{ "AppliedIndex", "Cores", "WebUsers", "FailoverGroups", "StandbyReadiness", "ClientRouting" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, null, null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetCoreExports), global::ValbeLia.Protos.SetCoreExports.Parser, new[]{ "CoreId", "Epoch", "Exports", "InstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetCoreImports), global::ValbeLia.Protos.SetCoreImports.Parser, new[]{ "CoreId", "Epoch", "Imports", "InstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetCoreConfiguration), global::ValbeLia.Protos.SetCoreConfiguration.Parser, new[]{ "CoreId", "Epoch", "InstanceId", "Configuration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetFailoverGroup), global::ValbeLia.Protos.SetFailoverGroup.Parser, new[]{ "Group" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveFailoverGroup), global::ValbeLia.Protos.RemoveFailoverGroup.Parser, new[]{ "CoreId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.FailoverActivate), global::ValbeLia.Protos.FailoverActivate.Parser, new[]{ "CoreId", "InstanceId", "Epoch", "Planned" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ReportStandby), global::ValbeLia.Protos.ReportStandby.Parser, new[]{ "Readiness" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUsersSeed), global::ValbeLia.Protos.WebUsersSeed.Parser, new[]{ "Users", "Roles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUserUpdate), global::ValbeLia.Protos.WebUserUpdate.Parser, new[]{ "UserId", "RoleIds", "ForcedRoleId", "AllowEmptyPassword", "DefaultRoleId", "AuthSource", "ResetToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebRolesSet), global::ValbeLia.Protos.WebRolesSet.Parser, new[]{ "Roles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebRolesRemove), global::ValbeLia.Protos.WebRolesRemove.Parser, new[]{ "RoleIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUserSetPassword), global::ValbeLia.Protos.WebUserSetPassword.Parser, new[]{ "UserId", "PasswordHash", "ExpectedGeneration", "ExpectedResetToken", "ExpectedPasswordHash" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUserCreate), global::ValbeLia.Protos.WebUserCreate.Parser, new[]{ "User" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUserReset), global::ValbeLia.Protos.WebUserReset.Parser, new[]{ "UserId", "ResetToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUserDelete), global::ValbeLia.Protos.WebUserDelete.Parser, new[]{ "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MeshEntry), global::ValbeLia.Protos.MeshEntry.Parser, new[]{ "SetCoreExports", "SetCoreImports", "WebUsersSeed", "WebUserSetPassword", "WebUserCreate", "WebUserReset", "WebUserDelete", "SetCoreConfiguration", "SetFailoverGroup", "RemoveFailoverGroup", "FailoverActivate", "ReportStandby", "WebUserUpdate", "WebRolesSet", "WebRolesRemove", "SetClientRouting", "Magic" }, new[]{ "Op" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
