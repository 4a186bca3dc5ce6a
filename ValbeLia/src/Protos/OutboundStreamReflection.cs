#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from outbound_stream.proto</summary>
  public static partial class OutboundStreamReflection {

    #region Descriptor
    /// <summary>File descriptor for outbound_stream.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached descriptor without building anything, because the static constructor
      // has already filled the field before this getter can run. Callers such as the message
      // classes' descriptor properties reach it here, so the first read of any of them pays the
      // one-time decode and build cost. If the constructor threw, this getter is never reached,
      // and each access raises a TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Written once, inside the static constructor, and not reassigned anywhere in this class.
    /// Keeping it private and exposing it only through the read-only Descriptor property means no
    /// caller can swap in another descriptor after the message types have been bound to it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this static constructor at most once per application domain, on the first
    /// access to a static member, and blocks other threads until it finishes. Because of this, the
    /// descriptor is built lazily and needs no explicit locking. The cost is that a failure here,
    /// such as malformed Base64 or a binding mismatch, leaves the type permanently unusable for the
    /// rest of the process rather than retrying.
    /// </summary>
    static OutboundStreamReflection() {
      // The descriptor is stored as many short Base64 string literals joined with string.Concat,
      // and Convert.FromBase64String turns them back into the raw serialized descriptor bytes. The
      // pieces must stay in their exact order and content. Removing, reordering or editing any one
      // of them corrupts the byte stream, so either the decode fails with a FormatException or the
      // later descriptor parse fails inside this constructor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVvdXRib3VuZF9zdHJlYW0ucHJvdG8SDGF1ZGlvX3dvcmtlchobZ29vZ2xl",
            "L3Byb3RvYnVmL2VtcHR5LnByb3RvGgxzaGFyZWQucHJvdG8aEXBlcm1pc3Np",
            "b25zLnByb3RvIs4EChNPdXRib3VuZEF1ZGlvU3RyZWFtEhIKCnNlc3Npb25f",
            "aWQYASABKA0SOgoVZGVzdGluYXRpb25fYWRkcmVzc2VzGAIgAygLMhsuYXVk",
            "aW9fd29ya2VyLlJlbW90ZUFkZHJlc3MSGgoSbnVtYmVyX29mX2NoYW5uZWxz",
            "GAMgASgFEhcKD3Nlc3Npb25fdmVyc2lvbhgEIAEoBRITCgtzYW1wbGVfcmF0",
            "ZRgFIAEoBRIiCgVjb2RlYxgGIAEoDjITLmF1ZGlvX3dvcmtlci5Db2RlYxIt",
            "CgtwYWNrZXRfdGltZRgHIAEoDjIYLmF1ZGlvX3dvcmtlci5QYWNrZXRUaW1l",
            "EhMKC3N0cmVhbV9uYW1lGAggASgJEicKH3BhY2tldF90aW1lX2N1c3RvbV9t",
            "aWNyb3NlY29uZHMYCSABKA0SFgoOcHJvdmlzaW9uZWRfYXQYCiABKAMSMgoK",
            "ZW5jcnlwdGlvbhgLIAEoDjIeLmF1ZGlvX3dvcmtlci5FbmNyeXB0aW9uTWV0",
            "aG9kEkQKF3BhY2tldF9sb3NzX2NvbmNlYWxtZW50GAwgASgLMiMuYXVkaW9f",
            "d29ya2VyLlBhY2tldExvc3NDb25jZWFsbWVudBI7ChJjb25jZWFsbWVudF9z",
            "dGF0dXMYDSABKAsyHy5hdWRpb193b3JrZXIuQ29uY2VhbG1lbnRTdGF0dXMS",
            "MQoKYWN0aXZhdG9ycxgQIAMoCzIdLmF1ZGlvX3dvcmtlci5TdHJlYW1BY3Rp",
            "dmF0b3JKBAgOEA9KBAgPEBAiZwoeQWRkT3V0Ym91bmRBdWRpb1N0cmVhbXNS",
            "ZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIyCgdzdHJlYW1zGAIgAygLMiEu",
            "YXVkaW9fd29ya2VyLk91dGJvdW5kQXVkaW9TdHJlYW0iZQofQWRkT3V0Ym91",
            "bmRBdWRpb1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoG",
            "c3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVz",
            "IksKIVJlbW92ZU91dGJvdW5kQXVkaW9TdHJlYW1zUmVxdWVzdBIRCgl1c2Vy",
            "X2RhdGEYASABKAUSEwoLc2Vzc2lvbl9pZHMYAiADKA0iaAoiUmVtb3ZlT3V0",
            "Ym91bmRBdWRpb1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUS",
            "LwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3Rh",
            "dHVzImgKH0dldE91dGJvdW5kQXVkaW9TdHJlYW1zUmVzcG9uc2USEQoJdXNl",
            "cl9kYXRhGAEgASgFEjIKB3N0cmVhbXMYAiADKAsyIS5hdWRpb193b3JrZXIu",
            "T3V0Ym91bmRBdWRpb1N0cmVhbSKaAQodQXVkaW9TdHJlYW1DaGFubmVsQXNz",
            "b2NpYXRpb24SMgoOc291cmNlX2NoYW5uZWwYASABKAsyGi5hdWRpb193b3Jr",
            "ZXIuQXVkaW9DaGFubmVsEjcKE2Rlc3RpbmF0aW9uX2NoYW5uZWwYAiABKAsy",
            "Gi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVsEgwKBGdhaW4YBSABKAIitQEK",
            "FlRvbmVDaGFubmVsQXNzb2NpYXRpb24SNwoTZGVzdGluYXRpb25fY2hhbm5l",
            "bBgBIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWwSHgoSdG9uZV9j",
            "aGFubmVsX2luZGV4GAIgASgNQgIYARIMCgRnYWluGAMgASgCEhwKD3RvbmVf",
            "c2Vzc2lvbl9pZBgEIAEoDUgAiAEBOgIYAUISChBfdG9uZV9zZXNzaW9uX2lk",
            "IpsBCi5BZGRJbmJvdW5kQ2hhbm5lbHNUb091dGJvdW5kQXVkaW9TdHJlYW1S",
            "ZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRJSCh1vdXRib3VuZF9jaGFubmVs",
            "X2Fzc29jaWF0aW9ucxgCIAMoCzIrLmF1ZGlvX3dvcmtlci5BdWRpb1N0cmVh",
            "bUNoYW5uZWxBc3NvY2lhdGlvbjoCGAEieQovQWRkSW5ib3VuZENoYW5uZWxz",
            "VG9PdXRib3VuZEF1ZGlvU3RyZWFtUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEg",
            "ASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlv",
            "blN0YXR1czoCGAEioAEKM1JlbW92ZUluYm91bmRDaGFubmVsc0Zyb21PdXRi",
            "b3VuZEF1ZGlvU3RyZWFtUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSUgod",
            "b3V0Ym91bmRfY2hhbm5lbF9hc3NvY2lhdGlvbnMYAiADKAsyKy5hdWRpb193",
            "b3JrZXIuQXVkaW9TdHJlYW1DaGFubmVsQXNzb2NpYXRpb246AhgBIn4KNFJl",
            "bW92ZUluYm91bmRDaGFubmVsc0Zyb21PdXRib3VuZEF1ZGlvU3RyZWFtUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1czoCGAEilgEKNEFkZEdlbmVy",
            "YXRlZFRvbmVDaGFubmVsc1RvT3V0Ym91bmRBdWRpb1N0cmVhbVJlcXVlc3QS",
            "EQoJdXNlcl9kYXRhGAEgASgFEkcKGXRvbmVfY2hhbm5lbF9hc3NvY2lhdGlv",
            "bnMYAiADKAsyJC5hdWRpb193b3JrZXIuVG9uZUNoYW5uZWxBc3NvY2lhdGlv",
            "bjoCGAEifwo1QWRkR2VuZXJhdGVkVG9uZUNoYW5uZWxzVG9PdXRib3VuZEF1",
            "ZGlvU3RyZWFtUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1",
            "cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1czoCGAEi",
            "mwEKOVJlbW92ZUdlbmVyYXRlZFRvbmVDaGFubmVsc0Zyb21PdXRib3VuZEF1",
            "ZGlvU3RyZWFtUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSRwoZdG9uZV9j",
            "aGFubmVsX2Fzc29jaWF0aW9ucxgCIAMoCzIkLmF1ZGlvX3dvcmtlci5Ub25l",
            "Q2hhbm5lbEFzc29jaWF0aW9uOgIYASKEAQo6UmVtb3ZlR2VuZXJhdGVkVG9u",
            "ZUNoYW5uZWxzRnJvbU91dGJvdW5kQXVkaW9TdHJlYW1SZXNwb25zZRIRCgl1",
            "c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2Vy",
            "LkF1ZGlvQWN0aW9uU3RhdHVzOgIYASKFAQotQWRkU291cmNlQ2hhbm5lbHNU",
            "b091dGJvdW5kQXVkaW9TdHJlYW1SZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEo",
            "BRJBCgxhc3NvY2lhdGlvbnMYAiADKAsyKy5hdWRpb193b3JrZXIuQXVkaW9T",
            "dHJlYW1DaGFubmVsQXNzb2NpYXRpb24idAouQWRkU291cmNlQ2hhbm5lbHNU",
            "b091dGJvdW5kQXVkaW9TdHJlYW1SZXNwb25zZRIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9u",
            "U3RhdHVzIooBCjJSZW1vdmVTb3VyY2VDaGFubmVsc0Zyb21PdXRib3VuZEF1",
            "ZGlvU3RyZWFtUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSQQoMYXNzb2Np",
            "YXRpb25zGAIgAygLMisuYXVkaW9fd29ya2VyLkF1ZGlvU3RyZWFtQ2hhbm5l",
            "bEFzc29jaWF0aW9uInkKM1JlbW92ZVNvdXJjZUNoYW5uZWxzRnJvbU91dGJv",
            "dW5kQXVkaW9TdHJlYW1SZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoG",
            "c3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVz",
            "Io8BCjdBZGp1c3RMZXZlbE9mU291cmNlQ2hhbm5lbHNUb091dGJvdW5kQXVk",
            "aW9TdHJlYW1SZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRJBCgxhc3NvY2lh",
            "dGlvbnMYAiADKAsyKy5hdWRpb193b3JrZXIuQXVkaW9TdHJlYW1DaGFubmVs",
            "QXNzb2NpYXRpb24ifgo4QWRqdXN0TGV2ZWxPZlNvdXJjZUNoYW5uZWxzVG9P",
            "dXRib3VuZEF1ZGlvU3RyZWFtUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgF",
            "Ei8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0",
            "YXR1cyJPCiVHZXRPdXRib3VuZEF1ZGlvU3RyZWFtQWN0aXZpdHlSZXF1ZXN0",
            "EhEKCXVzZXJfZGF0YRgBIAEoBRITCgtzZXNzaW9uX2lkcxgCIAMoBSLiAQon",
            "R2V0T3V0Ym91bmRBdWRpb1N0cmVhbXNBY3Rpdml0eVJlc3BvbnNlEhEKCXVz",
            "ZXJfZGF0YRgBIAEoBRIzCg5yZW1vdGVfYWRkcmVzcxgCIAEoCzIbLmF1ZGlv",
            "X3dvcmtlci5SZW1vdGVBZGRyZXNzEkAKBnN0YXR1cxgDIAEoDjIwLmF1ZGlv",
            "X3dvcmtlci5PdXRib3VuZEF1ZGlvU3RyZWFtc0FjdGl2aXR5U3RhdHVzEhIK",
            "CnNlc3Npb25faWQYBCABKAUSGQoRZGVzdGluYXRpb25faW5kZXgYBSABKAUi",
            "VAorR2V0T3V0Ym91bmRTdHJlYW1DaGFubmVsQXNzb2NpYXRpb25zUmVxdWVz",
            "dBIRCgl1c2VyX2RhdGEYASABKAUSEgoKc2Vzc2lvbl9pZBgCIAEoDSKVAQos",
            "R2V0T3V0Ym91bmRTdHJlYW1DaGFubmVsQXNzb2NpYXRpb25zUmVzcG9uc2US",
            "EQoJdXNlcl9kYXRhGAEgASgFElIKHW91dGJvdW5kX2NoYW5uZWxfYXNzb2Np",
            "YXRpb25zGAIgAygLMisuYXVkaW9fd29ya2VyLkF1ZGlvU3RyZWFtQ2hhbm5l",
            "bEFzc29jaWF0aW9uIqcBCiRPdXRib3VuZENoYW5uZWxSZW1vdGVTb3VyY2VB",
            "Y3RpdmF0b3ISMgoOcmVtb3RlX2NoYW5uZWwYASABKAsyGi5hdWRpb193b3Jr",
            "ZXIuQXVkaW9DaGFubmVsEhgKEGFwcGxpZWRfZGJfbGV2ZWwYAiABKAUSMQoK",
            "YWN0aXZhdG9ycxgDIAMoCzIdLmF1ZGlvX3dvcmtlci5TdHJlYW1BY3RpdmF0",
            "b3IifQoYT3V0Ym91bmRDaGFubmVsQWN0aXZhdG9yEhUKDWNoYW5uZWxfaW5k",
            "ZXgYASABKAUSSgoOcmVtb3RlX3NvdXJjZXMYAiADKAsyMi5hdWRpb193b3Jr",
            "ZXIuT3V0Ym91bmRDaGFubmVsUmVtb3RlU291cmNlQWN0aXZhdG9yIosBChdP",
            "dXRib3VuZFN0cmVhbUFjdGl2YXRvchIsCgdhZGRyZXNzGAEgASgLMhsuYXVk",
            "aW9fd29ya2VyLlJlbW90ZUFkZHJlc3MSQgoSY2hhbm5lbF9hY3RpdmF0b3Jz",
            "GAIgAygLMiYuYXVkaW9fd29ya2VyLk91dGJvdW5kQ2hhbm5lbEFjdGl2YXRv",
            "ciI8CidHZXRPdXRib3VuZFN0cmVhbUF1ZGlvQWN0aXZhdG9yc1JlcXVlc3QS",
            "EQoJdXNlcl9kYXRhGAEgASgFIngKKEdldE91dGJvdW5kU3RyZWFtQXVkaW9B",
            "Y3RpdmF0b3JzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjkKCmFjdGl2",
            "YXRvcnMYAiADKAsyJS5hdWRpb193b3JrZXIuT3V0Ym91bmRTdHJlYW1BY3Rp",
            "dmF0b3IimAEKK1N0cmVhbU91dGJvdW5kU3RyZWFtQXVkaW9BY3RpdmF0b3Jz",
            "UmVzcG9uc2USLwoLY2hhbmdlX3R5cGUYASABKA4yGi5hdWRpb193b3JrZXIu",
            "VHlwZU9mQ2hhbmdlEjgKCWFjdGl2YXRvchgCIAEoCzIlLmF1ZGlvX3dvcmtl",
            "ci5PdXRib3VuZFN0cmVhbUFjdGl2YXRvcip3CiJPdXRib3VuZEF1ZGlvU3Ry",
            "ZWFtc0FjdGl2aXR5U3RhdHVzEigKJE9VVEJPVU5EX0FVRElPX1NUUkVBTV9B",
            "Q1RJVklUWV9BTElWRRAAEicKI09VVEJPVU5EX0FVRElPX1NUUkVBTV9BQ1RJ",
            "VklUWV9ERUFEEAEyhBQKFE91dGJvdW5kQXVkaW9TZXJ2aWNlEn0KF0FkZE91",
            "dGJvdW5kQXVkaW9TdHJlYW1zEiwuYXVkaW9fd29ya2VyLkFkZE91dGJvdW5k",
            "QXVkaW9TdHJlYW1zUmVxdWVzdBotLmF1ZGlvX3dvcmtlci5BZGRPdXRib3Vu",
            "ZEF1ZGlvU3RyZWFtc1Jlc3BvbnNlIgXq4BgBAxKGAQoaUmVtb3ZlT3V0Ym91",
            "bmRBdWRpb1N0cmVhbXMSLy5hdWRpb193b3JrZXIuUmVtb3ZlT3V0Ym91bmRB",
            "dWRpb1N0cmVhbXNSZXF1ZXN0GjAuYXVkaW9fd29ya2VyLlJlbW92ZU91dGJv",
            "dW5kQXVkaW9TdHJlYW1zUmVzcG9uc2UiBergGAEDEqoBCiZBZGRTb3VyY2VD",
            "aGFubmVsc1RvT3V0Ym91bmRBdWRpb1N0cmVhbRI7LmF1ZGlvX3dvcmtlci5B",
            "ZGRTb3VyY2VDaGFubmVsc1RvT3V0Ym91bmRBdWRpb1N0cmVhbVJlcXVlc3Qa",
            "PC5hdWRpb193b3JrZXIuQWRkU291cmNlQ2hhbm5lbHNUb091dGJvdW5kQXVk",
            "aW9TdHJlYW1SZXNwb25zZSIF6uAYAQMSuQEKK1JlbW92ZVNvdXJjZUNoYW5u",
            "ZWxzRnJvbU91dGJvdW5kQXVkaW9TdHJlYW0SQC5hdWRpb193b3JrZXIuUmVt",
            "b3ZlU291cmNlQ2hhbm5lbHNGcm9tT3V0Ym91bmRBdWRpb1N0cmVhbVJlcXVl",
            "c3QaQS5hdWRpb193b3JrZXIuUmVtb3ZlU291cmNlQ2hhbm5lbHNGcm9tT3V0",
            "Ym91bmRBdWRpb1N0cmVhbVJlc3BvbnNlIgXq4BgBAxLIAQowQWRqdXN0TGV2",
            "ZWxPZlNvdXJjZUNoYW5uZWxzVG9PdXRib3VuZEF1ZGlvU3RyZWFtEkUuYXVk",
            "aW9fd29ya2VyLkFkanVzdExldmVsT2ZTb3VyY2VDaGFubmVsc1RvT3V0Ym91",
            "bmRBdWRpb1N0cmVhbVJlcXVlc3QaRi5hdWRpb193b3JrZXIuQWRqdXN0TGV2",
            "ZWxPZlNvdXJjZUNoYW5uZWxzVG9PdXRib3VuZEF1ZGlvU3RyZWFtUmVzcG9u",
            "c2UiBergGAECErABCidBZGRJbmJvdW5kQ2hhbm5lbHNUb091dGJvdW5kQXVk",
            "aW9TdHJlYW0SPC5hdWRpb193b3JrZXIuQWRkSW5ib3VuZENoYW5uZWxzVG9P",
            "dXRib3VuZEF1ZGlvU3RyZWFtUmVxdWVzdBo9LmF1ZGlvX3dvcmtlci5BZGRJ",
            "bmJvdW5kQ2hhbm5lbHNUb091dGJvdW5kQXVkaW9TdHJlYW1SZXNwb25zZSII",
            "iAIB6uAYAQMSvwEKLFJlbW92ZUluYm91bmRDaGFubmVsc0Zyb21PdXRib3Vu",
            "ZEF1ZGlvU3RyZWFtEkEuYXVkaW9fd29ya2VyLlJlbW92ZUluYm91bmRDaGFu",
            "bmVsc0Zyb21PdXRib3VuZEF1ZGlvU3RyZWFtUmVxdWVzdBpCLmF1ZGlvX3dv",
            "cmtlci5SZW1vdmVJbmJvdW5kQ2hhbm5lbHNGcm9tT3V0Ym91bmRBdWRpb1N0",
            "cmVhbVJlc3BvbnNlIgiIAgHq4BgBAxLCAQotQWRkR2VuZXJhdGVkVG9uZUNo",
            "YW5uZWxzVG9PdXRib3VuZEF1ZGlvU3RyZWFtEkIuYXVkaW9fd29ya2VyLkFk",
            "ZEdlbmVyYXRlZFRvbmVDaGFubmVsc1RvT3V0Ym91bmRBdWRpb1N0cmVhbVJl",
            "cXVlc3QaQy5hdWRpb193b3JrZXIuQWRkR2VuZXJhdGVkVG9uZUNoYW5uZWxz",
            "VG9PdXRib3VuZEF1ZGlvU3RyZWFtUmVzcG9uc2UiCIgCAergGAEDEtEBCjJS",
            "ZW1vdmVHZW5lcmF0ZWRUb25lQ2hhbm5lbHNGcm9tT3V0Ym91bmRBdWRpb1N0",
            "cmVhbRJHLmF1ZGlvX3dvcmtlci5SZW1vdmVHZW5lcmF0ZWRUb25lQ2hhbm5l",
            "bHNGcm9tT3V0Ym91bmRBdWRpb1N0cmVhbVJlcXVlc3QaSC5hdWRpb193b3Jr",
            "ZXIuUmVtb3ZlR2VuZXJhdGVkVG9uZUNoYW5uZWxzRnJvbU91dGJvdW5kQXVk",
            "aW9TdHJlYW1SZXNwb25zZSIIiAIB6uAYAQMSZwoXR2V0T3V0Ym91bmRBdWRp",
            "b1N0cmVhbXMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaLS5hdWRpb193b3Jr",
            "ZXIuR2V0T3V0Ym91bmRBdWRpb1N0cmVhbXNSZXNwb25zZSIF6uAYAQESugEK",
            "MUFkanVzdExldmVsT2ZJbmJvdW5kQ2hhbm5lbHNUb091dGJvdW5kQXVkaW9T",
            "dHJlYW0SPC5hdWRpb193b3JrZXIuQWRkSW5ib3VuZENoYW5uZWxzVG9PdXRi",
            "b3VuZEF1ZGlvU3RyZWFtUmVxdWVzdBo9LmF1ZGlvX3dvcmtlci5BZGRJbmJv",
            "dW5kQ2hhbm5lbHNUb091dGJvdW5kQXVkaW9TdHJlYW1SZXNwb25zZSIIiAIB",
            "6uAYAQISlgEKH0dldE91dGJvdW5kQXVkaW9TdHJlYW1zQWN0aXZpdHkSMy5h",
            "dWRpb193b3JrZXIuR2V0T3V0Ym91bmRBdWRpb1N0cmVhbUFjdGl2aXR5UmVx",
            "dWVzdBo1LmF1ZGlvX3dvcmtlci5HZXRPdXRib3VuZEF1ZGlvU3RyZWFtc0Fj",
            "dGl2aXR5UmVzcG9uc2UiBergGAEBMAESpAEKJEdldE91dGJvdW5kU3RyZWFt",
            "Q2hhbm5lbEFzc29jaWF0aW9ucxI5LmF1ZGlvX3dvcmtlci5HZXRPdXRib3Vu",
            "ZFN0cmVhbUNoYW5uZWxBc3NvY2lhdGlvbnNSZXF1ZXN0GjouYXVkaW9fd29y",
            "a2VyLkdldE91dGJvdW5kU3RyZWFtQ2hhbm5lbEFzc29jaWF0aW9uc1Jlc3Bv",
            "bnNlIgXq4BgBARKYAQogR2V0T3V0Ym91bmRTdHJlYW1BdWRpb0FjdGl2YXRv",
            "cnMSNS5hdWRpb193b3JrZXIuR2V0T3V0Ym91bmRTdHJlYW1BdWRpb0FjdGl2",
            "YXRvcnNSZXF1ZXN0GjYuYXVkaW9fd29ya2VyLkdldE91dGJvdW5kU3RyZWFt",
            "QXVkaW9BY3RpdmF0b3JzUmVzcG9uc2UiBergGAEBEqABCiNTdHJlYW1PdXRi",
            "b3VuZFN0cmVhbUF1ZGlvQWN0aXZhdG9ycxI1LmF1ZGlvX3dvcmtlci5HZXRP",
            "dXRib3VuZFN0cmVhbUF1ZGlvQWN0aXZhdG9yc1JlcXVlc3QaOS5hdWRpb193",
            "b3JrZXIuU3RyZWFtT3V0Ym91bmRTdHJlYW1BdWRpb0FjdGl2YXRvcnNSZXNw",
            "b25zZSIF6uAYAQEwAUIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Qcm90",
            "b3NiBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.OutboundAudioStreamsActivityStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutboundAudioStream), global::ValbeLia.Protos.OutboundAudioStream.Parser, new[]{ "SessionId", "DestinationAddresses", "NumberOfChannels", "SessionVersion", "SampleRate", "Codec", "PacketTime", "StreamName", "PacketTimeCustomMicroseconds", "ProvisionedAt", "Encryption", "PacketLossConcealment", "ConcealmentStatus", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddOutboundAudioStreamsRequest), global::ValbeLia.Protos.AddOutboundAudioStreamsRequest.Parser, new[]{ "UserData", "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddOutboundAudioStreamsResponse), global::ValbeLia.Protos.AddOutboundAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutboundAudioStreamsRequest), global::ValbeLia.Protos.RemoveOutboundAudioStreamsRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutboundAudioStreamsResponse), global::ValbeLia.Protos.RemoveOutboundAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundAudioStreamsResponse), global::ValbeLia.Protos.GetOutboundAudioStreamsResponse.Parser, new[]{ "UserData", "Streams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioStreamChannelAssociation), global::ValbeLia.Protos.AudioStreamChannelAssociation.Parser, new[]{ "SourceChannel", "DestinationChannel", "Gain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ToneChannelAssociation), global::ValbeLia.Protos.ToneChannelAssociation.Parser, new[]{ "DestinationChannel", "ToneChannelIndex", "Gain", "ToneSessionId" }, new[]{ "ToneSessionId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInboundChannelsToOutboundAudioStreamRequest), global::ValbeLia.Protos.AddInboundChannelsToOutboundAudioStreamRequest.Parser, new[]{ "UserData", "OutboundChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInboundChannelsToOutboundAudioStreamResponse), global::ValbeLia.Protos.AddInboundChannelsToOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInboundChannelsFromOutboundAudioStreamRequest), global::ValbeLia.Protos.RemoveInboundChannelsFromOutboundAudioStreamRequest.Parser, new[]{ "UserData", "OutboundChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInboundChannelsFromOutboundAudioStreamResponse), global::ValbeLia.Protos.RemoveInboundChannelsFromOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddGeneratedToneChannelsToOutboundAudioStreamRequest), global::ValbeLia.Protos.AddGeneratedToneChannelsToOutboundAudioStreamRequest.Parser, new[]{ "UserData", "ToneChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddGeneratedToneChannelsToOutboundAudioStreamResponse), global::ValbeLia.Protos.AddGeneratedToneChannelsToOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveGeneratedToneChannelsFromOutboundAudioStreamRequest), global::ValbeLia.Protos.RemoveGeneratedToneChannelsFromOutboundAudioStreamRequest.Parser, new[]{ "UserData", "ToneChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveGeneratedToneChannelsFromOutboundAudioStreamResponse), global::ValbeLia.Protos.RemoveGeneratedToneChannelsFromOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddSourceChannelsToOutboundAudioStreamRequest), global::ValbeLia.Protos.AddSourceChannelsToOutboundAudioStreamRequest.Parser, new[]{ "UserData", "Associations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddSourceChannelsToOutboundAudioStreamResponse), global::ValbeLia.Protos.AddSourceChannelsToOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveSourceChannelsFromOutboundAudioStreamRequest), global::ValbeLia.Protos.RemoveSourceChannelsFromOutboundAudioStreamRequest.Parser, new[]{ "UserData", "Associations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveSourceChannelsFromOutboundAudioStreamResponse), global::ValbeLia.Protos.RemoveSourceChannelsFromOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfSourceChannelsToOutboundAudioStreamRequest), global::ValbeLia.Protos.AdjustLevelOfSourceChannelsToOutboundAudioStreamRequest.Parser, new[]{ "UserData", "Associations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfSourceChannelsToOutboundAudioStreamResponse), global::ValbeLia.Protos.AdjustLevelOfSourceChannelsToOutboundAudioStreamResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundAudioStreamActivityRequest), global::ValbeLia.Protos.GetOutboundAudioStreamActivityRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundAudioStreamsActivityResponse), global::ValbeLia.Protos.GetOutboundAudioStreamsActivityResponse.Parser, new[]{ "UserData", "RemoteAddress", "Status", "SessionId", "DestinationIndex" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundStreamChannelAssociationsRequest), global::ValbeLia.Protos.GetOutboundStreamChannelAssociationsRequest.Parser, new[]{ "UserData", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundStreamChannelAssociationsResponse), global::ValbeLia.Protos.GetOutboundStreamChannelAssociationsResponse.Parser, new[]{ "UserData", "OutboundChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutboundChannelRemoteSourceActivator), global::ValbeLia.Protos.OutboundChannelRemoteSourceActivator.Parser, new[]{ "RemoteChannel", "AppliedDbLevel", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutboundChannelActivator), global::ValbeLia.Protos.OutboundChannelActivator.Parser, new[]{ "ChannelIndex", "RemoteSources" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutboundStreamActivator), global::ValbeLia.Protos.OutboundStreamActivator.Parser, new[]{ "Address", "ChannelActivators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundStreamAudioActivatorsRequest), global::ValbeLia.Protos.GetOutboundStreamAudioActivatorsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutboundStreamAudioActivatorsResponse), global::ValbeLia.Protos.GetOutboundStreamAudioActivatorsResponse.Parser, new[]{ "UserData", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamOutboundStreamAudioActivatorsResponse), global::ValbeLia.Protos.StreamOutboundStreamAudioActivatorsResponse.Parser, new[]{ "ChangeType", "Activator" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
