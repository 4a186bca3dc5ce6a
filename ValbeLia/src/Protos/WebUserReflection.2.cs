#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from web_user.proto</summary>
  public static class WebUserReflection {

    #region Descriptor
    /// <summary>File descriptor for web_user.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first read of this property triggers the static constructor, so the value returned is
      // already built. The runtime runs that constructor once and makes any concurrent first
      // readers wait until it finishes. If the constructor threw, this property never returns
      // null. Instead, this access and every later one raises TypeInitializationException, and the
      // exception wraps the original error.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and never changed afterwards, so every caller of
    /// Descriptor gets the same FileDescriptor instance for the life of the process. It is private
    /// and has no setter, so the pairing of descriptor and CLR types cannot be swapped at run time.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The steps run in a fixed order. First the text is decoded into bytes, then the descriptor is
    /// built from them. The dependency descriptors are read inside the argument list of
    /// FromGeneratedCode, which initializes those reflection classes before the imported types,
    /// such as Empty, are resolved against them.
    /// </summary>
    static WebUserReflection() {
      // The literals are joined into one Base64 text and decoded into the bytes of a serialized
      // file descriptor. The split into many pieces only keeps lines short and carries no meaning,
      // but editing any piece changes the bytes the descriptor is parsed from. If the text is not
      // valid Base64, FromBase64String throws FormatException, which then surfaces as a
      // TypeInitializationException on Descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg53ZWJfdXNlci5wcm90bxIMYXVkaW9fd29ya2VyGhtnb29nbGUvcHJvdG9i",
            "dWYvZW1wdHkucHJvdG8aEXBlcm1pc3Npb25zLnByb3RvGgxzaGFyZWQucHJv",
            "dG8iuQIKB1dlYlVzZXISDwoHdXNlcl9pZBgBIAEoCRIZChFwYXNzd29yZF9p",
            "c19yZXNldBgCIAEoCBITCgtyZXNldF90b2tlbhgDIAEoCRISCgpjcmVhdGVk",
            "X2F0GAQgASgDEhUKDXBhc3N3b3JkX2hhc2gYBSABKAkSFwoPYXV0aF9nZW5l",
            "cmF0aW9uGAYgASgNEhAKCHJvbGVfaWRzGAcgAygNEhYKDmZvcmNlZF9yb2xl",
            "X2lkGAggASgNEhwKFGFsbG93X2VtcHR5X3Bhc3N3b3JkGAkgASgIEhIKCmxh",
            "c3RfbG9naW4YCiABKAMSFwoPZGVmYXVsdF9yb2xlX2lkGAsgASgNEjQKC2F1",
            "dGhfc291cmNlGAwgASgOMh8uYXVkaW9fd29ya2VyLldlYlVzZXJBdXRoU291",
            "cmNlIvgBCgdXZWJSb2xlEg8KB3JvbGVfaWQYASABKA0SDAoEbmFtZRgCIAEo",
            "CRIWCg5wYXJ0eV9saW5lX2lkcxgDIAMoDRIXCg9hbGxfcGFydHlfbGluZXMY",
            "BCABKAgSOQoSc2NvcGVkX3BhcnR5X2xpbmVzGAUgAygLMh0uYXVkaW9fd29y",
            "a2VyLlNjb3BlZFBhcnR5TGluZRIoCgVwYWdlcxgGIAMoCzIZLmF1ZGlvX3dv",
            "cmtlci5XZWJSb2xlUGFnZRImCgRrZXlzGAcgAygLMhguYXVkaW9fd29ya2Vy",
            "LldlYlJvbGVLZXkSEAoIaGFzX2tleXMYCCABKAgiPgoLV2ViUm9sZVBhZ2US",
            "DwoHcGFnZV9pZBgBIAEoDRIMCgRuYW1lGAIgASgJEhAKCHBvc2l0aW9uGAMg",
            "ASgNIsIBCgxXZWJLZXlUYXJnZXQSFwoNcGFydHlfbGluZV9pZBgBIAEoDUgA",
            "EjoKEXNjb3BlZF9wYXJ0eV9saW5lGAIgASgLMh0uYXVkaW9fd29ya2VyLlNj",
            "b3BlZFBhcnR5TGluZUgAEhUKC3dlYl91c2VyX2lkGAMgASgJSAASLQoHY2hh",
            "bm5lbBgEIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWxIABINCgVs",
            "YWJlbBgFIAEoCUIICgZ0YXJnZXQi7wEKCldlYlJvbGVLZXkSDgoGa2V5X2lk",
            "GAEgASgNEg0KBWxhYmVsGAIgASgJEg8KB3BhZ2VfaWQYAyABKA0SEAoIcG9z",
            "aXRpb24YBCABKA0SDAoEdGFncxgFIAMoCRIZChFhbGxvd19jYWxsX3NpZ25h",
            "bBgGIAEoCBIwCgx0YWxrX3RhcmdldHMYByADKAsyGi5hdWRpb193b3JrZXIu",
            "V2ViS2V5VGFyZ2V0EjIKDmxpc3Rlbl90YXJnZXRzGAggAygLMhouYXVkaW9f",
            "d29ya2VyLldlYktleVRhcmdldBIQCghwcmlvcml0eRgJIAEoBSI5Cg9TY29w",
            "ZWRQYXJ0eUxpbmUSDwoHY29yZV9pZBgBIAEoBRIVCg1wYXJ0eV9saW5lX2lk",
            "GAIgASgNIjoKFENyZWF0ZVdlYlVzZXJSZXF1ZXN0EhEKCXVzZXJfZGF0YRgB",
            "IAEoBRIPCgd1c2VyX2lkGAIgASgJIoEBChVDcmVhdGVXZWJVc2VyUmVzcG9u",
            "c2USEQoJdXNlcl9kYXRhGAEgASgFEjEKBnN0YXR1cxgCIAEoDjIhLmF1ZGlv",
            "X3dvcmtlci5XZWJVc2VyQWN0aW9uU3RhdHVzEg0KBWVycm9yGAMgASgJEhMK",
            "C3Jlc2V0X3Rva2VuGAQgASgJIjoKFERlbGV0ZVdlYlVzZXJSZXF1ZXN0EhEK",
            "CXVzZXJfZGF0YRgBIAEoBRIPCgd1c2VyX2lkGAIgASgJImwKFURlbGV0ZVdl",
            "YlVzZXJSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSMQoGc3RhdHVzGAIg",
            "ASgOMiEuYXVkaW9fd29ya2VyLldlYlVzZXJBY3Rpb25TdGF0dXMSDQoFZXJy",
            "b3IYAyABKAkiOwoTR2V0V2ViVXNlcnNSZXNwb25zZRIkCgV1c2VycxgBIAMo",
            "CzIVLmF1ZGlvX3dvcmtlci5XZWJVc2VyIjkKE1Jlc2V0V2ViVXNlclJlcXVl",
            "c3QSEQoJdXNlcl9kYXRhGAEgASgFEg8KB3VzZXJfaWQYAiABKAkigAEKFFJl",
            "c2V0V2ViVXNlclJlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIxCgZzdGF0",
            "dXMYAiABKA4yIS5hdWRpb193b3JrZXIuV2ViVXNlckFjdGlvblN0YXR1cxIN",
            "CgVlcnJvchgDIAEoCRITCgtyZXNldF90b2tlbhgEIAEoCSLRAQoUVXBkYXRl",
            "V2ViVXNlclJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEg8KB3VzZXJfaWQY",
            "AiABKAkSEAoIcm9sZV9pZHMYAyADKA0SFgoOZm9yY2VkX3JvbGVfaWQYBCAB",
            "KA0SHAoUYWxsb3dfZW1wdHlfcGFzc3dvcmQYBSABKAgSFwoPZGVmYXVsdF9y",
            "b2xlX2lkGAYgASgNEjQKC2F1dGhfc291cmNlGAcgASgOMh8uYXVkaW9fd29y",
            "a2VyLldlYlVzZXJBdXRoU291cmNlImwKFVVwZGF0ZVdlYlVzZXJSZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSMQoGc3RhdHVzGAIgASgOMiEuYXVkaW9f",
            "d29ya2VyLldlYlVzZXJBY3Rpb25TdGF0dXMSDQoFZXJyb3IYAyABKAkiTQoS",
            "U2V0V2ViUm9sZXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIkCgVyb2xl",
            "cxgCIAMoCzIVLmF1ZGlvX3dvcmtlci5XZWJSb2xlImoKE1NldFdlYlJvbGVz",
            "UmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjEKBnN0YXR1cxgCIAEoDjIh",
            "LmF1ZGlvX3dvcmtlci5XZWJVc2VyQWN0aW9uU3RhdHVzEg0KBWVycm9yGAMg",
            "ASgJIjwKFVJlbW92ZVdlYlJvbGVzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUSEAoIcm9sZV9pZHMYAiADKA0ibQoWUmVtb3ZlV2ViUm9sZXNSZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSMQoGc3RhdHVzGAIgASgOMiEuYXVkaW9f",
            "d29ya2VyLldlYlVzZXJBY3Rpb25TdGF0dXMSDQoFZXJyb3IYAyABKAkiOwoT",
            "R2V0V2ViUm9sZXNSZXNwb25zZRIkCgVyb2xlcxgBIAMoCzIVLmF1ZGlvX3dv",
            "cmtlci5XZWJSb2xlIkQKGUNyZWF0ZU1vbml0b3JUb2tlblJlcXVlc3QSEQoJ",
            "dXNlcl9kYXRhGAEgASgFEhQKDHJlcXVlc3RlZF9ieRgCIAEoCSJXChpDcmVh",
            "dGVNb25pdG9yVG9rZW5SZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSDQoF",
            "dG9rZW4YAiABKAkSFwoPZXhwaXJlc191bml4X21zGAMgASgDIjYKE0RpcmVj",
            "dG9yeUdyb3VwUm9sZXMSDQoFZ3JvdXAYASABKAkSEAoIcm9sZV9pZHMYAiAD",
            "KA0ilQMKD0RpcmVjdG9yeUNvbmZpZxIPCgdlbmFibGVkGAEgASgIEikKBGtp",
            "bmQYAiABKA4yGy5hdWRpb193b3JrZXIuRGlyZWN0b3J5S2luZBIOCgZkb21h",
            "aW4YAyABKAkSDAoEaG9zdBgEIAEoCRIMCgRwb3J0GAUgASgNEjMKCXRyYW5z",
            "cG9ydBgGIAEoDjIgLmF1ZGlvX3dvcmtlci5EaXJlY3RvcnlUcmFuc3BvcnQS",
            "GgoSY2FfY2VydGlmaWNhdGVfcGVtGAcgASgJEg8KB2Jhc2VfZG4YCCABKAkS",
            "EwoLYmluZF9mb3JtYXQYCSABKAkSEwoLdXNlcl9maWx0ZXIYCiABKAkSFQoN",
            "bmVzdGVkX2dyb3VwcxgLIAEoCBI2Cgtncm91cF9yb2xlcxgMIAMoCzIhLmF1",
            "ZGlvX3dvcmtlci5EaXJlY3RvcnlHcm91cFJvbGVzEhUKDXNlc3Npb25faG91",
            "cnMYDSABKA0SKAoFZW50cmEYDiABKAsyGS5hdWRpb193b3JrZXIuRW50cmFD",
            "b25maWciqwEKC0VudHJhQ29uZmlnEg8KB2VuYWJsZWQYASABKAgSEQoJdGVu",
            "YW50X2lkGAIgASgJEhEKCWNsaWVudF9pZBgDIAEoCRIWCg5hdXRob3JpdHlf",
            "aG9zdBgEIAEoCRIVCg1zZXNzaW9uX2hvdXJzGAUgASgNEjYKC2dyb3VwX3Jv",
            "bGVzGAYgAygLMiEuYXVkaW9fd29ya2VyLkRpcmVjdG9yeUdyb3VwUm9sZXMi",
            "XQoZU2V0RGlyZWN0b3J5Q29uZmlnUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUSLQoGY29uZmlnGAIgASgLMh0uYXVkaW9fd29ya2VyLkRpcmVjdG9yeUNv",
            "bmZpZyJxChpTZXREaXJlY3RvcnlDb25maWdSZXNwb25zZRIRCgl1c2VyX2Rh",
            "dGEYASABKAUSMQoGc3RhdHVzGAIgASgOMiEuYXVkaW9fd29ya2VyLldlYlVz",
            "ZXJBY3Rpb25TdGF0dXMSDQoFZXJyb3IYAyABKAkiUgoaVGVzdERpcmVjdG9y",
            "eVNpZ25JblJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEg8KB3VzZXJfaWQY",
            "AiABKAkSEAoIcGFzc3dvcmQYAyABKAkipQEKG1Rlc3REaXJlY3RvcnlTaWdu",
            "SW5SZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSMQoGc3RhdHVzGAIgASgO",
            "MiEuYXVkaW9fd29ya2VyLldlYlVzZXJBY3Rpb25TdGF0dXMSDQoFZXJyb3IY",
            "AyABKAkSDwoHdXNlcl9kbhgEIAEoCRIOCgZncm91cHMYBSADKAkSEAoIcm9s",
            "ZV9pZHMYBiADKA0qdwoRV2ViVXNlckF1dGhTb3VyY2USHgoaV0VCX1VTRVJf",
            "QVVUSF9TT1VSQ0VfTE9DQUwQABIiCh5XRUJfVVNFUl9BVVRIX1NPVVJDRV9E",
            "SVJFQ1RPUlkQARIeChpXRUJfVVNFUl9BVVRIX1NPVVJDRV9FTlRSQRACKqIB",
            "ChNXZWJVc2VyQWN0aW9uU3RhdHVzEiIKHldFQl9VU0VSX0FDVElPTl9TVEFU",
            "VVNfVU5LTk9XThAAEiIKHldFQl9VU0VSX0FDVElPTl9TVEFUVVNfU1VDQ0VT",
            "UxABEh8KG1dFQl9VU0VSX0FDVElPTl9TVEFUVVNfRkFJTBACEiIKHldFQl9V",
            "U0VSX0FDVElPTl9TVEFUVVNfSU5WQUxJRBADKk0KDURpcmVjdG9yeUtpbmQS",
            "IwofRElSRUNUT1JZX0tJTkRfQUNUSVZFX0RJUkVDVE9SWRAAEhcKE0RJUkVD",
            "VE9SWV9LSU5EX0xEQVAQASpWChJEaXJlY3RvcnlUcmFuc3BvcnQSHQoZRElS",
            "RUNUT1JZX1RSQU5TUE9SVF9MREFQUxAAEiEKHURJUkVDVE9SWV9UUkFOU1BP",
            "UlRfU1RBUlRfVExTEAEygQkKDldlYlVzZXJTZXJ2aWNlElwKCkNyZWF0ZVVz",
            "ZXISIi5hdWRpb193b3JrZXIuQ3JlYXRlV2ViVXNlclJlcXVlc3QaIy5hdWRp",
            "b193b3JrZXIuQ3JlYXRlV2ViVXNlclJlc3BvbnNlIgXq4BgBBBJcCgpEZWxl",
            "dGVVc2VyEiIuYXVkaW9fd29ya2VyLkRlbGV0ZVdlYlVzZXJSZXF1ZXN0GiMu",
            "YXVkaW9fd29ya2VyLkRlbGV0ZVdlYlVzZXJSZXNwb25zZSIF6uAYAQQSTAoI",
            "R2V0VXNlcnMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaIS5hdWRpb193b3Jr",
            "ZXIuR2V0V2ViVXNlcnNSZXNwb25zZSIF6uAYAQQSWQoJUmVzZXRVc2VyEiEu",
            "YXVkaW9fd29ya2VyLlJlc2V0V2ViVXNlclJlcXVlc3QaIi5hdWRpb193b3Jr",
            "ZXIuUmVzZXRXZWJVc2VyUmVzcG9uc2UiBergGAEEElwKClVwZGF0ZVVzZXIS",
            "Ii5hdWRpb193b3JrZXIuVXBkYXRlV2ViVXNlclJlcXVlc3QaIy5hdWRpb193",
            "b3JrZXIuVXBkYXRlV2ViVXNlclJlc3BvbnNlIgXq4BgBBBJWCghTZXRSb2xl",
            "cxIgLmF1ZGlvX3dvcmtlci5TZXRXZWJSb2xlc1JlcXVlc3QaIS5hdWRpb193",
            "b3JrZXIuU2V0V2ViUm9sZXNSZXNwb25zZSIF6uAYAQQSXwoLUmVtb3ZlUm9s",
            "ZXMSIy5hdWRpb193b3JrZXIuUmVtb3ZlV2ViUm9sZXNSZXF1ZXN0GiQuYXVk",
            "aW9fd29ya2VyLlJlbW92ZVdlYlJvbGVzUmVzcG9uc2UiBergGAEEEkwKCEdl",
            "dFJvbGVzEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GiEuYXVkaW9fd29ya2Vy",
            "LkdldFdlYlJvbGVzUmVzcG9uc2UiBergGAEEEm4KEkNyZWF0ZU1vbml0b3JU",
            "b2tlbhInLmF1ZGlvX3dvcmtlci5DcmVhdGVNb25pdG9yVG9rZW5SZXF1ZXN0",
            "GiguYXVkaW9fd29ya2VyLkNyZWF0ZU1vbml0b3JUb2tlblJlc3BvbnNlIgXq",
            "4BgBAhJuChJTZXREaXJlY3RvcnlDb25maWcSJy5hdWRpb193b3JrZXIuU2V0",
            "RGlyZWN0b3J5Q29uZmlnUmVxdWVzdBooLmF1ZGlvX3dvcmtlci5TZXREaXJl",
            "Y3RvcnlDb25maWdSZXNwb25zZSIF6uAYAQQSUgoSR2V0RGlyZWN0b3J5Q29u",
            "ZmlnEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Gh0uYXVkaW9fd29ya2VyLkRp",
            "cmVjdG9yeUNvbmZpZyIF6uAYAQQScQoTVGVzdERpcmVjdG9yeVNpZ25JbhIo",
            "LmF1ZGlvX3dvcmtlci5UZXN0RGlyZWN0b3J5U2lnbkluUmVxdWVzdBopLmF1",
            "ZGlvX3dvcmtlci5UZXN0RGlyZWN0b3J5U2lnbkluUmVzcG9uc2UiBergGAEE",
            "QiCqAh1TaWx2ZXJGaXNoc3RpY2tTZXJ2aWNlLlByb3Rvc2IGcHJvdG8z"));
      // FromGeneratedCode binds the parsed descriptor to CLR types by position. The four enum
      // types follow the order of the top-level enums in the bytes, and the 29 message entries
      // follow the order of the top-level messages. Each property-name array follows that
      // message's field order, so reordering either side ties accessors to the wrong fields.
      // WebKeyTarget is the only entry with a oneof name, Target, while every other message passes
      // null there. The trailing nulls mean no nested enums, extensions or nested types. The outer
      // null means no file-level extensions, and the dependency array must match the files the
      // bytes import.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.WebUserAuthSource), typeof(global::ValbeLia.Protos.WebUserActionStatus), typeof(global::ValbeLia.Protos.DirectoryKind), typeof(global::ValbeLia.Protos.DirectoryTransport), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebUser), global::ValbeLia.Protos.WebUser.Parser, new[]{ "UserId", "PasswordIsReset", "ResetToken", "CreatedAt", "PasswordHash", "AuthGeneration", "RoleIds", "ForcedRoleId", "AllowEmptyPassword", "LastLogin", "DefaultRoleId", "AuthSource" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebRole), global::ValbeLia.Protos.WebRole.Parser, new[]{ "RoleId", "Name", "PartyLineIds", "AllPartyLines", "ScopedPartyLines", "Pages", "Keys", "HasKeys" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebRolePage), global::ValbeLia.Protos.WebRolePage.Parser, new[]{ "PageId", "Name", "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebKeyTarget), global::ValbeLia.Protos.WebKeyTarget.Parser, new[]{ "PartyLineId", "ScopedPartyLine", "WebUserId", "Channel", "Label" }, new[]{ "Target" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.WebRoleKey), global::ValbeLia.Protos.WebRoleKey.Parser, new[]{ "KeyId", "Label", "PageId", "Position", "Tags", "AllowCallSignal", "TalkTargets", "ListenTargets", "Priority" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ScopedPartyLine), global::ValbeLia.Protos.ScopedPartyLine.Parser, new[]{ "CoreId", "PartyLineId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CreateWebUserRequest), global::ValbeLia.Protos.CreateWebUserRequest.Parser, new[]{ "UserData", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CreateWebUserResponse), global::ValbeLia.Protos.CreateWebUserResponse.Parser, new[]{ "UserData", "Status", "Error", "ResetToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DeleteWebUserRequest), global::ValbeLia.Protos.DeleteWebUserRequest.Parser, new[]{ "UserData", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DeleteWebUserResponse), global::ValbeLia.Protos.DeleteWebUserResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetWebUsersResponse), global::ValbeLia.Protos.GetWebUsersResponse.Parser, new[]{ "Users" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResetWebUserRequest), global::ValbeLia.Protos.ResetWebUserRequest.Parser, new[]{ "UserData", "UserId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResetWebUserResponse), global::ValbeLia.Protos.ResetWebUserResponse.Parser, new[]{ "UserData", "Status", "Error", "ResetToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UpdateWebUserRequest), global::ValbeLia.Protos.UpdateWebUserRequest.Parser, new[]{ "UserData", "UserId", "RoleIds", "ForcedRoleId", "AllowEmptyPassword", "DefaultRoleId", "AuthSource" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UpdateWebUserResponse), global::ValbeLia.Protos.UpdateWebUserResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetWebRolesRequest), global::ValbeLia.Protos.SetWebRolesRequest.Parser, new[]{ "UserData", "Roles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetWebRolesResponse), global::ValbeLia.Protos.SetWebRolesResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveWebRolesRequest), global::ValbeLia.Protos.RemoveWebRolesRequest.Parser, new[]{ "UserData", "RoleIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveWebRolesResponse), global::ValbeLia.Protos.RemoveWebRolesResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetWebRolesResponse), global::ValbeLia.Protos.GetWebRolesResponse.Parser, new[]{ "Roles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CreateMonitorTokenRequest), global::ValbeLia.Protos.CreateMonitorTokenRequest.Parser, new[]{ "UserData", "RequestedBy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.CreateMonitorTokenResponse), global::ValbeLia.Protos.CreateMonitorTokenResponse.Parser, new[]{ "UserData", "Token", "ExpiresUnixMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DirectoryGroupRoles), global::ValbeLia.Protos.DirectoryGroupRoles.Parser, new[]{ "Group", "RoleIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.DirectoryConfig), global::ValbeLia.Protos.DirectoryConfig.Parser, new[]{ "Enabled", "Kind", "Domain", "Host", "Port", "Transport", "CaCertificatePem", "BaseDn", "BindFormat", "UserFilter", "NestedGroups", "GroupRoles", "SessionHours", "Entra" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EntraConfig), global::ValbeLia.Protos.EntraConfig.Parser, new[]{ "Enabled", "TenantId", "ClientId", "AuthorityHost", "SessionHours", "GroupRoles" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetDirectoryConfigRequest), global::ValbeLia.Protos.SetDirectoryConfigRequest.Parser, new[]{ "UserData", "Config" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetDirectoryConfigResponse), global::ValbeLia.Protos.SetDirectoryConfigResponse.Parser, new[]{ "UserData", "Status", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.TestDirectorySignInRequest), global::ValbeLia.Protos.TestDirectorySignInRequest.Parser, new[]{ "UserData", "UserId", "Password" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.TestDirectorySignInResponse), global::ValbeLia.Protos.TestDirectorySignInResponse.Parser, new[]{ "UserData", "Status", "Error", "UserDn", "Groups", "RoleIds" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
