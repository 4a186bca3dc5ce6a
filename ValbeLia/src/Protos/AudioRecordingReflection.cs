/*
 * Builds the Protobuf file descriptor for the audio recording messages once, in a static
 * constructor, and exposes it through a read-only static property. The constructor joins base64
 * text into serialized descriptor bytes. It passes them to the Protobuf runtime along with the
 * descriptors of the files this one imports and a table of the generated C# enum and message
 * types. The runtime links each message in the descriptor to its C# type, its parser and its
 * property names. Imported reflection classes are initialized while this one is being built, so
 * their descriptors always exist before this descriptor is created.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>Holder for reflection information generated from audio_recording.proto</summary>
  public static class AudioRecordingReflection {

    #region Descriptor
    /// <summary>File descriptor for audio_recording.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this getter first runs the static constructor if it has not run yet, so callers
      // never see the field before it is assigned. If the constructor threw, every read of this
      // property throws TypeInitializationException instead of returning null, and the class stays
      // unusable for the rest of the process. Callers can therefore treat a returned value as
      // fully built, with every message descriptor already linked to its C# type, parser and
      // property names from the table below.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and written nowhere else in the class. After type
    /// initialization succeeds it holds the same FileDescriptor instance for the rest of the
    /// process, so every reader shares one object. It has no lock because the runtime's type
    /// initialization already keeps other threads from reading it through the property before the
    /// assignment finishes. It is left uninitialized at declaration because its value depends on
    /// decoding and parsing that can only happen inside the constructor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once, and only one thread runs it, before any static member of
    /// the class is first accessed. The steps must run in this order: decode the text into bytes,
    /// then parse the bytes into a descriptor and link the C# types. An exception at either step,
    /// such as invalid base64 or a type table that does not fit the descriptor, is rethrown as
    /// TypeInitializationException on this access and on every later one.
    /// </summary>
    static AudioRecordingReflection() {
      // string.Concat joins the chunks with no separators before decoding, so the places where the
      // text is split into chunks carry no meaning. Only the joined text must be valid base64,
      // which requires a total length that is a multiple of four, because every four characters
      // decode to three bytes. For example, 8 characters yield 6 bytes, minus one byte for each
      // trailing '=' pad. FromBase64String throws FormatException on an invalid character or a bad
      // length. A changed but still valid character silently alters the descriptor bytes that
      // FromGeneratedCode parses next.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVhdWRpb19yZWNvcmRpbmcucHJvdG8SDGF1ZGlvX3dvcmtlchobZ29vZ2xl",
            "L3Byb3RvYnVmL2VtcHR5LnByb3RvGgxzaGFyZWQucHJvdG8aEXBlcm1pc3Np",
            "b25zLnByb3RvIvYDCg5BdWRpb1JlY29yZGluZxIUCgxyZWNvcmRpbmdfaWQY",
            "ASABKAMSEQoJZmlsZV9wYXRoGAIgASgJEhoKEm51bWJlcl9vZl9jaGFubmVs",
            "cxgDIAEoBRITCgtzYW1wbGVfcmF0ZRgEIAEoBRIyCgZmb3JtYXQYBSABKA4y",
            "Ii5hdWRpb193b3JrZXIuQXVkaW9SZWNvcmRpbmdGb3JtYXQSFgoOcmVjb3Jk",
            "aW5nX25hbWUYBiABKAkSEgoKYXV0b19zdGFydBgHIAEoCBIcChRtYXhfZHVy",
            "YXRpb25fc2Vjb25kcxgIIAEoAxIbChNtYXhfZmlsZV9zaXplX2J5dGVzGAkg",
            "ASgDEhMKC3NwbGl0X2ZpbGVzGAogASgIEh4KFnNwbGl0X2R1cmF0aW9uX3Nl",
            "Y29uZHMYCyABKAMSGQoRc3RhcnRfaW1tZWRpYXRlbHkYDCABKAgSRAoXcGFj",
            "a2V0X2xvc3NfY29uY2VhbG1lbnQYDSABKAsyIy5hdWRpb193b3JrZXIuUGFj",
            "a2V0TG9zc0NvbmNlYWxtZW50EjsKEmNvbmNlYWxtZW50X3N0YXR1cxgOIAEo",
            "CzIfLmF1ZGlvX3dvcmtlci5Db25jZWFsbWVudFN0YXR1cxIcChR3cml0ZV90",
            "aW1lX3JlZmVyZW5jZRgPIAEoCCJeChhBZGRBdWRpb1JlY29yZGluZ1JlcXVl",
            "c3QSEQoJdXNlcl9kYXRhGAEgASgFEi8KCXJlY29yZGluZxgCIAMoCzIcLmF1",
            "ZGlvX3dvcmtlci5BdWRpb1JlY29yZGluZyJfChlBZGRBdWRpb1JlY29yZGlu",
            "Z1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4y",
            "Hy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMiRgobUmVtb3ZlQXVk",
            "aW9SZWNvcmRpbmdSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIUCgxyZWNv",
            "cmRpbmdfaWQYAiADKAMiYgocUmVtb3ZlQXVkaW9SZWNvcmRpbmdSZXNwb25z",
            "ZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVzGAIgAygOMh8uYXVkaW9f",
            "d29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIkUKGlN0YXJ0QXVkaW9SZWNvcmRp",
            "bmdSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIUCgxyZWNvcmRpbmdfaWQY",
            "AiADKAMiYQobU3RhcnRBdWRpb1JlY29yZGluZ1Jlc3BvbnNlEhEKCXVzZXJf",
            "ZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5hdWRpb193b3JrZXIuQXVk",
            "aW9BY3Rpb25TdGF0dXMiRAoZU3RvcEF1ZGlvUmVjb3JkaW5nUmVxdWVzdBIR",
            "Cgl1c2VyX2RhdGEYASABKAUSFAoMcmVjb3JkaW5nX2lkGAIgAygDImAKGlN0",
            "b3BBdWRpb1JlY29yZGluZ1Jlc3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIv",
            "CgZzdGF0dXMYAiADKA4yHy5hdWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0",
            "dXMiRQoaUGF1c2VBdWRpb1JlY29yZGluZ1JlcXVlc3QSEQoJdXNlcl9kYXRh",
            "GAEgASgFEhQKDHJlY29yZGluZ19pZBgCIAMoAyJhChtQYXVzZUF1ZGlvUmVj",
            "b3JkaW5nUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8KBnN0YXR1cxgC",
            "IAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1cyJGChtSZXN1",
            "bWVBdWRpb1JlY29yZGluZ1JlcXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhQK",
            "DHJlY29yZGluZ19pZBgCIAMoAyJiChxSZXN1bWVBdWRpb1JlY29yZGluZ1Jl",
            "c3BvbnNlEhEKCXVzZXJfZGF0YRgBIAEoBRIvCgZzdGF0dXMYAiADKA4yHy5h",
            "dWRpb193b3JrZXIuQXVkaW9BY3Rpb25TdGF0dXMihQEKIEF1ZGlvUmVjb3Jk",
            "aW5nQ2hhbm5lbEFzc29jaWF0aW9uEjIKDnNvdXJjZV9jaGFubmVsGAEgASgL",
            "MhouYXVkaW9fd29ya2VyLkF1ZGlvQ2hhbm5lbBIfChdyZWNvcmRpbmdfY2hh",
            "bm5lbF9pbmRleBgCIAEoBRIMCgRnYWluGAMgASgCIqIBCilBZGRJbmJvdW5k",
            "Q2hhbm5lbHNUb0F1ZGlvUmVjb3JkaW5nUmVxdWVzdBIRCgl1c2VyX2RhdGEY",
            "ASABKAUSFAoMcmVjb3JkaW5nX2lkGAIgASgDEkwKFGNoYW5uZWxfYXNzb2Np",
            "YXRpb25zGAMgAygLMi4uYXVkaW9fd29ya2VyLkF1ZGlvUmVjb3JkaW5nQ2hh",
            "bm5lbEFzc29jaWF0aW9uInAKKkFkZEluYm91bmRDaGFubmVsc1RvQXVkaW9S",
            "ZWNvcmRpbmdSZXNwb25zZRIRCgl1c2VyX2RhdGEYASABKAUSLwoGc3RhdHVz",
            "GAIgAygOMh8uYXVkaW9fd29ya2VyLkF1ZGlvQWN0aW9uU3RhdHVzIqcBCi5S",
            "ZW1vdmVJbmJvdW5kQ2hhbm5lbHNGcm9tQXVkaW9SZWNvcmRpbmdSZXF1ZXN0",
            "EhEKCXVzZXJfZGF0YRgBIAEoBRIUCgxyZWNvcmRpbmdfaWQYAiABKAMSTAoU",
            "Y2hhbm5lbF9hc3NvY2lhdGlvbnMYAyADKAsyLi5hdWRpb193b3JrZXIuQXVk",
            "aW9SZWNvcmRpbmdDaGFubmVsQXNzb2NpYXRpb24idQovUmVtb3ZlSW5ib3Vu",
            "ZENoYW5uZWxzRnJvbUF1ZGlvUmVjb3JkaW5nUmVzcG9uc2USEQoJdXNlcl9k",
            "YXRhGAEgASgFEi8KBnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRp",
            "b0FjdGlvblN0YXR1cyJnCiBHZXRBY3RpdmVBdWRpb1JlY29yZGluZ3NSZXNw",
            "b25zZRIRCgl1c2VyX2RhdGEYASABKAUSMAoKcmVjb3JkaW5ncxgCIAMoCzIc",
            "LmF1ZGlvX3dvcmtlci5BdWRpb1JlY29yZGluZyL/AQoUQXVkaW9SZWNvcmRp",
            "bmdTdGF0dXMSFAoMcmVjb3JkaW5nX2lkGAEgASgDEjoKBnN0YXR1cxgCIAEo",
            "DjIqLmF1ZGlvX3dvcmtlci5BdWRpb1JlY29yZGluZ0FjdGl2aXR5U3RhdHVz",
            "EhkKEWN1cnJlbnRfZmlsZV9wYXRoGAMgASgJEhcKD2VsYXBzZWRfc2Vjb25k",
            "cxgEIAEoAxIfChdjdXJyZW50X2ZpbGVfc2l6ZV9ieXRlcxgFIAEoAxIWCg5j",
            "aGFubmVsc19jb3VudBgGIAEoBRIRCglpc19wYXVzZWQYByABKAgSFQoNZXJy",
            "b3JfbWVzc2FnZRgIIAEoCSJJCh5HZXRBdWRpb1JlY29yZGluZ1N0YXR1c1Jl",
            "cXVlc3QSEQoJdXNlcl9kYXRhGAEgASgFEhQKDHJlY29yZGluZ19pZBgCIAMo",
            "AyJyCh9HZXRBdWRpb1JlY29yZGluZ1N0YXR1c1Jlc3BvbnNlEhEKCXVzZXJf",
            "ZGF0YRgBIAEoBRI8ChByZWNvcmRpbmdfc3RhdHVzGAIgAygLMiIuYXVkaW9f",
            "d29ya2VyLkF1ZGlvUmVjb3JkaW5nU3RhdHVzIjIKHVN0b3BBbGxBdWRpb1Jl",
            "Y29yZGluZ3NSZXF1ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBSJkCh5TdG9wQWxs",
            "QXVkaW9SZWNvcmRpbmdzUmVzcG9uc2USEQoJdXNlcl9kYXRhGAEgASgFEi8K",
            "BnN0YXR1cxgCIAMoDjIfLmF1ZGlvX3dvcmtlci5BdWRpb0FjdGlvblN0YXR1",
            "cyJWCitHZXRBdWRpb1JlY29yZGluZ0NoYW5uZWxBc3NvY2lhdGlvbnNSZXF1",
            "ZXN0EhEKCXVzZXJfZGF0YRgBIAEoBRIUCgxyZWNvcmRpbmdfaWQYAiABKAMi",
            "jwEKLEdldEF1ZGlvUmVjb3JkaW5nQ2hhbm5lbEFzc29jaWF0aW9uc1Jlc3Bv",
            "bnNlEhEKCXVzZXJfZGF0YRgBIAEoBRJMChRjaGFubmVsX2Fzc29jaWF0aW9u",
            "cxgCIAMoCzIuLmF1ZGlvX3dvcmtlci5BdWRpb1JlY29yZGluZ0NoYW5uZWxB",
            "c3NvY2lhdGlvbiKTAQoiU3RyZWFtQXVkaW9SZWNvcmRpbmdTdGF0dXNSZXNw",
            "b25zZRIvCgtjaGFuZ2VfdHlwZRgBIAEoDjIaLmF1ZGlvX3dvcmtlci5UeXBl",
            "T2ZDaGFuZ2USPAoQcmVjb3JkaW5nX3N0YXR1cxgCIAEoCzIiLmF1ZGlvX3dv",
            "cmtlci5BdWRpb1JlY29yZGluZ1N0YXR1cyr+AQocQXVkaW9SZWNvcmRpbmdB",
            "Y3Rpdml0eVN0YXR1cxIrCidBVURJT19SRUNPUkRJTkdfQUNUSVZJVFlfU1RB",
            "VFVTX1VOS05PV04QABIrCidBVURJT19SRUNPUkRJTkdfQUNUSVZJVFlfU1RB",
            "VFVTX1NUT1BQRUQQARItCilBVURJT19SRUNPUkRJTkdfQUNUSVZJVFlfU1RB",
            "VFVTX1JFQ09SRElORxACEioKJkFVRElPX1JFQ09SRElOR19BQ1RJVklUWV9T",
            "VEFUVVNfUEFVU0VEEAMSKQolQVVESU9fUkVDT1JESU5HX0FDVElWSVRZX1NU",
            "QVRVU19FUlJPUhAEKqABChRBdWRpb1JlY29yZGluZ0Zvcm1hdBIiCh5BVURJ",
            "T19SRUNPUkRJTkdfRk9STUFUX1VOS05PV04QABIeChpBVURJT19SRUNPUkRJ",
            "TkdfRk9STUFUX1dBVhABIgQIAhACIgQIAxADKhtBVURJT19SRUNPUkRJTkdf",
            "Rk9STUFUX0ZMQUMqG0FVRElPX1JFQ09SRElOR19GT1JNQVRfT1BVUzKsDQoV",
            "QXVkaW9SZWNvcmRpbmdTZXJ2aWNlEmsKEUFkZEF1ZGlvUmVjb3JkaW5nEiYu",
            "YXVkaW9fd29ya2VyLkFkZEF1ZGlvUmVjb3JkaW5nUmVxdWVzdBonLmF1ZGlv",
            "X3dvcmtlci5BZGRBdWRpb1JlY29yZGluZ1Jlc3BvbnNlIgXq4BgBAxJ0ChRS",
            "ZW1vdmVBdWRpb1JlY29yZGluZxIpLmF1ZGlvX3dvcmtlci5SZW1vdmVBdWRp",
            "b1JlY29yZGluZ1JlcXVlc3QaKi5hdWRpb193b3JrZXIuUmVtb3ZlQXVkaW9S",
            "ZWNvcmRpbmdSZXNwb25zZSIF6uAYAQMScQoTU3RhcnRBdWRpb1JlY29yZGlu",
            "ZxIoLmF1ZGlvX3dvcmtlci5TdGFydEF1ZGlvUmVjb3JkaW5nUmVxdWVzdBop",
            "LmF1ZGlvX3dvcmtlci5TdGFydEF1ZGlvUmVjb3JkaW5nUmVzcG9uc2UiBerg",
            "GAECEm4KElN0b3BBdWRpb1JlY29yZGluZxInLmF1ZGlvX3dvcmtlci5TdG9w",
            "QXVkaW9SZWNvcmRpbmdSZXF1ZXN0GiguYXVkaW9fd29ya2VyLlN0b3BBdWRp",
            "b1JlY29yZGluZ1Jlc3BvbnNlIgXq4BgBAhJxChNQYXVzZUF1ZGlvUmVjb3Jk",
            "aW5nEiguYXVkaW9fd29ya2VyLlBhdXNlQXVkaW9SZWNvcmRpbmdSZXF1ZXN0",
            "GikuYXVkaW9fd29ya2VyLlBhdXNlQXVkaW9SZWNvcmRpbmdSZXNwb25zZSIF",
            "6uAYAQISdAoUUmVzdW1lQXVkaW9SZWNvcmRpbmcSKS5hdWRpb193b3JrZXIu",
            "UmVzdW1lQXVkaW9SZWNvcmRpbmdSZXF1ZXN0GiouYXVkaW9fd29ya2VyLlJl",
            "c3VtZUF1ZGlvUmVjb3JkaW5nUmVzcG9uc2UiBergGAECEp4BCiJBZGRJbmJv",
            "dW5kQ2hhbm5lbHNUb0F1ZGlvUmVjb3JkaW5nEjcuYXVkaW9fd29ya2VyLkFk",
            "ZEluYm91bmRDaGFubmVsc1RvQXVkaW9SZWNvcmRpbmdSZXF1ZXN0GjguYXVk",
            "aW9fd29ya2VyLkFkZEluYm91bmRDaGFubmVsc1RvQXVkaW9SZWNvcmRpbmdS",
            "ZXNwb25zZSIF6uAYAQMSrQEKJ1JlbW92ZUluYm91bmRDaGFubmVsc0Zyb21B",
            "dWRpb1JlY29yZGluZxI8LmF1ZGlvX3dvcmtlci5SZW1vdmVJbmJvdW5kQ2hh",
            "bm5lbHNGcm9tQXVkaW9SZWNvcmRpbmdSZXF1ZXN0Gj0uYXVkaW9fd29ya2Vy",
            "LlJlbW92ZUluYm91bmRDaGFubmVsc0Zyb21BdWRpb1JlY29yZGluZ1Jlc3Bv",
            "bnNlIgXq4BgBAxJpChhHZXRBY3RpdmVBdWRpb1JlY29yZGluZ3MSFi5nb29n",
            "bGUucHJvdG9idWYuRW1wdHkaLi5hdWRpb193b3JrZXIuR2V0QWN0aXZlQXVk",
            "aW9SZWNvcmRpbmdzUmVzcG9uc2UiBergGAEBEn0KF0dldEF1ZGlvUmVjb3Jk",
            "aW5nU3RhdHVzEiwuYXVkaW9fd29ya2VyLkdldEF1ZGlvUmVjb3JkaW5nU3Rh",
            "dHVzUmVxdWVzdBotLmF1ZGlvX3dvcmtlci5HZXRBdWRpb1JlY29yZGluZ1N0",
            "YXR1c1Jlc3BvbnNlIgXq4BgBARJ6ChZTdG9wQWxsQXVkaW9SZWNvcmRpbmdz",
            "EisuYXVkaW9fd29ya2VyLlN0b3BBbGxBdWRpb1JlY29yZGluZ3NSZXF1ZXN0",
            "GiwuYXVkaW9fd29ya2VyLlN0b3BBbGxBdWRpb1JlY29yZGluZ3NSZXNwb25z",
            "ZSIF6uAYAQISpAEKJEdldEF1ZGlvUmVjb3JkaW5nQ2hhbm5lbEFzc29jaWF0",
            "aW9ucxI5LmF1ZGlvX3dvcmtlci5HZXRBdWRpb1JlY29yZGluZ0NoYW5uZWxB",
            "c3NvY2lhdGlvbnNSZXF1ZXN0GjouYXVkaW9fd29ya2VyLkdldEF1ZGlvUmVj",
            "b3JkaW5nQ2hhbm5lbEFzc29jaWF0aW9uc1Jlc3BvbnNlIgXq4BgBARKFAQoa",
            "U3RyZWFtQXVkaW9SZWNvcmRpbmdTdGF0dXMSLC5hdWRpb193b3JrZXIuR2V0",
            "QXVkaW9SZWNvcmRpbmdTdGF0dXNSZXF1ZXN0GjAuYXVkaW9fd29ya2VyLlN0",
            "cmVhbUF1ZGlvUmVjb3JkaW5nU3RhdHVzUmVzcG9uc2UiBergGAEBMAFCIKoC",
            "HVNpbHZlckZpc2hzdGlja1NlcnZpY2UuUHJvdG9zYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and resolves imported type references against the
      // dependency array, so all three imported descriptors must be passed. Reading each
      // dependency's Descriptor runs that class's static constructor first. Entries in the type
      // table are paired with the descriptor's contents by position: the enum types with its
      // enums, and each message entry with the message at the same index. Property names bind to
      // fields in order. For example, AddAudioRecordingRequest's "UserData" binds to its first
      // field and "Recording" to its second. The four trailing nulls mean no oneofs, nested enums,
      // extensions or nested messages. Reordering any list breaks this pairing.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::ValbeLia.Protos.SharedReflection.Descriptor, global::ValbeLia.Protos.PermissionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ValbeLia.Protos.AudioRecordingActivityStatus), typeof(global::ValbeLia.Protos.AudioRecordingFormat), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioRecording), global::ValbeLia.Protos.AudioRecording.Parser, new[]{ "RecordingId", "FilePath", "NumberOfChannels", "SampleRate", "Format", "RecordingName", "AutoStart", "MaxDurationSeconds", "MaxFileSizeBytes", "SplitFiles", "SplitDurationSeconds", "StartImmediately", "PacketLossConcealment", "ConcealmentStatus", "WriteTimeReference" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddAudioRecordingRequest), global::ValbeLia.Protos.AddAudioRecordingRequest.Parser, new[]{ "UserData", "Recording" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddAudioRecordingResponse), global::ValbeLia.Protos.AddAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveAudioRecordingRequest), global::ValbeLia.Protos.RemoveAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveAudioRecordingResponse), global::ValbeLia.Protos.RemoveAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StartAudioRecordingRequest), global::ValbeLia.Protos.StartAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StartAudioRecordingResponse), global::ValbeLia.Protos.StartAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StopAudioRecordingRequest), global::ValbeLia.Protos.StopAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StopAudioRecordingResponse), global::ValbeLia.Protos.StopAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PauseAudioRecordingRequest), global::ValbeLia.Protos.PauseAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.PauseAudioRecordingResponse), global::ValbeLia.Protos.PauseAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResumeAudioRecordingRequest), global::ValbeLia.Protos.ResumeAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.ResumeAudioRecordingResponse), global::ValbeLia.Protos.ResumeAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioRecordingChannelAssociation), global::ValbeLia.Protos.AudioRecordingChannelAssociation.Parser, new[]{ "SourceChannel", "RecordingChannelIndex", "Gain" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInboundChannelsToAudioRecordingRequest), global::ValbeLia.Protos.AddInboundChannelsToAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId", "ChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AddInboundChannelsToAudioRecordingResponse), global::ValbeLia.Protos.AddInboundChannelsToAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInboundChannelsFromAudioRecordingRequest), global::ValbeLia.Protos.RemoveInboundChannelsFromAudioRecordingRequest.Parser, new[]{ "UserData", "RecordingId", "ChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.RemoveInboundChannelsFromAudioRecordingResponse), global::ValbeLia.Protos.RemoveInboundChannelsFromAudioRecordingResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetActiveAudioRecordingsResponse), global::ValbeLia.Protos.GetActiveAudioRecordingsResponse.Parser, new[]{ "UserData", "Recordings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.AudioRecordingStatus), global::ValbeLia.Protos.AudioRecordingStatus.Parser, new[]{ "RecordingId", "Status", "CurrentFilePath", "ElapsedSeconds", "CurrentFileSizeBytes", "ChannelsCount", "IsPaused", "ErrorMessage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioRecordingStatusRequest), global::ValbeLia.Protos.GetAudioRecordingStatusRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioRecordingStatusResponse), global::ValbeLia.Protos.GetAudioRecordingStatusResponse.Parser, new[]{ "UserData", "RecordingStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StopAllAudioRecordingsRequest), global::ValbeLia.Protos.StopAllAudioRecordingsRequest.Parser, new[]{ "UserData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StopAllAudioRecordingsResponse), global::ValbeLia.Protos.StopAllAudioRecordingsResponse.Parser, new[]{ "UserData", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioRecordingChannelAssociationsRequest), global::ValbeLia.Protos.GetAudioRecordingChannelAssociationsRequest.Parser, new[]{ "UserData", "RecordingId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.GetAudioRecordingChannelAssociationsResponse), global::ValbeLia.Protos.GetAudioRecordingChannelAssociationsResponse.Parser, new[]{ "UserData", "ChannelAssociations" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ValbeLia.Protos.StreamAudioRecordingStatusResponse), global::ValbeLia.Protos.StreamAudioRecordingStatusResponse.Parser, new[]{ "ChangeType", "RecordingStatus" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
