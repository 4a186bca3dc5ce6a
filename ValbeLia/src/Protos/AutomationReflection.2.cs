/*
 * Builds the protobuf reflection descriptor for automation.proto once, when the class is first
 * touched, and exposes it through Descriptor. The static constructor turns the embedded Base64
 * text into the serialized descriptor bytes. It then hands those bytes to Google.Protobuf together
 * with the descriptors of the three files this one depends on and a table linking each described
 * enum and message to its generated C# type, parser and property names. Nothing reaches the
 * descriptor except through the Descriptor property, and the runtime runs the static constructor
 * before that first read.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from automation.proto</summary>
  public static partial class AutomationReflection {

    #region Descriptor
    /// <summary>File descriptor for automation.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property makes the runtime run the static constructor first, so callers see
      // the fully built descriptor. If building it threw, the read fails with a
      // TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written in one place, at the end of the static constructor, and read only through
    /// Descriptor. It is never changed afterwards, so every caller shares the same descriptor
    /// instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per application domain, before the first access to Descriptor,
    /// and blocks other threads until it finishes. The order matters: the bytes must be decoded
    /// before they can be parsed, and the dependency descriptors are read while building the
    /// argument list, which runs their own static constructors first. An exception anywhere here
    /// makes this type unusable for the rest of the process.
    /// </summary>
    static AutomationReflection() {
      // The string pieces are joined in the order written and then Base64-decoded into the
      // serialized file descriptor that FromGeneratedCode expects. Splitting the text over many
      // literals changes nothing in the result. Editing, dropping or reordering any piece breaks
      // the Base64 text or changes the bytes. FromBase64String throws FormatException on a bad
      // length or character, and the runtime surfaces that as a type-initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChBhdXRvbWF0aW9uLnByb3RvEgxhdWRpb193b3JrZXIaG2dvb2dsZS9wcm90",
            "b2J1Zi9lbXB0eS5wcm90bxoMc2hhcmVkLnByb3RvGhFwZXJtaXNzaW9ucy5w",
            "cm90byKGAQoXQ2hhbm5lbFJvdXRpbmdDb25kaXRpb24SMgoOc291cmNlX2No",
            "YW5uZWwYASABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVsEjcKE2Rl",
            "c3RpbmF0aW9uX2NoYW5uZWwYAiABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9D",
            "aGFubmVsIn8KF1N0cmVhbUFjdGl2aXR5Q29uZGl0aW9uEjMKDnJlbW90ZV9h",
            "ZGRyZXNzGAEgASgLMhsuYXVkaW9fd29ya2VyLlJlbW90ZUFkZHJlc3MSLwoJ",
            "ZGlyZWN0aW9uGAIgASgOMhwuYXVkaW9fd29ya2VyLkF1ZGlvRGlyZWN0aW9u",
            "IjsKEVBhbmVsS2V5Q29uZGl0aW9uEhAKCHBhbmVsX2lkGAEgASgFEhQKDGtl",
            "eV9wb3NpdGlvbhgCIAEoDSJYChJQYXJ0eUxpbmVDb25kaXRpb24SFQoNcGFy",
            "dHlfbGluZV9pZBgBIAEoDRIrCgdjaGFubmVsGAIgASgLMhouYXVkaW9fd29y",
            "a2VyLkF1ZGlvQ2hhbm5lbCJtChNBdWRpb0xldmVsQ29uZGl0aW9uEisKB2No",
            "YW5uZWwYASABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVsEhQKDHRo",
            "cmVzaG9sZF9kYhgCIAEoBRITCgtkdXJhdGlvbl9tcxgDIAEoBSImChBTaXBD",
            "YWxsQ29uZGl0aW9uEhIKCnNlc3Npb25faWQYASABKA0iKgoSUmVjb3JkaW5n",
            "Q29uZGl0aW9uEhQKDHJlY29yZGluZ19pZBgBIAEoAyJWChBLZXl3b3JkQ29u",
            "ZGl0aW9uEh4KFnRyYW5zY3JpYmVyX3Nlc3Npb25faWQYASABKA0SDwoHa2V5",
            "d29yZBgCIAEoCRIRCgltaW5fc2NvcmUYAyABKAIilwQKE0F1dG9tYXRpb25D",
            "b25kaXRpb24SKQoEdHlwZRgBIAEoDjIbLmF1ZGlvX3dvcmtlci5Db25kaXRp",
            "b25UeXBlEkAKD2NoYW5uZWxfcm91dGluZxgCIAEoCzIlLmF1ZGlvX3dvcmtl",
            "ci5DaGFubmVsUm91dGluZ0NvbmRpdGlvbkgAEkAKD3N0cmVhbV9hY3Rpdml0",
            "eRgDIAEoCzIlLmF1ZGlvX3dvcmtlci5TdHJlYW1BY3Rpdml0eUNvbmRpdGlv",
            "bkgAEjQKCXBhbmVsX2tleRgEIAEoCzIfLmF1ZGlvX3dvcmtlci5QYW5lbEtl",
            "eUNvbmRpdGlvbkgAEjYKCnBhcnR5X2xpbmUYBSABKAsyIC5hdWRpb193b3Jr",
            "ZXIuUGFydHlMaW5lQ29uZGl0aW9uSAASOAoLYXVkaW9fbGV2ZWwYBiABKAsy",
            "IS5hdWRpb193b3JrZXIuQXVkaW9MZXZlbENvbmRpdGlvbkgAEjIKCHNpcF9j",
            "YWxsGAcgASgLMh4uYXVkaW9fd29ya2VyLlNpcENhbGxDb25kaXRpb25IABI1",
            "CglyZWNvcmRpbmcYCCABKAsyIC5hdWRpb193b3JrZXIuUmVjb3JkaW5nQ29u",
            "ZGl0aW9uSAASMQoHa2V5d29yZBgJIAEoCzIeLmF1ZGlvX3dvcmtlci5LZXl3",
            "b3JkQ29uZGl0aW9uSABCCwoJY29uZGl0aW9uIuUDCg9IdHRwQXV0aFByb2Zp",
            "bGUSEgoKcHJvZmlsZV9pZBgBIAEoCRIUCgxkaXNwbGF5X25hbWUYAiABKAkS",
            "EQoJbG9naW5fdXJsGAMgASgJEi4KDGxvZ2luX21ldGhvZBgEIAEoDjIYLmF1",
            "ZGlvX3dvcmtlci5IdHRwTWV0aG9kEkYKDWxvZ2luX2hlYWRlcnMYBSADKAsy",
            "Ly5hdWRpb193b3JrZXIuSHR0cEF1dGhQcm9maWxlLkxvZ2luSGVhZGVyc0Vu",
            "dHJ5EhIKCmxvZ2luX2JvZHkYBiABKAkSGAoQbG9naW5fdGltZW91dF9tcxgH",
            "IAEoBRIYChBsb2dpbl92ZXJpZnlfc3NsGAggASgIEh0KFXRva2VuX3Jlc3Bv",
            "bnNlX2hlYWRlchgJIAEoCRJGChhhdXRob3JpemF0aW9uX3ZhbHVlX21vZGUY",
            "CiABKA4yJC5hdWRpb193b3JrZXIuQXV0aG9yaXphdGlvblZhbHVlTW9kZRIZ",
            "ChF0b2tlbl90dGxfc2Vjb25kcxgLIAEoBRIeChZyZWZyZXNoX21hcmdpbl9z",
            "ZWNvbmRzGAwgASgFGjMKEUxvZ2luSGVhZGVyc0VudHJ5EgsKA2tleRgBIAEo",
            "CRINCgV2YWx1ZRgCIAEoCToCOAEiiAIKEUh0dHBSZXF1ZXN0QWN0aW9uEgsK",
            "A3VybBgBIAEoCRIoCgZtZXRob2QYAiABKA4yGC5hdWRpb193b3JrZXIuSHR0",
            "cE1ldGhvZBI9CgdoZWFkZXJzGAMgAygLMiwuYXVkaW9fd29ya2VyLkh0dHBS",
            "ZXF1ZXN0QWN0aW9uLkhlYWRlcnNFbnRyeRIMCgRib2R5GAQgASgJEhIKCnRp",
            "bWVvdXRfbXMYBSABKAUSEgoKdmVyaWZ5X3NzbBgGIAEoCBIXCg9hdXRoX3By",
            "b2ZpbGVfaWQYByABKAkaLgoMSGVhZGVyc0VudHJ5EgsKA2tleRgBIAEoCRIN",
            "CgV2YWx1ZRgCIAEoCToCOAEiPAoNU2lwRGlhbEFjdGlvbhISCgpzZXNzaW9u",
            "X2lkGAEgASgNEhcKD2Rlc3RpbmF0aW9uX3VyaRgCIAEoCSIlCg9TaXBIYW5n",
            "dXBBY3Rpb24SEgoKc2Vzc2lvbl9pZBgBIAEoDSJFChNBdWRpb0ZpbGVQbGF5",
            "QWN0aW9uEhIKCnNlc3Npb25faWQYASABKA0SGgoScmVzdGFydF9pZl9wbGF5",
            "aW5nGAIgASgIIikKE0F1ZGlvRmlsZVN0b3BBY3Rpb24SEgoKc2Vzc2lvbl9p",
            "ZBgBIAEoDSIsChRSZWNvcmRpbmdTdGFydEFjdGlvbhIUCgxyZWNvcmRpbmdf",
            "aWQYASABKAMiKwoTUmVjb3JkaW5nU3RvcEFjdGlvbhIUCgxyZWNvcmRpbmdf",
            "aWQYASABKAMibAoOUGFuZWxLZXlBY3Rpb24SEAoIcGFuZWxfaWQYASABKAUS",
            "FAoMa2V5X3Bvc2l0aW9uGAIgASgNEjIKCmFjdGl2YXRpb24YAyABKA4yHi5h",
            "dWRpb193b3JrZXIuQWN0aXZhdGlvbkFjdGlvbiKnAQoPUGFydHlMaW5lQWN0",
            "aW9uEhUKDXBhcnR5X2xpbmVfaWQYASABKA0SMAoMdGFsa19jaGFubmVsGAIg",
            "ASgLMhouYXVkaW9fd29ya2VyLkF1ZGlvQ2hhbm5lbBIyCg5saXN0ZW5fY2hh",
            "bm5lbBgDIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0NoYW5uZWwSFwoPbGlz",
            "dGVuX2RiX2xldmVsGAQgASgFIloKClRvbmVBY3Rpb24SFgoKdG9uZV9pbmRl",
            "eBgBIAEoBUICGAESDAoEZ2FpbhgCIAEoBRIXCgpzZXNzaW9uX2lkGAMgASgN",
            "SACIAQFCDQoLX3Nlc3Npb25faWQiNwoSTm90aWZpY2F0aW9uQWN0aW9uEg8K",
            "B21lc3NhZ2UYASABKAkSEAoIc2V2ZXJpdHkYAiABKAkiJwoRVHJhbnNjcmli",
            "ZXJBY3Rpb24SEgoKc2Vzc2lvbl9pZBgBIAEoDSLxBQoQQXV0b21hdGlvbkFj",
            "dGlvbhImCgR0eXBlGAEgASgOMhguYXVkaW9fd29ya2VyLkFjdGlvblR5cGUS",
            "EAoIZGVsYXlfbXMYAiABKAUSNwoMaHR0cF9yZXF1ZXN0GAMgASgLMh8uYXVk",
            "aW9fd29ya2VyLkh0dHBSZXF1ZXN0QWN0aW9uSAASLwoIc2lwX2RpYWwYBCAB",
            "KAsyGy5hdWRpb193b3JrZXIuU2lwRGlhbEFjdGlvbkgAEjMKCnNpcF9oYW5n",
            "dXAYBSABKAsyHS5hdWRpb193b3JrZXIuU2lwSGFuZ3VwQWN0aW9uSAASPAoP",
            "YXVkaW9fZmlsZV9wbGF5GAYgASgLMiEuYXVkaW9fd29ya2VyLkF1ZGlvRmls",
            "ZVBsYXlBY3Rpb25IABI8Cg9hdWRpb19maWxlX3N0b3AYByABKAsyIS5hdWRp",
            "b193b3JrZXIuQXVkaW9GaWxlU3RvcEFjdGlvbkgAEj0KD3JlY29yZGluZ19z",
            "dGFydBgIIAEoCzIiLmF1ZGlvX3dvcmtlci5SZWNvcmRpbmdTdGFydEFjdGlv",
            "bkgAEjsKDnJlY29yZGluZ19zdG9wGAkgASgLMiEuYXVkaW9fd29ya2VyLlJl",
            "Y29yZGluZ1N0b3BBY3Rpb25IABIxCglwYW5lbF9rZXkYCiABKAsyHC5hdWRp",
            "b193b3JrZXIuUGFuZWxLZXlBY3Rpb25IABIzCgpwYXJ0eV9saW5lGAsgASgL",
            "Mh0uYXVkaW9fd29ya2VyLlBhcnR5TGluZUFjdGlvbkgAEigKBHRvbmUYDCAB",
            "KAsyGC5hdWRpb193b3JrZXIuVG9uZUFjdGlvbkgAEjgKDG5vdGlmaWNhdGlv",
            "bhgNIAEoCzIgLmF1ZGlvX3dvcmtlci5Ob3RpZmljYXRpb25BY3Rpb25IABI2",
            "Cgt0cmFuc2NyaWJlchgOIAEoCzIfLmF1ZGlvX3dvcmtlci5UcmFuc2NyaWJl",
            "ckFjdGlvbkgAQggKBmFjdGlvbiLSAgoOQXV0b21hdGlvblJ1bGUSDwoHcnVs",
            "ZV9pZBgBIAEoDRIRCglydWxlX25hbWUYAiABKAkSEwoLZGVzY3JpcHRpb24Y",
            "AyABKAkSDwoHZW5hYmxlZBgEIAEoCBI0Cgljb25kaXRpb24YBSADKAsyIS5h",
            "dWRpb193b3JrZXIuQXV0b21hdGlvbkNvbmRpdGlvbhIvCgdhY3Rpb25zGAYg",
            "AygLMh4uYXVkaW9fd29ya2VyLkF1dG9tYXRpb25BY3Rpb24SFAoMZXhlY3V0",
            "ZV9vbmNlGAcgASgIEhMKC2Nvb2xkb3duX21zGAggASgFEhAKCHByaW9yaXR5",
            "GAkgASgNEhkKEWNyZWF0ZWRfdGltZXN0YW1wGAogASgDEiAKGGxhc3RfdHJp",
            "Z2dlcmVkX3RpbWVzdGFtcBgLIAEoAxIVCg10cmlnZ2VyX2NvdW50GAwgASgF",
            "IlsKGUFkZEF1dG9tYXRpb25SdWxlc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEg",
            "ASgFEisKBXJ1bGVzGAIgAygLMhwuYXVkaW9fd29ya2VyLkF1dG9tYXRpb25S",
            "dWxlIoABChpBZGRBdXRvbWF0aW9uUnVsZXNSZXNwb25zZRIRCgl1c2VyX2Rh",
            "dGEYASABKAUSNAoGc3RhdHVzGAIgAygOMiQuYXVkaW9fd29ya2VyLkF1dG9t",
            "YXRpb25BY3Rpb25TdGF0dXMSGQoRYXNzaWduZWRfcnVsZV9pZHMYAyADKA0i",
            "QwocUmVtb3ZlQXV0b21hdGlvblJ1bGVzUmVxdWVzdBIRCgl1c2VyX2RhdGEY",
            "ASABKAUSEAoIcnVsZV9pZHMYAiADKA0iaAodUmVtb3ZlQXV0b21hdGlvblJ1",
            "bGVzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjQKBnN0YXR1cxgCIAMo",
            "DjIkLmF1ZGlvX3dvcmtlci5BdXRvbWF0aW9uQWN0aW9uU3RhdHVzIl4KHFVw",
            "ZGF0ZUF1dG9tYXRpb25SdWxlc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgF",
            "EisKBXJ1bGVzGAIgAygLMhwuYXVkaW9fd29ya2VyLkF1dG9tYXRpb25SdWxl",
            "ImgKHVVwZGF0ZUF1dG9tYXRpb25SdWxlc1Jlc3BvbnNlEhEKCXVzZXJfZGF0",
            "YRgBIAEoBRI0CgZzdGF0dXMYAiADKA4yJC5hdWRpb193b3JrZXIuQXV0b21h",
            "dGlvbkFjdGlvblN0YXR1cyJJChpHZXRBdXRvbWF0aW9uUnVsZXNSZXNwb25z",
            "ZRIrCgVydWxlcxgBIAMoCzIcLmF1ZGlvX3dvcmtlci5BdXRvbWF0aW9uUnVs",
            "ZSI+ChhHZXRBdXRvbWF0aW9uUnVsZVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEg",
            "ASgFEg8KB3J1bGVfaWQYAiABKA0iWgoZR2V0QXV0b21hdGlvblJ1bGVSZXNw",
            "b25zZRIRCgl1c2VyX2RhdGEYASABKAUSKgoEcnVsZRgCIAEoCzIcLmF1ZGlv",
            "X3dvcmtlci5BdXRvbWF0aW9uUnVsZSJWCh9TZXRBdXRvbWF0aW9uUnVsZUVu",
            "YWJsZWRSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIPCgdydWxlX2lkGAIg",
            "ASgNEg8KB2VuYWJsZWQYAyABKAgiawogU2V0QXV0b21hdGlvblJ1bGVFbmFi",
            "bGVkUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjQKBnN0YXR1cxgCIAEo",
            "DjIkLmF1ZGlvX3dvcmtlci5BdXRvbWF0aW9uQWN0aW9uU3RhdHVzIkIKHFRy",
            "aWdnZXJBdXRvbWF0aW9uUnVsZVJlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgF",
            "Eg8KB3J1bGVfaWQYAiABKA0iaAodVHJpZ2dlckF1dG9tYXRpb25SdWxlUmVz",
            "cG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjQKBnN0YXR1cxgCIAEoDjIkLmF1",
            "ZGlvX3dvcmtlci5BdXRvbWF0aW9uQWN0aW9uU3RhdHVzIowBCg9BdXRvbWF0",
            "aW9uRXZlbnQSDwoHcnVsZV9pZBgBIAEoDRIRCglydWxlX25hbWUYAiABKAkS",
            "EQoJdGltZXN0YW1wGAMgASgDEg8KB3N1Y2Nlc3MYBCABKAgSFgoOYWN0aW9u",
            "X3Jlc3VsdHMYBSADKAkSGQoRY29uZGl0aW9uX2RldGFpbHMYBiABKAkiTgoe",
            "U3RyZWFtQXV0b21hdGlvbkV2ZW50c1Jlc3BvbnNlEiwKBWV2ZW50GAEgASgL",
            "Mh0uYXVkaW9fd29ya2VyLkF1dG9tYXRpb25FdmVudCrWAQoWQXV0b21hdGlv",
            "bkFjdGlvblN0YXR1cxIkCiBBVVRPTUFUSU9OX0FDVElPTl9TVEFUVVNfVU5L",
            "Tk9XThAAEiQKIEFVVE9NQVRJT05fQUNUSU9OX1NUQVRVU19TVUNDRVNTEAES",
            "IQodQVVUT01BVElPTl9BQ1RJT05fU1RBVFVTX0ZBSUwQAhIkCiBBVVRPTUFU",
            "SU9OX0FDVElPTl9TVEFUVVNfSU5WQUxJRBADEicKI0FVVE9NQVRJT05fQUNU",
            "SU9OX1NUQVRVU19VTkxJQ0VOU0VEEAQq1wQKDUNvbmRpdGlvblR5cGUSGgoW",
            "Q09ORElUSU9OX1RZUEVfVU5LTk9XThAAEiEKHUNPTkRJVElPTl9UWVBFX0NI",
            "QU5ORUxfUk9VVEVEEAESIwofQ09ORElUSU9OX1RZUEVfQ0hBTk5FTF9VTlJP",
            "VVRFRBACEh8KG0NPTkRJVElPTl9UWVBFX1NUUkVBTV9BTElWRRADEh4KGkNP",
            "TkRJVElPTl9UWVBFX1NUUkVBTV9ERUFEEAQSJAogQ09ORElUSU9OX1RZUEVf",
            "UEFORUxfS0VZX1BSRVNTRUQQBRIlCiFDT05ESVRJT05fVFlQRV9QQU5FTF9L",
            "RVlfUkVMRUFTRUQQBhIjCh9DT05ESVRJT05fVFlQRV9QQVJUWUxJTkVfSk9J",
            "TkVEEAcSIQodQ09ORElUSU9OX1RZUEVfUEFSVFlMSU5FX0xFRlQQCBIkCiBD",
            "T05ESVRJT05fVFlQRV9BVURJT19MRVZFTF9BQk9WRRAJEiQKIENPTkRJVElP",
            "Tl9UWVBFX0FVRElPX0xFVkVMX0JFTE9XEAoSJQohQ09ORElUSU9OX1RZUEVf",
            "U0lQX0NBTExfQ09OTkVDVEVEEAsSKAokQ09ORElUSU9OX1RZUEVfU0lQX0NB",
            "TExfRElTQ09OTkVDVEVEEAwSJAogQ09ORElUSU9OX1RZUEVfUkVDT1JESU5H",
            "X1NUQVJURUQQDRIkCiBDT05ESVRJT05fVFlQRV9SRUNPUkRJTkdfU1RPUFBF",
            "RBAOEiMKH0NPTkRJVElPTl9UWVBFX0tFWVdPUkRfREVURUNURUQQDyqDBAoK",
            "QWN0aW9uVHlwZRIXChNBQ1RJT05fVFlQRV9VTktOT1dOEAASHAoYQUNUSU9O",
            "X1RZUEVfSFRUUF9SRVFVRVNUEAESGAoUQUNUSU9OX1RZUEVfU0lQX0RJQUwQ",
            "AhIaChZBQ1RJT05fVFlQRV9TSVBfSEFOR1VQEAMSHwobQUNUSU9OX1RZUEVf",
            "QVVESU9fRklMRV9QTEFZEAQSHwobQUNUSU9OX1RZUEVfQVVESU9fRklMRV9T",
            "VE9QEAUSHwobQUNUSU9OX1RZUEVfUkVDT1JESU5HX1NUQVJUEAYSHgoaQUNU",
            "SU9OX1RZUEVfUkVDT1JESU5HX1NUT1AQBxIiCh5BQ1RJT05fVFlQRV9QQU5F",
            "TF9LRVlfQUNUSVZBVEUQCBIkCiBBQ1RJT05fVFlQRV9QQU5FTF9LRVlfREVB",
            "Q1RJVkFURRAJEh4KGkFDVElPTl9UWVBFX1BBUlRZTElORV9KT0lOEAoSHwob",
            "QUNUSU9OX1RZUEVfUEFSVFlMSU5FX0xFQVZFEAsSGgoWQUNUSU9OX1RZUEVf",
            "VE9ORV9TVEFSVBAMEhkKFUFDVElPTl9UWVBFX1RPTkVfU1RPUBANEiEKHUFD",
            "VElPTl9UWVBFX1RSQU5TQ1JJQkVSX1NUQVJUEA4SIAocQUNUSU9OX1RZUEVf",
            "VFJBTlNDUklCRVJfU1RPUBAPKnsKCkh0dHBNZXRob2QSEwoPSFRUUF9NRVRI",
            "T0RfR0VUEAASFAoQSFRUUF9NRVRIT0RfUE9TVBABEhMKD0hUVFBfTUVUSE9E",
            "X1BVVBACEhYKEkhUVFBfTUVUSE9EX0RFTEVURRADEhUKEUhUVFBfTUVUSE9E",
            "X1BBVENIEAQqaAoWQXV0aG9yaXphdGlvblZhbHVlTW9kZRIiCh5BVVRIT1JJ",
            "WkFUSU9OX1ZBTFVFX01PREVfQVNfSVMQABIqCiZBVVRIT1JJWkFUSU9OX1ZB",
            "TFVFX01PREVfQkVBUkVSX1BSRUZJWBABMqYHChFBdXRvbWF0aW9uU2Vydmlj",
            "ZRJuChJBZGRBdXRvbWF0aW9uUnVsZXMSJy5hdWRpb193b3JrZXIuQWRkQXV0",
            "b21hdGlvblJ1bGVzUmVxdWVzdBooLmF1ZGlvX3dvcmtlci5BZGRBdXRvbWF0",
            "aW9uUnVsZXNSZXNwb25zZSIF6uAYAQMSdwoVUmVtb3ZlQXV0b21hdGlvblJ1",
            "bGVzEiouYXVkaW9fd29ya2VyLlJlbW92ZUF1dG9tYXRpb25SdWxlc1JlcXVl",
            "c3QaKy5hdWRpb193b3JrZXIuUmVtb3ZlQXV0b21hdGlvblJ1bGVzUmVzcG9u",
            "c2UiBergGAEDEncKFVVwZGF0ZUF1dG9tYXRpb25SdWxlcxIqLmF1ZGlvX3dv",
            "cmtlci5VcGRhdGVBdXRvbWF0aW9uUnVsZXNSZXF1ZXN0GisuYXVkaW9fd29y",
            "a2VyLlVwZGF0ZUF1dG9tYXRpb25SdWxlc1Jlc3BvbnNlIgXq4BgBAxJdChJH",
            "ZXRBdXRvbWF0aW9uUnVsZXMSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaKC5h",
            "dWRpb193b3JrZXIuR2V0QXV0b21hdGlvblJ1bGVzUmVzcG9uc2UiBergGAEB",
            "EmsKEUdldEF1dG9tYXRpb25SdWxlEiYuYXVkaW9fd29ya2VyLkdldEF1dG9t",
            "YXRpb25SdWxlUmVxdWVzdBonLmF1ZGlvX3dvcmtlci5HZXRBdXRvbWF0aW9u",
            "UnVsZVJlc3BvbnNlIgXq4BgBARKAAQoYU2V0QXV0b21hdGlvblJ1bGVFbmFi",
            "bGVkEi0uYXVkaW9fd29ya2VyLlNldEF1dG9tYXRpb25SdWxlRW5hYmxlZFJl",
            "cXVlc3QaLi5hdWRpb193b3JrZXIuU2V0QXV0b21hdGlvblJ1bGVFbmFibGVk",
            "UmVzcG9uc2UiBergGAEDEmcKFlN0cmVhbUF1dG9tYXRpb25FdmVudHMSFi5n",
            "b29nbGUucHJvdG9idWYuRW1wdHkaLC5hdWRpb193b3JrZXIuU3RyZWFtQXV0",
            "b21hdGlvbkV2ZW50c1Jlc3BvbnNlIgXq4BgBATABEncKFVRyaWdnZXJBdXRv",
            "bWF0aW9uUnVsZRIqLmF1ZGlvX3dvcmtlci5UcmlnZ2VyQXV0b21hdGlvblJ1",
            "bGVSZXF1ZXN0GisuYXVkaW9fd29ya2VyLlRyaWdnZXJBdXRvbWF0aW9uUnVs",
            "ZVJlc3BvbnNlIgXq4BgBAkIgqgIdU2lsdmVyRmlzaHN0aWNrU2VydmljZS5Q",
            "cm90b3NiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves the types they name against the dependency
      // array: the Empty well-known type, SharedReflection and PermissionsReflection. Any imported
      // file missing from that array makes the build fail. The first argument of the outer
      // GeneratedClrTypeInfo lists the five enum types, and the null after it means no extensions.
      // After that comes one entry per top-level message, which the library pairs with the
      // described messages by position, so this list must stay in step with the bytes.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.AutomationActionStatus), typeof(global::ValbeLia.Protos.ConditionType), typeof(global::ValbeLia.Protos.ActionType), typeof(global::ValbeLia.Protos.HttpMethod), typeof(global::ValbeLia.Protos.AuthorizationValueMode), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ChannelRoutingCondition), global::ValbeLia.Protos.ChannelRoutingCondition.Parser, new[]{ "SourceChannel", "DestinationChannel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamActivityCondition), global::ValbeLia.Protos.StreamActivityCondition.Parser, new[]{ "RemoteAddress", "Direction" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PanelKeyCondition), global::ValbeLia.Protos.PanelKeyCondition.Parser, new[]{ "PanelId", "KeyPosition" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineCondition), global::ValbeLia.Protos.PartyLineCondition.Parser, new[]{ "PartyLineId", "Channel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioLevelCondition), global::ValbeLia.Protos.AudioLevelCondition.Parser, new[]{ "Channel", "ThresholdDb", "DurationMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipCallCondition), global::ValbeLia.Protos.SipCallCondition.Parser, new[]{ "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RecordingCondition), global::ValbeLia.Protos.RecordingCondition.Parser, new[]{ "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.KeywordCondition), global::ValbeLia.Protos.KeywordCondition.Parser, new[]{ "TranscriberSessionId", "Keyword", "MinScore" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AutomationCondition), global::ValbeLia.Protos.AutomationCondition.Parser, new[]{ "Type", "ChannelRouting", "StreamActivity", "PanelKey", "PartyLine", "AudioLevel", "SipCall", "Recording", "Keyword" }, new[]{ "Condition" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.HttpAuthProfile), global::ValbeLia.Protos.HttpAuthProfile.Parser, new[]{ "ProfileId", "DisplayName", "LoginUrl", "LoginMethod", "LoginHeaders", "LoginBody", "LoginTimeoutMs", "LoginVerifySsl", "TokenResponseHeader", "AuthorizationValueMode", "TokenTtlSeconds", "RefreshMarginSeconds" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.HttpRequestAction), global::ValbeLia.Protos.HttpRequestAction.Parser, new[]{ "Url", "Method", "Headers", "Body", "TimeoutMs", "VerifySsl", "AuthProfileId" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipDialAction), global::ValbeLia.Protos.SipDialAction.Parser, new[]{ "SessionId", "DestinationUri" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SipHangupAction), global::ValbeLia.Protos.SipHangupAction.Parser, new[]{ "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioFilePlayAction), global::ValbeLia.Protos.AudioFilePlayAction.Parser, new[]{ "SessionId", "RestartIfPlaying" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioFileStopAction), global::ValbeLia.Protos.AudioFileStopAction.Parser, new[]{ "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RecordingStartAction), global::ValbeLia.Protos.RecordingStartAction.Parser, new[]{ "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RecordingStopAction), global::ValbeLia.Protos.RecordingStopAction.Parser, new[]{ "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PanelKeyAction), global::ValbeLia.Protos.PanelKeyAction.Parser, new[]{ "PanelId", "KeyPosition", "Activation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineAction), global::ValbeLia.Protos.PartyLineAction.Parser, new[]{ "PartyLineId", "TalkChannel", "ListenChannel", "ListenDbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ToneAction), global::ValbeLia.Protos.ToneAction.Parser, new[]{ "ToneIndex", "Gain", "SessionId" }, new[]{ "SessionId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.NotificationAction), global::ValbeLia.Protos.NotificationAction.Parser, new[]{ "Message", "Severity" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.TranscriberAction), global::ValbeLia.Protos.TranscriberAction.Parser, new[]{ "SessionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AutomationAction), global::ValbeLia.Protos.AutomationAction.Parser, new[]{ "Type", "DelayMs", "HttpRequest", "SipDial", "SipHangup", "AudioFilePlay", "AudioFileStop", "RecordingStart", "RecordingStop", "PanelKey", "PartyLine", "Tone", "Notification", "Transcriber" }, new[]{ "Action" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AutomationRule), global::ValbeLia.Protos.AutomationRule.Parser, new[]{ "RuleId", "RuleName", "Description", "Enabled", "Condition", "Actions", "ExecuteOnce", "CooldownMs", "Priority", "CreatedTimestamp", "LastTriggeredTimestamp", "TriggerCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddAutomationRulesRequest), global::ValbeLia.Protos.AddAutomationRulesRequest.Parser, new[]{ "UserData", "Rules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddAutomationRulesResponse), global::ValbeLia.Protos.AddAutomationRulesResponse.Parser, new[]{ "UserData", "Status", "AssignedRuleIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveAutomationRulesRequest), global::ValbeLia.Protos.RemoveAutomationRulesRequest.Parser, new[]{ "UserData", "RuleIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveAutomationRulesResponse), global::ValbeLia.Protos.RemoveAutomationRulesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UpdateAutomationRulesRequest), global::ValbeLia.Protos.UpdateAutomationRulesRequest.Parser, new[]{ "UserData", "Rules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.UpdateAutomationRulesResponse), global::ValbeLia.Protos.UpdateAutomationRulesResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAutomationRulesResponse), global::ValbeLia.Protos.GetAutomationRulesResponse.Parser, new[]{ "Rules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAutomationRuleRequest), global::ValbeLia.Protos.GetAutomationRuleRequest.Parser, new[]{ "UserData", "RuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAutomationRuleResponse), global::ValbeLia.Protos.GetAutomationRuleResponse.Parser, new[]{ "UserData", "Rule" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAutomationRuleEnabledRequest), global::ValbeLia.Protos.SetAutomationRuleEnabledRequest.Parser, new[]{ "UserData", "RuleId", "Enabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SetAutomationRuleEnabledResponse), global::ValbeLia.Protos.SetAutomationRuleEnabledResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.TriggerAutomationRuleRequest), global::ValbeLia.Protos.TriggerAutomationRuleRequest.Parser, new[]{ "UserData", "RuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.TriggerAutomationRuleResponse), global::ValbeLia.Protos.TriggerAutomationRuleResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AutomationEvent), global::ValbeLia.Protos.AutomationEvent.Parser, new[]{ "RuleId", "RuleName", "Timestamp", "Success", "ActionResults", "ConditionDetails" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamAutomationEventsResponse), global::ValbeLia.Protos.StreamAutomationEventsResponse.Parser, new[]{ "Event" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
