#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from shared.proto</summary>
  public static class SharedReflection {

    #region Descriptor
    /// <summary>File descriptor for shared.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // No null check is needed here, because the static constructor has assigned the field before
      // any code can reach this getter.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, in the static constructor, and never replaced afterwards, so every read of
    /// Descriptor returns the same instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor once per application domain, and no earlier than the first
    /// use of any static member, with its own locking. If decoding or building throws here, the
    /// exception surfaces as a TypeInitializationException. From then on, every later touch of
    /// SharedReflection fails the same way and no partial descriptor is left behind.
    /// </summary>
    static SharedReflection() {
      // The chunks are split across lines only to keep each source line short. string.Concat joins
      // them back into one Base64 string, so moving the split points changes nothing as long as
      // the character order stays the same. Convert.FromBase64String throws a FormatException on a
      // malformed string or a bad length, which would end the static constructor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxzaGFyZWQucHJvdG8SDGF1ZGlvX3dvcmtlciIrChJQYXJ0eUxpbmVBY3Rp",
            "dmF0b3ISFQoNcGFydHlfbGluZV9pZBgBIAEoDSI7ChFQYW5lbEtleUFjdGl2",
            "YXRvchIQCghwYW5lbF9pZBgBIAEoBRIUCgxrZXlfcG9zaXRpb24YAiABKAUi",
            "JQoPU3lzdGVtQWN0aXZhdG9yEhIKCnN0cmVhbV9rZXkYASABKAUiOgoORXZl",
            "bnRBY3RpdmF0b3ISEAoIZXZlbnRfaWQYASABKAkSFgoOcGFydHlfbGluZV9r",
            "ZXkYAiABKAki5wIKD1N0cmVhbUFjdGl2YXRvchImCgR0eXBlGAEgASgOMhgu",
            "YXVkaW9fd29ya2VyLkVudGl0eVR5cGUSEAoIZGJfbGV2ZWwYAiABKAUSFgoO",
            "c2Vjb25kc19hY3RpdmUYAyABKAUSQAoUcGFydHlfbGluZV9hY3RpdmF0b3IY",
            "BCABKAsyIC5hdWRpb193b3JrZXIuUGFydHlMaW5lQWN0aXZhdG9ySAASPgoT",
            "cGFuZWxfa2V5X2FjdGl2YXRvchgFIAEoCzIfLmF1ZGlvX3dvcmtlci5QYW5l",
            "bEtleUFjdGl2YXRvckgAEjkKEHN5c3RlbV9hY3RpdmF0b3IYBiABKAsyHS5h",
            "dWRpb193b3JrZXIuU3lzdGVtQWN0aXZhdG9ySAASNwoPZXZlbnRfYWN0aXZh",
            "dG9yGAcgASgLMhwuYXVkaW9fd29ya2VyLkV2ZW50QWN0aXZhdG9ySABCDAoK",
            "YWN0aXZhdGlvbiJ2CgZTcnRGZWMSDAoEY29scxgBIAEoBRIMCgRyb3dzGAIg",
            "ASgFEioKBmxheW91dBgDIAEoDjIaLmF1ZGlvX3dvcmtlci5TcnRGZWNMYXlv",
            "dXQSJAoDYXJxGAQgASgOMhcuYXVkaW9fd29ya2VyLlNydEZlY0FycSLcAQoL",
            "U3J0U2V0dGluZ3MSEgoKbGF0ZW5jeV9tcxgBIAEoBRISCgpwYXNzcGhyYXNl",
            "GAIgASgJEhEKCXBia2V5X2xlbhgDIAEoBRIRCglzdHJlYW1faWQYBCABKAkS",
            "DAoEZHRscxgFIAEoCBIUCgxwYXlsb2FkX3NpemUYBiABKAUSGgoSY29ubmVj",
            "dF90aW1lb3V0X21zGAcgASgFEhwKFHBlZXJfaWRsZV90aW1lb3V0X21zGAgg",
            "ASgFEiEKA2ZlYxgJIAEoCzIULmF1ZGlvX3dvcmtlci5TcnRGZWMioQQKDVNy",
            "dFN0YXRpc3RpY3MSDgoGcnR0X21zGAEgASgBEhYKDmJhbmR3aWR0aF9tYnBz",
            "GAIgASgBEhYKDnNlbmRfcmF0ZV9tYnBzGAMgASgBEhkKEXJlY2VpdmVfcmF0",
            "ZV9tYnBzGAQgASgBEhIKCmxhdGVuY3lfbXMYBSABKAUSGQoRcmVjZWl2ZV9i",
            "dWZmZXJfbXMYBiABKAUSGQoRcGFja2V0c19pbl9mbGlnaHQYByABKAUSFAoM",
            "cGFja2V0c19zZW50GAggASgDEhgKEHBhY2tldHNfcmVjZWl2ZWQYCSABKAMS",
            "HQoVcGFja2V0c19yZXRyYW5zbWl0dGVkGAogASgDEhkKEXBhY2tldHNfc2Vu",
            "ZF9sb3N0GAsgASgDEhwKFHBhY2tldHNfcmVjZWl2ZV9sb3N0GAwgASgDEhwK",
            "FHBhY2tldHNfc2VuZF9kcm9wcGVkGA0gASgDEh8KF3BhY2tldHNfcmVjZWl2",
            "ZV9kcm9wcGVkGA4gASgDEh0KFXBhY2tldHNfZmVjX3JlY292ZXJlZBgPIAEo",
            "AxIhChlwYWNrZXRzX2ZlY191bnJlY292ZXJhYmxlGBAgASgDEhsKE3BhY2tl",
            "dHNfdW5kZWNyeXB0ZWQYESABKAMSEgoKYnl0ZXNfc2VudBgSIAEoBBIWCg5i",
            "eXRlc19yZWNlaXZlZBgTIAEoBBIZChFjb25uZWN0aW9uX2FnZV9tcxgUIAEo",
            "AyLEAgoUUmVtb3RlQ29ubmVjdGlvblBlZXISEgoKaXBfYWRkcmVzcxgBIAEo",
            "CRIMCgRwb3J0GAIgASgFEh8KF2Nvbm5lY3RlZF9zaW5jZV91bml4X21zGAMg",
            "ASgDEiQKHGxhc3RfcGFja2V0X3JlY2VpdmVkX3VuaXhfbXMYBCABKAMSIAoY",
            "bGFzdF9wYWNrZXRfc2VudF91bml4X21zGAUgASgDEhgKEHBhY2tldHNfcmVj",
            "ZWl2ZWQYBiABKAQSFgoOYnl0ZXNfcmVjZWl2ZWQYByABKAQSFAoMcGFja2V0",
            "c19zZW50GAggASgEEhIKCmJ5dGVzX3NlbnQYCSABKAQSEAoIc2VjdXJpdHkY",
            "CiABKAkSMwoOc3J0X3N0YXRpc3RpY3MYCyABKAsyGy5hdWRpb193b3JrZXIu",
            "U3J0U3RhdGlzdGljcyLNAQoRUmVjZWl2ZVN0YXRpc3RpY3MSGAoQcGFja2V0",
            "c19yZWNlaXZlZBgBIAEoBBIUCgxwYWNrZXRzX2xvc3QYAiABKAQSFAoMcGFj",
            "a2V0c19sYXRlGAMgASgEEhUKDXBhY2tldHNfZWFybHkYBCABKAQSGgoScGFj",
            "a2V0c19kdXBsaWNhdGVkGAUgASgEEhkKEXBhY2tldHNfcmVvcmRlcmVkGAYg",
            "ASgEEg8KB3Jlc3luY3MYByABKAQSEwoLbWF4X2xhdGVfbXMYCCABKAEizAoK",
            "GlJlbW90ZUNvbm5lY3Rpb25MaXZlU3RhdHVzEjQKBnN0YXR1cxgBIAEoDjIk",
            "LmF1ZGlvX3dvcmtlci5SZW1vdGVDb25uZWN0aW9uU3RhdHVzEjMKBmVycm9y",
            "cxgCIAMoDjIjLmF1ZGlvX3dvcmtlci5SZW1vdGVDb25uZWN0aW9uRXJyb3IS",
            "EgoKbGFzdF9lcnJvchgDIAEoCRIaChJzYW1wbGVkX2F0X3VuaXhfbXMYBCAB",
            "KAMSIgoacmVzb2x2ZWRfaW50ZXJmYWNlX2FkZHJlc3MYBSABKAkSEQoJY29u",
            "bmVjdGVkGAYgASgIEh8KF2Nvbm5lY3RlZF9zaW5jZV91bml4X21zGAcgASgD",
            "EhUKDWNvbm5lY3RfY291bnQYCCABKA0SJAocbGFzdF9wYWNrZXRfcmVjZWl2",
            "ZWRfdW5peF9tcxgJIAEoAxIgChhsYXN0X3BhY2tldF9zZW50X3VuaXhfbXMY",
            "CiABKAMSGAoQcGFja2V0c19yZWNlaXZlZBgLIAEoBBIWCg5ieXRlc19yZWNl",
            "aXZlZBgMIAEoBBIUCgxwYWNrZXRzX3NlbnQYDSABKAQSEgoKYnl0ZXNfc2Vu",
            "dBgOIAEoBBIXCg9wYWNrZXRzX2Ryb3BwZWQYDyABKAQSEwoLc2VuZF9lcnJv",
            "cnMYECABKAQSGQoRdW5tYXRjaGVkX3BhY2tldHMYESABKAQSIQoZcmVqZWN0",
            "ZWRfY29ubmVjdGlvbl9jb3VudBgSIAEoDRIRCgltdWx0aWNhc3QYEyABKAgS",
            "GAoQbXVsdGljYXN0X2pvaW5lZBgUIAEoCBIcChRjb25uZWN0ZWRfcGVlcl9j",
            "b3VudBgVIAEoDRIxCgVwZWVycxgWIAMoCzIiLmF1ZGlvX3dvcmtlci5SZW1v",
            "dGVDb25uZWN0aW9uUGVlchIzCg5zcnRfc3RhdGlzdGljcxgXIAEoCzIbLmF1",
            "ZGlvX3dvcmtlci5TcnRTdGF0aXN0aWNzEhwKFHN0cmVhbXNfc2hhcmluZ19w",
            "b3J0GBggASgNEh8KF2ZpbHRlcmVkX3NlbmRlcl9wYWNrZXRzGBkgASgEEjUK",
            "D2Nsb2NrX3JlZmVyZW5jZRgaIAEoDjIcLmF1ZGlvX3dvcmtlci5DbG9ja1Jl",
            "ZmVyZW5jZRIXCgpsYXRlbmN5X21zGBsgASgBSACIAQESFgoJaml0dGVyX21z",
            "GBwgASgBSAGIAQESOwoScmVjZWl2ZV9zdGF0aXN0aWNzGB0gASgLMh8uYXVk",
            "aW9fd29ya2VyLlJlY2VpdmVTdGF0aXN0aWNzEiAKGHN0YXRpc3RpY3NfcmVz",
            "ZXRfdW5peF9tcxgeIAEoAxIaChJ0dXJuX3JlbGF5X2FkZHJlc3MYHyABKAkS",
            "FwoPdHVybl9yZWxheV9wb3J0GCAgASgFEiUKGG1lZGlhX2Nsb2NrX29mZnNl",
            "dF90aWNrcxghIAEoA0gCiAEBEiIKGm1lZGlhX2Nsb2NrX29mZnNldF91cGRh",
            "dGVzGCIgASgEEhwKFGhlbGRfZm9yX2NhbGlicmF0aW9uGCMgASgEEhkKEXBh",
            "Y2tldHNfY29uY2VhbGVkGCQgASgEEh4KFmNvbmNlYWxlZF90aGVuX2Fycml2",
            "ZWQYJSABKAQSGQoRY29uY2VhbG1lbnRfZmFkZXMYJiABKAQSGQoRY29uY2Vh",
            "bG1lbnRfbXV0ZWQYJyABKAgSEgoKbHRjX2xvY2tlZBgoIAEoCEINCgtfbGF0",
            "ZW5jeV9tc0IMCgpfaml0dGVyX21zQhsKGV9tZWRpYV9jbG9ja19vZmZzZXRf",
            "dGlja3MiggMKDVJlbW90ZUFkZHJlc3MSEgoKaXBfYWRkcmVzcxgBIAEoCRIM",
            "CgRwb3J0GAIgASgFEiUKHWRlc3RpbmF0aW9uX2ludGVyZmFjZV9hZGRyZXNz",
            "GAMgASgJEjsKEnRyYW5zcG9ydF9wcm90b2NvbBgEIAEoDjIfLmF1ZGlvX3dv",
            "cmtlci5UcmFuc3BvcnRQcm90b2NvbBInCgh0Y3Bfcm9sZRgFIAEoDjIVLmF1",
            "ZGlvX3dvcmtlci5UY3BSb2xlEi8KDHNydF9zZXR0aW5ncxgGIAEoCzIZLmF1",
            "ZGlvX3dvcmtlci5TcnRTZXR0aW5ncxI9CgtsaXZlX3N0YXR1cxgHIAEoCzIo",
            "LmF1ZGlvX3dvcmtlci5SZW1vdGVDb25uZWN0aW9uTGl2ZVN0YXR1cxIbChNt",
            "dWx0aWNhc3Rfc2VuZGVyX2lwGAggASgJEjUKD2Nsb2NrX3JlZmVyZW5jZRgJ",
            "IAEoDjIcLmF1ZGlvX3dvcmtlci5DbG9ja1JlZmVyZW5jZSLRAQoMQXVkaW9D",
            "aGFubmVsEi0KC2VudGl0eV90eXBlGAEgASgOMhguYXVkaW9fd29ya2VyLkVu",
            "dGl0eVR5cGUSEgoKc2Vzc2lvbl9pZBgCIAEoDRIVCg1jaGFubmVsX2luZGV4",
            "GAMgASgFEhYKDmN1cnJlbnRfdm9sdW1lGAQgASgCEi8KCGFjdGl2aXR5GAUg",
            "ASgOMh0uYXVkaW9fd29ya2VyLkNoYW5uZWxBY3Rpdml0eRIPCgdjb3JlX2lk",
            "GAYgASgFEg0KBWxhYmVsGAcgASgJIlcKE0xhYmVsZWRBdWRpb0NoYW5uZWwS",
            "MQoNYXVkaW9fY2hhbm5lbBgBIAEoCzIaLmF1ZGlvX3dvcmtlci5BdWRpb0No",
            "YW5uZWwSDQoFbGFiZWwYAiABKAki7QEKFVBhY2tldExvc3NDb25jZWFsbWVu",
            "dBIPCgdlbmFibGVkGAEgASgIEiIKBWNvZGVjGAIgASgOMhMuYXVkaW9fd29y",
            "a2VyLkNvZGVjEhoKEm51bWJlcl9vZl9jaGFubmVscxgDIAEoBRIfChdmYWRl",
            "X2FmdGVyX2xvc3RfcGFja2V0cxgEIAEoDRIdChVyZXN0b3JlX2FmdGVyX3Bh",
            "Y2tldHMYBSABKA0SGQoRZmFkZV9taWxsaXNlY29uZHMYBiABKA0SEwoLbHRj",
            "X2VuYWJsZWQYByABKAgSEwoLbHRjX2NoYW5uZWwYCCABKAUigAEKEUNvbmNl",
            "YWxtZW50U3RhdHVzEhkKEXBhY2tldHNfY29uY2VhbGVkGAEgASgEEh4KFmNv",
            "bmNlYWxlZF90aGVuX2Fycml2ZWQYAiABKAQSDQoFZmFkZXMYAyABKAQSDQoF",
            "bXV0ZWQYBCABKAgSEgoKbHRjX2xvY2tlZBgFIAEoCCrdAQoRQXVkaW9BY3Rp",
            "b25TdGF0dXMSHwobQVVESU9fQUNUSU9OX1NUQVRVU19VTktOT1dOEAASHwob",
            "QVVESU9fQUNUSU9OX1NUQVRVU19TVUNDRVNTEAESHAoYQVVESU9fQUNUSU9O",
            "X1NUQVRVU19GQUlMEAISHwobQVVESU9fQUNUSU9OX1NUQVRVU19JTlZBTElE",
            "EAMSIgoeQVVESU9fQUNUSU9OX1NUQVRVU19VTkxJQ0VOU0VEEAQSIwofQVVE",
            "SU9fQUNUSU9OX1NUQVRVU19QT1JUX0lOX1VTRRAFKlAKCkFjdGl2YXRpb24S",
            "FgoSQUNUSVZBVElPTl9VTktOT1dOEAASEwoPQUNUSVZBVElPTl9UQUxLEAES",
            "FQoRQUNUSVZBVElPTl9MSVNURU4QAiq7AQoQQWN0aXZhdGlvbkFjdGlvbhId",
            "ChlBQ1RJVkFUSU9OX0FDVElPTl9VTktOT1dOEAASIAocQUNUSVZBVElPTl9B",
            "Q1RJT05fU1RBUlRfVEFMSxABEh8KG0FDVElWQVRJT05fQUNUSU9OX1NUT1Bf",
            "VEFMSxACEiIKHkFDVElWQVRJT05fQUNUSU9OX1NUQVJUX0xJU1RFThADEiEK",
            "HUFDVElWQVRJT05fQUNUSU9OX1NUT1BfTElTVEVOEAQqtAEKD0FjdGl2YXRp",
            "b25TdGF0ZRIcChhBQ1RJVkFUSU9OX1NUQVRFX1VOS05PV04QABIZChVBQ1RJ",
            "VkFUSU9OX1NUQVRFX05PTkUQARIcChhBQ1RJVkFUSU9OX1NUQVRFX1RBTEtJ",
            "TkcQAhIeChpBQ1RJVkFUSU9OX1NUQVRFX0xJU1RFTklORxADEioKJkFDVElW",
            "QVRJT05fU1RBVEVfVEFMS0lOR19BTkRfTElTVEVOSU5HEAQqfAoFQ29kZWMS",
            "EQoNQ09ERUNfVU5LTk9XThAAEg0KCUNPREVDX0wxNhABEg0KCUNPREVDX0wy",
            "NBACEg4KCkNPREVDX09QVVMQAxIQCgxDT0RFQ19DT0RFQzIQBBIPCgtDT0RF",
            "Q19HNzExVRAFEg8KC0NPREVDX0c3MTFBEAYquQEKClBhY2tldFRpbWUSFgoS",
            "UEFDS0VUVElNRV9VTktOT1dOEAASFAoQUEFDS0VUVElNRV8xMjVVUxABEhQK",
            "EFBBQ0tFVFRJTUVfMjUwVVMQAhISCg5QQUNLRVRUSU1FXzFNUxADEhIKDlBB",
            "Q0tFVFRJTUVfNE1TEAQSEwoPUEFDS0VUVElNRV8xME1TEAUSEwoPUEFDS0VU",
            "VElNRV8yME1TEAYSFQoRUEFDS0VUVElNRV9DVVNUT00QByplCg5BdWRpb0Rp",
            "cmVjdGlvbhIaChZBVURJT0RJUkVDVElPTl9VTktOT1dOEAASGgoWQVVESU9E",
            "SVJFQ1RJT05fSU5CT1VORBABEhsKF0FVRElPRElSRUNUSU9OX09VVEJPVU5E",
            "EAIq+AQKCkVudGl0eVR5cGUSFgoSRU5USVRZVFlQRV9VTktOT1dOEAASFQoR",
            "RU5USVRZVFlQRV9TWVNURU0QARIUChBFTlRJVFlUWVBFX1BBTkVMEAISGAoU",
            "RU5USVRZVFlQRV9QQU5FTF9LRVkQAxIYChRFTlRJVFlUWVBFX1BBUlRZTElO",
            "RRAEEhsKF0VOVElUWVRZUEVfQVVESU9DSEFOTkVMEAUSGwoXRU5USVRZVFlQ",
            "RV9JTlBVVF9ERVZJQ0UQBhIcChhFTlRJVFlUWVBFX09VVFBVVF9ERVZJQ0UQ",
            "BxIfChtFTlRJVFlUWVBFX09VVEJPVU5EX0NIQU5ORUwQCBIeChpFTlRJVFlU",
            "WVBFX0lOQk9VTkRfQ0hBTk5FTBAJEiEKHUVOVElUWVRZUEVfQVVESU9fRklM",
            "RV9DSEFOTkVMEAoSGwoXRU5USVRZVFlQRV9UT05FX0NIQU5ORUwQCxIeChpF",
            "TlRJVFlUWVBFX0FVRElPX1JFQ09SRElORxAMEhoKFkVOVElUWVRZUEVfU0lQ",
            "X0NIQU5ORUwQDRIdChlFTlRJVFlUWVBFX1dFQlJUQ19DSEFOTkVMEA4SJQoh",
            "RU5USVRZVFlQRV9TVFJFQU1fUk9VVElOR19DSEFOTkVMEA8SKAokRU5USVRZ",
            "VFlQRV9QQUNLRVRfRk9SV0FSRElOR19DSEFOTkVMEBASEwoPRU5USVRZVFlQ",
            "RV9OTU9TEBISHAoYRU5USVRZVFlQRV9EVVBMRVhfU1RSRUFNEBMSFAoQRU5U",
            "SVRZVFlQRV9FVkVOVBAUIgQIERARKh1FTlRJVFlUWVBFX05BTUVEX1BJUEVf",
            "Q0hBTk5FTCp0CgxUeXBlT2ZDaGFuZ2USGAoUVFlQRU9GQ0hBTkdFX1VOS05P",
            "V04QABIXChNUWVBFT0ZDSEFOR0VfQ1JFQVRFEAESFwoTVFlQRU9GQ0hBTkdF",
            "X1VQREFURRACEhgKFFRZUEVPRkNIQU5HRV9ERVNUUk9ZEAMq3QEKEVRyYW5z",
            "cG9ydFByb3RvY29sEh4KGlRSQU5TUE9SVF9QUk9UT0NPTF9VTktOT1dOEAAS",
            "GgoWVFJBTlNQT1JUX1BST1RPQ09MX1VEUBABEhoKFlRSQU5TUE9SVF9QUk9U",
            "T0NPTF9UQ1AQAhIaChZUUkFOU1BPUlRfUFJPVE9DT0xfVExTEAMSGwoXVFJB",
            "TlNQT1JUX1BST1RPQ09MX0RUTFMQBBIbChdUUkFOU1BPUlRfUFJPVE9DT0xf",
            "VFVSThAFEhoKFlRSQU5TUE9SVF9QUk9UT0NPTF9TUlQQBipHCgdUY3BSb2xl",
            "EhEKDVRDUF9ST0xFX05PTkUQABIUChBUQ1BfUk9MRV9DT05ORUNUEAESEwoP",
            "VENQX1JPTEVfTElTVEVOEAIqYQoMU3J0RmVjTGF5b3V0EhoKFlNSVF9GRUNf",
            "TEFZT1VUX0RFRkFVTFQQABIXChNTUlRfRkVDX0xBWU9VVF9FVkVOEAESHAoY",
            "U1JUX0ZFQ19MQVlPVVRfU1RBSVJDQVNFEAIqbwoJU3J0RmVjQXJxEhcKE1NS",
            "VF9GRUNfQVJRX0RFRkFVTFQQABIaChZTUlRfRkVDX0FSUV9PTl9SRVFVRVNU",
            "EAESFgoSU1JUX0ZFQ19BUlFfQUxXQVlTEAISFQoRU1JUX0ZFQ19BUlFfTkVW",
            "RVIQAyqpAgoWUmVtb3RlQ29ubmVjdGlvblN0YXR1cxIkCiBSRU1PVEVfQ09O",
            "TkVDVElPTl9TVEFUVVNfVU5LTk9XThAAEigKJFJFTU9URV9DT05ORUNUSU9O",
            "X1NUQVRVU19OT1RfUlVOTklORxABEiIKHlJFTU9URV9DT05ORUNUSU9OX1NU",
            "QVRVU19FUlJPUhACEiIKHlJFTU9URV9DT05ORUNUSU9OX1NUQVRVU19SRUFE",
            "WRADEiYKIlJFTU9URV9DT05ORUNUSU9OX1NUQVRVU19MSVNURU5JTkcQBBIn",
            "CiNSRU1PVEVfQ09OTkVDVElPTl9TVEFUVVNfQ09OTkVDVElORxAFEiYKIlJF",
            "TU9URV9DT05ORUNUSU9OX1NUQVRVU19DT05ORUNURUQQBirPBAoVUmVtb3Rl",
            "Q29ubmVjdGlvbkVycm9yEiMKH1JFTU9URV9DT05ORUNUSU9OX0VSUk9SX1VO",
            "S05PV04QABInCiNSRU1PVEVfQ09OTkVDVElPTl9FUlJPUl9QT1JUX0lOX1VT",
            "RRABEi8KK1JFTU9URV9DT05ORUNUSU9OX0VSUk9SX0lOVEVSRkFDRV9OT1Rf",
            "Rk9VTkQQAhIxCi1SRU1PVEVfQ09OTkVDVElPTl9FUlJPUl9NVUxUSUNBU1Rf",
            "Sk9JTl9GQUlMRUQQAxIuCipSRU1PVEVfQ09OTkVDVElPTl9FUlJPUl9BRERS",
            "RVNTX1VOUkVTT0xWRUQQBBIqCiZSRU1PVEVfQ09OTkVDVElPTl9FUlJPUl9D",
            "T05ORUNUX0ZBSUxFRBAFEiwKKFJFTU9URV9DT05ORUNUSU9OX0VSUk9SX0hB",
            "TkRTSEFLRV9GQUlMRUQQBhIoCiRSRU1PVEVfQ09OTkVDVElPTl9FUlJPUl9T",
            "T0NLRVRfRVJST1IQBxI5CjVSRU1PVEVfQ09OTkVDVElPTl9FUlJPUl9MQVRF",
            "TkNZX1NQUkVBRF9FWENFRURTX0JVRkZFUhAIEjAKLFJFTU9URV9DT05ORUNU",
            "SU9OX0VSUk9SX1NPVVJDRV9DTE9DS19VTktOT1dOEAkSMAosUkVNT1RFX0NP",
            "Tk5FQ1RJT05fRVJST1JfSEFORFNIQUtFX0lOQ09NUExFVEUQChIxCi1SRU1P",
            "VEVfQ09OTkVDVElPTl9FUlJPUl9SRVRVUk5fUk9VVEVfTUlTTUFUQ0gQCypr",
            "Cg5DbG9ja1JlZmVyZW5jZRIYChRDTE9DS19SRUZFUkVOQ0VfQVVUTxAAEh4K",
            "GkNMT0NLX1JFRkVSRU5DRV9DT01NT05fUFRQEAESHwobQ0xPQ0tfUkVGRVJF",
            "TkNFX0lOREVQRU5ERU5UEAIqjAEKD0NoYW5uZWxBY3Rpdml0eRIcChhDSEFO",
            "TkVMX0FDVElWSVRZX1VOS05PV04QABIjCh9DSEFOTkVMX0FDVElWSVRZX05F",
            "VkVSX1JFQ0VJVkVEEAESGwoXQ0hBTk5FTF9BQ1RJVklUWV9BQ1RJVkUQAhIZ",
            "ChVDSEFOTkVMX0FDVElWSVRZX0xPU1QQAypVChBFbmNyeXB0aW9uTWV0aG9k",
            "EhMKD0VOQ1JZUFRJT05fTk9ORRAAEhQKEEVOQ1JZUFRJT05fTUxLRU0QARIW",
            "ChJFTkNSWVBUSU9OX1NSVF9BRVMQAkIgqgIdU2lsdmVyRmlzaHN0aWNrU2Vy",
            "dmljZS5Qcm90b3NiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes, links them to the empty dependency array, and matches
      // the GeneratedClrTypeInfo arrays to the descriptor by position. The 18 enum types must
      // follow the file's enum order, and the 16 message entries must follow its message order.
      // Inside each message entry, the property names must follow field order. Reordering an
      // array, or renaming a property without updating its string, breaks that match. The null
      // after the enum list means no file-level extensions. In each message entry, the next array
      // names its oneofs, such as Activation for StreamActivator, and the trailing nulls mean no
      // nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.AudioActionStatus), typeof(global::ValbeLia.Protos.Activation), typeof(global::ValbeLia.Protos.ActivationAction), typeof(global::ValbeLia.Protos.ActivationState), typeof(global::ValbeLia.Protos.Codec), typeof(global::ValbeLia.Protos.PacketTime), typeof(global::ValbeLia.Protos.AudioDirection), typeof(global::ValbeLia.Protos.EntityType), typeof(global::ValbeLia.Protos.TypeOfChange), typeof(global::ValbeLia.Protos.TransportProtocol), typeof(global::ValbeLia.Protos.TcpRole), typeof(global::ValbeLia.Protos.SrtFecLayout), typeof(global::ValbeLia.Protos.SrtFecArq), typeof(global::ValbeLia.Protos.RemoteConnectionStatus), typeof(global::ValbeLia.Protos.RemoteConnectionError), typeof(global::ValbeLia.Protos.ClockReference), typeof(global::ValbeLia.Protos.ChannelActivity), typeof(global::ValbeLia.Protos.EncryptionMethod), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PartyLineActivator), global::ValbeLia.Protos.PartyLineActivator.Parser, new[]{ "PartyLineId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PanelKeyActivator), global::ValbeLia.Protos.PanelKeyActivator.Parser, new[]{ "PanelId", "KeyPosition" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SystemActivator), global::ValbeLia.Protos.SystemActivator.Parser, new[]{ "StreamKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.EventActivator), global::ValbeLia.Protos.EventActivator.Parser, new[]{ "EventId", "PartyLineKey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamActivator), global::ValbeLia.Protos.StreamActivator.Parser, new[]{ "Type", "DbLevel", "SecondsActive", "PartyLineActivator", "PanelKeyActivator", "SystemActivator", "EventActivator" }, new[]{ "Activation" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SrtFec), global::ValbeLia.Protos.SrtFec.Parser, new[]{ "Cols", "Rows", "Layout", "Arq" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SrtSettings), global::ValbeLia.Protos.SrtSettings.Parser, new[]{ "LatencyMs", "Passphrase", "PbkeyLen", "StreamId", "Dtls", "PayloadSize", "ConnectTimeoutMs", "PeerIdleTimeoutMs", "Fec" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.SrtStatistics), global::ValbeLia.Protos.SrtStatistics.Parser, new[]{ "RttMs", "BandwidthMbps", "SendRateMbps", "ReceiveRateMbps", "LatencyMs", "ReceiveBufferMs", "PacketsInFlight", "PacketsSent", "PacketsReceived", "PacketsRetransmitted", "PacketsSendLost", "PacketsReceiveLost", "PacketsSendDropped", "PacketsReceiveDropped", "PacketsFecRecovered", "PacketsFecUnrecoverable", "PacketsUndecrypted", "BytesSent", "BytesReceived", "ConnectionAgeMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoteConnectionPeer), global::ValbeLia.Protos.RemoteConnectionPeer.Parser, new[]{ "IpAddress", "Port", "ConnectedSinceUnixMs", "LastPacketReceivedUnixMs", "LastPacketSentUnixMs", "PacketsReceived", "BytesReceived", "PacketsSent", "BytesSent", "Security", "SrtStatistics" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ReceiveStatistics), global::ValbeLia.Protos.ReceiveStatistics.Parser, new[]{ "PacketsReceived", "PacketsLost", "PacketsLate", "PacketsEarly", "PacketsDuplicated", "PacketsReordered", "Resyncs", "MaxLateMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoteConnectionLiveStatus), global::ValbeLia.Protos.RemoteConnectionLiveStatus.Parser, new[]{ "Status", "Errors", "LastError", "SampledAtUnixMs", "ResolvedInterfaceAddress", "Connected", "ConnectedSinceUnixMs", "ConnectCount", "LastPacketReceivedUnixMs", "LastPacketSentUnixMs", "PacketsReceived", "BytesReceived", "PacketsSent", "BytesSent", "PacketsDropped", "SendErrors", "UnmatchedPackets", "RejectedConnectionCount", "Multicast", "MulticastJoined", "ConnectedPeerCount", "Peers", "SrtStatistics", "StreamsSharingPort", "FilteredSenderPackets", "ClockReference", "LatencyMs", "JitterMs", "ReceiveStatistics", "StatisticsResetUnixMs", "TurnRelayAddress", "TurnRelayPort", "MediaClockOffsetTicks", "MediaClockOffsetUpdates", "HeldForCalibration", "PacketsConcealed", "ConcealedThenArrived", "ConcealmentFades", "ConcealmentMuted", "LtcLocked" }, new[]{ "LatencyMs", "JitterMs", "MediaClockOffsetTicks" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoteAddress), global::ValbeLia.Protos.RemoteAddress.Parser, new[]{ "IpAddress", "Port", "DestinationInterfaceAddress", "TransportProtocol", "TcpRole", "SrtSettings", "LiveStatus", "MulticastSenderIp", "ClockReference" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioChannel), global::ValbeLia.Protos.AudioChannel.Parser, new[]{ "EntityType", "SessionId", "ChannelIndex", "CurrentVolume", "Activity", "CoreId", "Label" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.LabeledAudioChannel), global::ValbeLia.Protos.LabeledAudioChannel.Parser, new[]{ "AudioChannel", "Label" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PacketLossConcealment), global::ValbeLia.Protos.PacketLossConcealment.Parser, new[]{ "Enabled", "Codec", "NumberOfChannels", "FadeAfterLostPackets", "RestoreAfterPackets", "FadeMilliseconds", "LtcEnabled", "LtcChannel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ConcealmentStatus), global::ValbeLia.Protos.ConcealmentStatus.Parser, new[]{ "PacketsConcealed", "ConcealedThenArrived", "Fades", "Muted", "LtcLocked" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
