#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from sip_user_agent.proto</summary>
  public static class SipUserAgentReflection {

    #region Descriptor
    /// <summary>File descriptor for sip_user_agent.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter's first call, so a caller gets
      // the built descriptor rather than null. If construction threw, every access raises
      // TypeInitializationException instead, for the rest of the process.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, by the static constructor, and read only through Descriptor; no other code in
    /// this class writes it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, before Descriptor is first read, and lets only one thread run it
    /// while other threads wait. Reading SharedReflection.Descriptor and
    /// PermissionsReflection.Descriptor below starts their own static constructors first, so those
    /// dependency descriptors are built before this one. An exception thrown here, such as
    /// FormatException from malformed base64, leaves the whole type unusable.
    /// </summary>
    static SipUserAgentReflection() {
      // The chunks are joined in order by string.Concat and then decoded from base64 into the
      // serialized descriptor bytes for the file. The split into chunks only keeps lines short and
      // does not change the decoded bytes. Changing, dropping or reordering any chunk changes the
      // bytes, and the decode or the later parse then fails or describes different messages. Every
      // four base64 characters decode to three bytes, with the trailing '=' padding removing bytes
      // from the final group.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChRzaXBfdXNlcl9hZ2VudC5wcm90bxIMYXVkaW9fd29ya2VyGgxzaGFyZWQu",
            "cHJvdG8aEXBlcm1pc3Npb25zLnByb3RvIikKFExpc3RlbkZvckR0bWZSZXF1",
            "ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSJuCglEdG1mRXZlbnQSEQoJdXNlcl9k",
            "YXRhGAEgASgFEhIKCnNlc3Npb25faWQYAiABKA0SCwoDa2V5GAMgASgJEhMK",
            "C2R1cmF0aW9uX21zGAQgASgNEhgKEHJlY2VpdmVkX3VuaXhfbXMYBSABKAMi",
            "xgIKClNpcEFjY291bnQSEgoKc2Vzc2lvbl9pZBgBIAEoDRIQCgh1c2VybmFt",
            "ZRgCIAEoCRIQCghwYXNzd29yZBgDIAEoCRIUCgxkaXNwbGF5X25hbWUYBCAB",
            "KAkSDgoGZG9tYWluGAUgASgJEgwKBHBvcnQYBiABKAUSOwoSdHJhbnNwb3J0",
            "X3Byb3RvY29sGAcgASgOMh8uYXVkaW9fd29ya2VyLlRyYW5zcG9ydFByb3Rv",
            "Y29sEhYKDm91dGJvdW5kX3Byb3h5GAggASgJEhMKC2F1dG9fYW5zd2VyGAkg",
            "ASgIEhIKCmFsbG93X2xpc3QYCiADKAkSGQoRc3RyaWN0X2FsbG93X2xpc3QY",
            "CyABKAgSGQoRc2tpcF9yZWdpc3RyYXRpb24YDCABKAgSGAoQaW50cmFtZXNo",
            "X2dsb2JhbBgNIAEoCCJWChVBZGRTaXBBY2NvdW50c1JlcXVlc3QSEQoJdXNl",
            "cl9kYXRhGAEgASgFEioKCGFjY291bnRzGAIgAygLMhguYXVkaW9fd29ya2Vy",
            "LlNpcEFjY291bnQiXAoWQWRkU2lwQWNjb3VudHNSZXNwb25zZRIRCgl1c2Vy",
            "X2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1",
            "ZGlvQWN0aW9uU3RhdHVzIkIKGFJlbW92ZVNpcEFjY291bnRzUmVxdWVzdBIR",
            "Cgl1c2VyX2RhdGEYASABKAUSEwoLc2Vzc2lvbl9pZHMYAiADKA0iXwoZUmVt",
            "b3ZlU2lwQWNjb3VudHNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoG",
            "c3RhdHVzGAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVz",
            "IioKFUdldFNpcEFjY291bnRzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUi",
            "VwoWR2V0U2lwQWNjb3VudHNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUS",
            "KgoIYWNjb3VudHMYAiADKAsyGC5hdWRpb193b3JrZXIuU2lwQWNjb3VudCJR",
            "Cg9NYWtlQ2FsbFJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhIKCnNlc3Np",
            "b25faWQYAiABKA0SFwoPZGVzdGluYXRpb25fdXJpGAMgASgJIlYKEE1ha2VD",
            "YWxsUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEo",
            "DjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyI3Cg5FbmRDYWxs",
            "UmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSEgoKc2Vzc2lvbl9pZBgCIAEo",
            "DSJVCg9FbmRDYWxsUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0",
            "YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyJK",
            "Cg9TZW5kRFRNRlJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhIKCnNlc3Np",
            "b25faWQYAiABKA0SEAoIZHRtZl9rZXkYAyABKAkiVgoQU2VuZERUTUZSZXNw",
            "b25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgASgOMh8uYXVk",
            "aW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIosBChlTaXBDYWxsQ2hhbm5l",
            "bEFzc29jaWF0aW9uEhIKCnNlc3Npb25faWQYASABKA0SGAoQdHhfY2hhbm5l",
            "bF9pbmRleBgCIAEoDRIyCg5zb3VyY2VfY2hhbm5lbBgDIAEoCzIaLmF1ZGlv",
            "X3dvcmtlci5BdWRpb0NoYW5uZWwSDAoEZ2FpbhgEIAEoAiJvChtBZGRDaGFu",
            "bmVsc1RvU2lwQ2FsbFJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEj0KDGFz",
            "c29jaWF0aW9ucxgCIAMoCzInLmF1ZGlvX3dvcmtlci5TaXBDYWxsQ2hhbm5l",
            "bEFzc29jaWF0aW9uImIKHEFkZENoYW5uZWxzVG9TaXBDYWxsUmVzcG9uc2US",
            "EQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dv",
            "cmtlci5BdWRpb0FjdGlvblN0YXR1cyJ0CiBSZW1vdmVDaGFubmVsc0Zyb21T",
            "aXBDYWxsUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSPQoMYXNzb2NpYXRp",
            "b25zGAIgAygLMicuYXVkaW9fd29ya2VyLlNpcENhbGxDaGFubmVsQXNzb2Np",
            "YXRpb24iZwohUmVtb3ZlQ2hhbm5lbHNGcm9tU2lwQ2FsbFJlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5hdWRpb193b3Jr",
            "ZXIuQXVkaW9BY3Rpb25TdGF0dXMieQolQWRqdXN0TGV2ZWxPZkNoYW5uZWxz",
            "VG9TaXBDYWxsUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSPQoMYXNzb2Np",
            "YXRpb25zGAIgAygLMicuYXVkaW9fd29ya2VyLlNpcENhbGxDaGFubmVsQXNz",
            "b2NpYXRpb24ibAomQWRqdXN0TGV2ZWxPZkNoYW5uZWxzVG9TaXBDYWxsUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1",
            "ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyIyCh1MaXN0ZW5Gb3JJbmNv",
            "bWluZ0NhbGxzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUifwoYSW5jb21p",
            "bmdDYWxsTm90aWZpY2F0aW9uEhEKCXVzZXJfZGF0YRgBIAEoBRISCgpzZXNz",
            "aW9uX2lkGAIgASgNEhAKCGZyb21fdXJpGAMgASgJEhkKEWZyb21fZGlzcGxh",
            "eV9uYW1lGAQgASgJEg8KB2NhbGxfaWQYBSABKAkiSwoRQW5zd2VyQ2FsbFJl",
            "cXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhIKCnNlc3Npb25faWQYAiABKA0S",
            "DwoHY2FsbF9pZBgDIAEoCSJYChJBbnN3ZXJDYWxsUmVzcG9uc2USEQoJdXNl",
            "cl9kYXRhGAEgASgFEi8KBnN0YXR1cxgCIAEoDjIfLmF1ZGlvX3dvcmtlci5B",
            "dWRpb0FjdGlvblN0YXR1cyLjAQoOQWN0aXZlQ2FsbEluZm8SDwoHY2FsbF9p",
            "ZBgBIAEoCRIQCghmcm9tX3VyaRgCIAEoCRIZChFmcm9tX2Rpc3BsYXlfbmFt",
            "ZRgDIAEoCRIOCgZ0b191cmkYBCABKAkSFwoPdG9fZGlzcGxheV9uYW1lGAUg",
            "ASgJEhgKEGR1cmF0aW9uX3NlY29uZHMYBiABKAQSEwoLaXNfaW5jb21pbmcY",
            "ByABKAgSOwoScmVjZWl2ZV9zdGF0aXN0aWNzGAggASgLMh8uYXVkaW9fd29y",
            "a2VyLlJlY2VpdmVTdGF0aXN0aWNzIrABChBTaXBBY2NvdW50U3RhdHVzEhIK",
            "CnNlc3Npb25faWQYASABKA0SQAoTcmVnaXN0cmF0aW9uX3N0YXR1cxgCIAEo",
            "DjIjLmF1ZGlvX3dvcmtlci5TaXBSZWdpc3RyYXRpb25TdGF0dXMSEwoLY2Fs",
            "bF9hY3RpdmUYAyABKAgSMQoLYWN0aXZlX2NhbGwYBCABKAsyHC5hdWRpb193",
            "b3JrZXIuQWN0aXZlQ2FsbEluZm8iLgoZTGlzdGVuRm9yU2lwU3RhdHVzUmVx",
            "dWVzdBIRCgl1c2VyX2RhdGEYASABKAUiXgoPU2lwU3RhdHVzVXBkYXRlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRI4ChBhY2NvdW50X3N0YXR1c2VzGAIgAygLMh4u",
            "YXVkaW9fd29ya2VyLlNpcEFjY291bnRTdGF0dXMqxgIKFVNpcFJlZ2lzdHJh",
            "dGlvblN0YXR1cxIjCh9TSVBfUkVHSVNUUkFUSU9OX1NUQVRVU19VTktOT1dO",
            "EAASKgomU0lQX1JFR0lTVFJBVElPTl9TVEFUVVNfTk9UX1JFR0lTVEVSRUQQ",
            "ARInCiNTSVBfUkVHSVNUUkFUSU9OX1NUQVRVU19SRUdJU1RFUklORxACEiYK",
            "IlNJUF9SRUdJU1RSQVRJT05fU1RBVFVTX1JFR0lTVEVSRUQQAxIvCitTSVBf",
            "UkVHSVNUUkFUSU9OX1NUQVRVU19SRUdJU1RSQVRJT05fRkFJTEVEEAQSKQol",
            "U0lQX1JFR0lTVFJBVElPTl9TVEFUVVNfVU5SRUdJU1RFUklORxAFEi8KK1NJ",
            "UF9SRUdJU1RSQVRJT05fU1RBVFVTX0FDVElWRV9OT19SRUdJU1RSQVIQBjLb",
            "CgoTU2lwVXNlckFnZW50U2VydmljZRJiCg5BZGRTaXBBY2NvdW50cxIjLmF1",
            "ZGlvX3dvcmtlci5BZGRTaXBBY2NvdW50c1JlcXVlc3QaJC5hdWRpb193b3Jr",
            "ZXIuQWRkU2lwQWNjb3VudHNSZXNwb25zZSIF6uAYAQMSagoQUmVtb3ZlU2lw",
            "QWNjb3VudBImLmF1ZGlvX3dvcmtlci5SZW1vdmVTaXBBY2NvdW50c1JlcXVl",
            "c3QaJy5hdWRpb193b3JrZXIuUmVtb3ZlU2lwQWNjb3VudHNSZXNwb25zZSIF",
            "6uAYAQMSYgoOR2V0U2lwQWNjb3VudHMSIy5hdWRpb193b3JrZXIuR2V0U2lw",
            "QWNjb3VudHNSZXF1ZXN0GiQuYXVkaW9fd29ya2VyLkdldFNpcEFjY291bnRz",
            "UmVzcG9uc2UiBergGAEBElAKCE1ha2VDYWxsEh0uYXVkaW9fd29ya2VyLk1h",
            "a2VDYWxsUmVxdWVzdBoeLmF1ZGlvX3dvcmtlci5NYWtlQ2FsbFJlc3BvbnNl",
            "IgXq4BgBAhJNCgdFbmRDYWxsEhwuYXVkaW9fd29ya2VyLkVuZENhbGxSZXF1",
            "ZXN0Gh0uYXVkaW9fd29ya2VyLkVuZENhbGxSZXNwb25zZSIF6uAYAQISUAoI",
            "U2VuZERUTUYSHS5hdWRpb193b3JrZXIuU2VuZERUTUZSZXF1ZXN0Gh4uYXVk",
            "aW9fd29ya2VyLlNlbmREVE1GUmVzcG9uc2UiBergGAECEnQKFEFkZENoYW5u",
            "ZWxzVG9TaXBDYWxsEikuYXVkaW9fd29ya2VyLkFkZENoYW5uZWxzVG9TaXBD",
            "YWxsUmVxdWVzdBoqLmF1ZGlvX3dvcmtlci5BZGRDaGFubmVsc1RvU2lwQ2Fs",
            "bFJlc3BvbnNlIgXq4BgBAhKDAQoZUmVtb3ZlQ2hhbm5lbHNGcm9tU2lwQ2Fs",
            "bBIuLmF1ZGlvX3dvcmtlci5SZW1vdmVDaGFubmVsc0Zyb21TaXBDYWxsUmVx",
            "dWVzdBovLmF1ZGlvX3dvcmtlci5SZW1vdmVDaGFubmVsc0Zyb21TaXBDYWxs",
            "UmVzcG9uc2UiBergGAECEpIBCh5BZGp1c3RMZXZlbE9mQ2hhbm5lbHNUb1Np",
            "cENhbGwSMy5hdWRpb193b3JrZXIuQWRqdXN0TGV2ZWxPZkNoYW5uZWxzVG9T",
            "aXBDYWxsUmVxdWVzdBo0LmF1ZGlvX3dvcmtlci5BZGp1c3RMZXZlbE9mQ2hh",
            "bm5lbHNUb1NpcENhbGxSZXNwb25zZSIF6uAYAQISdgoWTGlzdGVuRm9ySW5j",
            "b21pbmdDYWxscxIrLmF1ZGlvX3dvcmtlci5MaXN0ZW5Gb3JJbmNvbWluZ0Nh",
            "bGxzUmVxdWVzdBomLmF1ZGlvX3dvcmtlci5JbmNvbWluZ0NhbGxOb3RpZmlj",
            "YXRpb24iBergGAEBMAESVgoKQW5zd2VyQ2FsbBIfLmF1ZGlvX3dvcmtlci5B",
            "bnN3ZXJDYWxsUmVxdWVzdBogLmF1ZGlvX3dvcmtlci5BbnN3ZXJDYWxsUmVz",
            "cG9uc2UiBergGAECEmUKEkxpc3RlbkZvclNpcFN0YXR1cxInLmF1ZGlvX3dv",
            "cmtlci5MaXN0ZW5Gb3JTaXBTdGF0dXNSZXF1ZXN0Gh0uYXVkaW9fd29ya2Vy",
            "LlNpcFN0YXR1c1VwZGF0ZSIF6uAYAQEwARJVCg1MaXN0ZW5Gb3JEdG1mEiIu",
            "YXVkaW9fd29ya2VyLkxpc3RlbkZvckR0bWZSZXF1ZXN0GhcuYXVkaW9fd29y",
            "a2VyLkR0bWZFdmVudCIF6uAYAQEwAUIgqgIdU2lsdmVyRmlzaHN0aWNrU2Vy",
            "dmljZS5Qcm90b3NiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves the file's imports against the dependency
      // array, which must match the files the bytes import. The outer GeneratedClrTypeInfo takes
      // the generated enums (here only SipRegistrationStatus), null for no file-level extensions,
      // and one entry per top-level message. Entries are matched to message descriptors by
      // position, so their order must follow the message order in the bytes. Within each entry,
      // the property names are matched to fields by position too. For example, SipAccount's
      // thirteen names run from SessionId to IntrameshGlobal. The four trailing nulls mean no
      // oneofs, nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.SipRegistrationStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListenForDtmfRequest), global::ValbeLia.Protos.ListenForDtmfRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DtmfEvent), global::ValbeLia.Protos.DtmfEvent.Parser, new[]{ "UserData", "SessionId", "Key", "DurationMs", "ReceivedUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipAccount), global::ValbeLia.Protos.SipAccount.Parser, new[]{ "SessionId", "Username", "Password", "DisplayName", "Domain", "Port", "TransportProtocol", "OutboundProxy", "AutoAnswer", "AllowList", "StrictAllowList", "SkipRegistration", "IntrameshGlobal" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddSipAccountsRequest), global::ValbeLia.Protos.AddSipAccountsRequest.Parser, new[]{ "UserData", "Accounts" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddSipAccountsResponse), global::ValbeLia.Protos.AddSipAccountsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveSipAccountsRequest), global::ValbeLia.Protos.RemoveSipAccountsRequest.Parser, new[]{ "UserData", "SessionIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveSipAccountsResponse), global::ValbeLia.Protos.RemoveSipAccountsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetSipAccountsRequest), global::ValbeLia.Protos.GetSipAccountsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetSipAccountsResponse), global::ValbeLia.Protos.GetSipAccountsResponse.Parser, new[]{ "UserData", "Accounts" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MakeCallRequest), global::ValbeLia.Protos.MakeCallRequest.Parser, new[]{ "UserData", "SessionId", "DestinationUri" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.MakeCallResponse), global::ValbeLia.Protos.MakeCallResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EndCallRequest), global::ValbeLia.Protos.EndCallRequest.Parser, new[]{ "UserData", "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EndCallResponse), global::ValbeLia.Protos.EndCallResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SendDTMFRequest), global::ValbeLia.Protos.SendDTMFRequest.Parser, new[]{ "UserData", "SessionId", "DtmfKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SendDTMFResponse), global::ValbeLia.Protos.SendDTMFResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipCallChannelAssociation), global::ValbeLia.Protos.SipCallChannelAssociation.Parser, new[]{ "SessionId", "TxChannelIndex", "SourceChannel", "Gain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddChannelsToSipCallRequest), global::ValbeLia.Protos.AddChannelsToSipCallRequest.Parser, new[]{ "UserData", "Associations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddChannelsToSipCallResponse), global::ValbeLia.Protos.AddChannelsToSipCallResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveChannelsFromSipCallRequest), global::ValbeLia.Protos.RemoveChannelsFromSipCallRequest.Parser, new[]{ "UserData", "Associations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveChannelsFromSipCallResponse), global::ValbeLia.Protos.RemoveChannelsFromSipCallResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfChannelsToSipCallRequest), global::ValbeLia.Protos.AdjustLevelOfChannelsToSipCallRequest.Parser, new[]{ "UserData", "Associations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfChannelsToSipCallResponse), global::ValbeLia.Protos.AdjustLevelOfChannelsToSipCallResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListenForIncomingCallsRequest), global::ValbeLia.Protos.ListenForIncomingCallsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.IncomingCallNotification), global::ValbeLia.Protos.IncomingCallNotification.Parser, new[]{ "UserData", "SessionId", "FromUri", "FromDisplayName", "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AnswerCallRequest), global::ValbeLia.Protos.AnswerCallRequest.Parser, new[]{ "UserData", "SessionId", "CallId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AnswerCallResponse), global::ValbeLia.Protos.AnswerCallResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ActiveCallInfo), global::ValbeLia.Protos.ActiveCallInfo.Parser, new[]{ "CallId", "FromUri", "FromDisplayName", "ToUri", "ToDisplayName", "DurationSeconds", "IsIncoming", "ReceiveStatistics" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipAccountStatus), global::ValbeLia.Protos.SipAccountStatus.Parser, new[]{ "SessionId", "RegistrationStatus", "CallActive", "ActiveCall" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ListenForSipStatusRequest), global::ValbeLia.Protos.ListenForSipStatusRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipStatusUpdate), global::ValbeLia.Protos.SipStatusUpdate.Parser, new[]{ "UserData", "AccountStatuses" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
