#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from link_test.proto</summary>
  public static partial class LinkTestReflection {

    #region Descriptor
    /// <summary>File descriptor for link_test.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the value stored by the static constructor. The runtime finishes that constructor
      // before this getter first runs, so the getter does no work of its own and every caller gets
      // the same instance. If construction threw, every access throws TypeInitializationException
      // instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned in the static constructor below. No setter exposes it, so callers only read the
    /// fully linked descriptor that the constructor built.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain, when LinkTestReflection is first used. The runtime makes
    /// other threads wait until it finishes, so concurrent first reads of Descriptor all see the
    /// completed value. Any exception thrown here, from decoding or linking, makes the whole type
    /// unusable for the rest of the process.
    /// </summary>
    static LinkTestReflection() {
      // string.Concat rejoins the embedded chunks into one base64 string before decoding. The
      // split points carry no meaning, but changing any character changes the serialized
      // descriptor. Malformed base64 makes Convert.FromBase64String throw FormatException, which
      // surfaces as a type initialization failure. FromGeneratedCode reads the resulting bytes as
      // a serialized FileDescriptorProto, so they must describe the same enums, messages and
      // fields as the type table below, in the same order.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
              "Cg9saW5rX3Rlc3QucHJvdG8SDGF1ZGlvX3dvcmtlchoRcGVybWlzc2lvbnMu",
              "cHJvdG8iRwoQTGlua1Rlc3RFbmRwb2ludBIPCgdhZGRyZXNzGAEgASgJEgwK",
              "BHBvcnQYAiABKAUSFAoMYmluZF9hZGRyZXNzGAMgASgJIr0BChhMaW5rVGVz",
              "dENhcGFjaXR5U2V0dGluZ3MSDwoHZW5hYmxlZBgBIAEoCBI0CgpkaXJlY3Rp",
              "b25zGAIgASgOMiAuYXVkaW9fd29ya2VyLkxpbmtUZXN0RGlyZWN0aW9ucxIP",
              "CgdwaGFzZV9zGAMgASgNEhIKCnN0YXJ0X21icHMYBCABKAESEAoIbWF4X21i",
              "cHMYBSABKAESEgoKbG9zc19saW1pdBgGIAEoARIPCgdzdGVwX21zGAcgASgN",
              "IoYCChlMaW5rVGVzdFN1c3RhaW5lZFNldHRpbmdzEhIKCmR1cmF0aW9uX3MY",
              "ASABKA0SNAoKZGlyZWN0aW9ucxgCIAEoDjIgLmF1ZGlvX3dvcmtlci5MaW5r",
              "VGVzdERpcmVjdGlvbnMSMQoJcmF0ZV9tb2RlGAMgASgOMh4uYXVkaW9fd29y",
              "a2VyLkxpbmtUZXN0UmF0ZU1vZGUSDAoEbWJwcxgEIAEoARINCgVzaGFyZRgF",
              "IAEoARIWCg5hdWRpb19jaGFubmVscxgGIAEoDRIcChRhdWRpb19wYWNrZXRf",
              "dGltZV91cxgHIAEoDRIZChFyZXBvcnRfaW50ZXJ2YWxfcxgIIAEoDSLlAwoM",
              "TGlua1Rlc3RQbGFuEg8KB3Rlc3RfaWQYASABKAkSKAoEcm9sZRgCIAEoDjIa",
              "LmF1ZGlvX3dvcmtlci5MaW5rVGVzdFJvbGUSLgoGc291cmNlGAMgASgLMh4u",
              "YXVkaW9fd29ya2VyLkxpbmtUZXN0RW5kcG9pbnQSMwoLZGVzdGluYXRpb24Y",
              "BCABKAsyHi5hdWRpb193b3JrZXIuTGlua1Rlc3RFbmRwb2ludBIxCglwcm90",
              "b2NvbHMYBSADKA4yHi5hdWRpb193b3JrZXIuTGlua1Rlc3RQcm90b2NvbBIZ",
              "ChFjb25uZWN0X3RpbWVvdXRfcxgGIAEoDRIOCgZpZGxlX3MYByABKA0SOAoI",
              "Y2FwYWNpdHkYCCABKAsyJi5hdWRpb193b3JrZXIuTGlua1Rlc3RDYXBhY2l0",
              "eVNldHRpbmdzEjoKCXN1c3RhaW5lZBgJIAEoCzInLmF1ZGlvX3dvcmtlci5M",
              "aW5rVGVzdFN1c3RhaW5lZFNldHRpbmdzEhMKC3BhY2tldF9zaXplGAogASgN",
              "EhUKDXByb2JlX3JhdGVfaHoYCyABKA0SHwoXYWxsb3dfd2l0aF9saXZlX3N0",
              "cmVhbXMYDCABKAgSFAoMZ29fdGltZW91dF9zGA0gASgNIqABCg9MaW5rVGVz",
              "dENvbW1hbmQSKgoEcGxhbhgBIAEoCzIaLmF1ZGlvX3dvcmtlci5MaW5rVGVz",
              "dFBsYW5IABImCgJnbxgCIAEoCzIYLmF1ZGlvX3dvcmtlci5MaW5rVGVzdEdv",
              "SAASLgoGY2FuY2VsGAMgASgLMhwuYXVkaW9fd29ya2VyLkxpbmtUZXN0Q2Fu",
              "Y2VsSABCCQoHY29tbWFuZCIaCgpMaW5rVGVzdEdvEgwKBHN0ZXAYASABKA0i",
              "IAoOTGlua1Rlc3RDYW5jZWwSDgoGcmVhc29uGAEgASgJIn0KDExpbmtUZXN0",
              "U3RlcBINCgVpbmRleBgBIAEoDRIwCghwcm90b2NvbBgCIAEoDjIeLmF1ZGlv",
              "X3dvcmtlci5MaW5rVGVzdFByb3RvY29sEiwKCGxpc3RlbmVyGAMgASgOMhou",
              "YXVkaW9fd29ya2VyLkxpbmtUZXN0Um9sZSLGAgoOTGlua1Rlc3RVcGRhdGUS",
              "MgoIYWNjZXB0ZWQYASABKAsyHi5hdWRpb193b3JrZXIuTGlua1Rlc3RBY2Nl",
              "cHRlZEgAEiwKBXJlYWR5GAIgASgLMhsuYXVkaW9fd29ya2VyLkxpbmtUZXN0",
              "UmVhZHlIABIyCghwcm9ncmVzcxgDIAEoCzIeLmF1ZGlvX3dvcmtlci5MaW5r",
              "VGVzdFByb2dyZXNzSAASMgoGcmVzdWx0GAQgASgLMiAuYXVkaW9fd29ya2Vy",
              "LkxpbmtUZXN0U3RlcFJlc3VsdEgAEjIKCGZpbmlzaGVkGAUgASgLMh4uYXVk",
              "aW9fd29ya2VyLkxpbmtUZXN0RmluaXNoZWRIABIsCgVlcnJvchgGIAEoCzIb",
              "LmF1ZGlvX3dvcmtlci5MaW5rVGVzdEVycm9ySABCCAoGdXBkYXRlIowBChBM",
              "aW5rVGVzdEFjY2VwdGVkEg8KB3Rlc3RfaWQYASABKAkSKQoFc3RlcHMYAiAD",
              "KAsyGi5hdWRpb193b3JrZXIuTGlua1Rlc3RTdGVwEg8KB2NvcmVfaWQYAyAB",
              "KAkSEgoKcHRwX3N5bmNlZBgEIAEoCBIXCg9wdHBfZ3JhbmRtYXN0ZXIYBSAB",
              "KAQiHQoNTGlua1Rlc3RSZWFkeRIMCgRzdGVwGAEgASgNIr8BChBMaW5rVGVz",
              "dFByb2dyZXNzEgwKBHN0ZXAYASABKA0SLgoFcGhhc2UYAiABKA4yHy5hdWRp",
              "b193b3JrZXIuTGlua1Rlc3RQaGFzZUtpbmQSFAoMb2ZmZXJlZF9tYnBzGAMg",
              "ASgBEhUKDXJlY2VpdmVkX21icHMYBCABKAESDgoGcnR0X21zGAUgASgBEgwK",
              "BGxvc3MYBiABKAESEQoJZWxhcHNlZF9zGAcgASgNEg8KB3RvdGFsX3MYCCAB",
              "KA0iNgoQTGlua1Rlc3RGaW5pc2hlZBIPCgd0ZXN0X2lkGAEgASgJEhEKCWNh",
              "bmNlbGxlZBgCIAEoCCIgCg1MaW5rVGVzdEVycm9yEg8KB21lc3NhZ2UYASAB",
              "KAkihQEKFExpbmtUZXN0RGlzdHJpYnV0aW9uEg0KBWNvdW50GAEgASgEEg4K",
              "Bm1pbl9tcxgCIAEoARIOCgZhdmdfbXMYAyABKAESDgoGcDUwX21zGAQgASgB",
              "Eg4KBnA5NV9tcxgFIAEoARIOCgZwOTlfbXMYBiABKAESDgoGbWF4X21zGAcg",
              "ASgBIooBChRMaW5rVGVzdENhcGFjaXR5U3RlcBIUCgxvZmZlcmVkX21icHMY",
              "ASABKAESFAoMZ29vZHB1dF9tYnBzGAIgASgBEgwKBGxvc3MYAyABKAESFQoN",
              "cmV0cmFuc21pdHRlZBgEIAEoARIMCgRnb29kGAUgASgIEhMKC25vX2ZlZWRi",
              "YWNrGAYgASgIIsMCCgxMaW5rVGVzdFNlbnQSDwoHcGFja2V0cxgBIAEoBBIN",
              "CgVieXRlcxgCIAEoBBITCgtzZW5kX2Vycm9ycxgDIAEoBBIUCgxhdmVyYWdl",
              "X21icHMYBCABKAESLwoDcnR0GAUgASgLMiIuYXVkaW9fd29ya2VyLkxpbmtU",
              "ZXN0RGlzdHJpYnV0aW9uEjoKDmNhcGFjaXR5X3N0ZXBzGAYgAygLMiIuYXVk",
              "aW9fd29ya2VyLkxpbmtUZXN0Q2FwYWNpdHlTdGVwEhUKDWNhcGFjaXR5X21i",
              "cHMYByABKAESGwoTY2FwYWNpdHlfYXRfY2VpbGluZxgIIAEoCBIZChFzcnRf",
              "cmV0cmFuc21pdHRlZBgJIAEoAxIYChBzcnRfc2VuZF9kcm9wcGVkGAogASgD",
              "EhIKCnNydF9ydHRfbXMYCyABKAEiigMKEExpbmtUZXN0UmVjZWl2ZWQSDwoH",
              "cGFja2V0cxgBIAEoBBINCgVieXRlcxgCIAEoBBIMCgRsb3N0GAMgASgEEhEK",
              "CXJlb3JkZXJlZBgEIAEoBBISCgpkdXBsaWNhdGVkGAUgASgEEhoKEmxvbmdl",
              "c3RfbG9zc19idXJzdBgGIAEoBBIMCgRsb3NzGAcgASgBEhQKDGF2ZXJhZ2Vf",
              "bWJwcxgIIAEoARI7Cg9kZWxheV92YXJpYXRpb24YCSABKAsyIi5hdWRpb193",
              "b3JrZXIuTGlua1Rlc3REaXN0cmlidXRpb24SGQoRcmZjMzU1MF9qaXR0ZXJf",
              "bXMYCiABKAESOwoPb25lX3dheV9sYXRlbmN5GAsgASgLMiIuYXVkaW9fd29y",
              "a2VyLkxpbmtUZXN0RGlzdHJpYnV0aW9uEhUKDXN0cmF5X3BhY2tldHMYDCAB",
              "KAQSGAoQc3J0X3JlY2VpdmVfbG9zdBgNIAEoAxIbChNzcnRfcmVjZWl2ZV9k",
              "cm9wcGVkGA4gASgDInIKDkxpbmtUZXN0U2FtcGxlEhAKCG9mZnNldF9zGAEg",
              "ASgNEhUKDXJlY2VpdmVkX21icHMYAiABKAESDAoEbG9zcxgDIAEoARIVCg1q",
              "aXR0ZXJfcDk5X21zGAQgASgBEhIKCnJ0dF9hdmdfbXMYBSABKAEinAIKE0xp",
              "bmtUZXN0UGhhc2VSZXN1bHQSLQoEa2luZBgBIAEoDjIfLmF1ZGlvX3dvcmtl",
              "ci5MaW5rVGVzdFBoYXNlS2luZBIPCgdzZW5kaW5nGAIgASgIEhEKCXJlY2Vp",
              "dmluZxgDIAEoCBIoCgRzZW50GAQgASgLMhouYXVkaW9fd29ya2VyLkxpbmtU",
              "ZXN0U2VudBIwCghyZWNlaXZlZBgFIAEoCzIeLmF1ZGlvX3dvcmtlci5MaW5r",
              "VGVzdFJlY2VpdmVkEi0KB3NhbXBsZXMYBiADKAsyHC5hdWRpb193b3JrZXIu",
              "TGlua1Rlc3RTYW1wbGUSDwoHc2tpcHBlZBgHIAEoCBIWCg5za2lwcGVkX3Jl",
              "YXNvbhgIIAEoCSLPAwoSTGlua1Rlc3RTdGVwUmVzdWx0Eg8KB3Rlc3RfaWQY",
              "ASABKAkSKAoEcm9sZRgCIAEoDjIaLmF1ZGlvX3dvcmtlci5MaW5rVGVzdFJv",
              "bGUSKAoEc3RlcBgDIAEoCzIaLmF1ZGlvX3dvcmtlci5MaW5rVGVzdFN0ZXAS",
              "LgoHb3V0Y29tZRgEIAEoDjIdLmF1ZGlvX3dvcmtlci5MaW5rVGVzdE91dGNv",
              "bWUSDgoGZGV0YWlsGAUgASgJEhUKDWxvY2FsX2FkZHJlc3MYBiABKAkSFAoM",
              "cGVlcl9hZGRyZXNzGAcgASgJEh0KFW9ic2VydmVkX3BlZXJfYWRkcmVzcxgI",
              "IAEoCRIwCgl1ZHBfaGVhcmQYCSABKA4yHS5hdWRpb193b3JrZXIuTGlua1Rl",
              "c3RVZHBQYXRoEjUKDnVkcF9wZWVyX2hlYXJkGAogASgOMh0uYXVkaW9fd29y",
              "a2VyLkxpbmtUZXN0VWRwUGF0aBISCgpjb25uZWN0X21zGAsgASgBEjEKBnBo",
              "YXNlcxgMIAMoCzIhLmF1ZGlvX3dvcmtlci5MaW5rVGVzdFBoYXNlUmVzdWx0",
              "EhgKEHB0cF9jb21tb25fY2xvY2sYDSABKAgizQEKGkJ1aWxkTGlua1Rlc3RS",
              "ZXBvcnRSZXF1ZXN0EigKBHBsYW4YASABKAsyGi5hdWRpb193b3JrZXIuTGlu",
              "a1Rlc3RQbGFuEjgKDnNvdXJjZV9yZXN1bHRzGAIgAygLMiAuYXVkaW9fd29y",
              "a2VyLkxpbmtUZXN0U3RlcFJlc3VsdBI9ChNkZXN0aW5hdGlvbl9yZXN1bHRz",
              "GAMgAygLMiAuYXVkaW9fd29ya2VyLkxpbmtUZXN0U3RlcFJlc3VsdBIMCgRz",
              "YXZlGAQgASgIIloKG0J1aWxkTGlua1Rlc3RSZXBvcnRSZXNwb25zZRIsCgZy",
              "ZXBvcnQYASABKAsyHC5hdWRpb193b3JrZXIuTGlua1Rlc3RSZXBvcnQSDQoF",
              "ZXJyb3IYAiABKAkinwUKF0xpbmtUZXN0RGlyZWN0aW9uUmVwb3J0EigKBGZy",
              "b20YASABKA4yGi5hdWRpb193b3JrZXIuTGlua1Rlc3RSb2xlEiYKAnRvGAIg",
              "ASgOMhouYXVkaW9fd29ya2VyLkxpbmtUZXN0Um9sZRIVCg1jYXBhY2l0eV9t",
              "YnBzGAMgASgBEhsKE2NhcGFjaXR5X2F0X2NlaWxpbmcYBCABKAgSNAoIcnR0",
              "X2lkbGUYBSABKAsyIi5hdWRpb193b3JrZXIuTGlua1Rlc3REaXN0cmlidXRp",
              "b24SNgoKcnR0X2xvYWRlZBgGIAEoCzIiLmF1ZGlvX3dvcmtlci5MaW5rVGVz",
              "dERpc3RyaWJ1dGlvbhIyCgZqaXR0ZXIYByABKAsyIi5hdWRpb193b3JrZXIu",
              "TGlua1Rlc3REaXN0cmlidXRpb24SOwoPb25lX3dheV9sYXRlbmN5GAggASgL",
              "MiIuYXVkaW9fd29ya2VyLkxpbmtUZXN0RGlzdHJpYnV0aW9uEhkKEXJmYzM1",
              "NTBfaml0dGVyX21zGAkgASgBEgwKBGxvc3MYCiABKAESGgoSbG9uZ2VzdF9s",
              "b3NzX2J1cnN0GAsgASgEEhEKCXJlb3JkZXJlZBgMIAEoBBISCgpkdXBsaWNh",
              "dGVkGA0gASgEEjoKDmNhcGFjaXR5X3N0ZXBzGA4gAygLMiIuYXVkaW9fd29y",
              "a2VyLkxpbmtUZXN0Q2FwYWNpdHlTdGVwEi8KCXN1c3RhaW5lZBgPIAMoCzIc",
              "LmF1ZGlvX3dvcmtlci5MaW5rVGVzdFNhbXBsZRIWCg5zdXN0YWluZWRfbWJw",
              "cxgQIAEoARIWCg5zdXN0YWluZWRfbG9zcxgRIAEoARIWCg5uZXR3b3JrX3J0",
              "dF9tcxgSIAEoASLvAwoSTGlua1Rlc3RTdGVwUmVwb3J0EigKBHN0ZXAYASAB",
              "KAsyGi5hdWRpb193b3JrZXIuTGlua1Rlc3RTdGVwEi4KB291dGNvbWUYAiAB",
              "KA4yHS5hdWRpb193b3JrZXIuTGlua1Rlc3RPdXRjb21lEhMKC2V4cGxhbmF0",
              "aW9uGAMgASgJEjUKDnNvdXJjZV9vdXRjb21lGAQgASgOMh0uYXVkaW9fd29y",
              "a2VyLkxpbmtUZXN0T3V0Y29tZRI6ChNkZXN0aW5hdGlvbl9vdXRjb21lGAUg",
              "ASgOMh0uYXVkaW9fd29ya2VyLkxpbmtUZXN0T3V0Y29tZRIVCg1zb3VyY2Vf",
              "ZGV0YWlsGAYgASgJEhoKEmRlc3RpbmF0aW9uX2RldGFpbBgHIAEoCRI5ChJ1",
              "ZHBfdG9fZGVzdGluYXRpb24YCCABKA4yHS5hdWRpb193b3JrZXIuTGlua1Rl",
              "c3RVZHBQYXRoEjQKDXVkcF90b19zb3VyY2UYCSABKA4yHS5hdWRpb193b3Jr",
              "ZXIuTGlua1Rlc3RVZHBQYXRoEjkKCmRpcmVjdGlvbnMYCiADKAsyJS5hdWRp",
              "b193b3JrZXIuTGlua1Rlc3REaXJlY3Rpb25SZXBvcnQSGAoQcHRwX2NvbW1v",
              "bl9jbG9jaxgLIAEoCCLLAgoWTGlua1Rlc3RSZWNvbW1lbmRhdGlvbhIOCgZ1",
              "c2FibGUYASABKAgSMAoIcHJvdG9jb2wYAiABKA4yHi5hdWRpb193b3JrZXIu",
              "TGlua1Rlc3RQcm90b2NvbBIsCghsaXN0ZW5lchgDIAEoDjIaLmF1ZGlvX3dv",
              "cmtlci5MaW5rVGVzdFJvbGUSFgoOc3J0X2xhdGVuY3lfbXMYBCABKA0SGAoQ",
              "cGxheW91dF9kZWxheV9tcxgFIAEoDRIWCg5wYWNrZXRfdGltZV91cxgGIAEo",
              "DRIjChttYXhfY2hhbm5lbHNfdG9fZGVzdGluYXRpb24YByABKA0SHgoWbWF4",
              "X2NoYW5uZWxzX3RvX3NvdXJjZRgIIAEoDRIPCgdyZWFzb25zGAkgAygJEhAK",
              "CHdhcm5pbmdzGAogAygJEg8KB2FjdGlvbnMYCyADKAkijgIKDkxpbmtUZXN0",
              "UmVwb3J0Eg8KB3Rlc3RfaWQYASABKAkSFwoPY3JlYXRlZF91bml4X21zGAIg",
              "ASgDEi4KBnNvdXJjZRgDIAEoCzIeLmF1ZGlvX3dvcmtlci5MaW5rVGVzdEVu",
              "ZHBvaW50EjMKC2Rlc3RpbmF0aW9uGAQgASgLMh4uYXVkaW9fd29ya2VyLkxp",
              "bmtUZXN0RW5kcG9pbnQSLwoFc3RlcHMYBSADKAsyIC5hdWRpb193b3JrZXIu",
              "TGlua1Rlc3RTdGVwUmVwb3J0EjwKDnJlY29tbWVuZGF0aW9uGAYgASgLMiQu",
              "YXVkaW9fd29ya2VyLkxpbmtUZXN0UmVjb21tZW5kYXRpb24iOwoZR2V0TGlu",
              "a1Rlc3RSZXBvcnRzUmVxdWVzdBINCgVsaW1pdBgBIAEoDRIPCgd0ZXN0X2lk",
              "GAIgASgJIksKGkdldExpbmtUZXN0UmVwb3J0c1Jlc3BvbnNlEi0KB3JlcG9y",
              "dHMYASADKAsyHC5hdWRpb193b3JrZXIuTGlua1Rlc3RSZXBvcnQqigEKEExp",
              "bmtUZXN0UHJvdG9jb2wSIgoeTElOS19URVNUX1BST1RPQ09MX1VOU1BFQ0lG",
              "SUVEEAASGgoWTElOS19URVNUX1BST1RPQ09MX1VEUBABEhoKFkxJTktfVEVT",
              "VF9QUk9UT0NPTF9UQ1AQAhIaChZMSU5LX1RFU1RfUFJPVE9DT0xfU1JUEAMq",
              "aQoMTGlua1Rlc3RSb2xlEh4KGkxJTktfVEVTVF9ST0xFX1VOU1BFQ0lGSUVE",
              "EAASGQoVTElOS19URVNUX1JPTEVfU09VUkNFEAESHgoaTElOS19URVNUX1JP",
              "TEVfREVTVElOQVRJT04QAiqHAwoPTGlua1Rlc3RPdXRjb21lEiEKHUxJTktf",
              "VEVTVF9PVVRDT01FX1VOU1BFQ0lGSUVEEAASHwobTElOS19URVNUX09VVENP",
              "TUVfQ09OTkVDVEVEEAESHQoZTElOS19URVNUX09VVENPTUVfUkVGVVNFRBAC",
              "Eh8KG0xJTktfVEVTVF9PVVRDT01FX1RJTUVEX09VVBADEiYKIkxJTktfVEVT",
              "VF9PVVRDT01FX0hBTkRTSEFLRV9GQUlMRUQQBBIdChlMSU5LX1RFU1RfT1VU",
              "Q09NRV9PTkVfV0FZEAUSIQodTElOS19URVNUX09VVENPTUVfQklORF9GQUlM",
              "RUQQBhIpCiVMSU5LX1RFU1RfT1VUQ09NRV9QRUVSX05PVF9SRVNQT05ESU5H",
              "EAcSHwobTElOS19URVNUX09VVENPTUVfQ0FOQ0VMTEVEEAgSGwoXTElOS19U",
              "RVNUX09VVENPTUVfRVJST1IQCRIdChlMSU5LX1RFU1RfT1VUQ09NRV9TS0lQ",
              "UEVEEAoqlAEKD0xpbmtUZXN0VWRwUGF0aBIiCh5MSU5LX1RFU1RfVURQX1BB",
              "VEhfVU5TUEVDSUZJRUQQABIbChdMSU5LX1RFU1RfVURQX1BBVEhfTk9ORRAB",
              "Eh0KGUxJTktfVEVTVF9VRFBfUEFUSF9ESVJFQ1QQAhIhCh1MSU5LX1RFU1Rf",
              "VURQX1BBVEhfUkVQTFlfT05MWRADKuUBChFMaW5rVGVzdFBoYXNlS2luZBIf",
              "ChtMSU5LX1RFU1RfUEhBU0VfVU5TUEVDSUZJRUQQABIYChRMSU5LX1RFU1Rf",
              "UEhBU0VfSURMRRABEisKJ0xJTktfVEVTVF9QSEFTRV9DQVBBQ0lUWV9UT19E",
              "RVNUSU5BVElPThACEiYKIkxJTktfVEVTVF9QSEFTRV9DQVBBQ0lUWV9UT19T",
              "T1VSQ0UQAxIhCh1MSU5LX1RFU1RfUEhBU0VfQ0FQQUNJVFlfQk9USBAEEh0K",
              "GUxJTktfVEVTVF9QSEFTRV9TVVNUQUlORUQQBSrTAQoSTGlua1Rlc3REaXJl",
              "Y3Rpb25zEiQKIExJTktfVEVTVF9ESVJFQ1RJT05TX1VOU1BFQ0lGSUVEEAAS",
              "JwojTElOS19URVNUX0RJUkVDVElPTlNfVE9fREVTVElOQVRJT04QARIiCh5M",
              "SU5LX1RFU1RfRElSRUNUSU9OU19UT19TT1VSQ0UQAhIjCh9MSU5LX1RFU1Rf",
              "RElSRUNUSU9OU19TRVFVRU5USUFMEAMSJQohTElOS19URVNUX0RJUkVDVElP",
              "TlNfQk9USF9BVF9PTkNFEAQqnwEKEExpbmtUZXN0UmF0ZU1vZGUSIwofTElO",
              "S19URVNUX1JBVEVfTU9ERV9VTlNQRUNJRklFRBAAEhwKGExJTktfVEVTVF9S",
              "QVRFX01PREVfTUJQUxABEikKJUxJTktfVEVTVF9SQVRFX01PREVfU0hBUkVf",
              "T0ZfQ0FQQUNJVFkQAhIdChlMSU5LX1RFU1RfUkFURV9NT0RFX0FVRElPEAMy",
              "ywIKD0xpbmtUZXN0U2VydmljZRJVCgtSdW5MaW5rVGVzdBIdLmF1ZGlvX3dv",
              "cmtlci5MaW5rVGVzdENvbW1hbmQaHC5hdWRpb193b3JrZXIuTGlua1Rlc3RV",
              "cGRhdGUiBergGAEDKAEwARJxChNCdWlsZExpbmtUZXN0UmVwb3J0EiguYXVk",
              "aW9fd29ya2VyLkJ1aWxkTGlua1Rlc3RSZXBvcnRSZXF1ZXN0GikuYXVkaW9f",
              "d29ya2VyLkJ1aWxkTGlua1Rlc3RSZXBvcnRSZXNwb25zZSIF6uAYAQMSbgoS",
              "R2V0TGlua1Rlc3RSZXBvcnRzEicuYXVkaW9fd29ya2VyLkdldExpbmtUZXN0",
              "UmVwb3J0c1JlcXVlc3QaKC5hdWRpb193b3JrZXIuR2V0TGlua1Rlc3RSZXBv",
              "cnRzUmVzcG9uc2UiBergGAEBQiCqAh1TaWx2ZXJGaXNoc3RpY2tTZXJ2aWNl",
              "LlByb3Rvc2IGcHJvdG8z"));
      // FromGeneratedCode parses the bytes, resolves references against the dependency array, and
      // pairs descriptors with CLR types by position. The third enum type, LinkTestOutcome, binds
      // to the third enum in the bytes. LinkTestEndpoint's Address, Port and BindAddress bind to
      // the first message's fields in that order. Reordering, adding or removing an entry without
      // matching bytes breaks this mapping. Reading PermissionsReflection.Descriptor forces that
      // file's initialization first. The nulls mean no extensions and no nested enums or messages.
      // The oneof arrays give LinkTestCommand its Command case and LinkTestUpdate its Update case.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.LinkTestProtocol), typeof(global::ValbeLia.Protos.LinkTestRole), typeof(global::ValbeLia.Protos.LinkTestOutcome), typeof(global::ValbeLia.Protos.LinkTestUdpPath), typeof(global::ValbeLia.Protos.LinkTestPhaseKind), typeof(global::ValbeLia.Protos.LinkTestDirections), typeof(global::ValbeLia.Protos.LinkTestRateMode), }, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestEndpoint), global::ValbeLia.Protos.LinkTestEndpoint.Parser, new[]{ "Address", "Port", "BindAddress" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestCapacitySettings), global::ValbeLia.Protos.LinkTestCapacitySettings.Parser, new[]{ "Enabled", "Directions", "PhaseS", "StartMbps", "MaxMbps", "LossLimit", "StepMs" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestSustainedSettings), global::ValbeLia.Protos.LinkTestSustainedSettings.Parser, new[]{ "DurationS", "Directions", "RateMode", "Mbps", "Share", "AudioChannels", "AudioPacketTimeUs", "ReportIntervalS" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestPlan), global::ValbeLia.Protos.LinkTestPlan.Parser, new[]{ "TestId", "Role", "Source", "Destination", "Protocols", "ConnectTimeoutS", "IdleS", "Capacity", "Sustained", "PacketSize", "ProbeRateHz", "AllowWithLiveStreams", "GoTimeoutS" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestCommand), global::ValbeLia.Protos.LinkTestCommand.Parser, new[]{ "Plan", "Go", "Cancel" }, new[]{ "Command" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestGo), global::ValbeLia.Protos.LinkTestGo.Parser, new[]{ "Step" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestCancel), global::ValbeLia.Protos.LinkTestCancel.Parser, new[]{ "Reason" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestStep), global::ValbeLia.Protos.LinkTestStep.Parser, new[]{ "Index", "Protocol", "Listener" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestUpdate), global::ValbeLia.Protos.LinkTestUpdate.Parser, new[]{ "Accepted", "Ready", "Progress", "Result", "Finished", "Error" }, new[]{ "Update" }, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestAccepted), global::ValbeLia.Protos.LinkTestAccepted.Parser, new[]{ "TestId", "Steps", "CoreId", "PtpSynced", "PtpGrandmaster" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestReady), global::ValbeLia.Protos.LinkTestReady.Parser, new[]{ "Step" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestProgress), global::ValbeLia.Protos.LinkTestProgress.Parser, new[]{ "Step", "Phase", "OfferedMbps", "ReceivedMbps", "RttMs", "Loss", "ElapsedS", "TotalS" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestFinished), global::ValbeLia.Protos.LinkTestFinished.Parser, new[]{ "TestId", "Cancelled" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestError), global::ValbeLia.Protos.LinkTestError.Parser, new[]{ "Message" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestDistribution), global::ValbeLia.Protos.LinkTestDistribution.Parser, new[]{ "Count", "MinMs", "AvgMs", "P50Ms", "P95Ms", "P99Ms", "MaxMs" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestCapacityStep), global::ValbeLia.Protos.LinkTestCapacityStep.Parser, new[]{ "OfferedMbps", "GoodputMbps", "Loss", "Retransmitted", "Good", "NoFeedback" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestSent), global::ValbeLia.Protos.LinkTestSent.Parser, new[]{ "Packets", "Bytes", "SendErrors", "AverageMbps", "Rtt", "CapacitySteps", "CapacityMbps", "CapacityAtCeiling", "SrtRetransmitted", "SrtSendDropped", "SrtRttMs" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestReceived), global::ValbeLia.Protos.LinkTestReceived.Parser, new[]{ "Packets", "Bytes", "Lost", "Reordered", "Duplicated", "LongestLossBurst", "Loss", "AverageMbps", "DelayVariation", "Rfc3550JitterMs", "OneWayLatency", "StrayPackets", "SrtReceiveLost", "SrtReceiveDropped" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestSample), global::ValbeLia.Protos.LinkTestSample.Parser, new[]{ "OffsetS", "ReceivedMbps", "Loss", "JitterP99Ms", "RttAvgMs" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestPhaseResult), global::ValbeLia.Protos.LinkTestPhaseResult.Parser, new[]{ "Kind", "Sending", "Receiving", "Sent", "Received", "Samples", "Skipped", "SkippedReason" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestStepResult), global::ValbeLia.Protos.LinkTestStepResult.Parser, new[]{ "TestId", "Role", "Step", "Outcome", "Detail", "LocalAddress", "PeerAddress", "ObservedPeerAddress", "UdpHeard", "UdpPeerHeard", "ConnectMs", "Phases", "PtpCommonClock" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.BuildLinkTestReportRequest), global::ValbeLia.Protos.BuildLinkTestReportRequest.Parser, new[]{ "Plan", "SourceResults", "DestinationResults", "Save" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.BuildLinkTestReportResponse), global::ValbeLia.Protos.BuildLinkTestReportResponse.Parser, new[]{ "Report", "Error" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestDirectionReport), global::ValbeLia.Protos.LinkTestDirectionReport.Parser, new[]{ "From", "To", "CapacityMbps", "CapacityAtCeiling", "RttIdle", "RttLoaded", "Jitter", "OneWayLatency", "Rfc3550JitterMs", "Loss", "LongestLossBurst", "Reordered", "Duplicated", "CapacitySteps", "Sustained", "SustainedMbps", "SustainedLoss", "NetworkRttMs" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestStepReport), global::ValbeLia.Protos.LinkTestStepReport.Parser, new[]{ "Step", "Outcome", "Explanation", "SourceOutcome", "DestinationOutcome", "SourceDetail", "DestinationDetail", "UdpToDestination", "UdpToSource", "Directions", "PtpCommonClock" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestRecommendation), global::ValbeLia.Protos.LinkTestRecommendation.Parser, new[]{ "Usable", "Protocol", "Listener", "SrtLatencyMs", "PlayoutDelayMs", "PacketTimeUs", "MaxChannelsToDestination", "MaxChannelsToSource", "Reasons", "Warnings", "Actions" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LinkTestReport), global::ValbeLia.Protos.LinkTestReport.Parser, new[]{ "TestId", "CreatedUnixMs", "Source", "Destination", "Steps", "Recommendation" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetLinkTestReportsRequest), global::ValbeLia.Protos.GetLinkTestReportsRequest.Parser, new[]{ "Limit", "TestId" }, null, null, null, null),
              new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetLinkTestReportsResponse), global::ValbeLia.Protos.GetLinkTestReportsResponse.Parser, new[]{ "Reports" }, null, null, null, null)
            }));
    }
    #endregion

  }
}

#endregion Designer generated code
