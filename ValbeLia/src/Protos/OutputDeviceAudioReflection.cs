#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from output_device_audio.proto</summary>
  public static partial class OutputDeviceAudioReflection {
    #region Descriptor
    /// <summary>File descriptor for output_device_audio.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the value set by the static constructor. The CLR runs that constructor before the
      // first static member access, so callers never see an unset field here. If initialization
      // threw, every access raises TypeInitializationException instead. Every caller gets the same
      // shared instance on each call.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, in the static constructor, and written nowhere else in this class; it holds
    /// the linked descriptor covering the one enum and the 28 message types listed there.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this at most once and makes other threads wait until it finishes, so concurrent
    /// first use still builds the descriptor only once. Reading the four dependency Descriptor
    /// properties runs those classes' static constructors first, so the imported files are complete
    /// before this one links against them. Any exception here, such as malformed Base64 or bytes
    /// the library rejects, surfaces as TypeInitializationException and leaves this type unusable
    /// for the rest of the application domain.
    /// </summary>
    static OutputDeviceAudioReflection() {
      // The literals are joined in order and decoded as one Base64 string into the serialized
      // descriptor of the .proto file. Boundaries between literals therefore carry no meaning;
      // only the joined string must be valid Base64, or FromBase64String throws FormatException.
      // The decoded content must agree with the type table passed below, so changing one without
      // the other breaks initialization or binds fields to the wrong properties.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlvdXRwdXRfZGV2aWNlX2F1ZGlvLnByb3RvEgxhdWRpb193b3JrZXIaG2dv",
            "b2dsZS9wcm90b2J1Zi9lbXB0eS5wcm90bxoeZ29vZ2xlL3Byb3RvYnVmL3dy",
            "YXBwZXJzLnByb3RvGgxzaGFyZWQucHJvdG8aEXBlcm1pc3Npb25zLnByb3Rv",
            "Iq8DChFPdXRwdXREZXZpY2VBdWRpbxIRCglkZXZpY2VfaWQYASABKAUSFAoM",
            "b3V0X2NoYW5uZWxzGAIgASgFEhMKC3NhbXBsZV9yYXRlGAMgASgFEhMKC3N0",
            "cmVhbV9uYW1lGAQgASgJEhYKDnByb3Zpc2lvbmVkX2F0GAUgASgDEkQKF3Bh",
            "Y2tldF9sb3NzX2NvbmNlYWxtZW50GAYgASgLMiMuYXVkaW9fd29ya2VyLlBh",
            "Y2tldExvc3NDb25jZWFsbWVudBI7ChJjb25jZWFsbWVudF9zdGF0dXMYByAB",
            "KAsyHy5hdWRpb193b3JrZXIuQ29uY2VhbG1lbnRTdGF0dXMSEgoKZGV2aWNl",
            "X3VpZBgIIAEoCRITCgtkZXZpY2VfbmFtZRgJIAEoCRIxCg1kZXZpY2Vfc3Rh",
            "dHVzGAogASgOMhouYXVkaW9fd29ya2VyLkRldmljZVN0YXR1cxIcChRyZXNv",
            "bHZlZF9kZXZpY2VfbmFtZRgLIAEoCRIVCg1zdGF0dXNfZGV0YWlsGAwgASgJ",
            "EhsKE3Jlc29sdmVkX2RldmljZV91aWQYDSABKAkicAoiQWRkT3V0cHV0RGV2",
            "aWNlQXVkaW9TdHJlYW1zUmVxdWVzdBIRCgl1c2VyX2RhdGEYASABKAUSNwoO",
            "b3V0cHV0X2RldmljZXMYAiADKAsyHy5hdWRpb193b3JrZXIuT3V0cHV0RGV2",
            "aWNlQXVkaW8icAojQWRkT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zUmVzcG9u",
            "c2USEQoJdXNlcl9kYXRhGAEgASgFEjYKBnN0YXR1cxgCIAMoDjImLmF1ZGlv",
            "X3dvcmtlci5PdXRwdXREZXZpY2VBY3Rpb25TdGF0dXMiLAoXUmVtb3ZlT3V0",
            "cHV0RGV2aWNlQXVkaW8SEQoJZGV2aWNlX2lkGAMgASgFInIKJVJlbW92ZU91",
            "dHB1dERldmljZUF1ZGlvU3RyZWFtc1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEg",
            "ASgFEjYKB2RldmljZXMYAiADKAsyJS5hdWRpb193b3JrZXIuUmVtb3ZlT3V0",
            "cHV0RGV2aWNlQXVkaW8icwomUmVtb3ZlT3V0cHV0RGV2aWNlQXVkaW9TdHJl",
            "YW1zUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjYKBnN0YXR1cxgCIAMo",
            "DjImLmF1ZGlvX3dvcmtlci5PdXRwdXREZXZpY2VBY3Rpb25TdGF0dXMizwEK",
            "IFJlbW90ZUNoYW5uZWxUb091dHB1dERldmljZUF1ZGlvEjEKDWF1ZGlvX2No",
            "YW5uZWwYASABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVsEhEKCWRl",
            "dmljZV9pZBgCIAEoBRIkChxvdXRwdXRfZGV2aWNlX2NoYW5uZWxzX2luZGV4",
            "GAMgASgFEgwKBGdhaW4YBCABKAUSMQoKYWN0aXZhdG9ycxgFIAMoCzIdLmF1",
            "ZGlvX3dvcmtlci5TdHJlYW1BY3RpdmF0b3IilQEKMkFkZFJlbW90ZUNoYW5u",
            "ZWxzVG9PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXNSZXF1ZXN0EhEKCXVzZXJf",
            "ZGF0YRgBIAEoBRJMChRjaGFubmVsX2Fzc29jaWF0aW9ucxgCIAMoCzIuLmF1",
            "ZGlvX3dvcmtlci5SZW1vdGVDaGFubmVsVG9PdXRwdXREZXZpY2VBdWRpbyKA",
            "AQozQWRkUmVtb3RlQ2hhbm5lbHNUb091dHB1dERldmljZUF1ZGlvU3RyZWFt",
            "c1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRI2CgZzdGF0dXMYAiADKA4y",
            "Ji5hdWRpb193b3JrZXIuT3V0cHV0RGV2aWNlQWN0aW9uU3RhdHVzIrUBCihS",
            "ZW1vdmVSZW1vdGVDaGFubmVsRnJvbU91dHB1dERldmljZUF1ZGlvEjEKDWF1",
            "ZGlvX2NoYW5uZWwYASABKAsyGi5hdWRpb193b3JrZXIuQXVkaW9DaGFubmVs",
            "Eh0KFXJlbW90ZV9jaGFubmVsc19pbmRleBgCIAEoBRIRCglkZXZpY2VfaWQY",
            "AyABKAUSJAocb3V0cHV0X2RldmljZV9jaGFubmVsc19pbmRleBgEIAEoBSKh",
            "AQo2UmVtb3ZlUmVtb3RlQ2hhbm5lbEZyb21PdXRwdXREZXZpY2VBdWRpb1N0",
            "cmVhbXNSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRJUChRjaGFubmVsX2Fz",
            "c29jaWF0aW9ucxgCIAMoCzI2LmF1ZGlvX3dvcmtlci5SZW1vdmVSZW1vdGVD",
            "aGFubmVsRnJvbU91dHB1dERldmljZUF1ZGlvIoQBCjdSZW1vdmVSZW1vdGVD",
            "aGFubmVsRnJvbU91dHB1dERldmljZUF1ZGlvU3RyZWFtc1Jlc3BvbnNlEhEK",
            "CXVzZXJfZGF0YRgBIAEoBRI2CgZzdGF0dXMYAiADKA4yJi5hdWRpb193b3Jr",
            "ZXIuT3V0cHV0RGV2aWNlQWN0aW9uU3RhdHVzIpYBCjtBZGp1c3RMZXZlbE9m",
            "UmVtb3RlQ2hhbm5lbFRvT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zUmVxdWVz",
            "dBIRCgl1c2VyX2RhdGEYASABKAUSRAoMbGV2ZWxfYWRqdXN0GAIgAygLMi4u",
            "YXVkaW9fd29ya2VyLlJlbW90ZUNoYW5uZWxUb091dHB1dERldmljZUF1ZGlv",
            "IokBCjxBZGp1c3RMZXZlbE9mUmVtb3RlQ2hhbm5lbFRvT3V0cHV0RGV2aWNl",
            "QXVkaW9TdHJlYW1zUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEjYKBnN0",
            "YXR1cxgCIAMoDjImLmF1ZGlvX3dvcmtlci5PdXRwdXREZXZpY2VBY3Rpb25T",
            "dGF0dXMiogIKEU91dHB1dEF1ZGlvRGV2aWNlEgoKAmlkGAEgASgFEgwKBG5h",
            "bWUYAiABKAkSFwoPb3V0cHV0X2NoYW5uZWxzGAMgASgFEhYKDmlucHV0X2No",
            "YW5uZWxzGAQgASgFEhcKD2R1cGxleF9jaGFubmVscxgFIAEoBRIYChBpc19k",
            "ZWZhdWx0X291cHV0GAYgASgIEhgKEGlzX2RlZmF1bHRfaW5wdXQYByABKAgS",
            "FAoMc2FtcGxlX3JhdGVzGAggAygFEhsKE2N1cnJlbnRfc2FtcGxlX3JhdGUY",
            "CSABKAUSHQoVcHJlZmVycmVkX3NhbXBsZV9yYXRlGAogASgFEhYKDm5hdGl2",
            "ZV9mb3JtYXRzGAsgASgDEgsKA3VpZBgMIAEoCSJkCh1HZXRPdXRwdXRBdWRp",
            "b0RldmljZXNSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSMAoHZGV2aWNl",
            "cxgCIAMoCzIfLmF1ZGlvX3dvcmtlci5PdXRwdXRBdWRpb0RldmljZSJ2CiNH",
            "ZXRPdXRwdXREZXZpY2VBdWRpb1N0cmVhbXNSZXNwb25zZRIRCgl1c2VyX2Rh",
            "dGEYASABKAUSPAoTb3V0cHV0X2RldmljZV9hdWRpbxgCIAMoCzIfLmF1ZGlv",
            "X3dvcmtlci5PdXRwdXREZXZpY2VBdWRpbyK7AQoYT3V0cHV0RGV2aWNlQXVk",
            "aW9TdHJlYW1zEhEKCWRldmljZV9pZBgBIAEoBRIUCgxvdXRfY2hhbm5lbHMY",
            "AiABKAUSEwoLc2FtcGxlX3JhdGUYAyABKAUSTAoUY2hhbm5lbF9hc3NvY2lh",
            "dGlvbnMYBCADKAsyLi5hdWRpb193b3JrZXIuUmVtb3RlQ2hhbm5lbFRvT3V0",
            "cHV0RGV2aWNlQXVkaW8SEwoLc3RyZWFtX25hbWUYBSABKAkiiAEKM0dldFJl",
            "bW90ZUNoYW5uZWxzVG9PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXNSZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSPgoOZGV2aWNlX3N0cmVhbXMYAiADKAsy",
            "Ji5hdWRpb193b3JrZXIuT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zIoYBCjJH",
            "ZXRSZW1vdGVDaGFubmVsc1RvT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1SZXNw",
            "b25zZRIRCgl1c2VyX2RhdGEYASABKAUSPQoNZGV2aWNlX3N0cmVhbRgCIAEo",
            "CzImLmF1ZGlvX3dvcmtlci5PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXMiRgof",
            "QWRqdXN0T3V0cHV0TWFzdGVyVm9sdW1lUmVxdWVzdBIRCgl1c2VyX2RhdGEY",
            "ASABKAUSEAoIZGJfbGV2ZWwYAiABKAUiRwogQWRqdXN0T3V0cHV0TWFzdGVy",
            "Vm9sdW1lUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEhAKCGRiX2xldmVs",
            "GAIgASgFIqsBCihPdXRwdXREZXZpY2VDaGFubmVsUmVtb3RlU291cmNlQWN0",
            "aXZhdG9yEjIKDnJlbW90ZV9jaGFubmVsGAEgASgLMhouYXVkaW9fd29ya2Vy",
            "LkF1ZGlvQ2hhbm5lbBIYChBhcHBsaWVkX2RiX2xldmVsGAIgASgFEjEKCmFj",
            "dGl2YXRvcnMYAyADKAsyHS5hdWRpb193b3JrZXIuU3RyZWFtQWN0aXZhdG9y",
            "IoUBChxPdXRwdXREZXZpY2VDaGFubmVsQWN0aXZhdG9yEhUKDWNoYW5uZWxf",
            "aW5kZXgYASABKAUSTgoOcmVtb3RlX3NvdXJjZXMYAiADKAsyNi5hdWRpb193",
            "b3JrZXIuT3V0cHV0RGV2aWNlQ2hhbm5lbFJlbW90ZVNvdXJjZUFjdGl2YXRv",
            "ciJ3ChpPdXRwdXREZXZpY2VBdWRpb0FjdGl2YXRvchIRCglkZXZpY2VfaWQY",
            "ASABKAUSRgoSY2hhbm5lbF9hY3RpdmF0b3JzGAIgAygLMiouYXVkaW9fd29y",
            "a2VyLk91dHB1dERldmljZUNoYW5uZWxBY3RpdmF0b3IiOgolR2V0T3V0cHV0",
            "RGV2aWNlQXVkaW9BY3RpdmF0b3JzUmVxdWVzdBIRCgl1c2VyX2RhdGEYASAB",
            "KAUieQomR2V0T3V0cHV0RGV2aWNlQXVkaW9BY3RpdmF0b3JzUmVzcG9uc2US",
            "EQoJdXNlcl9kYXRhGAEgASgFEjwKCmFjdGl2YXRvcnMYAiADKAsyKC5hdWRp",
            "b193b3JrZXIuT3V0cHV0RGV2aWNlQXVkaW9BY3RpdmF0b3IimQEKKVN0cmVh",
            "bU91dHB1dERldmljZUF1ZGlvQWN0aXZhdG9yc1Jlc3BvbnNlEi8KC2NoYW5n",
            "ZV90eXBlGAEgASgOMhouYXVkaW9fd29ya2VyLlR5cGVPZkNoYW5nZRI7Cglh",
            "Y3RpdmF0b3IYAiABKAsyKC5hdWRpb193b3JrZXIuT3V0cHV0RGV2aWNlQXVk",
            "aW9BY3RpdmF0b3Iq5wEKGE91dHB1dERldmljZUFjdGlvblN0YXR1cxInCiNP",
            "VVRQVVRfREVWSUNFX0FDVElPTl9TVEFUVVNfVU5LTk9XThAAEicKI09VVFBV",
            "VF9ERVZJQ0VfQUNUSU9OX1NUQVRVU19TVUNDRVNTEAESJAogT1VUUFVUX0RF",
            "VklDRV9BQ1RJT05fU1RBVFVTX0ZBSUwQAhInCiNPVVRQVVRfREVWSUNFX0FD",
            "VElPTl9TVEFUVVNfSU5WQUxJRBADEioKJk9VVFBVVF9ERVZJQ0VfQUNUSU9O",
            "X1NUQVRVU19VTkxJQ0VOU0VEEAQyyA4KGE91dHB1dERldmljZUF1ZGlvU2Vy",
            "dmljZRKJAQobQWRkT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zEjAuYXVkaW9f",
            "d29ya2VyLkFkZE91dHB1dERldmljZUF1ZGlvU3RyZWFtc1JlcXVlc3QaMS5h",
            "dWRpb193b3JrZXIuQWRkT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zUmVzcG9u",
            "c2UiBergGAEDEpIBCh5SZW1vdmVPdXRwdXREZXZpY2VBdWRpb1N0cmVhbXMS",
            "My5hdWRpb193b3JrZXIuUmVtb3ZlT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1z",
            "UmVxdWVzdBo0LmF1ZGlvX3dvcmtlci5SZW1vdmVPdXRwdXREZXZpY2VBdWRp",
            "b1N0cmVhbXNSZXNwb25zZSIF6uAYAQMSuQEKK0FkZFJlbW90ZUNoYW5uZWxz",
            "VG9PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXMSQC5hdWRpb193b3JrZXIuQWRk",
            "UmVtb3RlQ2hhbm5lbHNUb091dHB1dERldmljZUF1ZGlvU3RyZWFtc1JlcXVl",
            "c3QaQS5hdWRpb193b3JrZXIuQWRkUmVtb3RlQ2hhbm5lbHNUb091dHB1dERl",
            "dmljZUF1ZGlvU3RyZWFtc1Jlc3BvbnNlIgXq4BgBAxLFAQovUmVtb3ZlUmVt",
            "b3RlQ2hhbm5lbEZyb21PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXMSRC5hdWRp",
            "b193b3JrZXIuUmVtb3ZlUmVtb3RlQ2hhbm5lbEZyb21PdXRwdXREZXZpY2VB",
            "dWRpb1N0cmVhbXNSZXF1ZXN0GkUuYXVkaW9fd29ya2VyLlJlbW92ZVJlbW90",
            "ZUNoYW5uZWxGcm9tT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zUmVzcG9uc2Ui",
            "BergGAEDEtQBCjRBZGp1c3RMZXZlbE9mUmVtb3RlQ2hhbm5lbFRvT3V0cHV0",
            "RGV2aWNlQXVkaW9TdHJlYW1zEkkuYXVkaW9fd29ya2VyLkFkanVzdExldmVs",
            "T2ZSZW1vdGVDaGFubmVsVG9PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXNSZXF1",
            "ZXN0GkouYXVkaW9fd29ya2VyLkFkanVzdExldmVsT2ZSZW1vdGVDaGFubmVs",
            "VG9PdXRwdXREZXZpY2VBdWRpb1N0cmVhbXNSZXNwb25zZSIF6uAYAQISbwob",
            "R2V0T3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1zEhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5GjEuYXVkaW9fd29ya2VyLkdldE91dHB1dERldmljZUF1ZGlvU3Ry",
            "ZWFtc1Jlc3BvbnNlIgXq4BgBARKPAQorR2V0UmVtb3RlQ2hhbm5lbHNUb091",
            "dHB1dERldmljZUF1ZGlvU3RyZWFtcxIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
            "eRpBLmF1ZGlvX3dvcmtlci5HZXRSZW1vdGVDaGFubmVsc1RvT3V0cHV0RGV2",
            "aWNlQXVkaW9TdHJlYW1zUmVzcG9uc2UiBergGAEBEpIBCipHZXRSZW1vdGVD",
            "aGFubmVsc1RvT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW0SGy5nb29nbGUucHJv",
            "dG9idWYuSW50MzJWYWx1ZRpALmF1ZGlvX3dvcmtlci5HZXRSZW1vdGVDaGFu",
            "bmVsc1RvT3V0cHV0RGV2aWNlQXVkaW9TdHJlYW1SZXNwb25zZSIF6uAYAQES",
            "kgEKHkdldE91dHB1dERldmljZUF1ZGlvQWN0aXZhdG9ycxIzLmF1ZGlvX3dv",
            "cmtlci5HZXRPdXRwdXREZXZpY2VBdWRpb0FjdGl2YXRvcnNSZXF1ZXN0GjQu",
            "YXVkaW9fd29ya2VyLkdldE91dHB1dERldmljZUF1ZGlvQWN0aXZhdG9yc1Jl",
            "c3BvbnNlIgXq4BgBARKaAQohU3RyZWFtT3V0cHV0RGV2aWNlQXVkaW9BY3Rp",
            "dmF0b3JzEjMuYXVkaW9fd29ya2VyLkdldE91dHB1dERldmljZUF1ZGlvQWN0",
            "aXZhdG9yc1JlcXVlc3QaNy5hdWRpb193b3JrZXIuU3RyZWFtT3V0cHV0RGV2",
            "aWNlQXVkaW9BY3RpdmF0b3JzUmVzcG9uc2UiBergGAEBMAESYwoVR2V0T3V0",
            "cHV0QXVkaW9EZXZpY2VzEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GisuYXVk",
            "aW9fd29ya2VyLkdldE91dHB1dEF1ZGlvRGV2aWNlc1Jlc3BvbnNlIgXq4BgB",
            "ARKAAQoYQWRqdXN0T3V0cHV0TWFzdGVyVm9sdW1lEi0uYXVkaW9fd29ya2Vy",
            "LkFkanVzdE91dHB1dE1hc3RlclZvbHVtZVJlcXVlc3QaLi5hdWRpb193b3Jr",
            "ZXIuQWRqdXN0T3V0cHV0TWFzdGVyVm9sdW1lUmVzcG9uc2UiBergGAECQiCq",
            "Ah1TaWx2ZXJGaXNoc3RpY2tTZXJ2aWNlLlByb3Rvc2IGcHJvdG8z"));
      // FromGeneratedCode parses the bytes, resolves imported type references through the four
      // dependency descriptors, and binds declared types to CLR types by position. That is the
      // single enum OutputDeviceActionStatus, then 28 message entries whose order must follow the
      // message declarations in the bytes. Each entry supplies the message class, its static
      // Parser, and its property names in field order. For OutputDeviceAudio, DeviceId pairs with
      // the first declared field and ResolvedDeviceUid, the thirteenth name, with the last. The
      // four trailing nulls in every entry mean no message has oneofs, nested enums, extensions or
      // nested messages; the top-level null means no file-level extensions.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.OutputDeviceActionStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutputDeviceAudio), global::ValbeLia.Protos.OutputDeviceAudio.Parser, new[]{ "DeviceId", "OutChannels", "SampleRate", "StreamName", "ProvisionedAt", "PacketLossConcealment", "ConcealmentStatus", "DeviceUid", "DeviceName", "DeviceStatus", "ResolvedDeviceName", "StatusDetail", "ResolvedDeviceUid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddOutputDeviceAudioStreamsRequest), global::ValbeLia.Protos.AddOutputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "OutputDevices" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.AddOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutputDeviceAudio), global::ValbeLia.Protos.RemoveOutputDeviceAudio.Parser, new[]{ "DeviceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutputDeviceAudioStreamsRequest), global::ValbeLia.Protos.RemoveOutputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "Devices" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.RemoveOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoteChannelToOutputDeviceAudio), global::ValbeLia.Protos.RemoteChannelToOutputDeviceAudio.Parser, new[]{ "AudioChannel", "DeviceId", "OutputDeviceChannelsIndex", "Gain", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddRemoteChannelsToOutputDeviceAudioStreamsRequest), global::ValbeLia.Protos.AddRemoteChannelsToOutputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "ChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddRemoteChannelsToOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.AddRemoteChannelsToOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveRemoteChannelFromOutputDeviceAudio), global::ValbeLia.Protos.RemoveRemoteChannelFromOutputDeviceAudio.Parser, new[]{ "AudioChannel", "RemoteChannelsIndex", "DeviceId", "OutputDeviceChannelsIndex" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveRemoteChannelFromOutputDeviceAudioStreamsRequest), global::ValbeLia.Protos.RemoveRemoteChannelFromOutputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "ChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveRemoteChannelFromOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.RemoveRemoteChannelFromOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsRequest), global::ValbeLia.Protos.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsRequest.Parser, new[]{ "UserData", "LevelAdjust" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.AdjustLevelOfRemoteChannelToOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutputAudioDevice), global::ValbeLia.Protos.OutputAudioDevice.Parser, new[]{ "Id", "Name", "OutputChannels", "InputChannels", "DuplexChannels", "IsDefaultOuput", "IsDefaultInput", "SampleRates", "CurrentSampleRate", "PreferredSampleRate", "NativeFormats", "Uid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutputAudioDevicesResponse), global::ValbeLia.Protos.GetOutputAudioDevicesResponse.Parser, new[]{ "UserData", "Devices" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.GetOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "OutputDeviceAudio" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutputDeviceAudioStreams), global::ValbeLia.Protos.OutputDeviceAudioStreams.Parser, new[]{ "DeviceId", "OutChannels", "SampleRate", "ChannelAssociations", "StreamName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetRemoteChannelsToOutputDeviceAudioStreamsResponse), global::ValbeLia.Protos.GetRemoteChannelsToOutputDeviceAudioStreamsResponse.Parser, new[]{ "UserData", "DeviceStreams" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetRemoteChannelsToOutputDeviceAudioStreamResponse), global::ValbeLia.Protos.GetRemoteChannelsToOutputDeviceAudioStreamResponse.Parser, new[]{ "UserData", "DeviceStream" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustOutputMasterVolumeRequest), global::ValbeLia.Protos.AdjustOutputMasterVolumeRequest.Parser, new[]{ "UserData", "DbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AdjustOutputMasterVolumeResponse), global::ValbeLia.Protos.AdjustOutputMasterVolumeResponse.Parser, new[]{ "UserData", "DbLevel" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutputDeviceChannelRemoteSourceActivator), global::ValbeLia.Protos.OutputDeviceChannelRemoteSourceActivator.Parser, new[]{ "RemoteChannel", "AppliedDbLevel", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutputDeviceChannelActivator), global::ValbeLia.Protos.OutputDeviceChannelActivator.Parser, new[]{ "ChannelIndex", "RemoteSources" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.OutputDeviceAudioActivator), global::ValbeLia.Protos.OutputDeviceAudioActivator.Parser, new[]{ "DeviceId", "ChannelActivators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutputDeviceAudioActivatorsRequest), global::ValbeLia.Protos.GetOutputDeviceAudioActivatorsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetOutputDeviceAudioActivatorsResponse), global::ValbeLia.Protos.GetOutputDeviceAudioActivatorsResponse.Parser, new[]{ "UserData", "Activators" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamOutputDeviceAudioActivatorsResponse), global::ValbeLia.Protos.StreamOutputDeviceAudioActivatorsResponse.Parser, new[]{ "ChangeType", "Activator" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
