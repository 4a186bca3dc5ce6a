/*
 * Builds the protobuf file descriptor for the intermesh configuration messages and enums once, and
 * exposes it through a read-only static property. The static constructor decodes an embedded
 * base64 blob that holds the serialized descriptor. It then passes that blob to
 * FileDescriptor.FromGeneratedCode, along with the descriptors of three files it depends on and a
 * table tying each descriptor entry to its CLR type. That table covers two enums and 36 message
 * classes, each listed with its parser and property names. The static constructor runs before the
 * first access to Descriptor, so each dependency descriptor is built on demand, ahead of this one.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from intermesh_configuration.proto</summary>
  public static partial class IntermeshConfigurationReflection {

    #region Descriptor
    /// <summary>
    /// Holds the single descriptor instance for this file. It is assigned only in the static
    /// constructor and never reassigned, so every reader sees the same object. No locking is
    /// needed: the runtime runs a static constructor once and blocks other threads until it
    /// finishes, so no caller can see this field while it is still null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Touching this property triggers the static constructor. The first caller pays for decoding
    /// and cross-linking the descriptor, and later callers get the cached object. If the static
    /// constructor threw, for instance on a malformed blob or a failing dependency, the runtime
    /// raises TypeInitializationException on this access and on every later one instead of
    /// returning null.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field directly with no lazy check, which is valid because type initialization
      // has completed before this getter body can run.
      get { return descriptor; }
    }

    /// <summary>
    /// Works in two steps whose order matters: the byte array must be fully decoded before
    /// FromGeneratedCode can parse it, and the dependency descriptors must exist when that call
    /// links type references. Reading SharedReflection.Descriptor, PermissionsReflection.Descriptor
    /// and MeshStateReflection.Descriptor in the argument list runs their own static constructors
    /// first. A failure in any of them therefore also becomes a failure to initialize this class.
    /// </summary>
    static IntermeshConfigurationReflection() {
      // The descriptor bytes are stored as many short base64 pieces, which string.Concat joins
      // into one string before Convert.FromBase64String decodes it. The split points carry no
      // meaning; only the combined text must be valid base64, with a length that is a multiple of
      // four. Editing a piece by hand changes the decoded descriptor, and decoding can then throw
      // FormatException or the later parse can fail. The blob has to change as a whole and stay
      // consistent with the type table passed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch1pbnRlcm1lc2hfY29uZmlndXJhdGlvbi5wcm90bxIMYXVkaW9fd29ya2Vy",
            "GgxzaGFyZWQucHJvdG8aEXBlcm1pc3Npb25zLnByb3RvGhBtZXNoX3N0YXRl",
            "LnByb3RvIu4BChtJbnRlcm1lc2hBdWRpb0NvbmZpZ3VyYXRpb24SIgoFY29k",
            "ZWMYASABKA4yEy5hdWRpb193b3JrZXIuQ29kZWMSHgoWc3RyZWFtX2FsbG9j",
            "YXRpb25fc2l6ZRgCIAEoBRIYChBwb3J0X3JhbmdlX3N0YXJ0GAMgASgFEhYK",
            "DnBvcnRfcmFuZ2VfZW5kGAQgASgFEj4KD2RlbGl2ZXJ5X21ldGhvZBgFIAEo",
            "DjIlLmF1ZGlvX3dvcmtlci5JbnRlcm1lc2hEZWxpdmVyeU1ldGhvZBIZChFt",
            "dWx0aWNhc3RfYWRkcmVzcxgGIAEoCSK+AQoPSW50ZXJtZXNoRGV2aWNlEgwK",
            "BG5hbWUYASABKAkSFQoNcmFmdF9lbmRwb2ludBgCIAEoCRJHChRhdWRpb19j",
            "b25maWd1cmF0aW9ucxgDIAMoCzIpLmF1ZGlvX3dvcmtlci5JbnRlcm1lc2hB",
            "dWRpb0NvbmZpZ3VyYXRpb24SFQoNZ3JwY19lbmRwb2ludBgEIAEoCRIWCg5y",
            "YWZ0X3NlcnZlcl9pZBgFIAEoBRIOCgZtZW1iZXIYBiABKAgiWgoXU2V0Q2xp",
            "ZW50Um91dGluZ1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEiwKB3JvdXRp",
            "bmcYAiABKAsyGy5hdWRpb193b3JrZXIuQ2xpZW50Um91dGluZyJYChdTZXRG",
            "YWlsb3Zlckdyb3VwUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSKgoFZ3Jv",
            "dXAYAiABKAsyGy5hdWRpb193b3JrZXIuRmFpbG92ZXJHcm91cCJAChpSZW1v",
            "dmVGYWlsb3Zlckdyb3VwUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSDwoH",
            "Y29yZV9pZBgCIAEoBSItChhHZXRGYWlsb3ZlclN0YXR1c1JlcXVlc3QSEQoJ",
            "dXNlcl9kYXRhGAEgASgFIr0BChNGYWlsb3Zlckdyb3VwU3RhdHVzEioKBWdy",
            "b3VwGAEgASgLMhsuYXVkaW9fd29ya2VyLkZhaWxvdmVyR3JvdXASGgoSYWN0",
            "aXZlX2luc3RhbmNlX2lkGAIgASgFEg0KBWVwb2NoGAMgASgEEh4KFmNvbmZp",
            "Z3VyYXRpb25fcmV2aXNpb24YBCABKAQSLwoHc3RhbmRieRgFIAEoCzIeLmF1",
            "ZGlvX3dvcmtlci5TdGFuZGJ5UmVhZGluZXNzIpUBChlHZXRGYWlsb3ZlclN0",
            "YXR1c1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRITCgtpbnN0YW5jZV9p",
            "ZBgCIAEoBRIPCgdjb3JlX2lkGAMgASgFEgwKBHJvbGUYBCABKAkSMQoGZ3Jv",
            "dXBzGAUgAygLMiEuYXVkaW9fd29ya2VyLkZhaWxvdmVyR3JvdXBTdGF0dXMi",
            "NQoURmV0Y2hNZXNoRmlsZVJlcXVlc3QSDwoHY29yZV9pZBgBIAEoBRIMCgRw",
            "YXRoGAIgASgJIjMKFUZldGNoTWVzaEZpbGVSZXNwb25zZRIMCgRkYXRhGAEg",
            "ASgMEgwKBHNpemUYAiABKAQiTgoTU3dpdGNoQWN0aXZlUmVxdWVzdBIRCgl1",
            "c2VyX2RhdGEYASABKAUSDwoHY29yZV9pZBgCIAEoBRITCgtpbnN0YW5jZV9p",
            "ZBgDIAEoBSIoChNHZXRNZXNoU3RhdGVSZXF1ZXN0EhEKCXVzZXJfZGF0YRgB",
            "IAEoBSJiChRHZXRNZXNoU3RhdGVSZXNwb25zZRIRCgl1c2VyX2RhdGEYASAB",
            "KAUSJgoFc3RhdGUYAiABKAsyFy5hdWRpb193b3JrZXIuTWVzaFN0YXRlEg8K",
            "B2NvcmVfaWQYAyABKAUivQEKEUludGVybWVzaFNldHRpbmdzEhQKB2VuYWJs",
            "ZWQYASABKAhIAIgBARIaCg1yYWZ0X2VuZHBvaW50GAIgASgJSAGIAQESGwoO",
            "cmFmdF9zZXJ2ZXJfaWQYAyABKAVIAogBARIYCgtkZXZpY2VfbmFtZRgEIAEo",
            "CUgDiAEBQgoKCF9lbmFibGVkQhAKDl9yYWZ0X2VuZHBvaW50QhEKD19yYWZ0",
            "X3NlcnZlcl9pZEIOCgxfZGV2aWNlX25hbWUiQAoaU2V0SW50ZXJtZXNoRW5h",
            "YmxlZFJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEg8KB2VuYWJsZWQYAiAB",
            "KAgiMAobR2V0SW50ZXJtZXNoU2V0dGluZ3NSZXF1ZXN0EhEKCXVzZXJfZGF0",
            "YRgBIAEoBSJkChxHZXRJbnRlcm1lc2hTZXR0aW5nc1Jlc3BvbnNlEhEKCXVz",
            "ZXJfZGF0YRgBIAEoBRIxCghzZXR0aW5ncxgCIAEoCzIfLmF1ZGlvX3dvcmtl",
            "ci5JbnRlcm1lc2hTZXR0aW5ncyJjChtTZXRJbnRlcm1lc2hTZXR0aW5nc1Jl",
            "cXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEjEKCHNldHRpbmdzGAIgASgLMh8u",
            "YXVkaW9fd29ya2VyLkludGVybWVzaFNldHRpbmdzIjIKHUdldEludGVybWVz",
            "aE5vZGVTdGF0dXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSI1CiBTdHJl",
            "YW1JbnRlcm1lc2hOb2RlU3RhdHVzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUiogMKE0ludGVybWVzaE5vZGVTdGF0dXMSEQoJdXNlcl9kYXRhGAEgASgF",
            "Ei8KBXN0YXRlGAIgASgOMiAuYXVkaW9fd29ya2VyLkludGVybWVzaE5vZGVT",
            "dGF0ZRINCgVlcnJvchgDIAEoCRIPCgdlbmFibGVkGAQgASgIEhYKDnJhZnRf",
            "c2VydmVyX2lkGAUgASgFEhUKDXJhZnRfZW5kcG9pbnQYBiABKAkSEQoJcmFm",
            "dF9wb3J0GAcgASgDEhUKDWdycGNfZW5kcG9pbnQYCCABKAkSEwoLZGV2aWNl",
            "X25hbWUYCSABKAkSCwoDdGxzGAogASgIEhoKEnN0YXJ0ZWRfYXRfdW5peF9t",
            "cxgLIAEoAxIRCglsZWFkZXJfaWQYDCABKAUSGgoSbGVhZGVyX2RldmljZV9u",
            "YW1lGA0gASgJEg4KBmxlYWRlchgOIAEoCBIMCgR0ZXJtGA8gASgEEg8KB21l",
            "bWJlcnMYECABKA0SGQoRY29ubmVjdGVkX21lbWJlcnMYESABKA0SFwoPcGVu",
            "ZGluZ19kZXZpY2VzGBIgASgNIrYBChdJbnRlcm1lc2hBY3Rpb25SZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgASgOMh8uYXVkaW9f",
            "d29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzEg0KBWVycm9yGAMgASgJEhAKCHdh",
            "cm5pbmdzGAQgAygJEjYKC25vZGVfc3RhdHVzGAUgASgLMiEuYXVkaW9fd29y",
            "a2VyLkludGVybWVzaE5vZGVTdGF0dXMiNAofUmVzZXRJbnRlcm1lc2hNZW1i",
            "ZXJzaGlwUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUiZgogUmVzZXRJbnRl",
            "cm1lc2hNZW1iZXJzaGlwUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8K",
            "BnN0YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1",
            "cyJ5ChlBZGRJbnRlcm1lc2hEZXZpY2VSZXF1ZXN0EhEKCXVzZXJfZGF0YRgB",
            "IAEoBRIuCgdkZXZpY2VzGAIgAygLMh0uYXVkaW9fd29ya2VyLkludGVybWVz",
            "aERldmljZRIZChFsb2NhbF9kZXZpY2VfbmFtZRgDIAEoCSJgChpBZGRJbnRl",
            "cm1lc2hEZXZpY2VSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3Rh",
            "dHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIkcK",
            "HFJlbW92ZUludGVybWVzaERldmljZVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEg",
            "ASgFEhQKDGRldmljZV9uYW1lcxgCIAMoCSJjCh1SZW1vdmVJbnRlcm1lc2hE",
            "ZXZpY2VSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIg",
            "AygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIi8KGkdldElu",
            "dGVybWVzaERldmljZXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSJgChtH",
            "ZXRJbnRlcm1lc2hEZXZpY2VzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgF",
            "Ei4KB2RldmljZXMYAiADKAsyHS5hdWRpb193b3JrZXIuSW50ZXJtZXNoRGV2",
            "aWNlIjEKHFN0cmVhbUludGVybWVzaFN0YXR1c1JlcXVlc3QSEQoJdXNlcl9k",
            "YXRhGAEgASgFIsIBCh1TdHJlYW1JbnRlcm1lc2hTdGF0dXNSZXNwb25zZRIR",
            "Cgl1c2VyX2RhdGEYASABKAUSEwoLZGV2aWNlX25hbWUYAiABKAkSEQoJY29u",
            "bmVjdGVkGAMgASgIEg4KBm1lbWJlchgEIAEoCBIWCg5yYWZ0X3NlcnZlcl9p",
            "ZBgFIAEoBRIRCglsZWFkZXJfaWQYBiABKAUSDAoEdGVybRgHIAEoBBIMCgRy",
            "b2xlGAggASgJEg8KB2NvcmVfaWQYCSABKAUiKwoWR2V0UmFmdElkZW50aXR5",
            "UmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUirgEKF0dldFJhZnRJZGVudGl0",
            "eVJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIWCg5yYWZ0X3NlcnZlcl9p",
            "ZBgCIAEoBRIVCg1yYWZ0X2VuZHBvaW50GAMgASgJEhUKDWdycGNfZW5kcG9p",
            "bnQYBCABKAkSEwoLZGV2aWNlX25hbWUYBSABKAkSEQoJbGVhZGVyX2lkGAYg",
            "ASgFEhIKCm1lbWJlcl9pZHMYByADKAUiJQoQR2V0TGVhZGVyUmVxdWVzdBIR",
            "Cgl1c2VyX2RhdGEYASABKAUicwoRR2V0TGVhZGVyUmVzcG9uc2USEQoJdXNl",
            "cl9kYXRhGAEgASgFEhEKCWxlYWRlcl9pZBgCIAEoBRIcChRsZWFkZXJfZ3Jw",
            "Y19lbmRwb2ludBgDIAEoCRIaChJsZWFkZXJfZGV2aWNlX25hbWUYBCABKAkq",
            "WwoXSW50ZXJtZXNoRGVsaXZlcnlNZXRob2QSHgoaSU5URVJNRVNIX0RFTElW",
            "RVJZX1VOSUNBU1QQABIgChxJTlRFUk1FU0hfREVMSVZFUllfTVVMVElDQVNU",
            "EAEqwgEKEkludGVybWVzaE5vZGVTdGF0ZRIgChxJTlRFUk1FU0hfTk9ERV9T",
            "VEFURV9VTktOT1dOEAASIQodSU5URVJNRVNIX05PREVfU1RBVEVfRElTQUJM",
            "RUQQARIgChxJTlRFUk1FU0hfTk9ERV9TVEFURV9SVU5OSU5HEAISHwobSU5U",
            "RVJNRVNIX05PREVfU1RBVEVfRkFJTEVEEAMSJAogSU5URVJNRVNIX05PREVf",
            "U1RBVEVfVU5BVkFJTEFCTEUQBDK6EQodSW50ZXJtZXNoQ29uZmlndXJhdGlv",
            "blNlcnZpY2USbwoSQWRkSW50ZXJtZXNoRGV2aWNlEicuYXVkaW9fd29ya2Vy",
            "LkFkZEludGVybWVzaERldmljZVJlcXVlc3QaKC5hdWRpb193b3JrZXIuQWRk",
            "SW50ZXJtZXNoRGV2aWNlUmVzcG9uc2UiBurgGAIEBRJ4ChVSZW1vdmVJbnRl",
            "cm1lc2hEZXZpY2USKi5hdWRpb193b3JrZXIuUmVtb3ZlSW50ZXJtZXNoRGV2",
            "aWNlUmVxdWVzdBorLmF1ZGlvX3dvcmtlci5SZW1vdmVJbnRlcm1lc2hEZXZp",
            "Y2VSZXNwb25zZSIG6uAYAgQFEnEKE0dldEludGVybWVzaERldmljZXMSKC5h",
            "dWRpb193b3JrZXIuR2V0SW50ZXJtZXNoRGV2aWNlc1JlcXVlc3QaKS5hdWRp",
            "b193b3JrZXIuR2V0SW50ZXJtZXNoRGV2aWNlc1Jlc3BvbnNlIgXq4BgBARJ5",
            "ChVTdHJlYW1JbnRlcm1lc2hTdGF0dXMSKi5hdWRpb193b3JrZXIuU3RyZWFt",
            "SW50ZXJtZXNoU3RhdHVzUmVxdWVzdBorLmF1ZGlvX3dvcmtlci5TdHJlYW1J",
            "bnRlcm1lc2hTdGF0dXNSZXNwb25zZSIF6uAYAQEwARJUCglHZXRMZWFkZXIS",
            "Hi5hdWRpb193b3JrZXIuR2V0TGVhZGVyUmVxdWVzdBofLmF1ZGlvX3dvcmtl",
            "ci5HZXRMZWFkZXJSZXNwb25zZSIG6uAYAgEFEmYKD0dldFJhZnRJZGVudGl0",
            "eRIkLmF1ZGlvX3dvcmtlci5HZXRSYWZ0SWRlbnRpdHlSZXF1ZXN0GiUuYXVk",
            "aW9fd29ya2VyLkdldFJhZnRJZGVudGl0eVJlc3BvbnNlIgbq4BgCAQUSgAEK",
            "GFJlc2V0SW50ZXJtZXNoTWVtYmVyc2hpcBItLmF1ZGlvX3dvcmtlci5SZXNl",
            "dEludGVybWVzaE1lbWJlcnNoaXBSZXF1ZXN0Gi4uYXVkaW9fd29ya2VyLlJl",
            "c2V0SW50ZXJtZXNoTWVtYmVyc2hpcFJlc3BvbnNlIgXq4BgBBBJtChNTZXRJ",
            "bnRlcm1lc2hFbmFibGVkEiguYXVkaW9fd29ya2VyLlNldEludGVybWVzaEVu",
            "YWJsZWRSZXF1ZXN0GiUuYXVkaW9fd29ya2VyLkludGVybWVzaEFjdGlvblJl",
            "c3BvbnNlIgXq4BgBBBJ0ChRHZXRJbnRlcm1lc2hTZXR0aW5ncxIpLmF1ZGlv",
            "X3dvcmtlci5HZXRJbnRlcm1lc2hTZXR0aW5nc1JlcXVlc3QaKi5hdWRpb193",
            "b3JrZXIuR2V0SW50ZXJtZXNoU2V0dGluZ3NSZXNwb25zZSIF6uAYAQESbwoU",
            "U2V0SW50ZXJtZXNoU2V0dGluZ3MSKS5hdWRpb193b3JrZXIuU2V0SW50ZXJt",
            "ZXNoU2V0dGluZ3NSZXF1ZXN0GiUuYXVkaW9fd29ya2VyLkludGVybWVzaEFj",
            "dGlvblJlc3BvbnNlIgXq4BgBBBJvChZHZXRJbnRlcm1lc2hOb2RlU3RhdHVz",
            "EisuYXVkaW9fd29ya2VyLkdldEludGVybWVzaE5vZGVTdGF0dXNSZXF1ZXN0",
            "GiEuYXVkaW9fd29ya2VyLkludGVybWVzaE5vZGVTdGF0dXMiBergGAEBEncK",
            "GVN0cmVhbUludGVybWVzaE5vZGVTdGF0dXMSLi5hdWRpb193b3JrZXIuU3Ry",
            "ZWFtSW50ZXJtZXNoTm9kZVN0YXR1c1JlcXVlc3QaIS5hdWRpb193b3JrZXIu",
            "SW50ZXJtZXNoTm9kZVN0YXR1cyIF6uAYAQEwARJcCgxHZXRNZXNoU3RhdGUS",
            "IS5hdWRpb193b3JrZXIuR2V0TWVzaFN0YXRlUmVxdWVzdBoiLmF1ZGlvX3dv",
            "cmtlci5HZXRNZXNoU3RhdGVSZXNwb25zZSIF6uAYAQESZwoQU2V0RmFpbG92",
            "ZXJHcm91cBIlLmF1ZGlvX3dvcmtlci5TZXRGYWlsb3Zlckdyb3VwUmVxdWVz",
            "dBolLmF1ZGlvX3dvcmtlci5JbnRlcm1lc2hBY3Rpb25SZXNwb25zZSIF6uAY",
            "AQQSbQoTUmVtb3ZlRmFpbG92ZXJHcm91cBIoLmF1ZGlvX3dvcmtlci5SZW1v",
            "dmVGYWlsb3Zlckdyb3VwUmVxdWVzdBolLmF1ZGlvX3dvcmtlci5JbnRlcm1l",
            "c2hBY3Rpb25SZXNwb25zZSIF6uAYAQQSawoRR2V0RmFpbG92ZXJTdGF0dXMS",
            "Ji5hdWRpb193b3JrZXIuR2V0RmFpbG92ZXJTdGF0dXNSZXF1ZXN0GicuYXVk",
            "aW9fd29ya2VyLkdldEZhaWxvdmVyU3RhdHVzUmVzcG9uc2UiBergGAEBEl8K",
            "DFN3aXRjaEFjdGl2ZRIhLmF1ZGlvX3dvcmtlci5Td2l0Y2hBY3RpdmVSZXF1",
            "ZXN0GiUuYXVkaW9fd29ya2VyLkludGVybWVzaEFjdGlvblJlc3BvbnNlIgXq",
            "4BgBBBJhCg1GZXRjaE1lc2hGaWxlEiIuYXVkaW9fd29ya2VyLkZldGNoTWVz",
            "aEZpbGVSZXF1ZXN0GiMuYXVkaW9fd29ya2VyLkZldGNoTWVzaEZpbGVSZXNw",
            "b25zZSIF6uAYAQUwARJvChNXYXRjaEZhaWxvdmVyU3RhdHVzEiYuYXVkaW9f",
            "d29ya2VyLkdldEZhaWxvdmVyU3RhdHVzUmVxdWVzdBonLmF1ZGlvX3dvcmtl",
            "ci5HZXRGYWlsb3ZlclN0YXR1c1Jlc3BvbnNlIgXq4BgBATABEmcKEFNldENs",
            "aWVudFJvdXRpbmcSJS5hdWRpb193b3JrZXIuU2V0Q2xpZW50Um91dGluZ1Jl",
            "cXVlc3QaJS5hdWRpb193b3JrZXIuSW50ZXJtZXNoQWN0aW9uUmVzcG9uc2Ui",
            "BergGAEEQiCqAh1TaWx2ZXJGaXNoc3RpY2tTZXJ2aWNlLlByb3Rvc2IGcHJv",
            "dG8z"));
      // The second argument lists the three files whose types this descriptor references. The
      // GeneratedClrTypeInfo table pairs with the descriptor by position. The enum array maps the
      // two top-level enums in order, and null means no extensions. Each message entry gives its
      // CLR type, the parser that reads it from bytes, and its property names in field order; the
      // trailing nulls mean no nested enums, extensions or nested messages. Reordering entries or
      // names would bind fields to the wrong members. Only IntermeshSettings passes a oneof name
      // array, one name per property, so those four fields can report whether they were set.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, global::ValbeLia.Protos.MeshStateReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.IntermeshDeliveryMethod), typeof(global::ValbeLia.Protos.IntermeshNodeState), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IntermeshAudioConfiguration), global::ValbeLia.Protos.IntermeshAudioConfiguration.Parser, new[]{ "Codec", "StreamAllocationSize", "PortRangeStart", "PortRangeEnd", "DeliveryMethod", "MulticastAddress" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IntermeshDevice), global::ValbeLia.Protos.IntermeshDevice.Parser, new[]{ "Name", "RaftEndpoint", "AudioConfigurations", "GrpcEndpoint", "RaftServerId", "Member" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetClientRoutingRequest), global::ValbeLia.Protos.SetClientRoutingRequest.Parser, new[]{ "UserData", "Routing" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetFailoverGroupRequest), global::ValbeLia.Protos.SetFailoverGroupRequest.Parser, new[]{ "UserData", "Group" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveFailoverGroupRequest), global::ValbeLia.Protos.RemoveFailoverGroupRequest.Parser, new[]{ "UserData", "CoreId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetFailoverStatusRequest), global::ValbeLia.Protos.GetFailoverStatusRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.FailoverGroupStatus), global::ValbeLia.Protos.FailoverGroupStatus.Parser, new[]{ "Group", "ActiveInstanceId", "Epoch", "ConfigurationRevision", "Standby" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetFailoverStatusResponse), global::ValbeLia.Protos.GetFailoverStatusResponse.Parser, new[]{ "UserData", "InstanceId", "CoreId", "Role", "Groups" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.FetchMeshFileRequest), global::ValbeLia.Protos.FetchMeshFileRequest.Parser, new[]{ "CoreId", "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.FetchMeshFileResponse), global::ValbeLia.Protos.FetchMeshFileResponse.Parser, new[]{ "Data", "Size" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SwitchActiveRequest), global::ValbeLia.Protos.SwitchActiveRequest.Parser, new[]{ "UserData", "CoreId", "InstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetMeshStateRequest), global::ValbeLia.Protos.GetMeshStateRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetMeshStateResponse), global::ValbeLia.Protos.GetMeshStateResponse.Parser, new[]{ "UserData", "State", "CoreId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IntermeshSettings), global::ValbeLia.Protos.IntermeshSettings.Parser, new[]{ "Enabled", "RaftEndpoint", "RaftServerId", "DeviceName" }, new[]{ "Enabled", "RaftEndpoint", "RaftServerId", "DeviceName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetIntermeshEnabledRequest), global::ValbeLia.Protos.SetIntermeshEnabledRequest.Parser, new[]{ "UserData", "Enabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetIntermeshSettingsRequest), global::ValbeLia.Protos.GetIntermeshSettingsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetIntermeshSettingsResponse), global::ValbeLia.Protos.GetIntermeshSettingsResponse.Parser, new[]{ "UserData", "Settings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetIntermeshSettingsRequest), global::ValbeLia.Protos.SetIntermeshSettingsRequest.Parser, new[]{ "UserData", "Settings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetIntermeshNodeStatusRequest), global::ValbeLia.Protos.GetIntermeshNodeStatusRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamIntermeshNodeStatusRequest), global::ValbeLia.Protos.StreamIntermeshNodeStatusRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IntermeshNodeStatus), global::ValbeLia.Protos.IntermeshNodeStatus.Parser, new[]{ "UserData", "State", "Error", "Enabled", "RaftServerId", "RaftEndpoint", "RaftPort", "GrpcEndpoint", "DeviceName", "Tls", "StartedAtUnixMs", "LeaderId", "LeaderDeviceName", "Leader", "Term", "Members", "ConnectedMembers", "PendingDevices" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IntermeshActionResponse), global::ValbeLia.Protos.IntermeshActionResponse.Parser, new[]{ "UserData", "Status", "Error", "Warnings", "NodeStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResetIntermeshMembershipRequest), global::ValbeLia.Protos.ResetIntermeshMembershipRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResetIntermeshMembershipResponse), global::ValbeLia.Protos.ResetIntermeshMembershipResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddIntermeshDeviceRequest), global::ValbeLia.Protos.AddIntermeshDeviceRequest.Parser, new[]{ "UserData", "Devices", "LocalDeviceName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddIntermeshDeviceResponse), global::ValbeLia.Protos.AddIntermeshDeviceResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveIntermeshDeviceRequest), global::ValbeLia.Protos.RemoveIntermeshDeviceRequest.Parser, new[]{ "UserData", "DeviceNames" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveIntermeshDeviceResponse), global::ValbeLia.Protos.RemoveIntermeshDeviceResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetIntermeshDevicesRequest), global::ValbeLia.Protos.GetIntermeshDevicesRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetIntermeshDevicesResponse), global::ValbeLia.Protos.GetIntermeshDevicesResponse.Parser, new[]{ "UserData", "Devices" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamIntermeshStatusRequest), global::ValbeLia.Protos.StreamIntermeshStatusRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamIntermeshStatusResponse), global::ValbeLia.Protos.StreamIntermeshStatusResponse.Parser, new[]{ "UserData", "DeviceName", "Connected", "Member", "RaftServerId", "LeaderId", "Term", "Role", "CoreId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetRaftIdentityRequest), global::ValbeLia.Protos.GetRaftIdentityRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetRaftIdentityResponse), global::ValbeLia.Protos.GetRaftIdentityResponse.Parser, new[]{ "UserData", "RaftServerId", "RaftEndpoint", "GrpcEndpoint", "DeviceName", "LeaderId", "MemberIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetLeaderRequest), global::ValbeLia.Protos.GetLeaderRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetLeaderResponse), global::ValbeLia.Protos.GetLeaderResponse.Parser, new[]{ "UserData", "LeaderId", "LeaderGrpcEndpoint", "LeaderDeviceName" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
